/*
 * One gradient stop: a ratio byte followed by a color.
 */
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class GradientRecord : IBitStreamWriteable, IBitStreamReadable
	{
		private byte		_ratio;
		private Color		_color;

		public GradientRecord()
		{
		}

		public GradientRecord(byte ratio, Color color)
		{
			_ratio = ratio;
			_color = color;
		}

		public byte Ratio
		{
			get{return _ratio;}
			set{_ratio = value;}
		}
		public Color Color
		{
			get{return _color;}
			set{_color = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			writer.Write(_ratio);
			// The color format depends on whether Context["tag"] is a DefineShape3, and Read
			// applies the same test, so the context must be set before either call.
			SwfUtility.Write(writer, _color, writer.Context["tag"] is DefineShape3);
		}

		public void Read(BitStreamReader reader)
		{
			this._ratio = reader.ReadByte();
			this._color = SwfUtility.ReadColor(reader, reader.Context["tag"] is DefineShape3);
		}
	}
}
