/*
 * Tag 59: actions run once when the sprite with CharacterID is first exported or placed. The
 * content is that sprite ID followed by the actions of a DoAction.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Holds the initialization actions of a sprite.
	/// </summary>
	public class DoActionInit : DoAction
	{
		private ushort _characterID;

		public DoActionInit() : base(59)
		{
		}

		/// <summary>
		/// The ID of the sprite the actions belong to.
		/// </summary>
		public ushort CharacterID
		{
			get { return _characterID; }
			set { _characterID = value; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_characterID);
			base.WriteContent(stream);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();
			base.ReadContent(stream);
		}
	}
}
