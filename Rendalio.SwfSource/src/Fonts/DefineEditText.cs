/*
 * Reads and writes an editable text field. Its header holds the character id, bounds and sixteen
 * flag bits. Those flags decide which of font, color, maximum length and layout fields follow. The
 * variable name is always written, and the initial text is written only when set. On reading, the
 * font is resolved from the reader's "characters" context by id, so the font's tag has to be known
 * to the reader before this one is read.
 */
using System.Collections;
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines an editable text field.
    /// </summary>
    public class DefineEditText : TagBase, ICharacter
    {
        /// <summary>
        /// Initializes a new instance of the DefineEditText class.
        /// </summary>
        public DefineEditText() : base( 37 )
        {
            AutoCalcLength = true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the identifier to use for this character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ushort CharacterID 
        { 
            // Written first in the tag, ahead of the bounds and flags.
            get { return _characterID; } 
            set { _characterID = value; }
        }

        public Rectangle Bounds 
        { 
            get { return _bounds; } 
            set { _bounds = value; }
        }

        public bool WordWrap
        { 
            get { return _wordWrap; } 
            set { _wordWrap = value; }
        }

        public bool Multiline
        { 
            get { return _multiline; } 
            set { _multiline = value; }
        }

        public bool Password
        { 
            get { return _password; } 
            set { _password = value; }
        }

        public bool ReadOnly
        { 
            get { return _readOnly; } 
            set { _readOnly = value; }
        }

        public bool UseMaxLength
        { 
            get { return _useMaxLength; } 
            set { _useMaxLength = value; }
        }

        public bool UseDefaultFont
        { 
            get { return _useDefaultFont; } 
            set { _useDefaultFont = value; }
        }

        public bool AutoSize
        { 
            get { return _autoSize; } 
            set { _autoSize = value; }
        }

        public bool UseLayout
        { 
            get { return _useLayout; } 
            set { _useLayout = value; }
        }

        public bool AllowSelect
        { 
            get { return _allowSelect; } 
            set { _allowSelect = value; }
        }

        public bool DrawBorder
        { 
            get { return _drawBorder; } 
            set { _drawBorder = value; }
        }

        public bool Html
        { 
            get { return _html; } 
            set { _html = value; }
        }

        public bool UseEmbeddedFont
        { 
            get { return _useEmbeddedFont; } 
            set { _useEmbeddedFont = value; }
        }

        public DefineFont Font
        { 
            get { return _font; } 
            set { _font = value; }
        }

        public ushort FontHeight
        { 
            get { return _fontHeight; } 
            set { _fontHeight = value; }
        }

        public Color TextColor
        { 
            get { return _textColor; } 
            set { _textColor = value; }
        }

        public ushort MaxLength
        { 
            get { return _maxLength; } 
            set { _maxLength = value; }
        }

        public TextAlign Align
        { 
            get { return _align; } 
            set { _align = value; }
        }

        public ushort LeftMargin
        { 
            get { return _leftMargin; } 
            set { _leftMargin = value; }
        }

        public ushort RightMargin
        { 
            get { return _rightMargin; } 
            set { _rightMargin = value; }
        }

        public ushort Indent
        { 
            get { return _indent; } 
            set { _indent = value; }
        }

        public ushort Leading
        { 
            get { return _leading; } 
            set { _leading = value; }
        }

        public string VariableName
        { 
            get { return _variableName; } 
            set { _variableName = value; }
        }

        public string InitialText
        { 
            get { return _initialText; } 
            set { _initialText = value; }
        }
        #endregion
        #region Worker Methods
        /// <summary>
        /// Output order is fixed: id, bounds, the sixteen flag bits, then the optional fields in
        /// flag order, then the variable name and initial text.
        /// </summary>
        protected override void WriteContent( BitStreamWriter stream )
        {
            stream.Write( _characterID );
            SwfUtility.Write( stream, _bounds );
            stream.Align();

            // Two flag bits are inverted on the way out: the font flag is written as not
            // UseDefaultFont and the select flag as not AllowSelect. ReadContent inverts them
            // back, so the properties round-trip unchanged.
            stream.Write( _initialText != null );
            stream.Write( _wordWrap );
            stream.Write( _multiline );
            stream.Write( _password );
            stream.Write( _readOnly );
            // Color.Empty is the default Color value, so an unset TextColor writes the flag as
            // false and omits the color.
            stream.Write( !_textColor.IsEmpty );
            stream.Write( _useMaxLength );
            stream.Write( !_useDefaultFont );
            // Both reserved bits are kept from ReadContent and written back as read, so a
            // read-then-write keeps them.
            stream.Write( _reserved0 );
            stream.Write( _autoSize );
            stream.Write( _useLayout );
            stream.Write( !_allowSelect );
            stream.Write( _drawBorder );
            stream.Write( _reserved1 );
            stream.Write( _html );
            stream.Write( _useEmbeddedFont );

            // When a font is used, Font must be set, since its CharacterID is dereferenced; a null
            // Font here throws NullReferenceException.
            if( !_useDefaultFont )
            {
                stream.Write( _font.CharacterID );
                stream.Write( _fontHeight );
            }

            if( !_textColor.IsEmpty )
                SwfUtility.Write( stream, _textColor, true );

            if( _useMaxLength )
                stream.Write( _maxLength );

            if( _useLayout )
            {
                // The alignment enum is stored in a single byte, so only its low eight bits reach
                // the stream.
                stream.Write( (byte)_align );
                stream.Write( _leftMargin );
                stream.Write( _rightMargin );
                stream.Write( _indent );
                stream.Write( _leading );
            }

            // The variable name is always written, even without a flag; it is written through the
            // same string overload as the initial text.
            stream.Write( _variableName );

            if( _initialText != null )
                stream.Write( _initialText );
        }

        /// <summary>
        /// Reads the fields in the exact order WriteContent writes them, keeping the initial text
        /// and color flags in locals because their presence is shown by the fields themselves.
        /// </summary>
        protected override void ReadContent( BitStreamReader stream )
        {
            _characterID = stream.ReadWord();
            _bounds = SwfUtility.ReadRect( stream );
            stream.Align();

            bool hasInitalText = stream.ReadBit();
            _wordWrap = stream.ReadBit();
            _multiline = stream.ReadBit();
            _password = stream.ReadBit();
            _readOnly = stream.ReadBit();
            bool hasTextColor = stream.ReadBit();
            _useMaxLength = stream.ReadBit();
            // Both inverted flags are flipped back here, so the stored values match the meaning of
            // the properties.
            _useDefaultFont = !stream.ReadBit();
            _reserved0 = stream.ReadBit();
            _autoSize = stream.ReadBit();
            _useLayout = stream.ReadBit();
            _allowSelect = !stream.ReadBit();
            _drawBorder = stream.ReadBit();
            _reserved1 = stream.ReadBit();
            _html = stream.ReadBit();
            _useEmbeddedFont = stream.ReadBit();

            if( !_useDefaultFont )
            {
                // The font id is looked up in the reader's shared "characters" dictionary and cast
                // to DefineFont. A character of another type under that id throws
                // InvalidCastException.
                IDictionary characters = (IDictionary)stream.Context[ "characters" ];
                ushort fontID = stream.ReadWord();
                _font = (DefineFont)characters[ fontID ];
                _fontHeight = stream.ReadWord();
            }

            if( hasTextColor )
                _textColor = SwfUtility.ReadColor( stream, true );

            if( _useMaxLength )
                _maxLength = stream.ReadWord();

            if( _useLayout )
            {
                _align = (TextAlign)stream.ReadByte();
                _leftMargin = stream.ReadWord();
                _rightMargin = stream.ReadWord();
                _indent = stream.ReadWord();
                _leading = stream.ReadWord();
            }

            // The variable name is read unconditionally, mirroring WriteContent.
            _variableName = stream.ReadString();

            if( hasInitalText )
                _initialText = stream.ReadString();
        }
        #endregion
        #region Member Variables
        private ushort _characterID;
        private Rectangle _bounds;
        private bool _wordWrap;
        private bool _multiline;
        private bool _password;
        private bool _readOnly;
        private bool _useMaxLength;
        private bool _useDefaultFont;
        private bool _reserved0;
        private bool _reserved1;
        private bool _autoSize;
        private bool _useLayout;
        private bool _allowSelect;
        private bool _drawBorder;
        private bool _html;
        private bool _useEmbeddedFont;
        private DefineFont _font;
        private ushort _fontHeight;
        private Color _textColor;
        private ushort _maxLength;
        private TextAlign _align;
        private ushort _leftMargin;
        private ushort _rightMargin;
        private ushort _indent;
        private ushort _leading;
        private string _variableName;
        private string _initialText;
        #endregion
    }
}
