/*
 * Stores an uncompressed bitmap as a format code, size, optional palette and raw pixel bytes, and
 * converts it to and from GDI+ bitmaps. FromBitmap fills Format8Bit from indexed images, and fills
 * Format24Bit (four bytes A, R, G, B per pixel) from 24- and 32-bit images. ToBitmap decodes these
 * layouts pixel by pixel. Write emits a header, then deflates the palette and pixels together,
 * adding palette alpha only when the context tag is DefineBitsLossless2.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public partial class LosslessBitmapData : Rendalio.SwfSource.IBitStreamWriteable, Rendalio.SwfSource.IBitStreamReadable
	{
		private Rendalio.SwfSource.Tags.Bitmaps.BitmapFormat _bitmapFormat;
		private System.Drawing.Size _size;
		private System.Drawing.Color[] _palette;
		private byte[] _data;

		public LosslessBitmapData()
		{}

		public Bitmap ToBitmap()
		{
			Bitmap b = new Bitmap(this.Size.Width, this.Size.Height);

			if(this.BitmapFormat == BitmapFormat.Format8Bit)
			{
				// Palette indices are read from rows padded to a multiple of 4 bytes, e.g. width 5
				// uses a row length of 8.
				int bmpWidth = this.Size.Width;
				if((this.Size.Width % 4) != 0)
					bmpWidth += 4-(this.Size.Width%4);

				for(int y=0; y<this.Size.Height; y++)
				{
					for(int x=0; x<this.Size.Width; x++)
					{
						b.SetPixel(x, y, this.Palette[(int)this._data[x + y*bmpWidth]]);
					}
				}
			}
			else if(this.BitmapFormat == BitmapFormat.Format16Bit)
			{
				int bmpWidth = this.Size.Width;
				// Rows are padded to an even pixel count; alpha is always 255 for this format.
				if((this.Size.Width % 2) != 0)
					bmpWidth++;

				for(int y=0; y<this.Size.Height; y++)
				{
					for(int x=0; x<this.Size.Width; x++)
					{
						// Each pixel is a reserved bit and 5 bits each of red, green and blue, first
						// byte first, scaled up to 8 bits.
						int index = (x+y*bmpWidth)*2;
						int r = (((int)this._data[index+0] >> 2) & 0x1f) << 3;
						int g = ((((int)this._data[index+0] & 3) << 3) | ((int)this._data[index+1] >> 5)) << 3;
						int bl = ((int)this._data[index+1] & 0x1f) << 3;
											   
						b.SetPixel(x, y, Color.FromArgb(255, r, g, bl));
					}
				}
			}
			else if(this.BitmapFormat == BitmapFormat.Format24Bit)
			{
				for(int y=0; y<this.Size.Height; y++)
				{
					for(int x=0; x<this.Size.Width; x++)
					{
						// No row padding here: pixel (x, y) starts at byte (x + y*Width)*4, and
						// its four bytes feed FromArgb as alpha, red, green, blue.
						int i = (x + y*this.Size.Width)*4;
						b.SetPixel(x, y, Color.FromArgb(_data[i+0], _data[i+1], _data[i+2], _data[i+3]));
					}
				}
			}
			
			// Any other format returns the blank bitmap created above.
			return b;
		}
		
		public static LosslessBitmapData FromBitmap(Bitmap bitmap)
		{
			LosslessBitmapData bd = new LosslessBitmapData();
			bd._size = bitmap.Size;
			
			if(bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				bd._palette = bitmap.Palette.Entries;
				
				BitmapData bmpBD = bitmap.LockBits(new Rectangle(new Point(0,0), bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
				
				if(bmpBD.Stride > 0)
				{
					bd._data = new byte[bmpBD.Stride*bitmap.Height];
					bd._bitmapFormat = BitmapFormat.Format8Bit;
				
					// The rows are copied straight from Scan0 as one block, each padded to the
					// stride, a multiple of 4 bytes as the format's rows are.
					Marshal.Copy(bmpBD.Scan0, bd._data, 0, bmpBD.Stride*bitmap.Height);
				}
				else
				{
					throw new Exception("Negative stride");
				}
				
				bitmap.UnlockBits(bmpBD);
			}
			else if(bitmap.PixelFormat == PixelFormat.Format24bppRgb || bitmap.PixelFormat == PixelFormat.Format32bppArgb || bitmap.PixelFormat == PixelFormat.Format32bppRgb)
			{
				// Locking as Format32bppPArgb turns every accepted source format into 4 bytes per
				// pixel with colour premultiplied by alpha.
				BitmapData bmpBD = bitmap.LockBits(new Rectangle(new Point(0,0), bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
				if(bmpBD.Stride > 0)
				{
					bd._bitmapFormat = BitmapFormat.Format24Bit;

					int len = bitmap.Width*bitmap.Height*4;
					bd._data = new byte[len];

					Marshal.Copy(bmpBD.Scan0, bd._data, 0, len);
				
					// Reverses each pixel from memory order B, G, R, A to A, R, G, B, e.g. 10, 20,
					// 30, 255 becomes 255, 30, 20, 10.
					for(int i=0; i<len; i+=4)
					{
						byte chanB0 = bd._data[i+0];
						byte chanB1 = bd._data[i+1];
						byte chanB2 = bd._data[i+2];
						byte chanB3 = bd._data[i+3];
						
						bd._data[i+0] = chanB3;
						bd._data[i+1] = chanB2;
						bd._data[i+2] = chanB1;
						bd._data[i+3] = chanB0;
					}
				}
				else
				{
					throw new Exception("Negative stride");
				}

				bitmap.UnlockBits(bmpBD);
			}

			// Other pixel formats return an object with the default format and null Data.
			return bd;
		}

		public Rendalio.SwfSource.Tags.Bitmaps.BitmapFormat BitmapFormat
		{
			get { return _bitmapFormat; }
			set { _bitmapFormat = value; }
		}

		public System.Drawing.Size Size
		{
			get { return _size; }
			set { _size = value; }
		}

		public System.Drawing.Color[] Palette
		{
			get { return _palette; }
		}

		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}

		#region IBitStreamWriteable Members

		public void Write(Rendalio.SwfSource.BitStreamWriter writer)
		{
			writer.Write((byte)_bitmapFormat);
			writer.Write((ushort)_size.Width);
			writer.Write((ushort)_size.Height);
			
			// Lets flush the header stuff
			writer.Flush();

			MemoryStream ms = new MemoryStream();
		
			// Only images wider and taller than 16 pixels are compressed; a 16x100 image is stored
			// uncompressed, still inside a zlib stream.
			Deflater d = new Deflater(_size.Width > 16 && _size.Height > 16 ? Deflater.BEST_COMPRESSION : Deflater.NO_COMPRESSION, false);
			DeflaterOutputStream zos = new DeflaterOutputStream(ms, d);

			if(_bitmapFormat == Rendalio.SwfSource.Tags.Bitmaps.BitmapFormat.Format8Bit)
			{
				if(_palette.Length < 1)
					throw new Exception("Palette must contain at least one color");
			
				// The colour count minus one is written outside the compressed block, e.g. 256
				// colours write 255, so at most 256 colours fit.
				writer.Write((byte)(_palette.Length - 1));
				writer.Flush();
				
				foreach(Color c in _palette)
				{
					// We can save the alpha data
					bool alpha = (writer.Context["tag"] is DefineBitsLossless2);
					zos.WriteByte(c.R);
					zos.WriteByte(c.G);
					zos.WriteByte(c.B);
					if(alpha)
						zos.WriteByte(c.A);
				}
			}

			// Pixel bytes follow the palette inside the same compressed block.
			zos.Write(_data, 0, _data.Length);

			zos.Close();

			byte[] data = ms.ToArray();
			foreach(byte b in (byte[])data)
				writer.Write(b);
		}

		#endregion

		/// <summary>
		/// Reads the header, then inflates the rest of the tag into the palette and the pixels.
		/// </summary>
		public void Read(Rendalio.SwfSource.BitStreamReader reader)
		{
			_bitmapFormat = (BitmapFormat)reader.ReadByte();
			_size = new Size(reader.ReadWord(), reader.ReadWord());

			int colors = 0;
			uint headerLength = 7;
			if(_bitmapFormat == BitmapFormat.Format8Bit)
			{
				colors = reader.ReadByte() + 1;
				headerLength++;
			}

			DefineBits tag = (DefineBits)reader.Context["tag"];
			byte[] compressed = new byte[tag.Length - headerLength];
			reader.Stream.Read(compressed, 0, compressed.Length);

			MemoryStream ms = new MemoryStream();
			InflaterInputStream iis = new InflaterInputStream(new MemoryStream(compressed));
			byte[] buffer = new byte[4096];
			int read;
			while((read = iis.Read(buffer, 0, buffer.Length)) > 0)
				ms.Write(buffer, 0, read);
			byte[] data = ms.ToArray();

			bool alpha = tag is DefineBitsLossless2;
			int entry = alpha ? 4 : 3;
			_palette = new Color[colors];
			for(int i=0; i<colors; i++)
			{
				int n = i * entry;
				_palette[i] = Color.FromArgb(alpha ? data[n+3] : 255, data[n], data[n+1], data[n+2]);
			}

			_data = new byte[data.Length - colors * entry];
			Array.Copy(data, colors * entry, _data, 0, _data.Length);
		}
	}
}
