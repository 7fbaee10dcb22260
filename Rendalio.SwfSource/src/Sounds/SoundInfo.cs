/*
 * The SOUNDINFO record: 2 reserved bits, SyncStop, SyncNoMultiple, and flags for an envelope,
 * loops, an out point and an in point, followed by the in point, out point, loop count and
 * envelope points that the flags announce. An envelope is given here by a non-null Envelope.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class SoundInfo : IBitStreamReadable, IBitStreamWriteable
	{
		private bool _syncStop;
		private bool _syncNoMultiple;
		private bool _hasInPoint;
		private uint _inPoint;
		private bool _hasOutPoint;
		private uint _outPoint;
		private bool _hasLoops;
		private ushort _loopCount;
		private SoundEnvelope[] _envelope;

		/// <summary>
		/// Stops the sound instead of starting it.
		/// </summary>
		public bool SyncStop
		{
			get {return _syncStop;}
			set {_syncStop = value;}
		}

		/// <summary>
		/// Does not start the sound when it is already playing.
		/// </summary>
		public bool SyncNoMultiple
		{
			get {return _syncNoMultiple;}
			set {_syncNoMultiple = value;}
		}

		public bool HasInPoint
		{
			get {return _hasInPoint;}
			set {_hasInPoint = value;}
		}

		/// <summary>
		/// Samples to skip at the start of the sound.
		/// </summary>
		public uint InPoint
		{
			get {return _inPoint;}
			set {_inPoint = value;}
		}

		public bool HasOutPoint
		{
			get {return _hasOutPoint;}
			set {_hasOutPoint = value;}
		}

		/// <summary>
		/// Position in samples of the last sample played.
		/// </summary>
		public uint OutPoint
		{
			get {return _outPoint;}
			set {_outPoint = value;}
		}

		public bool HasLoops
		{
			get {return _hasLoops;}
			set {_hasLoops = value;}
		}

		public ushort LoopCount
		{
			get {return _loopCount;}
			set {_loopCount = value;}
		}

		/// <summary>
		/// The envelope points, at most 255; null for no envelope.
		/// </summary>
		public SoundEnvelope[] Envelope
		{
			get {return _envelope;}
			set {_envelope = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			if(_envelope != null && _envelope.Length > 255)
			{
				throw new System.Exception("A sound envelope holds at most 255 points");
			}

			writer.WriteBits((byte)0, 2);
			writer.Write(_syncStop);
			writer.Write(_syncNoMultiple);
			writer.Write(_envelope != null);
			writer.Write(_hasLoops);
			writer.Write(_hasOutPoint);
			writer.Write(_hasInPoint);

			if(_hasInPoint)
			{
				writer.Write(_inPoint);
			}
			if(_hasOutPoint)
			{
				writer.Write(_outPoint);
			}
			if(_hasLoops)
			{
				writer.Write(_loopCount);
			}
			if(_envelope != null)
			{
				writer.Write((byte)_envelope.Length);
				foreach(SoundEnvelope e in _envelope)
				{
					writer.Write(e.Pos44);
					writer.Write(e.LeftLevel);
					writer.Write(e.RightLevel);
				}
			}
		}

		public void Read(BitStreamReader reader)
		{
			reader.ReadBits(2);
			_syncStop = reader.ReadBit();
			_syncNoMultiple = reader.ReadBit();
			bool hasEnvelope = reader.ReadBit();
			_hasLoops = reader.ReadBit();
			_hasOutPoint = reader.ReadBit();
			_hasInPoint = reader.ReadBit();

			if(_hasInPoint)
			{
				_inPoint = reader.ReadDWord();
			}
			if(_hasOutPoint)
			{
				_outPoint = reader.ReadDWord();
			}
			if(_hasLoops)
			{
				_loopCount = reader.ReadWord();
			}

			_envelope = null;
			if(hasEnvelope)
			{
				_envelope = new SoundEnvelope[reader.ReadByte()];
				for(int i = 0; i < _envelope.Length; i++)
				{
					SoundEnvelope e = new SoundEnvelope();
					e.Pos44 = reader.ReadDWord();
					e.LeftLevel = reader.ReadWord();
					e.RightLevel = reader.ReadWord();
					_envelope[i] = e;
				}
			}
		}
	}
}
