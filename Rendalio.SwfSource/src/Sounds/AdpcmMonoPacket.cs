/*
 * One mono ADPCM packet: a 16-bit initial sample, a 6-bit initial index, then 4095 codes packed
 * bit to bit, whose width comes from the parent's code size.
 */
using System;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class AdpcmMonoPacket : AdpcmPacket
	{
		private ushort _initialSample;
		private byte _initialIndex;
		private byte[] _data;

		public AdpcmMonoPacket(AdpcmSoundData parent) : base(parent)
		{
		}

		public UInt16 InitialSample
		{
			get {return _initialSample;}
			set {_initialSample = value;}
		}

		public byte InitialIndex
		{
			get {return _initialIndex;}
			set {_initialIndex = value;}
		}

		public byte[] Data
		{
			get {return _data;}
			set {_data = value;}
		}



		public override void Read(BitStreamReader reader)
		{
			_initialSample = reader.ReadWord();
			_initialIndex = (byte)reader.ReadBits(6);

			// 4095 codes follow bit to bit.
			_data = ReadCodes(reader, 4095 * ((int)this.Parent.CodeSize + 2));
		}

		public override void Write(BitStreamWriter writer)
		{
			// Each code takes CodeSize + 2 bits, so code size 0 gives 8190 bits, rounded up to
			// 1024 bytes; Data must have exactly that length or Write throws.
			int bits = 4095 * ((int)this.Parent.CodeSize + 2);
			int size = (bits + 7) / 8;


			if(size != _data.Length)
			{
				throw new Exception("Invalid ADPCM packet data");
			}

			writer.Write(_initialSample);
			writer.WriteBits(_initialIndex, 6);

			WriteCodes(writer, _data, bits);
		}

	}
}
