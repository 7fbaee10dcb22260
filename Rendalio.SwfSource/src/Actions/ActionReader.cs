/*
 * Decodes a run of actions that ends at a zero code byte, which is consumed. DefineFunction and
 * DefineFunction2 get their own record types, other codes below 0x80 become simple records and the
 * rest become complex ones. Each record is read and then passed to ActionRead subscribers, and it
 * is dropped when there are none.
 */
using System;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for ActionReadEventArgs.
	/// </summary>
	public class ActionReadEventArgs
	{
		private ActionRecord _action;
		
		public ActionRecord Action
		{
			get { return _action; }
			set { _action = value; }
		}
	}

	/// <summary>
	/// Summary description for ActionReader.
	/// </summary>
	public class ActionReader
	{
		public ActionReader()
		{
		}

		public void Read(BitStreamReader reader)
		{
			ActionCode _code;
			while((_code = (ActionCode)reader.ReadByte()) != 0)
			{
				ActionRecord	record;
				if(_code == ActionCode.DefineFunction)
				{
					record = new DefineFunctionActionRecord();
				}
				else if(_code == ActionCode.DefineFunction2)
				{
					record = new DefineFunction2ActionRecord();
				}
				else if((int)_code < 0x80)
				{
					record = new SimpleActionRecord(_code);
				}
				else
				{
					record = new ComplexActionRecord(_code);
				}
				
				reader.Read(record);
				if(ActionRead != null)
				{
					ActionReadEventArgs ev = new ActionReadEventArgs();
					ev.Action = record;
					ActionRead(this, ev);
				}
			}
		}

		public event ActionReadEventHandler	ActionRead;
	}
}
