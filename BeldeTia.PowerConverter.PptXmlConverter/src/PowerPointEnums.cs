// PowerPoint object-model enums; each member carries the documented value of its pp constant.
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public enum PpAdvanceMode
	{
		/// <summary>
		/// The modes start at 1, so a default-initialised PpAdvanceMode holds 0, which matches
		/// neither member.
		/// </summary>
		OnClick = 1,
		OnTime = 2
	}

	public enum PpAfterEffect
	{
		None = 0,
		Dim = 2
	}

	public enum PpBulletType
	{
		None = 0
	}

	public enum PpChartUnitEffect
	{
		/// <summary>
		/// ChartMixed is negative, which keeps it apart from any positive chart unit value.
		/// </summary>
		ChartMixed = -2
	}

	public enum PpColorSchemeIndex
	{
		/// <summary>
		/// The indexes run from 1 to 8, so a cast from 0 names no member.
		/// </summary>
		Background = 1,
		Foreground = 2,
		Shadow = 3,
		Title = 4,
		Fill = 5,
		Accent1 = 6,
		Accent2 = 7,
		Accent3 = 8
	}

	/// <summary>
	/// Members group into families that share the same quotient by 256: CoverLeft is 1281 = 5 × 256
	/// + 1 and CoverDown is 1284 = 5 × 256 + 4, while every member from CircleOut 3845 to
	/// Wheel8Spokes 3861 falls under 15.
	/// </summary>
	public enum PpEntryEffect
	{
		/// <summary>
		/// None is 0, so an uninitialised PpEntryEffect field or default(PpEntryEffect) already
		/// reads as None.
		/// </summary>
		None = 0,
		BlindsHorizontal = 769,
		BlindsVertical = 770,
		CheckerboardAcross = 1025,
		CheckerboardDown = 1026,
		CoverLeft = 1281,
		CoverUp = 1282,
		CoverRight = 1283,
		CoverDown = 1284,
		CoverLeftUp = 1285,
		CoverRightUp = 1286,
		CoverLeftDown = 1287,
		CoverRightDown = 1288,
		Dissolve = 1537,
		Fade = 1793,
		UncoverLeft = 2049,
		UncoverUp = 2050,
		UncoverRight = 2051,
		UncoverDown = 2052,
		UncoverLeftUp = 2053,
		UncoverRightUp = 2054,
		UncoverLeftDown = 2055,
		UncoverRightDown = 2056,
		RandomBarsHorizontal = 2305,
		RandomBarsVertical = 2306,
		StripsLeftUp = 2565,
		StripsRightUp = 2566,
		StripsLeftDown = 2567,
		StripsRightDown = 2568,
		WipeLeft = 2817,
		WipeUp = 2818,
		WipeRight = 2819,
		WipeDown = 2820,
		BoxOut = 3073,
		BoxIn = 3074,
		SplitHorizontalOut = 3585,
		SplitHorizontalIn = 3586,
		SplitVerticalOut = 3587,
		SplitVerticalIn = 3588,
		CircleOut = 3845,
		DiamondOut = 3846,
		CombHorizontal = 3847,
		CombVertical = 3848,
		FadeSmoothly = 3849,
		Newsflash = 3850,
		PlusOut = 3851,
		PushDown = 3852,
		PushLeft = 3853,
		PushRight = 3854,
		PushUp = 3855,
		Wedge = 3856,
		Wheel1Spoke = 3857,
		Wheel2Spokes = 3858,
		Wheel3Spokes = 3859,
		Wheel4Spokes = 3860,
		Wheel8Spokes = 3861
	}

	public enum PpParagraphAlignment
	{
	}

	public enum PpPlaceholderType
	{
	}

	public enum PpSlideLayout
	{
		Title = 1
	}

	public enum PpSoundEffectType
	{
	}

	public enum PpTextLevelEffect
	{
		ByAllLevels = 16
	}

	public enum PpTextUnitEffect
	{
		/// <summary>
		/// ByParagraph is 0 and therefore the default value of a PpTextUnitEffect.
		/// </summary>
		ByParagraph = 0
	}
}
