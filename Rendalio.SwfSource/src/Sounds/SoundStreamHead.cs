/*
 * Tag 18: the format of the streaming sound whose SoundStreamBlock tags follow in the frames of
 * the same timeline. The first byte is 4 reserved bits and the playback rate, size and type; the
 * second the stream's format, rate, size and type; then the average samples per frame and, for
 * MP3 only, the latency seek. Reading a head leaves it in the reader's context under
 * "soundStream", where the reading of the blocks finds it.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class SoundStreamHead : TagBase
	{
		private SoundRate _playbackRate;
		private SoundBits _playbackBits;
		private bool _playbackStereo;
		private SoundFormat _format;
		private SoundRate _rate;
		private SoundBits _bits;
		private bool _stereo;
		private ushort _sampleCount;
		private short _latencySeek;

		public SoundStreamHead() : this(18)
		{
		}

		protected SoundStreamHead(ushort code) : base(code)
		{
			AutoCalcLength = true;
		}

		public SoundRate PlaybackRate
		{
			get {return _playbackRate;}
			set {_playbackRate = value;}
		}

		public SoundBits PlaybackBits
		{
			get {return _playbackBits;}
			set {_playbackBits = value;}
		}

		public bool PlaybackStereo
		{
			get {return _playbackStereo;}
			set {_playbackStereo = value;}
		}

		public SoundFormat Format
		{
			get {return _format;}
			set {_format = value;}
		}

		public SoundRate Rate
		{
			get {return _rate;}
			set {_rate = value;}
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

		/// <summary>
		/// Average number of samples in each SoundStreamBlock.
		/// </summary>
		public ushort SampleCount
		{
			get {return _sampleCount;}
			set {_sampleCount = value;}
		}

		/// <summary>
		/// Samples to skip at the start of the stream; written for MP3 only.
		/// </summary>
		public short LatencySeek
		{
			get {return _latencySeek;}
			set {_latencySeek = value;}
		}

		/// <summary>
		/// An empty block of this stream's format, for the reader to fill.
		/// </summary>
		public SoundStreamBlock CreateStreamBlock()
		{
			return new SoundStreamBlock(_format);
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.WriteBits((byte)0, 4);
			stream.WriteBits((byte)_playbackRate, 2);
			stream.WriteBits((byte)_playbackBits, 1);
			stream.Write(_playbackStereo);

			stream.WriteBits((byte)_format, 4);
			stream.WriteBits((byte)_rate, 2);
			stream.WriteBits((byte)_bits, 1);
			stream.Write(_stereo);

			stream.Write(_sampleCount);

			if(_format == SoundFormat.Mp3)
			{
				stream.Write((ushort)_latencySeek);
			}
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			stream.ReadBits(4);
			_playbackRate = (SoundRate)stream.ReadBits(2);
			_playbackBits = (SoundBits)stream.ReadBits(1);
			_playbackStereo = stream.ReadBit();

			_format = (SoundFormat)stream.ReadBits(4);
			_rate = (SoundRate)stream.ReadBits(2);
			_bits = (SoundBits)stream.ReadBits(1);
			_stereo = stream.ReadBit();

			_sampleCount = stream.ReadWord();

			if(_format == SoundFormat.Mp3)
			{
				_latencySeek = (short)stream.ReadWord();
			}

			stream.Context["soundStream"] = this;
		}
	}
}
