using System;

namespace Rendalio.SwfSource.Tags.Video.H263
{
	/// <summary>
	/// Summary description for YuvData.
	/// </summary>
	public class YuvData
	{
		public byte[] Y;
		public byte[] U;
		public byte[] V;

		public void Initialize(int width, int height)
		{
			Y = new byte[width*height];
			U = new byte[(width * height)/4];
			V = new byte[(width * height)/4];
		}

		public static YuvData FromRgbData(byte[] rgbData, int width, int height)
		{
			YuvData data = new YuvData();
			data.Initialize(width, height);

			// Step 1: Convert RGB to YUV
			for (int i=0; i < height; i++)
			{
				for(int j=0; j < width; j++)
				{
					// Calculate these values for 2x2 blocks (1 set of 4 pixels)

					// Get the pixels and convert them to YUV
					// Process pixel 00
					int rgbOffset = ((i*width)+j)*3;
					double r = rgbData[rgbOffset];
					double g = rgbData[rgbOffset+1];
					double b = rgbData[rgbOffset+2];

					int yVal = (int) ((0.257 * r) + (0.504 * g) + (0.098 * b) + 16);
					data.Y[(i*width)+j] = (byte)yVal;

					if ((j % 2 == 0) && (i % 2 == 0))
					{
                        rgbOffset = ((i*width)+(j+1))*3;			// one pixel to the right
						double r_1 = rgbData[rgbOffset];
						double g_1 = rgbData[rgbOffset+1];
						double b_1 = rgbData[rgbOffset+2];

                        rgbOffset = (((i+1)*width)+j)*3;			// one pixel down
						double r_2 = rgbData[rgbOffset];
						double g_2 = rgbData[rgbOffset+1];
						double b_2 = rgbData[rgbOffset+2];

                        rgbOffset = (((i+1)*width)+(j+1))*3;		// one pixel right, one pixel down
						double r_3 = rgbData[rgbOffset];
						double g_3 = rgbData[rgbOffset+1];
						double b_3 = rgbData[rgbOffset+2];

						// Create an array so we can average the chroma
						int[,] u = new int[2,2];
						u[0,0] = (int)((0.439 * r) - (0.368 * g) - (0.071 * b) + 128);
						u[0,1] = (int)((0.439 * r_1) - (0.368 * g_1) - (0.071*b_1) + 128);
						u[1,0] = (int)((0.439 * r_2) - (0.368 * g_2) - (0.071 * b_2) + 128);
						u[1,1] = (int)((0.439 * r_3) - (0.368 * g_3) - (0.071 * b_3) + 128);

						int[,] v = new int[2,2];
						v[0,0] = (int)(-(0.148 * r) - (0.291 * g) + (0.439 * b) + 128);
						v[0,1] = (int)(-(0.148 * r_1) - (0.291 * g_1) + (0.439 * b_1) + 128);
						v[1,0] = (int)(-(0.148 * r_2) - (0.291 * g_2) + (0.439 * b_2) + 128);
						v[1,1] = (int)(-(0.148 * r_3) - (0.291 * g_3) + (0.439 * b_3) + 128);

						// Average the chroma by getting the average of the 4 values
						int avgU = (u[0,0] + u[0,1] + u[1,0] + u[1,1]) / 4;
						int avgV = (v[0,0] + v[0,1] + v[1,0] + v[1,1]) / 4;

						int y = i/2;
						int x = j/2;

						int wdth = width/2;

						int offset = (y*wdth)+x;
						// By their formulas u holds Cr, which is V, and v holds Cb, which is U.
						data.U[offset] = (byte)avgV;
						data.V[offset] = (byte)avgU;
					}
				}
			}
			
			return data;
		}
	}
}
