/*
 * Base for effects that write one timeline behavior's frames into an animation table.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public abstract class AnimationEffect
    {
        public abstract void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame);
    }
}
