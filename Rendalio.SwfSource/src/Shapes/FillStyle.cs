/*
 * Abstract base for non-morph fill styles, parallel to MorphFillStyle.
 */
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public abstract class FillStyle : FillStyleBase
	{
        public FillStyle()
        {
        }
	}
}
