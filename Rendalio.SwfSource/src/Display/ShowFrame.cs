/*
 * A tag with no content that ends the current frame and shows it.
 */
namespace Rendalio.SwfSource.Tags.Display
{
    /// <summary>
    /// Marks the end of a frame and displays it.
    /// </summary>
    public class ShowFrame : TagBase
    {
        public ShowFrame() : base( 1 )
        {
        }
    }
}
