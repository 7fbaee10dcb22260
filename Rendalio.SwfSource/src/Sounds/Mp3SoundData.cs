/*
 * MP3 sound body: a 16-bit seek sample value followed by MP3 frames, each kept as its raw bytes.
 */
using System.IO;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class Mp3SoundData : ISoundData
	{

		private short _seekSamples;
		private Mp3Frame[] _mp3Frames;

		public short SeekSamples
		{
			get {return _seekSamples;}
			set {_seekSamples = value;}
		}

		public Mp3Frame[] Mp3Frames
		{
			get {return _mp3Frames;}
			set {_mp3Frames = value;}
		}

		
		public void Write(BitStreamWriter writer)
		{
			writer.Write((ushort)_seekSamples);
			writer.Flush();
			// Frame bytes go straight to the underlying stream, after the flush above.
			foreach(Mp3Frame f in _mp3Frames)
			{
				writer.Stream.Write(f.Data, 0, f.Data.Length);
			}

		}

		public void Read(BitStreamReader reader, int length)
		{
			_seekSamples = (short)reader.ReadWord();
			// The length includes the 2-byte seek value already read, so a length of 500 leaves
			// frames until 498 bytes past this point.
			long endPos = reader.Stream.Position + length - 2;

			ArrayList frames = new ArrayList();
			while(reader.Stream.Position <endPos)
			{
				Mp3Frame f = new Mp3Frame();
				Mp3Reader mReader = new Mp3Reader();
				byte[] data;
				mReader.ReadMp3Data(reader.Stream, out data);
				f.Data = data;
				frames.Add(f);
			}

			_mp3Frames = (Mp3Frame[])frames.ToArray(typeof(Mp3Frame));

		}
	}
}
