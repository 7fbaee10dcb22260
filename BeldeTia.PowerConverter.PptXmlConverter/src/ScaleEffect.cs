using System;
using System.Xml.Serialization;
#if !__MonoCS__
#endif

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class ScaleEffect : AnimationEffect
    {
        [XmlAttribute]
        public int ByX;
        [XmlAttribute]
        public int ByY;
        [XmlAttribute]
        public int FromX;
        [XmlAttribute]
        public int FromY;
        [XmlAttribute]
        public int ToX;
        [XmlAttribute]
        public int ToY;

        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame)
        {
            TextUnitEffect unit = effect.EffectInformation.TextUnitEffect;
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
            startFrame += delay;

            Animation anim = new Animation();
            if ((ByX != 0 && ByX != 100) || (ByY != 0 && ByY != 100))
            {
                anim = new Animation();
                anim.Property = "ScaleX";
                anim.StartPosition = 1;
                anim.EndPosition = ByX / 100.0;
                anim.Relative = true;
                anim.StartTime = startFrame;
                anim.Duration = duration;
                anim.By = true;
                t.Insert(shape, anim);

                anim = new Animation();
                anim.Property = "ScaleY";
                anim.StartPosition = 1;
                anim.EndPosition = ByY / 100.0;
                anim.Relative = true;
                anim.StartTime = startFrame;
                anim.Duration = duration;
                anim.By = true;
                t.Insert(shape, anim);


                if (behavior.Timing.AutoReverse == -1)
                {
                    anim = new Animation();
                    anim.Property = "ScaleY";
                    anim.StartPosition = 1;
                    anim.EndPosition = 1 / (ByY / 100.0);
                    anim.Relative = false;
                    anim.StartTime = startFrame + duration;
                    anim.Duration = duration;
                    anim.By = true;
                    t.Insert(shape, anim);

                    anim = new Animation();
                    anim.Property = "ScaleX";
                    anim.StartPosition = 1;
                    anim.EndPosition = 1 / (ByX / 100.0);
                    anim.Relative = false;
                    anim.StartTime = startFrame + duration;
                    anim.Duration = duration;
                    anim.By = true;
                    t.Insert(shape, anim);
                }
            }
            else
            {
                if (effect.EffectType != 26)
                {
                    anim = new Animation();
                    anim.Property = "ScaleX";
                    anim.StartPosition = (FromX / 100.0);
                    anim.EndPosition = (ToX / 100.0);
                    anim.Relative = false;
                    anim.StartTime = startFrame;
                    anim.Duration = duration;
                    t.Insert(shape, anim);
                }

                anim = new Animation();
                anim.Property = "ScaleY";
                anim.StartPosition = (FromY / 100.0);
                anim.EndPosition = (ToY / 100.0);
                anim.Relative = false;
                anim.StartTime = startFrame;
                anim.Duration = duration;
                t.Insert(shape, anim);


                if (behavior.Timing.AutoReverse == -1)
                {
                    anim = new Animation();
                    anim.Property = "ScaleY";
                    anim.StartPosition = (ToY / 100.0);
                    anim.EndPosition = (1);
                    anim.Relative = false;
                    anim.StartTime = startFrame + duration;
                    anim.Duration = duration;
                    t.Insert(shape, anim);

                    anim = new Animation();
                    anim.Property = "ScaleX";
                    anim.StartPosition = (ToX / 100.0);
                    anim.EndPosition = (1);
                    anim.Relative = false;
                    anim.StartTime = startFrame + duration;
                    anim.Duration = duration;
                    t.Insert(shape, anim);
                }
            }


        }
    }
}
