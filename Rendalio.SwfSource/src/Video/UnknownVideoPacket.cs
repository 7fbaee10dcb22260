/*
 * Carries a video packet's bytes without parsing them; VideoFrame fills it for codecs other than
 * screen video, and Write copies the bytes back after aligning the writer.
 */
using System;

namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for UnknownVideoPacket.
	/// </summary>
	public class UnknownVideoPacket : VideoPacket
	{
		public UnknownVideoPacket()
		{
		}

		public UnknownVideoPacket(byte[] data)
		{
			_data = data;
		}

		private byte[] _data;
		public byte[] Data
		{
			set { _data = value; }
			get { return _data; }
		}

		public override void Read(BitStreamReader stream)
		{
			throw new NotSupportedException();
		}

		public override void Write(BitStreamWriter stream)
		{
			stream.Align();
			stream.Stream.Write(_data, 0, _data.Length);
		}
	}
}
