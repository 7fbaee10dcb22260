/*
 * Plain record that pairs paragraph, word and letter positions and counts with a bounding
 * rectangle.
 */
using System.Drawing;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for TextGroupMapping.
	/// </summary>
	public class TextGroupMapping
	{
		public int Paragraph;
		public int Word;
		public int Letter;
		public int LetterCount;
		public int WordCount;
		public Rectangle Bounds;
	}
}
