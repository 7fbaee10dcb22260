/*
 * A straight edge given as a signed offset from the current point. It is encoded in the shortest
 * form that fits: vertical, horizontal or general.
 */
using System;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public partial class ShapeRecordStraight : ShapeRecord
	{
		private System.Drawing.Size _offset;
		
		public ShapeRecordStraight()
		{
		}

		public ShapeRecordStraight(System.Drawing.Size offset)
		{
			_offset = offset;
		}

		public ShapeRecordStraight(int dx, int dy)
		{
			_offset = new System.Drawing.Size(dx, dy);
		}

		public System.Drawing.Size Offset
		{
			get{return _offset;}
			set{_offset = value;}
		}

		public override void Write(BitStreamWriter writer)
		{
			writer.Write(true); // edge record
			writer.Write(true); // straight edge

			// The bit width is the larger of the two offsets' used bits, but at least 3. It is
			// stored minus 2, so a width of 10 bits is written as 8.
			uint numBits = (ushort)Math.Max(3, Math.Max(BitOps.GetUsedBits(_offset.Width), BitOps.GetUsedBits(_offset.Height)));

			// Sizes are 2-17
			writer.WriteBits(numBits-2, 4);
			
			// A general-line flag of false is followed by a vertical-line flag that chooses which
			// single delta follows.
			if(_offset.Width == 0)	// vline
			{
				writer.Write(false);
				writer.Write(true);
				writer.WriteBits(BitOps.PackBits(_offset.Height), numBits);
			}
			else if(_offset.Height == 0)	// hline
			{
				writer.Write(false);
				writer.Write(false);
				writer.WriteBits(BitOps.PackBits(_offset.Width), numBits);
			}
			else
			{
				writer.Write(true);
				writer.WriteBits(BitOps.PackBits(_offset.Width), numBits);
				writer.WriteBits(BitOps.PackBits(_offset.Height), numBits);
			}
		}

		/// <summary>
		/// Reads what follows the two flags that the record collection has already taken.
		/// </summary>
		public override void Read(BitStreamReader reader)
		{
			uint numBits = (uint)reader.ReadBits(4) + 2;
			int width = 0, height = 0;
			if(reader.ReadBit())
			{
				width = (int)BitOps.UnpackBits(reader.ReadBits(numBits), numBits);
				height = (int)BitOps.UnpackBits(reader.ReadBits(numBits), numBits);
			}
			else if(reader.ReadBit())
				height = (int)BitOps.UnpackBits(reader.ReadBits(numBits), numBits);
			else
				width = (int)BitOps.UnpackBits(reader.ReadBits(numBits), numBits);
			_offset = new System.Drawing.Size(width, height);
		}
   }
}
