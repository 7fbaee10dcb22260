/*
 * A character-keyed glyph dictionary. A separate key list keeps glyphs in the order they were
 * added, and that order serves as the glyph index used by font offset tables, code tables and
 * DefineText.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Fonts
{
    /// <summary>
    /// A table of glyphs keyed by character code, keeping the order in which they were added.
    /// </summary>
    public class GlyphTable : DictionaryBase
    {
        public void Add( char code, Glyph glyph )
        {
            // A code already present makes the underlying Hashtable throw ArgumentException on
            // Dictionary.Add.
            _keys.Add( code );
            base.Dictionary.Add( code, glyph );
        }

        public void Remove( char code )
        {
            // Removing an absent code leaves both the key list and the dictionary unchanged; the
            // remaining keys shift down one index each.
            _keys.Remove( code );
            base.Dictionary.Remove( code );
        }

        public int IndexOf( char code )
        {
            // Returns the position in insertion order, which is the glyph index, or -1 when the
            // code is absent.
            return ((IList)Keys).IndexOf( code );
        }


        #region Properties

        public Glyph this[ char code ]
        {
            get { return (Glyph)base.Dictionary[ code ]; }
            set 
            { 
                // The Hashtable indexer returns null for a missing key, so a new code is appended
                // to the order list. Replacing an existing glyph keeps its position.
                if( base.Dictionary[ code ] == null )
                    _keys.Add( code );
                base.Dictionary[ code ] = value; 
            }
        }

        public bool Contains( char code )
        {
            return base.Dictionary.Contains( code );
        }

        public ICollection Keys
        {
            // Returns the ordered key list itself, so enumeration follows insertion order.
            get { return _keys; }
        }

        public ICollection Values
        {
            // Values come from the Hashtable and follow its order, not the insertion order kept in
            // Keys.
            get { return base.Dictionary.Values; }
        }

        #endregion
        #region Member Variables
        private ArrayList _keys = new ArrayList();
        #endregion
    }
}
