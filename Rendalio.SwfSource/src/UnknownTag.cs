/*
 * Keeps the body of a tag that has no specific handler as raw bytes, so it can be written back
 * unchanged. Reading aligns the bit reader and copies exactly the base length's bytes straight
 * from the underlying stream. Writing aligns the writer and copies the same bytes back.
 */
using System;
using System.IO;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// Summary description for UnknownTag.
	/// </summary>
	public class UnknownTag : TagBase
	{
		private byte[] _data;

		public UnknownTag() : base((ushort)0)
		{

		}

		public byte[] Data
		{
			get{ return _data; }
			set
			{
				_data = value;
			}
		}

		public override UInt32 Length
		{
			// Data must be set first; the length is the byte count of the stored body.
			get { return (uint)_data.LongLength; }
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			stream.Align();
			// Reading the raw stream moves its position, which the bit reader later detects, and
			// it then restarts on a fresh whole byte.
			this._data = ReadFully(stream.Stream, base.Length);
		}

		private static byte[] ReadFully(Stream source, UInt32 length)
		{
			if (source.CanSeek && length > source.Length - source.Position)
			{
				throw new EndOfStreamException("Tag length exceeds the remaining stream data");
			}

			using (MemoryStream buffer = new MemoryStream())
			{
				// The buffer holds at most 81920 bytes, so a 200000-byte body is read as 81920,
				// 81920 and then 36160 bytes.
				byte[] chunk = new byte[(int)Math.Min(length, 81920u)];
				long remaining = length;
				while (remaining > 0)
				{
					int read = source.Read(chunk, 0, (int)Math.Min(remaining, (long)chunk.Length));
					if (read <= 0)
					{
						throw new EndOfStreamException("Unexpected end of stream while reading tag data");
					}
					buffer.Write(chunk, 0, read);
					remaining -= read;
				}
				return buffer.ToArray();
			}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			// Aligning first sends any pending partial byte out before the raw data rather than
			// after it.
			stream.Align();
			stream.Stream.Write(_data, 0, _data.Length);
		}


	}
}
