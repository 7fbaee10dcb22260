/*
 * Fill style type codes of the two gradient fills.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public enum GradientType
	{
		Linear = 0x10,
		Radial = 0x12
	}
}
