/*
 * One character placed in a button: the states that show it, its ID, depth, matrix and, inside
 * DefineButton2, a colour transform. Write and Read use the same order: a byte of 4 reserved bits
 * and the HitTest, Down, Over and Up flags, then two words and the bit-packed matrix. Both then
 * re-align to a byte before the optional transform, which appears only when the stream context tag
 * is DefineButton2, carries alpha and also ends on a byte.
 */
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Buttons
{
	public class ButtonRecord : Rendalio.SwfSource.IBitStreamWriteable, Rendalio.SwfSource.IBitStreamReadable, Rendalio.SwfSource.Tags.ICharacter
	{
		private Buttons.ButtonStates _states;
		private ushort _characterID;
		private ushort _depth;
		private Rendalio.SwfSource.Matrix _matrix = new Matrix();
		private Rendalio.SwfSource.ColorTransform _colorTransform = new ColorTransformWithAlpha();
		/// <summary>
		/// Reserved bits are kept from Read so Write puts them back unchanged.
		/// </summary>
		private byte _reserved0;
	
		public ButtonRecord()
		{
		}

		public Buttons.ButtonStates States
		{
			get { return _states; }
			set { _states = value; }
		}

		public ushort CharacterID
		{
			get { return _characterID; }
			set { _characterID = value; }
		}

		public ushort Depth
		{
			get { return _depth; }
			set { _depth = value; }
		}

		public Matrix Matrix
		{
			get { return _matrix; }
			set { _matrix = value; }
		}

		public ColorTransform ColorTransform
		{
			get { return _colorTransform; }
			set { _colorTransform = value; }
		}

		#region IBitStreamWriteable Members

		public void Write(Rendalio.SwfSource.BitStreamWriter writer)
		{
			// A record whose first byte is all zero (no flags and no reserved bits) would be taken
			// by DefineButton's reader as the end of the record list.
			writer.WriteBits(_reserved0, 4);
			writer.Write((_states & ButtonStates.HitTest) != 0);
			writer.Write((_states & ButtonStates.Down) != 0);
			writer.Write((_states & ButtonStates.Over) != 0);
			writer.Write((_states & ButtonStates.Up) != 0);
			writer.Write(_characterID);
			writer.Write(_depth);
			writer.Write(_matrix);
			writer.Flush();

			if(writer.Context["tag"] is Buttons.DefineButton2)
			{
				writer.Write(_colorTransform);
				writer.Flush();
			}
		}

		#endregion

		#region IBitStreamReadable Members

		public void Read(Rendalio.SwfSource.BitStreamReader reader)
		{
			_reserved0 = (byte)reader.ReadBits(4);
			// Flags are ORed into the existing value, so a record read twice keeps earlier flags.
			if(reader.ReadBit()) _states |= ButtonStates.HitTest;
			if(reader.ReadBit()) _states |= ButtonStates.Down;
			if(reader.ReadBit()) _states |= ButtonStates.Over;
			if(reader.ReadBit()) _states |= ButtonStates.Up;
			_characterID = reader.ReadWord();
			_depth = reader.ReadWord();
			_matrix = new Matrix();
			reader.Read(_matrix);
			reader.Align();

			if(reader.Context["tag"] is Buttons.DefineButton2)
			{
				_colorTransform = new ColorTransformWithAlpha();
				reader.Read(_colorTransform);
				reader.Align();
			}
		}

		#endregion
	}
}
