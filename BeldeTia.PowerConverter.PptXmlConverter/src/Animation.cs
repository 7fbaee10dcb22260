/*
 * Describes one tween of a single numeric property and evaluates it for a given frame time. Apply
 * reads the target's current value by reflection and computes a new one from an accelerate, cruise
 * and decelerate profile, a custom handler or a cubic Bezier curve. It then writes the result
 * back, converted to the property's own type. Relative and By modes rely on a value captured when
 * Apply runs at exactly StartTime, so frames must be applied in order from the start.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Collections;

	public delegate double CalculatePositionHandler(object target, int duration, int time);

	public class Animation
	{
		public CalculatePositionHandler Calculate;
		public bool Curved;
		public ArrayList ClipActions = new ArrayList();
		public string Property;
		public int StartDelay;
		public double StartPosition;
		public double ControlPosition1;
		public double ControlPosition2;
		public double EndPosition;
		public bool Relative;
		public int StartTime;
		public int Duration;
		public int AccelDuration;
		public int DecelDuration;
		public bool PlaceAtBegin;
		public bool RemoveAtEnd;
		public bool By = false;
		public object ExtraData;

		/// <summary>
		/// Value of the target property captured at StartTime; it is the origin for Relative and By
		/// animations on later frames.
		/// </summary>
		private double _relativeStartPosition;

		public Animation()
		{
		}

		public Animation(string property, int startPos, int endPos, int startTime, int duration, bool relative)
		{
			this.Property = property;
			this.StartPosition = startPos;
			this.EndPosition = endPos;
			this.StartTime = startTime;
			this.Duration = duration;
			this.Relative = relative;
		}

		public void Apply(object target, int time)
		{
			if (AppliesToTime(time) && Duration != 0)
			{
				Type tp = target.GetType();
				System.Reflection.PropertyInfo pi = tp.GetProperty(Property);

				double startPos =  StartPosition;
				double endPos = EndPosition;
				double value = Convert.ToDouble(pi.GetValue(target, null));

				if ( time == StartTime ) _relativeStartPosition = value;
				
				if ( By )
				{
					startPos = _relativeStartPosition;
					// By scales rather than adds: a captured ScaleX of 1.0 with EndPosition 2
					// moves from 1.0 to 2.0.
					endPos = _relativeStartPosition * EndPosition;
				}

				double dist = endPos - startPos;

				// the time that's elapsed since animation start, not including start delay
				double actualTime = Math.Max(0, time - StartTime - StartDelay);

				double accelTime = AccelDuration;
				double decelTime = DecelDuration;
				double duration = Duration;

				// Cruise speed of the profile; with no acceleration or deceleration it reduces to
				// dist / duration. For example, StartPosition 20, EndPosition 120 and Duration 10
				// give pk 10, so four frames in the offset is 40 and the value 40 + 20 = 60.
				double pk = (2.0 * dist) / ((-decelTime) + 2.0 * duration - accelTime);
				if (!Curved)
				{
					if (Calculate != null)
					{
						value = (int)Calculate(target, (int)duration, (int)actualTime);
					}
					else if (Relative && !By)
					{
						if (actualTime < AccelDuration)
							value = _relativeStartPosition + 0.5 * (pk / accelTime) * (actualTime * actualTime);
						else if (actualTime <= Duration - DecelDuration)
							value = _relativeStartPosition + 0.5 * (pk * accelTime) + pk * (actualTime - accelTime);
						else
							value = _relativeStartPosition + 0.5 * (pk * accelTime) + pk * (actualTime - accelTime) -
								0.5 * (pk / decelTime) *
								((actualTime - (duration - decelTime)) * (actualTime - (duration - decelTime)));
					}
					else
					{
						if (actualTime < AccelDuration)
							value = 0.5 * (pk / accelTime) * (actualTime * actualTime);
						else if (actualTime <= Duration - DecelDuration)
							value = 0.5 * (pk * accelTime) + pk * (actualTime - accelTime);
						else
							value = 0.5 * (pk * accelTime) + pk * (actualTime - accelTime) -
								0.5 * (pk / decelTime) *
								((actualTime - (duration - decelTime)) * (actualTime - (duration - decelTime)));
					}
					// Every non-curved branch produces an offset, so the start position is added
					// here, even after a Relative offset that already began at the captured value.
					value += startPos;
				}
				else
				{
					if (!Relative)
					{
						// cubic Bezier curve through the start, control and end positions
						double t = ((double)actualTime) / Duration;

				        double p0 = this.StartPosition;
				        double p1 = this.ControlPosition1;
				        double p2 = this.ControlPosition2;
				        double p3 = this.EndPosition;

						double cx=3.0*(p1-p0);
						double bx=3.0*(p2-p1)-cx;
						double ax=p3-p0-cx-bx;
						// Polynomial form of the Bezier, giving p0 at t = 0 and p3 at t = 1; with
						// p0 0, p1 0, p2 100, p3 100 and t 0.5, the coefficients cx 0, bx 300 and
						// ax -200 give 50.
						value = ax*t*t*t+(bx*t*t)+(cx*t)+p0;
					}
				}
				// A zero pk denominator yields NaN or infinity, which are replaced by 0 and 30000
				// before conversion.
				if (Double.IsNaN(value))
					pi.SetValue(target, Convert.ChangeType(0, pi.PropertyType), null);
				else if (Double.IsInfinity(value))
					pi.SetValue(target, Convert.ChangeType(30000, pi.PropertyType), null);
				else
					try
					{
						// Converting a double to an integer property rounds to the nearest value
						// with ties to even; a failing conversion is swallowed, so the property
						// keeps its previous value.
						pi.SetValue(target, Convert.ChangeType(value, pi.PropertyType), null);
					}
					catch
					{
					}
			}

		}

		/// <summary>
		/// Inclusive at both ends, so the window spans Duration + StartDelay + 1 frames starting at
		/// StartTime.
		/// </summary>
		public bool AppliesToTime(int time)
		{
			return StartTime <= time && time <= this.StartTime + this.Duration + this.StartDelay;
		}

		/// <summary>
		/// Shallow copy: the clone shares the same ClipActions list and ExtraData object with the
		/// original.
		/// </summary>
		public Animation Copy()
		{
			return this.MemberwiseClone() as Animation;
		}
	}
}
