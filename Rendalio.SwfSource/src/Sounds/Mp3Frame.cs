/*
 * One MPEG audio layer III frame: its bytes, header included, and what its 4-byte header says.
 * The header is 11 sync bits, version (2), layer (2), protection (1), bitrate index (4), sampling
 * rate index (2), padding (1), private (1), channel mode (2) and then flags not needed here. A
 * frame holds 1152 samples in MPEG-1 and 576 in MPEG-2 and 2.5; its length in bytes is
 * 144 (MPEG-1) or 72 (MPEG-2, 2.5) times the bitrate divided by the sampling rate, plus padding.
 */
using System;

namespace Rendalio.SwfSource.Tags.Sounds
{
	public class Mp3Frame
	{
		// Bitrates in kbit/s by bitrate index; index 0 (free format) and 15 are not usable.
		private static readonly int[] Mpeg1Bitrates = {0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320};
		private static readonly int[] Mpeg2Bitrates = {0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160};
		// Sampling rates by rate index, for MPEG-1, MPEG-2 and MPEG-2.5.
		private static readonly int[] Mpeg1Rates = {44100, 48000, 32000};
		private static readonly int[] Mpeg2Rates = {22050, 24000, 16000};
		private static readonly int[] Mpeg25Rates = {11025, 12000, 8000};

		private byte[] _data;
		private int _bitrate;
		private int _sampleRate;
		private bool _padding;
		private bool _stereo;
		private int _frameLength;
		private int _samplesPerFrame;

		public Mp3Frame()
		{
		}

		internal Mp3Frame(byte[] header)
		{
			ReadHeader(header);
		}

		/// <summary>
		/// The whole frame, header included. Setting it reads the header and checks that the
		/// data is as long as the header says.
		/// </summary>
		public byte[] Data
		{
			get {return _data;}
			set
			{
				ReadHeader(value);
				if(value.Length != _frameLength)
				{
					throw new Exception("MP3 frame data is " + value.Length + " bytes, its header gives " + _frameLength);
				}
				_data = value;
			}
		}

		/// <summary>
		/// Bitrate in kbit/s.
		/// </summary>
		public int Bitrate
		{
			get {return _bitrate;}
		}

		/// <summary>
		/// Sampling rate in Hz.
		/// </summary>
		public int SampleRate
		{
			get {return _sampleRate;}
		}

		public bool Padding
		{
			get {return _padding;}
		}

		/// <summary>
		/// False only for the single channel mode; stereo, joint stereo and dual channel are two
		/// channels.
		/// </summary>
		public bool Stereo
		{
			get {return _stereo;}
		}

		/// <summary>
		/// Length of the frame in bytes, header included.
		/// </summary>
		public int FrameLength
		{
			get {return _frameLength;}
		}

		/// <summary>
		/// Samples per channel the frame decodes to.
		/// </summary>
		public int SamplesPerFrame
		{
			get {return _samplesPerFrame;}
		}

		private void ReadHeader(byte[] header)
		{
			if(header == null || header.Length < 4)
			{
				throw new Exception("MP3 frame header is shorter than 4 bytes");
			}

			if(header[0] != 0xFF || (header[1] & 0xE0) != 0xE0)
			{
				throw new Exception(String.Format("Invalid MP3 frame sync {0:X2}{1:X2}", header[0], header[1]));
			}

			// 0 = MPEG-2.5, 1 = reserved, 2 = MPEG-2, 3 = MPEG-1
			int version = (header[1] >> 3) & 0x03;
			// 1 = layer III, 2 = layer II, 3 = layer I, 0 = reserved
			int layer = (header[1] >> 1) & 0x03;
			int bitrateIndex = header[2] >> 4;
			int rateIndex = (header[2] >> 2) & 0x03;

			if(version == 1)
			{
				throw new Exception("Invalid MPEG audio version in MP3 frame header");
			}
			if(layer != 1)
			{
				throw new Exception("MPEG audio frame is not layer III");
			}
			if(bitrateIndex == 0)
			{
				throw new Exception("Free-format MP3 frames are not supported");
			}
			if(bitrateIndex == 15)
			{
				throw new Exception("Invalid bitrate index in MP3 frame header");
			}
			if(rateIndex == 3)
			{
				throw new Exception("Invalid sampling rate index in MP3 frame header");
			}

			int slotsPerFrame;
			if(version == 3)
			{
				_bitrate = Mpeg1Bitrates[bitrateIndex];
				_sampleRate = Mpeg1Rates[rateIndex];
				_samplesPerFrame = 1152;
				slotsPerFrame = 144;
			}
			else
			{
				_bitrate = Mpeg2Bitrates[bitrateIndex];
				_sampleRate = (version == 2) ? Mpeg2Rates[rateIndex] : Mpeg25Rates[rateIndex];
				_samplesPerFrame = 576;
				slotsPerFrame = 72;
			}

			_padding = ((header[2] >> 1) & 0x01) == 1;
			_stereo = (header[3] >> 6) != 3;
			_frameLength = slotsPerFrame * _bitrate * 1000 / _sampleRate + (_padding ? 1 : 0);
		}
	}
}
