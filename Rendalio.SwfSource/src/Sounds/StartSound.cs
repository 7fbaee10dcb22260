/*
 * Tag 15: starts (or stops) the sound defined by DefineSound with the ID SoundID, as its
 * SoundInfo says.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class StartSound : TagBase
	{
		private ushort _soundID;
		private SoundInfo _info = new SoundInfo();

		public StartSound() : base(15)
		{
			AutoCalcLength = true;
		}

		public ushort SoundID
		{
			get {return _soundID;}
			set {_soundID = value;}
		}

		public SoundInfo Info
		{
			get {return _info;}
			set {_info = value;}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_soundID);
			stream.Write(_info);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_soundID = stream.ReadWord();
			_info = new SoundInfo();
			stream.Read(_info);
		}
	}
}
