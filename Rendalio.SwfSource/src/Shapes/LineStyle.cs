/*
 * Plain line style made of a width and a color, written and read in that order.
 */
using System.Drawing;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class LineStyle : LineStyleBase, IBitStreamWriteable, IBitStreamReadable
	{
		private	Color		_color;
		private ushort		_width;

		public LineStyle(){}
		public LineStyle(ushort width, Color c)
		{
			_width	= width;
			_color	= c;
		}

		public Color Color
        {
			get{return _color;}
			set{_color = value;}
		}

		public ushort Width
        {
			get{return _width;}
			set{_width = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			// Width is a 16-bit value, read back with ReadWord.
			writer.Write(_width);
			// As with fills, the color format depends on whether the current context tag is a
			// DefineShape3.
			SwfUtility.Write(writer, this._color, writer.Context["tag"] is DefineShape3);
		}

		public void Read(BitStreamReader reader)
		{
			this._width		= reader.ReadWord();
			this._color		= SwfUtility.ReadColor(reader, reader.Context["tag"] is DefineShape3);
		}
	}
}
