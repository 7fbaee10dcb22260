/*
 * Reads MP3 frames from a stream and cuts them into a streaming sound for a movie: a
 * SoundStreamHead built from the first frame, then one SoundStreamBlock per movie frame. Frame n
 * of the movie covers the samples from n * rate / frameRate up to (n + 1) * rate / frameRate; its
 * block takes the MP3 frames that end within that span, so a block may hold no frame at all when
 * the movie runs faster than the MP3 frames. SeekSamples of a block is how many of its samples lie
 * before the start of its movie frame. An ID3v2 tag at the start and an ID3v1 tag at the end of
 * the file are skipped; anything else that is not a layer III frame is an error.
 */
using System;
using System.Collections;
using System.IO;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class Mp3Reader
	{
		private Stream _stream;
		private bool _started;
		private bool _ended;
		// The frame read ahead of the blocks and not yet placed in one.
		private Mp3Frame _next;
		private int _sampleRate;
		// Running totals of GetSoundStreamBlock's out form.
		private int _bytes;
		private int _samples;

		public Mp3Reader()
		{
		}

		public Mp3Reader(Stream stream)
		{
			_stream = stream;
		}

		/// <summary>
		/// Reads one whole frame, header included, from the stream.
		/// </summary>
		public void ReadMp3Data(Stream stream, out byte[] data)
		{
			Mp3Frame frame = ReadFrame(stream, false);
			if(frame == null)
			{
				throw new EndOfStreamException("MP3 frame expected but the data ends");
			}
			data = frame.Data;
		}

		/// <summary>
		/// A head for an MP3 stream at the first frame's sampling rate and channels, with the
		/// samples of one movie frame at frameRate as its sample count.
		/// </summary>
		public SoundStreamHead GetSoundStreamHead(double frameRate)
		{
			if(frameRate <= 0)
			{
				throw new ArgumentOutOfRangeException("frameRate");
			}

			Mp3Frame first = PeekFrame();
			if(first == null)
			{
				throw new Exception("The MP3 data holds no frame");
			}

			SoundStreamHead head = new SoundStreamHead();
			head.PlaybackRate = ToSoundRate(first.SampleRate);
			head.PlaybackBits = SoundBits.Bits16;
			head.PlaybackStereo = first.Stereo;
			head.Format = SoundFormat.Mp3;
			head.Rate = head.PlaybackRate;
			head.Bits = SoundBits.Bits16;
			head.Stereo = first.Stereo;
			head.SampleCount = (ushort)Math.Round(first.SampleRate / frameRate);
			head.LatencySeek = 0;

			return head;
		}

		/// <summary>
		/// The block of movie frame number frame. bytes and samples are the totals placed in the
		/// blocks before it and grow by this block's. Returns null when no MP3 frame ends within
		/// this movie frame; eof is set, and null returned, once every frame has been placed.
		/// </summary>
		public SoundStreamBlock GetSoundStreamBlock(int frameRate, int frame, ref int bytes, ref int samples, ref bool eof)
		{
			int blockSamples;
			int blockBytes;
			return ReadBlock(frameRate, frame, ref bytes, ref samples, out blockSamples, out blockBytes, out eof);
		}

		/// <summary>
		/// The block of movie frame number frame, the reader keeping the totals itself.
		/// samplesPerFrame and numOfBytes give this block's samples and MP3 bytes.
		/// </summary>
		public SoundStreamBlock GetSoundStreamBlock(double frameRate, int frame, out int samplesPerFrame, out int numOfBytes, out bool eof)
		{
			return ReadBlock(frameRate, frame, ref _bytes, ref _samples, out samplesPerFrame, out numOfBytes, out eof);
		}

		private SoundStreamBlock ReadBlock(double frameRate, int frame, ref int bytes, ref int samples, out int blockSamples, out int blockBytes, out bool eof)
		{
			if(frameRate <= 0)
			{
				throw new ArgumentOutOfRangeException("frameRate");
			}

			blockSamples = 0;
			blockBytes = 0;

			if(PeekFrame() == null)
			{
				eof = true;
				return null;
			}
			eof = false;

			long frameStart = (long)Math.Floor(frame * (double)_sampleRate / frameRate);
			long frameEnd = (long)Math.Floor((frame + 1) * (double)_sampleRate / frameRate);

			ArrayList frames = new ArrayList();
			while(PeekFrame() != null && samples + blockSamples + _next.SamplesPerFrame <= frameEnd)
			{
				frames.Add(_next);
				blockSamples += _next.SamplesPerFrame;
				blockBytes += _next.Data.Length;
				_next = null;
			}

			if(frames.Count == 0)
			{
				return null;
			}

			Mp3SoundData data = new Mp3SoundData();
			data.SeekSamples = (short)(frameStart - samples);
			data.Mp3Frames = (Mp3Frame[])frames.ToArray(typeof(Mp3Frame));

			SoundStreamBlock block = new SoundStreamBlock(SoundFormat.Mp3);
			block.SampleCount = (ushort)blockSamples;
			block.Data = data;

			samples += blockSamples;
			bytes += blockBytes;

			return block;
		}

		private Mp3Frame PeekFrame()
		{
			if(_next == null && !_ended)
			{
				_next = ReadFrame(_stream, !_started);
				_started = true;

				if(_next == null)
				{
					_ended = true;
				}
				else if(_sampleRate == 0)
				{
					_sampleRate = _next.SampleRate;
				}
			}
			return _next;
		}

		/// <summary>
		/// The next frame, or null where the data ends or an ID3v1 tag starts.
		/// </summary>
		private static Mp3Frame ReadFrame(Stream stream, bool atStart)
		{
			byte[] header = new byte[4];
			int read = ReadFully(stream, header, 0, 4);

			if(atStart && read == 4 && header[0] == 'I' && header[1] == 'D' && header[2] == '3')
			{
				// ID3v2: "ID3", version (2), flags (1), size (4 bytes of 7 bits), then a footer
				// of 10 bytes when flag bit 4 is set.
				byte[] rest = new byte[6];
				if(ReadFully(stream, rest, 0, 6) < 6)
				{
					throw new EndOfStreamException("Truncated ID3v2 tag");
				}
				long size = (rest[2] << 21) | (rest[3] << 14) | (rest[4] << 7) | rest[5];
				if((rest[1] & 0x10) != 0)
				{
					size += 10;
				}
				Skip(stream, size);

				read = ReadFully(stream, header, 0, 4);
			}

			if(read == 0)
			{
				return null;
			}
			if(read >= 3 && header[0] == 'T' && header[1] == 'A' && header[2] == 'G')
			{
				return null;
			}
			if(read < 4)
			{
				throw new EndOfStreamException("Truncated MP3 frame header");
			}

			Mp3Frame frame = new Mp3Frame(header);

			byte[] data = new byte[frame.FrameLength];
			Array.Copy(header, 0, data, 0, 4);
			if(ReadFully(stream, data, 4, data.Length - 4) < data.Length - 4)
			{
				throw new EndOfStreamException("Truncated MP3 frame");
			}

			frame.Data = data;
			return frame;
		}

		private static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while(total < count)
			{
				int n = stream.Read(buffer, offset + total, count - total);
				if(n <= 0)
				{
					break;
				}
				total += n;
			}
			return total;
		}

		private static void Skip(Stream stream, long count)
		{
			byte[] buffer = new byte[4096];
			while(count > 0)
			{
				int n = stream.Read(buffer, 0, (int)Math.Min(count, buffer.Length));
				if(n <= 0)
				{
					throw new EndOfStreamException("Truncated ID3v2 tag");
				}
				count -= n;
			}
		}

		private static SoundRate ToSoundRate(int sampleRate)
		{
			switch(sampleRate)
			{
				case 11025:
					return SoundRate.Rate11025;
				case 22050:
					return SoundRate.Rate22050;
				case 44100:
					return SoundRate.Rate44100;
				default:
					throw new Exception("MP3 sampling rate " + sampleRate + " Hz cannot be streamed in SWF; 11025, 22050 or 44100 Hz is needed");
			}
		}
	}
}
