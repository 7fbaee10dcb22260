/*
 * A curved edge record that holds the control-point offset and the anchor offset, each relative to
 * the point before it.
 */
using System;
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class ShapeRecordCurved : ShapeRecord
	{
		private Size _offsetControl;
		private Size _offsetAnchor;

		public ShapeRecordCurved()
		{
		}

		public ShapeRecordCurved(Size offsetControl, Size offsetAnchor)
		{
			_offsetControl = offsetControl;
			_offsetAnchor = offsetAnchor;
		}

		public Size OffsetControl
		{
			get {return _offsetControl;}
			set {_offsetControl = value;}
		}

		public Size OffsetAnchor
		{
			get {return _offsetAnchor;}
			set {_offsetAnchor = value;}
		}

		public override void Write(BitStreamWriter writer)
		{
			// Both flag bits (edge, then curved) are written here, but Read does not read them
			// back, because ShapeRecordCollection.Read consumes them to choose this class.
			writer.Write(true); // Type flag

			// Straight flag - set 0 for curve
			writer.Write(false);
			Size cP = this.OffsetControl, aP = this.OffsetAnchor;
			writer.WritePackedBits(new int[]{cP.Width,cP.Height, aP.Width, aP.Height}, 4, -2);			
		}

		public override void Read(BitStreamReader reader)
		{
			int[] v = reader.ReadPackedSDWords(4, 2, 4);
			_offsetControl = new Size(v[0], v[1]);
			_offsetAnchor = new Size(v[2], v[3]);
		}
	}
}
