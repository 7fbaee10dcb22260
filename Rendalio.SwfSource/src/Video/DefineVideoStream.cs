/*
 * Defines a video stream character with its ID, frame count, pixel size, deblocking, smoothing and
 * codec. The body has a fixed size of 10 bytes: four 16-bit values and two bytes.
 */
using System.Drawing;

namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for DefineVideoStream.
	/// </summary>
	public class DefineVideoStream : TagBase, ICharacter
	{
		private ushort _characterID;
		public ushort CharacterID
		{
			set { _characterID = value; }
			get { return _characterID; }
		}

		private ushort _numFrames;
		public ushort NumFrames
		{
			set { _numFrames = value; }
			get { return _numFrames; }
		}

		private Size _size;
		public Size Size
		{
			set { _size = value; }
			get { return _size; }
		}

        private bool _smoothing;
        public bool Smoothing
        {
            set { _smoothing = value; }
            get { return _smoothing; }
        }

		private Deblocking _deblocking;
		public Deblocking Deblocking
		{
			set { _deblocking = value; }
			get { return _deblocking; }
		}

		private VideoCodec _codec;
		public VideoCodec Codec
		{
			set { _codec = value; }
			get { return _codec; }
		}

		/// <summary>
		/// Keeps the 5 reserved bits from a read, so a later write gives them back unchanged.
		/// </summary>
		private byte _reserved0;

		public DefineVideoStream() : base(0x003c)
		{
		}

		public override uint Length
		{
			// 2 + 2 + 2 + 2 bytes for ID, frame count, width and height, then one packed flag byte
			// and one codec byte.
			get { return 10; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_characterID);
			stream.Write(_numFrames);
			stream.Write((ushort)_size.Width);
			stream.Write((ushort)_size.Height);
			// The reserved bits, deblocking and smoothing fill one byte as 5 + 2 + 1 bits.
			stream.WriteBits(_reserved0, 5);
			stream.WriteBits((byte)_deblocking, 2);
			stream.Write(_smoothing);
			stream.Write((byte)_codec);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();
			_numFrames = stream.ReadWord();
			_size = new Size(stream.ReadWord(), stream.ReadWord());
			_reserved0 = (byte)stream.ReadBits(5);
			_deblocking = (Deblocking)stream.ReadBits(2);
			_smoothing = stream.ReadBit();
			_codec = (VideoCodec)stream.ReadByte();
		}
	}
}
