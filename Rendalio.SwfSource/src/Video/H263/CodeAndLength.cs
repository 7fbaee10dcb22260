/*
 * H.263 macroblock types, and one variable length code with its length in bits.
 */
namespace Rendalio.SwfSource.Tags.Video.H263
{
	public enum BlockMode
	{
		Inter = 0,
		InterQ = 1,
		Inter4V = 2,
		Intra = 3,
		IntraQ = 4
	}

	public struct CodeAndLength
	{
		public int Code;
		public int Length;

		public CodeAndLength(int code, int length)
		{
			Code = code;
			Length = length;
		}
	}
}
