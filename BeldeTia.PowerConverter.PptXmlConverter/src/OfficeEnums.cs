// Office (drawing) object-model enums; each member carries the documented value of its mso constant.
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public enum MsoArrowheadLength
	{
	}

	public enum MsoArrowheadStyle
	{
		None = 1
	}

	public enum MsoArrowheadWidth
	{
	}

	public enum MsoAutoShapeType
	{
		/// <summary>
		/// Mixed is the only negative member, so it cannot collide with a positive shape kind such
		/// as Oval.
		/// </summary>
		Mixed = -2,
		Oval = 9
	}

	public enum MsoColorType
	{
		Scheme = 2
	}

	public enum MsoFillType
	{
		Solid = 1,
		Patterned = 2,
		Gradient = 3
	}

	public enum MsoGradientColorType
	{
	}

	public enum MsoGradientStyle
	{
		Horizontal = 1,
		DiagonalUp = 3,
		DiagonalDown = 4
	}

	public enum MsoLineDashStyle
	{
		Dash = 4,
		LongDash = 7
	}

	public enum MsoLineStyle
	{
	}

	public enum MsoPresetGradientType
	{
	}

	public enum MsoShapeType
	{
		/// <summary>
		/// The values skip numbers, so an int such as 5 still casts to this enum and gives an
		/// unnamed value rather than failing.
		/// </summary>
		AutoShape = 1,
		Line = 9,
		Placeholder = 14
	}

	public enum MsoTextOrientation
	{
	}
}
