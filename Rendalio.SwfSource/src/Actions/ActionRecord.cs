/*
 * Base of every action record. Codes of 0x80 and above carry a 16-bit length after the code byte,
 * followed by a payload; lower codes are the code byte alone.
 */
using System;
using System.IO;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for ActionRecord.
	/// </summary>
	public abstract class ActionRecord : IBitStreamWriteable, IBitStreamReadable
	{
		private ActionCode _code;
		private ushort _length;

		#region Static Members

		public static ushort GetHeaderLength(ActionCode code)
		{
			if((int)code >= 0x80)
			{
				return 3; // 1 + Length (2 bytes)
			}
			else
			{
				return 1;
			}
		}
		#endregion

		protected ActionRecord(ActionCode code)
		{
			_code = code;
		}

		protected ActionRecord(ActionCode code, ushort length)
		{
			_code = code;
			_length = length;
		}

		public ActionCode Code
		{
			get { return _code; }
		}

		public virtual ushort Length
		{
			get { return _length; }
		}

		public virtual void Write(BitStreamWriter writer)
		{
			writer.Write((byte)_code);
			if((int)_code >= 0x80)
			{
				writer.Write(Length);
				
				// After writing, the number of bytes produced must equal Length; otherwise an
				// exception reports the count actually written.
				int actualStart = (int)writer.Stream.Position;
				WriteContent(writer);
				if(actualStart + this.Length != writer.Stream.Position)
					throw new Exception("Invalid length, length should be: " + (writer.Stream.Position - actualStart));
			}
		}

		protected abstract void WriteContent(BitStreamWriter writer);

		/// <summary>
		/// Expects the code byte to be consumed already, as ActionReader does. The header length
		/// read here becomes the base Length that subclasses use to bound their payload.
		/// </summary>
		public void Read(BitStreamReader reader)
		{
			if((int)_code >= 0x80)
			{
				_length = reader.ReadWord();
			}
			ReadContent(reader);
		}

		protected abstract void ReadContent(BitStreamReader reader);
	}
}
