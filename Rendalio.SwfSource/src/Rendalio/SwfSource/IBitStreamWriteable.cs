/*
 * Lets an object write or read itself; BitStreamWriter.Write and BitStreamReader.Read dispatch to
 * these.
 */
namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for IWriteable.
	/// </summary>
	public interface IBitStreamWriteable
	{
		void Write(BitStreamWriter writer);
	}

	public interface IBitStreamReadable
	{
		void Read(BitStreamReader reader);
	}
}
