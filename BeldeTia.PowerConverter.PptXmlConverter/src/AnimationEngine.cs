/*
 * Steps every registered animation frame by frame and reports the results through an
 * AnimateEventHandler callback. For each frame, real targets are animated in place and each yields
 * at most one Place, Move or Remove event, sent after all targets have been processed. Stop, Label
 * and Action markers are stored under VirtualObject keys and fire their events immediately. Every
 * frame ends with a bare event carrying only Time and Parameters.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Collections;

	public class AnimateEventArgs
	{
		AnimateType _type;

		public AnimateType Type
		{
			get { return _type; }
			set { _type = value; }
		}
		public bool First
		{
			get { return _first; }
			set { _first = value; }
		}
		public bool Last
		{
			get { return _last; }
			set { _last = value; }
		}
		public object ExtraData
		{
			get { return _extraData; }
			set { _extraData = value; }
		}
		public object Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}
		public object Target
		{
			get { return _target; }
			set { _target = value; }
		}
		public int Time
		{
			get { return _time; }
			set { _time = value; }
		}

		public ArrayList ClipActions = new ArrayList();
		bool _first = false;
		bool _last = false;
		object _extraData;
		object _parameters;
		object _target;
		int _time;
	}

	/// <summary>
	/// Shared sentinel instances used as AnimationTable keys and compared by reference to choose
	/// the event type.
	/// </summary>
	public class VirtualObject
	{
		public static VirtualObject Stop = new VirtualObject();
		public static VirtualObject Label = new VirtualObject();
		public static VirtualObject Action = new VirtualObject();
	}

	public class AnimationEngine
	{

		#region Public attributes

		public AnimationTable Animations = new AnimationTable();

		#endregion


		#region Constructor

		public AnimationEngine()
		{
		}

		#endregion

		#region Public methods and properties


		/// <summary>
		/// Latest StartTime + Duration over all animations, ignoring StartDelay; -1 when the table
		/// is empty.
		/// </summary>
		public int GetEndTime()
		{
			ICollection keys = Animations.Keys;

			int max = -1;
			foreach (object o in keys)
				foreach (Animation a in Animations[o])
					if (a.StartTime + a.Duration > max)
						max = a.StartTime + a.Duration;
			return max;
		}

		public void Animate(int startTime, int endTime, AnimateEventHandler handler, object parameters)
		{
			ICollection keys = Animations.Keys;

			// endTime is inclusive, so Animate(0, 10, ...) processes eleven frames.
			for (int i = startTime; i < endTime + 1; i++)
			{
				Hashtable eventsByTarget = new Hashtable();
				foreach (object o in keys)
				{
					// Clearing first makes Dirty reflect only the changes made by this frame's
					// Apply calls.
					if (o is AnimatedObject)
						(o as AnimatedObject).Dirty.Clear();
					
					foreach (Animation animation in Animations[o])
						if (!(o is VirtualObject))
						{
							animation.Apply(o, i);
							if (animation.AppliesToTime(i))
							{
								AnimateEventArgs ee = new AnimateEventArgs();
								ee.Target = o;
								ee.Time = i;
								// First is true only on the frame where the animation's window
								// opens, which is its StartTime.
								ee.First = !animation.AppliesToTime(i - 1);
								ee.Last = !animation.AppliesToTime(i + 1);
								ee.Parameters = parameters;
								ee.ClipActions = animation.ClipActions;

								if (animation.PlaceAtBegin && ee.First)
									ee.Type = AnimateType.Place;
								else
									ee.Type = AnimateType.Move;


								// For each target, a Place or Remove already stored this frame
								// wins over later animations, while a stored Move is replaced by
								// the latest one.
								if (eventsByTarget[o] != null)
								{
									// do not overwrite a place, current property may have already changed from the end of the previous 'move' animation, in a sequence of move animations
									if (((AnimateEventArgs) eventsByTarget[o]).Type == AnimateType.Move)
										eventsByTarget[o] = ee;
								}
								else
									eventsByTarget[o] = ee;
							}
							else if (animation.RemoveAtEnd && animation.AppliesToTime(i - 1))
							{
								// Fires on the first frame after the window closes and overwrites
								// whatever event the target already has this frame.
								AnimateEventArgs ee = new AnimateEventArgs();
								ee.Target = o;
								ee.Time = i;
								ee.First = false;
								ee.Parameters = parameters;
								ee.Type = AnimateType.Remove;
								ee.Last = !animation.AppliesToTime(i - 2);
								ee.ExtraData = animation.ExtraData;
								eventsByTarget[o] = ee;
							}
						}
						else
							if (animation.AppliesToTime(i))
							{
								AnimateEventArgs ee = new AnimateEventArgs();
								ee.Target = null;
								ee.Time = i;
								ee.First = true;
								ee.Parameters = parameters;
								ee.Last = true;
								ee.ExtraData = animation.ExtraData;

								if (o == VirtualObject.Stop)
									ee.Type = AnimateType.Stop;
								else if (o == VirtualObject.Action)
									ee.Type = AnimateType.Action;
								else if (o == VirtualObject.Label)
									ee.Type = AnimateType.Label;

								handler(this, ee);
							}
				}
				// Hashtable order is unspecified, so the order of events between targets within a
				// frame is not defined.
				foreach(object o in eventsByTarget.Keys)
					handler(this, eventsByTarget[o] as AnimateEventArgs);
				AnimateEventArgs eend = new AnimateEventArgs();
				eend.Parameters = parameters;
				eend.Time = i;
				handler(this, eend);
			}
		}

		#endregion
	}
}
