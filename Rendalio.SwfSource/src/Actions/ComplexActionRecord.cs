/*
 * Represents actions whose code carries a length and a payload, kept as an untyped parameter
 * array. Reading uses the header length set by ActionRecord.Read. Push and ConstantPool are parsed
 * separately, listed codes follow the static type table, and any other code becomes raw bytes.
 * Length and WriteContent walk the array and choose the byte layout from each value's runtime
 * type.
 */
using System;
using System.IO;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for ComplexActionRecord.
	/// </summary>
	public class ComplexActionRecord : ActionRecord
	{
		/// <summary>
		/// Parameter types for each code in payload order, used only when reading. For example,
		/// GetUrl is two strings and WaitForFrame is a 16-bit word then a byte.
		/// </summary>
		private static System.Collections.IDictionary _actionParameters;

		#region Static Constructor
		static ComplexActionRecord()
		{
			_actionParameters = new Hashtable();
			_actionParameters.Add(ActionCode.GotoFrame, new Type[] {typeof(ushort)});
			_actionParameters.Add(ActionCode.GetUrl, new Type[] {typeof(string), typeof(string)});
			_actionParameters.Add(ActionCode.WaitForFrame, new Type[] {typeof(ushort), typeof(byte)});
			_actionParameters.Add(ActionCode.SetTarget, new Type[] {typeof(string)});
			_actionParameters.Add(ActionCode.GotoLabel, new Type[] {typeof(string)});
			_actionParameters.Add(ActionCode.Jump, new Type[] {typeof(short)});
			_actionParameters.Add(ActionCode.If, new Type[] {typeof(short)});
			_actionParameters.Add(ActionCode.WaitForFrame2, new Type[] {typeof(byte)});
			_actionParameters.Add(ActionCode.StoreRegister, new Type[] {typeof(byte)});
		}
		#endregion // Static Constructor
		
		private object[]	_parameters;

		/// <summary>
		/// Leaves Parameters null until ReadContent fills it, so Length and WriteContent must not
		/// be used on such a record before it is read.
		/// </summary>
		public ComplexActionRecord(ActionCode code) : base(code)
		{
		}

		/// <summary>
		/// A null array becomes empty, which gives a zero-length payload.
		/// </summary>
		public ComplexActionRecord(ActionCode code, params object[] parameters) : base(code)
		{
			if((int)code < 0x80)
				throw new InvalidOperationException("Complex actions are only valid for action codes > 0x80");

			_parameters = parameters;
			if(_parameters == null) _parameters = new object[0];
		}

		public object[] Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}

		public override ushort Length
		{
			get
			{
				// Sums the byte size of each parameter by its runtime type. Booleans are counted
				// separately and add one byte for each eight or part of eight, so one to seven
				// booleans add one. The parameters ushort 5, string "ab" and true give 2 + 3 + 1 = 6.
				ushort length = 0;
				ushort remainingFlags = 0;
				foreach(object parameter in _parameters)
				{

					if(parameter is byte || parameter is sbyte)
					{
						length += 1;
					}
					else if(parameter is string)
					{
						length += (ushort)(1 + parameter.ToString().Length);
					}
					else if(parameter is ushort)
					{
						length += 2;
					}
					else if(parameter is short || parameter is OffsetMarker)
					{
						length += 2;
					}
					else if(parameter is uint)
					{
						length += 4;
					}
					else if(parameter is ulong)
					{
						length += 8;
					}
					else if(parameter is int)
					{
						length += 4;
					}
					else if(parameter is bool)
					{
						remainingFlags++;
					}
					else if(parameter is Enum)
					{
						length += 1;
					}
					else
					{
						throw new Exception("Invalid object type passed as action parameter");
					}
				}

				return (ushort)(length + ((remainingFlags + 7) >> 3));
			}
		}

		/// <summary>
		/// Writes parameters in array order using the same type tests as Length. An int goes out as
		/// four bytes and an enum as one byte, where Convert.ToByte throws OverflowException above
		/// 255.
		/// </summary>
		protected override void WriteContent(BitStreamWriter writer)
		{
			for(int n = 0; n < _parameters.Length; n++)
			{
				object parameter = _parameters[n];

				if(parameter is byte || parameter is sbyte)
				{
					writer.Write((byte)parameter);
				}
				else if(parameter is string)
				{
					writer.Write((string)parameter);
				}
				else if(parameter is ushort)
				{
					writer.Write((ushort)parameter);
				}
				else if(parameter is short)
				{
					writer.Write(BitOps.PackBits((short)parameter));
				}
				else if(parameter is OffsetMarker)
				{
					OffsetMarker	om = parameter as OffsetMarker;
					writer.Write(BitOps.PackBits(om.GetOffset()));
				}
				else if(parameter is uint)
				{
					writer.Write((uint)parameter);
				}
				else if(parameter is ulong)
				{
					writer.Write((ulong)parameter);
				}
				else if(parameter is int)
				{
					writer.Write((uint)Convert.ToInt32(parameter));
				}
				else if(parameter is bool)
				{
					// One bit a flag, eight to the byte, as Length counts them.
					writer.Write((bool)parameter);
				}
				else if(parameter is Enum)
				{
					Enum	e = (Enum)parameter;
					int		i = Convert.ToInt32(e);
					writer.Write(Convert.ToByte(i));
				}
				else
				{
					throw new Exception("Invalid object type passed as action parameter");
				}
			}
			// Booleans that do not fill their last byte are padded to it.
			writer.Align();
		}

		protected override void ReadContent(BitStreamReader reader)
		{
			if(this.Code == ActionCode.Push)
			{
				// The end is computed from the header length, so the loop consumes exactly the
				// payload. The list alternates a PushType marker with its value; Null and
				// Undefined have no value, and an unknown marker takes all remaining bytes as
				// single bytes. PushType markers are enum values, so Length later counts each one
				// as one byte.
				long	end = reader.Stream.Position + base.Length;
				System.Collections.ArrayList	list = new System.Collections.ArrayList();
				while(reader.Stream.Position < end)
				{
					PushType	pushType = (PushType)reader.ReadByte();
					list.Add(pushType);
					switch(pushType)
					{
						case PushType.Boolean:
							list.Add(reader.ReadByte());
							break;
						case PushType.Constant8:
							list.Add(reader.ReadByte());
							break;
						case PushType.Constant16:
							list.Add(reader.ReadWord());
							break;
						case PushType.Double:
							list.Add(reader.ReadQWord());
							break;
						case PushType.FloatingPointLiteral:
							list.Add(reader.ReadDWord());
							break;
						case PushType.Integer:
							list.Add((int)reader.ReadDWord());
							break;
						case PushType.Register:
							list.Add(reader.ReadByte());
							break;
						case PushType.StringLiteral:
							list.Add(reader.ReadString());
							break;
						case PushType.Null:
						case PushType.Undefined:
							break;
						default:
							while(reader.Stream.Position < end)
							{
								list.Add(reader.ReadByte());
							}
							break;
					}

					this._parameters = (object[])list.ToArray(typeof(object));
				}
			}
			else if(this.Code == ActionCode.ConstantPool)
			{
				// A 16-bit count followed by that many strings, all kept as written.
				ushort count = reader.ReadWord();
				System.Collections.ArrayList	list = new System.Collections.ArrayList();
				list.Add(count);
				for(int n = 0; n < count; n++)
				{
					list.Add(reader.ReadString());
				}
				this._parameters = (object[])list.ToArray(typeof(object));
			}
			else
			{
				// Codes missing from the table keep their payload as single bytes, so a header
				// length of 3 yields three byte parameters.
				Type[]	actionParams = (Type[])_actionParameters[Code];
				if(actionParams == null)
				{
					_parameters = new object[base.Length];
					for(int n = 0; n < base.Length; n++)
						_parameters[n] = reader.ReadByte();
				}
				else
				{
					_parameters = new object[actionParams.Length];
					for(int n = 0; n < actionParams.Length; n++)
					{
						Type	parameter = (Type)actionParams[n];

						if(parameter == typeof(string))
						{
							this._parameters[n] = reader.ReadString();
						}
						else if(parameter == typeof(short))
						{
							this._parameters[n] = (short)reader.ReadWord();
						}
						else if(parameter == typeof(ushort))
						{
							this._parameters[n] = reader.ReadWord();
						}
						else if(parameter == typeof(byte))
						{
							this._parameters[n] = reader.ReadByte();
						}
						else if(parameter == typeof(sbyte))
						{
							this._parameters[n] = (sbyte)reader.ReadByte();
						}
						else
						{
							throw new Exception("Invalid parameter type");
						}
					}
				}
			}
		}
	}
}
