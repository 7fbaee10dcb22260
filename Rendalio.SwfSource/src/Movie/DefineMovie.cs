/*
 * Character tag naming a movie by URL, written as the 16-bit character ID followed by the URL
 * string.
 */
namespace Rendalio.SwfSource.Tags.Movie
{
	public class DefineMovie : TagBase, ICharacter
	{
		private ushort		_characterID;
		private string		_url;

		public DefineMovie() : base(Codes.DefineMovie)
		{
		}

		public ushort CharacterID
		{
			get{return _characterID;}
			set{_characterID = value;}
		}

		/// <summary>
		/// Target url
		/// </summary>
		public string Url
		{
			get{return _url;}
			set{_url = value;}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_characterID);
			stream.Write(_url);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();
			_url = stream.ReadString();
		}

		public override uint Length
		{
			get
			{
				// Length is the URL character count plus 1 plus the 2-byte ID, so a
				// three-character URL gives 6.
				return (uint)(_url.Length + 1 + 2);
			}
		}
	}
}
