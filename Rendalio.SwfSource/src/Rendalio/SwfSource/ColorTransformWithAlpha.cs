/*
 * Colour transform variant that also carries alpha: each term has four channels in R, G, B, A
 * order, and the writer emits only the terms whose flags are set, multiply before add.
 */
namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for ColorTransform.
	/// </summary>
	public class ColorTransformWithAlpha : ColorTransform
	{

		public ColorTransformWithAlpha() : base()
		{
		
		}

		#region IBitStreamWriteable Members

		public override void Write(BitStreamWriter writer)
		{
			writer.WriteBits((byte)(Add.IsEmpty ? 0 : 1), 1);
			writer.WriteBits((byte)(Multiply.IsEmpty ? 0: 1), 1);
			// When both terms are present, eight values share one packed width; when both are
			// empty, only the two zero flags and the width header are written.
			if(Add.IsEmpty && Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[0], 4);
			}
			else if(!Add.IsEmpty && !Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Multiply.R, Multiply.G, Multiply.B, Multiply.A, Add.R, Add.G, Add.B, Add.A}, 4);
			}
			else if(Add.IsEmpty && !Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Multiply.R, Multiply.G, Multiply.B, Multiply.A}, 4);
			}
			else if(!Add.IsEmpty && Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Add.R, Add.G, Add.B, Add.A}, 4);
			}
		}

		#endregion

		#region IBitStreamReadable Members

		public override void Read(BitStreamReader reader)
		{
			// The flag order matches the writer, add first and then multiply; the present terms
			// are read as signed fields in R, G, B, A order behind a 4-bit header.
			bool hasAddTerms = reader.ReadBit();

			bool hasMultTerms = reader.ReadBit();
			int[] ch = reader.ReadPackedSDWords(4, 0, (hasMultTerms ? 4 : 0) + (hasAddTerms ? 4 : 0));
			if(hasMultTerms)
			{
				this.Multiply = TransformColor.FromArgb(ch[3], ch[0], ch[1], ch[2]);
			}
			if(hasAddTerms)
			{
				int n = hasMultTerms ? 4 : 0;

				this.Add = TransformColor.FromArgb(ch[n+3], ch[n], ch[n+1], ch[n+2]);
			}
		}

		#endregion
	}

}
