/*
 * Tag 19: the sound of one frame of a streaming sound, in the format its SoundStreamHead gives.
 * An MP3 block starts with its sample count, followed by MP3 sound data (seek samples and
 * frames); other formats hold their sound data alone, kept here as raw bytes.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class SoundStreamBlock : TagBase
	{
		private SoundFormat _format;
		private ushort _sampleCount;
		private ISoundData _data;

		public SoundStreamBlock(SoundFormat format) : base(19)
		{
			_format = format;
			AutoCalcLength = true;
		}

		public SoundFormat Format
		{
			get {return _format;}
		}

		/// <summary>
		/// Samples in this block; written for MP3 only.
		/// </summary>
		public ushort SampleCount
		{
			get {return _sampleCount;}
			set {_sampleCount = value;}
		}

		public ISoundData Data
		{
			get {return _data;}
			set {_data = value;}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			if(_format == SoundFormat.Mp3)
			{
				stream.Write(_sampleCount);
			}
			_data.Write(stream);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			if(_format == SoundFormat.Mp3)
			{
				_sampleCount = stream.ReadWord();
				_data = new Mp3SoundData();
				_data.Read(stream, (int)this.Length - 2);
			}
			else
			{
				_data = new UnknownSoundData();
				_data.Read(stream, (int)this.Length);
			}
		}
	}
}
