/*
 * The 4-bit sound coding format of DefineSound, SoundStreamHead and FLV audio tags, with the values
 * the SWF format gives them.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public enum SoundFormat : byte
	{
		Uncompressed = 0,
		Adpcm = 1,
		Mp3 = 2,
		UncompressedLittleEndian = 3,
		Nellymoser = 6
	}
}
