/*
 * Ordered list of morph line styles that uses the variable-length count encoding of style arrays.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphLineStyleCollection : CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(MorphLineStyle style)
		{
			return this.List.Add(style);
		}

		public void Insert(int index, MorphLineStyle value)
		{
			List.Insert(index, value);
		}
		public void Remove(MorphLineStyle value)
		{
			List.Remove(value);
		}

		public MorphLineStyle this[int index]
		{
			get
			{
				return (MorphLineStyle)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}

		public int IndexOf(MorphLineStyle s)
		{
			return this.List.IndexOf(s);
		}

		public void Write(BitStreamWriter writer)
		{
			// Counts up to 254 fit in one byte. Larger counts write 0xFF as an escape followed by
			// a 16-bit count, so 300 styles become FF and then 300 as a word.
			if(this.List.Count < 255)
			{
				writer.Write((byte)this.List.Count);
			}
			else
			{
				writer.Write((byte)0xFF);
				writer.Write((ushort)this.List.Count);
			}

			foreach(MorphLineStyle r in this.List)
				writer.Write((IBitStreamWriteable)r);
		}

		public void Read(BitStreamReader stream)
		{
			int count = (byte)stream.ReadByte();
			if(count == 0xFF)
				count = (ushort)stream.ReadWord();

			for(int i=0; i<count; ++i)
			{
				MorphLineStyle r = new MorphLineStyle();
				stream.Read(r);
				this.List.Add(r);
			}
		}
	}
}
