/*
 * Does 2D affine maths on the SwfSource Matrix. Scale holds the diagonal terms, Rotation the cross
 * terms and Translation an integer offset. ApplyMatrix moves a point, and MultiplyMatricies
 * combines two matrices. GetShapeMatrix builds a shape transform by chaining single-purpose
 * matrices through MultiplyMatricies.
 */
using System;
using System.Drawing;
using System.Web;
using Rendalio.SwfSource;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for ShapeUtility.
	/// </summary>
	/// 
	public class ShapeUtility
	{
		/// <summary>
		/// Multiplies the rotation argument of GetShapeMatrix to give the angle passed to Math.Cos
		/// and Math.Sin.
		/// </summary>
		private const double _radianFactor = Math.PI / 180.0;

		public ShapeUtility()
		{

		}
		/// <summary>
		/// Returns p2 minus p1, so (10,20) to (15,12) gives width 5 and height -8.
		/// </summary>
		public static Size GetDelta(Point p1, Point p2)
		{
			return new Size(p2.X - p1.X, p2.Y - p1.Y);
		}

		/// <summary>
		/// The linear part is truncated toward zero before the integer translation is added. For
		/// example, point (3,0) with Scale.X 1.5, Rotation.Y 0 and Translation (10,10) maps to
		/// (14,10).
		/// </summary>
		public static Point ApplyMatrix(Point p, Matrix m)
		{
			return new Point((int)(p.X * m.Scale.X + p.Y * m.Rotation.X) + m.Translation.X,
				(int)(p.X * m.Rotation.Y + p.Y * m.Scale.Y) + m.Translation.Y);
		}

		/// <summary>
		/// With translate true, m1's offset is passed through m2's scale and rotation terms, m2's
		/// offset is added, and the result is truncated. With translate false, m2's offset is
		/// ignored and m1's offset is kept.
		/// </summary>
		public static Matrix MultiplyMatricies(Matrix m1, Matrix m2, bool translate)
		{
			Matrix m3 = new Matrix();
			m3.Scale = new PointF(m1.Scale.X * m2.Scale.X + m1.Rotation.Y * m2.Rotation.X, 
				m1.Scale.Y * m2.Scale.Y + m1.Rotation.X * m2.Rotation.Y);
			m3.Rotation = new PointF(m1.Rotation.X * m2.Scale.X + m1.Scale.Y * m2.Rotation.X,
				m1.Scale.X * m2.Rotation.Y + m1.Rotation.Y * m2.Scale.Y);
			if(translate)
				m3.Translation = new Point((int)(m1.Translation.X * m2.Scale.X + m1.Translation.Y * m2.Rotation.X + m2.Translation.X),
					(int)(m1.Translation.X * m2.Rotation.Y + m1.Translation.Y * m2.Scale.Y + m2.Translation.Y));
			else
				m3.Translation = m1.Translation;			
			return m3;
		}
		
		public static Matrix MultiplyMatricies(Matrix m1, Matrix m2)
		{
			return MultiplyMatricies(m1, m2, true);
		}

		/// <summary>
		/// Steps are chained in a fixed order: translate, rotate, vertical flip, horizontal flip,
		/// then scale. A step is skipped when its argument leaves it as the identity, and the
		/// offsets are truncated to whole numbers.
		/// </summary>
		public static Matrix GetShapeMatrix(
			float offsetX, 
			float offsetY, 
			float scaleX, 
			float scaleY, 
			float rotation,
			bool vertFlip,
			bool horizFlip)
		{

			// MATRIX = [scaleX * cos(theta)  scaleX * sin(theta) ]  
			//		    [scaleY * -sin(theta)  scaleY * cos(theta)	]

			// where theta is the rotation angle
			Matrix m = new Matrix();

		
			//translate first
			if(offsetX != 0 || offsetY != 0)
			{
				Matrix translate = new Matrix();
				translate.Translation = new Point((int)offsetX, (int)offsetY);
				m = MultiplyMatricies(m, translate); 
			}
		
			if(rotation != 0)
			{
				double radians = rotation * _radianFactor;

				Matrix rot = new Matrix();
				// Both diagonal terms are the cosine, and the cross terms are +sine and -sine,
				// following the layout sketched above.
				rot.Scale =	new PointF((float)Math.Cos(radians), (float)Math.Cos(radians));
				rot.Rotation = new PointF((float)Math.Sin(radians) , (float)-Math.Sin(radians));			
				m = MultiplyMatricies(m, rot); 
			}

			if(vertFlip)
			{
				Matrix vert = new Matrix();
				vert.Scale = new PointF(1 ,-1);
				m = MultiplyMatricies(m, vert); 
			}

			if(horizFlip)
			{
				Matrix horiz = new Matrix();
				horiz.Scale = new PointF(-1 , 1);
				m = MultiplyMatricies(m, horiz); 
			}

			// Scale is applied last with translation on, so the offset set earlier also passes
			// through these scale terms.
			if(scaleY != 1 || scaleX != 1)
			{
				Matrix scale = new Matrix();
				scale.Scale = new PointF(scaleX, scaleY);
				m = MultiplyMatricies(m, scale); 
			}

			return m;
		}
	}
}
