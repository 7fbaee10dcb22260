/*
 * Models function-definition actions that carry a name, parameter names and a nested body of
 * action records. Write emits the code byte and a declared length, then WriteContent emits the
 * fields and the body. ReadContent clears existing state before parsing the same fields, and an
 * ActionReader appends each decoded body record to Actions through its ActionRead event. The
 * second variant adds a register count, a 16-bit flags field and a register byte per parameter,
 * kept in ParameterRegisters.
 */
using System;
using System.IO;
using System.Collections.Specialized;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for DefineFunctionActionRecord.
	/// </summary>
	public class DefineFunctionActionRecord : ActionRecord, IActionContainer
	{		
		private string _functionName;
		private StringCollection _parameterNames = new StringCollection();

		private ActionRecordCollection _actions = new ActionRecordCollection();

		public DefineFunctionActionRecord() : base(ActionCode.DefineFunction)
		{
		}

		/// <summary>
		/// StringCollection.AddRange throws ArgumentNullException on null, so a function without
		/// parameters needs an empty array.
		/// </summary>
		public DefineFunctionActionRecord(string functionName, string[] parameterNames) : base(ActionCode.DefineFunction)
		{
			_functionName = functionName;
			_parameterNames.AddRange(parameterNames);
		}

		protected DefineFunctionActionRecord(ActionCode code, string functionName, string[] parameterNames) : base (code)
		{
			_functionName = functionName;
			_parameterNames.AddRange(parameterNames);
		}

		public string FunctionName
		{
			get { return _functionName; }
			set { _functionName = value; }
		}

		public StringCollection ParameterNames
		{
			get { return _parameterNames; }
		}

		public ActionRecordCollection Actions
		{
			get { return _actions; }
		}

		/// <summary>
		/// The declared length covers only the fields ahead of the body: each name plus one
		/// terminator byte, and four bytes for the parameter-count and code-size words. Name "f"
		/// with parameters "a" and "bc" gives 2 + 2 + 3 + 4 = 11.
		/// </summary>
		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)Code);
			ushort	length = 0;
			length += (ushort)(_functionName.Length + 1);
			foreach(string parameterName in _parameterNames)
			{
				length += (ushort)(parameterName.Length + 1);
			}
			length += 4; // Two other words

			writer.Write(length);

			WriteContent(writer);
		}

		public override ushort Length
		{
			get
			{
				MemoryStream stream = new MemoryStream();
				BitStreamWriter writer = new BitStreamWriter(stream);
				WriteContent(writer);

				writer.Align();
				return (ushort)stream.Position;
			}
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
			writer.Write(_functionName);
			writer.Write((ushort)_parameterNames.Count);
			foreach(string parameterName in _parameterNames)
				writer.Write(parameterName);

			ushort	codeLength = 0;
			{
				// The body goes into its own buffer first so that its byte count can be written
				// before it. The main writer is aligned and flushed before the raw bytes go
				// straight to its stream, so nothing the writer still holds lands after them.
				MemoryStream	baoStream = new MemoryStream();
				BitStreamWriter	baoWriter = new BitStreamWriter(baoStream);

				foreach(ActionRecord ar in _actions)
				{
					baoWriter.Write(ar);
				}
				baoWriter.Flush();
				{
					byte[] buff = baoStream.ToArray();
				
					codeLength = (ushort)buff.Length;
					writer.Write(codeLength);
					writer.Align();
					writer.Flush();
					writer.Stream.Write(buff, 0, buff.Length);
				}
			}
		}

		protected override void ReadContent(BitStreamReader reader)
		{
			_parameterNames.Clear();
			_actions.Clear();

			_functionName = reader.ReadString();

			for(int parameterCount = reader.ReadWord(), n = 0; n < parameterCount; n++)
			{
				_parameterNames.Add(reader.ReadString());
			}
			ushort codeLength = reader.ReadWord();

			// The body is the next codeLength bytes, with no end byte of its own; it is read
			// with a zero byte after it, where ActionReader stops, and each record reaches
			// Actions through the handler below.
			byte[] body = new byte[codeLength + 1];
			reader.Stream.Read(body, 0, codeLength);
			ActionReader actionReader = new ActionReader();
			actionReader.ActionRead += new ActionReadEventHandler(reader_ActionRead);
			actionReader.Read(new BitStreamReader(new MemoryStream(body)));
		}

		private void reader_ActionRead(object sender, ActionReadEventArgs e)
		{
			this.Actions.Add(e.Action);
		}
	}

	#region DefineFunction2

	/// <summary>
	/// Summary description for DefineFunction2ActionRecord.
	/// </summary>
	public class DefineFunction2ActionRecord : DefineFunctionActionRecord
	{		
		private byte _registerCount;
		private DefineFunctionFlags _flags;
		/// <summary>
		/// Register numbers keyed by parameter name and stored as boxed int; a name without a
		/// register is absent from the map.
		/// </summary>
		private System.Collections.IDictionary _parameterRegisters = new System.Collections.Hashtable();

		public DefineFunction2ActionRecord() : base(ActionCode.DefineFunction2, null, new string[] {})
		{
		}

		public DefineFunction2ActionRecord(string functionName, string[] parameterNames) : base(ActionCode.DefineFunction2, functionName, parameterNames)
		{
		}

		public byte RegisterCount
		{
			get { return _registerCount; }
			set { _registerCount = value; }
		}

		public DefineFunctionFlags Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}

		public System.Collections.IDictionary ParameterRegisters
		{
			get { return _parameterRegisters; }
		}

		public override ushort Length
		{
			get
			{
				ushort length = 0;
				foreach(ActionRecord ar in this.Actions)
				{
					length += ar.Length;
					length += GetHeaderLength(ar.Code);
				}
				
				length += (ushort)(FunctionName.Length + 1);
				foreach(string parameterName in ParameterNames)
				{
					length += (ushort)(parameterName.Length + 1);
					length += 1; // Parameter registers byte
				}
				length += 8;

				return length;
			}
		}

		/// <summary>
		/// Each name counts with its terminator, and each parameter also with its register byte.
		/// Seven fixed bytes are added for the parameter-count word, register-count byte, flags
		/// word and code-size word. Name "f" with parameter "x" gives 2 + 3 + 7 = 12.
		/// </summary>
		public override void Write(BitStreamWriter writer)
		{
			writer.Write((byte)Code);
			ushort	length = 0;
			length += (ushort)(FunctionName.Length + 1);
			foreach(string parameterName in ParameterNames) length += (ushort)(parameterName.Length + 1 + 1);
			length += 7;
			writer.Write(length);

			WriteContent(writer);
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
			writer.Write(FunctionName);
			writer.Write((ushort)ParameterNames.Count);

			writer.Write(_registerCount);
			writer.WriteBits((uint)((ushort)_flags), 16);
			foreach(string parameterName in ParameterNames)
			{
				// Map values must be boxed int, because the unboxing cast throws
				// InvalidCastException otherwise; an unmapped name gets register 0.
				if(this._parameterRegisters[parameterName] != null)
				{
					writer.Write((byte)(int)this._parameterRegisters[parameterName]);
				}
				else
				{
					writer.Write((byte)0);
				}

				writer.Write(parameterName);
			}
			
			// Starts at 1 to count the zero end byte written after the body, so one simple action
			// gives 2.
			ushort	length = 1;

			foreach(ActionRecord ar in this.Actions)
			{
				length += ar.Length;
				length += GetHeaderLength(ar.Code);
			}

			writer.Write(length);

			foreach(ActionRecord ar in this.Actions)
			{
				writer.Write(ar);
			}

			writer.Write((byte)0);
		}
		protected override void ReadContent(BitStreamReader reader)
		{
			_parameterRegisters.Clear();
			ParameterNames.Clear();
			this.Actions.Clear();

			FunctionName = reader.ReadString();

			int parameterCount = reader.ReadWord();
			_registerCount = reader.ReadByte();
			_flags = (DefineFunctionFlags)reader.ReadBits(16);

			for(int n = 0; n < parameterCount; n++)
			{
				byte parameterRegister = reader.ReadByte();
				string parameterName = reader.ReadString();
				// Register 0 is not stored, so such a parameter reads back as unmapped and is
				// written again as 0.
				if(parameterRegister != 0)
				{
					_parameterRegisters[parameterName] = (int)parameterRegister;
				}

				ParameterNames.Add(parameterName);
			}
			ushort codeLength = reader.ReadWord();

			// As for DefineFunction, the body is the next codeLength bytes.
			byte[] body = new byte[codeLength + 1];
			reader.Stream.Read(body, 0, codeLength);
			ActionReader actionReader = new ActionReader();
			actionReader.ActionRead += new ActionReadEventHandler(reader_ActionRead);
			actionReader.Read(new BitStreamReader(new MemoryStream(body)));
		}

		private void reader_ActionRead(object sender, ActionReadEventArgs e)
		{
			this.Actions.Add(e.Action);
		}
	}

	#endregion
}
