namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for AudioData.
	/// </summary>
	public abstract class AudioData : IBitStreamWriteable
	{
		private Tags.Sounds.SoundFormat _format;
		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		public Tags.Sounds.SoundFormat Format
		{
			set { _format = value; }
			get { return _format; }
		}

		private Tags.Sounds.SoundBits _bits;
		/// <summary>
		/// Gets the number of bits per sample.
		/// </summary>
		public Tags.Sounds.SoundBits Bits
		{
			set { _bits = value; }
			get { return _bits; }
		}

		private bool _stereo;
		/// <summary>
		/// Gets the stereo.
		/// </summary>
		public bool Stereo
		{
			set { _stereo = value; }
			get { return _stereo; }
		}

		private Tags.Sounds.SoundRate _rate;
		/// <summary>
		/// Gets the sample rate.
		/// </summary>
		public Tags.Sounds.SoundRate Rate
		{
			set { _rate = value; }
			get { return _rate; }
		}

		public void Write(BitStreamWriter writer)
		{
			writer.WriteBits((byte)_format, 4);
			writer.WriteBits((byte)_rate, 2);
			writer.WriteBits((byte)_bits, 1);
			writer.Write(_stereo);

			this.WriteData(writer);
		}

		protected abstract void WriteData(BitStreamWriter writer);
	}
}
