/*
 * Receives each action record that ActionReader decodes.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public delegate void ActionReadEventHandler(object sender, ActionReadEventArgs e);
}
