/*
 * Turns a rotation setting into Rotation tracks for a shape, staggered for text animated by letter
 * or word. It keeps the shape's Rotation in step, so later effects on the same shape start from
 * the new angle.
 */
using System;
using System.Xml.Serialization;
using BeldeTia.PowerConverter.PptXmlConverter;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class RotationEffect : AnimationEffect
    {
        [XmlAttribute]
        public int From;
        [XmlAttribute]
        public int To;
        [XmlAttribute]
        public int By;

        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame)
        {
            TextUnitEffect unit = effect.EffectInformation.TextUnitEffect;
            // Same letter and word stagger as the property effects: ceil(total × Letter or Word ×
            // IterateInterval) frames, plus one effect length when AnimateBackground is set.
            int delay = 0;
            int duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
            double total = effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate;
            if (ConversionContext.Current.TextGroupMappings[shape.ID] != null)
            {
                if (unit == TextUnitEffect.ByLetter)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delay += (int)total;

                    delay += (int)Math.Ceiling((total * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Letter) * effect.IterateInterval);
                }
                else if (unit == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delay += (int)total;

                    delay += (int)Math.Ceiling((total * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Word) * effect.IterateInterval);
                }
            }
            total++; //Animation gets cut exactly one too many times
            duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);

            int initRotation = shape.Rotation;
            int valTo;

            // A non-zero By rotates from the current angle by By; otherwise From and To are both
            // offsets from the current angle. Example: rotation 30 and By 90 animate from 30 to
            // 120 and leave shape.Rotation at 120.
            if (By != 0)
            {
                Animation anim = new Animation();
                anim.Property = "Rotation";
                anim.StartPosition = shape.Rotation;
                anim.EndPosition = By + shape.Rotation;
                anim.Relative = false;
                anim.StartTime = startFrame + delay;
                anim.Duration = duration;

                t.Insert(shape, anim);

                shape.Rotation = By + shape.Rotation;
                valTo = shape.Rotation;
            }
            else
            {
                Animation anim = new Animation();
                anim.Property = "Rotation";
                anim.StartPosition = From + shape.Rotation;
                anim.EndPosition = To + shape.Rotation;
                anim.Relative = false;
                anim.StartTime = startFrame + delay;
                anim.Duration = duration;

                shape.Rotation = To + shape.Rotation;
                valTo = shape.Rotation;

                t.Insert(shape, anim);
            }



            // AutoReverse -1 adds a return track of equal length that starts right after the
            // forward one and goes back to the starting angle, then restores shape.Rotation.
            if (behavior.Timing.AutoReverse == -1)
            {
                Animation anim = new Animation();
                anim.Property = "Rotation";
                anim.StartPosition = valTo;
                anim.EndPosition = initRotation;
                anim.Relative = false;
                anim.StartTime = startFrame + delay + duration;
                anim.Duration = duration;
                t.Insert(shape, anim);

                shape.Rotation = initRotation;
            }
        }
    }
}
