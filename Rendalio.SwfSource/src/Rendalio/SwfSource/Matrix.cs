/*
 * Holds the scale and rotation pairs of a transform matrix as floats and its translation as
 * integers; ToString prints them in scale, rotation, translation order.
 */
using System;
using System.Drawing;

namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for Matrix.
	/// </summary>
	public partial class Matrix : IBitStreamWriteable, IBitStreamReadable
	{
		private PointF _rotation;
		private PointF _scale;
		/// <summary>
		/// An integer point, so the translation keeps no fractional part.
		/// </summary>
		private System.Drawing.Point _translation;

		public PointF Rotation
		{
			get{ return _rotation;}
			set{ _rotation = value;}
		}

		public PointF Scale
		{
			get{ return _scale;}
			set{ _scale = value;}
		}

		public System.Drawing.Point Translation
		{
			get{ return _translation;}
			set{ _translation = value;}
		}
	
		public Matrix()
		{
			_scale = new PointF(1, 1);
		}

		/// <summary>
		/// Writes the MATRIX record: the scale pair when it is not the identity, the rotation pair
		/// when it is not zero, both as 16.16 fixed values, then the translation in twips. The
		/// record is byte aligned, so it ends on a whole byte.
		/// </summary>
		public void Write(BitStreamWriter writer)
		{
			bool hasScale = _scale.X != 1 || _scale.Y != 1;
			writer.Write(hasScale);
			if(hasScale)
				writer.WritePackedBits(new int[]{ BitOps.ToFixedBits32(_scale.X), BitOps.ToFixedBits32(_scale.Y) }, 5);

			bool hasRotate = _rotation.X != 0 || _rotation.Y != 0;
			writer.Write(hasRotate);
			if(hasRotate)
				writer.WritePackedBits(new int[]{ BitOps.ToFixedBits32(_rotation.X), BitOps.ToFixedBits32(_rotation.Y) }, 5);

			writer.WritePackedBits(new int[]{ _translation.X, _translation.Y }, 5);
			writer.Align();
		}

		public void Read(BitStreamReader reader)
		{
			_scale = new PointF(1, 1);
			if(reader.ReadBit())
			{
				int[] s = reader.ReadPackedSDWords(5, 0, 2);
				_scale = new PointF(BitOps.FromFixedBits(s[0]), BitOps.FromFixedBits(s[1]));
			}

			_rotation = PointF.Empty;
			if(reader.ReadBit())
			{
				int[] r = reader.ReadPackedSDWords(5, 0, 2);
				_rotation = new PointF(BitOps.FromFixedBits(r[0]), BitOps.FromFixedBits(r[1]));
			}

			int[] t = reader.ReadPackedSDWords(5, 0, 2);
			_translation = new System.Drawing.Point(t[0], t[1]);
			reader.Align();
		}

		public override string ToString()
		{
			return String.Format("Scale [{0},{1}] Rot [{2},{3}] Trans [{4},{5}]", _scale.X, _scale.Y, _rotation.X, _rotation.Y, _translation.X , _translation.Y);
		}
	}
}
