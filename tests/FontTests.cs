/*
 * Checks FontUtility against a 1024-point Arial: glyph outlines turned into SWF shape records, the
 * advance of each character, ascent, descent and the DPI, and the glyphs and entries AddTextRecord
 * puts into a DefineFont and DefineText pair. Each test makes its own System.Drawing Font in a
 * using block and asserts on what it kept once the font is disposed.
 */
using System.Drawing;
using Rendalio.SwfSource.Tags.Fonts;
using Rendalio.SwfSource.Tags.Shapes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// FontUtility's glyph outlines, advances and metrics, which come from stubs/gdi under Mono.
	/// </summary>
	public class FontTests
	{
		[Fact]
		public void GlyphShapeOfOHasTwoClosedContours()
		{
			// Declared outside the using block so the outline can be walked after the font is
			// disposed.
			Shape shape;
			using (Font font = new Font("Arial", 1024))
				shape = FontUtility.GetGlyphShape(font, 'o');

			// Each contour starts with a move; its edges add up to nothing when it closes.
			int contours = 0, edges = 0, dx = 0, dy = 0;
			// Walks the records as a pen would: a change record begins a contour, and straight and
			// curved edges add their offsets to a running total that must be zero again when the
			// contour closes.
			foreach (ShapeRecord record in shape.Records) {
				if (record is ShapeRecordChange) {
					// A new move checks the contour before it: more than one edge, back at its
					// start. The first move passes on contours == 0, as nothing precedes it.
					Assert.True(contours == 0 || (edges > 1 && dx == 0 && dy == 0));
					contours++;
					// Resets the totals so each contour is checked on its own.
					edges = dx = dy = 0;
				} else if (record is ShapeRecordStraight) {
					Size d = ((ShapeRecordStraight)record).Offset;
					dx += d.Width; dy += d.Height; edges++;
				} else {
					ShapeRecordCurved c = (ShapeRecordCurved)record;
					// A curve's end lies at its control offset plus its anchor offset, so both
					// parts count towards closing.
					dx += c.OffsetControl.Width + c.OffsetAnchor.Width;
					dy += c.OffsetControl.Height + c.OffsetAnchor.Height;
					edges++;
				}
			}
			// An 'o' has an outer and an inner ring. The last contour has no change record after
			// it, so it is checked once the loop ends.
			Assert.Equal(2, contours);
			Assert.True(edges > 1 && dx == 0 && dy == 0);
		}

		[Fact]
		public void WhitespaceGivesEmptyShape()
		{
			using (Font font = new Font("Arial", 1024)) {
				// Space and tab draw nothing, so their shapes hold no records at all, not even a
				// move.
				Assert.Empty(FontUtility.GetGlyphShape(font, ' ').Records);
				Assert.Empty(FontUtility.GetGlyphShape(font, '\t').Records);
			}
		}

		[Fact]
		public void AdvancesOfCaptionGrowLeftToRight()
		{
			DefineFont df = new DefineFont();
			DefineText dt = new DefineText();
			using (Font font = new Font("Arial", 1024)) {
				// One advance per character, ten for "Loading...", in string order, so index 9 is
				// the final '.'.
				int[] advances = FontUtility.GetAdvanceInfo(font, "Loading...");
				Assert.Equal(10, advances.Length);
				Assert.All(advances, a => Assert.True(a > 0));
				Assert.Equal(FontUtility.GetGlyphAdvance(font, '.'), advances[9]);

				double ascent, descent;
				FontUtility.GetAscentDescent(font, out ascent, out descent);
				// Descent is a positive distance below the baseline, here smaller than the ascent.
				Assert.True(ascent > descent && descent > 0);
				Assert.Equal(96, FontUtility.GetDPI());

				// 23040 / 96 gives a height of 240. This call also takes the Font, so advances are
				// measured from it.
				FontUtility.AddTextRecord(dt, df, 23040 / FontUtility.GetDPI(), "Loading...", Color.Black, true, font);
			}

			// One glyph a distinct character, each with edges; one entry a character, all advancing.
			Assert.Equal(8, df.GlyphTable.Count);
			// Each listed character's outline has more than a move and one edge.
			foreach (char c in "Loadig.")
				Assert.True(df.GlyphTable[c].Shape.Records.Count > 2);
			GlyphEntryCollection entries = dt.Records[0].GlyphEntries;
			Assert.Equal(10, entries.Count);
			int x = 0;
			for (int i = 0; i < entries.Count; i++) {
				// Entries follow the string: the entry at i carries the code of the character at
				// i.
				Assert.Equal("Loading..."[i], entries[i].Code);
				Assert.True(entries[i].Advance > 0);
				x += entries[i].Advance;
			}
			// With every advance positive, the sum of ten exceeds the first alone, so the pen
			// moves right.
			Assert.True(x > entries[0].Advance);

			// Without a native font the glyph table gives the advances.
			FontUtility.AddTextRecord(dt, df, 1024, "oL", Color.Black);
			// Each call appends a record, so this second call's entries are in Records[1]. With no
			// Font passed, the 'o' entry takes its advance from the glyph table.
			Assert.Equal(df.GlyphTable['o'].Advance, dt.Records[1].GlyphEntries[0].Advance);
		}
	}
}
