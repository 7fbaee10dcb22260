/*
 * Holds the source reference read from an AudioEffect element's o_srcRef attribute.
 */
using System.Xml;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for AudioEffect.
	/// </summary>
	public class AudioEffect
	{
		[XmlAttribute("o_srcRef")]
		public string Source;
	}
}
