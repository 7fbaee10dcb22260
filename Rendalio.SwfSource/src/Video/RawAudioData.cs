/*
 * Audio data supplied as ready-made bytes, written after AudioData's format byte and starting at a
 * byte boundary.
 */
namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for RawAudioData.
	/// </summary>
	public class RawAudioData : AudioData
	{
		private byte[] _rawData;
		public byte[] RawData
		{
			set { _rawData = value; }
			get { return _rawData; }
		}

		protected override void WriteData(BitStreamWriter writer)
		{
			writer.Align();
			writer.Stream.Write(_rawData, 0, _rawData.Length);
		}
	}
}
