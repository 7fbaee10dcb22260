/*
 * A fixed-size tag that removes whatever sits at a depth, carrying only that depth as one 16-bit
 * word.
 */
namespace Rendalio.SwfSource.Tags.Display
{
	/// <summary>
	/// Removes the character at a given depth from the display list.
	/// </summary>
	public class RemoveObject2 : TagBase
	{
		/// <summary>
		/// The second base argument, 2, equals the single 16-bit depth word.
		/// </summary>
		public RemoveObject2() : base( 28, 2 )
		{
		}
		
		#region Properties
		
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
			stream.Write( _depth );
		}

		protected override void ReadContent( BitStreamReader stream )
		{
			_depth = stream.ReadWord();
		}
		#endregion
		#region Member Variables
		private ushort _depth;
		#endregion
	}
}
