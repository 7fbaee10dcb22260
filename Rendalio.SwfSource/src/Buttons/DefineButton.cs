/*
 * Tag 7: a character ID, a zero-terminated list of ButtonRecord entries, then a list of actions.
 * Write emits both lists, each followed by a zero byte. Read stops the records at a zero byte
 * found by peeking, then lets ActionReader parse the actions, whose ActionRead events fill
 * Actions.
 */
using System;

using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Buttons;

namespace Rendalio.SwfSource.Tags.Buttons
{
	/// <summary>
	/// Defines a rectangular button.
	/// </summary>
	public class DefineButton : TagBase, ICharacter, Rendalio.SwfSource.Tags.Actions.IActionContainer
	{
		private Rendalio.SwfSource.Tags.Buttons.ButtonRecordCollection _records = new ButtonRecordCollection();
		private Rendalio.SwfSource.Tags.Actions.ActionRecordCollection _actions = new ActionRecordCollection();
		private ushort _characterID;

		/// <summary>
		/// Initializes a new instance of the DefineButton class.
		/// </summary>
		public DefineButton(): base(7)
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
		/// Provides a strongly typed list of ButtonRecord objects.
		/// </summary>
		public ButtonRecordCollection Records
		{
			get { return _records; }
		}

		/// <summary>
		/// Provides a strongly typed list of ActionRecord objects.
		/// </summary>
		public ActionRecordCollection Actions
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
			
			// Each record checks the stream context tag to decide on a colour transform; outside
			// DefineButton2 none is written.
			foreach(ButtonRecord r in _records)
				stream.Write(r);

			// This is the "end" flag
			stream.Write((byte)0);
			
			foreach(ActionRecord r in _actions)
				stream.Write(r);
			
			// This is the "end" flag.
			stream.Write((byte)0);
		}

		/// <summary>
		/// Reads the contents of the button.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		protected override void ReadContent(BitStreamReader stream)
		{
			_characterID = stream.ReadWord();

			while(true)
			{
				// Peeking leaves the byte in place, so a non-zero value is read again as the first
				// byte of the record.
				byte nextByte = stream.Peek();
				
				if(nextByte == 0)
					break;
					
				ButtonRecord r = new ButtonRecord();
				stream.Read(r);
				
				_records.Add(r);
			}
			
			// Read the zero.
			stream.ReadByte();
			
			// Records and actions are appended to the existing lists, so reading into a used
			// instance adds to them.
			ActionReader ar = new ActionReader();
			ar.ActionRead += new Rendalio.SwfSource.Tags.Actions.ActionReadEventHandler(this.actionReader_ActionRead);
			ar.Read(stream);
		}

		private void actionReader_ActionRead(object sender, Rendalio.SwfSource.Tags.Actions.ActionReadEventArgs e)
		{
			_actions.Add(e.Action);
		}
	}
}
