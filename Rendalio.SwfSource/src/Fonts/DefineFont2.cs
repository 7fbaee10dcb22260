/*
 * Reads and writes the extended font tag. Its header holds style and encoding flags, a language
 * byte, the length-prefixed name and the glyph count. After that come an offset table with one
 * extra closing entry, the buffered glyph shapes and a character code per glyph. When layout is
 * on, a layout block follows. GlyphTable key order ties these parts together: the nth offset,
 * shape, code, advance and bounds all belong to the nth key.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines a font with glyph shapes, character codes, name and optional layout information.
    /// </summary>
    public class DefineFont2 : DefineFont
    {
        /// <summary>
        /// Initializes a new instance of the DefineFont2 class.
        /// </summary>
        public DefineFont2() : base( 48 )
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the language code to use for this font.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public LanguageCode LanguageCode 
        { 
            get { return _languageCode; } 
            set { _languageCode = value; }
        }

        /// <summary>
        /// Gets or sets if this font should contain all
        /// glyphs or those specified in the GlyphTable.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool SmallText 
        { 
            // Written and read as one header flag bit; this class does not otherwise use it.
            get { return _smallText; } 
            set { _smallText = value; }
        }

        /// <summary>
        /// Gets or sets the encoding format for the font.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public FontEncoding Encoding 
        { 
            // One of three header bits is set from this value. On write, Unicode also selects
            // 4-byte offsets and 16-bit codes; other encodings use 2-byte offsets and 8-bit codes.
            get { return _encoding; } 
            set { _encoding = value; }
        }

        /// <summary>
        /// Gets or sets if this font should be rendered in italics.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool Italic 
        { 
            get { return _italic; } 
            set { _italic = value; }
        }

        /// <summary>
        /// Gets or sets if this font should be rendered in bold.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool Bold 
        { 
            get { return _bold; } 
            set { _bold = value; }
        }

        /// <summary>
        /// Gets or sets if extra font data will be written out, such
        /// as ascent, descent, leading and font advance values.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool UseLayout 
        { 
            // Controls whether the layout block with advances and bounds follows the code table.
            get { return _useLayout; } 
            set { _useLayout = value; }
        }

        /// <summary>
        /// Gets or sets the name of this font.  This is important
        /// if you want to export this symbol.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public string Name 
        { 
            // Must be non-null for WriteContent, which reads its Length. The length is cast to a
            // byte, so a name over 255 characters has its stored length wrap modulo 256.
            get { return _name; } 
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the ascent for this font.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public short Ascent 
        { 
            // Ascent, Descent and Leading open the layout block, written and read only when the
            // font uses layout.
            get { return _ascent; } 
            set { _ascent = value; }
        }

        /// <summary>
        /// Gets or sets the Descent for this font.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public short Descent 
        { 
            get { return _descent; } 
            set { _descent = value; }
        }

        /// <summary>
        /// Gets or sets the font leading.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public short Leading 
        { 
            get { return _leading; } 
            set { _leading = value; }
        }

        #endregion

        #region Worker Methods
        protected override void WriteContent( BitStreamWriter stream )
        {
            // Same style context as the base font: one FontFace fill and no line styles, set
            // before the context is copied to the buffer writer.
            FillStyleCollection fillStyles = new FillStyleCollection();
            fillStyles.Add( FontFace );

            stream.Context[ "fillStyles" ]	= fillStyles;
            stream.Context[ "lineStyles" ]	= new LineStyleCollection();

            // Write the header.
            stream.Write( CharacterID );
            stream.Write( _useLayout );
            stream.Write( _encoding == FontEncoding.ShiftJIS ); // shift
            stream.Write( _smallText );
            stream.Write( _encoding == FontEncoding.Ansi ); // ansi
            // Offsets and codes are wide for Unicode only, as written below.
            stream.Write( _encoding == FontEncoding.Unicode ); // wide offsets
            stream.Write( _encoding == FontEncoding.Unicode ); // unicode
            stream.Write( _italic );
            stream.Write( _bold );
            stream.Write( (byte)_languageCode );

            // Write the name.
            stream.Write( (byte)_name.Length );
            // The false argument writes the name as a bare run of characters, with its length
            // given by the preceding byte.
            stream.Write( _name, false );
            
            // Write out the number of glyphs in the font.
            stream.Write( (ushort)GlyphTable.Count );

            // Want to write out the shape in order.

            // We write out each shape to a memory stream so that we
            // get exact size information, and so that we can write
            // out the shapes in the order.
            MemoryStream mem = new MemoryStream();
            BitStreamWriter mStream = new BitStreamWriter( mem );
            stream.CopyContext( mStream );

            ArrayList offsets = new ArrayList();

            // Shapes are buffered in key order, and each one is aligned so that the recorded
            // offsets are whole byte positions.
            foreach( char key in GlyphTable.Keys )
            {
                // Remember the offset.
                offsets.Add( mStream.Stream.Position );

                // Write the shape.
                mStream.Write( GlyphTable[ key ].Shape );
                mStream.Align();
            }

            //Record the size of the glyph section.
            byte[] mData = mem.ToArray();
            // One extra entry is the total shape size, marking where the code table begins, so the
            // table has glyph count plus one entries.
            offsets.Add( (long)mData.Length );

            foreach( long offset in offsets )
            {
                // The offset table's own size is added to each entry. For example, shapes of 10
                // and 12 bytes give offsets 0, 10 and 22 with three entries. Two-byte entries then
                // give 6, 16 and 28, and Unicode's four-byte entries give 12, 22 and 34.
                if( FontEncoding.Unicode == _encoding )
                    stream.Write( (uint)(offset + (offsets.Count*4)) );
                else
                    stream.Write( (ushort)(offset + (offsets.Count*2)) );
            }

            // Aligning flushes pending bits before the raw buffer is copied to the underlying
            // stream.
            stream.Align();
            stream.Stream.Write( mData, 0, mData.Length );

            // Write the code table.
            foreach( char key in GlyphTable.Keys )
            {
                // Codes follow the same key order as the shapes. For non-Unicode encodings the
                // byte cast keeps only the low eight bits, so two keys differing only above 255
                // write the same code.
                if( FontEncoding.Unicode == _encoding )
                    stream.Write( (ushort)key );
                else
                    stream.Write( (byte)key );
            }

            // Write the usage table if the font has layout information.
            if( _useLayout )
            {
                // Ascent, Descent and Leading open the layout block.
                stream.Write( (ushort)_ascent );
                stream.Write( (ushort)_descent );
                stream.Write( (ushort)_leading );

                foreach( char key in GlyphTable.Keys )
                {
                    // Advances follow key order, one 16-bit word per glyph.
                    stream.Write( (ushort)(GlyphTable[ key ].Advance) );
                }

                foreach( char key in GlyphTable.Keys )
                {
                    // Bounds come from each glyph's shape, and each rectangle is aligned so the
                    // next one starts on a byte.
                    Rectangle mBounds = GlyphTable[ key ].Shape.GetBounds();
                    SwfUtility.Write( stream, mBounds );
                    stream.Align();
                }

                // A closing zero word ends the layout block; ReadContent skips one word here as
                // well.
                stream.Write( (ushort)0 );
            }
        }

        /// <summary>
        /// Reads the parts in the same order as WriteContent and rebuilds the GlyphTable by pairing
        /// the nth shape with the nth code.
        /// </summary>
        protected override void ReadContent( BitStreamReader stream )
        {
            FillStyleCollection fillStyles = new FillStyleCollection();
            fillStyles.Add( FontFace );

            stream.Context[ "fillStyles" ]	= fillStyles;
            stream.Context[ "lineStyles" ]	= new LineStyleCollection();

            CharacterID = stream.ReadWord();
            _useLayout = stream.ReadBit();
            // Each encoding bit, when set, overwrites _encoding. If more than one is set, the last
            // of ShiftJIS, Ansi and Unicode wins, and if none is set the field keeps its previous
            // value.
            if( stream.ReadBit() )
                _encoding = FontEncoding.ShiftJIS;
            _smallText = stream.ReadBit();
            if( stream.ReadBit() )
                _encoding = FontEncoding.Ansi;
            bool wideCodes = stream.ReadBit();
            if( stream.ReadBit() )
                _encoding = FontEncoding.Unicode;
            _italic = stream.ReadBit();
            _bold = stream.ReadBit();
            _languageCode = (LanguageCode)stream.ReadByte();
            int nameLength = stream.ReadByte();
            // The name is read as exactly the number of characters given by the preceding byte,
            // matching the unterminated write.
            _name = stream.ReadString( false, nameLength );
        
            ushort numGlyphs = stream.ReadWord();

            ArrayList offsets = new ArrayList();
            // The offset table has one more entry than there are glyphs. The wide bit, not the
            // encoding, picks 4-byte or 2-byte entries here; the values are collected but not used
            // for seeking.
            for( int i = 0; i < numGlyphs+1; ++i )
            {
                if( wideCodes )
                    offsets.Add( stream.ReadDWord() );
                else
                    offsets.Add( stream.ReadWord() );
            }

            ArrayList shapes = new ArrayList();
            // Shapes are read sequentially, each followed by alignment, matching the aligned
            // shapes in the written buffer.
            for( int i = 0; i < numGlyphs; ++i )
            {
                Shape s = new Shape();
                stream.Read( s );
                shapes.Add( s );
                stream.Align();
            }

            ArrayList codes = new ArrayList();
            for( int i = 0; i < numGlyphs; ++i )
            {
                char code;
                // Unlike the offset table, code width follows the decoded encoding: 16-bit for
                // Unicode and 8-bit otherwise.
                if( FontEncoding.Unicode == _encoding )
                    code = (char)stream.ReadWord();
                else
                    code = (char)stream.ReadByte();

                Glyph mGlyph = new Glyph();
                mGlyph.Shape = (Shape)shapes[i];
                // The indexer appends a code to the key order the first time it is seen, so glyph
                // order matches stream order. The codes list keeps that order for the advance
                // table.
                GlyphTable[ code ] = mGlyph;
                codes.Add( code );
            }
      
            // Read the usage table if the font has layout information.
            if( _useLayout )
            {
                _ascent = (short)stream.ReadWord();
                _descent = (short)stream.ReadWord();
                _leading = (short)stream.ReadWord();

                // Advances are matched to glyphs through the codes list, in the order the codes
                // were read.
                for( int i = 0; i < GlyphTable.Count; ++i )
                {
                    char code = (char)codes[i];
                    GlyphTable[ code ].Advance = (short)stream.ReadWord();
                }

                for( int i = 0; i < GlyphTable.Count; ++i )
                {
                    // The bounds are read only to move past them; glyph bounds are recomputed from
                    // shapes on write.
                    SwfUtility.ReadRect( stream );
                    stream.Align();
                }

                stream.ReadWord();
            }
        }
        #endregion
        #region Memeber Variables
        private LanguageCode _languageCode;
        private bool _smallText;
        private FontEncoding _encoding;
        private bool _italic;
        private bool _bold;
        private bool _useLayout;
        private string _name;

        private short _ascent;
        private short _descent;
        private short _leading;
        #endregion
    }
}
