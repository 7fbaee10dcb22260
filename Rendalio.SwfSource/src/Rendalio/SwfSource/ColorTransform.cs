/*
 * Holds add and multiply colour terms and moves them through the bit streams as two flag bits,
 * then channel values packed at one shared width behind a 4-bit width header. TransformColor is
 * the plain four-channel holder used for both terms.
 */
namespace Rendalio.SwfSource
{
	public struct TransformColor
	{
		/// <summary>
		/// Has all four channels at zero, which is exactly what IsEmpty tests.
		/// </summary>
		public static TransformColor Empty = TransformColor.FromArgb(0, 0, 0, 0);
		public int A;
		public int R;
		public int G;
		public int B;

		/// <summary>
		/// Alpha counts here, so a term made with the three-channel FromArgb is never empty,
		/// because its alpha is 255.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return (A == 0 && R == 0 && G == 0 && B == 0);
			}
		}




		/// <summary>
		/// Alpha defaults to 255.
		/// </summary>
		public static TransformColor FromArgb(int r, int g, int b)
		{
			return TransformColor.FromArgb(255, r, g, b);
		}

		public static TransformColor FromArgb(int a, int r, int g, int b)
		{
			return new TransformColor(){A=a, R=r, G=g, B=b};
		}
	}
	/// <summary>
	/// Summary description for ColorTransform.
	/// </summary>
	public class ColorTransform : IBitStreamWriteable, IBitStreamReadable
	{
		/// <summary>
		/// Both terms start all zero and so count as empty until set.
		/// </summary>
		private TransformColor _add;
		private TransformColor _multiply;

		public ColorTransform()
		{
		
		}

		#region Properties
		public TransformColor Add
		{
			get{ return _add;}
			set{ _add = value; }
		}

		public TransformColor Multiply
		{
			get{ return _multiply;}
			set{ _multiply = value; }
		}
		#endregion

		#region IBitStreamWriteable Members

		public virtual void Write(BitStreamWriter writer)
		{
			// The flags record which terms are non-empty. The values of those terms follow as
			// multiply R, G, B, then add R, G, B, using the Int32 packing that gives each value a
			// sign bit; the width header is written even when no term is.
			writer.WriteBits((byte)(_add.IsEmpty ? 0 : 1), 1);
			writer.WriteBits((byte)(_multiply.IsEmpty ? 0: 1), 1);
			System.Collections.ArrayList values = new System.Collections.ArrayList();
			if(!_multiply.IsEmpty) values.AddRange(new int[]{ _multiply.R,  _multiply.G,  _multiply.B });
			if(!_add.IsEmpty) values.AddRange(new int[]{ _add.R, _add.G, _add.B });
			writer.WritePackedBits((int[])values.ToArray(typeof(int)), 4);
		}

		#endregion

		#region IBitStreamReadable Members

		public virtual void Read(BitStreamReader reader)
		{
			bool hasAddTerms = reader.ReadBit();

			bool hasMultTerms = reader.ReadBit();
			int[] ch = reader.ReadPackedSDWords(4, 0, (hasMultTerms ? 3 : 0) + (hasAddTerms ? 3 : 0));
			if(hasMultTerms)
			{
				this.Multiply = TransformColor.FromArgb(ch[0], ch[1], ch[2]);
			}
			if(hasAddTerms)
			{
				int n = hasMultTerms ? 3 : 0;

				this.Add = TransformColor.FromArgb(ch[n], ch[n+1], ch[n+2]);
			}
		}

		#endregion

		public override string ToString()
		{
			return "Add: " + _add + " Mult: " + _multiply;
		}


	}

}
