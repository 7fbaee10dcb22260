/*
 * Holds a serialized color and turns it into a PpColor.
 */
using System;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class ColorInfo
    {
        [XmlAttribute]
        public int Type;
        [XmlAttribute]
        public int RGB;
        [XmlAttribute]
        public int SchemeColor;


        public PpColor GetPpColor()
        {
            PpColor c = new PpColor();
            c.ColorType = (MsoColorType)this.Type;
            // Scheme colors keep only their index; any other type is built from the RGB value and
            // leaves the index unset.
            if (c.ColorType == MsoColorType.Scheme)
                c.SchemeColor = (PpColorSchemeIndex)SchemeColor;
            else
                c.Color = PptXmlUtility.ColorFromRgb(this.RGB);
            return c;
        }
    }
}
