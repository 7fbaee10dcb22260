/*
 * Encodes a slide's source audio to mp3 and brings it into the slide's movie, either embedded or
 * as a separate small movie file. ProcessMediaMp3 opens the encoded file and hands the stream to
 * the embedded or external path, which both take and return the slide's next free depth. The
 * external path writes the sound into its own movie file and adds a one-frame sprite to the slide
 * whose script starts that movie. The sprite ID, depth and an empty rectangle go into three
 * parallel lists, while the shared conversion context keeps the audio file list and IDs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Sounds;
using Point = System.Drawing.Point;

namespace BeldeTia.PowerConverter.PptXmlConverter {
    public partial class PptXmlConverter : IPptXmlConverter {

        /// <summary>
        /// Returns the depth for the next shape; on any failure while reading or writing the mp3
        /// the depth comes back unchanged, so no depth is used up.
        /// </summary>
        private ushort ProcessMediaMp3(BitStreamWriter writer, ShapeInfo shape, ushort currentDepth, ArrayList rects,
                                       ArrayList ids, ArrayList depths, string mediaFilename, String sourceMediaFilename) {
            if (StatusMessageInternal != null)
                StatusMessageInternal(this,
                                new StatusMessageEventArgs(
                                    "Encoding mp3 " + Path.GetFileName(mediaFilename), 0, 0, StatusMessageClass.General));
            // Encoding only runs when an encoder program is configured; otherwise mediaFilename
            // must already hold an mp3, or File.OpenRead throws and the slide gets an error
            // report.
            if (ConversionContext.Current.ConversionOptions.Mp3ConversionProgram != null)
                Mp3Utility.EncodeMp3(sourceMediaFilename, mediaFilename);
            try {
                using (Stream stream = File.OpenRead(mediaFilename)) {
                    if (ConversionContext.Current.ConversionOptions.EmbedAudio) {
                        currentDepth = ProcessMediaMp3Embedded(writer, shape, currentDepth, rects, ids, depths, stream);
                    }
                    else {
                        currentDepth = ProcessMediaMp3External(writer, shape,
                                                                     currentDepth, rects, ids, depths, mediaFilename, stream);
                    }
                }
            }
            catch (Exception ex) {
                // The error carries the slide index and slide count so it is reported against that
                // slide, and conversion goes on with the other shapes.
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this,
                                    new StatusMessageEventArgs(
                                        ex.Message, shape.Slide.Index, ConversionContext.Current.Presentation.Slides.Length,
                                        StatusMessageClass.ErrorSlide, ex.StackTrace));
            }
            return currentDepth;
        }

        /// <summary>
        /// Processes an mp3 media file
        /// </summary>
        private ushort ProcessMediaMp3External(BitStreamWriter writer, ShapeInfo shape, ushort currentDepth, ArrayList rects, ArrayList ids, ArrayList depths,
                                       String mediaFilename, Stream mp3Stream) {


            // The sprite's ID goes into AudioIDs and, at the end, EmbeddedAudios as well.
            DefineSprite sprite = new DefineSprite();
            sprite.CharacterID = (ushort) ConversionContext.Current.GetNextID();
            ConversionContext.Current.AudioIDs.Add(sprite.CharacterID);
            Mp3Reader mp3Reader = new Mp3Reader(mp3Stream);


            // Names the audio movie after the mp3, for example "intro.mp3" becomes "intro.swf".
            String swfFilename = mediaFilename.Replace(".mp3", ".swf");
            MemoryStream stream = new MemoryStream();
            BitStreamWriter spriteWriter = new BitStreamWriter(stream);
            DoAction spriteInitActions = new DoAction();
            ByteCodeGenerator generator = spriteInitActions.GetActionBuilder().GetByteCodeGenerator();
            // Frame 1 script: when this clip's _name equals "soundEffect" it stops and sets
            // playing to false, so the clip waits for a gotoAndPlay call.
            generator.Emit(ActionCode.Push, PushType.String, "soundEffect");
            generator.Emit(ActionCode.Push, PushType.String, "this");
            generator.Emit(ActionCode.GetVariable);
            generator.Emit(ActionCode.Push, PushType.String, "_name");
            generator.Emit(ActionCode.GetMember);
            generator.Emit(ActionCode.Equals2);
            generator.BeginIfBlock();
            generator.Emit(ActionCode.Stop);
            generator.Emit(ActionCode.Push, PushType.String, "this");
            generator.Emit(ActionCode.GetVariable);
            generator.Emit(ActionCode.Push, PushType.String, "playing");
            generator.Emit(ActionCode.Push, PushType.Boolean, (byte) 0);
            generator.Emit(ActionCode.SetMember);
            generator.EndIfBlock();
            spriteWriter.Write(spriteInitActions);
            // Ends frame 1, so the stream header and the first sound block fall in frame 2, the
            // frame that gotoAndPlay(2) and the loop jump target.
            spriteWriter.Write(new ShowFrame());
            // The header is built for the movie frame rate, so each block below holds about one
            // frame's worth of samples.
            SoundStreamHead soundStreamHead = mp3Reader.GetSoundStreamHead((double) ConversionOptions.FrameRate);
            int samplesPerFrame;
            int numOfBytes;
            SoundStreamBlock soundBlock;
            bool done;

            int soundBlockIndex = 0;
            samplesPerFrame = 0;
            numOfBytes = 0;
            spriteWriter.Write(soundStreamHead);
            while (true) {
                soundBlock = mp3Reader.GetSoundStreamBlock((double) ConversionOptions.FrameRate, soundBlockIndex, out samplesPerFrame,
                                                         out numOfBytes, out done);

                if (done) {
                    break;
                }
                if (soundBlock != null)
                    spriteWriter.Write(soundBlock);
                // One frame is written per block even when the block is null, which keeps the
                // sound timing tied to the frame count.
                spriteWriter.Write(new ShowFrame());


                ++soundBlockIndex;
            }
            bool loop = false;
            // When several main-sequence effects apply to this shape with play settings, the last
            // one decides whether the sound loops.
            foreach (var timelineEffect in ConversionContext.Current.CurrentSlide.Timeline.MainSequence) {
                if (timelineEffect.AppliesTo(shape) && timelineEffect.EffectInformation.PlaySettings != null) {
                    loop = timelineEffect.EffectInformation.PlaySettings.LoopUntilStopped;
                }
            }
            if (loop) {
                DoAction gotoPlayAction = new DoAction();
                // Jumps back to frame 2 and keeps playing, skipping the stop in frame 1, so the
                // sound repeats until the movie is stopped.
                gotoPlayAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 2));
                gotoPlayAction.Actions.Add(new ComplexActionRecord(ActionCode.GotoFrame2, (byte) 1, (ushort) 0));
                spriteWriter.Write(gotoPlayAction);
            }
            else {
                // Without looping the clip halts on its last frame and clears playing.
                DoAction stopAction = new DoAction();
                generator =
                    new ByteCodeGenerator(stopAction);
                generator.Emit(ActionCode.Stop);
                generator.Emit(ActionCode.Push, PushType.String, "this");
                generator.Emit(ActionCode.GetVariable);
                generator.Emit(ActionCode.Push, PushType.String, "playing");
                generator.Emit(ActionCode.Push, PushType.Boolean, (byte) 0);
                generator.Emit(ActionCode.SetMember);
                spriteWriter.Write(stopAction);
            }

            spriteWriter.Write(new ShowFrame());
            // The file is registered right after it is created, before its contents are written.
            Stream swfFile = File.Create(swfFilename);
            ConversionContext.Current.RegisterExternalFile(swfFilename);
            try {
                // Writes a version 6 header at the configured frame rate around the tags collected
                // in the memory stream.
                SwfHeader.WriteSwf(swfFile, new SwfHeader(6,
                            0, new Rectangle(1000, 1000, 1000, 1000),
                            (float) ConversionContext.Current.ConversionOptions.FrameRate, 1), stream.ToArray());
            }
            finally {
                swfFile.Close();
            }
            DoAction endOfSlideActions = new DoAction();
            generator =
               endOfSlideActions.GetActionBuilder().GetByteCodeGenerator();
            // Pushes the argument 2 and the argument count 1, then calls
            // _root.audioMC_N.gotoAndPlay(2) and pops the return value.
            generator.Emit(ActionCode.Push, PushType.Integer, 2);
            generator.Emit(ActionCode.Push, PushType.Integer, 1);
            generator.Emit(ActionCode.Push, PushType.String, "_root");
            generator.Emit(ActionCode.GetVariable);
            // N is the AudioFiles count before this file is added, so it equals the index the file
            // takes below; with two files already listed the clip is audioMC_2 and the file lands
            // at index 2.
            generator.Emit(ActionCode.Push, PushType.String, "audioMC_" + ConversionContext.Current.AudioFiles.Count);
            generator.Emit(ActionCode.GetMember);
            generator.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
            generator.Emit(ActionCode.CallMethod);
            generator.Emit(ActionCode.Pop);
            generator.Emit(ActionCode.Push, PushType.String, "_root");
            generator.Emit(ActionCode.GetVariable);
            generator.Emit(ActionCode.Push, PushType.String, "audioMC_" + ConversionContext.Current.AudioFiles.Count);
            generator.Emit(ActionCode.GetMember);
            generator.Emit(ActionCode.Push, PushType.String, "startSlide");
            // Stores the slide index minus one as startSlide, so slide index 1 stores 0.
            generator.Emit(ActionCode.Push, PushType.Integer, (ConversionContext.Current.CurrentSlide.Index - 1));
            generator.Emit(ActionCode.SetMember);
            generator.Emit(ActionCode.Push, PushType.String, "_root");
            generator.Emit(ActionCode.GetVariable);
            generator.Emit(ActionCode.Push, PushType.String, "audioMC_" + ConversionContext.Current.AudioFiles.Count);
            generator.Emit(ActionCode.GetMember);
            generator.Emit(ActionCode.Push, PushType.String, "playing");
            // Marks the audio clip as playing, the flag that the clip's own stop scripts set back
            // to false.
            generator.Emit(ActionCode.Push, PushType.Boolean, (byte) 1);
            generator.Emit(ActionCode.SetMember);

            // The slide's sprite has this one frame, so the start script runs once, when the
            // sprite is shown.
            sprite.Tags.Add(endOfSlideActions);
            sprite.Tags.Add(new ShowFrame());
            writer.Write(sprite);
            // ids, depths and rects are filled in step, so equal indexes in the three lists
            // describe one shape.
            ids.Add(sprite.CharacterID);
            depths.Add(currentDepth);
            rects.Add(new Rectangle());
            // Moves the depth on by 2, as the return value is the depth for the next shape.
            currentDepth += 2;
            // Only the file name is stored, without its folder.
            ConversionContext.Current.AudioFiles.Add(Path.GetFileName(swfFilename));
            ConversionContext.Current.EmbeddedAudios.Add(sprite.CharacterID);

            return currentDepth;
        }
    }
}
