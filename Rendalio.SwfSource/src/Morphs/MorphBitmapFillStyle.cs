/*
 * Describes a bitmap fill that morphs between two bitmaps and two placement matrices. Write emits
 * the fill-type byte, both bitmap character IDs and both matrices, then pads to a byte boundary.
 * Read starts after the type byte, which MorphFillStyleCollection has already consumed. It
 * resolves each ID through the reader's shared characters dictionary and then reads both matrices.
 */
using System;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphBitmapFillStyle : MorphFillStyle
	{
		private DefineBits		_startBitmap;
		private DefineBits		_endBitmap;
		private BitmapFillType	_type;

		private Matrix			_startMatrix	= new Matrix();
		private Matrix			_endMatrix	= new Matrix();
	
		public MorphBitmapFillStyle()
		{
		}

		public MorphBitmapFillStyle(DefineBits start, DefineBits end)
		{
			_type			= BitmapFillType.NonSmoothedClipped;
			_startBitmap	= start;
			_endBitmap		= end;
			// SWF coordinates are in twips, 1/20 of a pixel, so a scale of 20 draws each bitmap
			// pixel one screen pixel wide.
			_startMatrix.Scale	= new System.Drawing.PointF(20, 20);
			_endMatrix.Scale	= new System.Drawing.PointF(20, 20);
		}

		public MorphBitmapFillStyle(DefineBits start, DefineBits end, BitmapFillType type)
		{
			_type			= type;
			_startBitmap	= start;
			_endBitmap		= end;
			_startMatrix.Scale	= new System.Drawing.PointF(20, 20);
			_endMatrix.Scale	= new System.Drawing.PointF(20, 20);
		}

		public MorphBitmapFillStyle(DefineBits start, DefineBits end, BitmapFillType type, Matrix startMatrix, Matrix endMatrix)
		{
			_type				= type;
			_startBitmap		= start;
			_startMatrix		= startMatrix;
			_endBitmap			= end;
			_endMatrix			= endMatrix;
		}

		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)_type);
			writer.Write(_startBitmap.CharacterID);
			writer.Write(_endBitmap.CharacterID);
			writer.Write(_startMatrix);
			writer.Write(_endMatrix);
			// The matrices are bit-packed; aligning lets the next style start on a whole byte.
			writer.Align();
		}

		public override void Read(BitStreamReader reader)
		{
			ushort	s = reader.ReadWord();
			ushort	e = reader.ReadWord();

			System.Collections.IDictionary d = reader.Context["characters"] as System.Collections.IDictionary;

			// Lookup only covers characters already registered in the context, so both bitmap tags
			// must appear earlier in the file.
			if(d[s] == null)
				throw new CharacterIDInvalidException("Bitmap ID is invalid or Bitmap has not yet been read.");

			if(d[e] == null)
				throw new CharacterIDInvalidException("Bitmap ID is invalid or Bitmap has not yet been read.");

			_startBitmap = d[s] as DefineBits;
			_endBitmap = d[e] as DefineBits;

			_startMatrix	= new Matrix();
			reader.Read(_startMatrix);
			_endMatrix	= new Matrix();
			reader.Read(_endMatrix);

			// Skips the padding bits that Write added after the end matrix.
			reader.Align();
		}
	
		public Matrix StartMatrix
		{
			get{return _startMatrix;}
			set{_startMatrix = value;}
		}

		public Matrix EndMatrix
		{
			get{return _endMatrix;}
			set{_endMatrix = value;}
		}

		public DefineBits StartBitmap
		{
			get{return _startBitmap;}
			set{_startBitmap = value;}
		}

		public DefineBits EndBitmap
		{
			get{return _endBitmap;}
			set{_endBitmap = value;}
		}

		public BitmapFillType Type
		{
			get{return _type;}
			set{_type = value;}
		}
	}
}
