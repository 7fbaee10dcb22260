/*
 * Typed list of gradient records serialized as a one-byte count followed by each record.
 */
using System;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class GradientRecordCollection : System.Collections.CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(GradientRecord record)
		{
			// Add throws once 255 records are held, so the count that Write casts to a single byte
			// stays in range.
			if(List.Count < 0xFF)
			{
				return List.Add(record);
			}
			else
			{
				throw new System.OverflowException("Too many gradient records");
			}
		}

		public void Insert(int i, GradientRecord value)
		{
			List.Insert(i, value);
		}

		public void Remove(GradientRecord value)
		{
			List.Remove(value);
		}

		public GradientRecord this[int i]
		{
			get {return (GradientRecord)this.List[i];}
			set {this.List[i] = value;}
		}

		public int IndexOf(GradientRecord r)
		{
			return List.IndexOf(r);
		}

		public void Write(BitStreamWriter writer)
		{
			writer.Write((byte)List.Count);
			foreach(GradientRecord r in this.List)
			{
				writer.Write(r);
			}
		}

		public void Read(BitStreamReader reader)
		{
			// Read replaces any records already held rather than appending to them.
			this.Clear();

			int count = reader.ReadByte();
			for(int i = 0; i < count; i++)
			{
				GradientRecord r = new GradientRecord();
				reader.Read(r);
	
				this.List.Add(r);
			}
		}
	}
}
