/*
 * Tag 45: a SoundStreamHead that allows any format and sample size, with the same layout.
 */
namespace Rendalio.SwfSource.Tags.Sounds
{
	public class SoundStreamHead2 : SoundStreamHead
	{
		public SoundStreamHead2() : base(45)
		{
		}
	}
}
