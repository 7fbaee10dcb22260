/*
 * Base for shape records; each subclass writes its own leading flag bits, starting with the edge
 * flag.
 */
namespace Rendalio.SwfSource.Tags.Shapes
{
	/// <summary>
	/// Base class for all shape records.
	/// </summary>
	public abstract class ShapeRecord : IBitStreamWriteable, IBitStreamReadable
	{
		public abstract void Write(BitStreamWriter writer);

		public abstract void Read(BitStreamReader reader);
	}
}
