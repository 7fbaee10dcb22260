/*
 * Tag 4 placing a character at a depth with a matrix and an optional colour transform. Write adds
 * the transform only when it is set. Read detects it by checking whether any bytes remain in the
 * reader's stream after the matrix.
 */
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Display
{
	public class PlaceObject : TagBase
	{
		private ushort _characterID;
		private ushort _depth;
		
		private ColorTransform _colorTransform; // optional
		/// <summary>
		/// Created up front because ReadContent reads into this existing instance rather than
		/// creating one.
		/// </summary>
		private Rendalio.SwfSource.Matrix _matrix = new Matrix();

		public PlaceObject(): base(4)
		{
			this.AutoCalcLength = true;
		}
		
		public PlaceObject(ushort characterID, ushort depth): base(4)
		{
			this.AutoCalcLength = true;
			_characterID = characterID;
			_depth = depth;
		}

		public ushort CharacterID
		{
			get { return _characterID; }
			set { _characterID = value; }
		}

		public ushort Depth
		{
			get { return _depth; }
			set { _depth = value; }
		}

		public Matrix Matrix
		{
			get { return _matrix; }
			set { _matrix = value; }
		}

		public ColorTransform ColorTransform
		{
			get { return _colorTransform; }
			set { _colorTransform = value; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(this.CharacterID);
			stream.Write(this.Depth);
			stream.Write(this.Matrix);
			if(this.ColorTransform != null)
				stream.Write(this.ColorTransform);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			this.CharacterID = stream.ReadWord();
			this.Depth = stream.ReadWord();
			stream.Read(this.Matrix);
			
			// Relies on the reader's stream ending where this tag's body ends; any bytes left
			// after the matrix are read as a colour transform.
			if(stream.Stream.Position != stream.Stream.Length)
			{
				this.ColorTransform = new ColorTransform();
				stream.Read(this.ColorTransform);
			}
		}
	}
}
