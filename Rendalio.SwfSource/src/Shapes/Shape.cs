/*
 * Models a shape's drawing records, their bit-level serialization and a bounding-box estimate.
 * ShapeWithStyle writes its fill and line style lists and stores them in the writer context. Shape
 * then derives from their counts the bit widths the records use to index styles, and keeps those
 * widths in the context while ShapeRecordCollection writes the records. On read, the widths come
 * from the stream instead. A written record list always ends with an end record, and reading stops
 * at the first change record with every flag off.
 */
using System;
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class ShapeRecordCollection : System.Collections.CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(ShapeRecord record)
		{
			return List.Add(record);
		}

		public void Insert(int i, ShapeRecord value)
		{
			List.Insert(i, value);
		}

		public int IndexOf(ShapeRecord r)
		{
			return List.IndexOf(r);
		}

		public ShapeRecord this[int i]
		{
			get {return this.List[i] as ShapeRecord;}
			set {this.List[i] = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			foreach(ShapeRecord r in List)
			{
				writer.Write(r);
			}

			// An end record is appended unless the list already ends with one, so an empty list
			// still writes a single end record.
			if(List.Count == 0 || !(this[List.Count - 1] is ShapeRecordEnd))
			{
				writer.Write(new ShapeRecordEnd());
			}
		}

		public void Read(BitStreamReader reader)
		{
			while(true)
			{
				// The first bit tells change records (0) from edges (1); these flag bits are
				// consumed here, so the record classes' Read methods start after them.
				bool isCurveOrEnd = reader.ReadBit();
				if(!isCurveOrEnd)
				{
					ShapeRecordChange src = new ShapeRecordChange();
					reader.Read(src);
					// A change record with every flag off is the terminator: it is stored as a
					// ShapeRecordEnd and reading stops.
					if(src.Move == false && src.ChangeLineStyle == false && src.ChangeFillStyle1 == false && src.ChangeFillStyle0 == false && src.NewStyles == false)
					{
						List.Add(new ShapeRecordEnd());
						return;
					}
					else
					{
						List.Add(src);					}
				}
				else
				{
					bool isStraight = reader.ReadBit();

					if(isStraight)
					{
						ShapeRecordStraight srs = new ShapeRecordStraight();
						reader.Read(srs);
						List.Add(srs);
					}
					else
					{
						ShapeRecordCurved src = new ShapeRecordCurved();
						reader.Read(src);
						List.Add(src);
					}
				}
			}
		}
	}

	public class Shape : IBitStreamWriteable, IBitStreamReadable
	{
		private ShapeRecordCollection _records = new ShapeRecordCollection();

		public Shape()
		{
		}

		/// <summary>
		/// Walks the records while tracking the pen position and current line width, and unions in
		/// a square of that width centred on each point reached; a 20-wide line moved to (100, 50)
		/// contributes the rectangle (90, 40, 20, 20).
		/// </summary>
		public Rectangle GetBounds()
		{
			ushort curWidth = 0;

			Rectangle rc = Rectangle.Empty;
			Point curPos = Point.Empty;

			foreach(ShapeRecord sr in this._records)
			{
				if(sr is ShapeRecordChange)
				{
					ShapeRecordChange src = sr as ShapeRecordChange;
					// A change record without a line style keeps the previous width; a morph line
					// style counts with the larger of its start and end widths.
					if(src.LineStyle != null)
					{
						if(src.LineStyle is LineStyle)
						{
							curWidth = ((LineStyle)src.LineStyle).Width;
						}
						else
						{
							curWidth = Math.Max(((Rendalio.SwfSource.Tags.Morphs.MorphLineStyle)src.LineStyle).StartWidth,
								((Rendalio.SwfSource.Tags.Morphs.MorphLineStyle)src.LineStyle).EndWidth);
						}
					}
					if(src.Move)
					{
						// The first move starts the rectangle and later moves extend it.
						if(!rc.IsEmpty)
						{
							rc = Rectangle.Union(rc, new Rectangle(src.MoveTo - new Size(curWidth / 2, curWidth / 2), new
								Size(curWidth, curWidth)));
							curPos = src.MoveTo;
						}
						else
						{
							rc = new Rectangle(src.MoveTo - new Size(curWidth / 2, curWidth / 2), new
								Size(curWidth, curWidth));
							curPos = src.MoveTo;
						}
					}
				}
				else if(sr is ShapeRecordStraight)
				{
					curPos += ((ShapeRecordStraight)sr).Offset;
					rc = Rectangle.Union(rc, new Rectangle(curPos - new Size(curWidth / 2, curWidth / 2), new
						Size(curWidth, curWidth)));
				}
				else if(sr is ShapeRecordCurved)
				{
					// Offsets are relative: the control point is reached from the current position
					// and the anchor from the control point, and both are added to the box.
					curPos += ((ShapeRecordCurved)sr).OffsetControl;
					rc = Rectangle.Union(rc, new Rectangle(curPos - new Size(curWidth / 2, curWidth / 2), new
						Size(curWidth, curWidth)));
					curPos += ((ShapeRecordCurved)sr).OffsetAnchor;
					rc = Rectangle.Union(rc, new Rectangle(curPos - new Size(curWidth / 2, curWidth / 2), new
						Size(curWidth, curWidth)));
				}
			}
			return rc;
		}

		public ShapeRecordCollection Records
		{
			get {return _records;}
			set {_records = value;}
		}

		public virtual void Write(BitStreamWriter writer)
		{
			// Reads the style lists that ShapeWithStyle.Write left in the context, so those
			// entries must be set before this runs.
			ushort fillSize = (ushort)Rendalio.SwfSource.BitOps.GetUsedBits((ushort)((System.Collections.IList)writer.Context["fillStyles"]).Count);
			ushort lineSize = (ushort) Rendalio.SwfSource.BitOps.GetUsedBits((ushort)((System.Collections.IList)writer.Context["lineStyles"]).Count);
			
			writer.WriteBits((uint)fillSize, 4);
			writer.WriteBits((uint)lineSize, 4);
			// The records index the styles at the widths just written.
			writer.Context["fillBits"] = fillSize;
			writer.Context["lineBits"] = lineSize;
			writer.Write(_records);

			// The widths are cleared once the records are written, so they hold only while this
			// shape's records are serialized.
			writer.Context["fillBits"] = null;
			writer.Context["lineBits"] = null;
		}

		public virtual void Read(BitStreamReader reader)
		{
			// The 4-bit widths go into the context as ints before the records are read, because
			// the records index styles at these widths.
			reader.Context["fillBits"] = (int)reader.ReadBits(4);
			reader.Context["lineBits"] = (int)reader.ReadBits(4);

			reader.Read(_records);
		}

	}

	public class ShapeWithStyle : Shape
	{
		private FillStyleCollection _fillStyles = new FillStyleCollection();
		private LineStyleCollection _lineStyles = new LineStyleCollection();
		
		public ShapeWithStyle()
		{
		}

		public FillStyleCollection FillStyles
		{
			get {return _fillStyles;}
		}

		public LineStyleCollection LineStyles
		{
			get {return _lineStyles;}
		}

		public override void Write(BitStreamWriter writer)
		{
			//The fillBits and LineBits are the number of bits used to index into the fill and line style arrays respectivley
			ushort fillBits = (ushort)Rendalio.SwfSource.BitOps.GetUsedBits((ushort)_fillStyles.Count);
			ushort lineBits = (ushort)Rendalio.SwfSource.BitOps.GetUsedBits((ushort)this._lineStyles.Count);

			// Store fillstyles and linestyles in context
			writer.Context["fillStyles"] = this._fillStyles;
			writer.Context["lineStyles"] = this._lineStyles;

			// Store number of bits used to index styles in context
			writer.Context["fillBits"] = fillBits;
			writer.Context["lineBits"] = lineBits;		
		
			// Styles are written before base.Write, which reads their counts from the context
			// entries set above.
			writer.Write(_fillStyles);
			writer.Write(_lineStyles);

			base.Write(writer);
		}

		public override void Read(BitStreamReader reader)
		{
			reader.Read(_fillStyles);
			reader.Read(_lineStyles);

			// Styles are read first and placed in the context before base.Read decodes the records
			// that refer to them.
			reader.Context["fillStyles"] = this._fillStyles;
			reader.Context["lineStyles"] = this._lineStyles;

			base.Read(reader);		
		}
	}
}
