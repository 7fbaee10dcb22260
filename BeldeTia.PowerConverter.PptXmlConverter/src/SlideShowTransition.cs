/*
 * Stores a slide transition's effect and advance rules, and derives its length in frames from the
 * speed and the current conversion frame rate.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Xml.Schema;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public partial class SlideShowTransition {
        public PpEntryEffect EntryEffect;
        public double AdvanceTime;
        public bool AdvanceOnClick;
        public bool AdvanceOnTime;

        // The speed the transition plays in  Seconds
        public int Speed;

        /// <summary>
        /// The frame count is a quarter of Speed times frame rate, at least 5; with no effect it is
        /// 5. For example, Speed 4 at frame rate 12 gives 12 frames.
        /// </summary>
        public int FrameDuration { get { return (EntryEffect != PpEntryEffect.None) ? (int)Math.Max(Speed * ConversionContext.Current.ConversionOptions.FrameRate / 2 * 0.5, 5d) : 5; } }
    }
}
