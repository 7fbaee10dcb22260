/*
 * Packs bits most significant first into a byte stream. Every write ends in the byte-level
 * WriteBits, which fills pendingChar from its top bit down and emits it once all eight bits are
 * used. Wider writes split values into bytes and feed them through that same path, so they work at
 * any bit position. A partly filled byte reaches the stream only through Flush, Align or Close, so
 * callers must align before touching the underlying stream and flush before finishing. The packed
 * writers emit a width header followed by every value at that common width.
 */
using System;
using System.Collections;
using System.IO;

using Rendalio.SwfSource;

namespace Rendalio.SwfSource
{
	/// <summary>
	/// Provides access for writing bit values.
	/// </summary>
	public class BitStreamWriter
	{
		private Stream stream;
		/// <summary>
		/// Holds the bits written so far into the byte being built, placed from the top bit down.
		/// </summary>
		private Byte pendingChar = 0;
		/// <summary>
		/// Free bits left in pendingChar; 8 means it is empty.
		/// </summary>
		private int bitOffset = 8;
		/// <summary>
		/// Key/value store carried with the writer and copied into other writers by CopyContext.
		/// </summary>
		private IDictionary _context = new Hashtable();

		public BitStreamWriter(Stream stream)
		{
			this.stream = stream;
		}

		public void Write(string s)
		{
			this.Write(s, true);
		}

		public void Write(IBitStreamWriteable o)
		{
			o.Write(this);
		}

		public void Write(bool bit)
		{
			WriteBits(bit ? (byte)1 : (byte)0, 1);
		}

		/// <summary>
		/// Each UTF-16 code unit is cast to a byte, so only its low eight bits are kept; the bit
		/// path means this also works unaligned.
		/// </summary>
		public void Write(string s, bool nullTerminate)
		{
			foreach(char c in s)
			{
				this.Write((byte)c);
			}
			if(nullTerminate)
			{
				this.Write((byte)0);
			}
		}
		public void WriteBits(UInt32 bits, UInt32 bitsToWrite)
		{
			if (bitsToWrite > 32)
			{
				throw new OverflowException("Cannot write more than 32 bits");
			}
			this.WriteBits((UInt64)bits, bitsToWrite);
		}

		public void Align()
		{
			Flush();
		}

		public void Flush()
		{
			// A partial byte goes out with its unused low bits left as zeros, and the writer then
			// starts a fresh byte.
			if (bitOffset != 8)
			{
				stream.WriteByte(pendingChar);
			}
			bitOffset = 8;
			pendingChar = 0;
		}

		public void Close()
		{
			this.Flush();
			stream.Close();
		}

		public void WriteBits(Byte bits, UInt32 bitsToWrite)
		{
			if (bitsToWrite > 8)
			{
				throw new OverflowException("Cannot write more than 8 bits");
			}

			// what comes in, may have more bits than we actually want to write.
			Byte toWrite = (Byte)BitOps.IsolateAndShiftBits(bits, 0, bitsToWrite);
			// diff compares the bits to write with the free bits: negative means they fit with
			// room to spare, zero fills the byte exactly, and positive spills into the next byte.
			int diff = (int)bitsToWrite - bitOffset;

			if(diff >= 0)
			// if there are less bits left in this char, shift right to pull them in
			{
				// When diff is positive, only the top bits that fit go in now; the lowest diff
				// bits are placed after the byte is emitted.
				pendingChar |= (Byte)(toWrite>>diff);
			}
			else if (diff < 0)
			// if there are more bits to write in this max size
			{
				// isolate the bits we want
				// shift them left to make room for the rest
				pendingChar |= (Byte)(toWrite<<-diff);
			}

			if(diff == 0)
			// if we are a spot on
			{
				stream.WriteByte(pendingChar);
				pendingChar = 0;
				bitOffset = 8;
			}
			else if (diff > 0)
			// if we have more bits to write than space left in the char, save off the pending char, 
			// and pull the rest of the bits in.
			{
				stream.WriteByte(pendingChar);
				// Worked example: with 3 bits free, writing 10110 gives diff 2, so 101 completes
				// the byte, then 10 goes to the top of the new byte and 6 bits stay free.
				pendingChar = (Byte)(BitOps.IsolateBits(bits, 0, (uint)diff));
				int bitShift = 8-diff;
				pendingChar <<= (int)bitShift;
				bitOffset = bitShift;
			}
			else if (diff < 0)
			// if we dont have enough to fill the pending bits, just decrement and off they go
			{
				bitOffset -= (int)bitsToWrite;
			}

		}

		public void WriteBits(UInt64 bits, UInt32 bitsToWrite)
		{
			if(bitsToWrite > 64)
			{
				throw new OverflowException("Cannot write more than 64 bits");
			}

			// Masking first keeps stray high bits out of the last, partial byte.
			UInt64 maxBits = BitOps.IsolateBits(bits, 0, bitsToWrite);
			Byte[] byteArray = BitOps.ToByteArray(maxBits);
			// Walks bytes from most to least significant, and byte i gets bitsToWrite-8i bits
			// capped at 8, so a 12-bit value goes out as its top 4 bits and then its low 8.
			for(int i=byteArray.Length-1; i>=0; i--)
			{
				int remainder = (int)bitsToWrite - (i*8);
				if (remainder > 0)
				{
					UInt32 writable = (uint)Math.Min(8, remainder);
					WriteBits(byteArray[i], writable);
				}
			}
		}

		#region Writes

		// writes without abstraction
		public void Write(Byte value)
		{
			WriteBits(value, 8);

		}

		/// <summary>
		/// Writes the least significant byte first, through the bit path, so on an unaligned writer
		/// each byte is split across two output bytes.
		/// </summary>
		public void Write(UInt16 value)
		{
			Byte[] array = BitOps.ToByteArray(value);
			for(int i=0; i<array.Length; i++)
			{
				Write(array[i]);
			}
		}

		public void Write(UInt32 value)
		{
			Byte[] array = BitOps.ToByteArray(value);
			for(int i=0; i<array.Length; i++)
			{
				Write(array[i]);
			}
		}

		public void Write(UInt64 value)
		{
			Byte[] array = BitOps.ToByteArray(value);
			for(int i=0; i<array.Length; i++)
			{
				Write(array[i]);
			}
		}


		// writes with abstraction
		public void WritePackedBits(Byte[] values, UInt32 headerBits, int sizeAdjust)
		{
			// Finds the widest value and raises it to at least 2 bits. It writes that width plus
			// sizeAdjust in headerBits bits, then every value at that width. An empty array still
			// writes a header of 2 plus sizeAdjust.
			int maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = (int)usedBits;
				}
			}

			maxBits = Math.Max(2, maxBits); // but we have a minimum of 2

			// now since we only have the amount of bits written, we offset it by one
			// though sometimes there is discrepency ie: FillStyleList -_-, so we sometimes need to
			// add or subtract the size based on what some other value said
			WriteBits((UInt32)(maxBits + sizeAdjust), headerBits);


			// write the values
			foreach (Byte value in values)
			{
				// Each value is masked to maxBits, so all fields share the one width the reader
				// learns from the header.
				WriteBits(value, (uint)maxBits);
			}
		}

		public void WritePackedBits(UInt16[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			maxBits = Math.Max(2, maxBits); // but we have a minimum of 2

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)(maxBits+sizeAdjust), headerBits);


			// write the values
			foreach (UInt16 value in values)
			{
				WriteBits((UInt32)value, maxBits);
			}
		}

		public void WritePackedBits(UInt32[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			maxBits = Math.Max(2, maxBits); // but we have a minimum of 2

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)(maxBits+sizeAdjust), headerBits);


			// write the values
			foreach (UInt32 value in values)
			{
				WriteBits(value, maxBits);
			}
		}

		public void WritePackedBits(UInt64[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			maxBits = Math.Max(2, maxBits); // but we have a minimum of 2

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)(maxBits+sizeAdjust), headerBits);


			// write the values
			foreach (UInt64 value in values)
			{
				WriteBits(value, maxBits);
			}
		}

		/// <summary>
		/// The signed variants skip the 2-bit minimum and pass each value through PackBits, so each
		/// field holds its two's-complement pattern at the common width.
		/// </summary>
		public void WritePackedBits(sbyte[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)(maxBits + sizeAdjust), headerBits);


			// write the values
			foreach (sbyte value in values)
			{
				WriteBits(BitOps.PackBits(value), maxBits);
			}
		}

		public void WritePackedBits(Int16[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)(maxBits + sizeAdjust), headerBits);


			// write the values
			foreach (Int16 value in values)
			{
				WriteBits(BitOps.PackBits(value), maxBits);
			}
		}

		/// <summary>
		/// Adds one more bit per value on top of GetUsedBits, so {5, -3} gives widths 5 and 4. That
		/// makes a header of 5, then 00101 and 11101, which ReadPackedSDWords sign-extends back to
		/// 5 and -3.
		/// </summary>
		public void WritePackedBits(Int32[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i])+1;
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)((ulong)maxBits + (ulong)sizeAdjust), headerBits);


			// write the values
			foreach (Int32 value in values)
			{
				WriteBits(BitOps.PackBits(value), maxBits);
			}
		}

		public void WritePackedBits(Int64[] values, UInt32 headerBits, int sizeAdjust)
		{
			UInt32 maxBits = 1; // start with a minimum of one ot reduce checks below
			// find our max
			for (int i=0; i<values.Length; i++)
			{
				UInt32 usedBits = BitOps.GetUsedBits(values[i]);
				if (usedBits > maxBits)
				{
					maxBits = usedBits;
				}
			}

			// now since we only have the amount of bits written, we offset it by one
			WriteBits((UInt32)((ulong)maxBits + (ulong)sizeAdjust), headerBits);


			// write the values
			foreach (Int64 value in values)
			{
				WriteBits(BitOps.PackBits(value), maxBits);
			}
		}

		/// <summary>
		/// The two-argument overloads write the header as the plain maximum width, with no
		/// adjustment.
		/// </summary>
		public void WritePackedBits(Byte[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(UInt16[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(UInt32[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(UInt64[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(sbyte[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(Int16[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(Int32[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
		}

		public void WritePackedBits(Int64[] values, UInt32 headerBits)
		{
			WritePackedBits(values, headerBits, 0);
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
		/// Uses Add, so a key already present in the target throws; keys must be strings, or the
		/// cast in the loop fails.
		/// </summary>
		public void CopyContext(BitStreamWriter s)
		{
			foreach(string key in _context.Keys)
			{
				s.Context.Add(key, _context[key]);
			}
		}

		/// <summary>
		/// The raw stream; write to it directly only after Align, or the pending bits end up after
		/// the raw bytes.
		/// </summary>
		public Stream Stream
		{
			get
			{
				return stream;
			}
		}
	}
}
