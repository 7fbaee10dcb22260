/*
 * Turns one Set behaviour read from XML into one-frame entries in the AnimationTable for a shape.
 * GetAnimation first works out how many frames the text iteration adds, either from the shape's
 * own text group mapping or from the text group its mask points to. It then picks a starting
 * colour from the first text run or from the fill, and switches on Property to insert position,
 * size, rotation, colour, opacity or visibility values. Frame counts come from
 * ConversionContext.Current's frame rate, so that context must be set before the call.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for SetEffect.
	/// </summary>
	public class SetEffect : AnimationEffect
	{
		/// <summary>
		/// Raw enum value from the Property attribute, read back through Property as an
		/// MsoAnimProperty.
		/// </summary>
		[XmlAttribute("Property")]
		public int PropertyInt;
		[XmlAttribute("To")]
        public string _To;
        /// <summary>
        /// Lower-case and capitalised To attributes are both accepted; the To property prefers the
        /// lower-case one.
        /// </summary>
        [XmlAttribute("to")]
        public string _to;
		[XmlAttribute("attributeName")]
		public string AttributeName;
		public MsoAnimProperty Property
		{
			get{return (MsoAnimProperty)PropertyInt ;}
		}

        public string To
        {
            get
            {
                if (_to != null) return _to;
                return _To;
            }
        }



		public override void GetAnimation(TimelineEffect effect,
			TimelineEffectBehavior behavior, AnimationTable t, 
			AnimatedObject shape, int startFrame)
		{
			// iDuration is the behaviour's length in whole frames and dDuration the effect's
			// length in frames, so at 20 fps a 0.5 s duration gives 10 for both.
			TextUnitEffect unitEffect=effect.EffectInformation.TextUnitEffect;
			int iterationIntervalOffset=0;
			int iDuration=(int)(behavior.Timing.Duration*ConversionContext.Current.ConversionOptions.FrameRate);
			double dDuration=effect.Timing.Duration*ConversionContext.Current.ConversionOptions.FrameRate;
			bool hasTextFrame=false;

			if(ConversionContext.Current.TextGroupMappings[shape.ID]!=null)
			{
				
				hasTextFrame=true;

				// The offset spreads the effect over each text unit: with dDuration 10, Letter 12
				// and IterateInterval 0.1 it is ceil(10*12*0.1)=12, and AnimateBackground adds
				// another 10 to give 22.
				if(unitEffect==TextUnitEffect.ByLetter)
				{
					if(effect.EffectInformation.AnimateBackground)
						iterationIntervalOffset+=(int)dDuration;          // => Gap sometimes!
					iterationIntervalOffset+=(int)Math.Ceiling(dDuration*((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Letter*effect.IterateInterval);
				}
				else if(unitEffect==TextUnitEffect.ByWord)
				{
                    if (effect.EffectInformation.AnimateBackground)
						iterationIntervalOffset+=(int)dDuration;          // => Gap sometimes!
					iterationIntervalOffset+=(int)Math.Ceiling(dDuration*((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Word*effect.IterateInterval);
				}
			}
			else   //for shapes with mask
            {
                // A shape with no text mapping of its own may still carry text through its mask,
                // so the mask's ID is looked up in the same table.
                if (
                    ConversionContext.Current.Masks[shape.ID] != null
                    && ConversionContext.Current.TextGroupMappings[
                    ConversionContext.Current.Masks[shape.ID]] != null)
                {

                    hasTextFrame = true;

                    if (unitEffect == TextUnitEffect.ByLetter)
                    {
                        if (effect.EffectInformation.AnimateBackground)
                            iterationIntervalOffset += (int)dDuration;          // => Gap sometimes!
                        iterationIntervalOffset += (int)Math.Ceiling(dDuration
                            * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[
                            ConversionContext.Current.Masks[shape.ID]]).Letter*effect.IterateInterval);
                    }
                    else if (unitEffect == TextUnitEffect.ByWord)
                    {
                        if (effect.EffectInformation.AnimateBackground)
                            iterationIntervalOffset += (int)dDuration;          // => Gap sometimes!
                        iterationIntervalOffset += (int)Math.Ceiling(dDuration
                            * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[
                            ConversionContext.Current.Masks[shape.ID]]).Word * effect.IterateInterval);
                    }
                }
            }

			int[] newStartFrames;
			Animation a=null,dim;
			Color originalColor=Color.Empty;
			string strValue;
			double originalValue,dValue;

			// Fill colour is skipped for text shapes and style.color for non-text shapes, so only
			// one of the two drives the colour of a shape.
			if(AttributeName=="fillcolor")
            {
				if(hasTextFrame)
					return;
            }

			if(AttributeName=="style.color" && ! hasTextFrame)
				return;

			// Text shapes start from the first run's font colour, which needs at least one
			// paragraph, text collection and run; other shapes use the fill's fore colour resolved
			// against the current colour scheme.
			if(hasTextFrame)
				originalColor=((ShapeInfo)(shape.Source)).TextInfo.Paragraphs[0].TextCollections[0].TextRuns[0].FontInfo.Color;
			else
				originalColor=((ShapeInfo)(shape.Source)).FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme);

			switch(Property)
			{
				// The value is cast to int before it is scaled by 20, then half the scaled width
				// is taken off: a value of 100 on a shape 40 wide gives 2000-400=1600.
				case MsoAnimProperty.X:
					dValue=PropertyEvaluator.GetValue(shape,To);
					// values are for the center of the shape, but we want position is left...
					a=new Animation("X",(int)dValue*20-shape.Bounds.Width*20/2,(int)dValue*20-shape.Bounds.Width*20/2,startFrame,1,false);
					break;
				case MsoAnimProperty.Y:
					dValue=PropertyEvaluator.GetValue(shape,To);
					// values are for the center of the shape, but we want position is top?...
					a=new Animation("Y",(int)dValue*20-shape.Bounds.Height*20/2,(int)dValue*20-shape.Bounds.Height*20/2,startFrame,1,false);
					break;
				case MsoAnimProperty.Rotation:
					dValue=PropertyEvaluator.GetValue(shape,To);
					// Rotation is added to the shape's own rotation instead of replacing it.
					a=new Animation("Rotation",(int)dValue+shape.Rotation,(int)dValue+shape.Rotation,startFrame,1,false);
					break;
				case MsoAnimProperty.Height:
					dValue=PropertyEvaluator.GetValue(shape,To);
					a=new Animation("Height",(int)dValue*20,(int)dValue*20,startFrame,1,false);
					break;
				case MsoAnimProperty.Width:
					dValue=PropertyEvaluator.GetValue(shape,To);
					a=new Animation("Width",(int)dValue*20,(int)dValue*20,startFrame,1,false);
					break;
                case MsoAnimProperty.ShapeFillOn:
                    // The original colour is held as a one-frame step after the offset and the
                    // behaviour's length, one entry each for R, G and B; Copy keeps the other
                    // settings of the entry, and the changed fields are set again.
                    strValue = To.Substring(1);
                    dim=new Animation();
                    dim.Property="ColorR";
                    dim.StartTime=startFrame+iterationIntervalOffset+iDuration;
                    dim.Duration=1;
   					dim.StartPosition=originalColor.R;
					dim.EndPosition=originalColor.R;
                    t.Insert(shape,dim);
                    dim=dim.Copy();
                    dim.Property="ColorG";
                    dim.StartTime=startFrame+iterationIntervalOffset+iDuration;
                    dim.Duration=1;
   					dim.StartPosition=originalColor.G;
					dim.EndPosition=originalColor.G;
                    t.Insert(shape,dim);
                    dim=dim.Copy();
                    dim.Property="ColorB";
                    dim.StartTime=startFrame+iterationIntervalOffset+iDuration;
                    dim.Duration=1;
   					dim.StartPosition=originalColor.B;
					dim.EndPosition=originalColor.B;
                    t.Insert(shape,dim);
                    break;

				case MsoAnimProperty.Color:
				case MsoAnimProperty.TextFontColor:
				case MsoAnimProperty.ShapeFillColor:
					// To must be at least seven characters long or Substring throws; the first
					// character is dropped and three hex pairs follow, so "#FF8000" gives R 255, G
					// 128 and B 0.
					strValue=To.Substring(1);

					dim=new Animation();
					dim.Property="ColorR";
					// Colour steps start after the iteration offset only, without the behaviour's
					// duration.
					dim.StartTime=startFrame+iterationIntervalOffset;
					dim.Duration=1; 
					dim.StartPosition=originalColor.R;
					dim.EndPosition=Convert.ToInt32(strValue.Substring(0,2),16);
					t.Insert(shape,dim);
					dim=dim.Copy();
					dim.Property="ColorG";
					dim.StartTime=startFrame+iterationIntervalOffset;
					dim.Duration=1; 
					dim.StartPosition=originalColor.G;
					dim.EndPosition=Convert.ToInt32(strValue.Substring(2,2),16);
					t.Insert(shape,dim);
					dim=dim.Copy();
					dim.Property="ColorB";
					dim.StartTime=startFrame+iterationIntervalOffset;
					dim.Duration=1; 
					dim.StartPosition=originalColor.B;
					dim.EndPosition=Convert.ToInt32(strValue.Substring(4,2),16);
					t.Insert(shape,dim);
					break;

				case MsoAnimProperty.Opacity:
					// to is a float between 0 and 1...
					dValue=PropertyEvaluator.GetValue(shape,To)*255;
					a=new Animation("Alpha",(int)dValue,(int)dValue,startFrame,1,false);
					break;

				case MsoAnimProperty.Visibility:
					// to may be something like hidden, inherit, visible
					dValue=PropertyEvaluator.GetValue(shape,To);
					// A set that shows the shape (an entrance) hides it from frame 0, before the step
					// at startFrame; a shape that a set hides stays visible until then.
					if(dValue!=0)
						t.Insert(shape,new Animation("Visibility",0,0,0,1,false));
					a=new Animation("Visibility",(int)dValue,(int)dValue,startFrame,1,false);
					// For a flash-once exit the shown state is placed after the offset, and a hide
					// entry then takes its place, so it is shifted by the code below.
					if (effect.EffectType == (int) MsoAnimEffect.msoAnimEffectFlashOnce && effect.Exit != -1)
					{
						a.StartTime += iterationIntervalOffset;
						t.Insert(shape, a);
						a=new Animation("Visibility",0,0,startFrame,1,false);
					}
					break;
			}
			// Media and play-animation effects start after the offset alone; every other set lands
			// after the behaviour's duration plus the offset, at the end of the behaviour.
			if(a!=null)
                if (effect.EffectType == (int)MsoAnimEffect.msoAnimEffectMediaPlay
                    || effect.EffectType == (int)MsoAnimEffect.msoAnimEffectPlayAnimation)
				{
					a.StartTime += iterationIntervalOffset;
					t.Insert(shape,a);
				}
				else
				{
                    a.StartTime += iDuration + iterationIntervalOffset;
                    t.Insert(shape, a);
                }
			else if((int)(behavior.SetEffect.Property)==0)
				// this appears to be correct... empty Set are usually for applying other animation to specific parts of text
				System.Diagnostics.Trace.WriteLine("Unexpected Set Property: "+behavior.SetEffect.Property);
			
		}
	}
}
