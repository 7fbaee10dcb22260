/*
 * Builds a text run's font description from an XML font node and picks its colour from the
 * hyperlink flag, the emboss colour or the node's own RGB value. Helvetica names, and any name and
 * style pair that fails to construct a GDI+ Font, become Arial. Hyperlink colours come from the
 * colour scheme of ConversionContext.Current. IsInstalled checks a finished FontInfo's name
 * against installed families read once per process.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Xml;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public struct FontInfo
	{
		public string Name;
		public int Size;
		public bool Bold;
		public bool Italic;
		public bool Underline;
		public bool Emboss;
		public bool Hyperlink;
		public bool Shadow;
		public bool Superscript;
		public bool Subscript;
		public float BaselineOffset;
		public bool Strikeout;
		public Color Color;

		/// <summary>
		/// Created once when the type is initialised and reused by every IsInstalled call, so fonts
		/// installed after that are not listed.
		/// </summary>
		private static InstalledFontCollection _installedFonts = new InstalledFontCollection();

		public static FontInfo GetFontInfo(XmlNode fontNode, bool hyperlink, Color embossColor)
		{
			FontInfo info = new FontInfo();
			info.Name = fontNode.Attributes["NameAscii"].Value;
			if (info.Name == "Helv" || info.Name == "Helvetica")
				info.Name = "Arial";

			// Size is parsed as a double and truncated, so "12.7" becomes 12.
			info.Size = (int)Convert.ToDouble(fontNode.Attributes["Size"].Value);
			info.Bold = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Bold"].Value);
			info.Italic = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Italic"].Value);
			info.Underline = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Underline"].Value);
			info.Superscript = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Superscript"].Value);
			info.Subscript = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Subscript"].Value);
			info.Shadow = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Shadow"].Value);
			// A missing Emboss attribute makes .Value throw, which is caught here and read as
			// false; every other attribute above is required.
			try
			{
				info.Emboss = PptXmlUtility.ConvertToBoolean(fontNode.Attributes["Emboss"].Value);
			}
			catch
			{
				info.Emboss = false;
			}
			info.BaselineOffset = Convert.ToSingle(fontNode.Attributes["BaselineOffset"].Value);

			info.Hyperlink = hyperlink;
			// Hyperlinks take the scheme's Accent2 colour; embossed text takes embossColor unless
			// it is Color.Empty, and all other text uses the Color child's RGB value.
			if (!hyperlink)
			{
				if (!info.Emboss)
					info.Color = PptXmlUtility.ColorFromRgb(Convert.ToInt32(fontNode["Color"].Attributes["RGB"].Value));
				else if (!embossColor.IsEmpty)
					info.Color = embossColor;
				else
					info.Color = PptXmlUtility.ColorFromRgb(Convert.ToInt32(fontNode["Color"].Attributes["RGB"].Value));
			}
			else
			{
				info.Color = ConversionContext.Current.ColorScheme[PpColorSchemeIndex.Accent2];
			}

			try
			{
				FontStyle style = (info.Bold ? FontStyle.Bold : FontStyle.Regular) | (info.Italic ? FontStyle.Italic : FontStyle.Regular);
				// The Font is built only as a probe and disposed at once; if constructing it with
				// this name and style throws, the name falls back to Arial.
				using (new Font(info.Name, 1024f, style))
				{
				}
			}
			catch
			{
				info.Name = "Arial";
			}
			return info;
		}

		public static bool IsInstalled(FontInfo info)
		{
			foreach (FontFamily family in _installedFonts.Families)
			{
				// Exact, case-sensitive comparison of family names.
				if (family.Name == info.Name)
					return true;
			}
			return false;
		}
	}
}
