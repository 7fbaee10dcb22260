/*
 * Typed list of line styles serialized as a variable-width count followed by each style.
 */
using System;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class LineStyleCollection : System.Collections.CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
			

		public int Add(LineStyle style)
		{
			return List.Add(style);
		}

		public void Insert(int i, LineStyle value)
		{
			List.Insert(i, value);
		}

		public void Remove(LineStyle value)
		{
			List.Remove(value);
		}

		public LineStyle this[int i]
		{
			get {return (LineStyle) this.List[i];}
			set {this.List[i] = value;}
		}

		public int IndexOf(LineStyle s)
		{
			return List.IndexOf(s);
		}

		public void Write(BitStreamWriter writer)
		{
			// One byte for counts below 255, otherwise the escape byte 0xFF then a 16-bit count;
			// Read decodes the same form.
			if(List.Count < 0xFF)
			{
				writer.Write((byte)List.Count);
			}
			else
			{
				writer.Write((byte)0xFF);
				writer.Write((ushort)List.Count);
			}

			foreach(LineStyle ls in this.List)
			{
				writer.Write(ls);
			}
		}

		public void Read(BitStreamReader reader)
		{
			// Read appends to any styles already held and does not clear first.
			int count = (int)reader.ReadByte();
			
			if(count == 0xFF)
			{
				count = (int)reader.ReadWord();
			}

			for(int i = 0; i < count; i++)
			{
				LineStyle line = new LineStyle();
				reader.Read(line);
				this.Add(line);
			}

		}
	}
}
