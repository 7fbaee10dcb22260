/*
 * Converts one serialized property animation into frame-based tracks and inserts them into an
 * AnimationTable for a shape. GetAnimation first settles the keyframe points: the deserialized
 * Points, points it builds for certain effect types, or points made from From/To or By settings.
 * It then computes a stagger delay for text animated by letter or word and maps the property to a
 * track name. Colors become Alpha, R, G and B tracks for each segment. Other properties get one
 * track per segment, either linear between resolved point values or driven by a calculator
 * delegate chosen by the point's formula string. Some adjustments overwrite the Points field, so
 * they persist on this instance for later calls.
 */
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class PropertyEffect : AnimationEffect
    {
        /// <summary>
        /// Serialized as the Property attribute and read through the Property accessor, which casts
        /// it to MsoAnimProperty without a range check; some branches below compare the raw number
        /// instead.
        /// </summary>
        [XmlAttribute("Property")]
        public int PropertyInt;
        [XmlAttribute]
        public string AttributeName;
        [XmlAttribute]
        public string From;
        [XmlAttribute]
        public string To;
        [XmlAttribute]
        public string By;

        /// <summary>
        /// Keyframes for the effect, each with a Time fraction and either a Value or a Formula.
        /// GetAnimation may replace this array for some effect types, and the replacement stays on
        /// the instance.
        /// </summary>
        [XmlArray("Points"), XmlArrayItem("Point", typeof(PropertyEffectPoint))]
        public PropertyEffectPoint[] Points;

        public MsoAnimProperty Property { get { return (MsoAnimProperty)PropertyInt; } }

        #region Different Property Effects

        /// <summary>
        /// Returns the shape width times 20, scaled by sin(2.5π·time/duration), so the value swings
        /// between plus and minus that amount; at time = duration/5 the sine is 1 and the full
        /// width×20 is returned. Expects obj to be an AnimatedObject whose Source is a ShapeInfo.
        /// </summary>
        private double swivelWidthCalculator(object obj, int duration, int time)
        {
            AnimatedObject aObj = obj as AnimatedObject;
            return ((aObj.Source as ShapeInfo).Bounds.Width * 20.0) * System.Math.Sin(System.Math.PI * 2.5 * time / duration);
        }
        /// <summary>
        /// Same as the width calculator, but uses the shape height.
        /// </summary>
        private double swivelHeightCalculator(object obj, int duration, int time)
        {
            AnimatedObject aObj = obj as AnimatedObject;
            return ((aObj.Source as ShapeInfo).Bounds.Height * 20.0) * System.Math.Sin(System.Math.PI * 2.5 * time / duration);
        }
        /// <summary>
        /// Works in fractions of the slide size and multiplies the result by the presentation
        /// height times 20 on return.
        /// </summary>
        private double spiralYCalculator(object obj, int duration, int time)
        {
            AnimatedObject aObj = obj as AnimatedObject;
            // Shape center as a fraction of the slide: (left×20 + width×10)/(slideWidth×20) equals
            // (left + width/2)/slideWidth.
            double slideX = ((aObj.Source as ShapeInfo).Bounds.Left * 20 + (aObj.Source as ShapeInfo).Bounds.Width * 10.0) / (ConversionContext.Current.Presentation.Width * 20.0);
            double slideY = ((aObj.Source as ShapeInfo).Bounds.Top * 20 + (aObj.Source as ShapeInfo).Bounds.Height * 10.0) / (ConversionContext.Current.Presentation.Height * 20.0);
            // scale runs from 1 at time 0 down to 0 at time = duration, so the orbit radius
            // shrinks as time passes.
            double scale = (double)(duration - time) / (double)duration;

            // At time 0 (scale 1) the cosine is 1 and the sine 0, which gives slideY + (1 −
            // slideY) = 1. At the end (scale 0) it gives slideY, so the path ends at the shape's
            // own center.
            double result = (slideY + (System.Math.Sin(-2 * System.Math.PI * scale) * -slideX
                                      + System.Math.Cos(-2 * System.Math.PI * scale) * (1 - slideY)) * scale);

            return result * ConversionContext.Current.Presentation.Height * 20;
        }
        /// <summary>
        /// X counterpart of the spiral: at time 0 it yields slideX − slideX = 0 and at the end
        /// slideX, then multiplies by the presentation width times 20.
        /// </summary>
        private double spiralXCalculator(object obj, int duration, int time)
        {
            AnimatedObject aObj = obj as AnimatedObject;
            double slideX = ((aObj.Source as ShapeInfo).Bounds.Left * 20 + (aObj.Source as ShapeInfo).Bounds.Width * 10.0) / (ConversionContext.Current.Presentation.Width * 20.0);
            double slideY = ((aObj.Source as ShapeInfo).Bounds.Top * 20 + (aObj.Source as ShapeInfo).Bounds.Height * 10.0) / (ConversionContext.Current.Presentation.Height * 20.0);
            double scale = (double)(duration - time) / (double)duration;

            double result = (slideX + (System.Math.Cos(-2 * System.Math.PI * scale) * -slideX
                                      - System.Math.Sin(-2 * System.Math.PI * scale) * (1 - slideY)) * scale);

            return result * ConversionContext.Current.Presentation.Width * 20;

        }
        /// <summary>
        /// Same maths as the Y spiral with time mirrored, so the path starts at the shape center
        /// and ends at the fraction 1.
        /// </summary>
        private double revSpiralYCalculator(object obj, int duration, int time)
        {
            AnimatedObject aObj = obj as AnimatedObject;
            // Mirroring time makes scale equal to time/duration, so it runs from 0 to 1.
            time = duration - time;
            double slideX = ((aObj.Source as ShapeInfo).Bounds.Left * 20 + (aObj.Source as ShapeInfo).Bounds.Width * 10.0) / (ConversionContext.Current.Presentation.Width * 20.0);
            double slideY = ((aObj.Source as ShapeInfo).Bounds.Top * 20 + (aObj.Source as ShapeInfo).Bounds.Height * 10.0) / (ConversionContext.Current.Presentation.Height * 20.0);
            double scale = (double)(duration - time) / (double)duration;

            double result = (slideY + (System.Math.Sin(-2 * System.Math.PI * scale) * -slideX
                                      + System.Math.Cos(-2 * System.Math.PI * scale) * (1 - slideY)) * scale);

            return result * ConversionContext.Current.Presentation.Height * 20;
        }
        /// <summary>
        /// Mirrored X spiral: starts at the shape center fraction and ends at 0.
        /// </summary>
        private double revSpiralXCalculator(object obj, int duration, int time)
        {
            time = duration - time;
            AnimatedObject aObj = obj as AnimatedObject;
            double slideX = ((aObj.Source as ShapeInfo).Bounds.Left * 20 + (aObj.Source as ShapeInfo).Bounds.Width * 10.0) / (ConversionContext.Current.Presentation.Width * 20.0);
            double slideY = ((aObj.Source as ShapeInfo).Bounds.Top * 20 + (aObj.Source as ShapeInfo).Bounds.Height * 10.0) / (ConversionContext.Current.Presentation.Height * 20.0);
            double scale = (double)(duration - time) / (double)duration;

            double result = (slideX + (System.Math.Cos(-2 * System.Math.PI * scale) * -slideX
                                      - System.Math.Sin(-2 * System.Math.PI * scale) * (1 - slideY)) * scale);

            return result * ConversionContext.Current.Presentation.Width * 20;
        }

        #endregion

        #region GetAnimation Override

        /// <summary>
        /// startFrame is the frame where the effect begins, and every track is inserted into
        /// animations for shape. Frame rate, presentation size and text group mappings come from
        /// ConversionContext.Current.
        /// </summary>
        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable animations, AnimatedObject shape, int startFrame)
        {
            PropertyEffectPoint[] points = Points;
            // Frame count of one pass, truncated: 0.5 s at 24 fps gives 12 frames. Point Times are
            // fractions of this value.
            int duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);

            // Special Check to fix offset error when exiting a custom path effect
            if (effect.EffectType == 51 && effect.Exit == -1 && Property == MsoAnimProperty.X)
                return;

            #region Spiral Adjustments

            // For effect type 15 exits, the X and Y points are replaced by a single 0-to-1 segment
            // driven by the mirrored spiral calculators, so the shape leaves along the spiral
            // instead of the stored points. The replacement is also written back to Points.
            if (Property == MsoAnimProperty.X
                && effect.EffectType == 15 && effect.Exit == -1) // Spiral Out, X
            {
                points = new PropertyEffectPoint[2];
                points[0] = new PropertyEffectPoint();
                points[1] = new PropertyEffectPoint();
                points[0].Formula = "revSpiralX";
                points[1].Time = 1.0;
                this.Points = points;
            }

            if (Property == MsoAnimProperty.Y
                && effect.EffectType == 15 && effect.Exit == -1) // Spiral Out, Y
            {
                points = new PropertyEffectPoint[2];
                points[0] = new PropertyEffectPoint();
                points[1] = new PropertyEffectPoint();
                points[1].Time = 1.0;
                points[0].Formula = "revSpiralY";
                this.Points = points;
            }
            #endregion // Spiral Adjustments

            #region CCW/CW Spin Adjustments

            // Rotation with effect type 35 and exactly two points gains a third point with value 0
            // at Time 1. The loop below adds shape.Rotation to every value, so the spin ends at
            // the shape's base angle.
            if (Property == MsoAnimProperty.Rotation && effect.EffectType == 35
                && Points != null && Points.Length == 2)
            {
                points = new PropertyEffectPoint[3];
                points[0] = Points[0];
                points[1] = Points[1];


                points[2] = new PropertyEffectPoint();
                points[2].Value = "0";
                points[2].Time = 1.0;

                this.Points = points;
            }

            #endregion // CCW/CW Spin Adjustments

            #region Appear Adjustments

            // Effect type 0 on raw property 8 gets fixed visibility points: 0 until 40% of the
            // duration, then 0 to 255 over the next 10%. Unlike the adjustments above, this is not
            // stored back to Points.
            if (effect.EffectType == 0 && Property == MsoAnimProperty.Visibility)
            {
                // Appear effect (visibility)
                points = new PropertyEffectPoint[3];
                points[0] = new PropertyEffectPoint();
                points[0].Value = "0";
                points[0].Time = 0;
                points[1] = new PropertyEffectPoint();
                points[1].Value = "0";
                points[1].Time = 0.4;
                points[2] = new PropertyEffectPoint();
                points[2].Value = "255";
                points[2].Time = 0.5;
            }

            #endregion // Appear Adjustments



            #region Determine PropertyEffectPoints's to use

            // Points are built here only when none were supplied or created above.
            if (points == null || points.Length == 0)
            {
                //Is this an emphasis on/off effext?
                if (effect.EffectType == 32 && PropertyInt == 0)
                {
                    //Set the color of the end of a wave
                    //Get settings from points
                    points = new PropertyEffectPoint[3];
                    // Times 0, 1 and 2 make a From→To segment and a To→From segment, each one full
                    // duration long, so the effect spans twice the duration.
                    points[0] = new PropertyEffectPoint();
                    points[0].Value = From;
                    points[0].Time = 0;
                    points[1] = new PropertyEffectPoint();
                    points[1].Value = To;
                    points[1].Time = 1;
                    points[2] = new PropertyEffectPoint();
                    points[2].Value = From;
                    points[2].Time = 2;
                }
                else if (By == "" || By == null) //If we don't have a By, we're just going from and to
                {
                    // From and To become one segment over the whole duration.
                    points = new PropertyEffectPoint[2];
                    points[0] = new PropertyEffectPoint();
                    points[0].Value = From;
                    points[0].Time = 0;
                    points[1] = new PropertyEffectPoint();
                    points[1].Value = To;
                    points[1].Time = 1;
                }
                else
                {
                    // By effect: the value starts at the current property, moves by By at the
                    // midpoint and returns. Properties other than the five below start from "0".
                    string val = "0"; //Don't apply it by default

                    //Use current shape properties as a default
                    switch (Property)
                    {
                        case MsoAnimProperty.X:
                            val = "#ppt_x";
                            break;
                        case MsoAnimProperty.Y:
                            val = "#ppt_y";
                            break;
                        case MsoAnimProperty.Width:
                            val = "#ppt_w";
                            break;
                        case MsoAnimProperty.Height:
                            val = "#ppt_h";
                            break;
                        case MsoAnimProperty.Rotation:
                            // Rotation starts from 0, as the track loop adds the shape's current
                            // angle to every value.
                            val = "0";
                            break;
                        default:
                            break;
                    }


                    //Generate
                    points = new PropertyEffectPoint[3];
                    points[0] = new PropertyEffectPoint();
                    points[0].Value = val;
                    points[0].Time = 0;

                    //By effects
                    points[1] = new PropertyEffectPoint();
                    // The By value is replaced by its absolute target, computed through
                    // GetRealValue on both points; for effect type 51 on X only a tenth of By is
                    // added. Example: a start of 100 and By 50 give 150 at Time 0.5.
                    points[1].Value = By;
                    points[1].Time = 0.5;

                    if (effect.EffectType == 51 && Property == MsoAnimProperty.X)
                        points[1].Value = (points[0].GetRealValue(shape) + (points[1].GetRealValue(shape) * 0.1)).ToString();
                    else
                        points[1].Value = (points[0].GetRealValue(shape) + points[1].GetRealValue(shape)).ToString();


                    points[2] = new PropertyEffectPoint();
                    points[2].Value = val;
                    points[2].Time = 1;

                    // The points sit at 0, 0.5 and 1, so doubling the frame count gives the out
                    // and back halves one full duration each.
                    duration *= 2;
                }


            }

            #endregion // Determine PropertyEffect Points

            #region Determine Delay

            // Delay applies only when the shape has a text group mapping and the text is animated
            // by letter or word.
            TextUnitEffect unit = effect.EffectInformation.TextUnitEffect;
            int delay = 0;
            double total = effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate;
            if (ConversionContext.Current.TextGroupMappings[shape.ID] != null)
            {
                if (unit == TextUnitEffect.ByLetter)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delay += (int)total;

                    // Staggers this unit by ceil(total × Letter × IterateInterval) frames; e.g.
                    // total 24, Letter 3 and IterateInterval 0.1 give ceil(7.2) = 8. With
                    // AnimateBackground, one full effect length is added first.
                    delay += (int)System.Math.Ceiling((total * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Letter) * effect.IterateInterval);
                }
                else if (unit == TextUnitEffect.ByWord)
                {
                    if (effect.EffectInformation.AnimateBackground)
                        delay += (int)total;

                    delay += (int)System.Math.Ceiling((total * ((TextGroupMapping)ConversionContext.Current.TextGroupMappings[shape.ID]).Word) * effect.IterateInterval);
                }
            }
            total++; //Animation gets cut exactly one too many times

            #endregion // Determine Delay

            string mapping = null;

            #region Map Property to Property String

            // Track name per property. Unmatched properties give no track unless the effect type
            // is 32, which drives ShearX.
            switch (Property)
            {
                case MsoAnimProperty.X:
                    mapping = "X";
                    break;
                case MsoAnimProperty.Y:
                    mapping = "Y";
                    break;
                case MsoAnimProperty.Width:
                    mapping = "Width";
                    break;
                case MsoAnimProperty.Height:
                    mapping = "Height";
                    break;
                case MsoAnimProperty.Rotation:
                    mapping = "Rotation";
                    break;
                case MsoAnimProperty.TextFontColor:
                case MsoAnimProperty.TextBulletColor:
                case MsoAnimProperty.ShapeFillColor:
                    mapping = "Color";
                    break;
                case MsoAnimProperty.Visibility:
                    mapping = "Visibility";
                    break;
                default:
                    if (effect.EffectType == 32)
                        mapping = "ShearX";
                    break;
            }

            Animation anim = new Animation();

            #endregion // Map Property to Property String

            #region Mapping is Color

            // Each color segment emits four tracks starting on the same frame: an Alpha track held
            // at 255 and one track per RGB channel.
            if (mapping == "Color")
            {
                if (points.Length > 1)
                {
                    string start;
                    string end;

                    for (int i = 0; i < points.Length - 1; i++)
                    {
                        // Segment start frame, offset by startFrame and the text delay. The
                        // segment length is at least 2 frames.
                        int time = (int)((points[i].Time * duration) + startFrame + delay);
                        int len = (int)System.Math.Max((points[i + 1].Time * duration) - (points[i].Time * duration), 2);

                        // Values are read as a marker character followed by six hex digits, with
                        // characters 1–6 holding RRGGBB; e.g. "#FF8000" gives R 255, G 128, B 0. A
                        // shorter value makes Substring throw. A point without a value, as when From
                        // is left out, starts from the shape's own colour: its fill for a fill
                        // colour, else its first run's font colour.
                        if (points[i].Value == null)
                        {
                            System.Drawing.Color own = Property == MsoAnimProperty.ShapeFillColor ? ((ShapeInfo)shape.Source).FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme) : ((ShapeInfo)shape.Source).TextInfo.Paragraphs[0].TextCollections[0].TextRuns[0].FontInfo.Color;
                            start = own.R.ToString("X2") + own.G.ToString("X2") + own.B.ToString("X2");
                        }
                        else
                            start = points[i].Value.Substring(1, 6);
                        end = points[i + 1].Value.Substring(1, 6);

                        // For effect type 27, segments of 2 frames or less keep the start color
                        // instead of blending.
                        if (effect.EffectType == 27 && len <= 2)
                            end = start;

                        // Alpha
                        anim = anim.Copy();
                        anim.Property = "Alpha";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = 255;
                        anim.EndPosition = 255;
                        animations.Insert(shape, anim);

                        // R
                        anim = anim.Copy();
                        anim.Property = "ColorR";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = System.Convert.ToInt32(start.Substring(0, 2), 16);
                        anim.EndPosition = System.Convert.ToInt32(end.Substring(0, 2), 16);
                        animations.Insert(shape, anim);

                        // G
                        anim = anim.Copy();
                        anim.Property = "ColorG";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = System.Convert.ToInt32(start.Substring(2, 2), 16);
                        anim.EndPosition = System.Convert.ToInt32(end.Substring(2, 2), 16);
                        animations.Insert(shape, anim);

                        // B
                        anim = anim.Copy();
                        anim.Property = "ColorB";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = System.Convert.ToInt32(start.Substring(4, 2), 16);
                        anim.EndPosition = System.Convert.ToInt32(end.Substring(4, 2), 16);
                        animations.Insert(shape, anim);
                    }
                    if (effect.EffectType == 27) //If it's a color pulse it doesn't return the color
                    {
                        // Two frames after the last point, one-frame tracks are added with Alpha
                        // at 255 and -1 as start and end for each color channel.
                        int time = (int)((points[points.Length - 1].Time * duration) + startFrame + delay) + 2;
                        int len = 1;

                        // Alpha
                        anim = new Animation();
                        anim.Property = "Alpha";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = 255;
                        anim.EndPosition = 255;
                        animations.Insert(shape, anim);

                        // R
                        anim = anim.Copy();
                        anim.Property = "ColorR";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = -1;
                        anim.EndPosition = -1;
                        animations.Insert(shape, anim);

                        // G
                        anim = anim.Copy();
                        anim.Property = "ColorG";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = -1;
                        anim.EndPosition = -1;
                        animations.Insert(shape, anim);

                        // B
                        anim = anim.Copy();
                        anim.Property = "ColorB";
                        anim.StartTime = time;
                        anim.Duration = len;
                        anim.StartPosition = -1;
                        anim.EndPosition = -1;
                        animations.Insert(shape, anim);
                    }
                }
            }

            #endregion // Mapping is Color

            #region Mapping is not Null or Color

            else if (mapping != null)
            {

                // Each pair of neighboring points becomes one track. The loop overwrites
                // startFrame, so holdStart keeps the original start.
                if (points.Length > 1)
                {


                    // End point == index of last point
                    int endPoint = points.Length - 1;
                    int holdStart = startFrame;


                    for (int i = 1; i < points.Length; i++)
                    {
                        // Segment start is the earlier point's Time times the duration; e.g.
                        // holdStart 100, duration 20 and Time 0.5 give frame 110 before the delay
                        // is added.
                        startFrame = holdStart + (int)(duration * points[i - 1].Time);
                        anim = new Animation();
                        anim.Property = mapping;
                        // At least one frame, so points with equal Times still produce a track.
                        int len = (int)System.Math.Max(duration * (points[i].Time - points[i - 1].Time), 1);
                        anim.Duration = len;
                        anim.StartTime = startFrame + delay;
                        anim.Relative = false;

                        // A formula on the earlier point selects a calculator delegate that
                        // computes the value on each frame, and those tracks set no start or end
                        // positions. Formulas are compared as exact strings.
                        if (points[i - 1].Formula == "#ppt_w*sin(2.5*pi*$)")
                            anim.Calculate += new CalculatePositionHandler(swivelWidthCalculator);
                        else if (points[i - 1].Formula == "#ppt_h*sin(2.5*pi*$)")
                            anim.Calculate += new CalculatePositionHandler(swivelHeightCalculator);
                        else if (points[i - 1].Formula == "#ppt_x+(cos(-2*pi*(1-$))*-#ppt_x-sin(-2*pi*(1-$))*(1-#ppt_y))*(1-$)")
                            anim.Calculate += new CalculatePositionHandler(spiralXCalculator);
                        else if (points[i - 1].Formula == "#ppt_y+(sin(-2*pi*(1-$))*-#ppt_x+cos(-2*pi*(1-$))*(1-#ppt_y))*(1-$)")
                            anim.Calculate += new CalculatePositionHandler(spiralYCalculator);
                        else if (points[i - 1].Formula == "revSpiralX")
                            anim.Calculate += new CalculatePositionHandler(revSpiralXCalculator);
                        else if (points[i - 1].Formula == "revSpiralY")
                            anim.Calculate += new CalculatePositionHandler(revSpiralYCalculator);
                        else if (points[i - 1].Formula != null && points[i - 1].Formula.StartsWith("#ppt_y-sin(pi*$)/")) //Bounce
                        {
                            BounceCalc bounceCalc = new BounceCalc();
                            // The text after the prefix is the divisor, e.g. "/4" gives DivideBy
                            // 4. Convert.ToInt32 throws FormatException on a non-integer suffix.
                            bounceCalc.DivideBy = System.Convert.ToInt32(points[i - 1].Formula.Replace("#ppt_y-sin(pi*$)/", ""));
                            anim.Calculate += new CalculatePositionHandler(bounceCalc.BounceYCalculator);
                        }
                        else
                        {
                            // Linear segment between the resolved values of both points.
                            anim.StartPosition = points[i - 1].GetRealValue(shape);
                            anim.EndPosition = points[i].GetRealValue(shape);
                            if (mapping == "Y")
                            {
                                // Values in [-1, 1] are read as fractions of the slide and
                                // multiplied by the presentation size times 20; e.g. 0.5 with
                                // height 540 gives 5400. The start and the end are each converted
                                // if they qualify.
                                if (anim.StartPosition <= 1 && anim.StartPosition >= -1)
                                    anim.StartPosition = anim.StartPosition * ConversionContext.Current.Presentation.Height * 20;
                                if (anim.EndPosition <= 1 && anim.EndPosition >= -1)
                                    anim.EndPosition = anim.EndPosition * ConversionContext.Current.Presentation.Height * 20;
                            }
                            else if (mapping == "X")
                            {
                                if (anim.StartPosition <= 1 && anim.StartPosition >= -1)
                                    anim.StartPosition = anim.StartPosition * ConversionContext.Current.Presentation.Width * 20;
                                if (anim.EndPosition <= 1 && anim.EndPosition >= -1)
                                    anim.EndPosition = anim.EndPosition * ConversionContext.Current.Presentation.Width * 20;
                            }
                        }


                        // Rotation values are relative to the shape's own angle, so its current
                        // rotation is added to both ends.
                        if (mapping == "Rotation")
                        {
                            anim.StartPosition += shape.Rotation;
                            anim.EndPosition += shape.Rotation;
                        }
                        if (mapping == "Scale")
                        {
                            anim.Property = "ScaleX";
                            animations.Insert(shape, anim);
                            anim = anim.Copy();
                            anim.Property = "ScaleY";
                        }
                        animations.Insert(shape, anim);
                    }

                    //When a Final return animation is needed for a non-reverse enabled Motion path
                    if (points[points.Length - 1].Time != 1 && behavior.Timing.AutoReverse == -1)
                    {
                        //Since we're back at the start we don't need to counter the formula
                        anim = new Animation();
                        anim.Property = mapping;
                        // Begins at startFrame as the loop left it (the start of the last segment)
                        // and runs for the rest of the duration from there, from the last point's
                        // value to 0.
                        int len = duration - (startFrame - holdStart);
                        anim.Duration = len;
                        anim.StartTime = startFrame + delay;
                        anim.StartPosition = points[points.Length - 1].GetRealValue(shape);
                        anim.EndPosition = 0;

                        if (mapping == "Y")
                        {
                            if (anim.StartPosition <= 1 && anim.StartPosition >= -1)
                                anim.StartPosition = anim.StartPosition * ConversionContext.Current.Presentation.Height * 20;
                            else if (anim.EndPosition <= 1 && anim.EndPosition >= -1)
                                anim.EndPosition = anim.EndPosition * ConversionContext.Current.Presentation.Height * 20;
                        }
                        else if (mapping == "X")
                        {
                            if (anim.StartPosition <= 1 && anim.StartPosition >= -1)
                                anim.StartPosition = anim.StartPosition * ConversionContext.Current.Presentation.Width * 20;
                            else if (anim.EndPosition <= 1 && anim.EndPosition >= -1)
                                anim.EndPosition = anim.EndPosition * ConversionContext.Current.Presentation.Width * 20;
                        }


                        if (mapping == "Rotation")
                        {
                            anim.StartPosition += shape.Rotation;
                            anim.EndPosition += shape.Rotation;
                        }
                        if (mapping == "Scale")
                        {
                            anim.Property = "ScaleX";
                            animations.Insert(shape, anim);
                            anim = anim.Copy();
                            anim.Property = "ScaleY";
                        }
                        animations.Insert(shape, anim);
                    }
                }

            }

            #endregion // Mapping is not Null or Color
        }
        #endregion // GetAnimation Override

        /// <summary>
        /// Holds the divisor parsed from a bounce formula, so each segment gets its own calculator
        /// instance.
        /// </summary>
        public class BounceCalc
        {
            public int DivideBy = 1;

            public double BounceYCalculator(object obj, int duration, int time)
            {
                AnimatedObject aObj = obj as AnimatedObject;
                double slideY = ((aObj.Source as ShapeInfo).Bounds.Top * 20 + (aObj.Source as ShapeInfo).Bounds.Height * 10.0) / (ConversionContext.Current.Presentation.Height * 20.0);
                double scale = (double)time / (double)(duration);

                // scale is time/duration, so the offset sin(π·scale)/DivideBy peaks at the
                // midpoint. With DivideBy 4, up to a quarter of the slide height is subtracted
                // from the center fraction before the curve returns.
                double result = (slideY - System.Math.Sin(System.Math.PI * scale) / DivideBy);
                return result * ConversionContext.Current.Presentation.Height * 20;
            }
        }
    }
}
