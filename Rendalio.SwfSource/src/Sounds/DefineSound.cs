/*
 * Sound character tag: an ID, a packed byte of format, rate, sample size and stereo flag, a 32-bit
 * sample count, then a body whose class is chosen by the format.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class DefineSound : TagBase, ICharacter
	{
		private ushort _characterID;
		private SoundFormat _format;
		private SoundBits _bits;
		private bool _stereo;
		private SoundRate _rate;
		private uint _sampleCount;
		private ISoundData _data;
		public DefineSound() : base(14)
		{
			AutoCalcLength = true;
		}

		public ushort CharacterID
		{
			get {return _characterID;}
			set {_characterID = value;}
		}

		public SoundFormat Format
		{
			get {return _format;}
			set {_format = value;}
		}

		public SoundBits Bits
		{
			get {return _bits;}
			set {_bits = value;}
		}

		public bool Stereo
		{
			get {return _stereo;}
			set {_stereo = value;}
		}

		public SoundRate Rate
		{
			get {return _rate;}
			set {_rate = value;}
		}

		public uint SampleCount
		{
			get {return _sampleCount;}
			set {_sampleCount = value;}
		}

		public ISoundData Data
		{
			get {return _data;}
			set {_data = value;}
		}


		protected sealed override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_characterID);
			
			// The 4 + 2 + 1 + 1 bits fill exactly one byte.
			stream.WriteBits((byte)_format, 4);
			stream.WriteBits((byte)_rate, 2);
			stream.WriteBits((byte)_bits, 1);
			stream.Write(_stereo);
			
			stream.Write(_sampleCount);

			// The writer is flushed before the body, whose classes may write straight to the
			// underlying stream.
			stream.Flush();
			_data.Write(stream);
		}
		
		protected sealed override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();
			
			_format = (SoundFormat)stream.ReadBits(4);
			
			_rate = (SoundRate)stream.ReadBits(2);
			_bits = (SoundBits)stream.ReadBits(1);
			_stereo = stream.ReadBit();

			_sampleCount = stream.ReadDWord();

			stream.Align();

			// Mp3 and Adpcm get their own body classes; every other format is kept as raw bytes.
			if(this.Format == SoundFormat.Mp3)
			{
				this._data = new Mp3SoundData();
				
			}
			else if(this.Format == SoundFormat.Adpcm)
			{
				this._data = new AdpcmSoundData();
			}
			else
			{
				this._data = new UnknownSoundData();
			}
			
			// The body length is the tag length minus 7 header bytes (2 for the ID, 1 for the flag
			// byte, 4 for the sample count), so a Length of 1031 leaves 1024.
			_data.Read(stream, (int)this.Length - 7);
				

			


		}
	}
	
}
