/*
 * Serializes a shape character tag: the character ID, a bounding rectangle derived from the
 * shape's records, then the styled shape; subclasses reuse it under other tag codes.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	public class DefineShape : TagBase, ICharacter
	{
		private ushort _shapeID;
		private ShapeWithStyle _shape = new ShapeWithStyle();
		
		public DefineShape() : base(2)
		{
			AutoCalcLength = true;
		}

		protected DefineShape(ushort tagID) : base(tagID)
		{
			AutoCalcLength = true;
		}

		public ushort CharacterID
		{
			get {return _shapeID;}
			set {_shapeID = value;}
		}

		public ShapeWithStyle Shape
		{
			get {return _shape;}
			set {_shape = value;}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{

			stream.Write(_shapeID);

			SwfUtility.Write(stream, this._shape.GetBounds());

			stream.Align();
			stream.Write(_shape);
		
		}	
		
		protected override void ReadContent(BitStreamReader reader)
		{
			_shapeID = reader.ReadWord();

			// The stored rectangle is read past and discarded, and WriteContent recomputes the
			// bounds from the records.
			SwfUtility.ReadRect(reader);
			reader.Align();
			_shape = new ShapeWithStyle();

			reader.Read(_shape);
		}
	}
}
