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
	}
}
