/*
 * Reads a shape's outline from a Line node into LineInfo, keeping references to the shape and the
 * source node. A node without a Weight attribute yields HasLine false, with every style field left
 * at its default. Otherwise the arrowhead, dash, style and Visible attributes are all required,
 * along with a ForeColor child that has an RGB attribute. BackgroundInfo carries only a
 * registration point.
 */
using System;
using System.Xml;
using System.Drawing;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for LineInfo.
	/// </summary>
	public class LineInfo
	{
		public bool HasLine;
		public RelativeTo RegistrationPoint;
		public MsoArrowheadStyle BeginArrowheadStyle;
		public MsoArrowheadWidth BeginArrowheadWidth;
		public MsoArrowheadLength BeginArrowheadLength;
		public MsoArrowheadStyle EndArrowheadStyle;
		public MsoArrowheadWidth EndArrowheadWidth;
		public MsoArrowheadLength EndArrowheadLength;
		public Color ForeColor;
		public MsoLineDashStyle DashStyle;
		public MsoLineStyle Style;
		public bool Complex;
		public double LineWeight;
		public XmlNode SourceNode;
		public ShapeInfo Shape;


		public static LineInfo GetLineInfo(ShapeInfo shape, XmlNode lineNode)
		{
			LineInfo li = new LineInfo();
			li.Shape = shape;
			li.SourceNode = lineNode;
			// If there is no Weight attribute, line is not visible or specified
			if(lineNode.Attributes["Weight"] == null)
			{
				li.HasLine = false;
			}
			else
			{
				li.LineWeight = Convert.ToDouble(lineNode.Attributes["Weight"].Value);
				// Only the RGB attribute is read here, unlike fills, whose colours go through
				// PpColor and may be scheme indexes.
				li.ForeColor = PptXmlUtility.ColorFromRgb(Convert.ToInt32(lineNode.SelectSingleNode("ForeColor").Attributes["RGB"].Value));
				li.BeginArrowheadStyle = (MsoArrowheadStyle)Convert.ToInt32(lineNode.Attributes["BeginArrowheadStyle"].Value);
				li.BeginArrowheadWidth = (MsoArrowheadWidth)Convert.ToInt32(lineNode.Attributes["BeginArrowheadWidth"].Value);
				li.BeginArrowheadLength = (MsoArrowheadLength)Convert.ToInt32(lineNode.Attributes["BeginArrowheadLength"].Value);
				li.EndArrowheadStyle = (MsoArrowheadStyle)Convert.ToInt32(lineNode.Attributes["EndArrowheadStyle"].Value);
				li.EndArrowheadWidth = (MsoArrowheadWidth)Convert.ToInt32(lineNode.Attributes["EndArrowheadWidth"].Value);
				li.EndArrowheadLength = (MsoArrowheadLength)Convert.ToInt32(lineNode.Attributes["EndArrowheadLength"].Value);
				li.DashStyle = (MsoLineDashStyle)Convert.ToInt32(lineNode.Attributes["DashStyle"].Value);
				li.Style = (MsoLineStyle)Convert.ToInt32(lineNode.Attributes["Style"].Value);
				// Complex is always false from this reader, and RegistrationPoint is never set
				// here.
				li.Complex = false;
				// Only "0" hides the line, and a missing Visible attribute throws once Weight
				// exists.
				li.HasLine = lineNode.Attributes["Visible"].Value != "0";
			}
			return li;
		}
	}
	public class BackgroundInfo
	{
		public RelativeTo RegistrationPoint;
	}
}
