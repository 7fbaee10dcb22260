/*
 * Abstract base for morph fill styles; MorphFillStyleCollection builds its subclasses from the
 * type byte.
 */
using Rendalio.SwfSource.Tags.Shapes;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public abstract class MorphFillStyle : FillStyleBase
	{
	}
}
