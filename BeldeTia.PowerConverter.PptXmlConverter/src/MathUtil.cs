/*
 * Computes path lengths: straight segments directly from their end points, and cubic Bezier curves
 * by integrating over t from 0 to 1 with Simpson-style sums. GetBezierLength creates a new
 * calculator on every call because BezierArcLength stores polynomial coefficients in instance
 * fields that balf then reads during the integration.
 */
using System;
using System.Drawing;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class MathUtil
	{
		protected MathUtil()
		{
		}

		public static double GetBezierLength(Point p1, Point p2, Point p3, Point p4)
		{
			BezierLengthCalculator calculator = new BezierLengthCalculator();
			return calculator.BezierArcLength(p1, p2, p3, p4);
		}

		public static double GetLineLength(Point p1, Point p2)
		{
			// Euclidean distance; for example, (0,0) to (3,4) gives 5.
			return Math.Sqrt(Math.Pow((double)(p1.X - p2.X), 2.0) + Math.Pow((double)(p1.Y - p2.Y), 2.0));
		}

		public class BezierLengthCalculator
		{
			private double q1;
			private double q2;
			private double q3;
			private double q4;
			private double q5;

			private delegate double balfHandler(double t);

			/// <summary>
			/// Evaluates the quartic q1·t⁴ + q2·t³ + q3·t² + q4·t + q5 by Horner's rule and returns
			/// its square root as the integrand.
			/// </summary>
			private double balf(double t)
			{
				double result = q5 + t * (q4 + t * (q3 + t * (q2 + t * q1)));
				result = Math.Sqrt(result);
				return result;
			}

			private double Simpson(balfHandler f, double a, double b, int n_limit, double TOLERANCE)
			{
				int n = 1;
				double multiplier = (b - a) / 6.0;
				double endsum = f(a) + f(b);
				double interval = (b - a) / 2.0;
				double asum = 0.0;
				double bsum = f(a + interval);
				double est1 = multiplier * (endsum + 2.0 * asum + 4.0 * bsum);
				// Seeding est0 at twice est1 makes the loop run at least once unless est1 is zero.
				double est0 = 2.0 * est1;

				// Stops when n reaches n_limit (doubling from 1, that is at most ten passes for
				// 1024), when the estimate is zero, or when the relative change between passes is
				// at most 1e-8.
				while (n < n_limit && (Math.Abs(est1) > 0.0 && Math.Abs((est1 - est0) / est1) > 1e-08))
				{
					n *= 2;
					multiplier /= 2.0;
					interval /= 2.0;
					// Samples from the previous pass move into asum with weight 2, and the new
					// samples at odd multiples of step fill bsum with weight 4.
					asum += bsum;
					bsum = 0.0;
					est0 = est1;
					double step = interval / (2.0 * n);
					for (int i = 1; i < 2 * n; i += 2)
					{
						double t = a + i * step;
						bsum += f(t);
					}
					est1 = multiplier * (endsum + 2.0 * asum + 4.0 * bsum);
				}
				return est1;
			}

			public double BezierArcLength(Point p1, Point p2, Point p3, Point p4)
			{
				// k1 to k4 are the power-basis coefficients of the curve, B(t) = k1·t³ + k2·t² +
				// k3·t + k4, all computed in integer arithmetic.
				Point k1 = new Point(-p1.X + 3 * (p2.X - p3.X) + p4.X, -p1.Y + 3 * (p2.Y - p3.Y) + p4.Y);
				Point k2 = new Point(3 * (p1.X + p3.X) - 6 * p2.X, 3 * (p1.Y + p3.Y) - 6 * p2.Y);
				Point k3 = new Point(3 * (p2.X - p1.X), 3 * (p2.Y - p1.Y));
				Point k4 = new Point(p1.X, p1.Y);

				q1 = 9.0 * (Math.Pow((double)k1.X, 2.0) + Math.Pow((double)k1.Y, 2.0));
				q2 = 12.0 * (k1.X * k2.X + k1.Y * k2.Y);
				q3 = 3.0 * (k1.X * k3.X + k1.Y * k3.Y) + 4.0 * (Math.Pow((double)k2.X, 2.0) + Math.Pow((double)k2.Y, 2.0));
				q4 = 4.0 * (k2.X * k3.X + k2.Y * k3.Y);
				q5 = Math.Pow((double)k3.X, 2.0) + Math.Pow((double)k3.Y, 2.0);

				double length = Simpson(new balfHandler(balf), 0.0, 1.0, 1024, 0.001);
				return length;
			}
		}
	}
}
