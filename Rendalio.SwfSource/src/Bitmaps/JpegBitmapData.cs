/*
 * Holds JPEG-encoded image bytes plus a separate alpha plane of one byte per pixel, and converts
 * both to and from GDI+ bitmaps. Read and Write look up the tag stored under "tag" in the stream
 * context. For DefineBitsJpeg3 the JPEG bytes are preceded by their length and followed by alpha
 * bytes; otherwise only the JPEG bytes are used. Read sizes the data from the enclosing tag's
 * Length, which includes the 2-byte character ID read just before and, for DefineBitsJpeg3, the
 * 4-byte length.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public class JpegBitmapData : Rendalio.SwfSource.IBitStreamWriteable, Rendalio.SwfSource.IBitStreamReadable
	{
		private byte[] _data = null;
		private byte[] _alphaData = null;
	
		public JpegBitmapData()
		{}
		
		public static JpegBitmapData FromBitmap(Bitmap b)
		{
			return JpegBitmapData.FromBitmap(b, 75);
		}
		
		public Bitmap ToBitmap()
		{

			// The stream is not disposed, since GDI+ may go on reading it for the life of the
			// returned image.
			MemoryStream s = new MemoryStream(_data);
			s.Position = 0;

            return (Bitmap)System.Drawing.Image.FromStream(s);
		}
		
		public static JpegBitmapData FromBitmap(Bitmap b, int quality)
		{
			JpegBitmapData j = new JpegBitmapData();
			
			MemoryStream ms = new MemoryStream();

			EncoderParameters encoderParams = new EncoderParameters(1);
			encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
			
			ImageCodecInfo ici = null;
			// If several encoders report image/jpeg, the last one found is used.
			foreach(ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
			{
				if(encoder.MimeType == "image/jpeg")
				{
					ici = encoder;
				}
			}
			
			b.Save(ms, ici, encoderParams);
			
			j._data = ms.ToArray();
			
			// Alpha is one byte per pixel in row order, e.g. a 3x2 image gives 6 bytes.
			j._alphaData = new byte[b.Width*b.Height];
			
			// Format32bppArgb keeps each pixel as B, G, R, A bytes in rows of exactly Width*4
			// bytes, so the copy is contiguous and every fourth byte from offset 3 is alpha; byte
			// 7 belongs to pixel 7>>2 = 1.
			BitmapData bmd = b.LockBits(new Rectangle(new Point(0,0), b.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int len = b.Width*b.Height*4;
			byte[] data = new byte[len];
			Marshal.Copy(bmd.Scan0, data, 0, len);

			for(int i=0; i<len; i+=4)
			{
				byte chanA = data[i+3	];
				j._alphaData[i>>2] = chanA;
			}

			b.UnlockBits(bmd);

			return j;
		}

		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}
		
		public byte[] AlphaData
		{
			get { return _alphaData; }
			set { _alphaData = value; }
		}

		#region IBitStreamWriteable Members

		public void Write(Rendalio.SwfSource.BitStreamWriter writer)
		{
			// Aligns the bit buffer, because the bytes below go straight to the underlying stream.
			writer.Flush();
			
			if(writer.Context["tag"] is DefineBitsJpeg3)
				writer.Write((uint)_data.Length);
			
			writer.Stream.Write(_data, 0, _data.Length);
			
			if(writer.Context["tag"] is DefineBitsJpeg3)
			{
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				
				Deflater d = new Deflater(Deflater.BEST_COMPRESSION, false);
				DeflaterOutputStream zos = new DeflaterOutputStream(ms, d);
				
				zos.Write(_alphaData, 0, _alphaData.Length);
				// Closing finishes the deflate stream; ToArray still works on the closed
				// MemoryStream.
				zos.Close();

				byte[] data = ms.ToArray();
				writer.Stream.Write(data, 0, data.Length);
			}
		}

		#endregion
		
		#region IBitStreamReadable Members

		public void Read(Rendalio.SwfSource.BitStreamReader reader)
		{
			reader.Align();
			
			uint tagLength = ((DefineBitsJpeg)reader.Context["tag"]).Length;
			if(tagLength < 2)
				throw new InvalidDataException("Tag length is too small for bitmap data");
			
			uint len;
			uint header = 2;
			if(reader.Context["tag"] is DefineBitsJpeg3)
			{
				len = reader.ReadDWord();
				header += 4;
				if(len > tagLength - header)
					throw new InvalidDataException("Image data length exceeds tag length");
			}
			else
			{
				// Without a length field, every byte after the character ID is JPEG data, e.g. a
				// tag length of 500 gives 498 bytes.
				len = tagLength - 2;
			}
			
			_data = new byte[len];
			
			reader.Stream.Read(_data, 0, (int)_data.Length);
			
			if(reader.Context["tag"] is DefineBitsJpeg3)
			{
				// Alpha takes what remains, e.g. tag length 1000 and image length 600 leave 394
				// bytes, inflated as Write deflated them.
				byte[] alpha = new byte[tagLength - len - header];
				
				reader.Stream.Read(alpha, 0, (int)alpha.Length);

				MemoryStream ms = new MemoryStream();
				InflaterInputStream iis = new InflaterInputStream(new MemoryStream(alpha));
				byte[] buffer = new byte[4096];
				int read;
				while((read = iis.Read(buffer, 0, buffer.Length)) > 0)
					ms.Write(buffer, 0, read);
				_alphaData = ms.ToArray();
			}
		}

		#endregion
	}
}
