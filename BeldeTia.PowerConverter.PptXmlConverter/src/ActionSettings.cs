/*
 * Data classes for a shape's mouse-click action, laid out for XmlSerializer. Scalar fields map to
 * XML attributes, while Hyperlink and MouseClick become nested child elements.
 */
using System;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for ActionSettings.
	/// </summary>
	public class ActionHyperlink
	{
		[XmlAttribute]	
		public string Address;
		[XmlAttribute]
		public string SubAddress;
		[XmlAttribute]
		public string EmailSubject;
		[XmlAttribute]
		public string ScreenTip;
		[XmlAttribute]
		public int Type;
	}


	public class MouseClick
	{
		[XmlAttribute]
		public string ActionVerb;
		[XmlAttribute]
		public string Run;
		[XmlAttribute]
		public string SlideShowName;
		[XmlAttribute]
		public int Action;
		[XmlAttribute]
		public int AnimateAction;
		public ActionHyperlink Hyperlink;
	}
	public class ActionSettings
	{
		public MouseClick MouseClick;
	}
}
