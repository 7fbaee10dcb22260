/*
 * Typed list of fill styles that writes and reads itself as a count followed by each style,
 * choosing the concrete style class from a leading type byte on read.
 */
using System;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class FillStyleCollection : System.Collections.CollectionBase, IBitStreamWriteable, IBitStreamReadable
	{
		public int Add(FillStyle style)
		{
			return List.Add(style);
		}

		public void Insert(int i, FillStyle value)
		{
			List.Insert(i, value);
		}

		public void Remove(FillStyle value)
		{
			List.Remove(value);
		}

		public FillStyle this[int i]
		{
			get {return (FillStyle) this.List[i];}
			set {this.List[i] = value;}
		}

		public void Write(BitStreamWriter writer)
		{
			// Counts below 255 take one byte; larger counts write the escape byte 0xFF and then a
			// 16-bit count, so 300 becomes 0xFF followed by 300.
			if(List.Count < 0xFF)
			{
				writer.Write((byte)List.Count);
			}
			else
			{
				writer.Write((byte)0xFF);
				writer.Write((ushort)List.Count);
			}

			foreach(FillStyle fs in this.List)
			{
				writer.Write(fs);
			}
		}

		public int IndexOf(FillStyle s)
		{
			return List.IndexOf(s);
		}

		public void Read(BitStreamReader reader)
		{
			int count = reader.ReadByte();
			
			if(count == 0xFF)
			{
				count = reader.ReadWord();
			}

			for(int i = 0; i < count; i++)
			{
				// The type byte is consumed here, so each style's own Read starts after it; 0
				// means solid, values defined in BitmapFillType or GradientType pick those
				// classes, and anything else throws.
				byte typeCode = reader.ReadByte();
				FillStyle fs;

				if(typeCode == 0x00)
				{
					fs = new SolidFillStyle();

				}
				else if(Enum.IsDefined(typeof(BitmapFillType), (int)typeCode))
				{
					fs = new BitmapFillStyle();
					((BitmapFillStyle)fs).Type = (BitmapFillType) typeCode;
				}
				else if(Enum.IsDefined(typeof(GradientType), (int)typeCode))
				{
					fs = new GradientFillStyle();
					((GradientFillStyle)fs).GradientType = (GradientType) typeCode;
				}
				else
				{
					throw new Exception("Invalid fill style type");
				}
				
				reader.Read(fs);
				this.Add(fs);
			}


		}
	}
}
