/*
 * Reuses DefineBitsJpeg2 under tag ID 35; JpegBitmapData checks for this type to add alpha.
 */
namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public class DefineBitsJpeg3 : DefineBitsJpeg2
	{
		public DefineBitsJpeg3(): base(35)
		{}
	}
}
