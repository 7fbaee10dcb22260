/*
 * Bitmap fill for a plain shape. Write emits the fill-type byte, the bitmap's character ID and the
 * placement matrix, then pads to a byte. Read starts at the character ID, resolves it through the
 * reader's characters dictionary and then reads the matrix.
 */
using System;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Bitmaps;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class BitmapFillStyle : FillStyle
	{
		private DefineBits		_bitmap;
		private BitmapFillType	_type;
		private Matrix			_matrix	= new Matrix();
	
		public BitmapFillStyle()
		{
			_type = BitmapFillType.NonSmoothedClipped;
		}

		public BitmapFillStyle(DefineBits bitmap)
		{
			_type = BitmapFillType.NonSmoothedClipped;
			_bitmap = bitmap;
			// A scale of 20 maps one bitmap pixel to 20 twips, which is one screen pixel.
			_matrix.Scale = new System.Drawing.PointF(20, 20);
		}

		public BitmapFillStyle(DefineBits bitmap, BitmapFillType type)
		{
			_type	= type;
			_bitmap	= bitmap;
			_matrix.Scale = new System.Drawing.PointF(20, 20);
		}

		public BitmapFillStyle(DefineBits bitmap, BitmapFillType type, Matrix matrix)
		{
			_type	= type;
			_bitmap	= bitmap;
			_matrix	= matrix;
		}

		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)_type);
			writer.Write(_bitmap.CharacterID);
			writer.Write(_matrix);
			writer.Align();
		}

		public override void Read(BitStreamReader reader)
		{
			ushort	n = reader.ReadWord();

			System.Collections.IDictionary d = reader.Context["characters"] as System.Collections.IDictionary;

			// Throws when the ID is not yet registered, so the bitmap tag must come before the
			// shape that uses it.
			if(d[n] == null)
				throw new CharacterIDInvalidException("Bitmap ID is invalid or Bitmap has not yet been read.");

			_bitmap = d[n] as DefineBits;

			_matrix	= new Matrix();
			reader.Read(_matrix);

			// Skips the padding that Write added after the bit-packed matrix.
			reader.Align();
		}

		public Matrix Matrix
		{
			get{return _matrix;}
			set{_matrix = value;}
		}

		public DefineBits Bitmap
		{
			get{return _bitmap;}
			set{_bitmap = value;}
		}

		public BitmapFillType Type
		{
			get{return _type;}
			set{_type = value;}
		}
	}
}
