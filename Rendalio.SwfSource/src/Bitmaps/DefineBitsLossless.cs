/*
 * Tag 20 holding a character ID followed by LosslessBitmapData; DefineBitsLossless2 reuses it
 * under another ID, and the data checks for that type to store palette alpha.
 */
using Rendalio.SwfSource.Tags.Bitmaps;

namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public class DefineBitsLossless : DefineBits
	{
		private LosslessBitmapData _data;
	
		public DefineBitsLossless(): base(20)
		{
			this.AutoCalcLength = true;
		}

		/// <summary>
		/// Sets AutoCalcLength too, so subclasses built through this constructor keep it.
		/// </summary>
		protected DefineBitsLossless(ushort tagID): base(tagID)
		{
			this.AutoCalcLength = true;
		}

		public LosslessBitmapData Data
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
			_data = new LosslessBitmapData();
			stream.Read(_data);
		}
	}
}
