/*
 * Two actions that carry blocks. IfActionRecord writes its nested actions inline after a branch
 * offset sized to skip them. TryActionRecord writes flag bits and three block sizes, then the try,
 * catch and finally blocks, each held in an ActionBlock.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public class IfActionRecord : ActionRecord, IActionContainer
	{
		private ActionRecordCollection _actions = new ActionRecordCollection();

		public IfActionRecord() : base(ActionCode.If)
		{
		}

		public ActionRecordCollection Actions
		{
			get { return _actions; }
		}

		/// <summary>
		/// The record is written by hand as the code byte, a length of 2 and an offset of Length
		/// minus 2, which is the byte size of the nested actions. With two one-byte actions, Length
		/// is 4 and the offset is 2, landing just past them.
		/// </summary>
		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)ActionCode.If);
			writer.Write((ushort)2);
			writer.Write((ushort)(Length - 2));

			WriteContent(writer);
		}

		protected override void ReadContent(BitStreamReader reader)
		{
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
			foreach(ActionRecord ar in _actions)
			{
				writer.Write(ar);
			}
		}

		public override ushort Length
		{
			get
			{
				ushort len = 2;
				foreach(ActionRecord ar in _actions)
				{
					len += ar.Length;
					len += ActionRecord.GetHeaderLength(ar.Code);
				}
				return len;
			}
		}
	}

	public class TryActionRecord : ActionRecord
	{
		private CatchType _catchType;
		private string _variable;
		private byte _register;

		/// <summary>
		/// Catch and finally blocks start as null, and WriteContent and Length read their Actions,
		/// so both must be assigned before either is used.
		/// </summary>
		private ActionBlock _catchBlock;
		private ActionBlock _finallyBlock;
		private ActionBlock _tryBlock = new ActionBlock();

		public TryActionRecord() : base(ActionCode.Try)
		{
		}

		public CatchType CatchType
		{
			get { return _catchType; }
			set { _catchType = value; }
		}

		public string Variable
		{
			get { return _variable; }
			set { _variable = value; }
		}

		public byte Register
		{
			get { return _register; }
			set { _register = value; }
		}

		public ActionBlock TryBlock
		{
			get { return _tryBlock; }
			set { _tryBlock = value; }
		}

		public ActionBlock CatchBlock
		{
			get { return _catchBlock; }
			set { _catchBlock = value; }
		}

		public ActionBlock FinallyBlock
		{
			get { return _finallyBlock; }
			set { _finallyBlock = value; }
		}


		/// <summary>
		/// The declared length covers the flags, the three block sizes and the catch name or
		/// register; the blocks follow the record, as a function body follows DefineFunction.
		/// </summary>
		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)Code);
			writer.Write((ushort)(Length - _tryBlock.Length - _catchBlock.Length - _finallyBlock.Length));
			WriteContent(writer);
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
			// Five zero padding bits come before three flags: catch into a register, finally block
			// present and catch block present. The base of 7 in Length counts these and the
			// three 16-bit block sizes.
			writer.WriteBits(0, 5);

			writer.Write(this.CatchType == CatchType.Register);

			writer.Write(_finallyBlock.Actions.Count > 0);
			writer.Write(_catchBlock.Actions.Count > 0);
			
			writer.Write(_tryBlock.Length);
			writer.Write(_catchBlock.Length);
			writer.Write(_finallyBlock.Length);

			if(_catchBlock.Actions.Count > 0)
			{
				if(_catchType == CatchType.Register)
				{
					writer.Write(_register);
				}
				else if(_variable != null)
				{
					foreach(char c in _variable)
						writer.Write((byte)c);
					writer.Write((byte)0);
				}
			}

			writer.Write(_tryBlock);
			if(_catchBlock.Actions.Count > 0)
				writer.Write(_catchBlock);
			
			if(_finallyBlock.Actions.Count > 0)
				writer.Write(_finallyBlock);
		}

		public override ushort Length
		{
			get
			{
				ushort len = 7;

				foreach(ActionRecord ar in _tryBlock.Actions)
				{
					len += ar.Length;
					len += ActionRecord.GetHeaderLength(ar.Code);
				}
				foreach(ActionRecord ar in _catchBlock.Actions)
				{
					len += ar.Length;
					len += ActionRecord.GetHeaderLength(ar.Code);
				}
				foreach(ActionRecord ar in _finallyBlock.Actions)
				{
					len += ar.Length;
					len += ActionRecord.GetHeaderLength(ar.Code);
				}
				
				if(_catchBlock.Actions.Count > 0)
				{
					if(_catchType == CatchType.Register)
					{
						len += 1;
					}
					else
					{
						if(_variable != null)
						{
							len += (ushort)(_variable.Length + 1);
						}
					}
				}
				return len;
			}
		}

		protected override void ReadContent(BitStreamReader reader)
		{
		}
	}
}
