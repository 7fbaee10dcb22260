/*
 * The sound samples of a DefineSound or SoundStreamBlock in one of the coding formats. Read is
 * given the number of bytes the data takes in the tag.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public interface ISoundData
	{
		void Write(BitStreamWriter writer);
		void Read(BitStreamReader reader, int length);
	}
}
