/*
 * The 1-bit sample size field of SWF sound records. Compressed formats always use Bits16.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public enum SoundBits : byte
	{
		Bits8 = 0,
		Bits16 = 1
	}
}
