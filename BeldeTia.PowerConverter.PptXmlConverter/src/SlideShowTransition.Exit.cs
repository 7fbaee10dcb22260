/*
 * Adds the exit animation for a slide's transition to an animation table, chosen by the slide's
 * entry effect. Every animation starts four frames after the given start frame. Push effects move
 * the whole slide one full presentation width or height off the stage, measured in twips (twenty
 * per unit). A fade ramps alpha to zero in half the time. Cover, smooth fade, newsflash and
 * plus-out effects add nothing, so the slide gets no exit animation for them.
 */
using System.Xml.Serialization;
using System.Drawing;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Actions;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public partial class SlideShowTransition
    {

        public void GetTransitionExitAnimations(AnimationTable table,  AnimatedObject slide, int startFrame, BitStreamWriter writer)
        {
            // Exit begins four frames after startFrame, so startFrame 10 gives start 14; the
            // offset is a literal and does not follow FrameDuration.
            int start = startFrame;
            start += 4;

            Rectangle rect = new Rectangle(0, 0, ConversionContext.Current.Presentation.Width * 20, ConversionContext.Current.Presentation.Height * 20);

            Animation animation;

            switch (this.EntryEffect)
            {
                case PpEntryEffect.PushDown:

                    // Y goes from 0 to the full height in twips, so a 540-high presentation ends
                    // at 10800, pushing the slide down off the stage.
                    animation = new Animation();
                    animation.Property = "Y";
                    animation.StartTime = start;
                    animation.Duration = this.FrameDuration;
                    animation.StartPosition = 0;
                    animation.EndPosition = ConversionContext.Current.Presentation.Height * 20;
                    table.Insert(slide, animation);
                    break;
                case PpEntryEffect.PushUp:
                    // Same move as PushDown with a negative end, so the slide leaves through the
                    // top.
                    animation = new Animation();
                    animation.Property = "Y";
                    animation.StartTime = start;
                    animation.Duration = this.FrameDuration;
                    animation.StartPosition = 0;
                    animation.EndPosition = -ConversionContext.Current.Presentation.Height * 20;
                    table.Insert(slide, animation);
                    break;
                case PpEntryEffect.PushLeft:
                    // X ends at minus the width in twips, off the left edge; PushRight mirrors
                    // this with a positive end.
                    animation = new Animation();
                    animation.Property = "X";
                    animation.StartTime = start;
                    animation.Duration = this.FrameDuration;
                    animation.StartPosition = 0;
                    animation.EndPosition = -ConversionContext.Current.Presentation.Width * 20;
                    table.Insert(slide, animation);
                    break;
                case PpEntryEffect.PushRight:
                    animation = new Animation();
                    animation.Property = "X";
                    animation.StartTime = start;
                    animation.Duration = this.FrameDuration;
                    animation.StartPosition = 0;
                    animation.EndPosition = ConversionContext.Current.Presentation.Width * 20;
                    table.Insert(slide, animation);
                    break;
                case PpEntryEffect.Fade:
                    animation = new Animation();
                    animation.Property = "Alpha";
                    animation.StartTime = start;
                    // Integer division gives 2 frames, so alpha drops from 255 to 0 twice as fast
                    // as a push moves.
                    animation.Duration = this.FrameDuration/2;
                    animation.StartPosition = 255;
                    animation.EndPosition = 0;
                    table.Insert(slide, animation);
                    break;
                // These effects insert nothing, and any value not listed falls out of the switch
                // the same way.
                case PpEntryEffect.CoverLeft:
                    break;
                case PpEntryEffect.CoverUp:
                    break;
                case PpEntryEffect.CoverRight:
                    break;
                case PpEntryEffect.CoverDown:
                    break;
                case PpEntryEffect.CoverLeftUp:
                    break;
                case PpEntryEffect.CoverRightUp:
                    break;
                case PpEntryEffect.CoverLeftDown:
                    break;
                case PpEntryEffect.CoverRightDown:
                    break;
                case PpEntryEffect.FadeSmoothly:
                    break;
                case PpEntryEffect.Newsflash:
                    break;
                case PpEntryEffect.PlusOut:
                    break;
            }
        }
    }
}
