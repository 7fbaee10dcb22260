/*
 * BitmapFormat byte of the lossless bitmap tags.
 */
namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public enum BitmapFormat : byte
	{
		Format8Bit = 3,
		Format16Bit = 4,
		Format24Bit = 5
	}
}
