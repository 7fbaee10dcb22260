/*
 * Holds one font character: its outline shape and its horizontal advance, which DefineFont2 writes
 * and reads in its layout block.
 */
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Fonts
{
	/// <summary>
	/// A single glyph is a single character in a font.
	/// </summary>
	public class Glyph
	{
		#region Properties
		/// <summary>
		/// Gets or sets the advance (spacing) for this glyph.
		/// </summary>
		/// <remarks>
		/// This property is Read/Write.
		/// </remarks>
		public short Advance 
		{ 
			get { return _advance; }
			set { _advance = value; }
		}

		/// <summary>
		/// Gets or sets the shape for this character.
		/// </summary>
		/// <remarks>
		/// This property is Read/Write.
		/// </remarks>
		public Shape Shape
		{
			get { return _shape; }
			set { _shape = value; }
		}
		#endregion

		#region Member Variables
		private short _advance;
		private Shape _shape;
		#endregion
	}
}
