/*
 * Bridges System.Drawing fonts to SWF glyph data through Win32 GDI and Uniscribe calls.
 * GetGlyphShape shapes one character into a glyph index, reads its native outline and turns each
 * contour into move, line and quadratic curve records. GetGlyphAdvance and GetAdvanceInfo measure
 * horizontal spacing; GetAdvanceInfo works across a whole string and includes kerning. GetGlyph
 * and AddGlyph store a glyph's shape and advance in a DefineFont's table, and AddTextRecord builds
 * a TextRecord from a string, adding missing glyphs on request. Each native call borrows an HDC
 * from a throwaway 1x1 bitmap and creates a GDI font handle that is deleted before the method
 * returns.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Fonts
{
	/// <summary>
	/// Provides utility methods for working with fonts.
	/// </summary>
	public class FontUtility
	{

		#region External methods

		#region GDI32

		public enum METRICSFORMAT : int
		{
			GGO_NATIVE = 2,
			GGO_GLYPH_INDEX = 0x0080
		}  

		/// <summary>
		/// A fixed-point value with the fractional half first. The outline code reads only value,
		/// so positions are truncated to whole units.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FIXED
		{
			public short fract;
			public short value;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct GLYPHMETRICS
		{
			public int gmBlackBoxX;
			public int gmBlackBoxY;
			[MarshalAs(UnmanagedType.Struct)]
			public POINTFX gmptGlyphOrigin;
			public short gmCellIncX;
			public short gmCellIncY;
		}


		/// <summary>
		/// The transformation GetGlyphOutlineW applies to the outline. GetGlyphShape sets only the
		/// integer parts, which form the identity.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MAT2
		{
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED eM11;
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED eM12;
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED eM21;
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED eM22;
		}

		/// <summary>
		/// Only the line type is named. GetGlyphShape treats every other curve record as a
		/// quadratic spline.
		/// </summary>
		public enum CURVETYPE : int
		{
			TT_PRIM_LINE = 1,
		}  

		[StructLayout(LayoutKind.Sequential)]
		public struct POINTFX
		{
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED x;
			[MarshalAs(UnmanagedType.Struct)]
			public FIXED y;
		}

		/// <summary>
		/// Starts each contour in the outline buffer. cb is the byte length of the whole contour
		/// including this header, and pfxStart is the contour's first point.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TTPOLYGONHEADER
		{
			public Int32 cb;
			public Int32 dwType;
			[MarshalAs(UnmanagedType.Struct)]
			public POINTFX pfxStart;
		}

		/// <summary>
		/// Precedes each run of cpfx points inside a contour; wType selects line or curve.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TTPOLYCURVEHEADER
		{
			public short wType;
			public short cpfx;
		}

		[DllImport("gdi32.dll", CharSet=CharSet.Unicode)]
		internal static extern int GetGlyphOutlineW(
			IntPtr hdc, // device context
			int uChar, // character to query
			int fuFormat, // flag to specify format of data to return
			out GLYPHMETRICS lpgm,  // pointer to structure for metrics
			int cbBuffer,  // size of buffer for data
			IntPtr lpBuffer,  // pointer to buffer for outline data
			ref MAT2 lpmat2  // pointer to transformation matrix structure
			);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll")]
		internal static extern int GetOutlineTextMetrics(
			IntPtr hDC,
			int bufferSize,
			IntPtr metric
		);
		

		/// <summary>
		/// Passed by reference to GetCharacterPlacement. Each IntPtr field must point at a pinned
		/// array at least GlyphCount long, which GetAdvanceInfo supplies.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct  GpcResults 
		{
			public int       StructSize;
			[ MarshalAs( UnmanagedType.LPTStr ) ]
			public String      OutString;
			public IntPtr     Order;
			public IntPtr     Dx;
			public IntPtr     CaretPos;           /* maybe NULL */
			public IntPtr     Class;              /* maybe NULL */
			public IntPtr     Glyphs;             /* maybe NULL */
			public int       GlyphCount;
			public int       MaxFit;
		};

		[DllImport("usp10.dll", CharSet = CharSet.Unicode)]
		private static extern int ScriptItemize(string pwcInChars,
			int cInChars, int cMaxItems, ScriptControl psControl,
			ScriptState psState, ScriptItem[] pItems, out int pcItems);

		[DllImport("usp10.dll", CharSet = CharSet.Unicode)]
		private static extern int ScriptGetCMap(IntPtr hdc, 
			ref IntPtr psc, [MarshalAs(UnmanagedType.LPWStr)] string pwcInChars, 
			int cChars, int dwFlags, [MarshalAs(UnmanagedType.LPArray)] int[] pwOutGlyphs);

		[DllImport("kernel32.dll")]
		private static extern int GetLastError();

		[DllImport("usp10.dll", CharSet = CharSet.Unicode)]
		private static extern int ScriptShape(IntPtr hdc, ref IntPtr psc,
			string pwcChars, int cChars, int cMaxGlyphs,
			ref ScriptAnalysis sa, ushort[] pwOutGlyphs,
			ushort[] pwLogClust, ScriptVisualAttr[] attr,
			out int pcGlyphs);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int GetCharacterPlacement(IntPtr dev, string text,
			int count, int max, [In, Out] ref GpcResults results,
			GcpFlags flags);


		[DllImport("gdi32.dll")]
		private static extern bool GetCharABCWidths(
			IntPtr hdc,          // handle of device context
			uint uFirstChar,     // first character in range to query
			uint uLastChar,      // last character in range to query
			[Out] ABC[] lpabc    // address of character-width structure
			);

		[DllImport("gdi32.dll")] 
		private static extern IntPtr DeleteObject(IntPtr hDc);

		[DllImport("gdi32.dll")] 
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		#endregion // GDI
		#endregion // external methods

		#region Structures

		/// <summary>
		/// Represents the ABC widths of a character
		/// </summary>
		public struct ABC
		{
			/// <summary>
			/// GetGlyphAdvance adds A, B and C together to get the full advance.
			/// </summary>
			public int A;
			public uint B;
			public int C;
		}

		#endregion // Structures

		/// <summary>
		/// Gets the ascent and decent values of a font.
		/// </summary>
		/// <param name="font">The Font object to determine the ascent and descent of.</param>
		/// <param name="swfAscent">Contains the ascent value after the method returns.</param>
		/// <param name="swfDescent">Contains the descenet value after the method returns.</param>
		public static void GetAscentDescent(Font font, out double swfAscent, out double swfDescent)
		{
			// Cell ascent and descent are in design units. Dividing each by their sum gives
			// fractions of the cell that add up to 1. Example: ascent 1600 and descent 400 give
			// emHeight 2000, swfAscent 0.8 and swfDescent 0.2. If both are zero, both results are
			// NaN.
			double descent = font.FontFamily.GetCellDescent(font.Style);
			double ascent = font.FontFamily.GetCellAscent(font.Style);
			double emHeight = ascent + descent;
			
			swfDescent = descent / emHeight;
			swfAscent = ascent / emHeight;
		}

		/// <summary>
		/// Gets the Shape of a character glyph of a specified Font.
		/// </summary>
		/// <param name="font">The Font object specifying the font to render the glyph in.</param>
		/// <param name="c">The character to determine the glyph for.</param>
		public static Shape GetGlyphShape(Font font, char c)
		{
			// Whitespace returns this empty shape before any GDI work, so spaces get an advance
			// but no outline.
			Shape s = new Shape();
			// ignore white space
			if (Char.IsWhiteSpace(c))
				return s;

			GLYPHMETRICS gmo = new GLYPHMETRICS();
			MAT2 mainMat = new MAT2();

			// Only the integer halves are set, giving the identity matrix, so outlines come back
			// unscaled and unrotated.
			mainMat.eM11.value = 1 ;
			mainMat.eM12.value = 0 ;
			mainMat.eM21.value = 0 ;
			mainMat.eM22.value = 1 ;

			// A 1x1 bitmap supplies the device context. The font is selected into it so that every
			// later GDI and Uniscribe call uses this font.
			using(Bitmap bmp = new Bitmap(1, 1)) {
				using(Graphics gfx = Graphics.FromImage(bmp)) {
					IntPtr hdc = gfx.GetHdc();
					IntPtr fontHandle = font.ToHfont();
					IntPtr previousFont = SelectObject(hdc, fontHandle);

					// Itemize the string so it gets shaped
					ScriptItem[] items = new ScriptItem[10];
					int numItems;
					ScriptControl control = new ScriptControl();
					ScriptState state = new ScriptState();
					// Itemizing produces the script analysis that ScriptShape needs. Only the
					// first item is used, because the string is a single character.
					int hr = ScriptItemize(c.ToString(), 1, 10, control, state, items, out numItems);

					// Since we are only dealing with one character, shape it ourselves
					ushort[] glyphs = new ushort[2];
					ushort[] clust = new ushort[1];
			
					ScriptVisualAttr[] attributes = new ScriptVisualAttr[2];
					int glyphCount;
					IntPtr cacheRef = IntPtr.Zero;
					// Maps the character to a glyph index in the selected font, leaving room for
					// up to two glyphs.
					hr = ScriptShape(hdc, ref cacheRef, c.ToString(),
						1, 2, ref items[0].Analysis, glyphs,
						clust, attributes, out glyphCount);
					// From here on, c holds a glyph index rather than a character, which is why
					// both outline calls pass GGO_GLYPH_INDEX.
					c = (char)glyphs[0];


					// This first call passes a null buffer and a size of 0, so it returns only the
					// number of bytes needed. The second call fills the buffer allocated with that
					// size.
					int bufferSize = GetGlyphOutlineW(hdc, c, (int)(METRICSFORMAT.GGO_NATIVE | METRICSFORMAT.GGO_GLYPH_INDEX), out gmo, 0, IntPtr.Zero, ref mainMat);
					IntPtr buffer = Marshal.AllocHGlobal(bufferSize);

					try {
						if (GetGlyphOutlineW(hdc,
								c,
								(int)(METRICSFORMAT.GGO_NATIVE | METRICSFORMAT.GGO_GLYPH_INDEX),
								out gmo,
								bufferSize,
								buffer,
								ref mainMat) > 0) {

							// Marshal.SizeOf gives the size of each header and point record, so
							// the loop can walk the raw buffer by byte offset.
							int ttph = Marshal.SizeOf(typeof(TTPOLYGONHEADER));
							int ttpch = Marshal.SizeOf(typeof(TTPOLYCURVEHEADER));
							int pfxs = Marshal.SizeOf(typeof(POINTFX));
				
							int offset;
							// Walks the buffer one contour at a time. Each polygon header starts a
							// contour, and the move record below begins a new subpath filled with
							// DefineFont.FontFace.
							for (offset = 0; offset < bufferSize; ) {
								TTPOLYGONHEADER tph = (TTPOLYGONHEADER)Marshal.PtrToStructure(
									new IntPtr(buffer.ToInt64() + offset),
									typeof(TTPOLYGONHEADER)
									);

								int startX = tph.pfxStart.x.value;
								// The y value is negated to flip the outline's upward y axis into
								// the shape's downward one.
								int startY = -tph.pfxStart.y.value;
								int offsetX = startX;
								int offsetY = startY;
								// offsetX and offsetY track the current pen position, because
								// every edge record after this absolute move stores a delta from
								// it.
								ShapeRecordChange change = new ShapeRecordChange(new Point(offsetX, offsetY));
								change.FillStyle1 = DefineFont.FontFace;
								change.ChangeFillStyle1 = true;
								s.Records.Add(change);

								// endOffset marks where this contour's bytes end; curve records
								// are read until the offset reaches it.
								int endOffset = offset + tph.cb;
								offset += ttph;
								while (offset < endOffset) {
									TTPOLYCURVEHEADER tpch = (TTPOLYCURVEHEADER)Marshal.PtrToStructure(
										new IntPtr(buffer.ToInt64() + offset),
										typeof(TTPOLYCURVEHEADER)
										);
									
									offset += ttpch;

									// All cpfx points of this record are copied out first, moving
									// offset past them, before any edge is built.
									POINTFX[] pts = new POINTFX[tpch.cpfx];
									for (int n = 0; n < tpch.cpfx; n++) {
										ref POINTFX p = ref pts[n];
										p = (POINTFX)Marshal.PtrToStructure(
											new IntPtr(buffer.ToInt64() + offset),
											typeof(POINTFX)
											);

										offset += pfxs;
									}
				
									// Each line point becomes a straight edge from the current pen
									// position. Example: pen at (10,-20) and point (30,-20) give a
									// delta of (20,0).
									if (tpch.wType == (int)CURVETYPE.TT_PRIM_LINE) {
										for (int n = 0; n < tpch.cpfx; n++) {
											short thisx = pts[n].x.value;
											short thisy = (short)-pts[n].y.value;
											s.Records.Add(new ShapeRecordStraight(new Size(thisx - offsetX, thisy - offsetY)));
											offsetX = thisx;
											offsetY = thisy;
										}
									} else {
										// Any other record is a quadratic spline in which
										// consecutive control points imply on-curve anchors
										// halfway between them. cpfx points produce cpfx - 1
										// curves, and the last curve ends exactly on the final
										// point.
										for (int n = 0; n < tpch.cpfx - 1; n++) {
											POINTFX cur = pts[n];
											POINTFX next = pts[n + 1];
											short hx, hy, ax, ay;
											hx = cur.x.value;
											hy = (short)-cur.y.value;

											// if this is the last point, use it as an end anchor.
											// otherwise compute the middle value.
											if (n < tpch.cpfx - 2) {
												// Example: controls (0,0) and (10,20), with more
												// points still to come, give an anchor of (5,-10)
												// after the y flip. Integer division truncates odd
												// sums.
												ax = (short)((cur.x.value + next.x.value) / 2);
												ay = (short)-((cur.y.value + next.y.value) / 2);
											} else {
												ax = next.x.value;
												ay = (short)-next.y.value;
											}
											// A curved record stores the control point relative to
											// the pen and the anchor relative to the control
											// point. The pen then moves to the anchor.
											s.Records.Add(new ShapeRecordCurved(new Size(hx - offsetX, hy - offsetY), new Size(ax - hx, ay - hy)));
											offsetX = ax;
											offsetY = ay;
										}
									}
								}
								// Closes the contour with a straight edge back to its start when
								// the last point did not already land there.
								if (offsetX != startX || offsetY != startY)
									s.Records.Add(new ShapeRecordStraight(new Size(startX - offsetX, startY - offsetY)));
							}
						} else {
							// Reached when the second call returns zero or less. The finally block
							// still deletes the font handle, releases the context and frees the
							// buffer.
							throw new Exception("Could not retrieve glyph (GDI Error: 0x" + GetLastError().ToString("X") + ")");
						}
					} finally {
						// The font is taken out of the context before it is deleted.
						SelectObject(hdc, previousFont);
						DeleteObject(fontHandle);
						gfx.ReleaseHdc(hdc);
						Marshal.FreeHGlobal(buffer);
					}
				}
			}
			return s;
		}

		/// <summary>
		/// Gets the advance width of a character in a specified speciified Font.
		/// </summary>
		/// <param name="font">The Font object specifying the font containing the character.</param>
		/// <param name="c">The character to determine the advance for.</param>
		/// <returns>The advance width of the character, in pixels.</returns>
		public static short GetGlyphAdvance(Font font, char c)
		{
			// Each call creates and deletes its own font handle and device context, so
			// GetAdvanceInfo can call this while holding its own.
			using(Bitmap bmp = new Bitmap(1, 1)) {
				Font fnt = font;
				using(Graphics gfx = Graphics.FromImage(bmp)) {
					IntPtr hdc = gfx.GetHdc();
					IntPtr fnthwnd = fnt.ToHfont();
					IntPtr retFontHwnd = SelectObject(hdc, fnthwnd);
					ABC[] abc = new ABC[1];
					// Asks for the ABC widths of just this one character in the selected font.
					bool hr = GetCharABCWidths(hdc, (uint)c, (uint)c, abc);

					gfx.ReleaseHdc(hdc);
					SelectObject(hdc, retFontHwnd);
					DeleteObject(fnthwnd);
					// return advance
					if (hr && !Char.IsWhiteSpace(c))
						return (short)(abc[0].A + abc[0].B + abc[0].C);
					// Whitespace, or a failed ABC call, falls back to MeasureString's width
					// truncated to a short. Otherwise the sum of the ABC widths is used: A = 1, B
					// = 10 and C = 2 give 13.
					return (short)gfx.MeasureString(c.ToString(), fnt).Width;
				}
			}

		}

		/// <summary>
		/// Returns one advance per character of s, measured with kerning so each value includes the
		/// adjustment toward the next character. An empty string gives an empty array. Every
		/// GCHandle and GDI resource is released in the finally block, even if placement throws.
		/// </summary>
		public static int[] GetAdvanceInfo(Font font, string s)
		{
			using(Bitmap bmp = new Bitmap(1, 1)) {
				Font fnt = font;
				using(Graphics gfx = Graphics.FromImage(bmp)) {
					IntPtr hdc = gfx.GetHdc();
					IntPtr fnthwnd = fnt.ToHfont();
					IntPtr retFontHwnd = SelectObject(hdc, fnthwnd);
					
					int len = s.Length;
					int[] order = new int[len];
					int[] dx = new int[len];
					int[] caretPos = new int[len];
					byte[] cls = new byte[len];
					short[] glyphs = new short[len];

					// The output arrays are pinned so their addresses stay fixed while GDI writes
					// into them through GpcResults.
					GCHandle orderHandle = GCHandle.Alloc(order, GCHandleType.Pinned);
					GCHandle dxHandle = GCHandle.Alloc(dx, GCHandleType.Pinned);
					GCHandle caretHandle = GCHandle.Alloc(caretPos, GCHandleType.Pinned);
					GCHandle clsHandle = GCHandle.Alloc(cls, GCHandleType.Pinned);
					GCHandle glyphHandle = GCHandle.Alloc(glyphs, GCHandleType.Pinned);

					try {
						GpcResults results = new GpcResults();
						results.StructSize = Marshal.SizeOf(typeof(GpcResults));
						// The output string buffer has two spare characters beyond the input
						// length.
						results.OutString = new String('\0', len + 2);
						results.Order = orderHandle.AddrOfPinnedObject();
						results.Dx = dxHandle.AddrOfPinnedObject();
						results.CaretPos = caretHandle.AddrOfPinnedObject();
						results.Class = clsHandle.AddrOfPinnedObject();
						results.Glyphs = glyphHandle.AddrOfPinnedObject();
						results.GlyphCount = len;
						results.MaxFit = 0;

						// Only caretPos is read afterwards; the other arrays give GDI somewhere to
						// write its results.
						GetCharacterPlacement(hdc, s, s.Length, 0, ref results, 
							GcpFlags.UseKerning
							);

						
						int[] advances = new int[s.Length];
						// Each advance is the distance between consecutive caret positions.
						// Example: caret positions 0, 7 and 15 for "abc" give 7 and 8 for the
						// first two characters.
						for (int i = 1; i < s.Length; i++)
							advances[i - 1] = caretPos[i] - caretPos[i - 1];

						// The last character has no following caret, so its advance comes from
						// GetGlyphAdvance instead, without kerning.
						if (s.Length > 0)
							advances[s.Length - 1] = GetGlyphAdvance(font, s[s.Length - 1]);

						return advances;
					} finally {
						orderHandle.Free();
						dxHandle.Free();
						caretHandle.Free();
						clsHandle.Free();
						glyphHandle.Free();

						gfx.ReleaseHdc(hdc);
						SelectObject(hdc, retFontHwnd);
						DeleteObject(fnthwnd);
					}
				}
			}
		}

		/// <summary>
		/// Gets a Glyph structure describing the vector outline and spacing of a character glyph in a specified font.
		/// </summary>
		/// <param name="font">The Font object specifying the font to render the glyph in.</param>
		/// <param name="c">The character to determine the glyph and advance for.</param>
		public static Glyph GetGlyph(Font font, char c) {
			// Shape and advance come from separate device contexts. A whitespace character yields
			// an empty shape with a measured advance.
			Glyph g = new Glyph();
			g.Shape = GetGlyphShape(font, c);
			g.Advance = GetGlyphAdvance(font, c);
			return g;
		}

		/// <summary>
		/// Adds a single character to a DefineFont.
		/// </summary>
		/// <param name="font">The DefineFont tag to add the character to.</param>
		/// <param name="nativeFont">The system font to use to look up the glyph.</param>
		/// <param name="c">The character to add.</param>
		public static void AddGlyph(DefineFont font, Font nativeFont, char c) {
			// The glyph is stored under the character itself, which is the key TextRecord.Write
			// later looks up to find the glyph's index.
			font.GlyphTable.Add(c, GetGlyph(nativeFont, c));
		}

		/// <summary>
		/// Adds text to a <c>DefineText</c> tag using a specified font.
		/// </summary>
		/// <param name="defineText">The text tag to add the record to.</param>
		/// <param name="font">The font to use.</param>
		/// <param name="twipHeight">The height, in twips, to render the font at.</param>
		/// <param name="text">The text to add to the record.</param>
		/// <param name="c">The color to render the text in.</param>
		/// <returns>The next Y co-ordinate in twips.</returns>
		/// <exception cref="InvalidOperationException">Thrown if a glyph is not found in table.</exception>
		public static int AddTextRecord(DefineText defineText, DefineFont font, int twipHeight, string text, Color c) {
			// Delegates with addMissing set to false and no native font, so the advances are the
			// glyph table's.
			return AddTextRecord(defineText, font, twipHeight, text, c, false, null);
		}

		/// <summary>
		/// Builds a record that holds only the glyph at position i. It still measures the whole
		/// text, so the advance for text[i] reflects kerning with the character after it. An index
		/// outside text throws when the character is read.
		/// </summary>
		public static int AddTextRecord(DefineText defineText, DefineFont font, int twipHeight, string text, int i, Color c, bool addMissing, Font nativeFont) {
			TextRecord record = new TextRecord();
			record.Font = font;
			record.Color = c;
			record.FontHeight = (ushort)twipHeight;

			// if text record added, obtain the associated unscaled advance info
			int[] advanceInfo = FontUtility.GetAdvanceInfo(nativeFont, text);

			char ch = text[i];
			GlyphEntry entry = new GlyphEntry();
			// When addMissing is true, a missing glyph is added to the font's table before use;
			// otherwise the exception abandons the record.
			if (font.GlyphTable[ch] == null) {
				// if addMissing is true, add the glyph, otherwise fail
				if (!addMissing)
					throw new InvalidOperationException("Font does not contain glyph");

				FontUtility.AddGlyph(font, nativeFont, ch);
			}
			entry.Code = ch;

			// unscale the advance first, then apply the scaled advance
			entry.Advance = (short)(font.GlyphTable[ch].Advance * twipHeight / 1024);
			// The stored advance comes from the kerned measurement, scaled by twipHeight / 1024
			// using integer arithmetic. Example: 600 at 240 twips gives 144000 / 1024, truncated
			// to 140.
			entry.Advance = (short)(advanceInfo[i] * twipHeight / 1024);
			record.GlyphEntries.Add(entry);
			defineText.Records.Add(record);
		
			double ascent, descent;
			FontUtility.GetAscentDescent(nativeFont, out ascent, out descent);
			// Returns the negated descent fraction times the height, truncated toward zero.
			// Example: a descent of 0.2 at 240 twips gives -48.
			return (int)(-descent * twipHeight);
		}

		/// <summary>
		/// Adds text to a <c>DefineText</c> tag using a specified font.
		/// </summary>
		/// <param name="defineText">The text tag to add the record to.</param>
		/// <param name="font">The font to use.</param>
		/// <param name="twipHeight">The height, in twips, to render the font at.</param>
		/// <param name="text">The text to add to the record.</param>
		/// <param name="c">The color to render the text in.</param>
		/// <param name="addMissing">Specifies whether to add missing glyphs to the font as the text is added.</param>
		/// <param name="nativeFont">The System.Drawing.Font object to use for measuring text and adding glyphs.</param>
		/// <returns>The next Y co-ordinate in twips.</returns>
		/// <exception cref="InvalidOperationException">Thrown if a glyph is not found in table and addMissing is false.</exception>
		public static int AddTextRecord(DefineText defineText, DefineFont font, int twipHeight, string text, Color c, bool addMissing, Font nativeFont) {
			// Produces one TextRecord with one GlyphEntry per character, in string order, and
			// appends it to defineText only after every character succeeds. If any step throws,
			// defineText is left unchanged, but glyphs that earlier iterations added to the font
			// stay there.
			TextRecord record = new TextRecord();
			record.Font = font;
			record.Color = c;
			record.FontHeight = (ushort)twipHeight;

			// if text record added, obtain the associated unscaled advance info; without a native
			// font the advances come from the glyph table alone
			int[] advanceInfo = nativeFont == null ? null : FontUtility.GetAdvanceInfo(nativeFont, text);

			// GetAdvanceInfo runs once for the whole string before the loop, so advanceInfo[i]
			// lines up with text[i].
			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				GlyphEntry entry = new GlyphEntry();
				if (font.GlyphTable[ch] == null) {
					// if addMissing is true, add the glyph, otherwise fail
					if (!addMissing)
						throw new InvalidOperationException("Font does not contain glyph");

					FontUtility.AddGlyph(font, nativeFont, ch);
				}
				entry.Code = ch;

				// unscale the advance first, then apply the scaled advance
				entry.Advance = (short)(font.GlyphTable[ch].Advance * twipHeight / 1024);
				// Uses the same scaling as the single-character overload. Repeated characters each
				// get their own entry but share one glyph in the table.
				if (advanceInfo != null)
					entry.Advance = (short)(advanceInfo[i] * twipHeight / 1024);
				record.GlyphEntries.Add(entry);
			}
			defineText.Records.Add(record);
		
			double ascent = 0, descent = 0;
			if (nativeFont != null)
				FontUtility.GetAscentDescent(nativeFont, out ascent, out descent);
			// Returns the same descent-based value as the single-character overload, and 0
			// without a native font to measure.
			return (int)(-descent * twipHeight);
		}

		/// <summary>
		/// Gets the horizontal DPI of the display.
		/// </summary>
		public static int GetDPI() {
			// Reads the capability from the context borrowed from a 1x1 bitmap's Graphics and
			// releases that context before returning.
			using(Bitmap bmp = new Bitmap(1, 1)) {
				using(Graphics gfx = Graphics.FromImage(bmp)) {
					IntPtr hdc = gfx.GetHdc();
					int ret = -1;
					ret = GetDeviceCaps(hdc, 88); //88 = width in logical pixels per inch
					gfx.ReleaseHdc(hdc);
					return ret;
				}
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public short x;
			public short y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public short left;
			public short top;
			public short right;
			public short bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PANOSE
		{
			public byte bFamilyType;
			public byte bSerifStyle;
			public byte bWeight;
			public byte bProportion;
			public byte bContrast;
			public byte bStrokeVariation;
			public byte bArmStyle;
			public byte bLetterform;
			public byte bMidline;
			public byte bXHeight;
		}

		public struct OUTLINETEXTMETRIC
		{
			public ushort otmSize;
			[MarshalAs(UnmanagedType.Struct)]
			public TEXTMETRIC otmTextMetrics;
			public byte otmFiller;
			[MarshalAs(UnmanagedType.Struct)]
			public PANOSE otmPanoseNumber;
			public ushort otmfsSelection;
			public ushort otmfsType;
			public short otmsCharSlopeRise;
			public short otmsCharSlopeRun;
			public short otmItalicAngle;
			public ushort otmEMSquare;
			public short otmAscent;
			public short otmDescent;
			public ushort otmLineGap;
			public ushort otmsCapEmHeight;
			public ushort otmsXHeight;
			[MarshalAs(UnmanagedType.Struct)]
			public RECT otmrcFontBox;
			public short otmMacAscent;
			public short otmMacDescent;
			public ushort otmMacLineGap;
			public ushort otmusMinimumPPEM;
			[MarshalAs(UnmanagedType.Struct)]
			public POINT otmptSubscriptSize;
			[MarshalAs(UnmanagedType.Struct)]
			public POINT otmptSubscriptOffset;
			[MarshalAs(UnmanagedType.Struct)]
			public POINT otmptSuperscriptSize;
			[MarshalAs(UnmanagedType.Struct)]
			public POINT otmptSuperscriptOffset;
			public ushort otmsStrikeoutSize;
			public short otmsStrikeoutPosition;
			public short otmsUnderscoreSize;
			public short otmsUnderscorePosition;
			public long otmpFamilyName;
			public long otmpFaceName;
			public long otmpStyleName;
			public long otmpFullName;
		}

		public struct TEXTMETRIC
		{
			public int tmHeight;
			public int tmAscent;
			public int tmDescent;
			public int tmInternalLeading;
			public int tmExternalLeading;
			public int tmAveCharWidth;
			public int tmMaxCharWidth;
			public int tmWeight;
			public int tmOverhang;
			public int tmDigitizedAspectX;
			public int tmDigitizedAspectY;
			public short tmFirstChar;
			public short tmLastChar;
			public short tmDefaultChar;
			public short tmBreakChar;
			public byte tmItalic;
			public byte tmUnderlined;
			public byte tmStruckOut;
			public byte tmPitchAndFamily;
			public byte tmCharSet;
		}

		private struct ScriptAnalysis {
			public ushort Flags;
			public ushort State;
		}

		private struct ScriptControl {
			public ushort Flags1;
			public ushort Flags2;
		}

		/// <summary>
		/// Passed to ScriptItemize as an array. GetGlyphShape passes the Analysis field of the
		/// first item by reference to ScriptShape.
		/// </summary>
		private struct ScriptItem {
			public int iCharPos;
			[MarshalAs(UnmanagedType.Struct)]
			public ScriptAnalysis Analysis;
		}

		private struct ScriptState {
			public ushort Flags;
		}

		private struct ScriptVisualAttr {
			public ushort Flags;
		}

		/// <summary>
		/// GetAdvanceInfo passes only UseKerning from these flags.
		/// </summary>
		[System.FlagsAttribute]
		public enum GcpFlags : int {
			DBCS = 0x0001,
			ReOrder = 0x0002,
			UseKerning = 0x0008,
			GlyphShape = 0x0010,
			Ligate = 0x0020,
			Diacritic = 0x0100,
			Kashida = 0x0400,
			Error = unchecked((int)0x8000),
			Justify = 0x00010000,
			FliGlyphs = 0x00040000,
			ClassIn = unchecked((int)0x00080000),
			MaxExtent = unchecked((int)0x00100000),
			JustifyIn = unchecked((int)0x00200000),
			DisplayZWG = unchecked((int)0x00400000),
			SymSwapOff = unchecked((int)0x00800000),
			NumericOverride = unchecked((int)0x01000000),
			NeutralOverride = unchecked((int)0x02000000),
			NumericsLatin = unchecked((int)0x04000000),
			NumericsLocal = unchecked((int)0x08000000),
			FliMask = 0x0000103B,
		}
	}
}
