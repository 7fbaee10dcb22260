/*
 * FLV tag of audio type whose body is the attached AudioData: its format byte followed by that
 * data's own bytes.
 */
namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for AudioFlvTag.
	/// </summary>
	public class AudioFlvTag : FlvTagBase
	{
		public AudioFlvTag() : base(FlvTagType.Audio)
		{
		}

		private AudioData _audioData;
		public AudioData AudioData
		{
			set { _audioData = value; }
			get { return _audioData; }
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
			writer.Write(_audioData);
		}
	}
}
