/*
 * Builds a DesignInfo from a design XML node: its required Index attribute is parsed with
 * Convert.ToInt32, and the optional SlideMaster and TitleMaster child elements are each parsed
 * through SlideInfo.GetSlideInfo when present and stay null otherwise.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Xml;

	public class DesignInfo
	{
		public XmlNode SourceNode;
		public int Index;
		public SlideInfo SlideMaster;
		public SlideInfo TitleMaster;


		public DesignInfo()
		{
		}
		public static DesignInfo GetInfo(XmlNode node)
		{
			DesignInfo info = new DesignInfo();
			info.SourceNode = node;
			info.Index = Convert.ToInt32(node.Attributes["Index"].Value);
			if (node["SlideMaster"] != null)
				info.SlideMaster = SlideInfo.GetSlideInfo(node["SlideMaster"],true);
			if (node["TitleMaster"] != null)
				info.TitleMaster =  SlideInfo.GetSlideInfo(node["TitleMaster"],true);

			return info;
		}

	}
}
