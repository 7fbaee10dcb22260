/*
 * Converts filter and motion-path effects read from XML attributes into Animation entries, which
 * it inserts into an AnimationTable for one animated object. Each class overrides GetAnimation.
 * The caller passes the timeline effect, the behavior that holds its timing, the table, the target
 * object and the frame where the effect begins. Both classes turn seconds into frames using the
 * frame rate from ConversionContext.Current, and both add a per-letter or per-word delay when the
 * object maps to a text group. FilterEffect picks alpha, ratio or X/Y entries by filter type and
 * by the object's ClipDepth. MotionEffect walks the parsed path twice: the first pass sums segment
 * lengths, and the second gives each segment a share of the duration in proportion to its length.
 */
using System;
using System.Runtime.InteropServices;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    /// <summary>
    /// Filter effect whose Type, Subtype and Reveal come from XML attributes; GetAnimation reads
    /// them to choose which property to animate and in which direction.
    /// </summary>
    public class FilterEffect : AnimationEffect
    {
        /// <summary>
        /// A nonzero value makes GetAnimation treat the effect as revealing the object. Several
        /// branches instead test behavior.FilterEffect.Reveal for exactly -1, so a positive value
        /// and -1 can lead to opposite directions there.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public int Reveal;

        /// <summary>
        /// Typed view of SubTypeInt. The cast does no range check, so an integer outside the enum
        /// matches no case and leaves every subtype switch without an offset.
        /// </summary>
        public MsoFilterSubType SubType { get => (MsoFilterSubType)this.SubTypeInt; }

        /// <summary>
        /// Raw integer read from the XML attribute named Subtype; SubType exposes it as
        /// MsoFilterSubType.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Subtype")]
        public int SubTypeInt;

        /// <summary>
        /// Typed view of TypeInt. A value matching none of the type branches in GetAnimation makes
        /// it insert nothing at all.
        /// </summary>
        public MsoFilterType Type { get => (MsoFilterType)this.TypeInt; }

        /// <summary>
        /// Raw integer read from the XML attribute named Type.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Type")]
        public int TypeInt;

        /// <summary>
        /// Builds the entries for one filter behavior on one animated object. It first works out a
        /// start delay for text split by letter or word, then shortens the duration by 2 frames for
        /// reveals and picks the bounds to position against. It then branches on Type. Each branch
        /// inserts alpha, ratio or X/Y entries into t, with StartTime set to startFrame and
        /// StartDelay set to the computed delay. Objects whose ClipDepth is -1 mostly receive a 250
        /// to 255 alpha entry instead of the type's own entry.
        /// </summary>
        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame)
        {
            TextUnitEffect unitEffect = effect.EffectInformation.TextUnitEffect;
            int startDelay = 0;
            // Two frame counts: duration is truncated to an int from the behavior's seconds, while
            // effectDuration keeps the fraction from the whole effect's timing. For example, 0.75
            // s at 30 frames gives 22 and 22.5.
            int duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
            double effectDuration = (effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);

            // handle text animation
            if (ConversionContext.Current.TextGroupMappings[shape.ID] != null)
            {
                // Letter-by-letter text waits effectDuration times the mapping's Letter value
                // times IterateInterval, rounded up. For example, 12 frames, Letter 3 and
                // IterateInterval 0.1 give ceil(3.6) = 4 frames, or 16 when AnimateBackground
                // first adds one whole effect duration.
                if (unitEffect == TextUnitEffect.ByLetter)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        startDelay += (int)effectDuration;
                    startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Letter * effect.IterateInterval);
                }
                else if (unitEffect == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        startDelay += (int)effectDuration;
                    // Same delay rule as the letter case, using the mapping's Word value instead.
                    startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Word * effect.IterateInterval);
                }
            }
            else
            {
                // An object without its own text mapping may still be tied through Masks to
                // another ID that has one. In that case the delay is taken from that mapping, so
                // the object receives the same delay the mapped ID would.
                if (ConversionContext.Current.Masks[shape.ID] != null)
                    if (ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]] != null)
                        if (unitEffect == TextUnitEffect.ByLetter)
                        {
                            if (effect.EffectInformation.AnimateBackground)
                                startDelay += (int)effectDuration;
                            startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]]).Letter * effect.IterateInterval);
                        }
                        else if (unitEffect == TextUnitEffect.ByWord)
                        {
                            if (effect.EffectInformation.AnimateBackground)
                                startDelay += (int)effectDuration;
                            startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shape.ID]]).Word * effect.IterateInterval);
                        }
            }
            effectDuration++;
            // Positions below use the bounds of the group shape named by GroupName when one exists
            // on the slide, and otherwise the object's own bounds. If several shapes share that
            // name, the last one in Slide.Shapes wins.
            System.Drawing.Rectangle rect = (shape.Source as ShapeInfo).Bounds;
            if ((shape.Source as ShapeInfo).GroupName != null)
            {
                foreach (ShapeInfo si in (shape.Source as ShapeInfo).Slide.Shapes)
                    if (si.Name == (shape.Source as ShapeInfo).GroupName)
                        rect = si.Bounds;
            }

            bool revealIn = Reveal != 0;

            // For example, a 1 second behavior at 30 frames gives 30 frames, cut to 28. Only the
            // Fade branch below clamps the result back to at least 2.
            if (revealIn)
                // To cause flicker use faster fade in. "- 2" comes from use of "From To" in StrokeStyle.
                // Without flicker the animation can in some cases occur after the object becomes visible,
                // appearing as gradual appearance instead of flicking into view.
                duration -= 2;

            Animation anim;
            // Fade is the only type that animates alpha across its full range: a reveal goes 0 to
            // 255 and a hide 255 to 0, with neither PlaceAtBegin nor RemoveAtEnd set. It ignores
            // ClipDepth.
            if (Type == MsoFilterType.Fade)
            {
                if (revealIn)
                {
                    // Ensures the fade never has fewer than 2 frames, even after the reveal
                    // reduction.
                    if (duration < 2)
                        duration = 2;
                    anim = new Animation();
                    anim.Property = "Alpha";
                    anim.StartDelay = startDelay;
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.Relative = false;
                    anim.StartPosition = 0;
                    anim.EndPosition = 255;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.Relative = false;
                    anim.StartPosition = 255;
                    anim.EndPosition = 0;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Wheel)
            {
                // Objects with a ClipDepth other than -1 get a Ratio change between 0 and 0xffff,
                // placed at the start and removed at the end of the entry. revealIn picks the
                // direction.
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Ratio";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    if (revealIn)
                    {
                        anim.StartPosition = 0;
                        anim.EndPosition = 0xffff;
                    }
                    else
                    {
                        anim.StartPosition = 0xffff;
                        anim.EndPosition = 0;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    // Fallback for objects with ClipDepth -1: an alpha change from 250 to 255 over
                    // the duration, left in place afterwards. The same entry recurs in most later
                    // branches.
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Wedge)
            {
                if (shape.ClipDepth != -1)
                {
                    // Alpha stays at 255 from start to end, so this entry only places the object
                    // for the duration and removes it afterwards; no value changes.
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = 255;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Circle || Type == MsoFilterType.Diamond)
            {
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Ratio";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    // Direction depends only on SubType. Out runs the ratio from 0xffff down to 0
                    // and any other subtype runs from 0 up to 0xffff, whichever Reveal value
                    // behavior.FilterEffect holds.
                    if (behavior.FilterEffect.Reveal == -1)
                    {
                        if (behavior.FilterEffect.SubType == MsoFilterSubType.Out)
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 0;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                        else
                        {
                            anim.StartPosition = 0;
                            anim.EndPosition = 0xffff;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                    }
                    else
                    {
                        if (behavior.FilterEffect.SubType == MsoFilterSubType.Out)
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 0;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                        else
                        {
                            anim.StartPosition = 0;
                            anim.EndPosition = 0xffff;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                    }
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Box)
            {
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Ratio";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    // The reverse of the Circle and Diamond rule: subtype In runs 0xffff to 0 and
                    // every other subtype runs 0 to 0xffff, again regardless of Reveal.
                    if (behavior.FilterEffect.Reveal == -1)
                    {
                        if (behavior.FilterEffect.SubType == MsoFilterSubType.In)
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 0;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                        else
                        {
                            anim.StartPosition = 0;
                            anim.EndPosition = 0xffff;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                    }
                    else
                    {
                        if (behavior.FilterEffect.SubType == MsoFilterSubType.In)
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 0;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                        else
                        {
                            anim.StartPosition = 0;
                            anim.EndPosition = 0xffff;
                            anim.Relative = false;
                            t.Insert(shape, anim);
                        }
                    }
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    // Fixed 5-frame alpha change here, independent of the computed duration.
                    anim.Duration = 5;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Strips)
            {
                if (shape.ClipDepth != -1)
                {
                    ShapeInfo si = (shape.Source as ShapeInfo);
                    // x1 and y1 start at the rect's centre scaled by 20, the same as x2 and y2.
                    // Only the subtype switch moves x1, so the Y entry below keeps a constant
                    // value and the object moves horizontally.
                    int x1 = ((rect.X) * 20) + ((rect.Width) * 20) / 2;
                    int y1 = ((rect.Y) * 20) + ((rect.Height) * 20) / 2;
                    int x2 = (rect.X * 20) + (rect.Width * 20) / 2;
                    int y2 = (rect.Y * 20) + (rect.Height * 20) / 2;
                    int durationInner = duration;

                    switch (behavior.FilterEffect.SubType)
                    {
                        // Right-going subtypes start two scaled widths to the left. For example, X
                        // 100 and Width 50 give a centre of 2000 + 500 = 2500 and x1 = 2500 - 2000
                        // = 500. Left-going subtypes start at 4500, and other subtypes leave x1 at
                        // the centre.
                        case MsoFilterSubType.UpRight:
                            x1 -= ((rect.Width) * 20) * 2;
                            break;
                        case MsoFilterSubType.DownRight:
                            x1 -= ((rect.Width) * 20) * 2;
                            break;
                        case MsoFilterSubType.UpLeft:
                            x1 += ((rect.Width) * 20) * 2;
                            break;
                        case MsoFilterSubType.DownLeft:
                            x1 += ((rect.Width) * 20) * 2;
                            break;
                    }
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "X";
                    anim.Duration = durationInner;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    // A reveal moves from the offset point to the centre; a hide moves from the
                    // centre out to the offset point.
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        anim.StartPosition = x1;
                        anim.EndPosition = x2;
                    }
                    else
                    {
                        anim.StartPosition = x2;
                        anim.EndPosition = x1;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Y";
                    anim.Duration = durationInner;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        anim.StartPosition = y1;
                        anim.EndPosition = y2;
                    }
                    else
                    {
                        anim.StartPosition = y2;
                        anim.EndPosition = y1;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Wipe)
            {
                if (shape.ClipDepth != -1)
                {
                    ShapeInfo si = (shape.Source as ShapeInfo);
                    int x1 = (rect.X * 20) + (rect.Width * 20) / 2;
                    int y1 = (rect.Y * 20) + (rect.Height * 20) / 2;
                    int x2 = (rect.X * 20) + (rect.Width * 20) / 2;
                    int y2 = (rect.Y * 20) + (rect.Height * 20) / 2;
                    int durationInner = duration;

                    // A reveal offsets the start point by one full scaled width or height and ends
                    // at the centre: Right with X 100 and Width 50 runs from 3500 to 2500. A hide
                    // instead offsets the end point the opposite way, so Right runs from 2500 to
                    // 1500.
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        switch (behavior.FilterEffect.SubType)
                        {
                            case MsoFilterSubType.Right:
                                x1 += (rect.Width * 20);
                                break;
                            case MsoFilterSubType.Down:
                                y1 += (rect.Height * 20);
                                break;
                            case MsoFilterSubType.Left:
                                x1 -= (rect.Width * 20);
                                break;
                            case MsoFilterSubType.Up:
                                y1 -= (rect.Height * 20);
                                break;
                        }
                    }
                    else
                    {
                        switch (behavior.FilterEffect.SubType)
                        {
                            case MsoFilterSubType.Right:
                                x2 -= (rect.Width * 20);
                                break;
                            case MsoFilterSubType.Down:
                                y2 -= (rect.Height * 20);
                                break;
                            case MsoFilterSubType.Left:
                                x2 += (rect.Width * 20);
                                break;
                            case MsoFilterSubType.Up:
                                y2 += (rect.Height * 20);
                                break;
                        }
                    }
                    // Both X and Y entries are always inserted; the axis the subtype does not
                    // touch has equal start and end values.
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "X";
                    anim.Duration = durationInner;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = x1;
                    anim.EndPosition = x2;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Y";
                    anim.Duration = durationInner;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = y1;
                    anim.EndPosition = y2;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.RandomBar || Type == MsoFilterType.Dissolve)
            {
                if (shape.ClipDepth != -1)
                {
                    // A relative X change from 0 to 0 leaves the position alone. The entry only
                    // places the object at its start and removes it at its end.
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "X";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = 0;
                    anim.EndPosition = 0;
                    anim.Relative = true;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Slide)
            {
                ShapeInfo si = (shape.Source as ShapeInfo);
                // FromRight with X 100 and Width 50 gives x1 = 3500 against a centre of 2500. The
                // other From subtypes offset x1 or y1 by one scaled width or height in their own
                // direction.
                int x1 = (rect.X * 20) + (rect.Width * 20) / 2;
                int y1 = (rect.Y * 20) + (rect.Height * 20) / 2;
                int x2 = (rect.X * 20) + (rect.Width * 20) / 2;
                int y2 = (rect.Y * 20) + (rect.Height * 20) / 2;

                switch (behavior.FilterEffect.SubType)
                {
                    case MsoFilterSubType.FromRight:
                        x1 += (rect.Width * 20);
                        break;
                    case MsoFilterSubType.FromBottom:
                        y1 += (rect.Height * 20);
                        break;
                    case MsoFilterSubType.FromLeft:
                        x1 -= (rect.Width * 20);
                        break;
                    case MsoFilterSubType.FromTop:
                        y1 -= (rect.Height * 20);
                        break;
                }

                // Objects with a ClipDepth other than -1 are held at the centre for the duration
                // instead of moving.
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "X";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = x2;
                    anim.EndPosition = x2;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Y";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    anim.StartPosition = y2;
                    anim.EndPosition = y2;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else if (effect.EffectType != 29)
                // if it's not an opacity then ...
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "X";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    // A reveal slides in from the offset to the centre. Otherwise the object
                    // leaves from the centre to the offset, on the side named by the subtype.
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        anim.StartPosition = x1;
                        anim.EndPosition = x2;
                    }
                    else
                    {
                        anim.StartPosition = x2;
                        anim.EndPosition = x1;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Y";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        anim.StartPosition = y1;
                        anim.EndPosition = y2;
                    }
                    else
                    {
                        anim.StartPosition = y2;
                        anim.EndPosition = y1;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    // opacity
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Barn)
            {
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Ratio";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;

                    // For a reveal, In subtypes open from 1 to 0xffff and the rest close from
                    // 0xffff to 1. For a hide, Out subtypes close and the rest open. The low end
                    // here is 1, not 0 as in the Wheel and Circle branches.
                    if (behavior.FilterEffect.Reveal != 0)
                    {
                        if (SubType == MsoFilterSubType.InVertical || SubType == MsoFilterSubType.InHorizontal)
                        {
                            anim.StartPosition = 1;
                            anim.EndPosition = 0xffff;
                        }
                        else
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 1;
                        }
                    }
                    else
                    {
                        if (SubType == MsoFilterSubType.OutVertical || SubType == MsoFilterSubType.OutHorizontal)
                        {
                            anim.StartPosition = 0xffff;
                            anim.EndPosition = 1;
                        }
                        else
                        {
                            anim.StartPosition = 1;
                            anim.EndPosition = 0xffff;
                        }
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
            else if (Type == MsoFilterType.Plus || Type == MsoFilterType.Checkerboard || Type == MsoFilterType.Blinds)
            {
                if (shape.ClipDepth != -1)
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Ratio";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = true;
                    anim.RemoveAtEnd = true;
                    // Only a Reveal of exactly -1 opens from 1 to 0xffff; any other value,
                    // positive ones included, closes from 0xffff to 1.
                    if (behavior.FilterEffect.Reveal == -1)
                    {
                        anim.StartPosition = 1;
                        anim.EndPosition = 0xffff;
                    }
                    else
                    {
                        anim.StartPosition = 0xffff;
                        anim.EndPosition = 1;
                    }
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
                else
                {
                    anim = new Animation();
                    anim.StartDelay = startDelay;
                    anim.Property = "Alpha";
                    anim.Duration = duration;
                    anim.StartTime = startFrame;
                    anim.PlaceAtBegin = false;
                    anim.RemoveAtEnd = false;
                    anim.StartPosition = 250;
                    anim.EndPosition = 255;
                    anim.Relative = false;
                    t.Insert(shape, anim);
                }
            }
        }
    }

    /// <summary>
    /// Motion-path effect: Path holds the segment string, and AutoReverse doubles both the path and
    /// its time. GetAnimation turns each segment into X and Y entries.
    /// </summary>
    public class MotionEffect : AnimationEffect
    {
        /// <summary>
        /// When true, the path is followed forward and then backward within twice the behavior
        /// duration.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("autoReverse")]
        public bool AutoReverse;

        [System.Xml.Serialization.XmlAttribute()]
        public int ByX;

        [System.Xml.Serialization.XmlAttribute()]
        public int ByY;

        [System.Xml.Serialization.XmlAttribute()]
        public int FromX;

        [System.Xml.Serialization.XmlAttribute()]
        public int FromY;

        /// <summary>
        /// Handed to MotionPath.GetPath, which yields the Move, Line and Curve segments whose V
        /// values are scaled by the presentation size below.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("path")]
        public string Path;

        [System.Xml.Serialization.XmlAttribute()]
        public int ToX;

        [System.Xml.Serialization.XmlAttribute()]
        public int ToY;

        /// <summary>
        /// Builds the entries for one motion path on one animated object. The delay is folded into
        /// startFrame and alpha is pinned. A first pass over the path then sums segment lengths in
        /// the scaled coordinate space. A second pass emits one-frame X/Y pins for Moves, and
        /// straight or curved X/Y entries for Lines and Curves, each lasting totalDuration times
        /// its length over the total. Both passes compute points the same way, so the shares are
        /// measured against the same sum.
        /// </summary>
        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shapeObj, int startFrame)
        {
            ShapeInfo shape = shapeObj.Source as ShapeInfo;
            TextUnitEffect unitEffect = effect.EffectInformation.TextUnitEffect;
            int startDelay = 0;
            int duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
            // Doubling here pairs with the mirrored path built below, so the return trip gets as
            // much time as the outward one. For example, 2 s at 30 frames becomes 120 frames.
            if (AutoReverse)
            {
                duration *= 2;
            }

            double effectDuration = (effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);

            // handle text animation
            if (ConversionContext.Current.TextGroupMappings[shapeObj.ID] != null)
            {
                // Same per-letter and per-word delay as FilterEffect, but without the Masks
                // fallback, so an object reached only through Masks gets no delay.
                if (unitEffect == TextUnitEffect.ByLetter)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        startDelay += (int)effectDuration;
                    startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shapeObj.ID]).Letter * effect.IterateInterval);
                }
                else if (unitEffect == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        startDelay += (int)effectDuration;
                    startDelay += (int)Math.Ceiling(effectDuration * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shapeObj.ID]).Word * effect.IterateInterval);
                }
            }
            effectDuration++;
            // The delay is folded into startFrame, so every entry below carries it in StartTime
            // instead of using StartDelay as FilterEffect does.
            startFrame += startDelay;
            // Counts frames already used from startFrame; it grows as each Move pin or segment is
            // emitted.
            int time = 0;

            // This is a workaround to ensure that shapes appear at the correct time.
            // Intended location of appear is delayed too much.
            Animation animAlpha = new Animation();
            // Alpha is pinned at 255 for one frame at the already delayed start frame.
            animAlpha.Duration = 1;
            animAlpha.Property = "Alpha";
            animAlpha.StartTime = startFrame;
            animAlpha.StartPosition = 255;
            animAlpha.EndPosition = 255;
            animAlpha.Relative = false;
            t.Insert(shapeObj, animAlpha);

            // For AutoReverse the array is doubled, and the second half runs each element of the
            // first half backwards, from the last to the first, ending where that element
            // started: [Move A, Line B, Line C] returns along Line B, Line A and a Move to A
            // where it already is. A reversed Curve swaps its ends and its control points.
            MotionPath[] path = MotionPath.GetPath(Path);
            if (AutoReverse)
            {
                MotionPath[] path1 = new MotionPath[path.Length * 2];
                for (int i = 0; i < path.Length; i++)
                    path1[i] = path[i];
                for (int i = 0; i < path.Length; i++)
                {
                    MotionPath forward = path[path.Length - 1 - i], before = path[Math.Max(0, path.Length - 2 - i)], back = new MotionPath();
                    back.PathType = forward.PathType;
                    if (forward.PathType == MotionPathType.Curve)
                    {
                        back.V1 = forward.V7; back.V2 = forward.V8; back.V3 = forward.V5; back.V4 = forward.V6;
                        back.V5 = forward.V3; back.V6 = forward.V4; back.V7 = forward.V1; back.V8 = forward.V2;
                    }
                    else if (before.PathType == MotionPathType.Curve)
                    {
                        back.V1 = before.V7; back.V2 = before.V8;
                    }
                    else
                    {
                        back.V1 = before.V1; back.V2 = before.V2;
                    }
                    path1[i + path.Length] = back;
                }
                path = path1;
            }
            double x, y;
            // These start at 0, so a Line or Curve that comes before any Move is measured from the
            // origin.
            double lastX = 0, lastY = 0;

            // Keeps the full frame count, because duration is reassigned for each segment in the
            // emit pass.
            int totalDuration = duration;


            int segmentCount = Math.Max(1, path.Length - 1);
            int length = 0;		// first do to calculate the location coordinates.

            for (int i = 0; i < path.Length; i++)
            {
                // When a delay exists, the first element must be a Move, or an exception stops the
                // conversion. Without a delay no such check is made.
                if (i == 0 && startDelay != 0) // Per MS, the start point of any path is always a move type
                {
                    if (path[i].PathType == MotionPathType.Move)
                    {
                        // Each point is the shape's centre scaled by 20, plus V1 and V2 as
                        // fractions of the presentation width and height scaled by 20. For
                        // example, Left 100, Width 50, V1 0.1 and a presentation width of 720 give
                        // 2000 + 500 + 1440 = 3940.
                        x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                        y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;
                        lastX = x;
                        lastY = y;
                    }
                    else
                        throw new Exception("Path is expected to start with move");
                }

                // Moves add nothing to length; they only reset the point the next segment is
                // measured from.
                if (path[i].PathType == MotionPathType.Move) // Type 0
                {
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;
                    lastX = x;
                    lastY = y;
                }
                else if (path[i].PathType == MotionPathType.Line) // Type 1
                {
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;

                    double xDiff = x - lastX;
                    double yDiff = y - lastY;

                    // Distances are truncated to whole units before being added: a 3 by 4 offset
                    // adds 5, and a 1 by 1 offset adds 1.
                    int dist = (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
                    length += dist;
                    lastX = x;
                    lastY = y;
                }
                else if (path[i].PathType == MotionPathType.Curve) // Type 2
                {
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;

                    double cx = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V3 * ConversionContext.Current.Presentation.Width * 20;
                    double cy = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V4 * ConversionContext.Current.Presentation.Height * 20;
                    double cx1 = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V5 * ConversionContext.Current.Presentation.Width * 20;
                    double cy1 = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V6 * ConversionContext.Current.Presentation.Height * 20;
                    double nextx = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V7 * ConversionContext.Current.Presentation.Width * 20;
                    double nexty = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V8 * ConversionContext.Current.Presentation.Height * 20;
                    double xDiff = x - lastX; // x coordinate of start point
                    double yDiff = y - lastY; // y coordinate of start point

                    double xDiff1 = cx - x;	// x coord of control point 1
                    double yDiff1 = cy - y;	// y coord of control point 1

                    double xDiff2 = cx1 - cx; // x coord of control point 2
                    double yDiff2 = cy1 - cy; // y coord of control point 2

                    double xDiff3 = nextx - cx1; // x coord of end point
                    double yDiff3 = nexty - cy1; // y coord of end point
                    // A curve's length is approximated by its control polygon: last point to
                    // start, start to first control, first control to second, and second control
                    // to end, each truncated separately.
                    int dist = (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
                    dist += (int)Math.Sqrt(xDiff1 * xDiff1 + yDiff1 * yDiff1);
                    dist += (int)Math.Sqrt(xDiff2 * xDiff2 + yDiff2 * yDiff2);
                    dist += (int)Math.Sqrt(xDiff3 * xDiff3 + yDiff3 * yDiff3);
                    length += dist;
                    // The curve's end point, not its start, becomes the reference for the next
                    // segment.
                    lastX = nextx;
                    lastY = nexty;
                }
            }
            // Emit pass: the same walk as above, now inserting entries and advancing time by each
            // segment's share.
            for (int i = 0; i < path.Length; i++)
            {
                // In this pass the pinned Move is followed by the regular Move branch for the same
                // element. A delayed path therefore spends two frames pinned at its first point
                // before moving.
                if (i == 0 && startDelay != 0) // Per MS, the start point of any path is always a move type
                {
                    if (path[i].PathType == MotionPathType.Move)
                    {
                        x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                        y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;
                        animAlpha = new Animation();
                        animAlpha.Duration = 1;
                        animAlpha.Property = "X";
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = x;
                        animAlpha.EndPosition = x;
                        animAlpha.Relative = false;
                        t.Insert(shapeObj, animAlpha);
                        animAlpha = new Animation();
                        animAlpha.Duration = 1;
                        animAlpha.Property = "Y";
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = y;
                        animAlpha.EndPosition = y;
                        animAlpha.Relative = false;
                        t.Insert(shapeObj, animAlpha);
                        time++;
                        lastX = x;
                        lastY = y;
                    }
                    else
                        throw new Exception("Path is expected to start with move");
                }

                // A Move becomes one-frame X and Y entries with equal start and end, which jump
                // the object there, and uses up one frame of time.
                if (path[i].PathType == MotionPathType.Move) // Type 0
                {
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;
                    animAlpha = new Animation();
                    animAlpha.Duration = 1;
                    animAlpha.Property = "X";
                    animAlpha.StartTime = time + startFrame;
                    animAlpha.StartPosition = x;
                    animAlpha.EndPosition = x;
                    animAlpha.Relative = false;
                    t.Insert(shapeObj, animAlpha);
                    animAlpha = new Animation();
                    animAlpha.Duration = 1;
                    animAlpha.Property = "Y";
                    animAlpha.StartTime = time + startFrame;
                    animAlpha.StartPosition = y;
                    animAlpha.EndPosition = y;
                    animAlpha.Relative = false;
                    t.Insert(shapeObj, animAlpha);
                    time++;
                    lastX = x;
                    lastY = y;
                }
                else if (path[i].PathType == MotionPathType.Line) // Type 1
                {
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;

                    double xDiff = x - lastX;
                    double yDiff = y - lastY;

                    duration = (totalDuration * i) / segmentCount - time;

                    int dist = (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);

                    // Frames are shared by length with integer division. For example,
                    // totalDuration 60 with a 300-unit segment out of 400 gives 45, and the
                    // remaining 100-unit segment gets 15. Truncation can leave the sum a few
                    // frames short of totalDuration.
                    duration = length > 0 ? totalDuration * dist / length : 0;

                    // A segment whose share rounds to 0 inserts nothing, but lastX and lastY still
                    // advance, so the next segment starts from its end.
                    if (duration > 0)
                    {

                        animAlpha = new Animation();
                        animAlpha.Duration = duration;
                        animAlpha.Property = "X";
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = lastX;
                        animAlpha.EndPosition = x;
                        animAlpha.Relative = false;
                        t.Insert(shapeObj, animAlpha);
                        animAlpha = new Animation();
                        animAlpha.Duration = duration;
                        animAlpha.Property = "Y";
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = lastY;
                        animAlpha.EndPosition = y;
                        animAlpha.Relative = false;
                        t.Insert(shapeObj, animAlpha);
                    }
                    time += duration;
                    lastX = x;
                    lastY = y;
                }
                else if (path[i].PathType == MotionPathType.Curve) // Type 2
                {
                    duration = (totalDuration * i) / segmentCount - time;
                    x = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V1 * ConversionContext.Current.Presentation.Width * 20;
                    y = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V2 * ConversionContext.Current.Presentation.Height * 20;

                    double cx = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V3 * ConversionContext.Current.Presentation.Width * 20;
                    double cy = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V4 * ConversionContext.Current.Presentation.Height * 20;
                    double cx1 = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V5 * ConversionContext.Current.Presentation.Width * 20;
                    double cy1 = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V6 * ConversionContext.Current.Presentation.Height * 20;
                    double nextx = shape.Bounds.Left * 20 + shape.Bounds.Width * 10 + path[i].V7 * ConversionContext.Current.Presentation.Width * 20;
                    double nexty = shape.Bounds.Top * 20 + shape.Bounds.Height * 10 + path[i].V8 * ConversionContext.Current.Presentation.Height * 20;
                    double xDiff = x - lastX; // x coordinate of start point
                    double yDiff = y - lastY; // y coordinate of start point

                    double xDiff1 = cx - x;	// x coord of control point 1
                    double yDiff1 = cy - y;	// y coord of control point 1

                    double xDiff2 = cx1 - cx; // x coord of control point 2
                    double yDiff2 = cy1 - cy; // y coord of control point 2

                    double xDiff3 = nextx - cx1; // x coord of end point
                    double yDiff3 = nexty - cy1; // y coord of end point
                    int dist = (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
                    dist += (int)Math.Sqrt(xDiff1 * xDiff1 + yDiff1 * yDiff1);
                    dist += (int)Math.Sqrt(xDiff2 * xDiff2 + yDiff2 * yDiff2);
                    dist += (int)Math.Sqrt(xDiff3 * xDiff3 + yDiff3 * yDiff3);
                    // Curve timing uses the same control-polygon length as the first pass, so its
                    // share is measured against the same total.
                    duration = length > 0 ? totalDuration * dist / length : 0;
                    if (duration > 0)
                    {
                        animAlpha = new Animation();
                        animAlpha.Duration = duration;
                        animAlpha.Property = "X";
                        // Curve entries start at the segment's own start point rather than lastX,
                        // and carry the control points for X and Y separately with Curved set. The
                        // stretch from lastX to that start counts toward the duration but is not
                        // animated.
                        animAlpha.ControlPosition1 = cx;
                        animAlpha.ControlPosition2 = cx1;
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = x;
                        animAlpha.EndPosition = nextx;
                        animAlpha.Relative = false;
                        animAlpha.Curved = true;
                        t.Insert(shapeObj, animAlpha);
                        animAlpha = new Animation();
                        animAlpha.Duration = duration;
                        animAlpha.Property = "Y";
                        animAlpha.ControlPosition1 = cy;
                        animAlpha.ControlPosition2 = cy1;
                        animAlpha.StartTime = time + startFrame;
                        animAlpha.StartPosition = y;
                        animAlpha.EndPosition = nexty;
                        animAlpha.Relative = false;
                        animAlpha.Curved = true;
                        t.Insert(shapeObj, animAlpha);
                    }
                    // time advances by the share even when it is zero, so consecutive zero-length
                    // segments keep the same start frame.
                    time += duration;
                    lastX = nextx;
                    lastY = nexty;
                }
            }
        }
    }
}
