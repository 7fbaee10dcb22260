/*
 * Reads and writes the tag that places, moves or transforms a character at a depth on the stage.
 * Eight flag bits lead the tag and say which optional fields follow. WriteContent and ReadContent
 * handle those fields in the same fixed order. Each optional field is written only when its flag
 * is set: a nulled reference, a false Has flag or an empty clip action list. When clip actions are
 * present, each ClipActionRecord writes its own event flags, byte size, optional key code and
 * action bytes. The record list ends with a zero word.
 */
using System;
using System.Collections;
using Rendalio.SwfSource.Tags.Actions;

namespace Rendalio.SwfSource.Tags.Display
{
    /// <summary>
    /// Introduces a symbol from the symbol table into the dislpay list (stage).
    /// </summary>
    public class PlaceObject2 : TagBase
    {
        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        public PlaceObject2() : base( 26 )
        {
            // This constructor sets no character id, depth or flags, so a tag built here writes
            // only the flag byte and depth until properties are set.
            AutoCalcLength = true;
        }

        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        /// <param name="characterID">Identifier of the character to use.</param>
        /// <param name="depth">Depth of the character.</param>
        public PlaceObject2( ushort characterID, ushort depth ) : base( 26 )
        {
            AutoCalcLength = true;
            _characterID = characterID;
            _depth = depth;
            // Every constructor that takes a character id also raises HasCharacterID, so
            // WriteContent emits the id right after the depth.
            _hasCharacterID = true;
        }

        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        /// <param name="characterID">Identifier of the character to use.</param>
        /// <param name="depth">Depth of the character.</param>
        /// <param name="move">Should this character replace an existing character.</param>
        public PlaceObject2( ushort characterID, ushort depth, bool move ) : base( 26 )
        {
            AutoCalcLength = true;
            _characterID = characterID;
            _depth = depth;
            _hasCharacterID = true;
            // With Move true and a character id, the tag is written with both flags set, for
            // example flag byte bits move=1 and character=1 with all others 0 when nothing else is
            // set.
            _move = move;
        }

        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        /// <param name="characterID">Identifier of the character to use.</param>
        /// <param name="depth">Depth of the character.</param>
        /// <param name="move">Should this character replace an existing character.</param>
        /// <param name="m">Transform to use on the character.</param>
        public PlaceObject2( ushort characterID, ushort depth, bool move, Matrix m ) : base( 26 )
        {
            AutoCalcLength = true;
            _characterID = characterID;
            _depth = depth;
            _hasCharacterID = true;
            _move = move;
            // A non-null matrix is what turns on the matrix flag in WriteContent; passing null
            // here leaves the matrix out of the written tag.
            _matrix = m;
        }
        
        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        /// <param name="characterID">Identifier of the character to use.</param>
        /// <param name="depth">Depth of the character.</param>
        /// <param name="ratio">Ratio of morph shape to display.</param>
        public PlaceObject2( ushort characterID, ushort depth, ushort ratio ) : base( 26 )
        {
            AutoCalcLength = true;
            _characterID = characterID;
            _depth = depth;
            _hasCharacterID = true;
            // The ratio value is stored and HasRatio is raised, since WriteContent emits the
            // ratio only when HasRatio is true.
            _ratio = ratio;
            _hasRatio = true;
        }

        /// <summary>
        /// Initializes a new instance of the PlaceObject2 class.
        /// </summary>
        /// <param name="characterID">Identifier of the character to use.</param>
        /// <param name="depth">Depth of the character.</param>
        /// <param name="ratio">Ratio of morph shape to display.</param>
        /// <param name="move">Should this character replace an existing character.</param>
        public PlaceObject2( ushort characterID, ushort depth, ushort ratio, bool move) : base( 26 )
        {
            AutoCalcLength = true;
            _characterID = characterID;
            _depth = depth;
            _hasCharacterID = true;
            _move = move;
            // As with the three-argument ratio constructor, HasRatio is raised so the ratio
            // is written.
            _ratio = ratio;
            _hasRatio = true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the character to use.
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
        /// Gets or sets if the PlaceObject tag has a character specified.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool HasCharacterID
        {
            // This flag, not a zero CharacterID, decides whether the id is written, so an id of 0
            // can still be written when the flag is true.
            get { return _hasCharacterID; }
            set { _hasCharacterID = value; }
        }

        /// <summary>
        /// Gets or sets the name of the object in the display list.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public string Name
        {
            // Setting Name to null drops both the name flag and the name field from the written
            // tag; an empty string is still written because only null is tested.
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the ratio to use for the morph shape to display.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ushort Ratio
        {
            get { return _ratio; }
            set { _ratio = value; }
        }

        /// <summary>
        /// Gets or sets if this is a move operation rather than an add.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool Move
        {
            get { return _move; }
            set { _move = value; }
        }

        /// <summary>
        /// Gets or sets the Matrix to use to transform the character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public Matrix Matrix
        {
            // Assigning null removes the matrix from the output, since WriteContent tests for null
            // rather than using a separate flag.
            get { return _matrix; }
            set { _matrix = value; }
        }

        /// <summary>
        /// Gets or sets the depth of the character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ushort Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        /// <summary>
        /// Gets or sets the ColorTransform for the character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ColorTransform ColorTransform
        {
            // A null ColorTransform means no color transform flag and no field in the output.
            get { return _colorTransform; }
            set { _colorTransform = value; }
        }

        /// <summary>
        /// Gets or sets if the tag contains a ratio field.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool HasRatio
        {
            // Ratio is written and read only while this flag is true; ReadContent sets it from the
            // stream.
            get { return _hasRatio; }
            set { _hasRatio = value; }
        }

        #endregion

        #region Internal Worker Methods
        /// <summary>
        /// Writes the content of the tag to the stream.
        /// </summary>
        /// <param name="stream">The BitStreamWriter to write to.</param>
        protected override void WriteContent( BitStreamWriter stream )
        {
            // The eight flag bits go out in this fixed order, and ReadContent reads them in the
            // same order. Three of the flags come from the data itself: the clip action count, a
            // non-null name and non-null matrix and color transform. The others come from the
            // stored Has flags and Move.
            stream.Write( _clipActions.Count > 0 );
            stream.Write( _hasClipDepth );
            stream.Write( _name != null );
            stream.Write( _hasRatio );
            stream.Write( _colorTransform != null );
            stream.Write( _matrix != null );
            stream.Write( _hasCharacterID );
            stream.Write( _move );

            // Depth is always written, whatever the flags say, and is followed by the optional
            // fields in flag-dependent order.
            stream.Write( _depth );
            if( _hasCharacterID )
                stream.Write( _characterID );

            if( _matrix != null )
            {
                stream.Write( (IBitStreamWriteable)_matrix );
                // The matrix is bit-packed, so aligning pads to the next byte boundary before the
                // next field. Without it the color transform or ratio would start mid-byte.
                stream.Align();
            }

            if( _colorTransform != null )
            {
                stream.Write( (IBitStreamWriteable)_colorTransform  );
                // Same reason as after the matrix: the color transform is bit-packed, and the
                // ratio, name and clip depth that may follow are byte-aligned values.
                stream.Align();
            }

            if( _hasRatio )
                stream.Write( _ratio );

            if( _name != null )
                stream.Write( _name );

            if( _hasClipDepth )
                stream.Write( _clipDepth );

            // Clip action data is the last part of the tag and is written only when the collection
            // has records, matching the first flag bit.
            if( _clipActions.Count > 0 )
            {
                // Reserved 16bits
                stream.Write( (ushort)0 );
                
                // Generate flags for actions
                ClipEvents e = ClipEvents.None;
                // The tag-level event mask is the bitwise OR of every record's events; for
                // example, records with events A and B give A|B here, while each record still
                // carries its own mask.
                foreach( ClipActionRecord r in _clipActions )
                {
                    e |= r.Events;
                }

                // The combined mask is written as a full 32-bit field, the same width
                // ClipActionRecord.Write uses for each record's own events.
                stream.WriteBits( (uint)e, 32 );

                // Generate byte code for each action
                // (must do in two foreach statements
                // otherwise offsets wouldn't be correct.
                foreach( ClipActionRecord r in _clipActions )
                {
                    // Each record writes its own event mask, size, optional key code and action
                    // bytes, so the records need no separator between them.
                    stream.Write( (IBitStreamWriteable)r );
                }

                // A 32-bit zero follows the last record and ends the list; it takes the place
                // where the next record's event mask would be.
                stream.Write( (uint)0 );
            }
        }

        /// <summary>
        /// Gets or sets if the tag has a clip depth field.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public bool HasClipDepth
        {
            // When true, ClipDepth is written after the name; ReadContent sets this flag from the
            // stream.
            get { return _hasClipDepth; }
            set { _hasClipDepth = value; }
        }

        /// <summary>
        /// Gets or sets the clip depth for the character.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ushort ClipDepth
        {
            get { return _clipDepth; }
            set { _clipDepth = value; }
        }

        /// <summary>
        /// Gets the clip actions for the object.
        /// </summary>
        /// <remarks>
        /// This property is Readonly.
        /// </remarks>
        public ClipActionRecordCollection ClipActions
        {
            // The collection is created with the tag and never replaced, so callers add records
            // through it and WriteContent can read Count without a null check.
            get { return _clipActions; }
        }

        /// <summary>
        /// Reads the content of the tag from the stream.
        /// </summary>
        /// <param name="stream">The BitStreamReader to read from.</param>
        protected override void ReadContent( BitStreamReader stream )
        {
            bool	hasClipActions = stream.ReadBit();
            // The remaining flags are read in the same order WriteContent writes them; the name,
            // color transform and matrix flags are kept in locals because their presence is then
            // shown by non-null fields.
            _hasClipDepth = stream.ReadBit();
            bool	hasName = stream.ReadBit();
            _hasRatio = stream.ReadBit();
            bool	hasColorTransform = stream.ReadBit();
            bool	hasMatrix = stream.ReadBit();
            _hasCharacterID = stream.ReadBit();
            _move = stream.ReadBit();
            _depth = stream.ReadWord();

            if( _hasCharacterID )
                _characterID = stream.ReadWord();

            // Optional fields are read only when their flag was set, and in the same sequence as
            // WriteContent: character id, matrix, color transform, ratio, name, clip depth.
            if( hasMatrix )
            {
                // A fresh Matrix is created and filled from the stream, replacing any matrix the
                // tag held before reading.
                _matrix = new Matrix();
                stream.Read( _matrix );
            }

            if( hasColorTransform )
            {
                _colorTransform = new ColorTransformWithAlpha();
                stream.Read( _colorTransform );
                stream.Align();
            }

            if( _hasRatio )
                _ratio = stream.ReadWord();
            
            if( hasName )
                _name = stream.ReadString();

            if( _hasClipDepth )
                _clipDepth = stream.ReadWord();

            if( hasClipActions )
            {
                // Reserved word and the combined event mask, then records up to a zero mask.
                stream.ReadWord();
                stream.ReadBits( 32 );
                ClipEvents events;
                while( (events = (ClipEvents)stream.ReadBits( 32 )) != ClipEvents.None )
                {
                    ClipActionRecord r = new ClipActionRecord();
                    r.Events = events;
                    _clipActions.Add( r );
                    stream.ReadDWord(); // byte size
                    if( (events & ClipEvents.KeyPress) == ClipEvents.KeyPress )
                        r.KeyCode = stream.ReadByte();

                    ActionReader reader = new ActionReader();
                    reader.ActionRead += new ActionReadEventHandler( this.actionReader_ActionRead );
                    reader.Read( stream );
                }
            }
        }

        private void actionReader_ActionRead( object sender, ActionReadEventArgs e )
        {
            _clipActions[ _clipActions.Count - 1 ].Actions.Add( e.Action );
        }
        #endregion

        #region Member Variables
        private ushort _characterID;
        private bool _hasCharacterID;
        private string _name;
        private ushort _ratio;
        private bool _move;
        private Matrix _matrix;
        private ushort _depth;
        private ColorTransform _colorTransform;
        private bool	_hasRatio;
        private bool	_hasClipDepth;
        private ushort _clipDepth;

        /// <summary>
        /// Shared by the ClipActions property, WriteContent and ReadContent.
        /// </summary>
        private ClipActionRecordCollection	_clipActions = new ClipActionRecordCollection();
        #endregion
    }

    /// <summary>
    /// Defines an action to perform when an event occurs on the object.
    /// </summary>
    public class ClipActionRecord : IActionContainer, IBitStreamWriteable
    {
        #region Properties
        /// <summary>
        /// Gets or sets the events which cause this action to occur.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ClipEvents Events
        {
            // WriteContent of the placing tag ORs these values across all records. Write tests the
            // KeyPress bit here to decide whether a key code byte is written.
            get { return _events; }
            set { _events = value; }
        }

        /// <summary>
        /// Gets or sets the KeyCode which will cause the action to occur.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public byte KeyCode
        {
            // Written only when Events includes KeyPress; otherwise the value is ignored on
            // output.
            get { return _keyCode; }
            set { _keyCode = value; }
        }

        #region IActionContainer Members

        /// <summary>
        /// Gets the bytecode generator for the actions.
        /// </summary>
        /// <returns>The byte code generator for the actions.</returns>
        public ByteCodeGenerator GetByteCodeGenerator()
        {
            // Each call returns a new generator bound to this record, so its actions collection is
            // the one the generator works on.
            return new ByteCodeGenerator( this );
        }

        /// <summary>
        /// Gets the actions contained in the button cond.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write.
        /// </remarks>
        public ActionRecordCollection Actions
        {
            // The collection is created with the record and never replaced; Write walks it twice,
            // once to size and once to emit.
            get { return _actions; }
        }

        #endregion
        #endregion

        #region Worker Methods
        #region IBitStreamWriteable Members
        /// <summary>
        /// Writes the clip action to a stream.
        /// </summary>
        /// <param name="writer">The BitStreamWriter to use.</param>
        public void Write( BitStreamWriter writer )
        {
            // The record starts with its own 32-bit event mask, the same width as the mask in the
            // placing tag.
            writer.WriteBits( (uint)_events, 32 );

            // generate the byte code.
            uint codeSize = 0;
            // The byte size is found before any action is written, because the size field comes
            // ahead of the action bytes. Each action adds its header length plus its Length; for
            // example, two actions of 3 bytes each with headers give 6. The end byte makes it 7,
            // and KeyPress makes it 8.
            foreach( ActionRecord ac in _actions )
            {
                codeSize += ActionRecord.GetHeaderLength( ac.Code );
                codeSize += ac.Length;
            }
            // Add to the size a byte for the terminating actionEnd.
            codeSize++;

            // If we have a key-press, add the byte for the keycode.
            if( (_events & ClipEvents.KeyPress) == ClipEvents.KeyPress )
                codeSize++;

            // write the size in bytes.
            writer.Write( codeSize );

            // Write the byte which is used if we are a key-press event. 
            if( (_events & ClipEvents.KeyPress) == ClipEvents.KeyPress )
                writer.Write( _keyCode );

            // Actions are written in collection order, after the size and optional key code, so
            // the bytes emitted here must total the size computed above.
            foreach( ActionRecord ac in _actions )
            {
                writer.Write( (IBitStreamWriteable)ac );
            }

            // Write the actionEnd at the end of the byte code.
            writer.Write( (byte)0 );
        }
        #endregion

        #endregion

        #region Member Variables
        private ClipEvents _events;
        private byte _keyCode;

        /// <summary>
        /// Created with the record; the size sum and the action output in Write both iterate this
        /// same collection.
        /// </summary>
        private ActionRecordCollection	_actions = new ActionRecordCollection();
        #endregion
    }

    /// <summary>
    /// A collection of ClipActionRecord objects.
    /// </summary>
    public class ClipActionRecordCollection : CollectionBase
    {
        #region Indexers
        /// <summary>
        /// Gets or sets the ActionRecord at the index specified.
        /// </summary>
        /// <remarks>
        /// This property is Read/Write
        /// </remarks>
        /// <param name="i">The index of the record to return.</param>
        /// <returns>The ActionRecord at the specified index.</returns>
        public ClipActionRecord this[ int i ] 
        {
            // A typed view over CollectionBase's list; the cast throws InvalidCastException if a
            // non-ClipActionRecord object was stored through the untyped IList.
            get { return (ClipActionRecord)base.List[i]; }
            set { base.List[i] = value; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds a ActionRecord to the end of the collection.
        /// </summary>
        /// <param name="r">The ClipActionRecord to add.</param>
        /// <returns>The index that the record was inserted at.</returns>
        public int Add( ClipActionRecord r )
        {
            // Records are kept in insertion order, which is the order WriteContent emits them.
            return base.List.Add( r );
        }

        /// <summary>
        /// Inserts a record into the collection at the specified index.
        /// </summary>
        /// <param name="i">The index to insert the record at.</param>
        /// <param name="r">The ClipActionRecord to insert.</param>
        public void Insert( int i, ClipActionRecord r )
        {
            base.List.Insert( i, r );
        }

        /// <summary>
        /// Removes the first item equal to the specified ActionRecord from the collection.
        /// </summary>
        /// <param name="r">The record to remove.</param>
        public void Remove( ClipActionRecord r )
        {
            // Removes only the first match by equality; removing a record that is not present
            // leaves the list unchanged.
            base.List.Remove( r );
        }

        /// <summary>
        /// Searches the collection for the specified ActionRecord and returns it's index.
        /// </summary>
        /// <param name="r">The recrod to search for.</param>
        /// <returns>The index for the found record, or -1 if the record was not found.</returns>
        public int IndexOf( ClipActionRecord r )
        {
            return base.List.IndexOf( r );
        }
        #endregion
    }    
}
