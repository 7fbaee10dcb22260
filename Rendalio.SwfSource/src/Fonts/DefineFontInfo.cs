/*
 * Writes a font's name, style and encoding flags and its character codes. The codes are taken in
 * the key order of the referenced font's GlyphTable, so each code lines up with the glyph at the
 * same index. Length is computed from the name and glyph count rather than measured.
 */
namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines the name, style and character codes of a font.
    /// </summary>
    public class DefineFontInfo : TagBase
    {
        public DefineFontInfo() : base( 13 )
        {
        }

        /// <summary>
        /// Lets DefineFontInfo2 reuse these fields and properties under its own tag code.
        /// </summary>
        protected DefineFontInfo( ushort code ) : base( code )
        {
        }

        #region Properties

        public DefineFont Font
        { 
            get { return _font; } 
            set { _font = value; }
        }

        public string Name
        { 
            get { return _name; } 
            set { _name = value; }
        }

        public FontEncoding Encoding
        { 
            get { return _encoding; } 
            set { _encoding = value; }
        }

        public bool Italic
        { 
            get { return _italic; } 
            set { _italic = value; }
        }

        public bool Bold
        { 
            get { return _bold; } 
            set { _bold = value; }
        }

        public bool SmallText
        { 
            get { return _smallText; } 
            set { _smallText = value; }
        }

        #endregion
        #region Worker Methods
        protected override void WriteContent( BitStreamWriter stream )
        {
            // Font and Name must both be set, since the font's id and the name's length are read
            // here. The name length is cast to a byte, and the name follows it without a
            // terminator.
            stream.Write( _font.CharacterID );
            stream.Write( (byte)_name.Length );
            stream.Write( _name, false );
            stream.Write( false ); // reserved 2 bits.
            stream.Write( false );
            stream.Write( _smallText );
            stream.Write( _encoding == FontEncoding.ShiftJIS ); // shift j'iz
            stream.Write( _encoding == FontEncoding.Ansi ); // ansi
            stream.Write( _italic );
            stream.Write( _bold );
            stream.Write( _encoding == FontEncoding.Unicode ); // unicode

            // One code per glyph in the font's key order. Unicode writes 16 bits per code, and
            // other encodings write the low 8 bits.
            foreach( char code in _font.GlyphTable.Keys )
            {
                if( _encoding == FontEncoding.Unicode )
                    stream.Write( (ushort)code );
                else
                    stream.Write( (byte)code );
            }
        }

        /// <summary>
        /// Reads the fields in the order WriteContent writes them. The font is found by its id in
        /// the reader's "characters" context, and its glyphs are keyed again by the codes read,
        /// keeping their order.
        /// </summary>
        protected override void ReadContent( BitStreamReader stream )
        {
            _font = (DefineFont)((System.Collections.IDictionary)stream.Context[ "characters" ])[ stream.ReadWord() ];
            _name = stream.ReadString( false, stream.ReadByte() );
            stream.ReadBits( 2 );
            _smallText = stream.ReadBit();
            bool shiftJIS = stream.ReadBit();
            stream.ReadBit(); // ansi, the encoding when neither of the others is set
            _italic = stream.ReadBit();
            _bold = stream.ReadBit();
            bool wideCodes = stream.ReadBit();
            _encoding = wideCodes ? FontEncoding.Unicode : (shiftJIS ? FontEncoding.ShiftJIS : FontEncoding.Ansi);
            ReadCodes( stream, wideCodes );
        }

        /// <summary>
        /// Reads one code per glyph of the font and keys the glyphs by them, in their order.
        /// </summary>
        protected void ReadCodes( BitStreamReader stream, bool wideCodes )
        {
            System.Collections.ArrayList glyphs = new System.Collections.ArrayList();
            foreach( char key in new System.Collections.ArrayList( _font.GlyphTable.Keys ) )
            {
                glyphs.Add( _font.GlyphTable[ key ] );
                _font.GlyphTable.Remove( key );
            }
            foreach( Glyph glyph in glyphs )
                _font.GlyphTable.Add( wideCodes ? (char)stream.ReadWord() : (char)stream.ReadByte(), glyph );
        }

        public override uint Length
        {
            // Two bytes of font id and one name-length byte make 3, then the name bytes, then one
            // flag byte, then 2 bytes per Unicode code or 1 per other code. For example, a
            // 4-character name and 10 Unicode glyphs give 3+4+1+20=28.
            get { return (uint)(3 + _name.Length + 1 + _font.GlyphTable.Count*(_encoding == FontEncoding.Unicode ? 2 : 1)); }
        }
        #endregion
        #region Member Variables
        private DefineFont _font;
        private string _name;
        private FontEncoding _encoding;
        private bool _italic;
        private bool _bold;
        private bool _smallText;
        #endregion
    }
}
