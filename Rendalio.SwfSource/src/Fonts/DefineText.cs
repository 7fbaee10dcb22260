/*
 * Writes a static text block: id, bounds, matrix, two bit widths and the text records, followed by
 * a zero byte. The bit widths are the sizes needed for the largest glyph index and advance across
 * all records. A glyph index is the code's position in its record's font GlyphTable. Both widths
 * go into the writer's shared context and into the tag itself before any record is written.
 */
using System;
using Rendalio.SwfSource.Tags.Fonts;

namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// Defines a block of static text built from text records.
    /// </summary>
    public class DefineText : TagBase, ICharacter
    {
        /// <summary>
        /// Initializes a new instance of the DefineText class.
        /// </summary>
        public DefineText() : base( 11 )
        {
            AutoCalcLength = true;
        }

        /// <summary>
        /// Initializes a new instance of the DefineText class.
        /// </summary>
        protected DefineText( ushort code ) : base( code )
        {
            AutoCalcLength = true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the id for this character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ushort CharacterID
        { 
            get { return _characterID; } 
            set { _characterID = value; }
        }

        public Matrix Matrix
        { 
            get { return _matrix; } 
            // Starts as a new Matrix rather than null, since WriteContent always writes it.
            set { _matrix = value; }
        }

        /// <summary>
        /// Gets the TextRecords for this defined text.
        /// </summary>
        /// <remarks>
        /// This property is Read Only.
        /// </remarks>
        public TextRecordCollection Records
        {
            // Created with the tag and never replaced; records are written in collection order.
            get { return _records; }
        }

        public System.Drawing.Rectangle Bounds
        { 
            get { return _bounds; } 
            set { _bounds = value; }
        }
        #endregion

        #region Worker Methods
        protected override void WriteContent( BitStreamWriter stream )
        {
            // Figure out the maximum bits we need for
            // characters and advance values.
            ushort maxGlyphIndex = 0;
            short maxAdvance = 0, minAdvance = 0;
            foreach( TextRecord rec in _records )
            {
                foreach( GlyphEntry entry in rec.GlyphEntries )
                {
                    // A glyph's index is its code's position in its record's font key order. A
                    // code absent from that font gives -1, which the ushort cast turns into 65535.
                    maxGlyphIndex = Math.Max( 
                        (ushort)rec.Font.GlyphTable.IndexOf( entry.Code ),
                        maxGlyphIndex );
                    maxAdvance = Math.Max( 
                        (short)entry.Advance,
                        maxAdvance );
                    minAdvance = Math.Min( (short)entry.Advance, minAdvance );
                }
            }
            uint glyphBits = BitOps.GetUsedBits( maxGlyphIndex );
            uint advanceBits = Math.Max( BitOps.GetUsedBits( maxAdvance ), BitOps.GetUsedBits( minAdvance ) );

            // The widths are stored in the writer's context before the records are written, under
            // the keys "glyphBits" and "advanceBits".
            stream.Context[ "glyphBits" ] = glyphBits;
            stream.Context[ "advanceBits" ] = advanceBits;

            // Write it all out.
            stream.Write( _characterID );
            SwfUtility.Write( stream, _bounds );
            // Bounds and matrix are both bit-packed, so each is aligned before the next byte-sized
            // field.
            stream.Align();
            stream.Write( _matrix );
            stream.Align();

            // The same widths stored in the context are written into the tag as one byte each.
            stream.Write( (byte)glyphBits );
            stream.Write( (byte)advanceBits );

            foreach( TextRecord rec in _records )
            {
                stream.Write( rec );
            }

            // null-terminate the text records
            stream.Write( (byte)0 );
        }

        /// <summary>
        /// Reads the fields in the order WriteContent writes them; the records end at a zero
        /// byte.
        /// </summary>
        protected override void ReadContent( BitStreamReader stream )
        {
            _characterID = stream.ReadWord();
            _bounds = SwfUtility.ReadRect( stream );
            stream.Align();
            _matrix = new Matrix();
            stream.Read( _matrix );
            stream.Align();

            stream.Context[ "glyphBits" ] = (uint)stream.ReadByte();
            stream.Context[ "advanceBits" ] = (uint)stream.ReadByte();

            while( stream.Peek() != 0 )
            {
                TextRecord rec = new TextRecord();
                stream.Read( rec );
                _records.Add( rec );
            }
            stream.ReadByte();
        }
        #endregion
        #region Member Variables
        private ushort _characterID;
        private System.Drawing.Rectangle _bounds;
        private Matrix _matrix = new Matrix(); 
        private TextRecordCollection _records = new TextRecordCollection();
        #endregion
    }
}
