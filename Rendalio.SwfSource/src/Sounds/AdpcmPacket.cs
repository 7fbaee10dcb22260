namespace Rendalio.SwfSource.Tags.Sounds
{
	public abstract class AdpcmPacket : IBitStreamReadable, IBitStreamWriteable
	{
		private AdpcmSoundData _parent;

		public AdpcmPacket(AdpcmSoundData parent)
		{
			_parent = parent;
		}
	
		public abstract void Read(BitStreamReader stream);
		public abstract void Write(BitStreamWriter writer);

		public AdpcmSoundData Parent
		{
			get {return _parent;}
		}
	}
}
