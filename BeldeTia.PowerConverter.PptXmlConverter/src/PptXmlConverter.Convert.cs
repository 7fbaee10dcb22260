/*
 * Turns the exported presentation XML into one SWF file in a single call to ConvertPresentation.
 * The XML is parsed into slide info and the slides are filtered. Every content tag is then written
 * to an in-memory buffer: globals, a black background, optional thumbnail, slide-title and
 * speaker-note sprites with their navigation scripts, and then one slide per frame. At the end the
 * presentation and slide script APIs, the optional preloader and the cached fonts are written
 * ahead of that buffer, and the whole is wrapped in a header and saved, optionally compressed.
 * ConversionContext.Current carries the shared state: options, character IDs, fonts, audio and
 * linked files.
 */
#define DEBUG

using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Collections;
using System.Timers;
using System.Text;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Buttons;
using Rendalio.SwfSource.Tags.Fonts;
using System.Xml.Serialization;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
        /// <summary>
        /// Runs the whole conversion and returns nothing. Callers never see an exception: every
        /// failure is caught and sent to StatusMessage as ErrorPresentation, with the stage name
        /// last stored in ConversionContext.Current.ProcessingStage. Progress goes out through
        /// StatusMessage and PostStatusMessage, and file names go out through AddToPackageInternal.
        /// </summary>
        public void ConvertPresentation(XmlDocument pptXml)
        {
            // Posts whatever stage the context held on entry, before Reset runs and before this
            // run sets a stage of its own.
            PostStatusMessage(ConversionContext.Current.ProcessingStage);

            Stream output = null;
            try
            {
                // Fixes the thread culture by its identifier 1033, so culture-sensitive formatting
                // later in the run does not depend on the host's regional settings. Nothing shown
                // restores the previous culture afterwards.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(1033);

                // Runs first, so the context values assigned on the next lines are set after it
                // and are not cleared by it.
                this.Reset();

                // Publishes this converter and its options through ConversionContext.Current. The
                // switches read later in this method (thumbnails, speaker notes, loading
                // animation, compression) come from there. Background colour, frame rate and size
                // are read from _conversionOptions directly.
                ConversionContext.Current.ConversionOptions =
                    this.ConversionOptions;
                ConversionContext.Current.Converter = this;

                // The options are serialised to XML text only so they can be logged. The writer is
                // flushed so the builder holds the full text before ToString reads it.
                XmlSerializer serializer =
                    new XmlSerializer(typeof(ConversionOptions));
                StringBuilder builder = new StringBuilder();
                StringWriter writer = new StringWriter(builder);
                serializer.Serialize(writer, ConversionContext.Current.ConversionOptions);
                writer.Flush();

                // Sent with the GeneralDebug class, so a host can tell this dump apart from
                // ordinary progress messages.
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs(
                        "Conversion Options:\r\n " + builder.ToString(), 0, 0,
                        StatusMessageClass.GeneralDebug));

                // Start by parsing the slideshow data to build an list of slides for the presentation

                XmlNode root = 
                    pptXml.SelectSingleNode("//PresPro/ActivePresentation"); 

                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs( 
                        "Parsing Presentation Info...", 0, 0, 
                        StatusMessageClass.General)); 

                // Builds the slide and shape model from the node selected above. The leading // in
                // the XPath matches the element anywhere in the document, and SelectSingleNode
                // takes the first match.
                PresentationInfo pres=
                    PresentationInfo.GetPresentationInfo(root);

                // Stored in the context because the thumbnail and title list code further down
                // reads slide names through ConversionContext.Current.Presentation rather than
                // through pres.
                ConversionContext.Current.Presentation = pres;

                if (StatusMessageInternal != null)
                    StatusMessageInternal(
                        this, new StatusMessageEventArgs("Building SWF...", 0, 0,
                                 StatusMessageClass.General));

                // Create the output stream first
                ConversionContext.Current.ProcessingStage =
                    "Set up SWF stream";

                PostStatusMessage (ConversionContext.Current.ProcessingStage);

                // Creates or truncates the output file right away, before any SWF bytes exist.
                // Nothing reaches it until the finished data is written near the end.
                output = File.Create(_outputFilename);

                // Reports the output file name to the host before the movie is built.
                if (AddToPackageInternal != null)
                    AddToPackageInternal(
                        "SWFFilename", _outputFilename,
                        Integration.ElementType.PkgPresSWF);

                // Sums the frame counts returned by WriteSlide; the total becomes the frame count
                // in the header.
                int frames = 0;

                // All content tags go into this memory buffer rather than the file. The script
                // APIs, the preloader and the fonts must come first in the movie but are only
                // written at the end, and this buffer is then appended after them.
                MemoryStream stream = new MemoryStream();
                BitStreamWriter swfWriter = new BitStreamWriter(stream);

                // Create the presentation container
                Rendalio.SwfSource.Tags.Movie.DefineSprite presentation =
                    new Rendalio.SwfSource.Tags.Movie.DefineSprite();

                // IDs come from the shared counter in ConversionContext.Current. The cast keeps
                // the low 16 bits, which is the size of an SWF character ID.
                presentation.CharacterID =
                    (UInt16) ConversionContext.Current.GetNextID();

                // The background colour is the first tag in the buffer.
                swfWriter.Write(
                    new Rendalio.SwfSource.Tags.Control.SetBackgroundColor(
                                this._conversionOptions.BackgroundColor));

                Rendalio.SwfSource.Tags.Movie.DefineMovie movie =
                    new Rendalio.SwfSource.Tags.Movie.DefineMovie();
                // The DefineMovie tag takes its own ID from the same counter and carries a fixed
                // Url.
                movie.CharacterID =
                    (UInt16) ConversionContext.Current.GetNextID();
                movie.Url = "http://www.converter.example";

                swfWriter.Write(movie);

                // Start by processing the slides
                ConversionContext.Current.ProcessingStage =
                    "Process the slides";

                PostStatusMessage (ConversionContext.Current.ProcessingStage);

                // slides keeps, in presentation order, only the entries ShouldProcessSlide
                // accepts. A slide's index in this list is the slide number baked into every
                // navigation script written below.
                ArrayList slides = new ArrayList();
                int i;

                for (i = 0; i < pres.Slides.Length; i++)
                {
                    SlideInfo slideInfo = pres.Slides[i] as SlideInfo;

                    // Of the rejected entries, only hidden ordinary slides count as skipped.
                    // Rejected special slides are dropped without being counted.
                    if (this.ShouldProcessSlide(slideInfo))
                       slides.Add(slideInfo);

                    else if (slideInfo.Hidden
                             && slideInfo.SpecialSlideType == SpecialSlideType.None)
                        ConversionContext.Current.SkippedSlides++;

                    // A Viewer slide asks for the viewer mask over the movie.
                    else if (slideInfo.SpecialSlideType == SpecialSlideType.Viewer)
                        this.WriteViewerMask(swfWriter);

                    // The reported index counts every entry, including slides that were rejected.
                    this.PostStatusMessage(string.Format("Parsing Slide {0}",
                                                         i.ToString()));
                }

                // The filtered list and its count are stored before WriteGlobals runs. The
                // thumbnail and title list loops further down also run up to this count.
                ConversionContext.Current.ActualSlides = slides.Count;
                ConversionContext.Current.ConvertedSlides = slides;
                this.WriteGlobals(swfWriter);

                // Next process the overall presentation
                ConversionContext.Current.ProcessingStage =
                    "Process the presentation sprite and background";

                PostStatusMessage (ConversionContext.Current.ProcessingStage);

                // The presentation size in pixels is kept in the options. The header rectangle at
                // the end multiplies it by 20 to get twips.
                _conversionOptions.ActualWidth = pres.Width;
                _conversionOptions.ActualHeight = pres.Height;

                // The presentation sprite is written and exported under the name Presentation.
                // Scripts can then reach it by that linkage name instead of by its character ID.
                swfWriter.Write(presentation);
                Rendalio.SwfSource.Tags.Control.ExportAssets export =
                    new Rendalio.SwfSource.Tags.Control.ExportAssets();

                Rendalio.SwfSource.Tags.Control.Asset asset =
                    new Rendalio.SwfSource.Tags.Control.Asset();

                asset.Name = "Presentation";
                asset.CharacterID = presentation.CharacterID;

                export.Assets.Add(asset);

                swfWriter.Write(export);

                this.RegisterPresentationClass(swfWriter, presentation);

                // Builds a black rectangle the size of the presentation: a move to the origin with
                // the black fill, then four edges going right, down, left and up back to the
                // start. Lengths are in twips, 20 per pixel, so an 800 by 600 presentation gives
                // edges of 16000 and 12000.
                DefineShape3 shape = new DefineShape3();
                SolidFillStyle black = new SolidFillStyle(
                                       System.Drawing.Color.Black);

                shape.Shape = new ShapeWithStyle();
                shape.Shape.FillStyles.Add(black);

                shape.Shape.Records.Add(
                    new ShapeRecordChange(new System.Drawing.Point(0, 0),
                                          black));

                shape.Shape.Records.Add(
                    new ShapeRecordStraight(new System.Drawing.Size(
                        ConversionContext.Current.Presentation.Width * 20, 0)));
                shape.Shape.Records.Add(
                    new ShapeRecordStraight(new System.Drawing.Size(
                        0, ConversionContext.Current.Presentation.Height * 20)));
                shape.Shape.Records.Add(
                    new ShapeRecordStraight(new System.Drawing.Size(
                        -ConversionContext.Current.Presentation.Width * 20, 0)));
                shape.Shape.Records.Add(
                    new ShapeRecordStraight(new System.Drawing.Size(
                        0, -ConversionContext.Current.Presentation.Height * 20)));

                shape.CharacterID = (UInt16) ConversionContext.Current.GetNextID();
                swfWriter.Write(shape);

                PlaceObject2 place =
                    new PlaceObject2();
                place.HasCharacterID = true;
                place.CharacterID = shape.CharacterID;
                // Placed on the main timeline at depth 999, apart from depths 2, 3 and 4, which
                // hold the navigation sprites placed later.
                place.Depth = 999;

                swfWriter.Write(place);

                ConversionContext.Current.ProcessingStage =
                    "Set up Thumbnails, Slide Titles, and SpeakerNotes";
                PostStatusMessage (ConversionContext.Current.ProcessingStage);

                // Both stay null unless IncludeThumbnails is set. Every later use of them sits
                // under the same check.
                DefineSprite thumbnails = null;
                DefineSprite slidetitles = null;

                // One option controls both the thumbnail strip and the slide-title strip.
                if (ConversionContext.Current.ConversionOptions.IncludeThumbnails)
                {
                    thumbnails = new DefineSprite();
                    thumbnails.CharacterID =
                        (UInt16) ConversionContext.Current.GetNextID();

                    slidetitles = new DefineSprite();
                    slidetitles.CharacterID =
                        (UInt16) ConversionContext.Current.GetNextID();

                    // Defines two script functions in a DoAction for the slide-titles sprite.
                    // DisplaySlideTitles walks every member of this with Enumerate2, keeps each
                    // member name in register 0, and calls this[name].gotoAndStop("start").
                    // HideSlideTitles does the same with "park". Each title sprite built below has
                    // frames with those labels.
                    DoAction thumbAction = new DoAction();
                    ActionBuilder thumbActionBuilder =
                        thumbAction.GetActionBuilder();

                    ByteCodeGenerator thumbGen =
                        thumbActionBuilder.DefineFunction(
                            "DisplaySlideTitles",
                            new string[] {}
                        ).GetByteCodeGenerator();

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});

                    thumbGen.Emit(ActionCode.GetVariable);

                    // Enumerate2 pushes a null marker first and then the member names of the
                    // object. Names are taken off the stack one at a time, and the null marker
                    // marks the end.
                    thumbGen.Emit(ActionCode.Enumerate2);

                    // loopStart is opened at the top of the loop body, so the Jump emitted later
                    // can target this point.
                    OffsetMarker loopStart = thumbGen.BeginOffset();
                    // StoreRegister copies the name into register 0 and leaves it on the stack for
                    // the comparison with null.
                    thumbGen.Emit(ActionCode.StoreRegister, (byte) 0);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Null });

                    thumbGen.Emit(ActionCode.Equals2);
                    
                    // loopExit opens an offset marker whose distance is filled in by the
                    // EndOffset call further down, giving the If its branch target.
                    OffsetMarker loopExit = thumbGen.BeginOffset();
                    thumbGen.Emit(ActionCode.If, loopExit);

                    // Call arguments go on the stack in reverse order, then their count, then the
                    // object and the method name. This sequence therefore calls
                    // this[name].gotoAndStop("start"), and Pop discards the result.
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "start" });

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Int, 1 });

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "this"});
                    
                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Register, (System.Byte)0 });

                    thumbGen.Emit(ActionCode.GetMember);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "gotoAndStop" });
                    
                    thumbGen.Emit(ActionCode.CallMethod);
                    thumbGen.Emit(ActionCode.Pop);

					// Marks loopStart as a backward offset before the Jump that uses it.
					loopStart.Reverse = true;

                    thumbGen.EndOffset(loopExit);
                    thumbGen.Emit(
                        ActionCode.Jump,
                        loopStart);
                    thumbGen.EndOffset(loopStart);

                    // Ends DisplaySlideTitles.
                    thumbGen.Emit(ActionCode.Return);

                    // Hide Slide Titles
                    thumbGen =
                        thumbActionBuilder.DefineFunction(
                            "HideSlideTitles",
                            new string[] {}
                        ).GetByteCodeGenerator();

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});

                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(ActionCode.Enumerate2);

                    loopStart = thumbGen.BeginOffset();
                    thumbGen.Emit(ActionCode.StoreRegister, (byte) 0);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Null });

                    thumbGen.Emit(ActionCode.Equals2);

                    loopExit = thumbGen.BeginOffset();
                    thumbGen.Emit(ActionCode.If, loopExit);

                    // "park" is the empty first frame of each title sprite, so sending every
                    // member there hides all titles.
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "park" });

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Int, 1 });

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "this"});
                    
                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.Register, (System.Byte)0 });

                    thumbGen.Emit(ActionCode.GetMember);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] { PushType.String, "gotoAndStop" });
                    
                    thumbGen.Emit(ActionCode.CallMethod);
                    thumbGen.Emit(ActionCode.Pop);

					loopStart.Reverse = true;

                    thumbGen.EndOffset(loopExit);
                    thumbGen.Emit(
                        ActionCode.Jump,
                        loopStart);
                    thumbGen.EndOffset(loopStart);
                    thumbGen.Emit(ActionCode.Return);

                    // The DoAction holding both functions is added before any title placement, so
                    // it comes first in the slide-titles sprite's tag list.
                    slidetitles.Tags.Add(thumbAction);
                }

                DefineSprite speakerNotesContainer = null;

                if (ConversionContext.Current.ConversionOptions.IncludeSpeakerNotes)
                {
                    // The speaker-notes sprite starts with an empty frame labelled "park". Each
                    // processed slide then adds one more frame showing that slide's notes.
                    speakerNotesContainer = new DefineSprite();
                    speakerNotesContainer.CharacterID =
                        (UInt16) ConversionContext.Current.GetNextID();

                    speakerNotesContainer.Tags.Add(new LabelFrame("park"));
                    speakerNotesContainer.Tags.Add(new ShowFrame());
                }

                // convertedSlideIndex is the slide's position among the processed slides. The
                // slide-writing loop further down counts it the same way, so thumbnails, titles,
                // hidden-slide entries and written slides share the same numbers.
                int convertedSlideIndex = 0;

                for (i = 0; i < slides.Count; i++)
                {
                    // One DoAction with a single Stop is shared by the park, start and end frames
                    // of this slide's sprites. Each labelled frame halts playback, so a sprite
                    // stays on whichever label a script sends it to.
                    DoAction stopAction = new DoAction();
                    stopAction.Actions.Add(new SimpleActionRecord(ActionCode.Stop));

                    // Progress is counted against pres.Slides.Length, the full count including
                    // rejected slides, so the total can exceed the number of slides written.
                    if (StatusMessageInternal != null)
                        StatusMessageInternal(this, new StatusMessageEventArgs("Writing Slide Info " + i + "...", i, pres.Slides.Length, StatusMessageClass.General));

					SlideInfo slide = slides[i] as SlideInfo;

					if (this.ShouldProcessSlide(slide))
                    {
                        if (slide.Hidden)
                        {
                            // For a hidden slide that is still converted, adds a main-timeline
                            // action that calls HiddenSlides.push(convertedSlideIndex) and drops the
                            // result. For example, if the third processed slide is hidden, 2 is
                            // pushed.
                            DoAction hiddenSlides = new DoAction();
                            ByteCodeGenerator generator =
                                hiddenSlides.GetActionBuilder().
                                GetByteCodeGenerator();

                            generator.Emit(ActionCode.Push,
                                new object[] {PushType.Int,
                                              convertedSlideIndex});
                            generator.Emit(ActionCode.Push,
                                new object[] {PushType.Int, 1});
                            generator.Emit(ActionCode.Push,
                                new object[] {PushType.String,
                                              "HiddenSlides"});
                            generator.Emit(ActionCode.GetVariable);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] {PushType.String, "push"});
                            generator.Emit(ActionCode.CallMethod);
                            generator.Emit(ActionCode.Pop);

                            swfWriter.Write(hiddenSlides);
                        }

                        // Write the preview sprite
                        if (ConversionContext.Current.ConversionOptions.IncludeThumbnails)
                        {
                            // Per-slide thumbnail sprite with three labelled frames. "park" is
                            // empty, "start" holds the thumbnail shapes and a click button, and
                            // "end" is empty again.
                            DefineSprite slideContainer =
                                new DefineSprite();
                            slideContainer.CharacterID =
                                (UInt16)ConversionContext.Current.GetNextID();

                            slideContainer.Tags.Add(
                                new LabelFrame("park"));
                            slideContainer.Tags.Add(stopAction);
                            slideContainer.Tags.Add(new ShowFrame());

                            slideContainer.Tags.Add(
                                new LabelFrame("start"));
                            slideContainer.Tags.Add(stopAction);

                            // Only shapes marked Thumbnail go into this sprite. The text and
                            // object maps returned by WriteShape are discarded.
                            foreach (ShapeInfo shapeInfo in slide.Shapes)
                            {
                                if (shapeInfo.SpecialShapeType ==
                                    SpecialShapeType.Thumbnail)
                                {
                                                                        UInt16[] textMap, objectMap; // dummies

                                    this.WriteShape(swfWriter, slideContainer,
                                        shapeInfo, pptXml, 0, out textMap, out objectMap, false, true, true);
                                    
                                    // Builds the click button. Its only record uses the Hit state,
                                    // so the red rectangle is never drawn and only sets the
                                    // clickable area. That area covers the shape's bounds in twips
                                    // plus 200 twips (10 pixels) of extra height. For a 96 by 72
                                    // thumbnail it is 1920 by 1640 twips.
                                    DefineButton defButton =
                                        new DefineButton();
                                    defButton.CharacterID =
                                        (UInt16) ConversionContext.Current.GetNextID();

                                    DefineShape3 buttonShape = new DefineShape3();
                                    buttonShape.CharacterID =
                                        (UInt16) ConversionContext.Current.GetNextID();

                                    SolidFillStyle clear =
                                        new SolidFillStyle(
                                            System.Drawing.Color.Red);

                                    buttonShape.Shape.FillStyles.
                                        Add(clear);
                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordChange(
                                            new System.Drawing.Point(
                                                        0, 0), clear));
                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                shapeInfo.Bounds.Width * 20,
                                                0)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                0,
                                                shapeInfo.Bounds.Height * 20
                                                    + 200)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                -shapeInfo.Bounds.Width * 20,
                                                0)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(0,
                                                -shapeInfo.Bounds.Height * 20
                                                    - 200)));

                                    swfWriter.Write(buttonShape);

                                    ByteCodeGenerator buttonGen =
                                        new ByteCodeGenerator(defButton);

                                    // The button action calls the _root method named below with
                                    // three arguments, in call order: false, "gotoslide" and
                                    // convertedSlideIndex. Pop then drops the return value.
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Int,
                                                      convertedSlideIndex});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String,
                                                      "gotoslide"});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Boolean,
                                                      (Byte) 0});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Int, 3});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String, 
                                                                   "_root"});
                                    buttonGen.Emit(ActionCode.GetVariable);
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String,
                                                      "__CallPresPro"});
                                    buttonGen.Emit(ActionCode.CallMethod);
                                    buttonGen.Emit(ActionCode.Pop);

                                    ButtonRecord record = new ButtonRecord();
                                    record.CharacterID = buttonShape.CharacterID;
                                    record.Matrix = new Matrix();
                                    record.States = ButtonStates.Hit;

                                    defButton.Records.Add(record);

                                    swfWriter.Write(defButton);
                                    PlaceObject2 placeButton = new PlaceObject2();
                                    placeButton.CharacterID = defButton.CharacterID;
                                    // Depth inside this slide's thumbnail sprite is i + 1000. The
                                    // title buttons built later use i + 20000, and both values are
                                    // cast to UInt16.
                                    placeButton.Depth = (UInt16)(i + 1000);
                                    placeButton.HasCharacterID = true;

                                    slideContainer.Tags.Add(placeButton);
                                }
                            }

                            // Ends the "start" frame and adds the empty "end" frame with the
                            // shared Stop.
                            slideContainer.Tags.Add(new ShowFrame());
                            slideContainer.Tags.Add(new LabelFrame("end"));
                            slideContainer.Tags.Add(stopAction);
                            slideContainer.Tags.Add(new ShowFrame());

                            // The sprite definition goes to the main buffer. Its placement goes
                            // into the thumbnails sprite at depth i, under the name Thumbnail_i
                            // that the ThumbnailList code below looks up.
                            swfWriter.Write(slideContainer);
                            PlaceObject2 placeSlideContainer =
                                new PlaceObject2();
                            placeSlideContainer.CharacterID =
                                slideContainer.CharacterID;
                            placeSlideContainer.Depth = (UInt16)(i);
                            placeSlideContainer.HasCharacterID = true;
                            placeSlideContainer.Name =
                                @"Thumbnail_" + i;

                            // The clip action on the placed thumbnail calls
                            // this._parent.PresentationMC.GotoSlide(convertedSlideIndex), passing the
                            // slide's processed-slide number.
                            ClipActionRecord clipActions =
                                new ClipActionRecord();
                            ByteCodeGenerator generator =
                                clipActions.GetByteCodeGenerator();
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.Int,
                                               convertedSlideIndex});
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.Int, 1});
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String, "this"});
                            generator.Emit(ActionCode.GetVariable);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String, "_parent"});
                            generator.Emit(ActionCode.GetMember);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String,
                                               "PresentationMC"});
                            generator.Emit(ActionCode.GetMember);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String, 
                                                          "GotoSlide"});
                            generator.Emit(ActionCode.CallMethod);

                            placeSlideContainer.ClipActions.Add(clipActions);

                            thumbnails.Tags.Add(placeSlideContainer);

                            // Per-slide title sprite built like the thumbnail sprite, but from
                            // SlideTitle shapes. Its button covers the shape bounds exactly,
                            // without the extra 200 twips, and sits at depth i + 20000.
                            DefineSprite thumbTitles =
                                new DefineSprite();
                            thumbTitles.CharacterID =
                                (UInt16)ConversionContext.Current.GetNextID();

                            thumbTitles.Tags.Add(
                                new LabelFrame("park"));
                            thumbTitles.Tags.Add(stopAction);
                            thumbTitles.Tags.Add(new ShowFrame());

                            thumbTitles.Tags.Add(
                                new LabelFrame("start"));
                            thumbTitles.Tags.Add(stopAction);

                            foreach (ShapeInfo shapeInfo in slide.Shapes)
                            {
                                if (shapeInfo.SpecialShapeType ==
                                    SpecialShapeType.SlideTitle)
                                {
                                                                        UInt16[] textMap, objectMap; // dummies
                                    
                                    this.WriteShape(swfWriter, thumbTitles,
                                        shapeInfo, pptXml, 0, out textMap, out objectMap, false, true, true);
                                    
                                    DefineButton defButton =
                                        new DefineButton();
                                    defButton.CharacterID =
                                        (UInt16) ConversionContext.Current.GetNextID();

                                    DefineShape3 buttonShape = new DefineShape3();
                                    buttonShape.CharacterID =
                                        (UInt16) ConversionContext.Current.GetNextID();

                                    SolidFillStyle clear =
                                        new SolidFillStyle(
                                            System.Drawing.Color.Red);

                                    buttonShape.Shape.FillStyles.
                                        Add(clear);
                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordChange(
                                            new System.Drawing.Point(
                                                        0, 0), clear));
                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                shapeInfo.Bounds.Width * 20,
                                                0)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                0,
                                                shapeInfo.Bounds.Height * 20)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(
                                                -shapeInfo.Bounds.Width * 20,
                                                0)));

                                    buttonShape.Shape.Records.Add(
                                        new ShapeRecordStraight(
                                            new System.Drawing.Size(0,
                                                -shapeInfo.Bounds.Height * 20)));

                                    swfWriter.Write(buttonShape);

                                    ByteCodeGenerator buttonGen =
                                        new ByteCodeGenerator(defButton);

                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Int,
                                                      convertedSlideIndex});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String,
                                                      "gotoslide"});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Boolean,
                                                      (Byte) 0});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.Int, 3});
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String, 
                                                                   "_root"});
                                    buttonGen.Emit(ActionCode.GetVariable);
                                    buttonGen.Emit(
                                        ActionCode.Push,
                                        new object[] {PushType.String,
                                                      "__CallPresPro"});
                                    buttonGen.Emit(ActionCode.CallMethod);
                                    buttonGen.Emit(ActionCode.Pop);

                                    ButtonRecord record = new ButtonRecord();
                                    record.CharacterID = buttonShape.CharacterID;
                                    record.Matrix = new Matrix();
                                    record.States = ButtonStates.Hit;

                                    defButton.Records.Add(record);

                                    swfWriter.Write(defButton);
                                    PlaceObject2 placeButton = new PlaceObject2();
                                    placeButton.CharacterID = defButton.CharacterID;
                                    placeButton.Depth = (UInt16)(i + 20000);
                                    placeButton.HasCharacterID = true;

                                    thumbTitles.Tags.Add(placeButton);
                                }
                            }

                            thumbTitles.Tags.Add(new ShowFrame());
                            thumbTitles.Tags.Add(new LabelFrame("end"));
                            thumbTitles.Tags.Add(stopAction);
                            thumbTitles.Tags.Add(new ShowFrame());

                            swfWriter.Write(thumbTitles);
                            PlaceObject2 placeThumbTitle =
                                new PlaceObject2();
                            placeThumbTitle.CharacterID =
                                thumbTitles.CharacterID;
                            placeThumbTitle.Depth = (UInt16)(i);
                            placeThumbTitle.HasCharacterID = true;
                            // SlideTitle_i is the member name the SlideTitleList code below reads
                            // from the slide-titles sprite.
                            placeThumbTitle.Name =
                                @"SlideTitle_" + i;

                            // Unlike the thumbnail action, this one calls
                            // this.PresentationMC.GotoSlide(convertedSlideIndex) without going through
                            // _parent.
                            clipActions = new ClipActionRecord();
                            generator =
                                clipActions.GetByteCodeGenerator();
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.Int,
                                               convertedSlideIndex});
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.Int, 1});
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String, "this"});
                            generator.Emit(ActionCode.GetVariable);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String,
                                               "PresentationMC"});
                            generator.Emit(ActionCode.GetMember);
                            generator.Emit(
                                ActionCode.Push,
                                new object[] { PushType.String, 
                                                          "GotoSlide"});
                            generator.Emit(ActionCode.CallMethod);

                            placeThumbTitle.ClipActions.Add(clipActions);

                            // The placement goes into the slide-titles sprite, after the DoAction
                            // holding DisplaySlideTitles and HideSlideTitles.
                            slidetitles.Tags.Add(placeThumbTitle);
                        }

                        if (ConversionContext.Current.ConversionOptions.IncludeSpeakerNotes)
                        {
                            // Collects this slide's SpeakerNote shapes into a sprite of their own.
                            DefineSprite speakerNoteContainer =
                                new DefineSprite();
                            speakerNoteContainer.CharacterID =
                                (UInt16)ConversionContext.Current.GetNextID();

                            foreach (ShapeInfo shapeInfo in slide.Shapes)
                                if (shapeInfo.SpecialShapeType ==
                                    SpecialShapeType.SpeakerNote)
                                {
                                                                        UInt16 [] textMap, objectMap; // dummies
                                    this.WriteShape(swfWriter, speakerNoteContainer,
                                                    shapeInfo, pptXml, 0, out textMap, out objectMap, false, true);
                                }

                            speakerNoteContainer.Tags.Add(new ShowFrame());

                            swfWriter.Write(speakerNoteContainer);

                            // Adds one frame per slide to the speaker-notes sprite. The notes
                            // sprite is placed at depth i and the frame is shown, and the removal
                            // of depth i opens the next frame. So after the "park" frame, frame 2
                            // shows only slide 0's notes and frame 3 only slide 1's.
                            PlaceObject2 placeSpeakerNote =
                                new PlaceObject2();
                            placeSpeakerNote.CharacterID =
                                speakerNoteContainer.CharacterID;
                            placeSpeakerNote.Depth = (UInt16)(i);
                            placeSpeakerNote.HasCharacterID = true;

                            speakerNotesContainer.Tags.Add(placeSpeakerNote);
                            speakerNotesContainer.Tags.Add(new ShowFrame());

                            RemoveObject2 remove = new RemoveObject2();
                            remove.Depth = (UInt16) i;

                            speakerNotesContainer.Tags.Add(remove);
                        }
                    }

                    // Advances for every entry in slides, in step with the numbering in the
                    // slide-writing loop.
                    convertedSlideIndex++;
                }

                // Gather the thumbnail and slide titles
                if (ConversionContext.Current.ConversionOptions.IncludeThumbnails)
                {
                    // oThumbnail is a script constructor that copies its three arguments,
                    // SlideIdx, ThumbnailSprite and SlideName, onto this. thumbApi then fills a
                    // ThumbnailList array with one oThumbnail per slide.
                    DoAction thumbApi = new DoAction();
                    DoAction thumbActions = new DoAction();
                    ActionBuilder thumbActionBuilder =
                        thumbActions.GetActionBuilder();

                    ByteCodeGenerator thumbGen =
                        thumbActionBuilder.DefineFunction(
                            "oThumbnail",
                            new string[] {"SlideIdx", "ThumbnailSprite", "SlideName"}
                        ).GetByteCodeGenerator();

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideIdx"});
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideIdx"});
                    thumbGen.Emit(ActionCode.GetVariable);
                    // SetMember takes the object, the member name and the value from the stack, so
                    // each group of pushes performs this.X = X for one argument.
                    thumbGen.Emit(ActionCode.SetMember);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"ThumbnailSprite"});
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"ThumbnailSprite"});
                    thumbGen.Emit(ActionCode.GetVariable);
                    thumbGen.Emit(ActionCode.SetMember);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    thumbGen.Emit(ActionCode.GetVariable);

                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideName"});
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideName"});
                    thumbGen.Emit(ActionCode.GetVariable);
                    thumbGen.Emit(ActionCode.SetMember);

                    thumbGen = thumbApi.GetActionBuilder().
                                    GetByteCodeGenerator();
                    // NewObject builds an Array with zero arguments, and DefineLocal stores it as
                    // ThumbnailList.
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "ThumbnailList"});
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.Int, 0});
                    thumbGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "Array"});
                    thumbGen.Emit(ActionCode.NewObject);
                    thumbGen.Emit(ActionCode.DefineLocal);

                    // For each of the ActualSlides slides, builds new oThumbnail(i + 1,
                    // Thumbnail_i, name) and pushes it onto ThumbnailList. SlideIdx is one-based:
                    // the first thumbnail gets 1, while its clip action passes convertedSlideIndex 0.
                    // The name is that of converted slide i.
                    for (i = 0; i < ConversionContext.Current.ActualSlides; i++)
                    {
                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, 
                                          ((SlideInfo)slides[i]).Name});

                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String,
                                          "Thumbnail_" + i});
                        thumbGen.Emit(ActionCode.GetVariable);

                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, i+1});
                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, 3});
                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String,"oThumbnail"});
                        thumbGen.Emit(ActionCode.NewObject);

                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, 1});
                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, "ThumbnailList"});
                        thumbGen.Emit(ActionCode.GetVariable);
                        thumbGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, "push"});
                        thumbGen.Emit(ActionCode.CallMethod);
                        thumbGen.Emit(ActionCode.Pop);

                    }
                    
                    // The constructor's DoAction comes before the list-building DoAction in the
                    // sprite, so oThumbnail is defined before the list code calls it.
                    thumbnails.Tags.Add(thumbActions);
                    thumbnails.Tags.Add(thumbApi);
                    swfWriter.Write(thumbnails);

                    // The thumbnails sprite is placed on the main timeline at depth 2, at the
                    // origin, under the name Thumbnails.
                    PlaceObject2 place2 = new PlaceObject2();
                    place2.CharacterID = thumbnails.CharacterID;
                    place2.Depth = 2;
                    place2.HasCharacterID = true;
                    place2.Matrix = new Matrix();
                    place2.Matrix.Translation = new System.Drawing.Point(0, 0);
                    place2.Name = "Thumbnails";
                    
                    swfWriter.Write(place2);

                    // The same scheme for titles: oSlideTitle and SlideTitleList. Here each title
                    // sprite is read as a member of this by the name SlideTitle_i, rather than
                    // through GetVariable.
                    DoAction titleApi = new DoAction();
                    DoAction titleActions = new DoAction();
                    ActionBuilder titleActionBuilder =
                        titleActions.GetActionBuilder();

                    ByteCodeGenerator titleGen =
                        titleActionBuilder.DefineFunction(
                            "oSlideTitle",
                            new string[] {"SlideIdx", "SlideTitleSprite", "SlideName"}
                        ).GetByteCodeGenerator();

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    titleGen.Emit(ActionCode.GetVariable);

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideIdx"});
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideIdx"});
                    titleGen.Emit(ActionCode.GetVariable);
                    titleGen.Emit(ActionCode.SetMember);

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    titleGen.Emit(ActionCode.GetVariable);

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideTitleSprite"});
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideTitleSprite"});
                    titleGen.Emit(ActionCode.GetVariable);
                    titleGen.Emit(ActionCode.SetMember);

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "this"});
                    titleGen.Emit(ActionCode.GetVariable);

                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideName"});
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String,"SlideName"});
                    titleGen.Emit(ActionCode.GetVariable);
                    titleGen.Emit(ActionCode.SetMember);

                    titleGen = titleApi.GetActionBuilder().
                                    GetByteCodeGenerator();
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "SlideTitleList"});
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.Int, 0});
                    titleGen.Emit(
                        ActionCode.Push,
                        new object[] {PushType.String, "Array"});
                    titleGen.Emit(ActionCode.NewObject);
                    titleGen.Emit(ActionCode.DefineLocal);

                    for (i = 0; i < ConversionContext.Current.ActualSlides; i++)
                    {
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, 
                                          ((SlideInfo)slides[i]).Name});

                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String,
                                          "this"});
                        titleGen.Emit(ActionCode.GetVariable);
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String,
                                          "SlideTitle_" + i});
                        titleGen.Emit(ActionCode.GetMember);

                        // SlideIdx is one-based here too, so the first title gets 1.
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, i+1});
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, 3});
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, "oSlideTitle"});
                        titleGen.Emit(ActionCode.NewObject);

                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.Int, 1});
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String,
                                          "SlideTitleList"});
                        titleGen.Emit(ActionCode.GetVariable);
                        titleGen.Emit(
                            ActionCode.Push,
                            new object[] {PushType.String, "push"});
                        titleGen.Emit(ActionCode.CallMethod);
                        titleGen.Emit(ActionCode.Pop);

                    }
                    
                    // slidetitles already holds the display and hide functions and all title
                    // placements. These two DoActions follow, and only then is the sprite written
                    // and placed at depth 3 under the name SlideTitles.
                    slidetitles.Tags.Add(titleActions);
                    slidetitles.Tags.Add(titleApi);
                    swfWriter.Write(slidetitles);

                    PlaceObject2 place3 = new PlaceObject2();
                    place3.CharacterID = slidetitles.CharacterID;
                    place3.Depth = 3;
                    place3.HasCharacterID = true;
                    place3.Matrix = new Matrix();
                    place3.Matrix.Translation = new System.Drawing.Point(0, 0);
                    place3.Name = "SlideTitles";
                    
                    swfWriter.Write(place3);
                }

                if (ConversionContext.Current.ConversionOptions.IncludeSpeakerNotes)
                {
                    // The speaker-notes sprite is written only now, after every slide has added
                    // its frame, and is placed at depth 4 under the name SpeakerNotes.
                    swfWriter.Write(speakerNotesContainer);
                    PlaceObject2 place3 = new PlaceObject2();
                    place3.CharacterID = speakerNotesContainer.CharacterID;
                    place3.Depth = 4;
                    place3.HasCharacterID = true;
                    place3.Matrix = new Matrix();
                    place3.Matrix.Translation = new System.Drawing.Point(0, 0);
                    place3.Name = "SpeakerNotes";
                    
                    swfWriter.Write(place3);
                }

                // Ends the first main-timeline frame, which holds the globals, background and
                // navigation sprites. Slides start on the next frame.
                swfWriter.Write(new ShowFrame());

                // Restarts the numbering so each written slide gets the same number its thumbnail,
                // title and hidden entry received above.
                convertedSlideIndex = 0;

                for (i = 0; i < slides.Count; i++)
                {
                    // Cancellation is checked here only, once per slide. The flag is cleared
                    // before throwing so the next run does not start cancelled, and the outer
                    // catch reports the message.
                    if (this._cancel)
                    {
                        this._cancel = false;
                        throw new Exception("User canceled conversion");
                    }

                    DoAction stopAction = new DoAction();
                    stopAction.Actions.Add(new SimpleActionRecord(ActionCode.Stop));

                    if (StatusMessageInternal != null)
                        StatusMessageInternal(this, new StatusMessageEventArgs("Writing Slide " + i + "...", i, pres.Slides.Length, StatusMessageClass.General));

                    SlideInfo slide = slides[i] as SlideInfo;

                    if (this.ShouldProcessSlide(slide))
                    {

						try
						{
							// WriteSlide receives the next processed slide, or null for the last
							// one.
							SlideInfo next = null;

							if (i < slides.Count - 1)
								next = slides[i + 1] as SlideInfo;

							DefineSprite slideContainer;

							// WriteSlide writes the slide's tags and returns how many frames they
							// add. The sprite it builds comes back through slideContainer, which
							// is not read afterwards.
							int frameIncrement = this.WriteSlide(swfWriter,
								presentation, slide, pptXml,
								convertedSlideIndex,
								out slideContainer, next); 

                            frames += frameIncrement;
							// Records the running total of audio files after each slide, so
							// consecutive entries bound each slide's audio. For example, two files
							// from slide 0 and none from slide 1 give entries 2 and 2.
							ConversionContext.Current.AudioStops.Add(ConversionContext.Current.AudioFiles.Count);

							// && binds tighter than ||. With fewer than 3 slides this fires after
							// slide 0; otherwise it fires after slide 2, the third. The action
							// calls this.PresentationMC.GotoSlideWithTransition(0) and then sets
							// _highquality to 2.
							if (convertedSlideIndex == 0
								&& ConversionContext.Current.ActualSlides < 3
								|| (convertedSlideIndex == 2
									&& ConversionContext.Current.ActualSlides >= 3))
							{
								DoAction loaded = new DoAction();
								ByteCodeGenerator loadGen =
									loaded.GetActionBuilder().GetByteCodeGenerator();
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.Int, 0});
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.Int,1});
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.String, "this"});
								loadGen.Emit(ActionCode.GetVariable);
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.String,
															"PresentationMC"});
								loadGen.Emit(ActionCode.GetMember);
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.String,
															"GotoSlideWithTransition"});
								loadGen.Emit(ActionCode.CallMethod);
								loadGen.Emit(ActionCode.Pop);
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.String,
															"_highquality"});
								loadGen.Emit(ActionCode.Push,
											new object[] {PushType.Int, 2});
								loadGen.Emit(ActionCode.SetVariable);
								swfWriter.Write(loaded);
							}

                            // Closes this slide's frame on the main timeline.
                            swfWriter.Write(new ShowFrame());
                        }
                        catch (Exception ex)
                        {
                            // A failing slide is reported and the loop moves on. convertedSlideIndex
                            // still advances below, so later slides keep the numbers the
                            // navigation scripts expect.
                            if (StatusMessageInternal != null)
                                StatusMessageInternal(this, new StatusMessageEventArgs(
                                                ex.Message, 0, 0, 
                                                StatusMessageClass.ErrorPresentation,
                                                ex.StackTrace));
                        }

                        convertedSlideIndex++;
                    }
                }

                ConversionContext.Current.ProcessingStage =
                    "Creating the Swf";

                PostStatusMessage (ConversionContext.Current.ProcessingStage);
                // Adds one more main-timeline frame after the last slide.
                swfWriter.Write(new ShowFrame());

                // Assembles the final tag stream in a second buffer. The presentation and slide
                // APIs come first, then the optional preloader and loading animation, then every
                // cached font. The buffered content follows, and a closing Stop ends it.
                MemoryStream slideCode = new MemoryStream();
                BitStreamWriter codeWriter =
                    new BitStreamWriter(slideCode);

                this.WritePresentationApi(codeWriter);
                this.WriteSlideApi(codeWriter);

				// The preloader and loading animation are written only when
				// IncludeLoadingAnimation is set, after both APIs and before the fonts.
				if (ConversionContext.Current.ConversionOptions.IncludeLoadingAnimation)
				{
					this.WritePreloader(codeWriter);
					this.WriteLoadingAnimation(codeWriter);
				}

                // Each font in FontCache is written here, ahead of the buffered content that is
                // appended below.
                foreach (FontInfo info in
                         ConversionContext.Current.FontCache.Keys)
                {
                    DefineFont2 font = 
                        ConversionContext.Current.
                            FontCache[info] as DefineFont2;

                    codeWriter.Write(font);
                }

                // Align pads any partly filled byte, so the raw bytes copied next start on a byte
                // boundary.
                codeWriter.Align ();

                // Appends everything written through swfWriter after the code and fonts written so
                // far.
                byte [] bytes = stream.ToArray();
                slideCode.Write (bytes, 0, bytes.Length);

                // A Stop action follows the appended content.
                DoAction stop = new DoAction();
                stop.Actions.Add(new SimpleActionRecord(ActionCode.Stop));

                codeWriter.Write(stop);

                // Create the header
                SwfHeader swfHeader = new SwfHeader(
                    6,
                    0,
                    new System.Drawing.Rectangle (0, 0,
                        this._conversionOptions.ActualWidth * 20,
                        this._conversionOptions.ActualHeight * 20),
                    (Single) this._conversionOptions.FrameRate, 
                    (UInt16) frames);

                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs("Writing SWF...", 0, 0, StatusMessageClass.General));

                // The header above uses the presentation size in twips as its frame rectangle, the
                // frame rate from the options, and frames cast to UInt16. CompressOutput chooses
                // between the plain and the compressed writer for the body.
                if (!ConversionContext.Current.ConversionOptions.CompressOutput)
                    SwfHeader.WriteSwf(output, swfHeader, slideCode.ToArray());
                else
                    SwfHeader.WriteSwfCompressed(output, swfHeader, slideCode.ToArray());

                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs( "Complete", 0, 0, StatusMessageClass.General));

                // The output stream is closed only after the body has been written.
                output.Close();

                // Each ExternalFiles entry is reported as LinkedSWF, and only after the SWF has
                // been written and closed.
                if (this.AddToPackageInternal != null)
                    foreach (string externalFile in 
                             ConversionContext.Current.ExternalFiles)
                    {
                        this.AddToPackageInternal("LinkedSWF",
                                     externalFile,
                                     Integration.ElementType.PkgLinkedSWF);
                    }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-slide catch ends the conversion and is reported with
                // the stage set last. A cancellation, for example, reads "Error in REGION Set up
                // Thumbnails, Slide Titles, and SpeakerNotes: User canceled conversion", because
                // the stage is not changed during the slide loop. The output file is closed.
                if (output != null)
                    output.Close();
                if (StatusMessageInternal != null)
                    StatusMessageInternal(this, new StatusMessageEventArgs(
                          String.Format("Error in REGION {0}: {1}", 
                                        ConversionContext.Current.ProcessingStage,
                                        ex.Message),
                        0, 0, StatusMessageClass.ErrorPresentation,
                        ex.StackTrace));
            }
        }
    }
}
