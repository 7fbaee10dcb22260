/*
 * One stereo ADPCM packet: a 16-bit initial sample and a 6-bit index for the left channel, then
 * the same for the right, followed by 8190 codes packed bit to bit.
 */
using System;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class AdpcmStereoPacket : AdpcmPacket
	{
		private ushort _initialSampleLeft;
		private byte _initialIndexLeft;
		private ushort _initialSampleRight;
		private byte _initialIndexRight;
		private byte[] _data;

		public AdpcmStereoPacket(AdpcmSoundData parent) : base(parent)
		{
		}

		public ushort InitialSampleLeft
		{
			get {return _initialSampleLeft;}
			set {_initialSampleLeft = value;}
		}

		public byte InitialIndexLeft
		{
			get {return _initialIndexLeft;}
			set {_initialIndexLeft = value;}
		}

		public ushort InitialSampleRight
		{
			get {return _initialSampleRight;}
			set {_initialSampleRight = value;}
		}

		public byte InitialIndexRight
		{
			get {return _initialIndexRight;}
			set {_initialIndexRight = value;}
		}
		public byte[] Data
		{
			get {return _data;}
			set {_data = value;}
		}



		public override void Read(BitStreamReader reader)
		{
			_initialSampleLeft = reader.ReadWord();
			_initialIndexLeft = (byte)reader.ReadBits(6);

			_initialSampleRight = reader.ReadWord();
			_initialIndexRight = (byte)reader.ReadBits(6);

			// Twice as many codes as mono, 8190 of them bit to bit.
			_data = ReadCodes(reader, 8190 * ((int)this.Parent.CodeSize + 2));
			
		}

		public override void Write(BitStreamWriter writer)
		{
			// At CodeSize + 2 bits per code, code size 0 gives 16380 bits, rounded up to 2048
			// bytes whose last byte holds 4 bits at its top; Data must match that length exactly
			// or Write throws.
			int bits = 8190 * ((int)this.Parent.CodeSize + 2);
			int size = (bits + 7) / 8;

			if(size != _data.Length)
			{
				throw new Exception("Invalid ADPCM packet data");
			}

			// Header fields go out in the same order Read takes them: left sample and index, then
			// right.
			writer.Write(_initialSampleLeft);
			writer.WriteBits(_initialIndexLeft, 6);
			writer.Write(_initialSampleRight);
			writer.WriteBits(_initialIndexRight, 6);

			WriteCodes(writer, _data, bits);
		}

	}
}
