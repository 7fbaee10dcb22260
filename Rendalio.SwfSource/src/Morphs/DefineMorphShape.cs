/*
 * Writes and reads a morph definition that pairs a start shape with an end shape, both sharing one
 * set of morph fill and line styles. WriteContent writes the character ID, the union of both
 * shapes' bounds twice, a byte length, the styles with the start shape, and finally the end shape
 * without style information.
 * The start block is first written into a memory buffer so its length is known before it is
 * output. ReadContent reads the same fields in the same order.
 */
using System.Drawing;
using System.IO;

namespace Rendalio.SwfSource.Tags.Morphs
{
	/// <summary>
	/// Defines the shape of a morphing object.
	/// </summary>
	/// <seealso cref="MorphFillStyleCollection"/>
	/// <seealso cref="MorphLineStyleCollection"/>
	/// <seealso cref="Shapes.Shape"/>
	public class DefineMorphShape : TagBase, ICharacter {
		private ushort _characterID;
		private MorphFillStyleCollection _fillStyles = new MorphFillStyleCollection();
		private MorphLineStyleCollection _lineStyles = new MorphLineStyleCollection();
		private Shapes.Shape _shapeStart;
		private Shapes.Shape _shapeEnd;


		public DefineMorphShape() : base(46) {
			AutoCalcLength = true;
		}

		public ushort CharacterID {
			get { return _characterID; }
			set { _characterID = value; }
		}

		public Shapes.Shape StartShape {
			get { return _shapeStart; }
			set { _shapeStart = value; }
		}

		public Shapes.Shape EndShape {
			get { return _shapeEnd; }
			set { _shapeEnd = value; }
		}

		public MorphFillStyleCollection FillStyles {
			get { return _fillStyles; }
		}

		public MorphLineStyleCollection LineStyles {
			get { return _lineStyles; }
		}

		protected override void WriteContent(BitStreamWriter stream) {
			stream.Write(_characterID);

			Rectangle startBounds, endBounds;
			// Both shapes must be set before writing. Their bounds are merged so start and end
			// share one rectangle. Example (x, y, width, height): (0,0,100,50) and (20,10,100,100)
			// give (0,0,120,110).
			startBounds = _shapeStart.GetBounds();
			endBounds = _shapeEnd.GetBounds();

			Rectangle overallBounds = Rectangle.Union(endBounds, startBounds);
			startBounds = overallBounds;
			endBounds = overallBounds;

			SwfUtility.Write(stream, startBounds);
			stream.Align();
			SwfUtility.Write(stream, endBounds);
			stream.Align();

			// The styles and start shape go to a separate writer with its own context, so their
			// encoded length can be measured and written first.
			MemoryStream ms = new MemoryStream();
			BitStreamWriter writer = new BitStreamWriter(ms);
			writer.Context["tag"] = this;
			writer.Context["fillStyles"] = _fillStyles;
			writer.Context["lineStyles"] = _lineStyles;

			writer.Write(_fillStyles);
			writer.Write(_lineStyles);
			writer.Write(_shapeStart);
			writer.Align();
			byte[] data = ms.ToArray();

			// The length covers only the styles and the aligned start shape. After alignment,
			// those raw bytes are copied directly into the underlying stream.
			stream.Write((uint)data.Length);
			stream.Align();
			stream.Stream.Write(data, 0, data.Length);

			// EndEdges carry no style information: their header gives both index widths as 0, so
			// their style-change records write no style indices.
			stream.Context["fillStyles"] = _fillStyles;
			stream.Context["lineStyles"] = _lineStyles;
			stream.WriteBits(0u, 8);
			stream.Context["fillBits"] = 0;
			stream.Context["lineBits"] = 0;
			stream.Write(_shapeEnd.Records);
		}

		protected override void ReadContent(BitStreamReader stream) {
			_characterID = stream.ReadWord();
			_shapeStart = new Shapes.Shape();
			_shapeEnd = new Shapes.Shape();
			// The bounds are read and not kept, because WriteContent computes them again from the
			// shapes.
			SwfUtility.ReadRect(stream);
			stream.Align();
			SwfUtility.ReadRect(stream);
			stream.Align();
			uint len = (uint)stream.ReadDWord();
			stream.Read(_fillStyles);
			// Each style collection is placed in the context right after it is read, before the
			// shapes that follow are read.
			stream.Context["fillStyles"] = _fillStyles;
			stream.Read(_lineStyles);
			stream.Context["lineStyles"] = _lineStyles;
			stream.Read(_shapeStart);
			stream.Align();
			stream.Read(_shapeEnd);
		}
	}
}
