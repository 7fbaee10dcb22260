/*
 * Sprite character tag with its own tag list. Write emits the ID, a frame count derived from the
 * ShowFrame tags, each child tag and a closing End tag. Read parses the same stream with a nested
 * SwfReader whose TagRead events fill the list.
 */
namespace Rendalio.SwfSource.Tags.Movie
{
	/// <summary>
	/// Sprites: looks a bit like a mini-movie
	/// </summary>
	public class DefineSprite : TagBase, ICharacter
	{
		private ushort		_characterID;

		private TagCollection	_tags = new TagCollection();

		public DefineSprite() : base(Codes.DefineSprite)
		{
			AutoCalcLength = true;
		}

		public ushort CharacterID
		{
			get{return _characterID;}
			set{_characterID = value;}
		}

		public TagCollection Tags
		{
			get{return _tags;}
		}

		protected int GetFrameCount()
		{
			int count = 0;
			// Each ShowFrame tag counts as one frame, so three of them give a count of 3.
			foreach(TagBase t in _tags)
				if(t is Display.ShowFrame)
					++count;
		
			return count;
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			// need to precalc framecount
			ushort framecount = (ushort)GetFrameCount();
			
			stream.Write(_characterID);
			stream.Write(framecount);

			foreach(TagBase t in _tags)
			{
				// Style records read Context["tag"] to pick a color format, so it must name the
				// child being written.
				stream.Context["tag"] = t;
				stream.Write(t);
			}

			// write end tag
			stream.Write(new Tags.Control.End());

			stream.Context["tag"] = this;
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			// read sprite header information
			this._characterID = stream.ReadWord();
			// The stored frame count is skipped; Write recomputes it.
			stream.ReadWord();

			SwfReader reader = new SwfReader();
			reader.TagRead += new TagReadEventHandler(reader_TagRead);
			reader.Read(stream, true);

			stream.Context["tag"] = this;
		}

		private void reader_TagRead(object sender, TagReadEventArgs e)
		{
			this._tags.Add(e.Tag);
		}
	}
}
