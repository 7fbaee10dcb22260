/*
 * Tag 9 with a fixed length of 3 given to the base, holding one colour written and read through
 * SwfUtility with the same false flag on both sides.
 */
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Control
{
	public class SetBackgroundColor : TagBase
	{
		private Color _color;
		
		public SetBackgroundColor(): base(9, 3)
		{}

		public SetBackgroundColor(Color color): base(9, 3)
		{
			_color = color;
		}

		public Color Color
		{
			get{ return _color; }
			set{ _color = value; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			SwfUtility.Write(stream, _color, false);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_color = SwfUtility.ReadColor(stream, false);
		}
	}
}
