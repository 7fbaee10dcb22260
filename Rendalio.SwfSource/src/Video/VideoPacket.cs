namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for VideoPacket.
	/// </summary>
	public abstract class VideoPacket : IBitStreamWriteable, IBitStreamReadable
	{
		public abstract void Write(BitStreamWriter writer);
		public abstract void Read(BitStreamReader stream);
	}
}
