/*
 * Describes a line that morphs in both width and color. Write emits the start width, end width,
 * start color and end color, and Read consumes the same four values in the same order.
 * MorphLineStyleCollection drives both calls for each entry.
 */
using System.Drawing;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphLineStyle : LineStyleBase, IBitStreamWriteable, IBitStreamReadable
	{
		private	Color			_startColor;
		private ushort			_startWidth;
		private Color			_endColor;
		private ushort			_endWidth;

		public MorphLineStyle(){}
		public MorphLineStyle(ushort widthStart, Color cStart, ushort widthEnd, Color cEnd)
		{
			_startWidth	= widthStart;
			_startColor	= cStart;

			_endWidth	= widthEnd;
			_endColor	= cEnd;
		}

		public Color StartColor
		{
			get{return _startColor;}
			set{_startColor = value;}
		}
		public ushort StartWidth
		{
			get{return _startWidth;}
			set{_startWidth = value;}
		}

		public Color EndColor
		{
			get{return _endColor;}
			set{_endColor = value;}
		}
		public ushort EndWidth
		{
			get{return _endWidth;}
			set{_endWidth = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			// Widths are 16-bit values, read back with ReadWord.
			writer.Write(_startWidth);
			writer.Write(_endWidth);

			// Colors pass the flag true here, as in the other morph records, instead of depending
			// on the enclosing tag.
			SwfUtility.Write(writer, _startColor, true);
			SwfUtility.Write(writer, _endColor, true);
		}

		public void Read(BitStreamReader reader)
		{
			_startWidth	= reader.ReadWord();
			_endWidth	= reader.ReadWord();

			this._startColor = SwfUtility.ReadColor(reader, true);
			this._endColor = SwfUtility.ReadColor(reader, true);
		}
	}
}
