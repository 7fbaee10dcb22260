using System;

using Rendalio.SwfSource.Tags;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// Summary description for FlvHeader.
	/// </summary>
	public class FlvHeader : IBitStreamWriteable
	{
		public FlvHeader()
		{
		}

		private int _version = 1;
		public int Version
		{
			set { _version = value; }
			get { return _version; }
		}

		private bool _containsAudio;
		public bool ContainsAudio
		{
			set { _containsAudio = value; }
			get { return _containsAudio; }
		}

		private bool _containsVideo;
		public bool ContainsVideo
		{
			set { _containsVideo = value; }
			get { return _containsVideo; }
		}
		public void Write(BitStreamWriter writer)
		{
			writer.Write((byte)0x46);	// signature
			writer.Write((byte)0x4C);	// signature
			writer.Write((byte)0x56);	// signature
			writer.Write((byte)_version);

			writer.WriteBits(0, 5);		// reserved
			writer.Write(_containsAudio);
			writer.WriteBits(0, 1);		// reserved
			writer.Write(_containsVideo);

			// FLV numbers are big-endian, which WriteBits gives.
			writer.WriteBits((uint)0x09, 32);	// header length
			writer.WriteBits((uint)0, 32);	// size of the tag before the first, none
		}

	}
}
