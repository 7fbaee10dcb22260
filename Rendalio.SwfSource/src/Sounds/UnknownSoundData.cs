/*
 * Sound body for unrecognized formats, stored and written back as raw bytes.
 */
using System.IO;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class UnknownSoundData : ISoundData
	{
		private byte[] _data;

		public byte[] RawData
		{
			get {return _data;}
			set {_data = value;}
		}
		public void Write(BitStreamWriter writer)
		{
			writer.Flush();
			writer.Stream.Write(_data, 0, _data.Length);
		}

		public void Read(BitStreamReader reader, int length)
		{
			// A negative length, or on a seekable stream a length past the stream's end, throws
			// before any buffer is allocated.
			if(length < 0 || (reader.Stream.CanSeek && length > reader.Stream.Length - reader.Stream.Position))
			{
				throw new System.Exception("Invalid sound data length");
			}

			_data = new byte[length];
			reader.Stream.Read(_data, 0, _data.Length);
		}
	}
}
