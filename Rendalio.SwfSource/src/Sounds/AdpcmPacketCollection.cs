/*
 * Typed list of ADPCM packets with no serialization of its own; AdpcmSoundData writes and reads
 * each packet itself.
 */
using System;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class AdpcmPacketCollection : System.Collections.CollectionBase
	{
		public int Add(AdpcmPacket r)
		{
			return List.Add(r);
		}

		public void Insert(int i, AdpcmPacket r)
		{
			List.Insert(i, r);
		}

		public void Remove(AdpcmPacket r)
		{
			List.Remove(r);
		}

		public int IndexOf(AdpcmPacket r)
		{
			return List.IndexOf(r);
		}

		public bool Contains(AdpcmPacket r)
		{
			return List.Contains(r);
		}

		public AdpcmPacket this[int i]
		{
			get {return (AdpcmPacket)List[i];}
			set {List[i] = value;}
		}
	}
}
