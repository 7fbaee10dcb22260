/*
 * Ordered list of morph gradient records, written as a one-byte count followed by each record and
 * read back the same way.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphGradientRecordCollection : CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(MorphGradientRecord record)
		{
			// The count is stored in one byte, so Add refuses once 255 records exist; the add made
			// at count 254 still succeeds.
			if(this.List.Count < 255)
				return this.List.Add(record);
		
			throw new System.OverflowException("Too many gradient records");
		}

		public void Insert(int index, MorphGradientRecord value)
		{
			List.Insert(index, value);
		}

		public void Remove(MorphGradientRecord value)
		{
			List.Remove(value);
		}

		public MorphGradientRecord this[int index]
		{
			get
			{
				return (MorphGradientRecord)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}

		public int IndexOf(MorphGradientRecord r)
		{
			return this.List.IndexOf(r);
		}

		public void Write(BitStreamWriter writer)
		{
			writer.Write((byte)this.List.Count);
			foreach(MorphGradientRecord r in this.List)
				writer.Write(r);
		}

		public void Read(BitStreamReader stream)
		{
			// The count comes from a single byte, 0 to 255; a count of zero yields an empty list.
			int count = (byte)stream.ReadByte();
			for(int i=0; i<count; ++i)
			{
				MorphGradientRecord r = new MorphGradientRecord();
				stream.Read(r);
				this.List.Add(r);
			}
		}
	}
}
