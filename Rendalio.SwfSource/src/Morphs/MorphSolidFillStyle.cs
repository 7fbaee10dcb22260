/*
 * Describes a solid fill whose color morphs from a start color to an end color. Write emits type
 * byte 0 and then both colors. Read starts after that byte, which MorphFillStyleCollection reads
 * in order to pick this class.
 */
using System.Drawing;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphSolidFillStyle : MorphFillStyle
	{
		private Color	_startColor;
		private Color	_endColor;

		public MorphSolidFillStyle()
		{
		}

		public MorphSolidFillStyle(Color c1, Color c2)
		{
			_startColor	= c1;
			_endColor	= c2;
		}

		public Color StartColor
		{
			get{return _startColor;}
			set{_startColor = value;}
		}
		public Color EndColor
		{
			get{return _endColor;}
			set{_endColor = value;}
		}

		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)0);
		
			// Both colors always pass the flag true, independent of the current tag.
			SwfUtility.Write(writer, _startColor, true);
			SwfUtility.Write(writer, _endColor, true);
		}

		public override void Read(BitStreamReader reader)
		{
			this._startColor = SwfUtility.ReadColor(reader, true);
			this._endColor = SwfUtility.ReadColor(reader, true);
		}
	}
}
