/*
 * Bases of the bitmap character tags: every bitmap has a character ID that fill styles refer to.
 * The JPEG tags measure their length by writing their content.
 */
namespace Rendalio.SwfSource.Tags.Bitmaps
{
	public abstract class DefineBits : TagBase, ICharacter
	{
		private ushort _characterID;

		protected DefineBits(ushort tagID): base(tagID)
		{
		}

		public ushort CharacterID
		{
			get { return _characterID; }
			set { _characterID = value; }
		}
	}

	public abstract class DefineBitsJpeg : DefineBits
	{
		protected DefineBitsJpeg(ushort tagID): base(tagID)
		{
			this.AutoCalcLength = true;
		}
	}
}
