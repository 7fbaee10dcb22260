/*
 * Exercises the SWF library through its public calls. Tags are built in memory, written by
 * BitStreamWriter into a plain or compressed movie, read back through SwfReader's events and
 * compared field by field, and references between tags (fonts, bitmaps, styles) must resolve to
 * the objects that were read. Action byte code is checked both as exact bytes and as records from
 * ActionReader. The video tests hand SWF and FLV files to ffmpeg and ffprobe, run as child
 * processes, and compare decoded pixels with the source pictures. The last region pins down bit
 * order, packing, endianness, and the exceptions thrown for bad widths or short data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Buttons;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Fonts;
using Rendalio.SwfSource.Tags.Morphs;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Sounds;
using Rendalio.SwfSource.Tags.Video;
using Rendalio.SwfSource.Tags.Video.H263;
using Rendalio.SwfSource.Tags.Video.ScreenVideo;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The SWF library's own jobs through its public calls: movies written and read back, byte
	/// code, FLV, screen video, and the bit-level rules beneath them.
	/// </summary>
	public class LibraryTests
	{
		#region Helpers
		/// <summary>
		/// Tags go out back to back with no movie header: either as the body of a movie, or as raw
		/// bytes that a test reads at known offsets.
		/// </summary>
		static byte[] WriteTags(params TagBase[] tags)
		{
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			foreach (TagBase tag in tags)
				writer.Write(tag);
			// Flush comes before ToArray so everything the writer has buffered is in the returned
			// bytes.
			writer.Flush();
			return ms.ToArray();
		}

		static byte[] Movie(bool compressed, params TagBase[] tags)
		{
			return Movie(compressed, WriteTags(tags));
		}

		static byte[] Movie(bool compressed, byte[] data)
		{
			// Version 6, a frame of 11000 by 8000 twips, 12 frames a second and a frame count of
			// 1. These are the values the round-trip test reads back from the header.
			SwfHeader header = new SwfHeader(6, 0, new Rectangle(0, 0, 11000, 8000), 12, 1);
			MemoryStream ms = new MemoryStream();
			// The compressed form is the one the round-trip test expects to start with 'C', the
			// plain form with 'F'.
			if (compressed)
				SwfHeader.WriteSwfCompressed(ms, header, data);
			else
				SwfHeader.WriteSwf(ms, header, data);
			return ms.ToArray();
		}

		/// <summary>
		/// SwfReader raises events during Read: one for the header and one per top-level tag.
		/// Unlike Conversion.ReadTags, the tags of a sprite stay inside their DefineSprite here.
		/// </summary>
		static List<TagBase> ReadMovie(byte[] swf, out SwfHeader header)
		{
			SwfReader reader = new SwfReader();
			SwfHeader read = null;
			List<TagBase> tags = new List<TagBase>();
			reader.HeaderRead += (s, e) => read = e.Header;
			reader.TagRead += (s, e) => tags.Add(e.Tag);
			// The handlers have run by the time Read returns, so header is set on the next line.
			reader.Read(new BitStreamReader(new MemoryStream(swf)));
			header = read;
			return tags;
		}

		/// <summary>Writes the tags and an End into a movie and reads them back, End left out.</summary>
		static List<TagBase> ReadBack(params TagBase[] tags)
		{
			List<TagBase> all = new List<TagBase>(tags);
			// The reader returns End as a tag of its own. It is added here, checked to come last,
			// and removed, so callers index only the tags they wrote.
			all.Add(new End());
			SwfHeader header;
			List<TagBase> read = ReadMovie(Movie(false, all.ToArray()), out header);
			Assert.IsType<End>(read[read.Count - 1]);
			read.RemoveAt(read.Count - 1);
			// Equal counts show no tag was split, merged or lost on the way.
			Assert.Equal(tags.Length, read.Count);
			return read;
		}

		/// <summary>The bounds a shape tag is written with: after its record header and ID.</summary>
		static Rectangle WrittenBounds(TagBase shape)
		{
			// A tag starts with a 16-bit word whose low six bits hold its length. 0x3F there means
			// a 32-bit length follows and must be skipped too.
			BitStreamReader reader = new BitStreamReader(new MemoryStream(WriteTags(shape)));
			if ((reader.ReadWord() & 0x3F) == 0x3F)
				reader.ReadDWord();
			// The character ID, after which the bit-packed bounds rectangle begins.
			reader.ReadWord();
			return SwfUtility.ReadRect(reader);
		}

		static Type[] TypesOf(IEnumerable items)
		{
			List<Type> types = new List<Type>();
			foreach (object o in items)
				types.Add(o.GetType());
			return types.ToArray();
		}

		/// <summary>
		/// Every pixel's colour comes from its coordinates, so pixels differ and can be found again
		/// after a round trip. For example, (4, 2) gives red 28, green 10 and blue 18.
		/// </summary>
		static Bitmap Picture(int width, int height)
		{
			Bitmap b = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					b.SetPixel(x, y, Color.FromArgb(255, x * 7 % 256, y * 5 % 256, (x + y) * 3 % 256));
			return b;
		}

		/// <summary>
		/// Standard output is read to the end before WaitForExit so a full pipe cannot hold up the
		/// child. A nonzero exit code fails the test.
		/// </summary>
		internal static string Run(string program, string arguments)
		{
			ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process p = Process.Start(psi)) {
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				return output;
			}
		}
		#endregion

		#region Movies and byte code
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MovieWrittenThroughBitStreamWriterReadsBack(bool compressed)
		{
			// DefineShape3 keeps alpha, so the fill's alpha of 128 must survive. The path moves to
			// (100, 200) and draws a horizontal and a vertical edge.
			DefineShape3 shape = new DefineShape3();
			shape.CharacterID = 1;
			SolidFillStyle fill = new SolidFillStyle(Color.FromArgb(128, 255, 0, 0));
			shape.Shape.FillStyles.Add(fill);
			shape.Shape.Records.Add(new ShapeRecordChange(new Point(100, 200), fill));
			shape.Shape.Records.Add(new ShapeRecordStraight(2000, 0));
			shape.Shape.Records.Add(new ShapeRecordStraight(0, -1000));

			DefineSprite sprite = new DefineSprite();
			sprite.CharacterID = 2;
			DoAction action = new DoAction();
			// The generator from the DoAction's own builder appends to that DoAction. Pushing "x"
			// and 7 and then calling SetVariable sets x to 7.
			ByteCodeGenerator gen = action.GetActionBuilder().GetByteCodeGenerator();
			gen.Emit(ActionCode.Push, PushType.Str, "x", PushType.Int, 7);
			gen.Emit(ActionCode.SetVariable);
			gen.Emit(ActionCode.Stop);
			sprite.Tags.Add(action);
			sprite.Tags.Add(new ShowFrame());

			// End is written as part of the movie and read through ReadMovie rather than ReadBack,
			// so it comes back as the sixth tag.
			TagBase[] movie = { new SetBackgroundColor(Color.FromArgb(10, 20, 30)), shape, sprite, new PlaceObject2(2, 1), new ShowFrame(), new End() };
			SwfHeader header;
			List<TagBase> tags = ReadMovie(Movie(compressed, movie), out header);

			// The first signature byte tells the two forms apart.
			Assert.Equal(compressed ? (byte)'C' : (byte)'F', header.Signature[0]);
			Assert.Equal(6, header.Version);
			Assert.Equal(new Rectangle(0, 0, 11000, 8000), header.FrameSize);
			Assert.Equal(12f, header.FrameRate);
			Assert.Equal(1, header.FrameCount);
			// FileLength is the length of the movie as if uncompressed, so it matches the plain
			// movie's byte count in both cases.
			Assert.Equal(Movie(false, movie).Length, (int)header.FileLength);
			Assert.Equal(new[] { typeof(SetBackgroundColor), typeof(DefineShape3), typeof(DefineSprite), typeof(PlaceObject2), typeof(ShowFrame), typeof(End) }, TypesOf(tags));

			Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ((SetBackgroundColor)tags[0]).Color.ToArgb());
			DefineShape3 readShape = (DefineShape3)tags[1];
			Assert.Equal(1, readShape.CharacterID);
			Assert.Equal(Color.FromArgb(128, 255, 0, 0).ToArgb(), ((SolidFillStyle)readShape.Shape.FillStyles[0]).Color.ToArgb());
			ShapeRecordChange move = (ShapeRecordChange)readShape.Shape.Records[0];
			Assert.Equal(new Point(100, 200), move.MoveTo);
			// The move's fill is the very style object in the read fill list, not a copy, so style
			// references are resolved by index on reading.
			Assert.Same(readShape.Shape.FillStyles[0], move.FillStyle0);
			Assert.Equal(new Size(2000, 0), ((ShapeRecordStraight)readShape.Shape.Records[1]).Offset);
			Assert.Equal(new Size(0, -1000), ((ShapeRecordStraight)readShape.Shape.Records[2]).Offset);
			// The shape is written with a terminating record that was never added, and it reads
			// back as a fourth record.
			Assert.IsType<ShapeRecordEnd>(readShape.Shape.Records[3]);

			DefineSprite readSprite = (DefineSprite)tags[2];
			Assert.Equal(2, readSprite.CharacterID);
			// The sprite's own tag list comes back ending in an End as well.
			Assert.Equal(new[] { typeof(DoAction), typeof(ShowFrame), typeof(End) }, TypesOf(readSprite.Tags));
			ActionRecordCollection actions = ((DoAction)readSprite.Tags[0]).Actions;
			Assert.Equal(new[] { ActionCode.Push, ActionCode.SetVariable, ActionCode.Stop }, new[] { actions[0].Code, actions[1].Code, actions[2].Code });
			Assert.Equal(new object[] { PushType.Str, "x", PushType.Int, 7 }, ((ComplexActionRecord)actions[0]).Parameters);
			Assert.Equal(2, ((PlaceObject2)tags[3]).CharacterID);
		}

		[Fact]
		public void ByteCodeGeneratorBranchesReadBackWithTheirOffsets()
		{
			DoAction action = new DoAction();
			ByteCodeGenerator gen = new ByteCodeGenerator(action);
			gen.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			// The If's offset can only be known once EndIfBlock has seen the size of the block it
			// skips.
			gen.BeginIfBlock();
			gen.Emit(ActionCode.Play);
			gen.Emit(ActionCode.Push, PushType.Str, "ab");
			gen.EndIfBlock();
			// Marks where NextFrame starts. Reverse must be set before the Jump is emitted so that
			// the offset counts backwards to this mark.
			OffsetMarker loop = gen.BeginOffset();
			gen.Emit(ActionCode.NextFrame);
			gen.Emit(ActionCode.Stop);
			loop.Reverse = true;
			gen.Emit(ActionCode.Jump, loop);
			gen.EndOffset(loop);

			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			foreach (ActionRecord record in action.Actions)
				writer.Write(record);
			// A zero action code ends the list, so ActionReader stops there.
			writer.Write((byte)0);
			writer.Flush();
			// Rewound so the reader starts at the first action written.
			ms.Position = 0;
			List<ActionRecord> read = new List<ActionRecord>();
			ActionReader reader = new ActionReader();
			reader.ActionRead += (s, e) => read.Add(e.Action);
			reader.Read(new BitStreamReader(ms));

			ActionCode[] codes = new ActionCode[read.Count];
			for (int i = 0; i < codes.Length; i++)
				codes[i] = read[i].Code;
			Assert.Equal(new[] { ActionCode.Push, ActionCode.If, ActionCode.Play, ActionCode.Push, ActionCode.NextFrame, ActionCode.Stop, ActionCode.Jump }, codes);
			// The If skips Play (1 byte) and Push "ab" (3 + 1 + 3); the Jump goes back over itself
			// (5) and the two one-byte actions to NextFrame.
			Assert.Equal((short)8, ((ComplexActionRecord)read[1]).Parameters[0]);
			Assert.Equal((short)-7, ((ComplexActionRecord)read[6]).Parameters[0]);
			Assert.Equal(new object[] { PushType.Boolean, (byte)1 }, ((ComplexActionRecord)read[0]).Parameters);
		}

		[Fact]
		public void TryRecordDeclaresItsHeaderAndCatchNameWithTheBlocksAfter()
		{
			TryActionRecord record = new TryActionRecord();
			record.TryBlock.Actions.Add(new SimpleActionRecord(ActionCode.Play));
			record.CatchBlock = new ActionBlock();
			record.CatchBlock.Actions.Add(new SimpleActionRecord(ActionCode.Stop));
			record.FinallyBlock = new ActionBlock();
			record.Variable = "e";

			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			// Only the try record is written. The writer adds its three blocks after the header
			// and ends with the zero written next.
			writer.Write(record);
			writer.Write((byte)0);
			writer.Flush();
			// Header length 9: flags (reserved 5, CatchInRegister, FinallyBlock, CatchBlock), the
			// try, catch and finally sizes, and "e"; the Play and Stop blocks follow the record.
			Assert.Equal(new byte[] { 0x8F, 9, 0, 0x01, 1, 0, 1, 0, 0, 0, (byte)'e', 0, 0x06, 0x07, 0 }, ms.ToArray());

			ms.Position = 0;
			List<ActionRecord> read = new List<ActionRecord>();
			ActionReader reader = new ActionReader();
			reader.ActionRead += (s, e) => read.Add(e.Action);
			reader.Read(new BitStreamReader(ms));
			// The blocks' actions come back as plain records after the Try, three in all, while
			// the Try itself carries nine parameters.
			Assert.Equal(3, read.Count);
			Assert.Equal(new[] { ActionCode.Try, ActionCode.Play, ActionCode.Stop }, new[] { read[0].Code, read[1].Code, read[2].Code });
			Assert.Equal(9, ((ComplexActionRecord)read[0]).Parameters.Length);
		}

		[Fact]
		public void BooleanParametersArePackedEightToAByte()
		{
			// GetURL2's flags: two bits of send method, four reserved, LoadTarget and LoadVariables.
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			writer.Write(new ComplexActionRecord(ActionCode.GetURL2, false, false, false, false, false, false, true, false));
			writer.Flush();
			// The eight flags pack into one byte, first flag in the top bit. Only the seventh is
			// true, so the bits are 00000010, which is 0x02.
			Assert.Equal(new byte[] { 0x9A, 1, 0, 0x02 }, ms.ToArray());

			// Fewer than eight flags still take their byte, padded, before the next action.
			ms = new MemoryStream();
			writer = new BitStreamWriter(ms);
			// Only three flags are given: true, false, true.
			writer.Write(new ComplexActionRecord(ActionCode.GetURL2, true, false, true));
			writer.Write((byte)0);
			writer.Flush();
			// The three flags fill the top bits as 101, and zeros pad the byte: 10100000, which is
			// 0xA0. The length stays 1, and the next action starts on a fresh byte.
			Assert.Equal(new byte[] { 0x9A, 1, 0, 0xA0, 0 }, ms.ToArray());
		}

		[Fact]
		public void ConstantPoolAndPushesReadBackAndWriteTheSameBytes()
		{
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			// The pool's count, 2, comes first, then its two strings.
			writer.Write(new ComplexActionRecord(ActionCode.ConstantPool, (ushort)2, "a", "bc"));
			// A Push of the double 1.0.
			foreach (byte b in new byte[] { 0x96, 9, 0, (byte)PushType.Double, 0, 0, 0xF0, 0x3F, 0, 0, 0, 0 })
				writer.Write(b);
			writer.Write((byte)0);
			writer.Flush();
			byte[] written = ms.ToArray();
			ms.Position = 0;
			List<ComplexActionRecord> read = new List<ComplexActionRecord>();
			ActionReader reader = new ActionReader();
			reader.ActionRead += (s, e) => read.Add((ComplexActionRecord)e.Action);
			reader.Read(new BitStreamReader(ms));

			// The count is read back as a ushort and the strings in order.
			Assert.Equal(new object[] { (ushort)2, "a", "bc" }, read[0].Parameters);
			MemoryStream again = new MemoryStream();
			writer = new BitStreamWriter(again);
			foreach (ComplexActionRecord record in read)
				writer.Write(record);
			writer.Write((byte)0);
			writer.Flush();
			// Writing the records as read gives exactly the bytes first written, so no value, the
			// double included, is changed by reading.
			Assert.Equal(written, again.ToArray());
		}
		#endregion

		#region Tag families read back
		[Fact]
		public void ShapesAndBitmapsReadBackWithTheirStyles()
		{
			DefineBitsLossless lossless = new DefineBitsLossless();
			lossless.CharacterID = 1;
			// Built from a 5 by 3 32-bit ARGB picture.
			lossless.Data = LosslessBitmapData.FromBitmap(Picture(5, 3));
			DefineBitsLossless2 palette = new DefineBitsLossless2();
			palette.CharacterID = 2;
			// An 8-bit indexed picture whose palette entry 1 gets alpha 100. Its palette must come
			// back with that alpha in DefineBitsLossless2.
			Bitmap indexed = new Bitmap(5, 2, PixelFormat.Format8bppIndexed);
			ColorPalette colors = indexed.Palette;
			colors.Entries[1] = Color.FromArgb(100, 10, 20, 30);
			indexed.Palette = colors;
			palette.Data = LosslessBitmapData.FromBitmap(indexed);
			DefineBitsJpeg3 jpeg = new DefineBitsJpeg3();
			jpeg.CharacterID = 3;
			jpeg.Data = JpegBitmapData.FromBitmap(Picture(8, 8));
			// A non-default alpha byte, so a round trip that lost the alpha channel would show.
			jpeg.Data.AlphaData[5] = 77;

			DefineShape shape = new DefineShape();
			shape.CharacterID = 4;
			GradientFillStyle gradient = new GradientFillStyle(GradientType.Radial, new[] { new GradientRecord(0, Color.Red), new GradientRecord(255, Color.Blue) });
			// Fractional scale and rotation, checked on reading to three decimals.
			gradient.Matrix.Scale = new PointF(0.5f, 2f);
			gradient.Matrix.Rotation = new PointF(0.25f, -0.25f);
			gradient.Matrix.Translation = new Point(-300, 40);
			BitmapFillStyle bitmapFill = new BitmapFillStyle(lossless, BitmapFillType.ClippedBitmap);
			LineStyle line = new LineStyle(20, Color.Green);
			shape.Shape.FillStyles.Add(gradient);
			shape.Shape.FillStyles.Add(bitmapFill);
			shape.Shape.FillStyles.Add(new SolidFillStyle(Color.Yellow));
			shape.Shape.LineStyles.Add(line);
			// Read back, the gradient is FillStyle0, the bitmap fill FillStyle1 and the line the
			// line style.
			shape.Shape.Records.Add(new ShapeRecordChange(new Point(-10, 10), gradient, line, bitmapFill));
			shape.Shape.Records.Add(new ShapeRecordCurved(new Size(100, -50), new Size(-3, 7000)));
			shape.Shape.Records.Add(new ShapeRecordStraight(30, -40));
			// A style change with no move: only fill style 0 switches, to the yellow solid, and
			// the record must read back with Move false.
			ShapeRecordChange restyle = new ShapeRecordChange();
			restyle.ChangeFillStyle0 = true;
			restyle.FillStyle0 = shape.Shape.FillStyles[2];
			shape.Shape.Records.Add(restyle);
			shape.Shape.Records.Add(new ShapeRecordStraight(0, 5));
			// A shape with no styles or records, which must come back holding only its terminating
			// record.
			DefineShape2 shape2 = new DefineShape2();
			shape2.CharacterID = 5;
			DefineBitsLossless pix15 = new DefineBitsLossless();
			pix15.CharacterID = 6;
			pix15.Data = new LosslessBitmapData();
			pix15.Data.BitmapFormat = BitmapFormat.Format16Bit;
			pix15.Data.Size = new Size(1, 1);
			// Four bytes for one 16-bit pixel, the padding of which the comment further down
			// explains.
			pix15.Data.Data = new byte[] { 0x7C, 0x1F, 0, 0 };

			List<TagBase> tags = ReadBack(lossless, palette, jpeg, shape, shape2, pix15);

			LosslessBitmapData readLossless = ((DefineBitsLossless)tags[0]).Data;
			// The 32-bit source is stored as 24-bit data, and its pixel bytes and colours come
			// back unchanged.
			Assert.Equal(BitmapFormat.Format24Bit, readLossless.BitmapFormat);
			Assert.Equal(lossless.Data.Data, readLossless.Data);
			Assert.Equal(Picture(5, 3).GetPixel(4, 2), readLossless.ToBitmap().GetPixel(4, 2));
			LosslessBitmapData readPalette = ((DefineBitsLossless2)tags[1]).Data;
			Assert.Equal(BitmapFormat.Format8Bit, readPalette.BitmapFormat);
			Assert.Equal(palette.Data.Palette.Length, readPalette.Palette.Length);
			Assert.Equal(Color.FromArgb(100, 10, 20, 30), readPalette.Palette[1]);
			// 8-bit rows are padded to a multiple of four bytes: 5 pixels take 8 bytes a row, and
			// 2 rows give 16.
			Assert.Equal(16, readPalette.Data.Length);
			JpegBitmapData readJpeg = ((DefineBitsJpeg3)tags[2]).Data;
			Assert.Equal(3, ((DefineBitsJpeg3)tags[2]).CharacterID);
			Assert.Equal(jpeg.Data.Data, readJpeg.Data);
			Assert.Equal(jpeg.Data.AlphaData, readJpeg.AlphaData);

			ShapeWithStyle read = ((DefineShape)tags[3]).Shape;
			GradientFillStyle readGradient = (GradientFillStyle)read.FillStyles[0];
			Assert.Equal(GradientType.Radial, readGradient.GradientType);
			Assert.Equal(2, readGradient.GradientRecords.Count);
			Assert.Equal(255, readGradient.GradientRecords[1].Ratio);
			Assert.Equal(Color.Blue.ToArgb(), readGradient.GradientRecords[1].Color.ToArgb());
			// Matrix values are fixed point on disk, so they are compared to three decimals.
			Assert.Equal(0.5f, readGradient.Matrix.Scale.X, 3);
			Assert.Equal(2f, readGradient.Matrix.Scale.Y, 3);
			Assert.Equal(-0.25f, readGradient.Matrix.Rotation.Y, 3);
			Assert.Equal(new Point(-300, 40), readGradient.Matrix.Translation);
			BitmapFillStyle readBitmapFill = (BitmapFillStyle)read.FillStyles[1];
			// The bitmap fill points at the DefineBitsLossless object read earlier in the same
			// movie.
			Assert.Same(tags[0], readBitmapFill.Bitmap);
			Assert.Equal(BitmapFillType.ClippedBitmap, readBitmapFill.Type);
			// The bitmap fill was given no matrix of its own and reads back with a scale of 20.
			Assert.Equal(20f, readBitmapFill.Matrix.Scale.X, 3);
			Assert.Equal(Color.Yellow.ToArgb(), ((SolidFillStyle)read.FillStyles[2]).Color.ToArgb());
			Assert.Equal(20, read.LineStyles[0].Width);
			Assert.Equal(Color.Green.ToArgb(), read.LineStyles[0].Color.ToArgb());

			ShapeRecordChange readMove = (ShapeRecordChange)read.Records[0];
			Assert.Equal(new Point(-10, 10), readMove.MoveTo);
			Assert.Same(readGradient, readMove.FillStyle0);
			Assert.Same(readBitmapFill, readMove.FillStyle1);
			Assert.Same(read.LineStyles[0], readMove.LineStyle);
			ShapeRecordCurved curve = (ShapeRecordCurved)read.Records[1];
			Assert.Equal(new Size(100, -50), curve.OffsetControl);
			Assert.Equal(new Size(-3, 7000), curve.OffsetAnchor);
			Assert.Equal(new Size(30, -40), ((ShapeRecordStraight)read.Records[2]).Offset);
			Assert.Same(read.FillStyles[2], ((ShapeRecordChange)read.Records[3]).FillStyle0);
			Assert.False(((ShapeRecordChange)read.Records[3]).Move);
			Assert.Equal(new Size(0, 5), ((ShapeRecordStraight)read.Records[4]).Offset);
			Assert.Equal(new[] { typeof(ShapeRecordEnd) }, TypesOf(((DefineShape2)tags[4]).Shape.Records));
			// Five bits each of red, green and blue after a reserved bit, rows padded to two pixels.
			Assert.Equal(Color.FromArgb(248, 0, 248).ToArgb(), ((DefineBitsLossless)tags[5]).Data.ToBitmap().GetPixel(0, 0).ToArgb());
		}

		[Fact]
		public void FontsAndTextsReadBack()
		{
			Shape glyphShape = new Shape();
			// Glyph outlines take their fill from DefineFont.FontFace.
			glyphShape.Records.Add(new ShapeRecordChange(new Point(0, 0), DefineFont.FontFace));
			glyphShape.Records.Add(new ShapeRecordStraight(100, 300));
			DefineFont font = new DefineFont();
			font.CharacterID = 1;
			DefineFont2 font2 = new DefineFont2();
			font2.CharacterID = 2;
			font2.Name = "Sans";
			font2.Bold = true;
			font2.UseLayout = true;
			font2.Ascent = 900;
			font2.Descent = 200;
			font2.Leading = 40;
			font2.Encoding = FontEncoding.Ansi;
			font2.LanguageCode = LanguageCode.Latin;
			foreach (char c in "AB") {
				Glyph glyph = new Glyph();
				glyph.Shape = glyphShape;
				// A distinct advance per character: 'A' gives 65 × 3 = 195 and 'B' gives 66 × 3 =
				// 198.
				glyph.Advance = (short)(c * 3);
				font.GlyphTable.Add(c, glyph);
				font2.GlyphTable.Add(c, glyph);
			}
			DefineFontInfo info = new DefineFontInfo();
			info.Font = font;
			info.Name = "Serif";
			info.Italic = true;
			info.Encoding = FontEncoding.Ansi;
			DefineFontInfo2 info2 = new DefineFontInfo2();
			info2.Font = font;
			info2.Name = "Serif";
			info2.LanguageCode = LanguageCode.Japanese;

			DefineText2 text = new DefineText2();
			text.CharacterID = 3;
			text.Bounds = new Rectangle(0, -200, 400, 300);
			text.Matrix.Translation = new Point(5, 6);
			TextRecord record = new TextRecord();
			record.Font = font2;
			record.Color = Color.FromArgb(50, 1, 2, 3);
			record.FontHeight = 240;
			record.UseXOffset = true;
			record.XOffset = -20;
			foreach (char c in "BAB") {
				GlyphEntry entry = new GlyphEntry();
				entry.Code = c;
				entry.Advance = 150;
				record.GlyphEntries.Add(entry);
			}
			text.Records.Add(record);
			// The same record twice, so the second copy must read back with its own font, colour
			// and offsets.
			text.Records.Add(record);
			// A record of 300 glyphs goes on after 255 in one that keeps its style.
			TextRecord longRecord = new TextRecord();
			longRecord.Font = font2;
			// Cycles B, A, B for 300 entries, more than fit in one record.
			for (int i = 0; i < 300; i++)
				longRecord.GlyphEntries.Add(record.GlyphEntries[i % 3]);
			text.Records.Add(longRecord);
			DefineEditText edit = new DefineEditText();
			edit.CharacterID = 4;
			edit.Bounds = new Rectangle(0, 0, 2000, 400);
			edit.Font = font2;
			edit.FontHeight = 200;
			edit.TextColor = Color.Navy;
			edit.UseLayout = true;
			edit.Align = TextAlign.Center;
			edit.Leading = 40;
			edit.VariableName = "title";
			edit.InitialText = "Hello";
			edit.Html = true;

			// The DefineFontInfo2 comes before the DefineFontInfo, and both refer to the plain
			// DefineFont.
			List<TagBase> tags = ReadBack(font, font2, info2, info, text, edit);

			DefineFont readFont = (DefineFont)tags[0];
			Assert.Equal(2, readFont.GlyphTable.Count);
			Assert.Equal(new Size(100, 300), ((ShapeRecordStraight)readFont.GlyphTable['B'].Shape.Records[1]).Offset);
			DefineFont2 readFont2 = (DefineFont2)tags[1];
			Assert.Equal(new object[] { "Sans", true, false, FontEncoding.Ansi, LanguageCode.Latin }, new object[] { readFont2.Name, readFont2.Bold, readFont2.Italic, readFont2.Encoding, readFont2.LanguageCode });
			Assert.Equal(new object[] { 'A', 'B' }, new ArrayList(readFont2.GlyphTable.Keys).ToArray());
			Assert.Equal((short)('B' * 3), readFont2.GlyphTable['B'].Advance);
			Assert.Equal(new short[] { 900, 200, 40 }, new[] { readFont2.Ascent, readFont2.Descent, readFont2.Leading });
			DefineFontInfo2 readInfo2 = (DefineFontInfo2)tags[2];
			// The info tag's Font resolves to the DefineFont read earlier.
			Assert.Same(readFont, readInfo2.Font);
			Assert.Equal(LanguageCode.Japanese, readInfo2.LanguageCode);
			DefineFontInfo readInfo = (DefineFontInfo)tags[3];
			Assert.Equal(new object[] { "Serif", true, false, FontEncoding.Ansi }, new object[] { readInfo.Name, readInfo.Italic, readInfo.Bold, readInfo.Encoding });
			// DefineFont keeps no codes; its font info gives them to its glyphs.
			Assert.Equal(new object[] { 'A', 'B' }, new ArrayList(readFont.GlyphTable.Keys).ToArray());

			DefineText2 readText = (DefineText2)tags[4];
			Assert.Equal(text.Bounds, readText.Bounds);
			Assert.Equal(new Point(5, 6), readText.Matrix.Translation);
			Assert.Equal(4, readText.Records.Count);
			// 300 entries split into 255 and 45. The continuation record carries no font of its
			// own.
			Assert.Equal(new object[] { 255, 45, null }, new object[] { readText.Records[2].GlyphEntries.Count, readText.Records[3].GlyphEntries.Count, readText.Records[3].Font });
			// Entry 44 of the continuation is entry 255 + 44 = 299 overall, and 299 % 3 = 2
			// selects 'B'.
			Assert.Equal('B', readText.Records[3].GlyphEntries[44].Code);
			TextRecord readRecord = readText.Records[1];
			Assert.Same(readFont2, readRecord.Font);
			Assert.Equal(record.Color.ToArgb(), readRecord.Color.ToArgb());
			// Only the X offset was set, so UseYOffset stays false, and the negative offset keeps
			// its sign.
			Assert.Equal(new object[] { (ushort)240, true, (short)-20, false }, new object[] { readRecord.FontHeight, readRecord.UseXOffset, readRecord.XOffset, readRecord.UseYOffset });
			Assert.Equal("BAB", new string(new[] { readRecord.GlyphEntries[0].Code, readRecord.GlyphEntries[1].Code, readRecord.GlyphEntries[2].Code }));
			Assert.Equal(150, readRecord.GlyphEntries[2].Advance);

			DefineEditText readEdit = (DefineEditText)tags[5];
			Assert.Same(readFont2, readEdit.Font);
			// UseDefaultFont reads back false, as a font was given.
			Assert.Equal(new object[] { edit.Bounds, (ushort)200, Color.Navy.ToArgb(), TextAlign.Center, (ushort)40, "title", "Hello", true, false },
				new object[] { readEdit.Bounds, readEdit.FontHeight, readEdit.TextColor.ToArgb(), readEdit.Align, readEdit.Leading, readEdit.VariableName, readEdit.InitialText, readEdit.Html, readEdit.UseDefaultFont });
		}

		[Fact]
		public void ShapeBoundsHoldCurveControlPointsAndCirclesClose()
		{
			// An arch from (0, 0) to (200, 0) pulled up towards its control point at (100, -300).
			DefineShape arch = new DefineShape();
			arch.CharacterID = 1;
			SolidFillStyle fill = new SolidFillStyle(Color.Red);
			arch.Shape.FillStyles.Add(fill);
			arch.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), fill));
			// The control offset rises 300 twips and the anchor offset comes back down, so the
			// curve ends at (200, 0).
			arch.Shape.Records.Add(new ShapeRecordCurved(new Size(100, -300), new Size(100, 300)));
			arch.Shape.Records.Add(new ShapeRecordStraight(-200, 0));
			// The curve itself only reaches y = 0.25·0 + 0.5·(−300) + 0.25·0 = −150 at its middle,
			// yet the bounds reach the control point at −300.
			Assert.Equal(new Rectangle(0, -300, 200, 300), WrittenBounds(arch));

			DefineShape circle = new DefineShape();
			circle.CharacterID = 2;
			// Centre (1000, 1000), radius 100, so the bounds run from 900 to 1100 on both axes.
			ShapeUtility.AddCircle(circle.Shape, 1000, 1000, 100);
			Assert.Equal(new Rectangle(900, 900, 200, 200), WrittenBounds(circle));
			ShapeRecordCollection records = ((DefineShape)ReadBack(circle)[0]).Shape.Records;
			// The outline starts at the rightmost point, centre x plus radius.
			Assert.Equal(new Point(1100, 1000), ((ShapeRecordChange)records[0]).MoveTo);
			// The curves' offsets, control and anchor, come back to the start.
			int dx = 0, dy = 0, curves = 0;
			foreach (ShapeRecord record in records) {
				ShapeRecordCurved curve = record as ShapeRecordCurved;
				if (curve == null)
					continue;
				dx += curve.OffsetControl.Width + curve.OffsetAnchor.Width;
				dy += curve.OffsetControl.Height + curve.OffsetAnchor.Height;
				curves++;
			}
			// Eight curves whose offsets sum to zero on both axes, so the circle closes where it
			// began.
			Assert.Equal(new[] { 8, 0, 0 }, new[] { curves, dx, dy });
		}

		[Fact]
		public void TextAdvancesKeepTheirSignAndSize()
		{
			DefineFont2 font = new DefineFont2();
			font.CharacterID = 1;
			font.Name = "Sans";
			foreach (char c in "AB") {
				Glyph glyph = new Glyph();
				glyph.Shape = new Shape();
				glyph.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), DefineFont.FontFace));
				glyph.Shape.Records.Add(new ShapeRecordStraight(100, 300));
				font.GlyphTable.Add(c, glyph);
			}
			DefineText text = new DefineText();
			text.CharacterID = 2;
			text.Bounds = new Rectangle(0, -200, 600, 300);
			TextRecord record = new TextRecord();
			record.Font = font;
			record.Color = Color.Black;
			record.FontHeight = 240;
			// One positive and one negative advance. Both must keep sign and size through the
			// shared bit width the entries are written with.
			foreach (short advance in new short[] { 500, -20 }) {
				GlyphEntry entry = new GlyphEntry();
				entry.Code = advance > 0 ? 'A' : 'B';
				entry.Advance = advance;
				record.GlyphEntries.Add(entry);
			}
			text.Records.Add(record);

			TextRecord read = ((DefineText)ReadBack(font, text)[1]).Records[0];
			Assert.Equal(new short[] { 500, -20 }, new[] { read.GlyphEntries[0].Advance, read.GlyphEntries[1].Advance });
			Assert.Equal("AB", new string(new[] { read.GlyphEntries[0].Code, read.GlyphEntries[1].Code }));
		}

		[Fact]
		public void ButtonsReadBackWithTheirActions()
		{
			ButtonRecord up = new ButtonRecord();
			// One record can serve several states: here Up and the hit area.
			up.States = ButtonStates.Up | ButtonStates.HitTest;
			up.CharacterID = 1;
			up.Depth = 2;
			up.Matrix.Translation = new Point(40, -40);
			DefineButton button = new DefineButton();
			button.CharacterID = 3;
			button.Records.Add(up);
			button.Actions.Add(new ComplexActionRecord(ActionCode.GetUrl, "http://x", "_self"));

			ButtonRecord over = new ButtonRecord();
			over.States = ButtonStates.Over;
			over.CharacterID = 1;
			over.Depth = 1;
			// The multiply terms are up to 256 and the add terms are negative, so signed values
			// above a byte must survive.
			over.ColorTransform.Multiply = TransformColor.FromArgb(128, 256, 256, 256);
			over.ColorTransform.Add = TransformColor.FromArgb(0, -20, 0, 40);
			DefineButton2 button2 = new DefineButton2();
			button2.CharacterID = 4;
			button2.TrackAsMenu = true;
			button2.Records.Add(over);
			// The same record placed in both buttons, each written from it independently.
			button2.Records.Add(up);
			ButtonConditionAction press = new ButtonConditionAction();
			press.Conditions = ButtonActionConditions.OverUpToOverDown;
			press.Actions.Add(new SimpleActionRecord(ActionCode.Play));
			ButtonConditionAction key = new ButtonConditionAction();
			// Conditions combine as flags and come back equal as a whole, together with the key
			// code.
			key.Conditions = ButtonActionConditions.OverDownToIdle | ButtonActionConditions.IdleToOverUp;
			key.KeyPress = 'k';
			key.Actions.Add(new ComplexActionRecord(ActionCode.GotoFrame, (ushort)3));
			button2.Actions.Add(press);
			button2.Actions.Add(key);

			List<TagBase> tags = ReadBack(button, button2);

			DefineButton readButton = (DefineButton)tags[0];
			Assert.Equal(3, readButton.CharacterID);
			Assert.Equal(ButtonStates.Up | ButtonStates.HitTest, readButton.Records[0].States);
			Assert.Equal(new Point(40, -40), readButton.Records[0].Matrix.Translation);
			Assert.Equal(new object[] { "http://x", "_self" }, ((ComplexActionRecord)readButton.Actions[0]).Parameters);
			DefineButton2 readButton2 = (DefineButton2)tags[1];
			Assert.True(readButton2.TrackAsMenu);
			Assert.Equal(2, readButton2.Records.Count);
			ColorTransform transform = readButton2.Records[0].ColorTransform;
			Assert.Equal(new[] { 128, 256, 256, 256, 0, -20, 0, 40 }, new[] { transform.Multiply.A, transform.Multiply.R, transform.Multiply.G, transform.Multiply.B, transform.Add.A, transform.Add.R, transform.Add.G, transform.Add.B });
			Assert.Equal(new Point(40, -40), readButton2.Records[1].Matrix.Translation);
			Assert.Equal(2, readButton2.Actions.Count);
			Assert.Equal(ActionCode.Play, readButton2.Actions[0].Actions[0].Code);
			Assert.Equal(key.Conditions, readButton2.Actions[1].Conditions);
			Assert.Equal('k', readButton2.Actions[1].KeyPress);
			Assert.Equal(new object[] { (ushort)3 }, ((ComplexActionRecord)readButton2.Actions[1].Actions[0]).Parameters);
		}

		[Fact]
		public void SoundsAndMorphsReadBack()
		{
			// One MPEG-1 layer III frame, 128 kbit/s at 44100 Hz, mono: 417 bytes.
			byte[] frameData = new byte[417];
			frameData[0] = 0xFF; frameData[1] = 0xFB; frameData[2] = 0x90; frameData[3] = 0xC4;
			Mp3Frame frame = new Mp3Frame();
			frame.Data = frameData;
			// Uncompressed PCM is held as raw bytes, and they are compared as is.
			UnknownSoundData pcm = new UnknownSoundData();
			pcm.RawData = new byte[] { 1, 2, 3, 4 };
			DefineSound sound = new DefineSound();
			sound.CharacterID = 1;
			sound.Format = SoundFormat.UncompressedLittleEndian;
			sound.Rate = SoundRate.Rate22050;
			sound.Bits = SoundBits.Bits16;
			sound.SampleCount = 2;
			sound.Data = pcm;
			StartSound start = new StartSound();
			start.SoundID = 1;
			start.Info.SyncNoMultiple = true;
			start.Info.HasLoops = true;
			start.Info.LoopCount = 3;
			SoundEnvelope point = new SoundEnvelope();
			point.Pos44 = 44100;
			point.RightLevel = 32768;
			start.Info.Envelope = new[] { point };
			// The MP3 reader works over the single frame. The stream head reads back with
			// SampleCount 3675, which is 44100 divided by the 12 passed here.
			Mp3Reader mp3 = new Mp3Reader(new MemoryStream(frameData));
			SoundStreamHead head = mp3.GetSoundStreamHead(12);
			SoundStreamBlock block = new SoundStreamBlock(SoundFormat.Mp3);
			block.SampleCount = 1152;
			Mp3SoundData blockData = new Mp3SoundData();
			// A negative seek count, so the field must be read back as signed.
			blockData.SeekSamples = -5;
			// The same frame twice, so the block holds two frames of 417 bytes.
			blockData.Mp3Frames = new[] { frame, frame };
			block.Data = blockData;

			DefineMorphShape morph = new DefineMorphShape();
			morph.CharacterID = 2;
			// The end colour is fully transparent, so the morph's end colours must keep their
			// alpha.
			MorphSolidFillStyle solid = new MorphSolidFillStyle(Color.Red, Color.FromArgb(0, 0, 0, 255));
			MorphGradientFillStyle gradient = new MorphGradientFillStyle(GradientType.Linear, new[] { new MorphGradientRecord(0, Color.White, 10, Color.Black) });
			gradient.EndMatrix.Translation = new Point(7, 8);
			MorphLineStyle line = new MorphLineStyle(20, Color.Gray, 40, Color.Silver);
			morph.FillStyles.Add(solid);
			morph.FillStyles.Add(gradient);
			morph.LineStyles.Add(line);
			morph.StartShape = new Shape();
			morph.StartShape.Records.Add(new ShapeRecordChange(new Point(0, 0), solid, line, gradient));
			morph.StartShape.Records.Add(new ShapeRecordStraight(100, 0));
			morph.EndShape = new Shape();
			// The end shape's move names no styles, as the start shape carries them for both.
			morph.EndShape.Records.Add(new ShapeRecordChange(new Point(0, 50)));
			morph.EndShape.Records.Add(new ShapeRecordStraight(0, 200));

			List<TagBase> tags = ReadBack(sound, start, head, block, morph);

			DefineSound readSound = (DefineSound)tags[0];
			Assert.Equal(new object[] { SoundFormat.UncompressedLittleEndian, SoundRate.Rate22050, SoundBits.Bits16, false, 2u }, new object[] { readSound.Format, readSound.Rate, readSound.Bits, readSound.Stereo, readSound.SampleCount });
			Assert.Equal(pcm.RawData, ((UnknownSoundData)readSound.Data).RawData);
			SoundInfo info = ((StartSound)tags[1]).Info;
			Assert.Equal(new object[] { true, false, true, (ushort)3, 44100u, (ushort)32768 }, new object[] { info.SyncNoMultiple, info.SyncStop, info.HasLoops, info.LoopCount, info.Envelope[0].Pos44, info.Envelope[0].RightLevel });
			SoundStreamHead readHead = (SoundStreamHead)tags[2];
			Assert.Equal(new object[] { SoundFormat.Mp3, SoundRate.Rate44100, false, (ushort)3675 }, new object[] { readHead.Format, readHead.Rate, readHead.Stereo, readHead.SampleCount });
			SoundStreamBlock readBlock = (SoundStreamBlock)tags[3];
			Assert.Equal(1152, readBlock.SampleCount);
			Mp3SoundData readData = (Mp3SoundData)readBlock.Data;
			Assert.Equal(-5, readData.SeekSamples);
			Assert.Equal(2, readData.Mp3Frames.Length);
			Assert.Equal(frameData, readData.Mp3Frames[1].Data);

			DefineMorphShape readMorph = (DefineMorphShape)tags[4];
			Assert.Equal(Color.FromArgb(0, 0, 0, 255).ToArgb(), ((MorphSolidFillStyle)readMorph.FillStyles[0]).EndColor.ToArgb());
			MorphGradientFillStyle readGradient = (MorphGradientFillStyle)readMorph.FillStyles[1];
			Assert.Equal(GradientType.Linear, readGradient.GradientType);
			Assert.Equal(new Point(7, 8), readGradient.EndMatrix.Translation);
			Assert.Equal(10, readGradient.GradientRecords[0].RatioEnd);
			Assert.Equal(40, readMorph.LineStyles[0].EndWidth);
			ShapeRecordChange readStart = (ShapeRecordChange)readMorph.StartShape.Records[0];
			// In the start shape, the gradient and the line resolve to the morph's read style
			// lists.
			Assert.Same(readGradient, readStart.FillStyle1);
			Assert.Same(readMorph.LineStyles[0], readStart.LineStyle);
			Assert.Equal(new Size(100, 0), ((ShapeRecordStraight)readMorph.StartShape.Records[1]).Offset);
			Assert.Equal(new Point(0, 50), ((ShapeRecordChange)readMorph.EndShape.Records[0]).MoveTo);
			Assert.Equal(new Size(0, 200), ((ShapeRecordStraight)readMorph.EndShape.Records[1]).Offset);
		}

		/// <summary>
		/// A 16-bit 22 kHz ADPCM sound holding the bytes written to raw.
		/// </summary>
		static DefineSound AdpcmSound(MemoryStream raw, bool stereo, uint sampleCount)
		{
			UnknownSoundData data = new UnknownSoundData();
			data.RawData = raw.ToArray();
			DefineSound sound = new DefineSound();
			sound.CharacterID = 1;
			sound.Format = SoundFormat.Adpcm;
			sound.Rate = SoundRate.Rate22050;
			sound.Bits = SoundBits.Bits16;
			sound.Stereo = stereo;
			sound.SampleCount = sampleCount;
			sound.Data = data;
			return sound;
		}

		[Fact]
		public void AdpcmMonoPacketsArePackedBitToBit()
		{
			// Two mono packets with 4-bit codes after the 2-bit code size: each an InitialSample,
			// a 6-bit InitialIndex and 4095 codes, 16402 bits, with no padding between them. The
			// InitialSample goes through the library's own 16-bit writer.
			MemoryStream raw = new MemoryStream();
			BitStreamWriter bits = new BitStreamWriter(raw);
			// The 2-bit code size comes once, before the first packet.
			bits.WriteBits((uint)AdpcmCodeSize.Bits4, 2);
			foreach (ushort initialSample in new ushort[] { 0x0100, 0x1234 }) {
				// The 16-bit initial sample.
				bits.Write(initialSample);
				// The 6-bit initial index: 5 for the first packet and 9 for the second.
				bits.WriteBits(initialSample == 0x1234 ? 9u : 5u, 6);
				for (int i = 0; i < 4095; i++)
					bits.WriteBits((uint)((i * 7 + initialSample) & 0xF), 4);
			}
			bits.Flush();
			// 2 + 2 × 16402 bits, rounded up to whole bytes: (32806 + 7) / 8 = 4101.
			Assert.Equal((2 + 2 * 16402 + 7) / 8, (int)raw.Length);
			// Each packet gives its initial sample plus 4095 codes, 4096 samples, so two packets
			// make 8192.
			DefineSound sound = AdpcmSound(raw, false, 2 * 4096);

			DefineSound read = (DefineSound)ReadBack(sound)[0];
			AdpcmSoundData adpcm = (AdpcmSoundData)read.Data;
			Assert.Equal(AdpcmCodeSize.Bits4, adpcm.CodeSize);
			Assert.Equal(2, adpcm.Packets.Count);
			AdpcmMonoPacket first = (AdpcmMonoPacket)adpcm.Packets[0];
			AdpcmMonoPacket second = (AdpcmMonoPacket)adpcm.Packets[1];
			// The second packet starts mid-byte, so its fields matching what was written shows
			// that the reader kept no padding between packets.
			Assert.Equal(new object[] { (ushort)0x0100, (byte)5, (ushort)0x1234, (byte)9 }, new object[] { first.InitialSample, first.InitialIndex, second.InitialSample, second.InitialIndex });
			// 16380 bits of codes: 2048 bytes, the last holding one code in its top four bits.
			Assert.Equal(2048, second.Data.Length);
			// For the second packet, codes 0 and 1 are (0x1234) & 0xF = 4 and (7 + 0x1234) & 0xF =
			// 0xB, giving 0x4B. The first packet's last code, i = 4094, is (28658 + 0x100) & 0xF =
			// 2, giving 0x20 once padded.
			Assert.Equal(new byte[] { 0x4B, 0x20 }, new[] { second.Data[0], first.Data[2047] });
			// Writing the parsed tag gives the bytes of the tag written from raw data.
			Assert.Equal(WriteTags(sound), WriteTags(read));
		}

		[Fact]
		public void AdpcmStereoPacketsArePackedBitToBit()
		{
			// One stereo packet with 2-bit codes: a sample and a 6-bit index a side, then 8190
			// codes, 16380 bits.
			MemoryStream raw = new MemoryStream();
			BitStreamWriter bits = new BitStreamWriter(raw);
			// The 2-bit code size, then each side's 16-bit sample and 6-bit index, left then
			// right.
			bits.WriteBits((uint)AdpcmCodeSize.Bits2, 2);
			bits.Write((ushort)0x0100);
			bits.WriteBits(5, 6);
			bits.Write((ushort)0x1234);
			bits.WriteBits(9, 6);
			// 8190 codes shared by two sides are 4095 a side, so with each initial sample the
			// count is 4096 a side.
			for (int i = 0; i < 8190; i++)
				bits.WriteBits((uint)(i & 3), 2);
			bits.Flush();
			DefineSound sound = AdpcmSound(raw, true, 4096);

			DefineSound read = (DefineSound)ReadBack(sound)[0];
			AdpcmStereoPacket packet = (AdpcmStereoPacket)Assert.Single(((AdpcmSoundData)read.Data).Packets);
			Assert.Equal(new object[] { (ushort)0x0100, (byte)5, (ushort)0x1234, (byte)9 }, new object[] { packet.InitialSampleLeft, packet.InitialIndexLeft, packet.InitialSampleRight, packet.InitialIndexRight });
			Assert.Equal(2048, packet.Data.Length);
			// The first four codes 0, 1, 2, 3 pack as 00 01 10 11, which is 0x1B. 16380 bits are
			// 2047.5 bytes, so the last byte holds codes 8188 and 8189, that is 0 and 1, plus
			// padding: 0x10.
			Assert.Equal(new byte[] { 0x1B, 0x10 }, new[] { packet.Data[0], packet.Data[2047] });
			Assert.Equal(WriteTags(sound), WriteTags(read));
		}

		[Fact]
		public void RatioPlacementsWriteTheirRatio()
		{
			// The third argument is the ratio and the fourth makes the placement a move at depth
			// 3. 65535 is the top of the 16-bit range.
			List<TagBase> tags = ReadBack(new PlaceObject2(1, 2, (ushort)300), new PlaceObject2(1, 3, (ushort)65535, true));
			PlaceObject2 place = (PlaceObject2)tags[0];
			PlaceObject2 move = (PlaceObject2)tags[1];
			Assert.Equal(new object[] { true, (ushort)300, false }, new object[] { place.HasRatio, place.Ratio, place.Move });
			Assert.Equal(new object[] { true, (ushort)65535, true, (ushort)3 }, new object[] { move.HasRatio, move.Ratio, move.Move, move.Depth });
		}

		[Fact]
		public void MorphEndEdgesCarryNoStyleIndices()
		{
			DefineMorphShape morph = new DefineMorphShape();
			MorphSolidFillStyle solid = new MorphSolidFillStyle(Color.Red, Color.Blue);
			morph.FillStyles.Add(solid);
			morph.StartShape = new Shape();
			morph.StartShape.Records.Add(new ShapeRecordChange(new Point(0, 0), solid));
			morph.StartShape.Records.Add(new ShapeRecordStraight(100, 0));
			morph.EndShape = new Shape();
			morph.EndShape.Records.Add(new ShapeRecordChange(new Point(0, 50), solid));
			morph.EndShape.Records.Add(new ShapeRecordStraight(0, 200));

			// Skip to EndEdges as a player does: short tag header, ID, both bounds, the offset.
			BitStreamReader reader = new BitStreamReader(new MemoryStream(WriteTags(morph)));
			// Four bytes in one read: the two-byte tag header and the two-byte character ID.
			reader.ReadDWord();
			SwfUtility.ReadRect(reader);
			// Each rectangle is bit-packed and may end mid-byte, so the reader is aligned before
			// what follows.
			reader.Align();
			SwfUtility.ReadRect(reader);
			reader.Align();
			// The 32-bit offset counts the bytes of fill and line styles and start edges, so
			// skipping that many lands on the end edges.
			for (uint skip = reader.ReadDWord(); skip > 0; skip--)
				reader.ReadByte();
			// NumFillBits = NumLineBits = 0, and the records read with no style indices.
			Assert.Equal(0ul, reader.ReadBits(8));
			// The record reader takes its index widths from the context, set here to the zero
			// widths just read.
			reader.Context["fillBits"] = 0;
			reader.Context["lineBits"] = 0;
			ShapeRecordCollection end = new ShapeRecordCollection();
			reader.Read(end);
			Assert.Equal(new Point(0, 50), ((ShapeRecordChange)end[0]).MoveTo);
			Assert.Equal(new Size(0, 200), ((ShapeRecordStraight)end[1]).Offset);
			Assert.IsType<ShapeRecordEnd>(end[2]);
		}

		[Fact]
		public void ControlDisplayAndActionTagsReadBack()
		{
			ExportAssets export = new ExportAssets();
			export.Assets.Add(new Asset("logo", 7));
			ImportAssets import = new ImportAssets();
			import.LibraryUrl = "lib.swf";
			import.Assets.Add(new Asset("icon", 8));
			Protect open = new Protect();
			Protect locked = new Protect();
			// A protected movie with a password, beside one without, which must read back as null.
			locked.MD5Password = "$1$x";
			PlaceObject place = new PlaceObject(1, 2);
			place.Matrix.Translation = new Point(3, 4);
			place.ColorTransform = new ColorTransform();
			// Only the add terms are set, one of them negative, so the multiply part must read
			// back empty.
			place.ColorTransform.Add = TransformColor.FromArgb(0, 5, -6, 7);
			// A move of character 1 at depth 3 with a matrix.
			PlaceObject2 place2 = new PlaceObject2(1, 3, true, new Matrix());
			place2.Matrix.Scale = new PointF(1.5f, 1.5f);
			place2.ColorTransform = new ColorTransformWithAlpha();
			place2.ColorTransform.Multiply = TransformColor.FromArgb(64, 256, 256, 256);
			place2.HasRatio = true;
			place2.Ratio = 9;
			place2.Name = "slide";
			place2.HasClipDepth = true;
			place2.ClipDepth = 4;
			ClipActionRecord clip = new ClipActionRecord();
			clip.Events = ClipEvents.EnterFrame | ClipEvents.KeyPress;
			clip.KeyCode = 13;
			// The clip action's own generator appends to that clip action.
			clip.GetByteCodeGenerator().Emit(ActionCode.Stop);
			place2.ClipActions.Add(clip);
			RemoveObject remove = new RemoveObject();
			remove.CharacterID = 1;
			remove.Depth = 2;
			RemoveObject2 remove2 = new RemoveObject2();
			remove2.Depth = 3;
			DoActionInit init = new DoActionInit();
			init.CharacterID = 5;
			// Defines function f with parameters a and b, whose body is the push and return
			// emitted next.
			FunctionBuilder function = init.GetActionBuilder().DefineFunction("f", "a", "b");
			function.GetByteCodeGenerator().Emit(ActionCode.Push, PushType.Str, "a");
			function.GetByteCodeGenerator().Emit(ActionCode.Return);
			init.GetActionBuilder().GetByteCodeGenerator().Emit(ActionCode.Push, PushType.FloatingPointLiteral, 0x3F800000u, PushType.Null);
			// A tag the reader has no class for: FileAttributes (69) with four bytes, then End.
			byte[] fileAttributes = { 0x44, 0x11, 8, 0, 0, 0 };

			DefineMovie external = new DefineMovie();
			external.CharacterID = 9;
			external.Url = "slide2.swf";

			List<TagBase> tags = ReadBack(export, import, new LabelFrame("intro"), open, locked, place, place2, remove, remove2, init, external);
			SwfHeader header;
			// The same FileAttributes bytes followed by a zero End header. Its header word 0x1144
			// is 69 × 64 = 0x1140 plus a length of 4.
			UnknownTag unknown = (UnknownTag)ReadMovie(Movie(false, new byte[] { 0x44, 0x11, 8, 0, 0, 0, 0, 0 }), out header)[0];

			Assert.Equal("logo", ((ExportAssets)tags[0]).Assets[0].Name);
			Assert.Equal(7, ((ExportAssets)tags[0]).Assets[0].CharacterID);
			Assert.Equal("lib.swf", ((ImportAssets)tags[1]).LibraryUrl);
			Assert.Equal(8, ((ImportAssets)tags[1]).Assets[0].CharacterID);
			Assert.Equal("intro", ((LabelFrame)tags[2]).Label);
			Assert.Null(((Protect)tags[3]).MD5Password);
			Assert.Equal("$1$x", ((Protect)tags[4]).MD5Password);
			PlaceObject readPlace = (PlaceObject)tags[5];
			Assert.Equal(new Point(3, 4), readPlace.Matrix.Translation);
			Assert.Equal(new[] { 5, -6, 7 }, new[] { readPlace.ColorTransform.Add.R, readPlace.ColorTransform.Add.G, readPlace.ColorTransform.Add.B });
			// Only the add terms were set, so the multiply part comes back empty.
			Assert.True(readPlace.ColorTransform.Multiply.IsEmpty);
			PlaceObject2 readPlace2 = (PlaceObject2)tags[6];
			Assert.Equal(new object[] { true, (ushort)1, (ushort)3, (ushort)9, "slide", (ushort)4, 1.5f, 64 },
				new object[] { readPlace2.Move, readPlace2.CharacterID, readPlace2.Depth, readPlace2.Ratio, readPlace2.Name, readPlace2.ClipDepth, (float)Math.Round(readPlace2.Matrix.Scale.X, 2), readPlace2.ColorTransform.Multiply.A });
			Assert.Equal(clip.Events, readPlace2.ClipActions[0].Events);
			Assert.Equal(13, readPlace2.ClipActions[0].KeyCode);
			Assert.Equal(ActionCode.Stop, readPlace2.ClipActions[0].Actions[0].Code);
			Assert.Equal(new ushort[] { 1, 2, 3 }, new[] { ((RemoveObject)tags[7]).CharacterID, ((RemoveObject)tags[7]).Depth, ((RemoveObject2)tags[8]).Depth });
			DoActionInit readInit = (DoActionInit)tags[9];
			Assert.Equal(5, readInit.CharacterID);
			DefineFunctionActionRecord readFunction = (DefineFunctionActionRecord)readInit.Actions[0];
			Assert.Equal("f", readFunction.FunctionName);
			Assert.Equal(new[] { "a", "b" }, new[] { readFunction.ParameterNames[0], readFunction.ParameterNames[1] });
			Assert.Equal(new[] { ActionCode.Push, ActionCode.Return }, new[] { readFunction.Actions[0].Code, readFunction.Actions[1].Code });
			Assert.Equal(ActionCode.Push, readInit.Actions[1].Code);
			Assert.Equal(new object[] { PushType.FloatingPointLiteral, 0x3F800000u, PushType.Null }, ((ComplexActionRecord)readInit.Actions[1]).Parameters);

			Assert.Equal("slide2.swf", ((DefineMovie)tags[10]).Url);
			Assert.Equal(9, ((DefineMovie)tags[10]).CharacterID);

			Assert.Equal(69, unknown.Code);
			Assert.Equal(new byte[] { 8, 0, 0, 0 }, unknown.Data);
			// Writing the unknown tag gives back its six bytes unchanged, so an unknown tag keeps
			// its code and data.
			Assert.Equal(fileAttributes, WriteTags(unknown));
		}
		#endregion

		#region Video and FLV
		/// <summary>The picture as ffmpeg gives it: rows from the top, three bytes B, G, R a pixel.</summary>
		static byte[] Bgr(Bitmap b)
		{
			byte[] data = new byte[b.Width * b.Height * 3];
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++) {
					Color c = b.GetPixel(x, y);
					int i = (y * b.Width + x) * 3;
					data[i] = c.B; data[i + 1] = c.G; data[i + 2] = c.R;
				}
			return data;
		}

		/// <summary>
		/// ffmpeg writes every video frame as raw bgr24 into a temporary file. Passthrough keeps
		/// one output frame per stored frame, so each picture can be compared in order.
		/// </summary>
		static byte[] Decode(string file)
		{
			string raw = Path.GetTempFileName();
			Run("ffmpeg", "-v error -y -i \"" + file + "\" -map 0:v -fps_mode passthrough -f rawvideo -pix_fmt bgr24 \"" + raw + "\"");
			byte[] data = File.ReadAllBytes(raw);
			File.Delete(raw);
			return data;
		}

		[Fact]
		public void ScreenVideoFrameReadsBackAndDecodes()
		{
			Bitmap picture = Picture(40, 20);
			DefineVideoStream stream = new DefineVideoStream();
			stream.CharacterID = 1;
			stream.NumFrames = 1;
			stream.Size = new Size(40, 20);
			stream.Codec = VideoCodec.ScreenVideo;
			VideoFrame frame = new VideoFrame();
			frame.Stream = stream;
			// 16 by 16 blocks. The first argument is null here, as it is for the FLV test's first
			// frame, where the later frame passes the earlier picture.
			frame.Packet = ScreenVideoPacket.FromBitmap(null, picture, BlockSize.Size16, BlockSize.Size16);
			byte[] swf = Movie(false, stream, new PlaceObject2(1, 1), frame, new ShowFrame(), new End());

			SwfHeader header;
			List<TagBase> tags = ReadMovie(swf, out header);
			DefineVideoStream readStream = (DefineVideoStream)tags[0];
			Assert.Equal(new object[] { (ushort)1, new Size(40, 20), VideoCodec.ScreenVideo }, new object[] { readStream.NumFrames, readStream.Size, readStream.Codec });
			ScreenVideoPacket packet = (ScreenVideoPacket)((VideoFrame)tags[2]).Packet;
			Assert.Same(readStream, ((VideoFrame)tags[2]).Stream);
			// 40 by 20 pixels in 16-pixel blocks give ceil(40/16) = 3 columns and ceil(20/16) = 2
			// rows.
			Assert.Equal(new object[] { BlockSize.Size16, (ushort)40, (ushort)20 }, new object[] { packet.BlockWidth, packet.ImageWidth, packet.ImageHeight });
			// Three columns and two rows of blocks, the bottom row first: its first block holds the
			// bottom left 16x16 pixels, the bottom row of them first.
			Assert.Equal(6, packet.ImageBlocks.Count);
			// The read block data matches the written block data byte for byte.
			Assert.Equal(((ScreenVideoPacket)frame.Packet).ImageBlocks[5].Data, packet.ImageBlocks[5].Data);
			Color bottomLeft = picture.GetPixel(0, 19);
			// The bottom-left pixel is row 19, column 0, and its bytes come first in B, G, R
			// order.
			Assert.Equal(new[] { bottomLeft.B, bottomLeft.G, bottomLeft.R }, new[] { packet.ImageBlocks[0].Data[0], packet.ImageBlocks[0].Data[1], packet.ImageBlocks[0].Data[2] });
			// Block 5 is the top-right one, 40 − 32 = 8 pixels wide and 20 − 16 = 4 high: 8 × 4 ×
			// 3 = 96 bytes.
			Assert.Equal(8 * 4 * 3, packet.ImageBlocks[5].Data.Length);

			// A blank 256 by 256 block, 196608 bytes of pixels, is written within its 16-bit size.
			ImageBlock big = ScreenVideoPacket.FromBitmap(null, new Bitmap(256, 256), BlockSize.Size256, BlockSize.Size256).ImageBlocks[0];
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			writer.Write(big);
			writer.Flush();
			// The first two bytes are a big-endian size equal to the rest of the written block.
			Assert.Equal(ms.Length - 2, ms.GetBuffer()[0] << 8 | ms.GetBuffer()[1]);
			ms.Position = 0;
			ImageBlock bigRead = new ImageBlock();
			bigRead.Read(new BitStreamReader(ms));
			Assert.Equal(big.Data, bigRead.Data);

			string file = Path.GetTempFileName() + ".swf";
			File.WriteAllBytes(file, swf);
			// ffmpeg decodes the movie's single frame to exactly the source pixels.
			Assert.Equal(Bgr(picture), Decode(file));
			File.Delete(file);
		}

		[Fact]
		public void FlvWithScreenVideoAndAudioReadsInFfmpeg()
		{
			Bitmap first = Picture(40, 20);
			Bitmap second = Picture(40, 20);
			// The second picture differs from the first in one top-right pixel.
			second.SetPixel(39, 0, Color.White);
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			FlvHeader header = new FlvHeader();
			header.ContainsAudio = true;
			header.ContainsVideo = true;
			writer.Write(header);
			for (int n = 0; n < 2; n++) {
				VideoFlvTag video = new VideoFlvTag();
				video.Timestamp = (uint)(n * 40);
				// Blocks 32 wide and 16 high. The second frame is made from the first picture and
				// the second.
				video.Packet = ScreenVideoPacket.FromBitmap(n == 0 ? null : first, n == 0 ? first : second, BlockSize.Size32, BlockSize.Size16);
				writer.Write(video);
				RawAudioData pcm = new RawAudioData();
				pcm.Format = SoundFormat.UncompressedLittleEndian;
				pcm.Rate = SoundRate.Rate44100;
				pcm.Bits = SoundBits.Bits16;
				pcm.Stereo = true;
				// 1764 stereo 16-bit samples at 4 bytes each are 7056 bytes. 1764 / 44100 is 0.04
				// s, matching the 40 ms step between timestamps.
				pcm.RawData = new byte[1764 * 4];
				AudioFlvTag audio = new AudioFlvTag();
				audio.Timestamp = (uint)(n * 40);
				audio.AudioData = pcm;
				writer.Write(audio);
			}
			string file = Path.GetTempFileName() + ".flv";
			File.WriteAllBytes(file, ms.ToArray());

			string streams = Run("ffprobe", "-v error -show_entries stream=codec_type,codec_name,width,height,sample_rate,channels -of compact=p=0 \"" + file + "\"");
			Assert.Contains("codec_name=flashsv|codec_type=video|width=40|height=20", streams);
			Assert.Contains("codec_name=pcm_s16le|codec_type=audio|sample_rate=44100|channels=2", streams);
			string packets = Run("ffprobe", "-v error -show_entries packet=codec_type,pts,size -of compact=p=0 \"" + file + "\"");
			// The first packet is the video one at time 0, and the audio tag at 40 is reported
			// with its 7056 bytes.
			Assert.StartsWith("codec_type=video|pts=0|", packets);
			Assert.Contains("codec_type=audio|pts=40|size=7056", packets);
			Assert.Contains("codec_type=video|pts=40|", packets);
			byte[] decoded = Decode(file);
			List<byte> expected = new List<byte>(Bgr(first));
			expected.AddRange(Bgr(second));
			// Both frames decode to their source pictures in order.
			Assert.Equal(expected.ToArray(), decoded);
			File.Delete(file);
		}

		[Theory]
		[InlineData(0, 1, 1, 1)]
		[InlineData(1, 0x2, 3, 1)]
		[InlineData(63, 0x3, 3, 1)]
		[InlineData(2, 0x2, 4, 1)]
		[InlineData(62, 0x3, 4, 1)]
		[InlineData(4, 0x6, 7, 1)]
		[InlineData(0, 0x1, 1, 2)]
		[InlineData(3, 0x3, 6, 3)]
		public void H263CodesFollowTheStandardTables(int value, int code, int length, int table)
		{
			// table 1: motion vector differences; 2 and 3: MCBPC of intra pictures, Intra with
			// cbpc 0 and IntraQ with cbpc 3.
			Vlc vlc = new Vlc();
			int c, len;
			// Table 1 uses the motion vector coder. Tables 2 and 3 use the intra MCBPC coder in
			// its Intra and IntraQ modes.
			if (table == 1)
				vlc.GetMvCode(value, out c, out len);
			else
				vlc.GetCbpcModeIntra(value, table == 2 ? BlockMode.Intra : BlockMode.IntraQ, out c, out len);
			// Code and length are compared together, so a right code of the wrong length also
			// fails.
			Assert.Equal(new[] { code, length }, new[] { c, len });
		}

		[Fact]
		public void YuvDataGivesBt601LumaAndChroma()
		{
			// Four pixels of pure red, three bytes each, with red in the first byte.
			byte[] red = new byte[2 * 2 * 3];
			for (int i = 0; i < red.Length; i += 3)
				red[i] = 255;
			YuvData yuv = YuvData.FromRgbData(red, 2, 2);
			// Each pixel gets its own luma, while one U and one V cover the whole 2 by 2 block.
			Assert.Equal(new byte[] { 81, 81, 81, 81 }, yuv.Y);
			Assert.Equal(new byte[] { 90 }, yuv.U);
			Assert.Equal(new byte[] { 239 }, yuv.V);
		}
		#endregion

		#region Bit-level rules
		[Theory]
		[InlineData(5u, 3u, new byte[] { 0xD0, 0x5A })]
		[InlineData(0xABCu, 12u, new byte[] { 0xD5, 0xE0, 0x5A })]
		[InlineData(0x1FFFFu, 17u, new byte[] { 0xFF, 0xFF, 0xC0, 0x5A })]
		public void UnsignedBitFieldsGoMostSignificantBitFirstAndAlign(uint value, uint bits, byte[] expected)
		{
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			// A single true bit first, so the field starts one bit into the byte.
			writer.Write(true);
			// For example, 5 in 3 bits after the leading 1 gives 1 101, padded to 11010000, which
			// is 0xD0. 0xABC in 12 bits gives 1 1010 1011 1100, split as 0xD5 then 0xE0.
			writer.WriteBits(value, bits);
			// Align pads the current byte with zeros, so 0x5A lands on a byte of its own.
			writer.Align();
			writer.Write((byte)0x5A);
			Assert.Equal(expected, ms.ToArray());

			BitStreamReader reader = new BitStreamReader(new MemoryStream(expected));
			Assert.True(reader.ReadBit());
			// The reader takes the same bits back and must align past the padding to reach 0x5A.
			Assert.Equal(value, reader.ReadBits(bits));
			reader.Align();
			Assert.Equal(0x5A, reader.ReadByte());
		}

		[Theory]
		[InlineData(new[] { 5, -3 }, new byte[] { 0x29, 0x7A })]
		[InlineData(new[] { 0, -1 }, new byte[] { 0x18, 0xE0 })]
		[InlineData(new[] { -70000, 32767 }, null)]
		public void SignedBitFieldsShareOneWidthAndKeepTheirSign(int[] values, byte[] expected)
		{
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			// A 5-bit width field, then each value in that shared width. For example, 0x29 0x7A
			// splits into 00101 (width 5), 00101 (5), 11101 (−3) and one padding zero.
			writer.WritePackedBits(values, 5);
			writer.Flush();
			// The last case has no fixed bytes: it only checks that a width above 16 bits reads
			// back.
			if (expected != null)
				Assert.Equal(expected, ms.ToArray());
			ms.Position = 0;
			// The 5 and 0 tell the reader the size of the width field and the first bit of data to
			// expect.
			Assert.Equal(values, new BitStreamReader(ms).ReadPackedSDWords(5, 0, values.Length));
		}

		[Theory]
		[InlineData(0, 0, 11000, 8000)]
		[InlineData(-200, -40, 1, 300)]
		public void SwfUtilityRectanglesAndColoursRoundTrip(int x, int y, int width, int height)
		{
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			SwfUtility.Write(writer, new Rectangle(x, y, width, height));
			// The rectangle is bit-packed, so the colours start after aligning.
			writer.Align();
			// True writes the alpha byte. False writes RGB only, which reads back with alpha 255.
			SwfUtility.Write(writer, Color.FromArgb(1, 2, 3, 4), true);
			SwfUtility.Write(writer, Color.FromArgb(9, 8, 7), false);
			ms.Position = 0;
			BitStreamReader reader = new BitStreamReader(ms);
			Assert.Equal(new Rectangle(x, y, width, height), SwfUtility.ReadRect(reader));
			reader.Align();
			Assert.Equal(Color.FromArgb(1, 2, 3, 4), SwfUtility.ReadColor(reader, true));
			Assert.Equal(Color.FromArgb(255, 9, 8, 7), SwfUtility.ReadColor(reader, false));
			// Twenty twips make a pixel, and the result is cut towards zero: 30 / 20 = 1.5 gives
			// 1, and −59 / 20 = −2.95 gives −2.
			Assert.Equal(new[] { 1, -2 }, new[] { SwfUtility.TwipsToPixels(30), SwfUtility.TwipsToPixels(-59) });
			// 3 pixels × 20 = 60 twips.
			Assert.Equal(60u, SwfUtility.PixelsToTwips(3u));
		}

		[Fact]
		public void BitOpsCountPackAndConvert()
		{
			// 5 and −5 both count 4 bits, and zero still counts 1.
			Assert.Equal(new uint[] { 4, 4, 1, 1, 2, 8 }, new[] { BitOps.GetUsedBits(5), BitOps.GetUsedBits(-5), BitOps.GetUsedBits(0), BitOps.GetUsedBits((byte)1), BitOps.GetUsedBits((ushort)2), BitOps.GetUsedBits((uint)255) });
			// −5 in two's complement has low four bits 1011, which is 0xB.
			Assert.Equal(0xBu, BitOps.PackBits(-5) & 0xF);
			// Unpacking sign-extends from the given width: 0xB in 4 bits is −5, while 0x5 stays 5.
			Assert.Equal(-5L, (long)BitOps.UnpackBits(0xB, 4));
			Assert.Equal(5L, (long)BitOps.UnpackBits(0x5, 4));
			// Three bits set from bit 2: 11100, which is 0x1C.
			Assert.Equal(0x1CUL, BitOps.CreateBitMask(2, 3));
			// Bits 8 to 15 of 0xABCD, shifted down, give 0xAB.
			Assert.Equal(0xABUL, BitOps.IsolateAndShiftBits(0xABCD, 8, 8));
			// FromByteArray reads the first byte as most significant, while ToByteArray puts the
			// low byte first.
			Assert.Equal(0x1234UL, BitOps.FromByteArray(new byte[] { 0x12, 0x34 }));
			Assert.Equal(new byte[] { 0x34, 0x12 }, BitOps.ToByteArray((ushort)0x1234));
			// 8.8 fixed point: 12 × 256 = 3072, which is 0x0C00.
			Assert.Equal((short)0x0C00, BitOps.ToFixedBits16(12f));
			Assert.Equal(12f, BitOps.FromFixedBits(BitOps.ToFixedBits16(12f)));
			// The 32-bit fixed form keeps −2.5 to three decimals.
			Assert.Equal(-2.5f, BitOps.FromFixedBits(BitOps.ToFixedBits32(-2.5f)), 3);

			// Words are little-endian, through the same bit path.
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			writer.Write((ushort)0x1234);
			writer.Write(0x89ABCDEFu);
			// The 16-bit and 32-bit values are written low byte first.
			Assert.Equal(new byte[] { 0x34, 0x12, 0xEF, 0xCD, 0xAB, 0x89 }, ms.ToArray());
			ms.Position = 0;
			BitStreamReader reader = new BitStreamReader(ms);
			Assert.Equal(new object[] { (ushort)0x1234, 0x89ABCDEFu }, new object[] { reader.ReadWord(), reader.ReadDWord() });
		}

		[Fact]
		public async Task PeekKeepsItsByteAndAnUnterminatedStringEnds()
		{
			BitStreamReader reader = new BitStreamReader(new MemoryStream(new byte[] { 1, 2 }));
			// Array elements are evaluated left to right, so the two peeks both see 1 before the
			// reads take 1 and 2.
			Assert.Equal(new byte[] { 1, 1, 1, 2 }, new[] { reader.Peek(), reader.Peek(), reader.ReadByte(), reader.ReadByte() });

			// Run aside, so a reader that never ends fails here rather than holding up the run.
			reader = new BitStreamReader(new MemoryStream(new byte[] { 0x61, 0x62 }));
			// The two bytes have no terminating zero, so ReadString must stop at the end of the
			// stream.
			Task<string> read = Task.Run(() => reader.ReadString());
			// Two seconds are allowed for ReadString to return.
			Assert.True(read == await Task.WhenAny(read, Task.Delay(2000)), "ReadString did not return at the end of the stream");
			Assert.Equal("ab", await read);
		}

		[Fact]
		public void BitLevelErrorsAreRefused()
		{
			BitStreamWriter writer = new BitStreamWriter(new MemoryStream());
			// A uint field wider than 32 bits and a byte field wider than 8 are refused.
			Assert.Throws<OverflowException>(() => writer.WriteBits(1u, 33));
			Assert.Throws<OverflowException>(() => writer.WriteBits((byte)1, 9));
			BitStreamReader reader = new BitStreamReader(new MemoryStream(new byte[8]));
			// A read over 64 bits, or a byte read over 8 bits, is refused too.
			Assert.Throws<OverflowException>(() => reader.ReadBits(65));
			Assert.Throws<OverflowException>(() => reader.ReadByte(9));
			// Bits 60 to 67 run past the end of a 64-bit value.
			Assert.Throws<OverflowException>(() => BitOps.IsolateBits(1, 60, 8));
		}

		[Fact]
		public void ATagLongerThanTheDataIsRefused()
		{
			// A SetBackgroundColor whose header claims 10 bytes where 3 follow.
			byte[] movie = Movie(false, new byte[] { 0x4A, 0x02, 1, 2, 3 });
			SwfHeader header;
			// Running out of data in mid-tag raises EndOfStreamException.
			Assert.Throws<EndOfStreamException>(() => ReadMovie(movie, out header));
		}

		[Fact]
		public void ATruncatedCompressedMovieIsRefused()
		{
			DoAction action = new DoAction();
			// Fifty distinct strings give the compressed body enough length that half the file
			// ends inside it.
			for (int i = 0; i < 50; i++)
				action.GetActionBuilder().GetByteCodeGenerator().Emit(ActionCode.Push, PushType.Str, "value " + i);
			byte[] movie = Movie(true, action, new ShowFrame(), new End());
			byte[] cut = new byte[movie.Length / 2];
			Array.Copy(movie, cut, cut.Length);
			SwfHeader header;
			Exception e = Assert.ThrowsAny<Exception>(() => ReadMovie(cut, out header));
			// Depending on where the cut falls, either the stream ends or the decompressor fails,
			// and either counts as refused.
			Assert.True(e is EndOfStreamException || e.GetType().Name == "SharpZipBaseException", e.ToString());
		}
		#endregion
	}
}
