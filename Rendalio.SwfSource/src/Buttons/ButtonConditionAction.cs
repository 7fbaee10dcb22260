/*
 * One condition-and-actions block of a DefineButton2: transition flags, a key code and a list of
 * actions. Write builds the whole block in a private buffer so it can prefix it with its byte
 * length. Read skips that length and hands the rest to ActionReader, whose ActionRead events
 * append each action to Actions.
 */
using System;
using System.IO;

using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;

namespace Rendalio.SwfSource.Tags.Buttons
{
	public class ButtonConditionAction : IBitStreamWriteable, IBitStreamReadable
	{
		private ActionRecordCollection _actions = new ActionRecordCollection();
		private ButtonActionConditions _conditions;
		private char _keyPress = '\0';

		public ButtonConditionAction()
		{}

		public ButtonActionConditions Conditions
		{
			get { return _conditions; }
			set { _conditions = value; }
		}

		public char KeyPress
		{
			get { return _keyPress; }
			set { _keyPress = value; }
		}

		public ActionRecordCollection Actions
		{
			get { return _actions; }
		}

		#region IBitStreamWriteable Members

		public void Write(BitStreamWriter writer)
		{
			// Buffered separately because the 16-bit size must be written before the bytes it
			// counts.
			MemoryStream ms = new MemoryStream();
			BitStreamWriter w = new BitStreamWriter(ms);

			w.Write((_conditions & ButtonActionConditions.IdleToOverDown) != 0);
			w.Write((_conditions & ButtonActionConditions.OutDownToIdle) != 0);
			w.Write((_conditions & ButtonActionConditions.OutDownToOverDown) != 0);
			w.Write((_conditions & ButtonActionConditions.OverOutToOutDown) != 0);
			w.Write((_conditions & ButtonActionConditions.OverDownToOverUp) != 0);
			w.Write((_conditions & ButtonActionConditions.OverUpToOverDown) != 0);
			w.Write((_conditions & ButtonActionConditions.OverUpToIdle) != 0);
			w.Write((_conditions & ButtonActionConditions.IdleToOverUp) != 0);
			// Only 7 bits of the key code are stored, so KeyPress is limited to values 0 through
			// 127.
			w.WriteBits((uint)_keyPress, 7);
			w.Write((_conditions & ButtonActionConditions.OverDownToIdle) != 0);
			
			foreach(ActionRecord r in this.Actions)
				w.Write(r);
			
			// Last action
			w.Write((byte)0);
			
			w.Flush();
			
			// The size counts this word, the flags, actions and end byte, e.g. no actions gives
			// 5; the last block of a DefineButton2 has 0 instead.
			DefineButton2 button = writer.Context["tag"] as DefineButton2;
			bool last = button != null && button.Actions.IndexOf(this) == button.Actions.Count - 1;
			writer.Write((ushort)(last ? 0 : ms.Position + 2));
			writer.Flush();

			byte[] data = ms.ToArray();
			writer.Stream.Write(data, 0, data.Length);
		}

		#endregion

		#region IBitStreamReadable Members

		public void Read(BitStreamReader reader)
		{
			// Action conditions bytecode length, N/A while playing
			reader.ReadWord();
			
			// Flags are ORed into Conditions, so they add to any set before Read.
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.IdleToOverDown;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OutDownToIdle;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OutDownToOverDown;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OverOutToOutDown;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OverDownToOverUp;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OverUpToOverDown;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OverUpToIdle;
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.IdleToOverUp;
			
			_keyPress = (char)reader.ReadBits(7);
			
			if(reader.ReadBit()) _conditions |= ButtonActionConditions.OverDownToIdle;

			// The flags and key code fill exactly 16 bits, so actions start on a byte boundary.
			reader.Align();

			ActionReader r = new ActionReader();
			r.ActionRead += new ActionReadEventHandler(this.actionReader_ActionRead);
			
			r.Read(reader);
		}

		private void actionReader_ActionRead(object sender, ActionReadEventArgs e)
		{
			this.Actions.Add(e.Action);
		}

		#endregion
	}
}
