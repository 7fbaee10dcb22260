/*
 * Solid fill for a plain shape: Write emits type byte 0 and the color, while Read reads only the
 * color.
 */
using System.Drawing;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class SolidFillStyle : FillStyle
	{
		private	Color	_color;

        public SolidFillStyle()
        {
        }

		public SolidFillStyle(Color c)
        {
			_color	= c;
        }

		public Color Color
        {
			get{return _color;}
			set{_color = value;}
		}

		public override void Write(BitStreamWriter writer)
        {
			writer.Write((byte)0x00);
			// The color format follows whether Context["tag"] is a DefineShape3, and Read uses the
			// same test.
			SwfUtility.Write(writer, this._color, writer.Context["tag"] is DefineShape3);
        }

		public override void Read(BitStreamReader reader)
        {
			this._color = SwfUtility.ReadColor(reader, reader.Context["tag"] is DefineShape3);
        }
	}
}
