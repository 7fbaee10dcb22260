/*
 * Same content as DefineBitsLossless under tag ID 36.
 */
using Rendalio.SwfSource.Tags.Bitmaps;

namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public class DefineBitsLossless2 : DefineBitsLossless
	{
		public DefineBitsLossless2(): base(36)
		{}
	}
}
