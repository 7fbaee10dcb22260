/*
 * Tag 24 holding an optional password string; a null value writes no content.
 */
namespace Rendalio.SwfSource.Tags.Control
{
	public class Protect : TagBase
	{
		private string _md5Password;
	
		public Protect(): base(24)
		{}
		
		public string MD5Password
		{
			get { return _md5Password; }
			set { _md5Password = value; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			if(_md5Password != null)
				stream.Write(_md5Password);
		}
		
		protected override void ReadContent(BitStreamReader stream)
		{
			// A tag without content has no password.
			if(base.Length > 0)
				_md5Password = stream.ReadString();
		}

		public override uint Length
		{
			get
			{
				// Null gives a length of 0; otherwise one byte per character and the terminator
				// that WriteContent writes.
				if(_md5Password == null)
					return 0;

				// This is based on the ANSI/ASCI being one byte
				return (uint)_md5Password.Length + 1;
			}
		}
	}
}
