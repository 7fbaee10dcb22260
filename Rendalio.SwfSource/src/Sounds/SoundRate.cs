/*
 * The 2-bit sampling rate field of SWF sound records: 5.5, 11, 22 or 44 kHz.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public enum SoundRate : byte
	{
		Rate5512 = 0,
		Rate11025 = 1,
		Rate22050 = 2,
		Rate44100 = 3
	}
}
