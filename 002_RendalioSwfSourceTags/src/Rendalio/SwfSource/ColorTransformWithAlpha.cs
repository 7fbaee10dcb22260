/*
 * Colour transform variant that also carries alpha: each term has four channels in R, G, B, A
 * order, and the writer emits only the terms whose flags are set, multiply before add.
 */
namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for ColorTransform.
	/// </summary>
	public class ColorTransformWithAlpha : ColorTransform
	{

		public ColorTransformWithAlpha() : base()
		{
		
		}

		#region IBitStreamWriteable Members

		public override void Write(BitStreamWriter writer)
		{
			writer.WriteBits((byte)(Add.IsEmpty ? 0 : 1), 1);
			writer.WriteBits((byte)(Multiply.IsEmpty ? 0: 1), 1);
			// When both terms are present, eight values share one packed width; when both are
			// empty, only the two zero flags are written.
			if(!Add.IsEmpty && !Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Multiply.R, Multiply.G, Multiply.B, Multiply.A, Add.R, Add.G, Add.B, Add.A}, 4);
			}
			else if(Add.IsEmpty && !Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Multiply.R, Multiply.G, Multiply.B, Multiply.A}, 4);
			}
			else if(!Add.IsEmpty && Multiply.IsEmpty)
			{
				writer.WritePackedBits(new int[]{Add.R, Add.G, Add.B, Add.A}, 4);
			}
		}

		#endregion

		#region IBitStreamReadable Members

		public override void Read(BitStreamReader reader)
		{
			// The flag order matches the writer, add first and then multiply; a single present
			// term is read as four unsigned fields behind a 4-bit header.
			bool hasAddTerms = reader.ReadBit();

			bool hasMultTerms = reader.ReadBit();
			if(!hasAddTerms && !hasMultTerms)
			{
				byte[] ch = reader.ReadPackedBytes(4, 0, 8);
				this.Multiply = TransformColor.FromArgb(ch[0],ch[1], ch[2], ch[3]);
				this.Add = TransformColor.FromArgb(ch[4], ch[5], ch[6], ch[7]);
			}
			else if(hasAddTerms && !hasMultTerms)
			{
				byte[] ch = reader.ReadPackedBytes(4, 0, 4);

				this.Add = TransformColor.FromArgb(ch[0], ch[1], ch[2], ch[3]);
			}
			else if(!hasAddTerms && hasMultTerms)
			{
				byte[] ch = reader.ReadPackedBytes(4, 0, 4);

				this.Multiply = TransformColor.FromArgb(ch[0], ch[1], ch[2], ch[3]);
			}
		}

		#endregion
	}

}
