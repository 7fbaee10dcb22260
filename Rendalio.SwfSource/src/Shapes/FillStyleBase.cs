/*
 * Common abstract base that lets shape change records refer to either ordinary or morphing fill
 * styles.
 */
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public abstract class FillStyleBase : IBitStreamWriteable, IBitStreamReadable
	{
		public abstract void Write(BitStreamWriter writer);
		public abstract void Read(BitStreamReader reader);
	}
}
