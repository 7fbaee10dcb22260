/*
 * Turns encoder values into variable-length bit patterns. Each public method packs its inputs into
 * an index, reads a CodeAndLength entry from one of the static tables, and returns that entry's
 * Code and Length through out parameters. The tables are static and are only read after
 * initialization, so every Vlc instance shares them, no state is kept between calls, and the
 * methods can be called in any order. A returned length of zero means no pattern was found, either
 * because the slot holds (0x00,0) or, in GetCoeff, because the input fell outside every table.
 * Apart from the asserts in GetCoeff, inputs are not range-checked, so an index outside a table
 * makes the array access throw IndexOutOfRangeException.
 */
using System.Diagnostics;

namespace Rendalio.SwfSource.Tags.Video.H263
{
	/// <summary>
	/// VLC tables and lookups for the H.263 baseline encoder.
	/// </summary>
	public class Vlc
	{
		//Motion Vector (MVint) VLC Table (Table 16/H.263)
		private static CodeAndLength[] _motionVectorLookup = new CodeAndLength[]
			                                                     {
				                                                     new CodeAndLength(0x01,1),
				                                                     new CodeAndLength(0x01,2),
				                                                     new CodeAndLength(0x01,3),
				                                                     new CodeAndLength(0x01,4),
				                                                     new CodeAndLength(0x03,6),
				                                                     new CodeAndLength(0x05,7),
				                                                     new CodeAndLength(0x04,7),
				                                                     new CodeAndLength(0x03,7),
				                                                     new CodeAndLength(0x0b,9),
				                                                     new CodeAndLength(0x0a,9),
				                                                     new CodeAndLength(0x09,9),
				                                                     new CodeAndLength(0x11,10),
				                                                     new CodeAndLength(0x10,10),
				                                                     new CodeAndLength(0x0f,10),
				                                                     new CodeAndLength(0x0e,10),
				                                                     new CodeAndLength(0x0d,10),
				                                                     new CodeAndLength(0x0c,10),
				                                                     new CodeAndLength(0x0b,10),
				                                                     new CodeAndLength(0x0a,10),
				                                                     new CodeAndLength(0x09,10),
				                                                     new CodeAndLength(0x08,10),
				                                                     new CodeAndLength(0x07,10),
				                                                     new CodeAndLength(0x06,10),
				                                                     new CodeAndLength(0x05,10),
				                                                     new CodeAndLength(0x04,10),
				                                                     new CodeAndLength(0x07,11),
				                                                     new CodeAndLength(0x06,11),
				                                                     new CodeAndLength(0x05,11),
				                                                     new CodeAndLength(0x04,11),
				                                                     new CodeAndLength(0x03,11),
				                                                     new CodeAndLength(0x02,11),
				                                                     new CodeAndLength(0x03,12),
				                                                     new CodeAndLength(0x02,12)
			                                                     };

		//CBPCMODE variable length code
		private static CodeAndLength[] _cbpcModeIntraLookup = new CodeAndLength[]
			                                                      {
				                                                      new CodeAndLength(0x01,9),
				                                                      new CodeAndLength(0x01,1),
				                                                      new CodeAndLength(0x01,4),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x01,3),
				                                                      new CodeAndLength(0x01,6),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x02,3),
				                                                      new CodeAndLength(0x02,6),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x03,3),
				                                                      new CodeAndLength(0x03,6)
			                                                      };

		/// <summary>
		/// Read by GetCbpcModeInter, whose index puts the low three bits of mode in bits 0 to 2 and
		/// cbpc in bits 3 and 4. Each group of eight consecutive entries therefore belongs to one
		/// cbpc value, with the column given by mode; the (0x00,0) slots inside a group return a
		/// zero length.
		/// </summary>
		private static CodeAndLength[] _cbpcModeInterLookup = new CodeAndLength[]
			                                                      {
				                                                      new CodeAndLength(0x01,1),
				                                                      new CodeAndLength(0x03,3),
				                                                      new CodeAndLength(0x02,3),
				                                                      new CodeAndLength(0x03,5),
				                                                      new CodeAndLength(0x04,6),
				                                                      new CodeAndLength(0x01,9),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x03,4),
				                                                      new CodeAndLength(0x07,7),
				                                                      new CodeAndLength(0x05,7),
				                                                      new CodeAndLength(0x04,8),
				                                                      new CodeAndLength(0x04,9),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x02,4),
				                                                      new CodeAndLength(0x06,7),
				                                                      new CodeAndLength(0x04,7),
				                                                      new CodeAndLength(0x03,8),
				                                                      new CodeAndLength(0x03,9),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x00,0),
				                                                      new CodeAndLength(0x05,6),
				                                                      new CodeAndLength(0x05,9),
				                                                      new CodeAndLength(0x05,8),
				                                                      new CodeAndLength(0x03,7),
				                                                      new CodeAndLength(0x02,9)
			                                                      };

		/// <summary>
		/// Sixteen entries, indexed by bits 2 to 5 of cbp after GetCbpcy has possibly inverted
		/// them. Index 15 holds the shortest pattern, two bits long, and every other entry is four
		/// to six bits.
		/// </summary>
		private static CodeAndLength[] _cbpyLookup = new CodeAndLength[]
			                                             {
				                                             new CodeAndLength(0x03,4),
				                                             new CodeAndLength(0x05,5),
				                                             new CodeAndLength(0x04,5),
				                                             new CodeAndLength(0x09,4),
				                                             new CodeAndLength(0x03,5),
				                                             new CodeAndLength(0x07,4),
				                                             new CodeAndLength(0x02,6),
				                                             new CodeAndLength(0x0b,4),
				                                             new CodeAndLength(0x02,5),
				                                             new CodeAndLength(0x03,6),
				                                             new CodeAndLength(0x05,4),
				                                             new CodeAndLength(0x0a,4),
				                                             new CodeAndLength(0x04,4),
				                                             new CodeAndLength(0x08,4),
				                                             new CodeAndLength(0x06,4),
				                                             new CodeAndLength(0x03,2)
			                                             };

		//TCOEFF VLC
		private static CodeAndLength[,] _dtcCoeffLookup0 = new CodeAndLength[,]
			                                                  {
				                                                  {
					                                                  new CodeAndLength(0x02,2),
					                                                  new CodeAndLength(0x0f,4),
					                                                  new CodeAndLength(0x15,6),
					                                                  new CodeAndLength(0x17,7),
					                                                  new CodeAndLength(0x1f,8),
					                                                  new CodeAndLength(0x25,9),
					                                                  new CodeAndLength(0x24,9),
					                                                  new CodeAndLength(0x21,10),
					                                                  new CodeAndLength(0x20,10),
					                                                  new CodeAndLength(0x07,11),
					                                                  new CodeAndLength(0x06,11),
					                                                  new CodeAndLength(0x20,11)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x06,3),
					                                                  new CodeAndLength(0x14,6),
					                                                  new CodeAndLength(0x1e,8),
					                                                  new CodeAndLength(0x0f,10),
					                                                  new CodeAndLength(0x21,11),
					                                                  new CodeAndLength(0x50,12),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  }
			                                                  };

		/// <summary>
		/// Second table for last = 0. The row is run - 2 and covers runs 2 to 26 in 25 rows; the
		/// column is level - 1 and covers levels 1 to 4. Rows for longer runs hold fewer real
		/// entries, and their (0x00,0) slots return a zero length.
		/// </summary>
		private static CodeAndLength[,] _dtcCoeffLookup1 = new CodeAndLength[,]
			                                                  {
				                                                  {
					                                                  new CodeAndLength(0x0e,4),
					                                                  new CodeAndLength(0x1d,8),
					                                                  new CodeAndLength(0x0e,10),
					                                                  new CodeAndLength(0x51,12)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x0d,5),
					                                                  new CodeAndLength(0x23,9),
					                                                  new CodeAndLength(0x0d,10),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x0c,5),
					                                                  new CodeAndLength(0x22,9),
					                                                  new CodeAndLength(0x52,12),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x0b,5),
					                                                  new CodeAndLength(0x0c,10),
					                                                  new CodeAndLength(0x53,12),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x13,6),
					                                                  new CodeAndLength(0x0b,10),
					                                                  new CodeAndLength(0x54,12),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x12,6),
					                                                  new CodeAndLength(0x0a,10),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x11,6),
					                                                  new CodeAndLength(0x09,10),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x10,6),
					                                                  new CodeAndLength(0x08,10),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x16,7),
					                                                  new CodeAndLength(0x55,12),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x15,7),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x14,7),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1c,8),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1b,8),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x21,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x20,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1f,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1e,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1d,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1c,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1b,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x1a,9),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x22,11),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x23,11),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x56,12),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x57,12),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0),
					                                                  new CodeAndLength(0x00,0)
				                                                  }
			                                                  };

		/// <summary>
		/// Codes for last = 1 with run 0 or 1 and level 1 to 3, indexed [run, level - 1]. The [1,
		/// 2] slot is (0x00,0), so run 1 with level 3 matches the branch but still returns length
		/// zero.
		/// </summary>
		private static CodeAndLength[,] _dtcCoeffLookup2 = new CodeAndLength[,]
			                                                  {
				                                                  {
					                                                  new CodeAndLength(0x07,4),
					                                                  new CodeAndLength(0x19,9),
					                                                  new CodeAndLength(0x05,11)
				                                                  },

				                                                  {
					                                                  new CodeAndLength(0x0f,6),
					                                                  new CodeAndLength(0x04,11),
					                                                  new CodeAndLength(0x00,0)
				                                                  }
			                                                  };

		/// <summary>
		/// One-dimensional table for last = 1 and level 1, indexed by run - 2 for runs 2 to 41. It
		/// has 40 entries, and the final one, reached by run 41, is (0x00,0), which gives length
		/// zero.
		/// </summary>
		private static CodeAndLength[] _dtcCoeffLookup3 = new CodeAndLength[]
			                                                  {
				                                                  new CodeAndLength(0x0e,6),
				                                                  new CodeAndLength(0x0d,6),
				                                                  new CodeAndLength(0x0c,6),

				                                                  new CodeAndLength(0x13,7),
				                                                  new CodeAndLength(0x12,7),
				                                                  new CodeAndLength(0x11,7),
				                                                  new CodeAndLength(0x10,7),

				                                                  new CodeAndLength(0x1a,8),
				                                                  new CodeAndLength(0x19,8),
				                                                  new CodeAndLength(0x18,8),
				                                                  new CodeAndLength(0x17,8),
				                                                  new CodeAndLength(0x16,8),
				                                                  new CodeAndLength(0x15,8),
				                                                  new CodeAndLength(0x14,8),
				                                                  new CodeAndLength(0x13,8),

				                                                  new CodeAndLength(0x18,9),
				                                                  new CodeAndLength(0x17,9),
				                                                  new CodeAndLength(0x16,9),
				                                                  new CodeAndLength(0x15,9),
				                                                  new CodeAndLength(0x14,9),
				                                                  new CodeAndLength(0x13,9),
				                                                  new CodeAndLength(0x12,9),
				                                                  new CodeAndLength(0x11,9),

				                                                  new CodeAndLength(0x07,10),
				                                                  new CodeAndLength(0x06,10),
				                                                  new CodeAndLength(0x05,10),
				                                                  new CodeAndLength(0x04,10),

				                                                  new CodeAndLength(0x24,11),
				                                                  new CodeAndLength(0x25,11),
				                                                  new CodeAndLength(0x26,11),
				                                                  new CodeAndLength(0x27,11),

				                                                  new CodeAndLength(0x58,12),
				                                                  new CodeAndLength(0x59,12),
				                                                  new CodeAndLength(0x5a,12),
				                                                  new CodeAndLength(0x5b,12),
				                                                  new CodeAndLength(0x5c,12),
				                                                  new CodeAndLength(0x5d,12),
				                                                  new CodeAndLength(0x5e,12),
				                                                  new CodeAndLength(0x5f,12),

				                                                  new CodeAndLength(0x00,0)
			                                                  };

		/// <summary>
		/// Maps a motion vector component in the range 0 to 63 to its code. Values 32 and above are
		/// read as negative numbers wrapped into six bits, and their magnitude 64 - mvint selects
		/// the table row. Every non-zero value is given one bit more than its table length: the
		/// sign bit, last.
		/// </summary>
		public void GetMvCode(int mvint, out int code, out int len)
		{
			// Records that mvint was read as a wrapped negative value, for the branch below that
			// changes code.
			bool negative = false;
			int index;
			// Example: mvint = 62 gives index 2 with negative set, and mvint = 32 gives index 32,
			// the last of the 33 table entries. A negative mvint, or one above 64, gives a
			// negative index, and the array read throws.
			if (mvint >= 32)
			{
				index = 64 - mvint;
				negative = true;
			}
			else
			{
				// Values 0 to 31 index the table directly, each as its own magnitude.
				index = mvint;
			}

			// The code is read from the row picked by magnitude, so a value and its wrapped
			// negative counterpart start from the same pattern.
			code = _motionVectorLookup[index].Code;
			// Zero is the only value that does not get the extra bit.
			if (mvint != 0)
			{
				// Example: mvint = 2 reads (0x01,3) and returns 0010 in len 4. mvint = 62 reads
				// the same entry and returns 0011; the two differ only in the sign bit.
				len = _motionVectorLookup[index].Length + 1;
				code = code << 1;
				if (negative)
				{
					code = code | 1;
				}
			}
			else
			{
				// Reached only for mvint = 0, which reads index 0 and returns (0x01,1) exactly as
				// stored.
				len = _motionVectorLookup[index].Length;
			}
		}

		/// <summary>
		/// Builds the index from the mode, 2 for IntraQ and otherwise bit 1 of mode moved to bit 0,
		/// and the low two bits of cbpc, moved to bits 2 and 3. All other bits of both inputs are
		/// dropped, so a cbpc above 3 wraps, for example 5 acts as 1.
		/// </summary>
		public void GetCbpcModeIntra(int cbpc, BlockMode mode, out int code, out int len)
		{
			// Example: cbpc = 1 with a mode whose int value is 3 gives ((3 & 3) >> 1) | (1 << 2) =
			// 1 | 4 = 5, which reads (0x01,3). The same cbpc with mode value 0 gives index 4, a
			// (0x00,0) slot, so len is 0.
			int index = (mode == BlockMode.IntraQ ? 2 : ((int)mode & 3) >> 1) | ((cbpc & 3) << 2);
			code = _cbpcModeIntraLookup[index].Code;
			len = _cbpcModeIntraLookup[index].Length;
		}

		/// <summary>
		/// Packs the low three bits of mode and the low two bits of cbpc into one index into the
		/// table of 29 entries. Higher bits of either input are ignored.
		/// </summary>
		public void GetCbpcModeInter(int cbpc, BlockMode mode, out int code, out int len)
		{
			// Example: cbpc = 2 with mode value 1 gives 1 | (2 << 3) = 17 and returns (0x06,7).
			// Mode value 6 or 7 with cbpc 0, 1 or 2 lands on a (0x00,0) slot and returns len 0.
			int index = ((int)mode & 7) | ((cbpc & 3) << 3);
			code = _cbpcModeInterLookup[index].Code;
			len = _cbpcModeInterLookup[index].Length;
		}

		/// <summary>
		/// Uses only bits 2 and up of cbp, so its low two bits have no effect on the result. cbp
		/// must lie in 0 to 63 for the index to stay inside the 16-entry table.
		/// </summary>
		public void GetCbpcy(int cbp, BlockMode mode, out int code, out int len)
		{
			// Example: cbp = 4 gives index 1, and cbp = 60 gives index 15.
			int index = cbp >> 2;
			// For mode values below 3, the four index bits are inverted, so the same cbp reads the
			// mirror entry. cbp = 60 returns (0x03,2) for mode 3 or above, but 15 ^ 15 = 0 and
			// (0x03,4) for lower modes; cbp = 4 with a low mode reads index 14, (0x06,4).
			if ((int)mode < 3)
			{
				index ^= 15;
			}
			code = _cbpyLookup[index].Code;
			len = _cbpyLookup[index].Length;
		}

		/// <summary>
		/// Looks up the code for one (last, run, level) triple. For the given last flag it first
		/// tries a table for runs 0 and 1 and then a table for longer runs. level is a positive
		/// magnitude only, and no sign is encoded here.
		/// </summary>
		public void GetCoeff(int run, int level, int last, out int code, out int len)
		{
			// Trace.Assert reports out-of-range arguments to the trace listeners. If execution
			// goes on past a failed check, a level of 0 or less or a negative run can still reach
			// an array index below zero and throw.
			Trace.Assert(last >= 0 && last < 2);
			Trace.Assert(run >= 0 && run < 64);
			Trace.Assert(level > 0 && level < 128);

			// Both outputs start at zero, so any triple the branches below do not cover returns
			// len 0. Examples are last = 0 with run = 0 and level = 13, or last = 1 with run = 5
			// and level = 2.
			code = 0;
			len = 0;

			// Only 0 and 1 are handled; any other last leaves both outputs at zero.
			if (last == 0)
			{
				// Example: run = 0 with level = 3 reads [0, 2] = (0x15,6). run = 1 with level = 7
				// reads [1, 6], a (0x00,0) slot, so len stays 0 even though the branch matched and
				// returned.
				if (run < 2 && level < 13)
				{
					code = _dtcCoeffLookup0[run, level - 1].Code;
					len = _dtcCoeffLookup0[run, level - 1].Length;
					return;
				}
				// Covers runs 2 to 26 with levels 1 to 4; the row is shifted by 2 because runs 0
				// and 1 were handled above. Example: run = 4 with level = 2 reads [2, 1] =
				// (0x22,9), while run = 26 with level = 2 reads a (0x00,0) slot.
				if (run > 1 && run < 27 && level < 5)
				{
					code = _dtcCoeffLookup1[run - 2, level - 1].Code;
					len = _dtcCoeffLookup1[run - 2, level - 1].Length;
					return;
				}
			}
			else if (last == 1)
			{
				// Example: run = 1 with level = 2 reads [1, 1] = (0x04,11), and run = 0 with level
				// = 1 reads (0x07,4).
				if (run < 2 && level < 4)
				{
					code = _dtcCoeffLookup2[run, level - 1].Code;
					len = _dtcCoeffLookup2[run, level - 1].Length;
					return;
				}
				// Covers level 1 only, for runs 2 to 41 at index run - 2. run = 2 reads (0x0e,6),
				// and run = 41 reads the final (0x00,0) entry. This branch has no return, but
				// nothing follows it, so the method ends either way.
				if (run > 1 && run < 42 && level == 1)
				{
					code = _dtcCoeffLookup3[run - 2].Code;
					len = _dtcCoeffLookup3[run - 2].Length;
				}
			}
		}
	}
}
