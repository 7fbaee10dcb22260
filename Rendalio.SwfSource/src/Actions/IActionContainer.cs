/*
 * Anything that holds a list of action records: action tags, buttons, clip events, function
 * bodies and if-blocks.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public interface IActionContainer
	{
		ActionRecordCollection Actions
		{
			get;
		}
	}
}
