// The converter's own enums; TextUnitEffect mirrors PowerPoint's documented MsoAnimTextUnitEffect.
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Cast from the TextUnitEffect attribute of EffectInformation, which carries
	/// MsoAnimTextUnitEffect: None is msoAnimTextUnitEffectByParagraph (the text as a whole),
	/// ByLetter is msoAnimTextUnitEffectByCharacter and ByWord is msoAnimTextUnitEffectByWord.
	/// </summary>
	public enum TextUnitEffect
	{
		None = 0,
		ByLetter = 1,
		ByWord = 2
	}

	/// <summary>
	/// Segment kinds of a motion path string: M, L and C.
	/// </summary>
	public enum MotionPathType
	{
		Move = 0,
		Line = 1,
		Curve = 2
	}

	/// <summary>
	/// Show is the default, so the bare end-of-frame event, which sets no type, is not taken for a
	/// Stop, Label or Action marker. The engine's Place is the Show that AnimateSlide places.
	/// </summary>
	public enum AnimateType
	{
		Show = 0,
		Place = Show,
		Move,
		Remove,
		Stop,
		Label,
		Action
	}

	public enum AnimationType
	{
		Animation = 0
	}

	public enum SpecialShapeType
	{
		None = 0,
		SlideTitle,
		SpeakerNote,
		Thumbnail,
		Group
	}

	public enum SpecialSlideType
	{
		None = 0,
		Viewer,
		Navigation,
		Closing,
		Loading
	}

	/// <summary>
	/// 0, the default, is ordinary handling, so a shape is handled as WMF only when it is set.
	/// </summary>
	public enum ShapeHandling
	{
		HandleAsWMF = 1,
		HandleAsWMFWithClipping = 2
	}

	public enum RelativeTo
	{
		Center = 0
	}

	public enum ControlType
	{
	}

	public enum MasterType
	{
		NoMaster = 0,
		SlideMaster,
		TitleMaster
	}

	/// <summary>
	/// Cast from the MediaSourceFormat attribute of MediaFormat.
	/// </summary>
	public enum MediaFormat
	{
		Wav = 0,
		Mp3,
		Avi,
		Mpg,
		WinMedia
	}

	/// <summary>
	/// Cast from the MediaLocation attribute of MediaFormat.
	/// </summary>
	public enum MediaLocation
	{
		None = 0,
		External
	}

	/// <summary>
	/// Cast from the MediaCaptureMethod attribute of MediaFormat; None means no media to capture.
	/// </summary>
	public enum MediaCaptureType
	{
		None = 0
	}
}
