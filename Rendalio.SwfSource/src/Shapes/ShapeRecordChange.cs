/*
 * Style-change record that moves the pen, selects fill and line styles, and may introduce new
 * style arrays. Write emits the non-edge flag and five state flags, then only the fields whose
 * flags are set. The records of one shape share the writer's Context. In it, fillBits and lineBits
 * give index widths, fillStyles and lineStyles hold the lists that indices refer to, and tag
 * decides whether new arrays are written. The first record seeds any missing widths from its own
 * counts. A record with new styles replaces all four entries for the records that follow it.
 */
using System;
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public partial class ShapeRecordChange : ShapeRecord
	{
		private Point		_moveTo;
		
		private FillStyleBase	_fillStyle0;
		
		/// <summary>
		/// Each flag decides whether its value is written; the constructors and the MoveTo setter
		/// set them together with the values.
		/// </summary>
		private	bool			_changeFillStyle0;
		private bool			_changeFillStyle1;
		private bool			_changeLineStyle;
		private bool			_move;
		
		private FillStyleBase	_fillStyle1;
		private LineStyleBase	_lineStyle;
		
		/// <summary>
		/// Non-empty lists make this record carry new style arrays.
		/// </summary>
		private FillStyleCollection			_fillStyles			= new FillStyleCollection();
		private LineStyleCollection			_lineStyles			= new LineStyleCollection();

		public ShapeRecordChange() 
		{
		}

		public ShapeRecordChange(Point moveTo) 
		{
			_moveTo = moveTo;
			_move = true;
		}
		
		public ShapeRecordChange(Point moveTo, FillStyleBase fillStyle) 
		{
			_moveTo = moveTo;
			_move = true;
			_fillStyle0 = fillStyle;
			_changeFillStyle0 = true;
		}

		public ShapeRecordChange(Point moveTo, FillStyleBase fillStyle, LineStyleBase lineStyle) 
		{
			_moveTo = moveTo;
			_move = true;
			_fillStyle0 = fillStyle;
			_lineStyle = lineStyle;
			_changeLineStyle = true;
			_changeFillStyle0 = true;
		}

		public bool NewStyles
		{
			get{return (_lineStyles.Count > 0 || _fillStyles.Count > 0);}
		}

		public ShapeRecordChange(Point moveTo, FillStyleBase fillStyle0, LineStyleBase lineStyle, FillStyleBase fillStyle1) 
		{
			_moveTo = moveTo;
			_move = true;
			_fillStyle0 = fillStyle0;
			_lineStyle	= lineStyle;
			_fillStyle1	= fillStyle1;
			_changeLineStyle = true;
			_changeFillStyle0 = true;
			_changeFillStyle1 = true;
		}

		public Point MoveTo
		{
			get{return _moveTo;}
			set
			{
				_moveTo = value;
				_move = true;
			}
		}
		public FillStyleBase FillStyle0
		{
			get{return _fillStyle0;}
			set{_fillStyle0 = value;}
		}

		public bool ChangeFillStyle0
		{
			get{return _changeFillStyle0;}
			set{_changeFillStyle0 = value;}
		}
		public bool ChangeFillStyle1
		{
			get{return _changeFillStyle1;}
			set{_changeFillStyle1 = value;}
		}
		public bool ChangeLineStyle
		{
			get{return _changeLineStyle;}
			set{_changeLineStyle = value;}
		}
		public bool Move
		{
			get{return _move;}
			set{_move = value;}
		}
		public FillStyleBase FillStyle1
		{
			get{return _fillStyle1;}
			set{_fillStyle1 = value;}
		}
		public LineStyleBase LineStyle
		{
			get{return _lineStyle;}
			set{_lineStyle = value;}
		}

		public override void Write(BitStreamWriter writer)
		{
			bool stateNewStyles = (this._fillStyles.Count > 0 || this._lineStyles.Count > 0);
			
			writer.Write(false);				// not an edge record
			
			writer.Write(stateNewStyles);
			
			writer.Write(this._changeLineStyle);
			writer.Write(this._changeFillStyle1);
			writer.Write(this._changeFillStyle0);
			
			writer.Write(this._move);
			
			if(this._move)
			{
				writer.WritePackedBits(new int[]{this._moveTo.X, this._moveTo.Y}, 5);
			}

			// When no width is stored yet, it is taken from this record's own style counts.
			if(writer.Context["fillBits"] == null)
				writer.Context["fillBits"] = BitOps.GetUsedBits((ushort)this._fillStyles.Count);

			if(writer.Context["lineBits"] == null)
				writer.Context["lineBits"] = BitOps.GetUsedBits((ushort)this._lineStyles.Count);

			ushort bitsFill = Convert.ToUInt16(writer.Context["fillBits"]);
			ushort bitsLine = Convert.ToUInt16(writer.Context["lineBits"]);

			// Indices are 1-based into the current context list, so the list's third entry is
			// written as 3, using bitsFill bits.
			if(this._changeFillStyle0)
				writer.WriteBits((ushort)((System.Collections.IList)writer.Context["fillStyles"]).IndexOf(this._fillStyle0) + 1u, bitsFill);

			if(this._changeFillStyle1)
				writer.WriteBits((ushort)((System.Collections.IList)writer.Context["fillStyles"]).IndexOf(this._fillStyle1) + 1u, bitsFill);

			if(this._changeLineStyle)
				writer.WriteBits((ushort)((System.Collections.IList)writer.Context["lineStyles"]).IndexOf(this._lineStyle) + 1u, bitsLine);

			if(writer.Context["tag"] is DefineShape)
			{
				// Write fill and style arrays, if needed
				if(stateNewStyles)
				{
					// The indices above were resolved against the previous lists and widths; the
					// context switches to the new ones only after this record's own arrays are
					// written. The arrays start on a whole byte.
					writer.Align();
					writer.Write(this._fillStyles);
					writer.Write(this._lineStyles);

					writer.Context["fillBits"] = BitOps.GetUsedBits((ushort)this._fillStyles.Count);
					writer.Context["lineBits"] = BitOps.GetUsedBits((ushort)this._lineStyles.Count);

					writer.Context["fillStyles"] = this._fillStyles;
					writer.Context["lineStyles"] = this._lineStyles;
					
					// Each 4-bit field holds the used bits of a style count, which sets how wide
					// the indices of the following records are.
					writer.WriteBits(BitOps.GetUsedBits((uint)this._fillStyles.Count), 4);
					writer.WriteBits(BitOps.GetUsedBits((uint)this._lineStyles.Count), 4);
				}
			}
		}

		/// <summary>
		/// Reads what follows the non-edge flag that the record collection has already taken,
		/// resolving style indices against the reader's context as Write does.
		/// </summary>
		public override void Read(BitStreamReader reader)
		{
			bool stateNewStyles = reader.ReadBit();
			this._changeLineStyle = reader.ReadBit();
			this._changeFillStyle1 = reader.ReadBit();
			this._changeFillStyle0 = reader.ReadBit();
			this._move = reader.ReadBit();

			if(this._move)
			{
				int[] p = reader.ReadPackedSDWords(5, 0, 2);
				this._moveTo = new Point(p[0], p[1]);
			}

			uint bitsFill = Convert.ToUInt32(reader.Context["fillBits"]);
			uint bitsLine = Convert.ToUInt32(reader.Context["lineBits"]);

			if(this._changeFillStyle0)
				this._fillStyle0 = (FillStyleBase)GetStyle(reader.Context["fillStyles"], reader.ReadBits(bitsFill));
			if(this._changeFillStyle1)
				this._fillStyle1 = (FillStyleBase)GetStyle(reader.Context["fillStyles"], reader.ReadBits(bitsFill));
			if(this._changeLineStyle)
				this._lineStyle = (LineStyleBase)GetStyle(reader.Context["lineStyles"], reader.ReadBits(bitsLine));

			if(stateNewStyles && reader.Context["tag"] is DefineShape)
			{
				reader.Align();
				reader.Read(this._fillStyles);
				reader.Read(this._lineStyles);

				reader.Context["fillStyles"] = this._fillStyles;
				reader.Context["lineStyles"] = this._lineStyles;
				reader.Context["fillBits"] = (int)reader.ReadBits(4);
				reader.Context["lineBits"] = (int)reader.ReadBits(4);
			}
		}

		private static object GetStyle(object styles, ulong index)
		{
			return index == 0 ? null : ((System.Collections.IList)styles)[(int)index - 1];
		}
	}
}
