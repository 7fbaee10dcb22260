/*
 * ADPCM sound body: a 2-bit code size followed by packets back to back, each sized by that code
 * size.
 */
using System.IO;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class AdpcmSoundData : ISoundData
	{
		private AdpcmCodeSize _codeSize;
		private AdpcmPacketCollection _packets = new AdpcmPacketCollection();
		
		public AdpcmCodeSize CodeSize
		{
			get {return _codeSize;}
			set {_codeSize = value;}
		}

		public AdpcmPacketCollection Packets
		{
			get {return _packets;}
		}

		public void Write(BitStreamWriter writer)
		{
			writer.WriteBits((byte)_codeSize, 2);

			foreach(AdpcmPacket r in _packets)
			{
				writer.Write(r);
			}		
		}

		public void Read(BitStreamReader reader, int length)
		{
			long endPos = reader.Stream.Position + length;

			DefineSound def;
			// The enclosing DefineSound is looked up in the reader context under "tag", and its
			// Stereo flag chooses between stereo and mono packets.
			def = reader.Context["tag"] as DefineSound;

			_codeSize = (AdpcmCodeSize)reader.ReadBits(2);


			// Packets are read while at least two bytes remain before the end of the sound data.
			while(reader.Stream.Position < endPos - 1)
			{
				AdpcmPacket r;

				if(def.Stereo)
				{
					r = new AdpcmStereoPacket(this);
				}
				else
				{
					r = new AdpcmMonoPacket(this);
				}

				reader.Read(r);
				_packets.Add(r);
			}


		}
	}
	
}
