// PowerPoint animation object-model enums; each member carries the documented value of its mso constant.
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public enum MsoAnimEffect
	{
		msoAnimEffectFlashOnce = 11,
		msoAnimEffectMediaPlay = 83,
		// Not a documented MsoAnimEffect constant; 150 lies past the documented values (0 to 149),
		// so it matches no effect PowerPoint reports.
		msoAnimEffectPlayAnimation = 150
	}

	public enum MsoAnimProperty
	{
		X = 1,
		Y = 2,
		Width = 3,
		Height = 4,
		Opacity = 5,
		Rotation = 6,
		Color = 7,
		Visibility = 8,
		TextFontColor = 101,
		TextBulletColor = 114,
		ShapeFillOn = 1004,
		ShapeFillColor = 1005
	}

	public enum MsoAnimTriggerType
	{
		OnPageClick = 1,
		WithPrevious = 2,
		AfterPrevious = 3,
		OnShapeClick = 4
	}

	public enum MsoAnimType
	{
		Motion = 1,
		Color = 2,
		Scale = 3,
		Rotation = 4,
		Property = 5,
		Command = 6,
		Filter = 7,
		Set = 8
	}

	/// <summary>
	/// MsoAnimFilterEffectType.
	/// </summary>
	public enum MsoFilterType
	{
		Barn = 1,
		Blinds = 2,
		Box = 3,
		Checkerboard = 4,
		Circle = 5,
		Diamond = 6,
		Dissolve = 7,
		Fade = 8,
		Image = 9,
		Pixelate = 10,
		Plus = 11,
		RandomBar = 12,
		Slide = 13,
		Stretch = 14,
		Strips = 15,
		Wedge = 16,
		Wheel = 17,
		Wipe = 18
	}

	/// <summary>
	/// MsoAnimFilterEffectSubtype.
	/// </summary>
	public enum MsoFilterSubType
	{
		InVertical = 1,
		OutVertical = 2,
		InHorizontal = 3,
		OutHorizontal = 4,
		Horizontal = 5,
		Vertical = 6,
		In = 7,
		Out = 8,
		Across = 9,
		FromLeft = 10,
		FromRight = 11,
		FromTop = 12,
		FromBottom = 13,
		DownLeft = 14,
		UpLeft = 15,
		DownRight = 16,
		UpRight = 17,
		Spokes1 = 18,
		Spokes2 = 19,
		Spokes3 = 20,
		Spokes4 = 21,
		Spokes8 = 22,
		Left = 23,
		Right = 24,
		Down = 25,
		Up = 26
	}

	/// <summary>
	/// FilterEffect.Reveal is an MsoTriState. The field it is compared with is a plain int, so the
	/// value is kept as an int constant rather than an enum member.
	/// </summary>
	public sealed class MsoFilterRevealType
	{
		public const int False = 0;

		private MsoFilterRevealType() {}
	}
}
