/*
 * Holds a shape's text layout as nested records: TextInfo owns paragraphs, each paragraph owns
 * text collections, and each collection owns runs. Only RulerMargin and RunInfo parse XML
 * themselves. RunInfo reads indent, character count, bullet and action settings from a run node
 * and reuses FontInfo.GetFontInfo for the bullet's font.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class RulerMargin
	{
		public int FirstMargin;
		public int LeftMargin;

		public static RulerMargin GetRulerMargin(XmlNode marginNode)
		{
			RulerMargin margin = new RulerMargin();
			// Both values are truncated from doubles; if either attribute is missing or
			// unparsable, both are reset to 0, even when FirstMargin had already been read.
			try
			{
				margin.FirstMargin = (int)Convert.ToDouble(marginNode.Attributes["FirstMargin"].Value);
				margin.LeftMargin = (int)Convert.ToDouble(marginNode.Attributes["LeftMargin"].Value);
			}
			catch
			{
				margin.FirstMargin = 0;
				margin.LeftMargin = 0;
			}
			return margin;
		}
	}

	public class TextCollectionInfo
	{
		public Rectangle Bounds;
		public int LineNumber;
		public int TextEffectAnimationOrder;
		public RunInfo[] TextRuns;
	}

	public class ParagraphInfo
	{
		public PpParagraphAlignment Alignment;
		public int IndentLevel;
		public int Index;
		public Rectangle Bounds;
		public int BulletLeft;
		public int BulletRight;
		public TextCollectionInfo[] TextCollections;
	}

	public class RunInfo
	{
		public ActionSettings ActionSettings;
		public string HyperlinkUrl;
		public bool Hyperlink;
		public Rectangle Bounds;
		public Rectangle DefinitionBounds;
		public int IndentLevel;
		public int CharacterCount;
		public MsoTextOrientation TextOrientation;
		public string Text;
		public FontInfo FontInfo;
		public PpBulletType BulletType;
		public string BulletImageSourceFilename;
		public double BulletHeight;
		public double BulletWidth;
		public FontInfo BulletFontInfo;

		public static RunInfo GetRunInfo(XmlNode runNode)
		{
			RunInfo info = new RunInfo();
			info.IndentLevel = Convert.ToInt32(runNode.Attributes["IndentLevel"].Value);
			info.CharacterCount = Convert.ToInt32(runNode.Attributes["Count"].Value);
			// Without a ParagraphFormat/Bullet element the bullet type is None; with a Bullet but
			// no Font child, BulletFontInfo keeps its default struct value.
			if (runNode.SelectSingleNode("ParagraphFormat/Bullet") != null)
			{
				info.BulletType = (PpBulletType)Convert.ToInt32(runNode.SelectSingleNode("ParagraphFormat/Bullet").Attributes["Type"].Value);
				// Bullet fonts are read as non-hyperlinks with black as the emboss colour, so an
				// embossed bullet comes out black.
				if (runNode.SelectSingleNode("ParagraphFormat/Bullet/Font") != null)
					info.BulletFontInfo = FontInfo.GetFontInfo(runNode.SelectSingleNode("ParagraphFormat/Bullet/Font"), false, Color.Black);
			}
			else
			{
				info.BulletType = PpBulletType.None;
			}
			if (runNode["ActionSettings"] != null)
			{
				// XmlSerializer rebuilds ActionSettings from the child element, so that element's
				// names must match what the serializer expects for the type.
				XmlSerializer serializer = new XmlSerializer(typeof(ActionSettings));
				info.ActionSettings = serializer.Deserialize(new XmlNodeReader(runNode["ActionSettings"])) as ActionSettings;
			}
			// Only indent, count, bullet and action settings are filled here; Text, FontInfo, the
			// bounds and the other fields keep their defaults.
			return info;
		}
	}

	public class TextInfo
	{
		public int MarginLeft;
		public int MarginTop;
		public ActionSettings ActionSettings;
		public ParagraphInfo[] Paragraphs;
		public Rectangle Bounds;
		public ShapeInfo Shape;

		/// <summary>
		/// Returns the owning shape's text; when Shape is null this throws NullReferenceException.
		/// </summary>
		public override string ToString()
		{
			return Shape.AllText;
		}
	}
}
