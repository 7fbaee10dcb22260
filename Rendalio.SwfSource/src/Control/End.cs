/*
 * Tag with ID 0 and no content of its own.
 */
namespace Rendalio.SwfSource.Tags.Control
{
	public class End : TagBase
	{
		public End(): base(0)
		{}
	}
}
