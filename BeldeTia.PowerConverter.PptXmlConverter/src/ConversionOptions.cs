/*
 * Carries the settings that steer a conversion, each a field or property with a default, exposed
 * to COM clients through an automatically generated dual interface. Output geometry comes from two
 * sizes: LogicalWidth and LogicalHeight, which have no default and must be set, and ActualWidth
 * and ActualHeight, which are divided by them to give the SWF size factors. The external tool
 * settings are consumed by FlvUtility, which formats FlvConversionOptions and starts
 * FlvConversionProgram.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// This class exposes the controllable options for the conversion
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("01F2211B-C0AC-42ab-9787-45BF89BC8989")]
	public class ConversionOptions : IConversionOptions
	{
		private string _trackingUrl = "/tracking.asp";
		public string TrackingUrl
		{
			get { return _trackingUrl; }
			set { _trackingUrl = value; }
		}

		private bool _externalSlides = true;
		public bool ExternalSlides
		{
			get { return _externalSlides; }
			set { _externalSlides = value; }
		}

		/// <summary>
		/// Mp3ConversionOptions and Mp3ConversionProgram default to empty strings, like the video
		/// tool settings below.
		/// </summary>
		private string _mp3ConversionOptions = "";
		public string Mp3ConversionOptions
		{
			get { return _mp3ConversionOptions; }
			set { _mp3ConversionOptions = value; }
		}

		private string _mp3ConversionProgram = "";
		public string Mp3ConversionProgram
		{
			get { return _mp3ConversionProgram; }
			set { _mp3ConversionProgram = value; }
		}

		/// <summary>
		/// Format string for the video tool's command line: {0} is the quoted source path, {1} the
		/// quoted destination, {2} the height and {3} the width, both already rounded up to even
		/// numbers.
		/// </summary>
		private string _flvConversionOptions = "";
		public string FlvConversionOptions
		{
			get { return _flvConversionOptions; }
			set { _flvConversionOptions = value; }
		}

		/// <summary>
		/// Used as the process FileName with shell execution off, so it has to name an executable;
		/// an empty value makes starting the process fail.
		/// </summary>
		private string _flvConversionProgram = "";
		public string FlvConversionProgram
		{
			get { return _flvConversionProgram; }
			set { _flvConversionProgram = value; }
		}

		//Flv Viewer
		private string _FlvViewer = "";
		/// <summary>
		/// FlvViewer, FlvBuffer and FlvShowControls are plain settings defaulting to an empty
		/// string, 3 and false; their setters do not validate the values.
		/// </summary>
		public String FlvViewer
		{
			set { _FlvViewer = value; }
			get { return _FlvViewer; }
		}

		private int _FlvBuffer = 3;
		public int FlvBuffer
		{
			set { _FlvBuffer = value; }
			get { return _FlvBuffer; }
		}

		private bool _FlvShowControls = false;
		public bool FlvShowControls
		{
			set { _FlvShowControls = value; }
			get { return _FlvShowControls; }
		}

		private bool _compressOutput = false;
		public bool CompressOutput
		{
			get { return _compressOutput; }
			set { _compressOutput = value; }
		}

		private bool _includeThumbnail = true;
		public bool IncludeThumbnails
		{
			get { return _includeThumbnail; }
			set { _includeThumbnail = value; }
		}

		private int _flashVersion = 6;
		public int FlashVersion
		{
			get { return _flashVersion; }
			set { _flashVersion = value; }
		}

		private int _frameRate = 25;
		public int FrameRate
		{
			get { return _frameRate; }
			set { _frameRate = value; }
		}

		private bool _embedAudio = false;
		public bool EmbedAudio
		{
			get { return _embedAudio; }
			set { _embedAudio = value; }
		}

		private bool _embedNavigation = true;
		public bool EmbedNavigation
		{
			get { return _embedNavigation; }
			set { _embedNavigation = value; }
		}

		private double _imageSizeFactor = -1.0;
		public double ImageSizeFactor
		{
			get { return _imageSizeFactor; }
			set { _imageSizeFactor = value; }
		}

		private bool _allowBackwardNavigation = true;
		public bool AllowBackwardNavigation
		{
			get { return _allowBackwardNavigation; }
			set { _allowBackwardNavigation = value; }
		}

		private bool _useLosslessImages = false;
		public bool UseLosslessImages
		{
			get { return _useLosslessImages; }
			set { _useLosslessImages = value; }
		}

		/// <summary>
		/// Stored as given; no range check is applied to JpegQuality here.
		/// </summary>
		private int _jpegQuality = 100;
		public int JpegQuality
		{
			get { return _jpegQuality; }
			set { _jpegQuality = value; }
		}

		private bool _includeHiddenSlides = false;
		public bool IncludeHiddenSlides
		{
			get { return _includeHiddenSlides; }
			set { _includeHiddenSlides = value; }
		}


		/// <summary>
		/// Public fields left at 0 until set; the size factors below divide by them.
		/// </summary>
		public int LogicalWidth;
		public int LogicalHeight;

		private string _assetFolder = "";
		public string AssetFolder
		{
			get { return _assetFolder; }
			set { _assetFolder = value; }
		}

		/// <summary>
		/// ActualWidth over LogicalWidth as doubles, e.g. 720 / 960 = 0.75; while LogicalWidth is
		/// still 0, the result is positive infinity rather than an exception.
		/// </summary>
		public double SwfXSizeFactor
		{
			get { return (double)ActualWidth / (double)LogicalWidth; }
		}

		/// <summary>
		/// Same ratio vertically, e.g. 540 / 720 = 0.75.
		/// </summary>
		public double SwfYSizeFactor
		{
			get { return (double)ActualHeight / (double)LogicalHeight; }
		}

		private Color _backgroundColor = Color.Black;
		public Color BackgroundColor
		{
			get { return _backgroundColor; }
			set { _backgroundColor = value; }
		}

		private bool _includeLoadingAnimation = true;
		public bool IncludeLoadingAnimation
		{
			get { return _includeLoadingAnimation; }
			set { _includeLoadingAnimation = value; }
		}

		private int _loadingDelay = 5;
		public int LoadingDelay
		{
			get { return _loadingDelay; }
			set { _loadingDelay = value; }
		}

		private Color _loadingTextColor = Color.Orange;
		public Color LoadingTextColor
		{
			get { return _loadingTextColor; }
			set { _loadingTextColor = value; }
		}

		private Color _loadingPercBorderColor = Color.SteelBlue;
		public Color LoadingPercBorderColor
		{
			get { return _loadingPercBorderColor; }
			set { _loadingPercBorderColor = value; }
		}

		private Color _loadingPercFillColor = Color.SteelBlue;
		public Color LoadingPercFillColor
		{
			get { return _loadingPercFillColor; }
			set { _loadingPercFillColor = value; }
		}

		private bool _fullScreen = false;
		public bool ProjectorFullScreen
		{
			get { return _fullScreen; }
			set { _fullScreen = value; }
		}

		private bool _noMenu = true;
		public bool ProjectorNoMenu
		{
			get { return _noMenu; }
			set { _noMenu = value; }
		}

		private int _wmfQualityFactor = 4;
		public int WmfQualityFactor
		{
			get { return _wmfQualityFactor; }
			set { _wmfQualityFactor = value; }
		}

		public bool IncludeSpeakerNotes = true;

		public RangeCollection RangesToConvert = new RangeCollection();

		private int _videoLoadPercent = 50;
		public int VideoLoadPercent
		{
			get { return _videoLoadPercent; }
			set { _videoLoadPercent = value;}
		}

		private int _audioLoadPercent = 50;
		public int AudioLoadPercent
		{
			get { return _audioLoadPercent; }
			set { _audioLoadPercent = value;}
		}

		private bool _allowKeyboardNavigation = true;
		public bool AllowKeyboardNavigation
		{
			get { return _allowKeyboardNavigation; }
			set { _allowKeyboardNavigation = value;}
		}

		private string _hyperlinkTarget = "";
		public string HyperlinkTarget
		{
			get { return _hyperlinkTarget; }
			set { _hyperlinkTarget = value; }
		}

		/// <summary>
		/// The defaults describe a 720 by 540 output, a 4:3 ratio; as public fields, they can be
		/// changed without going through a property.
		/// </summary>
		public int ActualWidth=720;
		public int ActualHeight=540;
	}
}
