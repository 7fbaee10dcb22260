/*
 * Builds the Flash display list for one slide and turns embedded MP3 audio into streamed sound
 * clips. WriteSlideShapes picks the slide's design master and background, then writes the
 * background, master, slide and navigation shapes in that order through WriteShape and the
 * timeline's WriteMasks. One running depth counter is passed through every call, so later shapes
 * stack above earlier ones. Each written character is wrapped in an AnimatedObject and handed to
 * the slide timeline to collect its animations. ProcessMediaMp3Embedded writes a stream sprite
 * holding the sound blocks, plus a one-frame control sprite that starts it, and records the
 * control sprite in the shared conversion context.
 */
using System;
using System.Diagnostics;

using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.IO;
using System.Resources;
using System.Reflection;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Sounds;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
        #region Audio-processing functions

        /// <summary>
        /// Returns the depth that follows the one it uses: the control sprite is recorded at
        /// currentDepth and the counter advances by 2. The caller's ids, depths and rects lists
        /// each grow by one entry and stay in step by index. The stream sprite is placed directly
        /// and never appears in those lists.
        /// </summary>
        private ushort ProcessMediaMp3Embedded(BitStreamWriter writer, ShapeInfo shape, ushort currentDepth, ArrayList rects, ArrayList ids, ArrayList depths, Stream mp3Stream)
        {
            Mp3Reader reader = new Mp3Reader(mp3Stream);

            // The stream head is built for the movie's frame rate, the same rate later used to cut
            // the sound into per-frame blocks, so each block matches one frame.
            SoundStreamHead head = reader.GetSoundStreamHead(ConversionOptions.FrameRate);

            // bytes and samples are running totals passed by reference into every
            // GetSoundStreamBlock call, so the reader carries on from where the previous frame
            // stopped.
            int bytes = 0;
            int samples = 0;
            bool eof = false;

            SoundStreamBlock block;

            DefineSprite streamSprite = new DefineSprite();
            streamSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

            // Frame 1 of the stream sprite stops it, clears its playing flag and stores the
            // current slide's Index minus one as startSlide. The sound stays silent until the
            // control sprite sends it to frame 2.
            DoAction playDoAction = new DoAction();
            ByteCodeGenerator playCode = new ByteCodeGenerator(playDoAction);
            playCode.Emit(ActionCode.Stop);
            playCode.Emit(ActionCode.Push, PushType.String, "this");
            playCode.Emit(ActionCode.GetVariable);
            playCode.Emit(ActionCode.Push, PushType.String, "playing");
            playCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
            playCode.Emit(ActionCode.SetMember);

            playCode.Emit(ActionCode.Push, PushType.String, "this");
            playCode.Emit(ActionCode.GetVariable);
            playCode.Emit(ActionCode.Push, PushType.String, "startSlide");
            playCode.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.CurrentSlide.Index - 1);
            playCode.Emit(ActionCode.SetMember);

            streamSprite.Tags.Add(playDoAction);
            streamSprite.Tags.Add(new ShowFrame());
            // The stream head is added after the first ShowFrame, so it sits in frame 2 together
            // with the first sound block.
            streamSprite.Tags.Add(head);

            // Every block after the first gets its own frame. With three blocks the frames are:
            // frame 1 the action, frame 2 the head and block 0, frames 3 and 4 blocks 1 and 2. The
            // ShowFrame added before eof is detected closes frame 4, so the ending action lands in
            // frame 5. If eof is reported at once, no extra frame is added and the ending action
            // shares frame 2 with the head.
            int frame = 0;
            while (true)
            {
                if (frame > 0) streamSprite.Tags.Add(new ShowFrame());

                block = reader.GetSoundStreamBlock(ConversionOptions.FrameRate, frame, ref bytes, ref samples, ref eof);
                if (eof) { break; }

                // A null block with eof still false adds no sound, but the frame is still counted,
                // which keeps later blocks aligned with their frame numbers.
                if (block != null) streamSprite.Tags.Add(block);

                frame++;
            }

            // Looping is read from the main-sequence effects that apply to this shape and carry
            // play settings. When several apply, the last one in the sequence decides; when none
            // do, the clip plays once.
            bool isLooped = false;
            foreach (TimelineEffect effect in ConversionContext.Current.CurrentSlide.Timeline.MainSequence)
            {
                if (effect.AppliesTo(shape) == false) continue;
                if (effect.EffectInformation.PlaySettings != null) isLooped = effect.EffectInformation.PlaySettings.LoopUntilStopped;
            }

            if (isLooped)
            {
                // Pushes frame number 2 and issues a GoTo, sending playback back past the stop in
                // frame 1 so the stream plays again from its head.
                DoAction restartAction = new DoAction();
                restartAction.Actions.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 2));
                restartAction.Actions.Add(new ComplexActionRecord(ActionCode.GoTo, (byte)1, (ushort)0));

                streamSprite.Tags.Add(restartAction);
            }
            else
            {
                // For a clip that plays once, the last frame stops it and clears playing, the same
                // way frame 1 does.
                DoAction stopAction = new DoAction();
                playCode = new ByteCodeGenerator(stopAction);
                playCode.Emit(ActionCode.Stop);
                playCode.Emit(ActionCode.Push, PushType.String, "this");
                playCode.Emit(ActionCode.GetVariable);
                playCode.Emit(ActionCode.Push, PushType.String, "playing");
                playCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
                playCode.Emit(ActionCode.SetMember);

                streamSprite.Tags.Add(stopAction);
            }
            streamSprite.Tags.Add(new ShowFrame());
            writer.Write(streamSprite);

            // The stream sprite is placed under a name so the control sprite's script can find it.
            // Its depth is 15000 plus its character ID, so each sprite ID gets its own depth,
            // apart from the currentDepth counter used for shapes.
            PlaceObject2 streamSpritePlacement = new PlaceObject2();
            streamSpritePlacement.CharacterID = streamSprite.CharacterID;
            streamSpritePlacement.Name = "audioMC_" + streamSprite.CharacterID;
            streamSpritePlacement.Depth = (ushort)(15000 + streamSprite.CharacterID);
            streamSpritePlacement.HasCharacterID = true;
            writer.Write(streamSpritePlacement);

            DefineSprite controlSprite = new DefineSprite();
            controlSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

            // The control sprite's single frame calls gotoAndPlay(2) on audioMC_<id>. The argument
            // is pushed first, then the argument count 1, then the target object and the method
            // name. The control clip sits on the slide's content clip. The stream sprite sits on
            // the main timeline, four _parent steps up, or with external slides on the slide
            // movie's own root, which is that content clip, one step up.
            int parentSteps = ConversionContext.Current.ConversionOptions.ExternalSlides ? 1 : 4;
            DoAction playAudioAction = new DoAction();
            playCode = playAudioAction.GetActionBuilder().GetByteCodeGenerator();
            playCode.Emit(ActionCode.Push, PushType.Integer, 2);
            playCode.Emit(ActionCode.Push, PushType.Integer, 1);
            playCode.Emit(ActionCode.Push, PushType.String, "this");
            playCode.Emit(ActionCode.GetVariable);
            for (int step = 0; step < parentSteps; step++)
            {
                playCode.Emit(ActionCode.Push, PushType.String, "_parent");
                playCode.Emit(ActionCode.GetMember);
            }

            playCode.Emit(ActionCode.Push, PushType.String, "audioMC_" + streamSprite.CharacterID);
            playCode.Emit(ActionCode.GetMember);

            playCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
            playCode.Emit(ActionCode.CallMethod);


            // Discards the value returned by gotoAndPlay, leaving the stack empty before the next
            // statement.
            playCode.Emit(ActionCode.Pop);

            // Sets playing to true on the same audio clip. Frame 1 and the stop action reset this
            // flag to false.
            playCode.Emit(ActionCode.Push, PushType.String, "this");
            playCode.Emit(ActionCode.GetVariable);
            for (int step = 0; step < parentSteps; step++)
            {
                playCode.Emit(ActionCode.Push, PushType.String, "_parent");
                playCode.Emit(ActionCode.GetMember);
            }

            playCode.Emit(ActionCode.Push, PushType.String, "audioMC_" + streamSprite.CharacterID);
            playCode.Emit(ActionCode.GetMember);

            playCode.Emit(ActionCode.Push, PushType.String, "playing");
            playCode.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
            playCode.Emit(ActionCode.SetMember);

            controlSprite.Tags.Add(playAudioAction);
            controlSprite.Tags.Add(new ShowFrame());

            writer.Write(controlSprite);

            // Only the control sprite is handed back for placement among the shapes. It gets an
            // empty rectangle as bounds because it draws nothing.
            ids.Add(controlSprite.CharacterID);
            depths.Add(currentDepth);
            rects.Add(new Rectangle());
            // Depth advances by 2 rather than 1, leaving one free depth after the control sprite.
            currentDepth += 2;

            // AudioIndex stores the stream sprite's ID plus one. The control sprite's ID, not the
            // stream's, goes into the context's EmbeddedAudios list.
            shape.AudioIndex = (ushort)(streamSprite.CharacterID + 1);
            ConversionContext.Current.EmbeddedAudios.Add(controlSprite.CharacterID);
            return currentDepth;
        }

        #endregion


        /// <summary>
        /// Errors are reported through the d status event with the slide number and are not
        /// rethrown. The background and each master shape have their own guard. A single guard
        /// covers all slide and navigation shapes, so the first failure there skips the rest of
        /// that slide. The depth counter starts at 1, and every WriteShape call returns the next
        /// free depth.
        /// </summary>
        private void WriteSlideShapes(BitStreamWriter writer, DefineSprite sprite, SlideInfo slide, XmlDocument data, AnimationTable animations, int slideIndex)
		{
            ShapeInfo bgShape;

            SlideInfo masterSlide = null;

            // The first slide marked Navigation supplies shapes that are overlaid on every slide
            // except a closing one.
            SlideInfo navSlide = null;
            foreach (SlideInfo s in ConversionContext.Current.Presentation.Slides)
                if (s.SpecialSlideType == SpecialSlideType.Navigation) {
                    navSlide = s;
                    break;
                }

            ushort frameloopDepth = 1;
            // With any designs present, the first design's slide or title master is the default. A
            // design whose Index equals the slide's DesignIndex then overrides it: its title
            // master is used only when the slide asks for one and it exists, otherwise its slide
            // master. Without designs, masterSlide stays null and no master shapes are drawn.
            if (ConversionContext.Current.Presentation.Designs.Length > 0)
                if (slide.MasterType == MasterType.SlideMaster) masterSlide = ConversionContext.Current.Presentation.Designs[0].SlideMaster;
                else if (slide.MasterType == MasterType.TitleMaster) masterSlide = ConversionContext.Current.Presentation.Designs[0].TitleMaster;

            foreach (DesignInfo design in ConversionContext.Current.Presentation.Designs)
                if (design.Index == slide.DesignIndex)
                    if (slide.MasterType == MasterType.TitleMaster && design.TitleMaster != null) masterSlide = design.TitleMaster;
                    else masterSlide = design.SlideMaster;

			// The master's color scheme becomes the context's current one before the first shape
			// is written. With no master, the previous scheme stays in place.
			if (masterSlide != null)
                ConversionContext.Current.ColorScheme = masterSlide.ColorScheme;

			// IsBackground is set on the chosen shape object itself. When the master background is
			// followed, that object belongs to the master and is shared by every slide using that
			// master.
			if (slide.FollowMasterBackground && masterSlide != null) bgShape = masterSlide.BackgroundShape; else bgShape = slide.BackgroundShape;
			bgShape.IsBackground = true;

			try
			{
				ushort[] ids, depths;
				frameloopDepth = WriteShape(writer, sprite, bgShape, data, frameloopDepth, out ids, out depths);

				for (int i=0; i < ids.Length; i++)
				{
					ushort id = ids[i];
					ushort depth = depths[i];

                    AnimatedObject o = new AnimatedObject();
                    o.Bounds = ((Rectangle[])ConversionContext.Current.Bounds[bgShape])[i];
                    o.ID = id;
                    o.Depth = depth;
                    o.Source = bgShape;
                    o.Rotation = 0;
                    o.X = (bgShape.Bounds.Left + bgShape.Bounds.Width / 2) * 20;
                    o.Y = (bgShape.Bounds.Top + bgShape.Bounds.Height / 2) * 20;
                    o.Alpha = 0xFF;

                    slide.Timeline.GetAnimations(animations, o, writer);
				}
			}
			catch (Exception ex)
			{
				if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs(ex.Message, slide.Number, ConversionContext.Current.Presentation.Slides.Length, StatusMessageClass.ErrorSlide, ex.StackTrace));
			}

            // These four tables, keyed by ShapeInfo, carry each shape's written character IDs and
            // depths, and its mask IDs and depths, from the writing pass to the animation pass.
            Hashtable idLookup = new Hashtable();
            Hashtable depthLookup = new Hashtable();
            Hashtable maskIDLookup = new Hashtable();
            Hashtable maskDepthLookup = new Hashtable();

            if (slide.DisplayMasterShapes && masterSlide != null)
			{
				foreach (ShapeInfo shape in masterSlide.Shapes)
				{
                    // Placeholders on the master are not drawn.
                    if (shape.IsPlaceholder) continue;

					try
                    {
                        ushort[] ids, depths, maskids, maskdepths;

						frameloopDepth = WriteShape(writer, sprite, shape, data, frameloopDepth, out ids, out depths);
                        slide.Timeline.WriteMasks(writer, shape, data, out maskids, out maskdepths);

                        idLookup[shape] = ids;
                        depthLookup[shape] = depths;
                        maskIDLookup[shape] = maskids;
                        maskDepthLookup[shape] = maskdepths;

                        // The context's Bounds table holds one rectangle per written character of
                        // the shape, in the same order as ids, so boundsRange[i] belongs to
                        // ids[i].
                        Rectangle[] boundsRange = ConversionContext.Current.Bounds[shape] as Rectangle[];

                        if (ids.Length > 0)
                        {
                            for (int i = 0; i < ids.Length; i++)
                            {
                                ushort id = ids[i];
                                ushort depth = depths[i];

                                AnimatedObject o = new AnimatedObject();
                                o.Bounds = boundsRange[i];
                                o.ID = id;
                                o.Source = shape;
                                o.Depth = depth;
                                o.Rotation = 0;
                                // X and Y are the shape's centre in twips, 20 per pixel, and
                                // integer division drops half pixels. For Left 100 and Width 51:
                                // (100 + 25) * 20 = 2500.
                                o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                                o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;
                                o.Alpha = 0xFF;

                                slide.Timeline.GetAnimations(animations, o, writer);
                            }

                            for (int k = 0; k < maskids.Length; k++)
                            {
                                ushort id = maskids[k];
                                ushort depth = maskdepths[k];

                                AnimatedObject o = new AnimatedObject();
                                // Each mask takes the bounds of the character it masks, found
                                // through the context's Masks table, as for the slide's shapes.
                                o.Bounds = boundsRange[Array.IndexOf(ids, (ushort)ConversionContext.Current.Masks[id])];
                                o.ID = id;
                                o.Depth = depth;
                                // A ClipDepth one above the mask's own depth makes it clip only
                                // the layer directly above it.
                                o.ClipDepth = (ushort)(depth + 1);
                                o.Source = shape;
                                o.Alpha = 0xFF;
                                o.Rotation = 0;
                                o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                                o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;

                                slide.Timeline.GetAnimations(animations, o, writer);
                            }
                        }
					}
					catch (Exception ex)
					{
						if (StatusMessageInternal != null)
                            StatusMessageInternal(this, new StatusMessageEventArgs(ex.Message, slide.Number, ConversionContext.Current.Presentation.Slides.Length, StatusMessageClass.ErrorSlide, ex.StackTrace));
					}
				}
            }

			try
			{
                // Slide shapes are handled in two passes: all of them are written first, and only
                // then are their animations collected.
                foreach (ShapeInfo shape in slide.Shapes)
				{
					ushort[] ids, depths, maskids, maskdepths;

                    frameloopDepth = WriteShape(writer, sprite, shape, data, frameloopDepth, out ids, out depths);
                    slide.Timeline.WriteMasks(writer, shape, data, out maskids, out maskdepths);

                    idLookup[shape] = ids;
                    depthLookup[shape] = depths;
                    maskIDLookup[shape] = maskids;
                    maskDepthLookup[shape] = maskdepths;

                    // _shapeIDLookup keeps the IDs of slide and navigation shapes, but not master
                    // shapes, beyond this call.
                    _shapeIDLookup[shape] = ids;
				}

                // MaxDepth is recorded after the slide's own shapes and before the navigation
                // shapes, so it does not include the overlay's depths.
                ConversionContext.Current.MaxDepth = frameloopDepth;

                foreach (ShapeInfo shape in slide.Shapes)
                {
                    Rectangle[] boundsRange = ConversionContext.Current.Bounds[shape] as Rectangle[];
                    ushort[] ids = (ushort[])idLookup[shape];
                    ushort[] depths = (ushort[])depthLookup[shape];
                    ushort[] maskids = (ushort[])maskIDLookup[shape];
                    ushort[] maskdepths = (ushort[])maskDepthLookup[shape];

                    if (ids.Length > 0)
                    {
                        for (int i = 0; i < ids.Length; i++)
                        {
                            ushort id = ids[i];
                            ushort depth = depths[i];

                            AnimatedObject o = new AnimatedObject();
                            o.Bounds = boundsRange[i];
                            o.ID = id;
                            o.Source = shape;
                            o.Depth = depth;
                            o.Rotation = 0;
                            o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                            o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;
                            o.Alpha = 0xFF;

                            slide.Timeline.GetAnimations(animations, o, writer);
                        }

                        for (int k = 0; k < maskids.Length; k++)
                        {
                            ushort id = maskids[k];
                            ushort depth = maskdepths[k];

                            // Here each mask takes the bounds of the character it masks, found
                            // through the context's Masks table. If that ID is not among this
                            // shape's ids, the bounds stay Rectangle.Empty.
                            ushort maskedShapeID = (ushort)ConversionContext.Current.Masks[id];
                            Rectangle maskedShapeBounds = Rectangle.Empty;
                            for (int k2 = 0; k2 < ids.Length; k2++)
                            {
                                if (ids[k2] != maskedShapeID) continue;
                                maskedShapeBounds = boundsRange[k2];
                                break;
                            }

                            AnimatedObject o = new AnimatedObject();
                            o.Bounds = maskedShapeBounds;
                            o.ID = id;
                            o.Depth = depth;
                            o.ClipDepth = (ushort)(depth + 1);
                            o.Source = shape;
                            o.Alpha = 0xFF;
                            o.Rotation = 0;
                            o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                            o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;

                            slide.Timeline.GetAnimations(animations, o, writer);
                        }
                    }
                }

				// The navigation overlay is skipped on a closing slide.
				if (navSlide != null && slide.SpecialSlideType != SpecialSlideType.Closing)
				{
					ArrayList runs = new ArrayList();
                    foreach (ShapeInfo shape in navSlide.Shapes)
                    {
						if (shape.TextInfo != null && shape.TextInfo.Paragraphs != null)
						{
							foreach (ParagraphInfo p in shape.TextInfo.Paragraphs)
							{
								foreach (TextCollectionInfo c in p.TextCollections)
								{
									foreach (RunInfo r in c.TextRuns)
									{
										// A run whose text is exactly "-/-" is a page counter
										// placeholder. It is overwritten with the slide position
										// before the shape is written, because the navigation
										// slide's shapes are reused for every slide.
										if (r.Text == "-/-")
										{
                                            // Any closing slide in the presentation is left out of
                                            // the total. With hidden slides excluded, slideIndex
                                            // 2, ActualSlides 10 and one closing slide give "
                                            // 3/9". With hidden slides included, the current
                                            // number is the slide's Index and SkippedSlides is
                                            // added to the total.
                                            bool emptySlides = false;
                                                foreach (SlideInfo s in ConversionContext.Current.Presentation.Slides)
                                                    if (s.SpecialSlideType == SpecialSlideType.Closing) emptySlides = true;

                                            if (ConversionContext.Current.ConversionOptions.IncludeHiddenSlides) r.Text = " " + ConversionContext.Current.CurrentSlide.Index + "/" + 
                                                    (ConversionContext.Current.ActualSlides + ConversionContext.Current.SkippedSlides - (emptySlides ? 1 : 0));
											else
                                                r.Text = " " + (slideIndex + 1) + "/" + (ConversionContext.Current.ActualSlides - (emptySlides ? 1 : 0));

											runs.Add(r);
										}
									}
								}
							}
						}

                        ushort[] ids, depths, maskids, maskdepths;

						frameloopDepth = WriteShape(writer, sprite, shape, data, frameloopDepth, out ids, out depths);
                        slide.Timeline.WriteMasks(writer, shape, data, out maskids, out maskdepths);

                        idLookup[shape] = ids;
                        depthLookup[shape] = depths;
                        maskIDLookup[shape] = maskids;
                        maskDepthLookup[shape] = maskdepths;

                        _shapeIDLookup[shape] = ids;
                        
                        // Puts the placeholder back on every run found, so the next slide can
                        // find and replace it again.
                        foreach (RunInfo run in runs) run.Text = "-/-";
                    }

                    // Second pass for the overlay: the navigation characters' animations are
                    // collected on the current slide's timeline, just as for the slide's own
                    // shapes.
                    foreach (ShapeInfo shape in navSlide.Shapes)
                    {
                        Rectangle[] boundsRange = ConversionContext.Current.Bounds[shape] as Rectangle[];
                        ushort[] ids = (ushort[])idLookup[shape];
                        ushort[] depths = (ushort[])depthLookup[shape];
                        ushort[] maskids = (ushort[])maskIDLookup[shape];
                        ushort[] maskdepths = (ushort[])maskDepthLookup[shape];

                        if (ids.Length > 0)
                        {
                            for (int i = 0; i < ids.Length; i++)
                            {
                                ushort id = ids[i];
                                ushort depth = depths[i];

                                AnimatedObject o = new AnimatedObject();
                                o.Bounds = boundsRange[i];
                                o.ID = id;
                                o.Source = shape;
                                o.Depth = depth;
                                o.Rotation = 0;
                                o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                                o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;
                                o.Alpha = 0xFF;

                                slide.Timeline.GetAnimations(animations, o, writer);
                            }

                            for (int k = 0; k < maskids.Length; k++)
                            {
                                ushort id = maskids[k];
                                ushort depth = maskdepths[k];

                                AnimatedObject o = new AnimatedObject();
                                // Each mask takes the bounds of the character it masks, found
                                // through the context's Masks table, as for the slide's shapes.
                                o.Bounds = boundsRange[Array.IndexOf(ids, (ushort)ConversionContext.Current.Masks[id])];
                                o.ID = id;
                                o.Depth = depth;
                                o.ClipDepth = (ushort)(depth + 1);
                                o.Source = shape;
                                o.Alpha = 0xFF;
                                o.Rotation = 0;
                                o.X = (shape.Bounds.Left + shape.Bounds.Width / 2) * 20;
                                o.Y = (shape.Bounds.Top + shape.Bounds.Height / 2) * 20;

                                slide.Timeline.GetAnimations(animations, o, writer);
                            }
                        }
                    }
				}
			}
			catch (Exception ex)
			{
				if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs(ex.Message, slide.Number, ConversionContext.Current.Presentation.Slides.Length, StatusMessageClass.ErrorSlide, ex.StackTrace));
			}
		}
	}
}
