/*
 * Video codec IDs, the deblocking setting of DefineVideoStream and the FLV tag types.
 */
namespace Rendalio.SwfSource.Tags.Video
{
	public enum VideoCodec : byte
	{
		SorensonH263 = 2,
		ScreenVideo = 3
	}

	public enum Deblocking : byte
	{
		UsePacket = 0,
		Off = 1,
		On = 2
	}

	public enum FlvTagType : byte
	{
		Audio = 8,
		Video = 9,
		ScriptData = 18
	}
}
