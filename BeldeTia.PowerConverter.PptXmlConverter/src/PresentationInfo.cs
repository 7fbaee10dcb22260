/*
 * Builds a PresentationInfo from a presentation XML node. It reads the page size from PageSetup,
 * takes the Name attribute as the title minus any ".ppt" ending (in any letter case), and keeps
 * the Path. Designs and slides are built in document order through their own factory methods.
 * ConversionContext.Current.SlideNumber counts up from zero while slides are built, so each slide
 * sees its own zero-based index. Looping is read last, from an optional SlideShowSettings element.
 */
using System;
using System.Xml;
using Rendalio.SwfSource;
using System.Collections;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for PresentationInfo.
	/// </summary>
	public class PresentationInfo
	{	
		public DesignInfo[] Designs;
		public string Title;
		public string OriginalPath;
		public SlideShowSettings SlideShowSettings = new SlideShowSettings();
		public int Width;
		public int Height;

		public SlideInfo[] Slides;

		
		public static PresentationInfo GetPresentationInfo(XmlNode presentationNode)
		{
			PresentationInfo pi = new PresentationInfo();
			XmlNode pageSetup = presentationNode.SelectSingleNode("PageSetup");
			// The sizes may be fractional, and the cast truncates toward zero, so 720.75 becomes
			// 720.
			pi.Width = (int)Convert.ToDouble(pageSetup.Attributes["SlideWidth"].Value);
			pi.Height = (int)Convert.ToDouble(pageSetup.Attributes["SlideHeight"].Value);

			pi.Title = presentationNode.Attributes["Name"].Value;
			if(pi.Title.ToLower().EndsWith(".ppt"))
				pi.Title = pi.Title.Substring(0, pi.Title.Length - 4);
			pi.OriginalPath = presentationNode.Attributes["Path"].Value;		
			ArrayList designs = new ArrayList();
			foreach(XmlNode designNode in presentationNode.SelectNodes("Designs/Design"))
				designs.Add(DesignInfo.GetInfo(designNode));
			pi.Designs = (DesignInfo[])designs.ToArray(typeof(DesignInfo));

			// Only Slide elements with a Name attribute are converted; the others are skipped and
			// do not advance the slide number.
			XmlNodeList slideList = presentationNode.SelectNodes("Slides/Slide[@Name]");
			ArrayList slides = new ArrayList();
			// if this is not done before the slides are made, then
			// the field codes will not replace with the right slide number
			ConversionContext.Current.SlideNumber = 0;
			foreach(XmlNode slideNode in slideList)
			{
				slides.Add(SlideInfo.GetSlideInfo(slideNode));
				ConversionContext.Current.SlideNumber++;			
			}
			pi.Slides = (SlideInfo[])slides.ToArray(typeof(SlideInfo));
			if(presentationNode["SlideShowSettings"] != null)
				pi.SlideShowSettings.LoopUntilStopped = presentationNode["SlideShowSettings"].Attributes["LoopUntilStopped"].Value == "-1" ? true : false;
			return pi;
		}
		
	}
}
