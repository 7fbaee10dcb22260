/*
 * Turns a TimeLine XML node into a TimelineInfo using XmlSerializer, then attaches the owning
 * slide. A missing MainSequence is replaced by an empty array. If the MainSequence element has a
 * non-empty NarrationTiming attribute and at least one effect starts on a page or shape click,
 * that attribute is split on '|' and parsed into NarrationTimings.
 */
using System;
using System.Xml;
using System.Xml.Serialization;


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
    }
}
