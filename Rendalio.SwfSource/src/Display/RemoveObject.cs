/*
 * A fixed-size tag that removes the character at a given depth, storing both the character id and
 * the depth as two 16-bit words.
 */
namespace Rendalio.SwfSource.Tags.Display
{
	/// <summary>
	/// Removes a character at a given depth from the display list.
	/// </summary>
	public class RemoveObject : TagBase
	{
		/// <summary>
		/// The second base argument, 4, equals the two 16-bit words that WriteContent emits.
		/// </summary>
		public RemoveObject() : base( 5, 4 )
		{
		}
		#region Properties

		/// <summary>
		/// Gets or sets the identifier of the character to remove.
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
		/// Gets or sets the depth of the character to remove.
		/// </summary>
		/// <remarks>
		/// This property is Read/Write.
		/// </remarks>
		public ushort Depth
		{ 
			get { return _depth; } 
			set { _depth = value; }
		}
		#endregion

		#region Worker Methods
		protected override void WriteContent( BitStreamWriter stream )
		{
			// The character id comes before the depth, and ReadContent reads them back in the same
			// order.
			stream.Write( _characterID );
			stream.Write( _depth );
		}

		protected override void ReadContent( BitStreamReader stream )
		{
			_characterID = stream.ReadWord();
			_depth = stream.ReadWord();
		}
		#endregion
		#region Member Variables
		private ushort _characterID;
		private ushort _depth;
		#endregion
	}
}
