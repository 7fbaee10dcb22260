/*
 * Ordered list of morph fill styles, counted the same way as the line style list. Each entry
 * writes its own type byte, and Read uses that byte to decide which concrete class to build before
 * handing the rest of the entry to it.
 */
using System;
using System.Collections;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphFillStyleCollection : CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(MorphFillStyle style)
		{
			return this.List.Add(style);
		}

		public void Insert(int index, MorphFillStyle value)
		{
			List.Insert(index, value);
		}
		public void Remove(MorphFillStyle value)
		{
			List.Remove(value);
		}

		public MorphFillStyle this[int index]
		{
			get
			{
				return (MorphFillStyle)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}

		public void Write(BitStreamWriter writer)
		{
			if(this.List.Count < 255)
			{
				writer.Write((byte)this.List.Count);
			}
			else
			{
				writer.Write((byte)0xFF);
				writer.Write((ushort)this.List.Count);
			}

			foreach(MorphFillStyle r in this.List)
				writer.Write((IBitStreamWriteable)r);
		}

		public int IndexOf(Tags.Shapes.FillStyle s)
		{
			return this.List.IndexOf(s);
		}

		public void Read(BitStreamReader stream)
		{
			int count = (byte)stream.ReadByte();
			// A first byte of 0xFF means the real count follows as a 16-bit word.
			if(count == 0xFF)
				count = (ushort)stream.ReadWord();

			for(int i=0; i<count; ++i)
			{
				MorphFillStyle r;
				// The type byte is consumed here, so each style's Read begins at its payload.
				byte type = (byte)stream.ReadByte();
			
				// Zero selects a solid fill. Otherwise the value is tested first against
				// GradientType and then against BitmapFillType, and any other value throws.
				if(type == 0x00)
				{
					r = new MorphSolidFillStyle();
				}
				else if(Enum.IsDefined(typeof(GradientType), (int)type))
				{
					r = new MorphGradientFillStyle();
					((MorphGradientFillStyle)r).GradientType = (GradientType)type;
				}
				else if(Enum.IsDefined(typeof(BitmapFillType), (int)type))
				{
					r = new MorphBitmapFillStyle();
					((MorphBitmapFillStyle)r).Type = (BitmapFillType)type;
				}
				else
				{
					throw new Exception("Unrecognized fill type");
				}
				stream.Read(r);

				this.List.Add(r);
			}
		}
	}
}
