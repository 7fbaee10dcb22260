/*
 * Same shape tag layout as DefineShape, under tag code 32.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public class DefineShape3 : DefineShape
	{
		public DefineShape3() : base(32)
		{
		}
	}
	
}
