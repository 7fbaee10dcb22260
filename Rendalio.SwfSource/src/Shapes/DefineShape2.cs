/*
 * Same shape tag layout as DefineShape, under tag code 22.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public class DefineShape2 : DefineShape
	{
		public DefineShape2() : base(22)
		{
		}
	}
}
