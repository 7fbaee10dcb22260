/*
 * The Unicode form of the font info tag. It writes the same id, name and style fields as its base
 * class, but fixes the encoding bits to Unicode, adds a language byte after the flags and always
 * writes 16-bit codes.
 */
namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines the name, style, language and Unicode character codes of a font.
    /// </summary>
    public class DefineFontInfo2 : DefineFontInfo
    {
        public DefineFontInfo2() : base( 62 )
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
        #endregion

        #region Worker Methods
        protected override void WriteContent( BitStreamWriter stream )
        {
            stream.Write( Font.CharacterID );
            stream.Write( (byte)Name.Length );
            // Name and Font come from the base properties and must both be set; the name is
            // length-prefixed by a byte and has no terminator.
            stream.Write( Name, false );
            stream.Write( false ); // reserved 2 bits.
            stream.Write( false );
            stream.Write( SmallText );
            // The encoding bits are fixed to ShiftJIS off, Ansi off and Unicode on, whatever the
            // inherited Encoding property holds.
            stream.Write( false ); // shift j'iz
            stream.Write( false ); // ansi
            stream.Write( Italic );
            stream.Write( Bold );
            stream.Write( true ); // unicode
            stream.Write( (byte)_languageCode );

            // Every code is written as 16 bits, in the font's GlyphTable key order.
            foreach( char code in Font.GlyphTable.Keys )
            {
                stream.Write( (ushort)code );
            }
        }

        protected override void ReadContent( BitStreamReader stream )
        {
            Font = (DefineFont)((System.Collections.IDictionary)stream.Context[ "characters" ])[ stream.ReadWord() ];
            Name = stream.ReadString( false, stream.ReadByte() );
            stream.ReadBits( 2 );
            SmallText = stream.ReadBit();
            stream.ReadBits( 2 ); // shift j'iz, ansi
            Italic = stream.ReadBit();
            Bold = stream.ReadBit();
            stream.ReadBit(); // unicode
            Encoding = FontEncoding.Unicode;
            _languageCode = (LanguageCode)stream.ReadByte();
            ReadCodes( stream, true );
        }

        public override uint Length
        {
            // The base layout with the language byte, and 2 bytes per code.
            get { return (uint)(3 + Name.Length + 2 + Font.GlyphTable.Count*2); }
        }
        #endregion
        #region Member Variables
        private LanguageCode _languageCode;
        #endregion
    }
}
