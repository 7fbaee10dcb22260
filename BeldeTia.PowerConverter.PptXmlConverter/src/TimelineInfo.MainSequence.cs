/*
 * Builds the frame labels and scripts that drive one slide's main animation sequence in the
 * generated movie, inserting each into the AnimationTable at a frame number. GetNonShapeAnimations
 * first counts the steps in MainSequence. It then writes two frame-0 scripts that stop background
 * audio, publish the step count, hide the loading clip and reset the sequence pointer. Next it
 * walks MainSequence with a running frame cursor, nextavail, placing a sequence_N label and
 * currentSequence setter where each step starts and a sequence_Ne label where it ends, moving the
 * cursor by narration timing, effect duration or rendered behavior length. Finally it stretches
 * the cursor to the slide's advance time and adds a NextSlide call, a jump to argument 0 when
 * looping, or a stop.
 */
using System;
using System.Xml.Serialization;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Actions;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    public partial class TimelineInfo
    {
        // when there is a slide delay and not a click sequence,
        // this generates actionscript that contains all of the 
        // "sequence" information normally created by the click sequences
        // here it is created just for the delay start and end.
        public void GetNonShapeAnimations(BitStreamWriter writer, AnimationTable table, int slideIndex)
        {
            // Counts every effect whose trigger is not WithPrevious, AfterPrevious included; it is
            // the divisor for the extra frames and, when zero, two closing frames are added at the
            // end.
            int numberOfClickAnimations = 0;
            // Running frame cursor: the frame where the next step's label and scripts go. Every
            // insert below is placed relative to it, so its value after each step decides where
            // all later steps land. Starting at 1 leaves frame 0 for the setup scripts; with a
            // 10-frame transition the first step starts at frame 11.
            int nextavail = 1;
            // Give space for a transition
            if (Slide.Transition != null)
                nextavail += Slide.Transition.FrameDuration;

            // Frame length of the current group of effects: the longest behavior render time plus
            // one. It keeps its previous value when an effect has no behaviors.
            int maxFrameLength = 0;

            int currentEffect = 0;
            int finalEffect = 0;
            // Longest render time, in frames, seen among effects that play together; it is reset
            // when a new step or an AfterPrevious effect begins, so WithPrevious effects share one
            // maximum.
            double currentFrameHeight = 0;
            // Number of sequence_N labels written so far. Right after a step's label is written it
            // is one past that step's index, which is why later code reads numberOfClickSequences
            // - 1.
            int numberOfClickSequences = 0;

            // Number of steps the viewer moves through: the first effect plus every effect that is
            // neither WithPrevious nor AfterPrevious. It is zero only when MainSequence is empty,
            // because the first effect always counts.
            int totalFrameLength = 0;

            // Sum of Timing.Duration over the non-WithPrevious effects, in the same units as
            // Duration; it becomes frames only when multiplied by FrameRate.
            double timelineFrameLength = 0;

            // This first pass only counts; nothing is inserted into the table until the scripts
            // below.
            for (int i = 0; i < MainSequence.Length; i++)
            {
                TimelineEffect effect = MainSequence[i];
                // For triggers OnPageClick, WithPrevious, AfterPrevious, OnPageClick this counts
                // effects 0 and 3, giving 2 steps, while the test below counts 3 click animations.
                if (effect.Timing.TriggerType != MsoAnimTriggerType.WithPrevious && effect.Timing.TriggerType != MsoAnimTriggerType.AfterPrevious || i == 0)
                    totalFrameLength++;
                if (effect.Timing.TriggerType != MsoAnimTriggerType.WithPrevious)
                {
                    numberOfClickAnimations++;
                    timelineFrameLength += effect.Timing.Duration;
                }
            }

            // Extra frames given to every click animation so the effects fill the gap between
            // their total time and the slide's AdvanceTime.
            int extraFramesPerAnimation = 0;
            // Computed only when currentEffect is positive; otherwise it stays 0 and adds nothing
            // to step lengths. Example: 8 s of effects, AdvanceTime 5 s, 12 fps and 3 animations
            // give (int)(3 × 12) / 3 = 12 frames each.
            if (currentEffect > 0)
                extraFramesPerAnimation = (int)((timelineFrameLength - Slide.Transition.AdvanceTime) * ConversionContext.Current.ConversionOptions.FrameRate) / numberOfClickAnimations;

            // First setup script, at frame 0 with zero duration, so it runs as soon as the slide
            // clip starts.
            Animation animateAction = new Animation();
            animateAction.StartTime = 0;
            animateAction.Duration = 0;
            DoAction doAction = new DoAction();
            // All bytecode here is emitted in stack order: operands are pushed first and the
            // operator consumes them, so each Push and GetVariable or GetMember chain builds a
            // path such as this._parent._parent.currentSlide.
            ByteCodeGenerator byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();

            // With embedded audio the sound clips are reached three levels above this clip and
            // keyed by the embedded id minus one; otherwise they are read from _root and keyed by
            // the loop index.
            if (ConversionContext.Current.ConversionOptions.EmbedAudio)
            {
                for (int i = 0; i < ConversionContext.Current.EmbeddedAudios.Count; i++)
                {
                    // The stored embedded id is one above the clip suffix, so an entry of 3
                    // addresses audioMC_2, stopAudio_2_After and stopAudio_2_before.
                    ushort soundId = (ushort)((ushort)ConversionContext.Current.EmbeddedAudios[i] - 1);
                    // STOP AUDIO ACTION SCRIPT
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    // currentSlide is read two levels up and Less compares it with _root's
                    // stopAudio_N_After value pushed next, so the guard is currentSlide <
                    // stopAudio_N_After.
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSlide");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stopAudio_" + soundId + "_After");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Less);
                    // The block under that guard stops audioMC_N and clears its playing flag.
                    byteCodeGen.BeginIfBlock();
                    {
                        // CallMethod takes the argument count beneath the object and method name,
                        // so this 0 makes stop() a call with no arguments; the Pop after it
                        // discards the returned value.
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        // audioMC_N is looked up three levels above this clip, one level higher
                        // than the clip that holds currentSlide.
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + soundId);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stop");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + soundId);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        // SetMember consumes object, member name and value in that order, setting
                        // audioMC_N.playing to 0.
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "playing");
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.SetMember);
                    }
                    byteCodeGen.EndIfBlock();
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSlide");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stopAudio_" + soundId + "_before");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    // Not inverts the comparison, so this second guard holds when currentSlide <
                    // stopAudio_N_before is false; its block only stops the clip and leaves
                    // playing unchanged.
                    byteCodeGen.Emit(ActionCode.Less);
                    byteCodeGen.Emit(ActionCode.Not);
                    byteCodeGen.BeginIfBlock();
                    {
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + soundId);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stop");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                    }
                    byteCodeGen.EndIfBlock();
                }
            }
            else
            {
                // Same two guards for each audio file, but the clips are _root.audioMC_i and the
                // stopAudio names use the loop index directly.
                for (int i = 0; i < ConversionContext.Current.AudioFiles.Count; i++)
                {
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSlide");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stopAudio_" + i + "_After");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Less);
                    byteCodeGen.BeginIfBlock();
                    {
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + i);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stop");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + i);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "playing");
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.SetMember);
                    }
                    byteCodeGen.EndIfBlock();
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSlide");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stopAudio_" + i + "_before");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Less);
                    byteCodeGen.Emit(ActionCode.Not);
                    byteCodeGen.BeginIfBlock();
                    {
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_root");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "audioMC_" + i);
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stop");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                    }
                    byteCodeGen.EndIfBlock();
                }
            }

            // Sets this._parent.sequenceCount to the step count, so the parent clip knows how many
            // steps this slide has before any step plays.
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "sequenceCount");
            byteCodeGen.Emit(ActionCode.Push, PushType.Int, totalFrameLength);
            byteCodeGen.Emit(ActionCode.SetMember);
            // Hides LoadingMC, three levels above this clip, by setting its _visible to 0.
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "LoadingMC");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_visible");
            byteCodeGen.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
            byteCodeGen.Emit(ActionCode.SetMember);

            // totalFrameLength is zero only for an empty MainSequence; then, on a slide that
            // advances on click, advanceOnClick is set to 0 on the parent clip.
            if (totalFrameLength == 0 && Slide.Transition.AdvanceOnClick == true)
            {
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                byteCodeGen.Emit(ActionCode.GetVariable);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                byteCodeGen.Emit(ActionCode.GetMember);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "advanceOnClick");
                byteCodeGen.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
                byteCodeGen.Emit(ActionCode.SetMember);
            }

            // Last statement of the first script: calls this._parent.WaitForLoad() with no
            // arguments, after the counters and loading clip are set.
            byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "WaitForLoad");
            byteCodeGen.Emit(ActionCode.CallMethod);

            // Attaching the DoAction as ExtraData and inserting it under VirtualObject.Action
            // places the script on its StartTime frame.
            animateAction.ExtraData = doAction;
            table.Insert(VirtualObject.Action, animateAction);

            // Second frame-0 script, a separate DoAction inserted after the first at the same
            // frame.
            animateAction = new Animation();
            animateAction.StartTime = 0;
            animateAction.Duration = 0;
            doAction = new DoAction();
            byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "destinationSequence");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Undefined);
            // Equals2 is the loose equality test, so this pushes destinationSequence == undefined.
            byteCodeGen.Emit(ActionCode.Equals2);
            //---
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "destinationSequence");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
            byteCodeGen.Emit(ActionCode.Equals2);
            // Or joins it with destinationSequence == 0 and Not inverts the result, so the guard
            // holds only for a set, nonzero destinationSequence; its block sets currentSequence to
            // -1.
            byteCodeGen.Emit(ActionCode.Or);
            byteCodeGen.Emit(ActionCode.Not);
            byteCodeGen.BeginIfBlock();
            {
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                byteCodeGen.Emit(ActionCode.GetVariable);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                byteCodeGen.Emit(ActionCode.GetMember);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSequence");
                byteCodeGen.Emit(ActionCode.Push, PushType.Int, -1);
                byteCodeGen.Emit(ActionCode.SetMember);
            }
            byteCodeGen.EndIfBlock();
            //---
            animateAction.ExtraData = doAction;
            table.Insert(VirtualObject.Action, animateAction);

            animateAction = new Animation();
            // The start label sits two frames before the cursor and the -1 end label one frame
            // before, so the first step's label lands right after them. With a 10-frame transition
            // nextavail is 11: labels at 9 and 10, tracking script at 11.
            animateAction.StartTime = nextavail - 2;
            animateAction.Duration = 0;
            animateAction.ExtraData = "sequence_start";
            table.Insert(VirtualObject.Label, animateAction);
            animateAction = new Animation();
            animateAction.StartTime = nextavail - 1;
            animateAction.Duration = 0;
            animateAction.ExtraData = "sequence_-1e";
            table.Insert(VirtualObject.Label, animateAction);
            animateAction = new Animation();
            // At the first step's frame, calls SendTracking() with no arguments on the clip three
            // levels up and discards the result.
            animateAction.StartTime = (nextavail);
            animateAction.Duration = 0;
            doAction = new DoAction();
            byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
            byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
            byteCodeGen.Emit(ActionCode.GetVariable);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
            byteCodeGen.Emit(ActionCode.GetMember);
            byteCodeGen.Emit(ActionCode.Push, PushType.Str, "SendTracking");
            byteCodeGen.Emit(ActionCode.CallMethod);
            byteCodeGen.Emit(ActionCode.Pop);
            //---
            animateAction.ExtraData = doAction;
            table.Insert(VirtualObject.Action, animateAction);
            // With no effects the loop below writes nothing, so sequence_0 and currentSequence = 0
            // are placed here, on the same frame as the tracking call.
            if (MainSequence.Length == 0)
            {
                animateAction = new Animation();
                animateAction.StartTime = (nextavail);
                animateAction.Duration = 0;
                animateAction.ExtraData = "sequence_" + numberOfClickSequences;
                table.Insert(VirtualObject.Label, animateAction);
                animateAction = new Animation();
                animateAction.StartTime = (nextavail);
                animateAction.Duration = 0;
                doAction = new DoAction();
                byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                byteCodeGen.Emit(ActionCode.GetVariable);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                byteCodeGen.Emit(ActionCode.GetMember);
                byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSequence");
                byteCodeGen.Emit(ActionCode.Push, PushType.Int, numberOfClickSequences);
                byteCodeGen.Emit(ActionCode.SetMember);
                //---
                animateAction.ExtraData = doAction;
                table.Insert(VirtualObject.Action, animateAction);
            }

            //Then it is necessary to put the responses or dispatcher objects.
            for (int i = 0; i < MainSequence.Length; i++)
            {
                // Only OnPageClick and OnShapeClick count as click animations; other triggers
                // still start a step but never get a Stop in front of them.
                bool isClickAnimation = MainSequence[i].Timing.TriggerType == MsoAnimTriggerType.OnPageClick || MainSequence[i].Timing.TriggerType == MsoAnimTriggerType.OnShapeClick;
                TimelineEffect effect = MainSequence[i];
                // CLICK OBJECT
                if (effect.Timing.TriggerType != MsoAnimTriggerType.WithPrevious || i == 0)
                {
                    // Together with the outer test this holds for the first effect and for any
                    // trigger other than WithPrevious and AfterPrevious, the same rule that
                    // counted totalFrameLength, so one sequence_N label is written per counted
                    // step.
                    if (effect.Timing.TriggerType != MsoAnimTriggerType.AfterPrevious || i == 0)
                    {
                        // When the slide does not advance on time, a Stop one frame before the
                        // label halts the timeline there, ahead of this click step.
                        if (isClickAnimation && Slide.Transition.AdvanceOnTime == false)
                        {
                            animateAction = new Animation();
                            animateAction.StartTime = nextavail - 1;
                            animateAction.Duration = 0;
                            DoAction act = new DoAction();
                            act.Actions.Add(new SimpleActionRecord(ActionCode.Stop));
                            animateAction.ExtraData = act;
                            table.Insert(VirtualObject.Action, animateAction);
                        }
                        // The label sequence_N and a script setting currentSequence = N share the
                        // step's first frame; N is then incremented, so the first step is
                        // sequence_0.
                        animateAction = new Animation();
                        animateAction.StartTime = (nextavail);
                        animateAction.Duration = 0;
                        animateAction.ExtraData = "sequence_" + numberOfClickSequences;
                        table.Insert(VirtualObject.Label, animateAction);
                        animateAction = new Animation();
                        doAction = new DoAction();
                        byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                        animateAction.StartTime = (nextavail);
                        animateAction.Duration = 0;
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "currentSequence");
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, numberOfClickSequences);
                        byteCodeGen.Emit(ActionCode.SetMember);
                        //---
                        animateAction.ExtraData = doAction;
                        table.Insert(VirtualObject.Action, animateAction);
                        numberOfClickSequences++;
                    }
                    // Runs for the first effect and for every non-WithPrevious effect,
                    // AfterPrevious included, so an AfterPrevious effect measures its own render
                    // time instead of extending the previous maximum.
                    currentFrameHeight = 0;
                }
                //THEN BEHAVIORS
                if (effect.Behaviors != null)
                {
                    foreach (TimelineEffectBehavior behavior in effect.Behaviors)
                    {
                        // Render time in frames: the behavior's actual duration plus the trigger
                        // delay converted at the frame rate. Example at 12 fps: a 24-frame
                        // behavior with a 0.5 s delay gives 24 + 6 = 30.
                        int renderDuration = behavior.Timing.GetActualDuration(effect, behavior) + (int)(effect.Timing.TriggerDelayTime * ConversionContext.Current.ConversionOptions.FrameRate);

                        if (renderDuration > currentFrameHeight)
                            currentFrameHeight = renderDuration;
                    }
                    // The group's length is its longest behavior plus one frame, 31 in that
                    // example; WithPrevious effects can only raise it, since currentFrameHeight is
                    // not reset for them.
                    maxFrameLength = (int)currentFrameHeight + 1;
                }

                // After Sequence ends or next one is not with previous...
                if (i == MainSequence.Length - 1 || MainSequence[i + 1].Timing.TriggerType != MsoAnimTriggerType.WithPrevious)
                {
                    // The cursor moves once per group that plays together. With narration timings
                    // it takes the entry at numberOfClickSequences - 1, the step just labelled,
                    // when the array has more entries than steps labelled so far, otherwise the
                    // effect's Duration; at 12 fps a 4 s entry gives 48 frames. Without narration
                    // the group takes max(3, maxFrameLength + extraFramesPerAnimation) frames, so
                    // a group of 31 takes 31 and an effect without behaviors still gets 3.
                    if (Slide.Timeline.NarrationTimings != null)
                        if (NarrationTimings.Length > numberOfClickSequences)
                            nextavail += (int)(Slide.Timeline.NarrationTimings[numberOfClickSequences - 1] * ConversionContext.Current.ConversionOptions.FrameRate);
                        else
                            nextavail += (int)(MainSequence[i].Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate);
                    else if (Slide.Transition.AdvanceOnTime && isClickAnimation != false)
                        nextavail += Math.Max(3, maxFrameLength + extraFramesPerAnimation) + 0;
                    else
                        nextavail += Math.Max(3, maxFrameLength + extraFramesPerAnimation);
                    // AFTER WE HAVE ADDED THE RENDER TIME FOR THIS ACTION, ADD THE START OR END SEQUENCE.
                    if (i == MainSequence.Length - 1 || MainSequence[i + 1].Timing.TriggerType != MsoAnimTriggerType.WithPrevious &&
                        MainSequence[i + 1].Timing.TriggerType != MsoAnimTriggerType.AfterPrevious)
                    {
                        // The end label is written only after the last effect or before an effect
                        // that starts a new step, so AfterPrevious effects stay inside the current
                        // step; Math.Max keeps the suffix at 0 or above.
                        animateAction = new Animation();
                        animateAction.StartTime = (nextavail - 1);
                        animateAction.Duration = 0;
                        animateAction.ExtraData = "sequence_" + Math.Max(0, numberOfClickSequences - 1) + "e";
                        table.Insert(VirtualObject.Label, animateAction);
                        animateAction = new Animation();
                        doAction = new DoAction();
                        byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                        // The sequenceCount refresh shares the step's last frame with its end
                        // label, one frame before the cursor.
                        animateAction.StartTime = (nextavail - 1);
                        animateAction.Duration = 0;
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "sequenceCount");
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, totalFrameLength);
                        byteCodeGen.Emit(ActionCode.SetMember);
                        //---
                        animateAction.ExtraData = doAction;
                        table.Insert(VirtualObject.Action, animateAction);
                    }
                }
                // AFTER EVERYTHING HAS BEEN SCRIPTED, SEE IF THIS IS THE LAST SHAPE WITH THE DIM SETTING.
                if (effect.EffectInformation.AfterEffect == PpAfterEffect.Dim && i == MainSequence.Length - 1)
                {
                    // When the final effect has a Dim after-effect, this.stop() is called on that
                    // step's last frame, after the cursor has already moved past the step.
                    animateAction = new Animation();
                    doAction = new DoAction();
                    byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                    animateAction.StartTime = (nextavail - 1);
                    animateAction.Duration = 0;
                    byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "stop");
                    byteCodeGen.Emit(ActionCode.CallMethod);
                    byteCodeGen.Emit(ActionCode.Pop);
                    //---
                    animateAction.ExtraData = doAction;
                    table.Insert(VirtualObject.Action, animateAction);
                }

                finalEffect = numberOfClickSequences;
            }
            currentFrameHeight = 0;

            // After all steps, advanceNext is set to 1 on the parent clip on the last step's final
            // frame. This script is built from raw action records instead of the generator, with
            // the same stack order.
            animateAction = new Animation();
            animateAction.StartTime = (nextavail - 1);
            animateAction.Duration = 0;
            doAction = new DoAction();
            doAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Str, "this"));
            doAction.Actions.Add(new SimpleActionRecord(ActionCode.GetVariable));
            doAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Str, "_parent"));
            doAction.Actions.Add(new SimpleActionRecord(ActionCode.GetMember));
            doAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Str, "advanceNext"));
            doAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Boolean, (byte)1));
            doAction.Actions.Add(new SimpleActionRecord(ActionCode.SetMember));
            animateAction.ExtraData = doAction;
            table.Insert(VirtualObject.Action, animateAction);

            //SET SOME PROPERTIES BASED ON XML SETTINGS
            if (Slide.Transition.AdvanceOnTime)
                nextavail += (Math.Max(0, (int)(Slide.Transition.AdvanceTime * ConversionContext.Current.ConversionOptions.FrameRate + Slide.Transition.FrameDuration) - nextavail));

            // By here an advance-on-time slide has had the cursor raised to at least AdvanceTime ×
            // FrameRate + FrameDuration: at 5 s, 12 fps and a 10-frame transition a cursor of 40
            // becomes 70, while 90 stays 90. With no click animations two frames are added, moving
            // the closing script written at nextavail - 2 two frames later.
            if (numberOfClickAnimations == 0)
                nextavail += 2;

            if (Slide.Transition.AdvanceOnTime)
            {
                // presentationEnd is the index of the first Closing slide among the converted
                // slides, or their count when there is none; the slide just before it counts as
                // the last. Example: five converted slides with a Closing slide at index 4 make
                // slide 3 the last.
                int presentationEnd = ConversionContext.Current.ActualSlides;
                for (int i = 0; i < ConversionContext.Current.ActualSlides; i++)
                {
                    if (((SlideInfo)ConversionContext.Current.ConvertedSlides[i]).SpecialSlideType == SpecialSlideType.Closing)
                    {
                        presentationEnd = i;
                        break;
                    }
                }
                bool isVeryLastSlide = (presentationEnd - 1 == slideIndex);
                // Unless this is the last slide of a show set to LoopUntilStopped, the script two
                // frames before the cursor calls NextSlide() on the clip two levels up.
                if (!isVeryLastSlide || ConversionContext.Current.Presentation.SlideShowSettings.LoopUntilStopped == false)
                {
                    animateAction = new Animation();
                    doAction = new DoAction();
                    byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                    animateAction.StartTime = (nextavail - 2);
                    animateAction.Duration = 0;
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    // The guard computes (OLPOptions & 2048) == 0 and inverts it, so the block is
                    // guarded by that bit of OLPOptions, read three levels up, being set.
                    byteCodeGen.Emit(ActionCode.Push, PushType.Int, 2048);
                    byteCodeGen.Emit(ActionCode.BitAnd);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                    byteCodeGen.Emit(ActionCode.Equals2);
                    byteCodeGen.Emit(ActionCode.Not);
                    byteCodeGen.BeginIfBlock();
                    {
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "NextSlide");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                    }
                    byteCodeGen.EndIfBlock();
                    //---
                    animateAction.ExtraData = doAction;
                    table.Insert(VirtualObject.Action, animateAction);
                }
                else
                {
                    // Last slide of a looping show: the same bit guard, then
                    // PresentationMC.GotoSlideWithTransition is called and this timeline stops.
                    animateAction = new Animation();
                    doAction = new DoAction();
                    byteCodeGen = doAction.GetActionBuilder().GetByteCodeGenerator();
                    animateAction.StartTime = (nextavail - 2);
                    animateAction.Duration = 0;
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                    byteCodeGen.Emit(ActionCode.GetVariable);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
                    byteCodeGen.Emit(ActionCode.GetMember);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Int, 2048);
                    byteCodeGen.Emit(ActionCode.BitAnd);
                    byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                    byteCodeGen.Emit(ActionCode.Equals2);
                    byteCodeGen.Emit(ActionCode.Not);
                    byteCodeGen.BeginIfBlock();
                    {
                        // Stack order is argument 0, argument count 1, object, method name, so
                        // GotoSlideWithTransition receives the single argument 0.
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 0);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Int, 1);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "this");
                        byteCodeGen.Emit(ActionCode.GetVariable);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "_parent");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "PresentationMC");
                        byteCodeGen.Emit(ActionCode.GetMember);
                        byteCodeGen.Emit(ActionCode.Push, PushType.Str, "GotoSlideWithTransition");
                        byteCodeGen.Emit(ActionCode.CallMethod);
                        byteCodeGen.Emit(ActionCode.Pop);
                        // Stop after the call halts this clip's own timeline so it does not play
                        // on past the jump.
                        byteCodeGen.Emit(ActionCode.Stop);
                    }
                    byteCodeGen.EndIfBlock();
                    //---
                    animateAction.ExtraData = doAction;
                    table.Insert(VirtualObject.Action, animateAction);
                }
            }
            else
            {

                // Must advance on mouse click instead
                if (Slide.Transition.AdvanceOnClick == true)
                {
                    // A slide that advances on click gets a Stop object on the last step's final
                    // frame, which holds its timeline there; with neither advance setting nothing
                    // is added.
                    animateAction = new Animation();
                    animateAction.StartTime = (nextavail - 1);
                    animateAction.Duration = 0;
                    table.Insert(VirtualObject.Stop, animateAction);
                }
            }
        }
    }
}
