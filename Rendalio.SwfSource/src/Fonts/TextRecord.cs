/*
 * Models one styled run of text for a text tag and serializes it bit by bit. A TextRecord holds a
 * font, a color, optional offsets, a height and an ordered list of GlyphEntry values. Write emits
 * a flags header, then the optional fields that are present, then one glyph index and advance per
 * entry. The bit widths come from the writer's context, so the caller must store "glyphBits" and
 * "advanceBits" there before calling Write. The collection classes are typed wrappers over
 * CollectionBase, and DefineText2 is a DefineText that changes how the color is written.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Text;
using Rendalio.SwfSource.Tags;

namespace Rendalio.SwfSource.Tags.Fonts
{
	/// <summary>
	/// Fields are only read when Write runs, so they can be set in any order. XOffset and YOffset
	/// are emitted only when their matching Use flag is true.
	/// </summary>
	public class TextRecord : IBitStreamWriteable, IBitStreamReadable {
		private DefineFont _font;
		private Color _color;
		private short _xOffset;
		private short _yOffset;
		private bool _useXOffset;
		private bool _useYOffset;
		private ushort _fontHeight;
		/// <summary>
		/// Created with the record and never replaced, so callers add entries through GlyphEntries
		/// rather than assigning a new collection.
		/// </summary>
		private GlyphEntryCollection _glyphEntries = new GlyphEntryCollection();
		/// <summary>
		/// The font to be drawn.
		/// </summary>
		public DefineFont Font {
			get { return _font; }
			set { _font = value; }
		}
		/// <summary>
		/// The color to render the font in.
		/// </summary>
		public Color Color {
			get { return _color; }
			set { _color = value; }
		}
		/// <summary>
		/// The x offset to start drawing the text at.
		/// </summary>
		public short XOffset {
			get { return _xOffset; }
			set { _xOffset = value; }
		}
		/// <summary>
		/// The y offset to start drawing the text at.
		/// </summary>
		public short YOffset {
			get { return _yOffset; }
			set { _yOffset = value; }
		}
		/// <summary>
		/// Indicates whether or not to set the XOffset.
		/// </summary>
		public bool UseXOffset {
			get { return _useXOffset; }
			set { _useXOffset = value; }
		}
		/// <summary>
		/// Indicates whether or not to set the YOffset.
		/// </summary>
		public bool UseYOffset {
			get { return _useYOffset; }
			set { _useYOffset = value; }
		}
		/// <summary>
		/// The height to draw the font in, in twips.
		/// </summary>
		public ushort FontHeight {
			get { return _fontHeight; }
			set { _fontHeight = value; }
		}
		public GlyphEntryCollection GlyphEntries {
			get { return _glyphEntries; }
		}
		/// <summary>
		/// Writes eight single-bit flags, then the fields those flags mark as present, then the
		/// glyph list. The writer context must hold uint values under "glyphBits" and
		/// "advanceBits", because unboxing a missing key fails. Any entry needs a non-null Font,
		/// since its glyph index is looked up in Font.GlyphTable.
		/// </summary>
		public void Write(BitStreamWriter writer) {
			// The leading bit is always set, and the three false bits after it are reserved.
			writer.Write(true);

			// reserved
			writer.Write(false);
			writer.Write(false);
			writer.Write(false);

			// HasFont
			writer.Write(_font != null);
			// HasColor
			writer.Write(true);
			// HasYOffset
			writer.Write(_useYOffset);
			// HasXOffset
			writer.Write(_useXOffset);

			// The field order here must match the flag order above: font ID, color, X, Y, height.
			// Color is always written because its flag is always true.
			if (_font != null)
				writer.Write(_font.CharacterID);
			// The third argument is true only when the tag stored in the writer context is a
			// DefineText2, so the same record writes its color differently depending on which text
			// tag writes it.
			SwfUtility.Write(writer, _color, writer.Context["tag"] is DefineText2);
			// The offset is cast to ushort and keeps its two's-complement bits, so -20 is written
			// as 65516.
			if (_useXOffset)
				writer.Write((ushort)_xOffset);
			if (_useYOffset)
				writer.Write((ushort)_yOffset);
			// The height goes with the font.
			if (_font != null)
				writer.Write(_fontHeight);

			// The count is a byte, so it can only hold 0 to 255. After each 255 entries the record
			// ends, and the rest go on in a record that sets no style (0x80) and so keeps this
			// one's font, colour and pen: 300 entries write 255 and then 45.
			writer.Write((byte)Math.Min(255, _glyphEntries.Count));
			uint glyphBits = (uint)writer.Context["glyphBits"];
			uint advanceBits = (uint)writer.Context["advanceBits"];

			int written = 0;
			foreach (GlyphEntry entry in _glyphEntries) {
				if (written > 0 && written % 255 == 0) {
					writer.Align();
					writer.Write((byte)0x80);
					writer.Write((byte)Math.Min(255, _glyphEntries.Count - written));
				}
				written++;
				// Each glyph is written as its position in the font's glyph table rather than its
				// character code, followed by its advance, each using the bit width taken from the
				// context.
				writer.WriteBits((uint)(ushort)_font.GlyphTable.IndexOf(entry.Code), glyphBits);
				writer.WriteBits((uint)(ushort)entry.Advance, advanceBits);
			}
			// Each record starts on a whole byte.
			writer.Align();
		}

		/// <summary>
		/// Reads what Write writes. The font is found by its id in the reader's "characters"
		/// context; a record without one uses the font of the record before it to turn glyph
		/// indices back into codes.
		/// </summary>
		public void Read(BitStreamReader reader) {
			reader.ReadBits(4);
			bool hasFont = reader.ReadBit();
			bool hasColor = reader.ReadBit();
			_useYOffset = reader.ReadBit();
			_useXOffset = reader.ReadBit();

			if (hasFont)
				reader.Context["textFont"] = ((IDictionary)reader.Context["characters"])[reader.ReadWord()];
			_font = hasFont ? (DefineFont)reader.Context["textFont"] : null;
			if (hasColor)
				_color = SwfUtility.ReadColor(reader, reader.Context["tag"] is DefineText2);
			if (_useXOffset)
				_xOffset = (short)reader.ReadWord();
			if (_useYOffset)
				_yOffset = (short)reader.ReadWord();
			if (hasFont)
				_fontHeight = reader.ReadWord();

			int count = reader.ReadByte();
			uint glyphBits = (uint)reader.Context["glyphBits"];
			uint advanceBits = (uint)reader.Context["advanceBits"];
			DefineFont font = (DefineFont)reader.Context["textFont"];
			for (int i = 0; i < count; i++) {
				GlyphEntry entry = new GlyphEntry();
				int index = (int)reader.ReadBits(glyphBits);
				entry.Code = font != null ? (char)((IList)font.GlyphTable.Keys)[index] : (char)index;
				entry.Advance = (short)BitOps.UnpackBits(reader.ReadBits(advanceBits), advanceBits);
				_glyphEntries.Add(entry);
			}
			reader.Align();
		}
	}

	/// <summary>
	/// Code is the character key used to find the glyph in the font's table at write time. Advance
	/// is the horizontal step that AddTextRecord scales into twips.
	/// </summary>
	public class GlyphEntry {
		private char _code;
		private short _advance;
		public char Code {
			get { return _code; }
			set { _code = value; }
		}
		public short Advance {
			get { return _advance; }
			set { _advance = value; }
		}
	}

	/// <summary>
	/// Keeps entries in insertion order, which is the order TextRecord.Write emits them.
	/// </summary>
	public class GlyphEntryCollection : System.Collections.CollectionBase {
		// Implementation-specific:

		/// <summary>
		/// Adds a GlyphEntry to the collection.
		/// </summary>
		public int Add(GlyphEntry style) {
			return (List.Add(style));
		}

		/// <summary>
		/// Inserts a GlyphEntry at the specified position in the collection.
		/// </summary>
		public void Insert(int i, GlyphEntry value) {
			List.Insert(i,value);
		}
		/// <summary>
		/// Returns the item at the specified position in the collection.
		/// </summary>
		/// <remarks>
		/// Returns an instance of the <see cref="GlyphEntry"/> class.
		/// </remarks>
		public GlyphEntry this[int i] {
			get { return ((GlyphEntry)List[i]); }
			set { List[i] = value; }
		}

		/// <summary>
		/// Removes a GlyphEntry from the collection.
		/// </summary>
		public void Remove(GlyphEntry value) {
			List.Remove(value);
		}

		/// <summary>
		/// Returns the index of a GlyphEntry in the collection,
		/// -1 if the GlyphEntry is not found.
		/// </summary>
		public int IndexOf(GlyphEntry s) {
			return List.IndexOf(s);
		}
	}


	/// <summary>
	/// Holds TextRecords in insertion order.
	/// </summary>
	public class TextRecordCollection : System.Collections.CollectionBase {
		// Implementation-specific:

		/// <summary>
		/// Adds a TextRecord to the collection.
		/// </summary>
		public int Add(TextRecord style) {
			return (List.Add(style));
		}

		/// <summary>
		/// Inserts a TextRecord at the specified position in the collection.
		/// </summary>
		public void Insert(int i, TextRecord value) {
			List.Insert(i,value);
		}
		/// <summary>
		/// Returns the item at the specified position in the collection.
		/// </summary>
		/// <remarks>
		/// Returns an instance of the <see cref="TextRecord"/> class.
		/// </remarks>
		public TextRecord this[int i] {
			get { return ((TextRecord)List[i]); }
			set { List[i] = value; }
		}

		/// <summary>
		/// Removes a TextRecord from the collection.
		/// </summary>
		public void Remove(TextRecord value) {
			List.Remove(value);
		}

		/// <summary>
		/// Returns the index of a TextRecord in the collection,
		/// -1 if the TextRecord is not found.
		/// </summary>
		public int IndexOf(TextRecord s) {
			return List.IndexOf(s);
		}
	}


	/// <summary>
	/// Draws text into a SWF shape.
	/// </summary>
	/// <seealso cref="TextRecord"/>
	public class DefineText2 : DefineText	{
		/// <summary>
		/// Differs from DefineText only in the tag code passed to the base constructor.
		/// TextRecord.Write detects this type through the writer context.
		/// </summary>
		public DefineText2() : base(33)	{
		}
	}
}
