/*
 * Supplies the low-level arithmetic for the bit streams: counting the bits a value needs, building
 * masks, isolating bit ranges, converting to and from fixed point, and sign handling. Integers are
 * split into byte arrays least significant byte first, but arrays are joined most significant byte
 * first. PackBits and GetUsedBits feed the writer's packed fields. UnpackBits and FromByteArray
 * rebuild values on the reader side.
 */
using System;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for BitOps.
	/// </summary>
	public class BitOps
	{
		/// <summary>
		/// Stores the floor in the high byte and the fraction scaled by 255 in the low byte; 1.5
		/// gives 1 and 127, so 0x017F, which FromFixedBits turns back into about 1.498.
		/// </summary>
		public static Int16 ToFixedBits16(float f)
		{
			Int16 floored = (short)Math.Floor(f);
			Int16 decimals = (Int16)((f - floored) * 255);
			return (Int16)(((UInt16)floored)<<8 | (UInt16)decimals);
		}

		/// <summary>
		/// Same layout at 16.16 with a fraction scale of 65535, so 1.5 becomes 0x00017FFF.
		/// </summary>
		public static Int32 ToFixedBits32(float f)
		{
			Int32 floored = (int)Math.Floor(f);
			Int32 decimals = (int)((f - floored) * 65535);
			return floored<<16 | decimals;
		}

		public static Byte PackBits(sbyte value)
		{
			return (byte)PackBits((Int64)value);
		}

		public static UInt16 PackBits(Int16 value)
		{
			return (UInt16)PackBits((Int64)value);
		}

		public static UInt32 PackBits(Int32 value)
		{
			return (UInt32)PackBits((Int64)value);
		}

		/// <summary>
		/// The cast keeps the two's-complement pattern, and the writer keeps only the low
		/// field-width bits, so -5 with 4 used bits goes out as 1011.
		/// </summary>
		public static UInt64 PackBits(Int64 value)
		{
			UInt32 bits = GetUsedBits(value);

			UInt64 re = (UInt64)value;
			// if the number is less than 0, set the top bit to 1
			if(value < 0)
			{
				re |= (UInt32)(1<<((int)bits-1));
			}
			return re;
		}

		public static UInt32 GetUsedBits(sbyte value)
		{
			return GetUsedBits((Int64)value);
		}

		public static UInt32 GetUsedBits(Int16 value)
		{
			return GetUsedBits((Int64)value);
		}

		public static UInt32 GetUsedBits(Int32 value)
		{
			return GetUsedBits((Int64)value);
		}

		/// <summary>
		/// Counts the magnitude bits plus one for the sign: 5 (101) gives 4, -5 also gives 4, and 0
		/// gives 1.
		/// </summary>
		public static UInt32 GetUsedBits(Int64 value)
		{
			UInt32 bits = 1; // always need at least one

			if(value < 0)
			// if its negative, we need at least 2
			{
				value = -value;
			}

			while (value > 0)
			{
				value = value >>1;
				bits++;
			}

			return bits;
		}

		public static UInt32 GetUsedBits(byte value)
		{
			return GetUsedBits((UInt64)value);
		}

		public static UInt32 GetUsedBits(UInt16 value)
		{
			return GetUsedBits((UInt64)value);
		}

		public static UInt32 GetUsedBits(UInt32 value)
		{
			return GetUsedBits((UInt64)value);
		}

		/// <summary>
		/// Scans from bit 63 down to bit 1 for the highest set bit. Bit 0 needs no test because the
		/// result never drops below 1, so 0 and 1 both give 1 and 2 gives 2.
		/// </summary>
		public static UInt32 GetUsedBits(UInt64 value)
		{
			UInt32 bits = 64; // start at 64, work backwards
			for(UInt32 i=63; i>0; i--)
			{
				if(IsolateBits(value, i, 1) > 0)
				// if we find a bit set, break this loop
				{
					break;
				}
				bits--;
			}

			return Math.Max(bits,(UInt32)1);
		}

		/// <summary>
		/// Sets bits bitStart through bitStart+bitCount-1, so (2,3) gives 0x1C; a zero count gives
		/// an empty mask.
		/// </summary>
		public static UInt64 CreateBitMask(UInt32 bitStart, UInt32 bitCount)
		{
			if(bitStart > 64 || bitCount+bitStart > 64)
			{
				throw new OverflowException("Cannot isolate more than 64 bits");
			}
			UInt64 mask = 0;
			if (bitCount == 0)
			// are we even going to get past the for loop? Then if its 0 width, just return.
			{
				return 0;
			}

			for(UInt32 i=0; i<(uint)(bitCount+bitStart); i++)
			{
				if (i>=bitStart)
				{
					mask = (mask | ((UInt64)1<<(int)i));
				}
			}

			return mask;
		}

		public static UInt64 IsolateBits(UInt64 value, UInt32 bitStart, UInt32 bitCount)
		{
			if(bitStart > 64 || bitCount+bitStart > 64)
			{
				throw new OverflowException("Cannot isolate more than 64 bits");
			}
			UInt64 mask = CreateBitMask(bitStart, bitCount);
			UInt64 re = mask & value;
			return re;

		}

		/// <summary>
		/// Returns the field moved down to bit 0, so (0xABCD, 8, 8) gives 0xAB.
		/// </summary>
		public static UInt64 IsolateAndShiftBits(UInt64 value, UInt32 bitStart, UInt32 bitCount)
		{
			if(bitStart > 64 || bitCount+bitStart > 64)
			{
				throw new OverflowException("Cannot isolate more than 64 bits");
			}
			UInt64 mask = CreateBitMask(bitStart, bitCount);
			UInt64 result = mask & value;
			UInt64 re = result >> (int)bitStart;
			return re;
		}

		/// <summary>
		/// Puts the least significant byte first, matching the little-endian words the reader
		/// assembles.
		/// </summary>
		public static Byte[] ToByteArray(UInt16 value)
		{
			Byte[] re = new Byte[2];
			re[0] = (Byte)BitOps.IsolateAndShiftBits(value, 0, 8);
			re[1] = (Byte)BitOps.IsolateAndShiftBits(value, 8, 8);
			return re;
		}

		public static Byte[] ToByteArray(UInt32 value)
		{
			Byte[] re = new Byte[4];
			re[0] = (Byte)BitOps.IsolateAndShiftBits(value, 0, 8);
			re[1] = (Byte)BitOps.IsolateAndShiftBits(value, 8, 8);
			re[2] = (Byte)BitOps.IsolateAndShiftBits(value, 16, 8);
			re[3] = (Byte)BitOps.IsolateAndShiftBits(value, 24, 8);
			return re;
		}

		public static Byte[] ToByteArray(UInt64 value)
		{
			Byte[] re = new Byte[8];
			re[0] = (Byte)BitOps.IsolateAndShiftBits(value, 0, 8);
			re[1] = (Byte)BitOps.IsolateAndShiftBits(value, 8, 8);
			re[2] = (Byte)BitOps.IsolateAndShiftBits(value, 16, 8);
			re[3] = (Byte)BitOps.IsolateAndShiftBits(value, 24, 8);
			re[4] = (Byte)BitOps.IsolateAndShiftBits(value, 32, 8);
			re[5] = (Byte)BitOps.IsolateAndShiftBits(value, 40, 8);
			re[6] = (Byte)BitOps.IsolateAndShiftBits(value, 48, 8);
			re[7] = (Byte)BitOps.IsolateAndShiftBits(value, 56, 8);
			return re;
		}

		public static float FromFixedBits(Int16 i)
		{
			// The arithmetic shift keeps the sign of the integer part, and the low byte is divided
			// by 255 to mirror ToFixedBits16.
			return ((float)(i>>8) + (((float)(i & 255))/255));
		}

		public static float FromFixedBits(Int32 i)
		{
			return ((float)(i>>16) + (((float)(i & 65535))/65535));
		}

		/// <summary>
		/// If the field's top bit is set, ones are filled in above it, so a 4-bit 1011 becomes
		/// ...11111011, which is -5 once cast to a signed type.
		/// </summary>
		public static UInt64 UnpackBits(UInt64 value, UInt32 usedBits)
		{
			UInt64 re = value;
			if ((value & ((UInt64)1<<((int)usedBits-1))) > 0)
			{
				re = re | CreateBitMask(usedBits, 64-usedBits);
			}

			return re;
		}

		/// <summary>
		/// Treats the first element as most significant, so {0x12, 0x34} gives 0x1234; callers
		/// order their bytes to suit.
		/// </summary>
		public static UInt64 FromByteArray(Byte[] array)
		{
			UInt64 re = 0;

			for(int i=0; i<array.Length; i++)
			{
				re |= (((UInt64)array[i])<<8*(array.Length-1-i));
			}

			return re;
		}

	}
}
