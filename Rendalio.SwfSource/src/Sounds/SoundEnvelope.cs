/*
 * One point of a sound envelope: a position in 44 kHz samples and the volume of each channel
 * there, from 0 to 32768.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class SoundEnvelope
	{
		private uint _pos44;
		private ushort _leftLevel;
		private ushort _rightLevel;

		public uint Pos44
		{
			get {return _pos44;}
			set {_pos44 = value;}
		}

		public ushort LeftLevel
		{
			get {return _leftLevel;}
			set {_leftLevel = value;}
		}

		public ushort RightLevel
		{
			get {return _rightLevel;}
			set {_rightLevel = value;}
		}
	}
}
