/*
 * Declares the delegate signatures for header-read and tag-read events.
 */
using Rendalio.SwfSource;


namespace Rendalio.SwfSource.Tags
{
	public delegate void SwfHeaderReadEvent(object sender, SwfHeaderReadEventArgs e);

	public delegate void TagReadEventHandler(object sender, TagReadEventArgs e);
}
