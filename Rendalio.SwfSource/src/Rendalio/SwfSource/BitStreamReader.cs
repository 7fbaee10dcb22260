/*
 * Reads bits most significant first from a byte stream, mirroring BitStreamWriter. ReadByte(bits)
 * is the core: pendingChar holds the current byte, bitOffset counts its unread bits, and a new
 * byte is fetched when those run out. ReadBits splits a wider read into byte-sized pieces and
 * joins them with BitOps.FromByteArray. The packed readers read a width header and then that many
 * fields. The last stream position is remembered, so reads made directly on the underlying stream
 * are detected and the bit state restarts at the next whole byte.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Rendalio.SwfSource
{

	/// <summary>
	/// Provides developers access to data on the bit level rather
	/// than simply pulling entire bytes out of the stream.
	/// </summary>
	public class BitStreamReader
	{
		private Stream stream;
		private byte pendingChar = 0;
		/// <summary>
		/// Unread bits left in pendingChar; 8 means the next read fetches a new byte.
		/// </summary>
		private int bitOffset = 8;
		/// <summary>
		/// Set when Peek has already fetched the current byte, so the next read uses that byte
		/// instead of fetching again.
		/// </summary>
		bool _peaked = false;
		/// <summary>
		/// Stream position just after the last byte fetched; -1 until the first fetch.
		/// </summary>
		long lastPosition = -1;
		IDictionary _context = new Hashtable();

		public BitStreamReader(Stream stream)
		{
			this.stream = stream;
		}

		public Byte Peek()
		{
			
			// When unaligned, nothing is read and the partly consumed byte is returned.
			if(this.bitOffset == 8 && !_peaked) // only peek on an aligned offset
			{
				pendingChar = (byte)stream.ReadByte();
				lastPosition = stream.Position;
				_peaked = true;
			}
			
			return pendingChar;
		}

		public string ReadString()
		{
			return this.ReadString(true, 0);
		}

		public void Read(IBitStreamReadable o)
		{
			o.Read(this);
		}


		public bool ReadBit()
		{
			if(ReadBits(1) == 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public string ReadString(bool nullTerminate, int length)
		{
			// NOTE: we are mixing bit streams with byte streams.
			// Assume that this function will always be called only when we are at a whole byte offset
			// The position of the stream will return an acurate number IFF and only IFF we have align'd
			// our bit offset. If you try to use this when you are not at a whole byte, you will recieve undefined data.
			StringBuilder sb = new StringBuilder();
			if(nullTerminate)
			{
				char c;
				// Each byte maps to the char of the same value; the terminating zero is consumed
				// but not added.
				while(!(this.bitOffset == 8 && !_peaked && stream.Position >= stream.Length) && (c = (char)this.ReadByte()) != 0)
				{
					sb.Append(c);
				}
			}
			else
			{
				for(int i=0; i<length; i++)
				{
					sb.Append((char)ReadByte());
				}
			}

			return sb.ToString();

		}

		public void Align()
		{
			if(bitOffset != 8)
			{
				// discard what we have left in the buffer
				bitOffset = 8;
				// The rest of the current byte is dropped, and the next read starts on a fresh
				// byte.
				lastPosition = stream.Position;
			}
		}

		public void Close()
		{
			this.stream.Close();
		}

		public Byte ReadByte(UInt32 bitsToRead)
		{
			
			// A mismatch means something read the stream directly, such as a raw tag body, so the
			// leftover bits are abandoned.
			if(lastPosition != stream.Position)
			{
				lastPosition = stream.Position;
				bitOffset = 8;
			}
			
			// see if we are at a new char
			if(bitOffset == 8 && !_peaked)
			{
				pendingChar = (byte)stream.ReadByte();
				lastPosition = stream.Position;
			}

			// A zero-bit read leaves a peeked byte in place; any real read consumes it.
			if(bitsToRead > 0)
			{
				_peaked = false;
			}

			if (bitsToRead > 8)
			{
				throw new OverflowException("Cannot read more than 8 bits");
			}

			Byte re;
			int diff = (int)(bitOffset - bitsToRead);
			if (diff >= 0)
			// we have enough bits left
			{
				// Takes the bits just below the unread boundary, so with 8 unread and 3 requested
				// it returns bits 5 to 7.
				re = (Byte)BitOps.IsolateAndShiftBits(pendingChar, ((uint)bitOffset - bitsToRead), bitsToRead);
				bitOffset -= (int)bitsToRead;
			}
			else
			// we dont have enough bits left 
			{
				// we are going to need more bits
				// re | 5 used bits, 3 pending bit shuffled right
				re = (Byte)(BitOps.IsolateAndShiftBits(pendingChar, 0, (uint)bitOffset)<<-diff);
				pendingChar = (byte)stream.ReadByte();
				lastPosition = stream.Position;
				bitOffset = 8+diff;
				// re | 0, 1 | pending | 5
				// re | shift the 5 high bits of pending into the lower 5 of re
				re |= (Byte)(pendingChar>>bitOffset);
			}

			// align
			if (bitOffset == 0)
			{
				// A fully used byte resets to 8, so the next call fetches.
				bitOffset = 8;
			}

			return re;
		}

		public UInt64 ReadBits(UInt32 bitsToRead)
		{
			if (bitsToRead > 64)
			{
				throw new OverflowException("Cannot read  more than 64 bits");
			}

			//alloc array
			UInt64 bytesToRead = bitsToRead >> 3; //div 8
			int addOne;
			if (bitsToRead%8 == 0)
			{
				addOne = 0;
			}
			else
			{
				addOne = 1;
			}

			// Allocates bitsToRead/8 rounded up elements; 0 bits gives an empty array and a result
			// of 0.
			Byte[] array = new Byte[(long)bytesToRead+addOne]; // an array of the size we need + 1 for any leftovers

			int count=0;
			for(int i=0; i<bitsToRead;)
			{
				// The first piece takes the odd bits (bitsToRead mod 8) and later pieces take 8
				// each, so 12 bits are read as 4 then 8. FromByteArray treats element 0 as most
				// significant, so this matches the writer's order.
				UInt32 bitsToWrite = (uint)((uint)bitsToRead - i);
				if (bitsToWrite%8 != 0)
				{
					bitsToWrite = bitsToWrite%8;
				}

				if (bitsToWrite > 8)
				{
					bitsToWrite = 8;
				}

				array[count] = this.ReadByte(bitsToWrite);
				i += (int)bitsToWrite;
				count++;
			}

			return BitOps.FromByteArray(array);

		}

		#region Reading in specific types
		public Byte ReadByte()
		{
			return ReadByte(8);
		}

		/// <summary>
		/// Little-endian: the first byte read becomes the low byte, mirroring
		/// BitStreamWriter.Write(UInt16).
		/// </summary>
		public UInt16 ReadWord()
		{
			Byte[] bytes=new Byte[2];
			bytes[1] = ReadByte(8);
			bytes[0] = ReadByte(8);
			return (UInt16)BitOps.FromByteArray(bytes);
		}

		public UInt32 ReadDWord()
		{
			Byte[] bytes=new Byte[4];
			bytes[3] = ReadByte(8);
			bytes[2] = ReadByte(8);
			bytes[1] = ReadByte(8);
			bytes[0] = ReadByte(8);
			return (UInt32)BitOps.FromByteArray(bytes);
		}

		public UInt64 ReadQWord()
		{
			Byte[] bytes=new Byte[8];
			bytes[7] = ReadByte(8);
			bytes[6] = ReadByte(8);
			bytes[5] = ReadByte(8);
			bytes[4] = ReadByte(8);
			bytes[3] = ReadByte(8);
			bytes[2] = ReadByte(8);
			bytes[1] = ReadByte(8);
			bytes[0] = ReadByte(8);
			return BitOps.FromByteArray(bytes);
		}
		#endregion
 
		#region required to follow SWF spec specific reading
		/// <summary>
		/// Reads a width header of headerBits bits, at most 8 since it goes through ReadByte, and
		/// adds sizeAdjust. It then reads count fields of that width, each sign-extended with
		/// UnpackBits.
		/// </summary>
		public sbyte[] ReadPackedSBytes(UInt32 headerBits, int sizeAdjust, int count)
		{
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			sbyte[] re = new sbyte[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (sbyte)BitOps.UnpackBits(this.ReadBits(b), b);
			}

			return re;

		}

		public Int16[] ReadPackedSWords(UInt32 headerBits, int sizeAdjust, int count)
		{
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			Int16[] re = new Int16[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (Int16)BitOps.UnpackBits(this.ReadBits(b), b);
			}

			return re;

		}

		public int[] ReadPackedSDWords(UInt32 headerBits, int sizeAdjust, int count)
		{
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			int[] re = new int[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (int)BitOps.UnpackBits(this.ReadBits(b), b);
			}

			return re;

		}

		public Int64[] ReadPackedSQWords(UInt32 headerBits, int sizeAdjust, int count)
		{
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			Int64[] re = new Int64[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (Int64)BitOps.UnpackBits(this.ReadBits(b), b);
			}

			return re;

		}

		// unsigned
		public byte[] ReadPackedBytes(UInt32 headerBits, int sizeAdjust, int count)
		{

			// The unsigned variants keep the fields as read, with no sign extension.
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			byte[] re = new byte[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (byte)this.ReadBits(b);
			}

			return re;
		}

		public UInt16[] ReadPackedWords(UInt32 headerBits, int sizeAdjust, int count)
		{

			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			UInt16[] re = new UInt16[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (UInt16)this.ReadBits(b);
			}

			return re;

		}

		public UInt32[] ReadPackedDWords(UInt32 headerBits, int sizeAdjust, int count)
		{

			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			UInt32[] re = new UInt32[count];
			for (int i=0; i<count; i++)
			{
				re[i] = (UInt32)this.ReadBits(b);
			}

			return re;

		}

		public UInt64[] ReadPackedQWords(UInt32 headerBits, int sizeAdjust, int count)
		{
			byte b = (byte)(this.ReadByte(headerBits) + sizeAdjust);

			UInt64[] re = new UInt64[count];
			for (int i=0; i<count; i++)
			{
				re[i] = this.ReadBits(b);
			}

			return re;
		}
		#endregion

		public IDictionary Context
		{
			get
			{
				return _context;
			}
		}

		/// <summary>
		/// Unlike the writer's copy, this overwrites keys already present in the target.
		/// </summary>
		public void CopyContext(BitStreamReader to)
		{

			foreach(string key in _context.Keys)
			{
				to.Context[key] = _context[key];
			}
		}

		public Stream Stream
		{
			get
			{
				return stream;
			}
		}
	}
}
