/*
 * Fill style type codes of the four bitmap fills.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public enum BitmapFillType
	{
		RepeatingBitmap = 0x40,
		ClippedBitmap = 0x41,
		NonSmoothedRepeating = 0x42,
		NonSmoothedClipped = 0x43
	}
}
