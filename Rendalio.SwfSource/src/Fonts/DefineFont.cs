/*
 * Reads and writes a font tag made only of glyph outlines. Shapes are written through a fill style
 * context holding the single shared FontFace fill and no line styles. Each shape is written first
 * into a memory buffer, so that its byte offset is known. The offsets are then emitted as a 16-bit
 * table, followed by the buffered shape bytes. On reading, glyphs are stored under codes 0, 1, 2
 * and so on in stream order, because this tag carries no character codes.
 */
using System.Collections;
using System.IO;

using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines a font which contains glyph shapes, but not layout or name info.
    /// Used in conjunction with DefineEditText to create the shapes for rendering text.
    /// </summary>
    public class DefineFont : TagBase, ICharacter
    {
        /// <summary>
        /// Initializes a new instance of the DefineFont class.
        /// </summary>
        public DefineFont() : base( 10 )
        {
            // Both constructors set AutoCalcLength. The protected one lets DefineFont2 supply its
            // own tag code while sharing the GlyphTable and CharacterID.
            AutoCalcLength = true;
        }

        /// <summary>
        /// Initializes a new instance of the DefineFont class with the specified tag code.
        /// </summary>
        protected DefineFont( ushort code ) : base( code )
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
            get { return _characterID; } 
            set { _characterID = value; }
        }

        /// <summary>
        /// Gets the GlyphTable for this tag.
        /// </summary>
        /// <remarks>
        /// This property is Read Only.
        /// </remarks>
        public GlyphTable GlyphTable
        {
            // Created with the font and never replaced. Its key order is the glyph order used by
            // the offset table, by the subclass's code table and by DefineText glyph indices.
            get { return _glyphTable; }
        }

        #endregion

        #region Worker Methods
        protected override void WriteContent( BitStreamWriter stream )
        {
            // Shapes are written with this context: one fill style, the shared FontFace, and an
            // empty line style collection. It must be set before CopyContext so that the buffer
            // writer sees it.
            FillStyleCollection fillStyles = new FillStyleCollection();
            fillStyles.Add( FontFace );

            stream.Context[ "fillStyles" ]	= fillStyles;
            stream.Context[ "lineStyles" ]	= new LineStyleCollection();

            // Write the header.
            stream.Write( _characterID );

            // Want to write out the shape in order.

            // We write out each shape to a memory stream so that we
            // get exact size information, and so that we can write
            // out the shapes in the order.
            MemoryStream mem = new MemoryStream();
            BitStreamWriter mStream = new BitStreamWriter( mem );
            // The buffer writer gets a copy of this stream's context, including the fill and line
            // styles just set, so shapes written into it resolve the same styles.
            stream.CopyContext( mStream );

            ArrayList offsets = new ArrayList();

            // Glyphs are written in GlyphTable key order. Each shape is aligned afterwards, so
            // every recorded offset is a whole byte position in the buffer.
            foreach( char key in GlyphTable.Keys )
            {
                // Remember the offset.
                offsets.Add( mStream.Stream.Position );

                // Write the shape.
                mStream.Write( GlyphTable[ key ].Shape );
                mStream.Align();
            }

            foreach( long offset in offsets )
            {
                // Each entry is the shape's buffer position plus the table size of two bytes per
                // glyph, so offsets count from the start of the table. For example, shapes at 0,
                // 10 and 25 with three glyphs give 6, 16 and 31.
                stream.Write( (ushort)(offset + (offsets.Count*2)) );
            }

            // The buffered bytes are written straight to the underlying stream, bypassing the bit
            // writer, so pending bits must be flushed by aligning first.
            stream.Align();
            byte[] mData = mem.ToArray();
            stream.Stream.Write( mData, 0, mData.Length );

        }

        /// <summary>
        /// Sets up the same style context as WriteContent before any shape is read, so glyph shapes
        /// decode against the FontFace fill.
        /// </summary>
        protected override void ReadContent( BitStreamReader stream )
        {
            FillStyleCollection fillStyles = new FillStyleCollection();
            fillStyles.Add( FontFace );

            stream.Context[ "fillStyles" ]	= fillStyles;
            stream.Context[ "lineStyles" ]	= new LineStyleCollection();

            _characterID = stream.ReadWord();
            stream.Align(); // just so we know where we are.

            // Read the first offset of the offset table.
            ushort firstOffset = stream.ReadWord();

            // Calculate the number of glyphs that this font contains: the first shape follows
            // the table of two bytes per glyph.
            int numGlyphs = firstOffset / 2;

            // Read the offset table.
            ArrayList offsets = new ArrayList();
            offsets.Add( firstOffset );
            // The remaining offsets are read to advance past the table; the shapes below are then
            // read one after another from the current position rather than by seeking to these
            // offsets, each aligned as written.
            for( int i = 1; i < numGlyphs; ++i )
            {
                offsets.Add( stream.ReadWord() );
            }
            stream.Align();

            // Read each shape.
            for( int i = 0; i < numGlyphs; ++i )
            {
                Shape shape = new Shape();
                stream.Read( shape );
                stream.Align();

                // With no code table in this tag, each glyph's key is its index, so the third
                // shape is stored under char 2.
                char code = (char)i;
                Glyph glyph = new Glyph();
                glyph.Shape = shape;
                GlyphTable.Add( code, glyph );
            }
        }
        #endregion
        #region Member Variables
        /// <summary>
        /// Constant fill style used to fill the glyphs.
        /// </summary>
        public static SolidFillStyle FontFace = new SolidFillStyle( System.Drawing.Color.White );
        /// <summary>
        /// FontFace is static, so every font shares the same white solid fill instance.
        /// </summary>
        private ushort _characterID;
        private GlyphTable _glyphTable = new GlyphTable();
        #endregion
    }
}
