/*
 * Empty common base so that shape change records can hold either a plain or a morph line style.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public class LineStyleBase
	{
	}
}
