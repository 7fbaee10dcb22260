/*
 * The 2-bit AdpcmCodeSize field of ADPCM sound data: bits per ADPCM code, minus two.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public enum AdpcmCodeSize : byte
	{
		Bits2 = 0,
		Bits3 = 1,
		Bits4 = 2,
		Bits5 = 3
	}
}
