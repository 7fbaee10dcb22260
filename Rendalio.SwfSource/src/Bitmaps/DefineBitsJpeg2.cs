/*
 * Tag 21 holding a character ID followed by JpegBitmapData, which picks its layout from the tag in
 * the stream context.
 */
namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public class DefineBitsJpeg2 : DefineBitsJpeg
	{
		private JpegBitmapData _data;
	
		public DefineBitsJpeg2(): base(21)
		{}

		/// <summary>
		/// Lets DefineBitsJpeg3 reuse this layout under its own tag ID.
		/// </summary>
		protected DefineBitsJpeg2(ushort tagID): base(tagID)
		{
		}

		public JpegBitmapData Data
		{
			get { return _data; }
			set { _data = value; }
		}
		
		protected override void WriteContent(Rendalio.SwfSource.BitStreamWriter stream)
		{
			stream.Write(this.CharacterID);
			stream.Write(_data);
		}

		protected override void ReadContent(Rendalio.SwfSource.BitStreamReader stream)
		{
			this.CharacterID = stream.ReadWord();
			_data = new JpegBitmapData();
			stream.Read(_data);
		}
	}
}
