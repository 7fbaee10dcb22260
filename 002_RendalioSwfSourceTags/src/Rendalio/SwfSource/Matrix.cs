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
	
		public override string ToString()
		{
			return String.Format("Scale [{0},{1}] Rot [{2},{3}] Trans [{4},{5}]", _scale.X, _scale.Y, _rotation.X, _rotation.Y, _translation.X , _translation.Y);
		}
	}
}
