/*
 * Appends closed outlines to a shape's records: a rectangle as a move plus four relative straight
 * edges, and an ellipse or circle as a move plus eight 45-degree quadratic curves.
 */
using System;
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Shapes
{

	public class ShapeUtility
	{
		public ShapeUtility()
		{
		}

		public static void AddRectangle(Shape shape, int x, int y, int width, int height)
		{
			shape.Records.Add(new ShapeRecordChange(new Point(x,y)));
			shape.Records.Add(new ShapeRecordStraight(width, 0));
			shape.Records.Add(new ShapeRecordStraight(0, height));
			shape.Records.Add(new ShapeRecordStraight(-width, 0));
			// The four deltas sum to zero, so the outline closes at its start.
			shape.Records.Add(new ShapeRecordStraight(0, -height));
		}

		public static void AddCircle(Shape shape, int x, int y, int r)
		{
			AddElipse(shape, x, y, r, r);
		}
			

		public static void AddElipse(Shape shape, int x, int y, int rx, int ry)
		{
			shape.Records.Add(new ShapeRecordChange(new Point(x + rx, y)));

			// Current loc
			int lastX = rx;
			int lastY = 0;

			double tan = Math.Tan(22.5 * Math.PI / 180);

			for(double theta = 45; theta <= 360; theta+=45)
			{
				int cos = (int)(rx * Math.Cos(theta * Math.PI / 180));
				int sin = (int)(ry * Math.Sin(theta * Math.PI / 180));
				
				// The control point lies back along the tangent at the new anchor, tan(22.5°) of a
				// radius away; for rx = ry = 100 at 45 degrees the anchor is (70, 70) and the
				// control (99, 41).
				int nCos = cos + (int)(rx * tan * Math.Cos(((theta - 90) * Math.PI / 180)));
				int nSin = sin + (int)(ry * tan * Math.Sin(((theta - 90) * Math.PI / 180)));

				// Deltas are differences of truncated centre-relative positions, so rounding never
				// accumulates and the last anchor lands exactly on (rx, 0).
				int chgControlX = nCos - lastX;
				int chgControlY = nSin - lastY;

				int chgAnchorX = cos - nCos;
				int chgAnchorY = sin - nSin;

				shape.Records.Add(new ShapeRecordCurved(new Size(chgControlX, chgControlY), new
					Size(chgAnchorX, chgAnchorY)));
				

				lastX = cos;
				lastY = sin;

				

			}
		}

	}
}
