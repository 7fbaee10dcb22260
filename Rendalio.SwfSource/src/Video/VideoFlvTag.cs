namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for VideoFlvTag.
	/// </summary>
	public class VideoFlvTag : FlvTagBase
	{
		public VideoFlvTag() : base(FlvTagType.Video)
		{
		}

		private VideoPacket _packet;
		public VideoPacket Packet
		{
			set { _packet = value; }
			get { return _packet; }
		}

		/// <summary>
		/// The packet is the video data; a screen video packet starts with its frame type and
		/// codec, as in a VideoFrame.
		/// </summary>
		protected override void WriteContent(BitStreamWriter writer)
		{
			writer.Write(_packet);
		}
	}
}
