/*
 * Describes a gradient fill that morphs between a start and an end matrix over a list of morph
 * gradient records. Write emits a fill-type byte chosen from the gradient type, then both
 * matrices, then the record collection with its one-byte count. Read picks up after the type byte,
 * which MorphFillStyleCollection reads, and fills in the matrices and records in that same order.
 */
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphGradientFillStyle : MorphFillStyle
	{
		private GradientType				_gradientType;
		private Matrix						_startMatrix			= new Matrix();
		private Matrix						_endMatrix			= new Matrix();
		private MorphGradientRecordCollection	_gradientRecords		= new MorphGradientRecordCollection();

		public MorphGradientFillStyle()
		{
		}

		public MorphGradientFillStyle(GradientType type)
		{
			_gradientType = type;
		}
	
		public MorphGradientFillStyle(GradientType type, MorphGradientRecord[] record)
		{
			_gradientType = type;

			foreach(MorphGradientRecord e in record)
			{
				_gradientRecords.Add(e);
			}
		}

		public GradientType GradientType
		{
			get{return _gradientType;}
			set{_gradientType = value;}
		}

		public Matrix StartMatrix
		{
			get{return _startMatrix;}
			set{_startMatrix = value;}
		}

		public Matrix EndMatrix
		{
			get{return _endMatrix;}
			set{_endMatrix = value;}
		}

		public MorphGradientRecordCollection GradientRecords
		{
			get{return _gradientRecords;}
		}

		public override void Write(BitStreamWriter writer)
		{
			switch(_gradientType)
			{
				case GradientType.Linear:
					// In the fill-type byte, 0x10 marks a linear gradient and 0x12 a radial one.
					writer.Write((byte)GradientType.Linear);
					break;
				case GradientType.Radial:
					writer.Write((byte)GradientType.Radial);
					break;
			}

			writer.Write(_startMatrix);
			writer.Write(_endMatrix);
			writer.Write(_gradientRecords);
		}

		public override void Read(BitStreamReader reader)
		{
			_startMatrix = new Matrix();
			reader.Read(_startMatrix);

			_endMatrix = new Matrix();
			reader.Read(_endMatrix);

			// Records are appended to the collection created with the object.
			reader.Read(_gradientRecords);
		}
	}
}
