/*
 * Turns a color animation behavior into frame-based entries for one shape. It first works out a
 * start delay for text shapes, found either directly in the text group mappings or through the
 * shape's mask, so that letter-by-letter and word-by-word units each start at their own offset.
 * Two effect types become a single brightness ramp. All others become three parallel entries for
 * the red, green and blue channels, and the attribute name decides whether fills or text colors
 * are animated.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using BeldeTia.PowerConverter.PptXmlConverter;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class ColorEffect : AnimationEffect
    {
        [XmlAttribute("attributeName")]
        public string AttributeName;

        public ColorInfo By;
        public ColorInfo From;
        public ColorInfo To;

        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame)
        {
            TextUnitEffect unitEffect= effect.EffectInformation.TextUnitEffect;
       
            int delayFrames=0;
            
            // Behavior length in frames, truncated, so 0.5 s at 12 fps gives 6; every entry
            // inserted below uses this duration.
            int frames=(int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
            // The whole effect's length in frames, kept fractional so the per-unit delays below
            // round only once.
            double textFrames=effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate;
            
            bool isTextEffect=false;

            // A shape listed in the text group mappings counts as text and takes a delay from its
            // letter or word position.
            if (ConversionContext.Current.TextGroupMappings[shape.ID]!=null)
            {
                isTextEffect = true;

                if (unitEffect == TextUnitEffect.ByLetter)
                {
                    // With an animated background, the text first waits one full effect length.
                    if (effect.EffectInformation.AnimateBackground) 
                        delayFrames+=(int)textFrames;

                    // The delay grows with the letter position, rounded up: 24 text frames, letter
                    // 3 and an interval of 0.1 give ceil(7.2) = 8 frames.
                    delayFrames += (int)Math.Ceiling(textFrames * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Letter * effect.IterateInterval);
                }
                else if (unitEffect == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delayFrames += (int)textFrames;

                    delayFrames += (int)Math.Ceiling(textFrames * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Word * effect.IterateInterval);

                }
            }
            else if (ConversionContext.Current.Masks[shape.ID] != null && ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]]!=null)
            {
                // Here the shape is masked and its mask is in the mappings, so the delay uses the
                // mask's mapping.
                isTextEffect = true;

                if (unitEffect == TextUnitEffect.ByLetter)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delayFrames += (int)textFrames;

                    delayFrames += (int)Math.Ceiling(textFrames * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]]).Letter * effect.IterateInterval);
                }
                else if (unitEffect == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delayFrames += (int)textFrames;

                    delayFrames += (int)Math.Ceiling(textFrames * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]]).Word * effect.IterateInterval);

                }
            }

            textFrames++;

            // Types 73 and 78 skip the color logic and ramp brightness from 255 to a fixed end
            // value over the behavior's frames.
            if (effect.EffectType == 73)
            {
                Animation a = new Animation();
                a.Property = "Brightness";
                a.StartTime = startFrame + delayFrames;
                a.Duration = frames;
                a.StartPosition = 255;
                a.EndPosition = 128;
                t.Insert(shape, a);
            }
            else if (effect.EffectType == 78)
            {
                Animation a = new Animation();
                a.Property = "Brightness";
                a.StartTime = startFrame + delayFrames;
                a.Duration = frames;
                a.StartPosition = 255;
                a.EndPosition = 363;
                t.Insert(shape, a);
            }
            else
            {

                Color fromColor = From.GetPpColor().GetActualColor(ConversionContext.Current.ColorScheme);


                // A fill color change is dropped for text shapes, and a text color change for
                // non-text shapes, so each behavior drives only one kind.
                if (AttributeName == "fillcolor")
                {
                    if (isTextEffect)
                    {
                        return;
                    }
                }


                if (AttributeName == "style.color")
                {
                    if (isTextEffect == false)
                        return;
                }
               

                if (isTextEffect)
                {
                    // An RGB of zero in From takes the start color from the shape itself, here the
                    // first text run's font color.
                    if (From.RGB == 0)
                        fromColor = ((ShapeInfo)shape.Source).TextInfo.Paragraphs[0].TextCollections[0].TextRuns[0].FontInfo.Color;
                }
                else
                {
                    // For other shapes a zero RGB takes the start from the fill fore color,
                    // resolved through the color scheme.
                    if (From.RGB == 0)
                    fromColor = ((ShapeInfo)shape.Source).FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme);
                }
                // Each channel gets its own entry with the same start and length; the end color is
                // resolved from To again for each one.
                Animation r = new Animation();
                r.Property = "ColorR";
                r.StartTime = startFrame + delayFrames;
                r.Duration = frames;
                r.StartPosition = fromColor.R;
                r.EndPosition = To.GetPpColor().GetActualColor(ConversionContext.Current.ColorScheme).R;
                t.Insert(shape, r);

                r = new Animation();
                r.Property = "ColorG";
                r.StartTime = startFrame + delayFrames;
                r.Duration = frames;
                r.StartPosition = fromColor.G;
                r.EndPosition = To.GetPpColor().GetActualColor(ConversionContext.Current.ColorScheme).G;
                t.Insert(shape, r);

                r = new Animation();
                r.Property = "ColorB";
                r.StartTime = startFrame + delayFrames;
                r.Duration = frames;
                r.StartPosition = fromColor.B;
                r.EndPosition = To.GetPpColor().GetActualColor(ConversionContext.Current.ColorScheme).B;
                t.Insert(shape, r);
            }
        }
    }
}
