/*
 * Holds the timeline effect data read from XML, including timing, behaviours, text and play
 * settings, and the name matching that links an effect to shapes. Several flags store -1 for true.
 * GetActualDuration turns an effect into a frame count for the current slide: it takes the largest
 * text iteration offset among the IDs of the first shape the effect applies to and adds the longer
 * of the behaviour and effect durations. When no shape matches, it falls back to this timing's
 * duration plus trigger delay.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for TimelineEffect.
	/// </summary>
	public class TimelineEffectTiming
	{
		[XmlAttribute]
		public double Accelerate;
		[XmlAttribute]
		public int AutoReverse;
		[XmlAttribute]
		public double Decelerate;
		[XmlAttribute("Duration")]
		public double PptDuration;
		[XmlAttribute]
		public int RepeatCount;
		[XmlAttribute]
		public double RepeatDuration;
		[XmlAttribute]
		public int Restart;
		[XmlAttribute]
		public int RewindAtEnd;
		[XmlAttribute]
		public int SmoothEnd;
		[XmlAttribute]
		public int SmoothStart;
		[XmlAttribute]
		public int Speed;
		[XmlAttribute]
		public double TriggerDelayTime;
		[XmlAttribute("TriggerType")]
		public int TriggerTypeInt;

		[XmlIgnore]
		public double Duration{get{return PptDuration;}}

		/// <summary>
		/// Returns on the first matching shape in slide order; a matching shape with no shape IDs
		/// gives 0.
		/// </summary>
		public int GetActualDuration(TimelineEffect effect, TimelineEffectBehavior behavior)
		{
			SlideInfo slide=ConversionContext.Current.CurrentSlide;
			foreach(ShapeInfo shape in slide.Shapes)
				if(effect.AppliesTo(shape))
				{
                    ushort[] shapeIDs = ConversionContext.Current.ShapeIDs[shape] as ushort[];
					if(shapeIDs==null || shapeIDs.Length==0)
                        return 0;
					int maxIterations=0;
					int iDuration=(int)(behavior.Timing.Duration*ConversionContext.Current.ConversionOptions.FrameRate);
					// A non-empty By value on a property behaviour doubles the behaviour's frame
					// count.
					if(behavior.Type==MsoAnimType.Property && behavior.PropertyEffect.By!="" && behavior.PropertyEffect.By !=null)
						iDuration*=2;// ?? needed because of how "By" value is done... see Y-axis in transparency
					double dDuration=effect.Timing.Duration*ConversionContext.Current.ConversionOptions.FrameRate;
					// Each ID gets the same letter or word offset that SetEffect.GetAnimation
					// computes, and only the largest is kept.
					foreach(ushort shapeID in shapeIDs)
					{
						TextUnitEffect unitEffect=effect.EffectInformation.TextUnitEffect;
						int iterationIntervalOffset=0;
						if(ConversionContext.Current.TextGroupMappings[shapeID]!=null)
						{
							if(unitEffect==TextUnitEffect.ByLetter)
							{
								if(effect.EffectInformation.AnimateBackground)
									iterationIntervalOffset+=(int)dDuration;          // => Gap sometimes!
								iterationIntervalOffset+=(int)Math.Ceiling(dDuration*((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shapeID]).Letter*effect.IterateInterval);
							}
							else if(unitEffect==TextUnitEffect.ByWord)
							{
                                if (effect.EffectInformation.AnimateBackground)
									iterationIntervalOffset+=(int)dDuration;          // => Gap sometimes!
								iterationIntervalOffset+=(int)Math.Ceiling(dDuration*((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shapeID]).Word*effect.IterateInterval);
							}
						}
                        else if (ConversionContext.Current.Masks[shapeID] != null && ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shapeID]] != null)
                        {
                            if (unitEffect == TextUnitEffect.ByLetter)
                            {
                                if (effect.EffectInformation.AnimateBackground)
                                    iterationIntervalOffset += (int)dDuration;          // => Gap sometimes!
                                iterationIntervalOffset += (int)Math.Ceiling(dDuration 
                                    * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shapeID]]).Letter * effect.IterateInterval);
                            }
                            else if (unitEffect == TextUnitEffect.ByWord)
                            {
                                if (effect.EffectInformation.AnimateBackground)
                                    iterationIntervalOffset += (int)dDuration;          // => Gap sometimes!
                                iterationIntervalOffset += (int)Math.Ceiling(dDuration
                                    * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ConversionContext.Current.Masks[shapeID]]).Word * effect.IterateInterval);
                            }
                        }
						if(iterationIntervalOffset > maxIterations)
							maxIterations=iterationIntervalOffset;
					}
					// With behaviour and effect durations of 10 frames and a largest offset of 12,
					// this gives 12+max(10,11)=23, one frame after the set in SetEffect.
					dDuration++; // kludge to ensure that the set happens at the end of the animation
					return (int)(maxIterations+Math.Max(iDuration,dDuration));// another kludge to ensure that the set happens at the end of the animation
				}
            // Fallback example: Duration 1 s and TriggerDelayTime 0.5 s at 20 fps give 30 frames.
            return (int)((Duration + TriggerDelayTime) * ConversionContext.Current.ConversionOptions.FrameRate);
		}

		public MsoAnimTriggerType TriggerType{get{return (MsoAnimTriggerType)TriggerTypeInt;}}
	}

	public class TimelineEffectBehavior
	{
		[XmlAttribute]
		public int Accumulate;
		[XmlAttribute]
		public int Additive;
		[XmlElement("Timing")]
		public TimelineEffectTiming Timing=new TimelineEffectTiming();
		[XmlAttribute("Type")]
		public int TypeInt;
		
		/// <summary>
		/// The typed effect elements sit beside TypeInt; the code in this class does not check
		/// which of them is filled.
		/// </summary>
		public CommandEffect CommandEffect;
		public PropertyEffect PropertyEffect;
		public MotionEffect MotionEffect;
		public FilterEffect FilterEffect;
		public RotationEffect RotationEffect;
		public ScaleEffect ScaleEffect;
		public ColorEffect ColorEffect;
		public SetEffect SetEffect;

		public MsoAnimType Type{get{return (MsoAnimType)TypeInt;}}
	}

	public class PlaySettings
	{
		[XmlAttribute]
		public int StopAfterSlides;
		[XmlAttribute]
		public int HideWhileNotPlaying;
		[XmlAttribute("LoopUntilStopped")]
		public int LoopUntilStoppedInt;
		public bool LoopUntilStopped{get{return LoopUntilStoppedInt==-1;}}
	}

	public class EffectInformation
	{
		[XmlAttribute("TextUnitEffect")]
		public int TextUnitEffectInt;
		[XmlAttribute("AnimateBackground")]
		public int AnimateBackgroundInt;
		[XmlAttribute("BuildByLevelEffect")]
		public int BuildByLevelEffect;
		[XmlAttribute("AfterEffect")]
		public int AfterEffectInt;
        [XmlElement("Dim")]
        public ColorInfo Dim;
        public PlaySettings PlaySettings;

		public TextUnitEffect TextUnitEffect{get{return (TextUnitEffect)TextUnitEffectInt;}}
		public PpAfterEffect AfterEffect{get{return (PpAfterEffect)AfterEffectInt;}}
		public bool AnimateBackground{get{return AnimateBackgroundInt == -1;}}
	}

	public class TimelineEffect
	{
		[XmlAttribute]
		public string DisplayName;
		[XmlAttribute]
		public int EffectType;
		[XmlAttribute]
		public int Exit;
		[XmlAttribute]
		public int Index;

		[XmlAttribute("iterateInterval")]
		public string StrIterateInterval;
		/// <summary>
		/// A value with a percent sign is a fraction ("50%" gives 0.5); a plain number is divided
		/// by the effect duration (0.05 over 0.5 gives 0.1); a missing or empty value gives 0.1.
		/// </summary>
		public double IterateInterval
		{
			get
			{
                if (StrIterateInterval != null && StrIterateInterval != "")
                {
                    if (StrIterateInterval.IndexOf("%") != -1)
                        return (Convert.ToDouble(StrIterateInterval.Replace("%", "")) / 100);
                    else
                        return Convert.ToDouble(StrIterateInterval) / Timing.Duration;
                }
				return 0.1; 

			}
		}

		[XmlAttribute]
		public int Paragraph=0;
        [XmlAttribute("Shape")]
		public string Shape;
		[XmlElement("EffectInformation")]
		public EffectInformation EffectInformation = new EffectInformation();
		[XmlElement("Behavior")]
		public TimelineEffectBehavior[] Behaviors;
		[XmlElement("Timing")]
		public TimelineEffectTiming Timing;
		[XmlElement("AudioEffect")]
        public AudioEffect AudioEffect;

		/// <summary>
		/// Matches on the shape name without regard to case, on an exact group name, or on a media
		/// source filename ending with DisplayName.
		/// </summary>
		public bool AppliesTo(ShapeInfo shape)
		{
			return String.Compare(Shape,shape.Name,true)==0 ||
						Shape==shape.GroupName ||
						(DisplayName!=null && shape.MediaInfo!=null && shape.MediaInfo.MediaSourceFilename!=null &&
                            shape.MediaInfo.MediaSourceFilename.EndsWith(DisplayName));
		}
	}
}
