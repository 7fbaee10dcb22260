/*
 * Turns a media command behavior into animation entries and frame scripts. The media shape is
 * renamed Media plus its ID so the scripts can reach it, and it stays visible for the effect's
 * length. Scripts then record on _root the slide range during which its audio plays. A further
 * script sets the clip's looped flag, for .avi and .wmv sources only, according to the
 * loop-until-stopped setting.
 */
using System;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public class CommandEffect : AnimationEffect
    {
        public string Command;

        public int Type;

        public override void GetAnimation(TimelineEffect effect, TimelineEffectBehavior behavior, AnimationTable t, AnimatedObject shape, int startFrame)
        {
            // The loop scripts below look up this same name on this.
            string actionVarName="Media" + shape.ID;
            shape.Name = actionVarName;

            Animation b = new Animation();
            b.StartTime = startFrame;
            b.Duration = (int)(effect.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
            b.PlaceAtBegin = true;
            // Visibility holds at 1 for the whole effect; RemoveAtEnd is set only for shapes whose
            // ID is among the embedded audios.
            b.RemoveAtEnd=ConversionContext.Current.EmbeddedAudios.Contains(shape.ID);
            b.StartPosition = 1;
            b.EndPosition = 1;
            b.Property = "Visibility";
            t.Insert(shape, b);

            // A setting of 0 changes the source shape's fill transparency to 255, so this call
            // alters the shape data itself.
            if (effect.EffectInformation.PlaySettings.HideWhileNotPlaying == 0)
                ((ShapeInfo)shape.Source).FillInfo.Transparency = 255;
            

            b = new Animation();
            b.StartTime = startFrame;
            b.Duration = 0;


            DoAction action = new DoAction();
            ByteCodeGenerator gen = action.GetActionBuilder().GetByteCodeGenerator();
            // Each sequence pushes _root, a member name and a value, then SetMember assigns
            // _root[name] = value.
            gen.Emit(ActionCode.Push, PushType.String, "_root");
            gen.Emit(ActionCode.GetVariable);
            // Names use the zero-based audio index, so AudioIndex 1 gives stopAudio_0_After.
            gen.Emit(ActionCode.Push, PushType.String, "stopAudio_" + (((ShapeInfo)shape.Source).AudioIndex - 1) + "_After");
            // Slide index 3 with StopAfterSlides 2 stores 2 + 3 - 1 = 4.
            gen.Emit(ActionCode.Push, PushType.Integer, effect.EffectInformation.PlaySettings.StopAfterSlides + ConversionContext.Current.CurrentSlide.Index - 1);
            gen.Emit(ActionCode.SetMember);

            gen.Emit(ActionCode.Push, PushType.String, "_root");
            gen.Emit(ActionCode.GetVariable);
            gen.Emit(ActionCode.Push, PushType.String, "stopAudio_" + (((ShapeInfo)shape.Source).AudioIndex - 1) + "_Before");
            // The current slide as a zero-based index, so index 3 stores 2.
            gen.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.CurrentSlide.Index - 1);
            gen.Emit(ActionCode.SetMember);

            b.ExtraData = action;

            // Script entries are keyed to VirtualObject.Action rather than the shape, each at
            // startFrame with zero duration.
            t.Insert(VirtualObject.Action, b);

			if (!effect.EffectInformation.PlaySettings.LoopUntilStopped)
			{
				if (((ShapeInfo)shape.Source).MediaInfo != null && ((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename != null)
				{
					// EndsWith is case-sensitive here, so a name ending in .AVI gets no loop
					// script.
					if (((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename.EndsWith(".avi") || ((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename.EndsWith(".wmv"))
					{
						b = new Animation();
						b.StartTime = startFrame;
						b.Duration = 0;
						action = new DoAction();
						gen = action.GetActionBuilder().GetByteCodeGenerator();

						// Sets this.Media<ID>.looped to 0 when the effect does not loop.
						gen.Emit(ActionCode.Push, PushType.String, "this");
						gen.Emit(ActionCode.GetVariable);
						gen.Emit(ActionCode.Push, PushType.String, actionVarName);
						gen.Emit(ActionCode.GetMember);
						gen.Emit(ActionCode.Push, PushType.String, "looped");
						gen.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
						gen.Emit(ActionCode.SetMember);

						b.ExtraData = action;

						t.Insert(VirtualObject.Action, b);
					}
				}
			}
			else
			{
				if (((ShapeInfo)shape.Source).MediaInfo != null && ((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename != null)
				{
					if (((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename.EndsWith(".avi") || ((ShapeInfo)shape.Source).MediaInfo.MediaSourceFilename.EndsWith(".wmv"))
					{
						b = new Animation();
						b.StartTime = startFrame;
						b.Duration = 0;
						action = new DoAction();
						gen = action.GetActionBuilder().GetByteCodeGenerator();

						gen.Emit(ActionCode.Push, PushType.String, "this");
						gen.Emit(ActionCode.GetVariable);
						gen.Emit(ActionCode.Push, PushType.String, actionVarName);
						gen.Emit(ActionCode.GetMember);
						// When looping, the flag is set one level deeper, on
						// this.Media<ID>.container.looped, to 1.
						gen.Emit(ActionCode.Push, PushType.String, "container");
						gen.Emit(ActionCode.GetMember);
						gen.Emit(ActionCode.Push, PushType.String, "looped");
						gen.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
						gen.Emit(ActionCode.SetMember);

						b.ExtraData = action;
						t.Insert(VirtualObject.Action, b);
					}
				}
			}
        }
    }
}
