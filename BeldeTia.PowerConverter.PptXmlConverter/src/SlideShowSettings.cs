/*
 * Holds the slide-show looping flag that PresentationInfo reads from XML.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for SlideShowSettings.
	/// </summary>
	public class SlideShowSettings
	{
		public bool LoopUntilStopped;
	}
}
