/*
 * Tag 34, a button whose actions are ButtonConditionAction blocks with transition conditions.
 * WriteContent emits the ID and then a byte holding 7 zero bits and the TrackAsMenu flag. It then
 * writes the record list through a side buffer so its size can come first, a zero end byte, and
 * each condition block with its own length prefix. ReadContent reads them back.
 */
using System.IO;

using Rendalio.SwfSource.Tags.Buttons;

namespace Rendalio.SwfSource.Tags.Buttons
{
	/// <summary>
	/// Defines a shaped button.
	/// </summary>
	public class DefineButton2 : TagBase, ICharacter
	{
		private Rendalio.SwfSource.Tags.Buttons.ButtonRecordCollection _records = new ButtonRecordCollection();
		private Rendalio.SwfSource.Tags.Buttons.ButtonConditionActionCollection _actions = new ButtonConditionActionCollection();
		
		private ushort _characterID;
		private bool _trackAsMenu;
		
		/// <summary>
		/// Initializes a new instance of the DefineButton2 class.
		/// </summary>
		public DefineButton2(): base(34)
		{
			this.AutoCalcLength = true;
		}

		/// <summary>
		/// Gets or sets the character ID.
		/// </summary>
		public ushort CharacterID
		{
			get { return _characterID; }
			set { _characterID = value; }
		}

		/// <summary>
		/// Gets or sets whether the button should be tracked as menu.
		/// </summary>
		public bool TrackAsMenu
		{
			get { return _trackAsMenu; }
			set { _trackAsMenu = value; }
		}

		/// <summary>
		/// Provides a strongly typed collection of ButtonRecord objects.
		/// </summary>
		public ButtonRecordCollection Records
		{
			get { return _records; }
		}

		/// <summary>
		/// Provides a strongly typed collection of ButtonConditionAction objects.
		/// </summary>
		public ButtonConditionActionCollection Actions
		{
			get { return _actions; }
		}

		/// <summary>
		/// Writes the contents of the button.
		/// </summary>
		/// <param name="stream">The stream to write.</param>
		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_characterID);
			stream.WriteBits(0, 7);
			stream.Write(_trackAsMenu);

			// Records go to a separate writer so their byte count is known before they are copied
			// out.
			MemoryStream ms = new MemoryStream();
			BitStreamWriter w = new BitStreamWriter(ms);
			// The records look at the context tag for their colour transforms.
			stream.CopyContext(w);
			
			foreach(ButtonRecord r in _records)
				w.Write(r);
			
			w.Flush();
			// The offset to the first condition block counts itself and the end byte, e.g. two
			// 12-byte records give 27; it is 0 when there is no block.
			stream.Write((ushort)(_actions.Count == 0 ? 0 : ms.Position+3));
			stream.Flush();
			
			byte[] data = ms.ToArray();
			stream.Stream.Write(data, 0, data.Length);
			stream.Write((byte)0);

			foreach(ButtonConditionAction a in _actions)
				stream.Write((IBitStreamWriteable)a);
		}

		/// <summary>
		/// Reads the contents of the button in the order WriteContent writes them.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		protected override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();
			stream.ReadBits(7);
			_trackAsMenu = stream.ReadBit();
			ushort actionOffset = stream.ReadWord();

			while(stream.Peek() != 0)
			{
				ButtonRecord r = new ButtonRecord();
				stream.Read(r);
				_records.Add(r);
			}
			stream.ReadByte();

			// The condition blocks run to the end of the tag.
			while(actionOffset != 0 && stream.Stream.Position < stream.Stream.Length)
			{
				ButtonConditionAction a = new ButtonConditionAction();
				stream.Read(a);
				_actions.Add(a);
			}
		}
	}
}
