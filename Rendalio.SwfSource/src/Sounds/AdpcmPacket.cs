using System;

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

		/// <summary>
		/// Reads codes that follow each other bit to bit; the last byte holds the remaining bits
		/// at its top.
		/// </summary>
		protected static byte[] ReadCodes(BitStreamReader reader, int bits)
		{
			byte[] data = new byte[(bits + 7) / 8];
			for(int i = 0; i < data.Length; i++)
			{
				int n = Math.Min(8, bits - i * 8);
				data[i] = (byte)(reader.ReadBits((uint)n) << (8 - n));
			}
			return data;
		}

		/// <summary>
		/// Writes what ReadCodes reads.
		/// </summary>
		protected static void WriteCodes(BitStreamWriter writer, byte[] data, int bits)
		{
			for(int i = 0; i < data.Length; i++)
			{
				int n = Math.Min(8, bits - i * 8);
				writer.WriteBits((uint)(data[i] >> (8 - n)), (uint)n);
			}
		}
	}
}
