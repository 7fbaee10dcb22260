/*
 * Builds one slide's Flash content and wires it into the presentation's timeline, either inline or
 * as a separate movie file that the slide loads at run time. WriteSlide creates two nested
 * sprites: an inner content clip holding a full-slide clipping mask, optional hit-area buttons and
 * the animated shapes, and an outer slide clip that places the content clip and plays transition
 * animations around it. Both sprites' frames are produced by AnimationEngine instances driven
 * through AnimateSlide. Shared state on ConversionContext.Current (current slide, colour scheme,
 * output writer, media cache, external-content bracket) must be set before shapes are written.
 * Definitions are always written to a stream before the tags that place them.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
  using System;
  using System.IO;
  using System.Drawing;
  using System.Xml.Xsl;
  using System.Xml.XPath;
  using System.Collections;
  using System.Resources;
  using System.Web;
  using System.Xml;
  using System.Reflection;

  using Rendalio.SwfSource;
  using Rendalio.SwfSource.Tags;
  using Rendalio.SwfSource.Tags.Actions;
  using Rendalio.SwfSource.Tags.Buttons;
  using Rendalio.SwfSource.Tags.Control;
  using Rendalio.SwfSource.Tags.Display;
  using Rendalio.SwfSource.Tags.Fonts;
  using Rendalio.SwfSource.Tags.Movie;
  using Rendalio.SwfSource.Tags.Shapes;


  public partial class PptXmlConverter: IPptXmlConverter
  {
    /// <summary>
    /// Returns the slide's total frame count: the shape animation length, plus transition frames
    /// when the slide has a transition. The outer slide sprite is handed back through slideSprite.
    /// Tags are added to presentationSprite as a side effect: a "slide" + slideIndex label at the
    /// start and a ShowFrame at the end, so each call adds exactly one labelled frame to that
    /// sprite.
    /// </summary>
    private int WriteSlide(BitStreamWriter writerMain,
      DefineSprite presentationSprite, 
      SlideInfo slide, 
      XmlDocument data, 
      int slideIndex,
      out DefineSprite slideSprite,
      SlideInfo nextSlide)
    {
      ConversionContext context = ConversionContext.Current;
      // Set before any shape is written so that later steps reading the context see this slide.
      context.CurrentSlide = slide;

      // External slide support
      BitStreamWriter writer = writerMain;
      
      // content stream when generating external slides
      MemoryStream contentstream = new MemoryStream();  
      // In external mode, every definition written below goes to contentstream, not to the main
      // movie, until writer is switched back to writerMain near the end.
      if (ConversionContext.Current.ConversionOptions.ExternalSlides)
      {
        // A fresh media cache per slide, so each external file carries its own copies of media and
        // does not rely on definitions that went into other files.
        context.MediaCache = new Hashtable();
        writer = new BitStreamWriter(contentstream);
        ConversionContext.Current.BeginExternalContent();
      }

      // Shared with other methods that write through the context, so their output lands in the
      // same stream as this method's output.
      ConversionContext.Current.OutputBitStreamWriter = writer;

      // Create the slide movieclip
      DefineSprite spriteSlide = new DefineSprite();
      // Outer slide clip: it holds the placed content clip, its labels and the transition
      // animation frames.
      spriteSlide.CharacterID = (ushort)ConversionContext.Current.GetNextID();

      // Create the content movieclip
      DefineSprite spriteRoot = new DefineSprite();
      spriteRoot.CharacterID = (ushort)ConversionContext.Current.GetNextID();

      // Mask the content
      DefineShape3 rectangleMask = new DefineShape3();
      SolidFillStyle rectangleMaskFill = new SolidFillStyle(Color.Gray);
      rectangleMask.Shape = new ShapeWithStyle();
      rectangleMask.Shape.FillStyles.Add(rectangleMaskFill);
      // The mask is a closed rectangle covering the whole slide in twips (pixels × 20): for an
      // 800×600 slide the edges run 16000 across and 12000 down, then back to the origin.
      rectangleMask.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), rectangleMaskFill));
      rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(ConversionContext.Current.Presentation.Width * 20, 0)));
      rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, ConversionContext.Current.Presentation.Height * 20)));
      rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(-ConversionContext.Current.Presentation.Width * 20, 0)));
      rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -ConversionContext.Current.Presentation.Height * 20)));
      rectangleMask.CharacterID = (ushort)ConversionContext.Current.GetNextID();

      writer.Write(rectangleMask);
  
      PlaceObject2 placeMask = new PlaceObject2();
      placeMask.HasCharacterID = true;
      // In SWF, a clip layer at depth 0 with ClipDepth 65535 masks every object placed at depths 1
      // through 65535 of this sprite, including the navigation buttons at 9998 and 9999, so
      // nothing draws outside the slide area.
      placeMask.HasClipDepth = true;

      placeMask.CharacterID = rectangleMask.CharacterID;
      placeMask.Depth = 0;
      placeMask.ClipDepth = UInt16.MaxValue;
        
      spriteRoot.Tags.Add(placeMask);

      ByteCodeGenerator bcg;

      // Marks this slide's frame in the presentation sprite, for example "slide3" for slideIndex
      // 3; the matching ShowFrame is added near the end.
      LabelFrame frameLabel = new LabelFrame();
      frameLabel.Label = "slide" + slideIndex;
      presentationSprite.Tags.Add(frameLabel);

      // Create next slide button hotshape
      if(ConversionContext.Current.ConversionOptions.EmbedNavigation)
      {
        // With backward navigation, the slide is split into two half-width buttons: the right half
        // moves forward and the left half moves back. Otherwise a single full-slide button only
        // moves forward.
        if(ConversionContext.Current.ConversionOptions.AllowBackwardNavigation)
        {
          SolidFillStyle rightFill = new SolidFillStyle(Color.FromArgb(0xff, 0xff, 0x00, 0xff));
          DefineButton right = new DefineButton();
          right.CharacterID = (ushort)ConversionContext.Current.GetNextID();

          bcg = new ByteCodeGenerator(right);
          // The button action tests (_root.OLPOptions & 1) against 0 and negates the result.
          // Whether the guarded call runs depends on that lowest bit.
          bcg.Emit(ActionCode.Push, PushType.String, "_root");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "OLPOptions");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.BitAnd);
          bcg.Emit(ActionCode.Push, PushType.Integer, 0);
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
          // Inside the guard: push 0 as the argument count, then the target object (this._parent),
          // then the method name, so CallMethod invokes this._parent.NextSequence() with no
          // arguments. Pop discards its return value.
          bcg.BeginIfBlock();
          bcg.Emit(ActionCode.Push, PushType.Integer, 0);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "NextSequence");
          bcg.Emit(ActionCode.CallMethod);
          bcg.Emit(ActionCode.Pop);
          bcg.EndIfBlock();

          rectangleMask = new DefineShape3();
          rectangleMask.CharacterID = (ushort)ConversionContext.Current.GetNextID();
          rectangleMask.Shape.FillStyles.Add(rightFill);
          // Right hit area starts at half the slide width. Width × 20 is always even, so the
          // halves are exact: a width of 721 gives 14420 twips, split as 7210 + 7210.
          rectangleMask.Shape.Records.Add(new ShapeRecordChange(new Point(ConversionContext.Current.Presentation.Width * 20 / 2, 0), rightFill));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(ConversionContext.Current.Presentation.Width * 20 / 2, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, ConversionContext.Current.Presentation.Height * 20)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(-ConversionContext.Current.Presentation.Width * 20 / 2, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -ConversionContext.Current.Presentation.Height * 20)));

          writer.Write(rectangleMask);

          // A record with only the Hit state makes the shape a clickable area that is never drawn,
          // so the fill colour does not show.
          ButtonRecord rightRecord = new ButtonRecord();
          rightRecord.CharacterID = rectangleMask.CharacterID;
          rightRecord.Matrix = new Matrix();
          rightRecord.States = ButtonStates.Hit;
          right.Records.Add(rightRecord);

          writer.Write(right);

          DefineButton left = new DefineButton();
          left.CharacterID = (ushort)ConversionContext.Current.GetNextID();
          bcg = new ByteCodeGenerator(left);
          bcg.Emit(ActionCode.Push, PushType.String, "_root");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "OLPOptions");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.BitAnd);
          bcg.Emit(ActionCode.Push, PushType.Integer, 0);
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
          bcg.BeginIfBlock();
          bcg.Emit(new ComplexActionRecord(
            ActionCode.Push, PushType.Integer, 0));
          bcg.Emit(new ComplexActionRecord(
            ActionCode.Push, PushType.String, "this"));
          bcg.Emit(new SimpleActionRecord(ActionCode.GetVariable));
          bcg.Emit(new ComplexActionRecord(
            ActionCode.Push, PushType.String, "_parent"));
          bcg.Emit(new SimpleActionRecord(ActionCode.GetMember));
          // The back button goes one level higher than the forward button: it calls
          // this._parent._parent.PreviousSlide() with zero arguments.
          bcg.Emit(new ComplexActionRecord(
            ActionCode.Push, PushType.String, "_parent"));
          bcg.Emit(new SimpleActionRecord(ActionCode.GetMember));
          bcg.Emit(new ComplexActionRecord(
            ActionCode.Push, PushType.String, "PreviousSlide"));
          bcg.Emit(new SimpleActionRecord(ActionCode.CallMethod));
          bcg.Emit(new SimpleActionRecord(ActionCode.Pop));
          bcg.EndIfBlock();

          rectangleMask = new DefineShape3();
          rectangleMask.CharacterID = (ushort)ConversionContext.Current.GetNextID();
          rectangleMask.Shape.FillStyles.Add(rightFill);
          rectangleMask.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), rightFill));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(ConversionContext.Current.Presentation.Width * 20 / 2, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, ConversionContext.Current.Presentation.Height * 20)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(-ConversionContext.Current.Presentation.Width * 20 / 2, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -ConversionContext.Current.Presentation.Height * 20)));

          writer.Write(rectangleMask);

          ButtonRecord leftRecord = new ButtonRecord();
          leftRecord.CharacterID = rectangleMask.CharacterID;
          leftRecord.Matrix = new Matrix();
          leftRecord.States = ButtonStates.Hit;
          left.Records.Add(leftRecord);

          writer.Write(left);

          // Both buttons go into the content clip above the mask's depth, and their definitions
          // were already written to the stream before these placements.
          PlaceObject2 placeButton = new PlaceObject2();
          placeButton.CharacterID = right.CharacterID;
          placeButton.Matrix = new Matrix();
          placeButton.Depth = 9998;
          placeButton.HasCharacterID = true;        
          spriteRoot.Tags.Add(placeButton);

          placeButton = new PlaceObject2();
          placeButton.CharacterID = left.CharacterID;
          placeButton.Matrix = new Matrix();
          placeButton.Depth = 9999;
          placeButton.HasCharacterID = true;
          spriteRoot.Tags.Add(placeButton);
        }    
        else
        {
          // Same forward action as the right-half button, but the hit rectangle spans the full
          // slide width, so a click anywhere advances.
          SolidFillStyle invisibleFill = new SolidFillStyle(Color.Red);
          DefineButton invisible = new DefineButton();
          invisible.CharacterID = (ushort)ConversionContext.Current.GetNextID();

          bcg = new ByteCodeGenerator(invisible);
          bcg.Emit(ActionCode.Push, PushType.String, "_root");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "OLPOptions");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.BitAnd);
          bcg.Emit(ActionCode.Push, PushType.Integer, 0);
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
          bcg.BeginIfBlock();
          bcg.Emit(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 0));
          bcg.Emit(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
          bcg.Emit(new SimpleActionRecord(ActionCode.GetVariable));
          bcg.Emit(new ComplexActionRecord(ActionCode.Push, PushType.String, "_parent"));
          bcg.Emit(new SimpleActionRecord(ActionCode.GetMember));
          bcg.Emit(new ComplexActionRecord(ActionCode.Push, PushType.String, "NextSequence"));
          bcg.Emit(new SimpleActionRecord(ActionCode.CallMethod));
          bcg.Emit(new SimpleActionRecord(ActionCode.Pop));
          bcg.EndIfBlock();

          rectangleMask = new DefineShape3();
          rectangleMask.CharacterID = (ushort)ConversionContext.Current.GetNextID();
          rectangleMask.Shape.FillStyles.Add(invisibleFill);
          rectangleMask.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), invisibleFill));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(ConversionContext.Current.Presentation.Width * 20, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, ConversionContext.Current.Presentation.Height * 20)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(-ConversionContext.Current.Presentation.Width * 20, 0)));
          rectangleMask.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -ConversionContext.Current.Presentation.Height * 20)));

          writer.Write(rectangleMask);

          ButtonRecord invisibleRecord = new ButtonRecord();
          invisibleRecord.CharacterID = rectangleMask.CharacterID;
          invisibleRecord.Matrix = new Matrix();
          invisibleRecord.States = ButtonStates.Hit;
          invisible.Records.Add(invisibleRecord);

          writer.Write(invisible);

          PlaceObject2 placeButton = new PlaceObject2();
          placeButton.CharacterID = invisible.CharacterID;
          placeButton.Matrix = new Matrix();
          placeButton.Depth = 9998;
          placeButton.HasCharacterID = true;
          spriteRoot.Tags.Add(placeButton);
        }    
      }

      // The slide's colour scheme is placed on the context before shapes and timeline animations
      // are generated.
      context.ColorScheme = slide.ColorScheme;

      AnimationEngine animationEngine = new AnimationEngine();

      // Fills animationEngine.Animations with shape animations; the next line adds the timeline's
      // non-shape entries to the same collection.
      WriteSlideShapes(writer, spriteRoot, slide, data, animationEngine.Animations, slideIndex);

      slide.Timeline.GetNonShapeAnimations(writer, animationEngine.Animations, slideIndex);
 
      // The engine's end time becomes the base frame count. It is rendered into spriteRoot from
      // frame 0 through this value via AnimateSlide.
      int duration = animationEngine.GetEndTime();
        
      animationEngine.Animate(
        0,
        duration,
        new AnimateEventHandler(AnimateSlide),
        spriteRoot);

      // A final Stop frame keeps the content clip from looping after its last animation frame.
      DoAction doStopAction = new DoAction();
      doStopAction.Actions.Add(new SimpleActionRecord(ActionCode.Stop));
      spriteRoot.Tags.Add(doStopAction);

      // Show the root movie clip
      spriteRoot.Tags.Add(new Rendalio.SwfSource.Tags.Display.ShowFrame());
      
      // When generating external slides, render to a separate 
      // memory stream and save it to an external file.
      if (ConversionContext.Current.ConversionOptions.ExternalSlides)
      {
        // In external mode, the content clip's tags are written directly as the external movie's
        // main timeline, after the definitions already in contentstream.
        foreach (TagBase t in spriteRoot.Tags)
          writer.Write(t);

        // For example, slideIndex 4 gives "slide4.swf", placed in the same folder as the main
        // output file.
        string filename = "slide" + slideIndex + ".swf";
        string filepath = Path.Combine(Path.GetDirectoryName(
          OutputFilename), filename);

        // The file is registered as soon as it is created, before anything is written to it.
        Stream fs = File.Create(filepath);
        ConversionContext.Current.RegisterExternalFile(filepath);

        try 
        {
          // Closes the external-content bracket opened by BeginExternalContent before the file is
          // assembled.
          ConversionContext.Current.EndExternalContent();

          MemoryStream streamclipadd = new MemoryStream();   // content stream when generating external slides


          BitStreamWriter tagwriter = new BitStreamWriter(streamclipadd); //content stream

          // The external file is assembled in streamclipadd in this order: three waiting frames, a
          // ready-check frame, the frame-5 action, font definitions, and finally the slide content
          // taken from contentstream.
          DoAction doPlayDoAction = new DoAction();

          bcg = doPlayDoAction.GetActionBuilder().GetByteCodeGenerator();

          // The expression built here, with p = this._parent, is (p._name == "SlideMCNext" &&
          // p.ready == true) || (p._name != "preloaderCache" && p._name != "SlideMC" && p._name !=
          // "SlideMCNext"). It is negated before the If block.
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "_name");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "SlideMCNext");
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "ready");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.And);
                    
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "_name");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "preloaderCache");
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
                    
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "_name");
          bcg.Emit(ActionCode.GetMember); 
          bcg.Emit(ActionCode.Push, PushType.String, "SlideMC");
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
                    
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "_name");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "SlideMCNext");
          bcg.Emit(ActionCode.Equals2);
          bcg.Emit(ActionCode.Not);
          bcg.Emit(ActionCode.And);
          bcg.Emit(ActionCode.And);
          bcg.Emit(ActionCode.Or);
          bcg.Emit(ActionCode.Not);
          // The guarded call is this.gotoAndPlay(5) with one argument. Frames 1–3 hold this action
          // and frame 4 holds the ready check, so frame 5 is where the content begins.
          bcg.BeginIfBlock();
          bcg.Emit(ActionCode.Push, PushType.Integer, 5);
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
          bcg.Emit(ActionCode.CallMethod);
          bcg.Emit(ActionCode.Pop);
          bcg.EndIfBlock();

          // The same action is repeated in frames 1 to 3, so the check runs again on every frame
          // the movie passes through.
          tagwriter.Write(doPlayDoAction);
          tagwriter.Write(new Rendalio.SwfSource.Tags.Display.ShowFrame());
          tagwriter.Write(doPlayDoAction);
          tagwriter.Write(new Rendalio.SwfSource.Tags.Display.ShowFrame());
          tagwriter.Write(doPlayDoAction);
          tagwriter.Write(new Rendalio.SwfSource.Tags.Display.ShowFrame());

          // Frame 4 checks this._parent.ready against true and, guarded by that test, calls
          // this.gotoAndPlay(1), which returns to the first waiting frame.
          DoAction doPlay2Action = new DoAction();
          bcg = doPlay2Action.GetActionBuilder().GetByteCodeGenerator();
          bcg.Emit(ActionCode.Push, PushType.Integer, 0);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.String, "ready");
          bcg.Emit(ActionCode.GetMember);
          bcg.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
          bcg.Emit(ActionCode.Equals2);
          bcg.BeginIfBlock();
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
          bcg.Emit(ActionCode.CallMethod);
          bcg.Emit(ActionCode.Pop);
          bcg.EndIfBlock();

          tagwriter.Write(doPlay2Action);
          tagwriter.Write(new Rendalio.SwfSource.Tags.Display.ShowFrame());

          // The first action of frame 5 is guarded by a comparison of
          // this._parent.destinationSequence with undefined.
          DoAction contDoAction = new DoAction();
          bcg = contDoAction.GetActionBuilder().GetByteCodeGenerator();
          bcg.Emit(ActionCode.Push, PushType.Integer, 0); 
          bcg.Emit(ActionCode.Push, PushType.String, "this"); 
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent"); 
          bcg.Emit(ActionCode.GetMember); 
          bcg.Emit(ActionCode.Push, PushType.String, "destinationSequence"); 
          bcg.Emit(ActionCode.GetMember); 
          bcg.Emit(ActionCode.Push, PushType.Undefined); 
          bcg.Emit(ActionCode.Equals2); 
          bcg.BeginIfBlock();
          // The jump target is a frame label built as "sequence_" + (destinationSequence − 1) +
          // "e". For example, destinationSequence 3 gives "sequence_2e", which is then passed to
          // this.gotoAndPlay.
          bcg.Emit(ActionCode.Push, PushType.String, "sequence_"); 
          bcg.Emit(ActionCode.Push, PushType.String, "this"); 
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "_parent"); 
          bcg.Emit(ActionCode.GetMember); 
          bcg.Emit(ActionCode.Push, PushType.String, "destinationSequence"); 
          bcg.Emit(ActionCode.GetMember); 
          bcg.Emit(ActionCode.Decrement); 
          bcg.Emit(ActionCode.ToString); 
          bcg.Emit(ActionCode.StringAdd); 
          bcg.Emit(ActionCode.Push, PushType.String, "e"); 
          bcg.Emit(ActionCode.StringAdd); 
          bcg.Emit(ActionCode.Push, PushType.Integer, 1);
          bcg.Emit(ActionCode.Push, PushType.String, "this");
          bcg.Emit(ActionCode.GetVariable);
          bcg.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
          bcg.Emit(ActionCode.CallMethod);
          bcg.Emit(ActionCode.Pop);
          bcg.EndIfBlock(); 
          tagwriter.Write(contDoAction);

          // Fonts collected in the context while the shapes were rendered are written ahead of the
          // content bytes, so the text that uses them follows their definitions in the file.
          foreach(FontInfo font in context.FontCache.Keys)
          {
            DefineFont2 defineFont = context.FontCache[font] as DefineFont2;
            tagwriter.Write(defineFont);
          }

          // Brings the bit writer to a byte boundary before raw bytes are appended directly to the
          // underlying stream.
          tagwriter.Align(); 

          // The content already rendered into contentstream is appended after the preloader frames
          // and fonts.
          byte[] mediastream = contentstream.ToArray();
          streamclipadd.Write(mediastream, 0, mediastream.Length);

          // The external movie's stage uses the options' actual width and height in twips and the
          // configured frame rate.
          byte version = 6;
          uint useNetwork = 0;
          Rectangle framesize = new Rectangle(0, 0, 
            _conversionOptions.ActualWidth * 20, 
            _conversionOptions.ActualHeight * 20);
          float rate = (float)this._conversionOptions.FrameRate;
          ushort framecount = 1;
          SwfHeader header = new SwfHeader(
            version, useNetwork, framesize, rate, framecount);

          if (StatusMessageInternal != null)
            StatusMessageInternal(this, new StatusMessageEventArgs(
              "Writing SWF...", 0, 0, StatusMessageClass.General));

          // The CompressOutput option chooses between the compressed and uncompressed SWF writer
          // for the same header and body.
          if (!ConversionContext.Current.ConversionOptions.CompressOutput)
            SwfHeader.WriteSwf(fs, header, streamclipadd.ToArray());
          else
            SwfHeader.WriteSwfCompressed(fs, header, streamclipadd.ToArray());
        }
        finally 
        {
          // The file stream is closed even if building or writing the SWF throws.
          fs.Close();
        }

        // Tell the movie to load in itself
        spriteRoot.Tags.Clear();
        
        // In the main movie, the content clip is reduced to a single frame that loads the external
        // file into itself.
        DoAction doActionLoadMovie = new DoAction();
        bcg = doActionLoadMovie.GetActionBuilder().GetByteCodeGenerator();
        bcg.Emit(ActionCode.Push, PushType.String, "_root");
        bcg.Emit(ActionCode.GetVariable);
        bcg.Emit(ActionCode.Push, PushType.String, "MediaRoot");
        bcg.Emit(ActionCode.GetMember);
        // The URL is _root.MediaRoot concatenated with the encoded file name, passed as the single
        // argument to this.loadMovie.
        bcg.Emit(ActionCode.Push, PushType.String, HttpUtility.UrlEncode(filename));
        bcg.Emit(ActionCode.StringAdd);
        bcg.Emit(ActionCode.Push, PushType.Integer, 1);
        bcg.Emit(ActionCode.Push, PushType.String, "this");
        bcg.Emit(ActionCode.GetVariable);
        bcg.Emit(ActionCode.Push, PushType.String, "loadMovie");
        bcg.Emit(ActionCode.CallMethod);
        bcg.Emit(ActionCode.Pop);
        
        spriteRoot.Tags.Add(doActionLoadMovie);
        spriteRoot.Tags.Add(new ShowFrame());
      }

      // Write out to the Main movie
      writer = writerMain;

      // Writing the content sprite before spriteSlide keeps the SWF rule that a character is
      // defined before any tag places it.
      writer.Write(spriteRoot);

      // The content clip sits at depth 1 of the slide clip under the instance name "Slide", the
      // same depth that animatedSlide describes.
      PlaceObject2 place = new PlaceObject2();
      place.CharacterID = spriteRoot.CharacterID;
      place.Name = "Slide";
      place.Depth = 1;
      place.HasCharacterID = true;
      spriteSlide.Tags.Add(place);

      // The "Loaded" label follows the placement in the slide clip's first frame.
      spriteSlide.Tags.Add(new LabelFrame("Loaded"));

      // Describes the placed content clip (ID, depth 1, visible, full-slide bounds in twips) so
      // that transition animations can act on it.
      AnimatedObject animatedSlide = new AnimatedObject();
      animatedSlide.ID = spriteRoot.CharacterID;
      animatedSlide.Depth = 1;
      animatedSlide.Visibility = 1;
      animatedSlide.Bounds = new Rectangle(
        0, 0, 
        ConversionContext.Current.Presentation.Width * 20, 
        ConversionContext.Current.Presentation.Height * 20);

      // Animate the transitions
      AnimationEngine transitionAnimationEngine = new AnimationEngine();
      // Without a transition, transitionAnimationEngine stays empty and duration keeps the shape
      // animation length.
      if (slide.Transition != null)
      {
        // Add transition frame duration and one frame to enter
        int transitionDuration = slide.Transition.FrameDuration;
        // Duration grows twice here. With 50 shape frames and a 10-frame transition: 50 + 10 = 60
        // here, then 60 + 10 + 2 = 72 below.
        duration += slide.Transition.FrameDuration;
        
        slide.Transition.GetTransitionEntranceAnimations(
          transitionAnimationEngine.Animations, animatedSlide, writer);
       
        duration += transitionDuration + 2;

        // Add the main label to the animation engine
        Animation animationLabelMain = new Animation();
        // The "Main" label and a Stop share the frame where the entrance transition ends, so the
        // slide clip halts there once the entrance has played.
        animationLabelMain.StartTime = transitionDuration;
        animationLabelMain.ExtraData = "Main";
        transitionAnimationEngine.Animations.Insert(VirtualObject.Label, animationLabelMain);

        // Stop the timeline at the stop action
        Animation animationStopMain = new Animation();
        animationStopMain.StartTime = transitionDuration;
        transitionAnimationEngine.Animations.Insert(VirtualObject.Stop, animationStopMain);

        // Add the finalize transition action
        Animation actionLabelExit = new Animation();
        // Finalize runs one frame before the "Main" label. With a 10-frame transition:
        // this._parent.FinalizeTransition() (no arguments) at frame 9, Main and Stop at 10, Exit
        // at 12.
        actionLabelExit.StartTime = transitionDuration - 1;
        DoAction doFinalizeAction = new DoAction();
        bcg = doFinalizeAction.GetActionBuilder().GetByteCodeGenerator();
        bcg.Emit(ActionCode.Push, PushType.Integer, 0);
        bcg.Emit(ActionCode.Push, PushType.String, "this");
        bcg.Emit(ActionCode.GetVariable);
        bcg.Emit(ActionCode.Push, PushType.String, "_parent");
        bcg.Emit(ActionCode.GetMember);
        bcg.Emit(ActionCode.Push, PushType.String, "FinalizeTransition");
        bcg.Emit(ActionCode.CallMethod);
        bcg.Emit(ActionCode.Pop);

        actionLabelExit.ExtraData = doFinalizeAction;
        transitionAnimationEngine.Animations.Insert(VirtualObject.Action, actionLabelExit);

        // Add the exit label to the animation engine
        Animation animationLabelExit = new Animation();
        animationLabelExit.StartTime = transitionDuration + 2;
        animationLabelExit.ExtraData = "Exit";
        transitionAnimationEngine.Animations.Insert(VirtualObject.Label, animationLabelExit);
        
        // The next slide's exit animations are added to this slide's engine, starting at the
        // "Exit" frame.
        if (nextSlide != null && nextSlide.Transition != null)
          nextSlide.Transition.GetTransitionExitAnimations(transitionAnimationEngine.Animations, 
            animatedSlide, transitionDuration + 2, writer);
      }

      // Renders the transition frames into the outer slide clip, over the same total duration
      // returned to the caller.
      transitionAnimationEngine.Animate(
        0,
        duration,
        new AnimateEventHandler(AnimateSlide),
        spriteSlide);
      
      doStopAction = new DoAction();
      doStopAction.Actions.Add(new SimpleActionRecord(ActionCode.Stop));
      spriteSlide.Tags.Add(doStopAction);

      spriteSlide.Tags.Add(new ShowFrame());

      // The slide clip is written after the content clip it places, again keeping definition
      // before use.
      writer.Write(spriteSlide);

      // Ends the presentation sprite's frame that was opened by the "slide" + slideIndex label.
      presentationSprite.Tags.Add(new ShowFrame());

      ushort slideCharacterID = spriteSlide.CharacterID;

      // Both calls receive the written slide clip's character ID and the slide index.
      ExportSlideClass(writer, slideCharacterID, slideIndex);
      RegisterSlideClass(writer, slideCharacterID, slideIndex);

      slideSprite = spriteSlide;

      // The returned value includes the transition frames, so the caller sees the slide's full
      // length.
      return duration;
    }
  }
}
