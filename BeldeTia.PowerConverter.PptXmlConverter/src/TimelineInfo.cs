/*
 * Turns a TimeLine XML node into a TimelineInfo using XmlSerializer, then attaches the owning
 * slide. A missing MainSequence is replaced by an empty array. If the MainSequence element has a
 * non-empty NarrationTiming attribute and at least one effect starts on a page or shape click,
 * that attribute is split on '|' and parsed into NarrationTimings. GetAnimations hands each
 * behavior of the effects that apply to one placed piece to its effect object, at the frame where
 * GetNonShapeAnimations starts that effect's step.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Rendalio.SwfSource;


namespace BeldeTia.PowerConverter.PptXmlConverter
{
    [XmlRoot("TimeLine")]
    public partial class TimelineInfo
    {
        //------------ Objects ------------
        private double[] NarrationTimings = null;
        /// <summary>
        /// Overwritten with the caller's slide after deserialization.
        /// </summary>
        [XmlIgnore]
        public SlideInfo Slide;
        [XmlArray("MainSequence"), XmlArrayItem("Effect")]
        public TimelineEffect[] MainSequence;
        //------------ \Objects ------------


        //------------ De-Serialize ------------
        public static TimelineInfo GetTimelineInfo(SlideInfo slide, XmlNode timelineNode)
        {
            //-------- Create Serializer --------
            XmlSerializer generalOptionsSerializer = new XmlSerializer(typeof(TimelineInfo));

            //-------- De-Serialize --------
            TimelineInfo timelineInfo = ((TimelineInfo)(generalOptionsSerializer.Deserialize(new XmlNodeReader(timelineNode))));

            //additional data
            timelineInfo.Slide = slide;
            // In this case NarrationTimings stays null and the attribute is never read.
            if (timelineInfo.MainSequence == null)
            {
                // Ensures the returned MainSequence is never null.
                timelineInfo.MainSequence = new TimelineEffect[] { };
                return timelineInfo;
            }
            else
            {
            // --------Check if narration timing is needed --------

            if (timelineNode["MainSequence"].Attributes["NarrationTiming"] != null)
            {
                if (timelineNode["MainSequence"].Attributes["NarrationTiming"].Value != null)
                {
                    if (timelineNode["MainSequence"].Attributes["NarrationTiming"].Value != "")
                    {
                        bool bNeedsEffectTimings = false;
                        for (int i = 0; i < timelineInfo.MainSequence.Length; i++)
                        {
                            // Only page-click or shape-click triggers cause narration timings to
                            // be parsed; any other trigger type leaves NarrationTimings null.
                            if (timelineInfo.MainSequence[i].Timing.TriggerType == MsoAnimTriggerType.OnPageClick || timelineInfo.MainSequence[i].Timing.TriggerType == MsoAnimTriggerType.OnShapeClick)
                            {
                                bNeedsEffectTimings = true;
                                break;
                            }
                        }
                        if (bNeedsEffectTimings)
                        {
                            //--------Hack Narraton Timings--------
                            string sSeries = timelineNode["MainSequence"].Attributes["NarrationTiming"].Value;
                            string[] sLines = sSeries.Split('|'); //split by |
                            // The array has one slot per split segment, but the loop fills one
                            // fewer, so the final slot remains 0.
                            timelineInfo.NarrationTimings = new double[sLines.Length];
                            // For "|1.5||2" the split gives ["", "1.5", "", "2"], so the loop runs
                            // for i = 0..2 and stores [1.5, 0, 2], with the fourth slot left at 0.
                            for (int i = 0; i < sLines.Length - 1; i++) // There must be a starting | (sLines[0]=="") so we start at 1
                            {
                                // An empty segment, such as one between two adjacent bars, is
                                // stored as 0 rather than parsed.
                                if (sLines[i + 1] == "")
                                {
                                    timelineInfo.NarrationTimings[i] = 0;
                                }
                                else
                                {
                                    timelineInfo.NarrationTimings[i] = Convert.ToDouble(sLines[i + 1]);
                                }
                            }
                            //-------- Hack Narration Timings --------
                        }
                    }
                }
            }

                return timelineInfo;
            }
        }
        //------------ De-Serialize ------------


        //------------ Shape Animations ------------
        /// <summary>
        /// Inserts into table the animations of every MainSequence effect that applies to the
        /// shape behind o, handing each behavior to the effect object of its Type. Effects start
        /// where GetNonShapeAnimations puts their step (same nextavail cursor), plus the effect's
        /// and the behavior's trigger delays; pieces are filtered as WriteMasks filters them.
        /// </summary>
        public void GetAnimations(AnimationTable table, AnimatedObject o, BitStreamWriter writer)
        {
            ShapeInfo shape = o.Source as ShapeInfo;
            int frameRate = ConversionContext.Current.ConversionOptions.FrameRate;
            // A mask stands for the piece it masks
            object pieceID = ConversionContext.Current.Masks[o.ID] != null ? ConversionContext.Current.Masks[o.ID] : o.ID;
            TextGroupMapping mapping = (TextGroupMapping)ConversionContext.Current.TextGroupMappings[pieceID];
            ushort[] ids = (ushort[])ConversionContext.Current.ShapeIDs[shape];
            // Placed visible by WriteShape; AnimateSlide moves a Visibility 0 object off stage
            o.Visibility = 1;

            // Same cursor as GetNonShapeAnimations (its extraFramesPerAnimation is always 0)
            int nextavail = 1;
            if (Slide.Transition != null)
                nextavail += Slide.Transition.FrameDuration;
            int maxFrameLength = 0;
            double currentFrameHeight = 0;
            int numberOfClickSequences = 0;

            for (int i = 0; i < MainSequence.Length; i++)
            {
                TimelineEffect effect = MainSequence[i];
                if (effect.Timing.TriggerType != MsoAnimTriggerType.WithPrevious || i == 0)
                {
                    if (effect.Timing.TriggerType != MsoAnimTriggerType.AfterPrevious || i == 0)
                        numberOfClickSequences++;
                    currentFrameHeight = 0;
                }
                // Does the effect animate this piece?
                bool applies = effect.AppliesTo(shape) &&
                    !(!effect.EffectInformation.AnimateBackground && mapping == null && ids != null && ids.Length > 1) &&
                    !(effect.Paragraph != 0 && mapping != null && mapping.Paragraph != effect.Paragraph);

                if (effect.Behaviors != null)
                {
                    foreach (TimelineEffectBehavior behavior in effect.Behaviors)
                    {
                        int delay = (int)(effect.Timing.TriggerDelayTime * frameRate);
                        int renderDuration = behavior.Timing.GetActualDuration(effect, behavior) + delay;
                        if (renderDuration > currentFrameHeight)
                            currentFrameHeight = renderDuration;

                        if (!applies) continue;
                        AnimationEffect animationEffect = null;
                        switch (behavior.Type)
                        {
                            case MsoAnimType.Motion: animationEffect = behavior.MotionEffect; break;
                            case MsoAnimType.Color: animationEffect = behavior.ColorEffect; break;
                            case MsoAnimType.Scale: animationEffect = behavior.ScaleEffect; break;
                            case MsoAnimType.Rotation: animationEffect = behavior.RotationEffect; break;
                            case MsoAnimType.Property: animationEffect = behavior.PropertyEffect; break;
                            case MsoAnimType.Command: animationEffect = behavior.CommandEffect; break;
                            case MsoAnimType.Filter: animationEffect = behavior.FilterEffect; break;
                            case MsoAnimType.Set: animationEffect = behavior.SetEffect; break;
                        }
                        if (animationEffect != null)
                            animationEffect.GetAnimation(effect, behavior, table, o, nextavail + delay + (int)(behavior.Timing.TriggerDelayTime * frameRate));
                    }
                    maxFrameLength = (int)currentFrameHeight + 1;
                }

                // Move the cursor once per group that plays together
                if (i == MainSequence.Length - 1 || MainSequence[i + 1].Timing.TriggerType != MsoAnimTriggerType.WithPrevious)
                {
                    if (NarrationTimings != null)
                        if (NarrationTimings.Length > numberOfClickSequences)
                            nextavail += (int)(NarrationTimings[numberOfClickSequences - 1] * frameRate);
                        else
                            nextavail += (int)(effect.Timing.Duration * frameRate);
                    else
                        nextavail += Math.Max(3, maxFrameLength);
                }
            }
        }
        //------------ Shape Animations ------------
    }
}
