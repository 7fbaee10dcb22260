/*
 * Holds the pixel data of one screen video block and stores it deflate-compressed behind a 16-bit
 * size. A size of zero stands for a block with no data, which ScreenVideoPacket uses for unchanged
 * blocks.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Rendalio.SwfSource.Tags.Video.ScreenVideo
{
	/// <summary>
	/// Summary description for ImageBlock.
	/// </summary>
	public class ImageBlock : IBitStreamWriteable, IBitStreamReadable
	{
		private byte[] _data;
		public byte[] Data
		{
			set { _data = value; }
			get { return _data; }
		}

		public void Write(BitStreamWriter writer)
		{
            // An empty array writes only the zero size and no compressed bytes.
            if (_data.Length > 0)
            {
                    MemoryStream stream = new MemoryStream();

                    Deflater deflater = new Deflater(Deflater.DEFAULT_COMPRESSION, false);
                    DeflaterOutputStream dos = new DeflaterOutputStream(stream, deflater);

                dos.Write(_data, 0, _data.Length);

                // Finish pushes the deflater's remaining output into the memory stream before its
                // bytes are taken.
                dos.Finish();

                byte[] buffer = stream.ToArray();

                writer.WriteBits((ushort)buffer.Length, 16);
                writer.Align();
                writer.Stream.Write(buffer, 0, buffer.Length);
            }
            else
            {
                writer.WriteBits((uint)0, 16);
            }
        }

		public void Read(BitStreamReader reader)
		{
			int blockSize = (ushort)reader.ReadBits(16);
			// Saves where the block ends, because the inflater can read ahead past it.
			int position = (int)reader.Stream.Position + blockSize;

			// An unchanged block has no data.
			if (blockSize == 0)
			{
				_data = new byte[0];
				return;
			}

            MemoryStream stream = new MemoryStream();
            InflaterInputStream iis = new InflaterInputStream(reader.Stream);

			int bufSize = 100;
			byte[] buffer = new byte[bufSize];
			int read = 0;

            while ( (read = iis.Read(buffer, 0, bufSize)) != 0)
                    stream.Write(buffer, 0, read);


            _data = stream.ToArray();

			// Seek forwards
			reader.Stream.Position = position;
		}
	}
}
