/*
 * Gradient fill for a plain shape. Write emits a fill-type byte chosen from the gradient type,
 * then the matrix, then the record list. Read begins after the type byte and fills in the matrix
 * and records.
 */
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Bitmaps;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class GradientFillStyle : FillStyle
	{
		private GradientType				_gradientType;
		private Matrix					_matrix					= new Matrix();
		private GradientRecordCollection	_gradientRecords		= new GradientRecordCollection();

		public GradientFillStyle()
		{
		}

		public GradientFillStyle(GradientType type)
		{
			_gradientType = type;
		}
	
		public GradientFillStyle(GradientType type, GradientRecord[] record)
		{
			_gradientType = type;

			foreach(GradientRecord e in record)
			{
				_gradientRecords.Add(e);
			}
		}

		public GradientType GradientType
		{
			get{return _gradientType;}
			set{_gradientType = value;}
		}

		public Matrix Matrix
		{
			get{return _matrix;}
			set{_matrix = value;}
		}

		public GradientRecordCollection GradientRecords
		{
			get{return _gradientRecords;}
		}

		public override void Write(BitStreamWriter writer)
		{
			switch(_gradientType)
			{
				case GradientType.Linear:
					writer.Write((byte)GradientType.Linear);
					break;
				case GradientType.Radial:
					writer.Write((byte)GradientType.Radial);
					break;
			}
		
			writer.Write(_matrix);
			writer.Write(_gradientRecords);
		}

		public override void Read(BitStreamReader reader)
		{
			// A fresh Matrix replaces the one created at construction before it is read into.
			_matrix = new Matrix();
			// The matrix is read before the records, matching the order Write uses.
			reader.Read(_matrix);

			reader.Read(_gradientRecords);

		}
	}
}
