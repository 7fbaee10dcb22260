/*
 * Converts between twips and pixels and reads and writes rectangles and colours in their stream
 * layouts.
 */
using System.Drawing;


namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for SwfUtility.
	/// </summary>
	public class SwfUtility
	{
		public SwfUtility()
		{
			
		}

		/// <summary>
		/// Twenty twips per pixel; integer division drops the remainder, so 30 twips give 1 pixel.
		/// </summary>
		public static uint TwipsToPixels(uint p)
		{
			return p/20;
		}

		public static int TwipsToPixels(int p)
		{
			return p/20;
		}

		public static uint PixelsToTwips(uint p)
		{
			return p*20;
		}

		public static int PixelsToTwips(int p)
		{
			return p*20;
		}

		public static void Write(BitStreamWriter writer, Rectangle rect)
		{
			// Order is left, right, top, bottom behind a 5-bit width header, and the Int32 packing
			// gives each value a sign bit.
			writer.WritePackedBits(new int[] { rect.Left, rect.Right, rect.Top, rect.Bottom}, 5);
		}

		public static void Write(BitStreamWriter writer, Color c, bool withAlpha)
		{
			writer.WriteBits((byte)c.R, 8);
			writer.WriteBits((byte)c.G, 8);
			writer.WriteBits((byte)c.B, 8);
			if(withAlpha)
			{
				writer.WriteBits((byte)c.A, 8);
			}
		}
		public static Rectangle ReadRect(BitStreamReader reader)
		{
			int[] b = reader.ReadPackedSDWords(5, 0, 4);

			// Fields come back as xmin, xmax, ymin, ymax, so the width is xmax minus xmin: 0 and
			// 11000 give a width of 11000.
			return new Rectangle(b[0], b[2], b[1]-b[0], b[3]-b[2]);
		}

		public static Color ReadColor(BitStreamReader reader, bool withAlpha)
		{
			byte r = 0;
			byte g = 0;
			byte b = 0;
			// Alpha stays 255 when the colour has no alpha byte.
			byte a = 255;
			r = reader.ReadByte();
			g = reader.ReadByte();
			b = reader.ReadByte();
			if(withAlpha)
			{
				a = reader.ReadByte();
			}
			return Color.FromArgb(a, r, g, b);
		}
	}
}
