/*
 * Screen video block side, stored as (pixels / 16) - 1 in four bits.
 */
namespace Rendalio.SwfSource.Tags.Video.ScreenVideo
{
	public enum BlockSize : byte
	{
		Size16, Size32, Size48, Size64, Size80, Size96, Size112, Size128,
		Size144, Size160, Size176, Size192, Size208, Size224, Size240, Size256
	}
}
