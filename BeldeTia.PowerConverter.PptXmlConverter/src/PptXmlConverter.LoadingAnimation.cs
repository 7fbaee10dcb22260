/*
 * Builds the loading screen as one sprite and places it on the enclosing timeline. The sprite's
 * first frame shows a stage-sized white backdrop, a progress bar made of a bordered outline and a
 * separately scaled fill clip, and a "Loading..." caption. Its second frame holds a script
 * generated as stack bytecode, and the sprite's timeline repeats these two frames. With external
 * slides, the script combines slide bytes, audio buffering and preload state to set ready flags on
 * the slide clips and to size the bar from the preloaded items. With a single file, it waits until
 * enough parent frames have loaded, jumps to the requested slide, and sizes the bar from the
 * parent movie's bytes. Every shape, font and text definition is written to the stream before the
 * sprite that references it, and each takes a fresh character ID from ConversionContext.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
    using System;
    using System.Drawing;
    using System.Web;
    using System.Xml.XPath;
    using Rendalio.SwfSource;
    using Rendalio.SwfSource.Tags.Display;
    using Rendalio.SwfSource.Tags.Movie;
    using Rendalio.SwfSource.Tags.Shapes;
    using Rendalio.SwfSource.Tags.Fonts;
    using Rendalio.SwfSource.Tags;
    using Rendalio.SwfSource.Tags.Actions;

    public partial class PptXmlConverter : IPptXmlConverter
    {

        // Add preloading animation to .swf movie
        private void WriteLoadingAnimation(BitStreamWriter writer)
        {
            // The container sprite for the whole loader; its own tags are only placements, actions
            // and frame ends, while the definitions it references go straight to the writer.
            DefineSprite loaderSprite = new DefineSprite();
            // MovieClip for Loading Animation
            loaderSprite.CharacterID = (UInt16)ConversionContext.Current.GetNextID(); 

            // White filled rectangle
            SolidFillStyle whiteFill = new SolidFillStyle(Color.White);		
            // Stage-sized white backdrop; pixel sizes are multiplied by 20 to get twips, so an
            // 800×600 presentation gives a 16000×12000 twip rectangle drawn as four edges that
            // return to the origin.
            DefineShape3 backdropShape = new DefineShape3();
            backdropShape.CharacterID = (UInt16)ConversionContext.Current.GetNextID();
            backdropShape.Shape.FillStyles.Add(whiteFill);
            backdropShape.Shape.Records.Add( new ShapeRecordChange( new Point(0,0), whiteFill));
            backdropShape.Shape.Records.Add( new ShapeRecordStraight( new Size(ConversionContext.Current.Presentation.Width * 20, 0) ));
            backdropShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, ConversionContext.Current.Presentation.Height * 20) ) );
            backdropShape.Shape.Records.Add( new ShapeRecordStraight( new Size(-ConversionContext.Current.Presentation.Width * 20, 0) ) );
            backdropShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, -ConversionContext.Current.Presentation.Height * 20) ) );
            // Shape definitions go to the movie stream itself, because a sprite's tag list can
            // hold only control tags such as placements, actions and frame ends.
            writer.Write(backdropShape);

            // place instance of rect
            PlaceObject poR = new PlaceObject(backdropShape.CharacterID, (UInt16)0x0000);
            // Depth 0 is the lowest depth in the sprite, so the backdrop stays behind the bar and
            // the caption.
            loaderSprite.Tags.Add(poR);

            // 1 * 20 twips gives a one-pixel border drawn in the configured border color.
            LineStyle lines = new LineStyle((UInt16)(1 * 20),
                ConversionContext.Current.ConversionOptions.LoadingPercBorderColor);
            DefineShape3 barOutlineShape = new DefineShape3();
            barOutlineShape.CharacterID = (UInt16) ConversionContext.Current.GetNextID();
            barOutlineShape.Shape.LineStyles.Add( lines);
            // The change record sets a line style and no fill, so this shape is an outline only;
            // starting at y = -250 centers the 500-twip height on the placement point.
            barOutlineShape.Shape.Records.Add( new ShapeRecordChange( new Point(0, -250), null, lines));
            // 6 * 20 * 20 = 2400 twips, which makes the bar 120 pixels wide and 25 pixels tall.
            barOutlineShape.Shape.Records.Add( new ShapeRecordStraight( new Size(6 * 20 * 20, 0) )); // horizontal
            barOutlineShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, 500) )); //vertical
            barOutlineShape.Shape.Records.Add( new ShapeRecordStraight( new Size(-6 * 20 * 20, 0) ) ); //hor.
            barOutlineShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, -500) ) ); //vert.
            writer.Write(barOutlineShape);

            // The fill uses exactly the outline's geometry, so at full scale it lines up with the
            // border.
            SolidFillStyle barFill = new SolidFillStyle(ConversionContext.Current.ConversionOptions.LoadingPercFillColor );
            DefineShape3 barFillShape = new DefineShape3();
            barFillShape.CharacterID = (UInt16)ConversionContext.Current.GetNextID();
            barFillShape.Shape.FillStyles.Add(barFill);
            barFillShape.Shape.Records.Add( new ShapeRecordChange( new Point(0, -250), barFill));
            barFillShape.Shape.Records.Add( new ShapeRecordStraight( new Size(6 * 20 * 20, 0) ));
            barFillShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, 500) ) );
            barFillShape.Shape.Records.Add( new ShapeRecordStraight( new Size(-6 * 20 * 20, 0) ) );
            barFillShape.Shape.Records.Add( new ShapeRecordStraight( new Size(0, -500) ) );
            writer.Write(barFillShape); 

            // The fill is wrapped in its own sprite because only a movie clip instance can be
            // named and have its _xscale set from script.
            DefineSprite barFillSprite = new DefineSprite();
            barFillSprite.CharacterID = (UInt16)ConversionContext.Current.GetNextID();

            // Inside the clip the fill's left edge sits at local x = 0, so changing _xscale grows
            // or shrinks the bar from its left edge.
            PlaceObject2 po2 = new PlaceObject2(barFillShape.CharacterID, 0);
            barFillSprite.Tags.Add(po2);
            writer.Write(barFillSprite);

            // The bar is centered horizontally by shifting left half its width (1200 twips) from
            // the stage center; for 800×600 the point is (6800, 6000). Both outline and fill use
            // this point so they overlap.
            Point barOrigin = new Point(ConversionContext.Current.Presentation.Width * 20 / 2 - 1200,
                ConversionContext.Current.Presentation.Height * 20 /2);
            // The caption's origin is 100 twips right of the bar's left edge and 100 below the
            // stage center, which is (6900, 6100) for an 800×600 stage.
            Point position = new Point(ConversionContext.Current.Presentation.Width * 20 / 2 - 1100,
                ConversionContext.Current.Presentation.Height * 20 / 2 + 100);

            // The outline sits at depth 2, above the fill at depth 1, so the border stays visible
            // over the fill as it grows.
            PlaceObject2 po3 = new PlaceObject2(barOutlineShape.CharacterID, 2);
            po3.Matrix = new Matrix();
            po3.Matrix.Translation = barOrigin;
            loaderSprite.Tags.Add(po3);

            PlaceObject2 po4 = new PlaceObject2(barFillSprite.CharacterID, 1);
            // This instance name is what both scripts address as this.PercentLoaded.
            po4.Name="PercentLoaded";
            po4.Matrix = new Matrix();
            po4.Matrix.Translation = barOrigin;
            loaderSprite.Tags.Add(po4);

            // Font and text get separate IDs; AddTextRecord fills the font definition as well as
            // the text records.
            DefineFont df = new DefineFont();
            df.CharacterID = (UInt16)ConversionContext.Current.GetNextID();      
                
            DefineText dt = new DefineText();
            dt.CharacterID = (UInt16)ConversionContext.Current.GetNextID();
            // The text bounds span the whole stage in twips, so the placement at depth 3 is not
            // clipped.
            dt.Bounds = new Rectangle(0, 0,
                ConversionContext.Current.Presentation.Width * 20,
                ConversionContext.Current.Presentation.Height * 20);
            dt.Matrix = new Matrix();
            dt.Matrix.Translation = position;
           
            // The GDI+ font is needed only while building the glyph records and is released by the
            // using block right after.
            using (Font f = new Font("Arial", 1024))
            {
                // The size argument is divided by the DPI reported by GetDPI, so it shrinks as the
                // reported DPI rises; the caption color comes from the conversion options.
                FontUtility.AddTextRecord(dt, df, 
                    23040/FontUtility.GetDPI(), 
                    "Loading...", ConversionContext.Current.ConversionOptions.LoadingTextColor,
                    true, f);
            }
                              
            writer.Write(df);
            writer.Write(dt);

            // Depth 3 is the highest depth in the sprite, so the caption is drawn over the bar.
            PlaceObject po5 = new PlaceObject(dt.CharacterID, 3);
            loaderSprite.Tags.Add(po5);


            // This ends frame 1, which holds only the static graphics. The script below lands in
            // frame 2, and since nothing stops the clip, its timeline repeats and the script is
            // evaluated again on every pass.
            loaderSprite.Tags.Add(new ShowFrame());

            #region Preloader
            // Actions to control sliding process            
            if (ConversionContext.Current.ConversionOptions.ExternalSlides)
            {
                // The generator emits stack bytecode. CallMethod pops the method name, the target
                // object and the argument count, then that many arguments, so each call below with
                // Push 0 just before its target is a call with no arguments.
                DoAction aciPreloader = new DoAction();
                ByteCodeGenerator bpreloader = aciPreloader.GetActionBuilder().GetByteCodeGenerator();

                // Current slide completely loaded
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                // Here this is the loader sprite and _parent is the timeline it is placed on, so
                // every path into PresentationMC starts from the loader's parent.
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "Slide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
                bpreloader.Emit(ActionCode.CallMethod);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "Slide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
                bpreloader.Emit(ActionCode.CallMethod);
                // Equals2 compares getBytesLoaded() with getBytesTotal() of SlideMC.Slide, giving
                // true once the current slide's bytes have all arrived.
                bpreloader.Emit(ActionCode.Equals2);

                // First audio buffered
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "IsAudioBuffered");
                // IsAudioBuffered() on PresentationMC is called with no arguments, and And joins
                // its result with the slide-loaded test.
                bpreloader.Emit(ActionCode.CallMethod);
                bpreloader.Emit(ActionCode.And);

                // Load second slide after first one
                if (ConversionContext.Current.ActualSlides > 2)
                {
                    // Greater pops the top value and compares the one beneath it against it, so
                    // this is _root.slideToPreload > 2. The test is emitted only when there are
                    // more than two slides; otherwise it is left out of the condition.
                    bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                    bpreloader.Emit(ActionCode.GetVariable);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "slideToPreload");
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 2);
                    bpreloader.Emit(ActionCode.Greater);
                    bpreloader.Emit(ActionCode.And);
                }

                // Slide movie must exist
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "Slide");
                bpreloader.Emit(ActionCode.GetMember);
                // SlideMC.Slide is compared with undefined and then negated. Equals2 also treats
                // null as equal to undefined, so a null Slide makes this term false.
                bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                bpreloader.Emit(ActionCode.Equals2);
                bpreloader.Emit(ActionCode.Not);
                bpreloader.Emit(ActionCode.And);
                // StoreRegister copies the combined readiness value into register 3 and leaves it
                // on the stack. The Not guards the first block, and register 3 is pushed again for
                // the second block without recomputing the long condition.
                bpreloader.Emit(ActionCode.StoreRegister, (byte)3);
                bpreloader.Emit(ActionCode.Not);

                // This block sets ready to true on both SlideMC and SlideMCNext.
                bpreloader.BeginIfBlock();
                // this._parent.PresentationMC.SlideMC.ready = true;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "ready");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
                bpreloader.Emit(ActionCode.SetMember);

                // this._parent.PresentationMC.SlideMCNext.ready = true;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMCNext");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "ready");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
                bpreloader.Emit(ActionCode.SetMember);

                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 1);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
                bpreloader.Emit(ActionCode.CallMethod);

                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 1);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
                bpreloader.Emit(ActionCode.CallMethod);
                bpreloader.EndIfBlock();

                // The guard is register 3 itself, while the first block was guarded by its
                // negation, so on each pass exactly one of the two blocks runs: either the flags
                // are set to true, or the loader is shown and the flags are set back to false.
                bpreloader.Emit(ActionCode.Push, PushType.Register, (byte)3);
                bpreloader.BeginIfBlock();

                // this._visible = true;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_visible");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
                bpreloader.Emit(ActionCode.SetMember);

                // this._parent.PresentationMC.SlideMC.ready = false;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "ready");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
                bpreloader.Emit(ActionCode.SetMember);

                // this._parent.PresentationMC.SlideMCNext.ready = false;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMCNext");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "ready");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
                bpreloader.Emit(ActionCode.SetMember);

                // First slide: progress of the slide itself
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "currentSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Greater);
                bpreloader.Emit(ActionCode.Not);

                bpreloader.BeginIfBlock();
                // this.PercentLoaded._xscale = 100 * Slide.getBytesLoaded() / Slide.getBytesTotal();
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PercentLoaded");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_xscale");
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 100);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "Slide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
                bpreloader.Emit(ActionCode.CallMethod);
                bpreloader.Emit(ActionCode.Multiply);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "SlideMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "Slide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
                bpreloader.Emit(ActionCode.CallMethod);
                // Divide pops the divisor from the top and the dividend beneath it, so the result
                // is (100 * loaded) / total.
                bpreloader.Emit(ActionCode.Divide);
                bpreloader.Emit(ActionCode.SetMember);
                bpreloader.EndIfBlock();

                // Further slides: progress of preloaded slides and audios
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "currentSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Greater);

                bpreloader.BeginIfBlock();
                // The target clip and "_xscale" are pushed now but consumed only by the SetMember
                // after the division. The percent updates in between each pop their own name and
                // value, which keeps these two entries at the bottom.
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PercentLoaded");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_xscale");

                // percent = 0;
                bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.SetVariable);

                // Check for slides preloading
                for (int iSlide=0; iSlide < 2; iSlide++)
                {
                    bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                    bpreloader.Emit(ActionCode.GetVariable);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "preloaderCache");
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "slide"+iSlide.ToString());
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                    bpreloader.Emit(ActionCode.Equals2);

                    bpreloader.BeginIfBlock();
                    // percent = percent + 100 * getBytesLoaded() / getBytesTotal();
                    bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                    bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                    bpreloader.Emit(ActionCode.GetVariable);
                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 100);
                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);

                    bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                    bpreloader.Emit(ActionCode.GetVariable);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "preloaderCache");
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "slide"+iSlide.ToString());
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
                    bpreloader.Emit(ActionCode.CallMethod);
                    bpreloader.Emit(ActionCode.Multiply);

                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                    bpreloader.Emit(ActionCode.GetVariable);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "preloaderCache");
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "slide"+iSlide.ToString());
                    bpreloader.Emit(ActionCode.GetMember);
                    bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
                    bpreloader.Emit(ActionCode.CallMethod);

                    bpreloader.Emit(ActionCode.Divide);
                    bpreloader.Emit(ActionCode.Add);
                    bpreloader.Emit(ActionCode.SetVariable);
                    bpreloader.EndIfBlock();
                }

                // Check for audios preloading
                if (ConversionContext.Current.AudioStops.Count > 0)
                {
                    // One check is emitted for each _root.audioMC_i with i from 0 to AudioStops[0]
                    // − 1; a value of zero emits none.
                    for (int i = 0; i<(int)ConversionContext.Current.AudioStops[0]; i++)
                    {
                        bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                        bpreloader.Emit(ActionCode.GetVariable);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "audioMC_" + i.ToString());
                        bpreloader.Emit(ActionCode.GetMember);
                        bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                        bpreloader.Emit(ActionCode.Equals2);

                        bpreloader.BeginIfBlock();
                        // percent = percent + 100 * getBytesLoaded() / getBytesTotal();
                        bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                        bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                        bpreloader.Emit(ActionCode.GetVariable);
                        bpreloader.Emit(ActionCode.Push, PushType.Integer, 100);
                        bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);

                        bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                        bpreloader.Emit(ActionCode.GetVariable);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "audioMC_" + i.ToString());
                        bpreloader.Emit(ActionCode.GetMember);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
                        bpreloader.Emit(ActionCode.CallMethod);
                        bpreloader.Emit(ActionCode.Multiply);

                        bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "_root");
                        bpreloader.Emit(ActionCode.GetVariable);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "audioMC_" + i.ToString());
                        bpreloader.Emit(ActionCode.GetMember);
                        bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
                        bpreloader.Emit(ActionCode.CallMethod);

                        bpreloader.Emit(ActionCode.Divide);
                        bpreloader.Emit(ActionCode.Add);
                        bpreloader.Emit(ActionCode.SetVariable);
                        bpreloader.EndIfBlock();
                    }
                }


                // Move bar depending on percent loaded
                bpreloader.Emit(ActionCode.Push, PushType.String, "percent");
                bpreloader.Emit(ActionCode.GetVariable);
                if (ConversionContext.Current.AudioStops.Count > 0)
                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 2 + (int)ConversionContext.Current.AudioStops[0]);
                else
                    bpreloader.Emit(ActionCode.Push, PushType.Integer, 2);
                bpreloader.Emit(ActionCode.Divide);
                // This SetMember consumes the PercentLoaded target and "_xscale" name pushed at
                // the start of the block.
                bpreloader.Emit(ActionCode.SetMember);

                // Closes the block guarded by currentSlide > 0.
                bpreloader.EndIfBlock();


                // Closes the block guarded by register 3.
                bpreloader.EndIfBlock();                
                // The DoAction comes after the first ShowFrame, so it belongs to frame 2 of the
                // sprite.
                loaderSprite.Tags.Add(aciPreloader);
            }
            else // All presentation in one .swf file
            {
                // In single-file mode, destinationSlide is read from the loader sprite itself, and
                // loading is measured in frames and bytes of the parent timeline.
                DoAction aciPreloader = new DoAction();
                ByteCodeGenerator bpreloader = aciPreloader.GetActionBuilder().GetByteCodeGenerator();
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                // The outer block is guarded by comparing destinationSlide with undefined.
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                bpreloader.Emit(ActionCode.Equals2);

                bpreloader.BeginIfBlock();

                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                // The two Decrements give _framesLoaded − 2, so the test is destinationSlide >
                // framesLoaded − 2. With 10 frames loaded the threshold is 8: slide 8 gives false
                // and slide 9 gives true.
                bpreloader.Emit(ActionCode.Push, PushType.String, "_framesLoaded");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Decrement);
                bpreloader.Emit(ActionCode.Decrement);
                bpreloader.Emit(ActionCode.Greater);

                bpreloader.BeginIfBlock();

                // this._parent.PresentationMC.GotoSlideWithTransition(this.destinationSlide);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 1);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PresentationMC");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "GotoSlideWithTransition");
                bpreloader.Emit(ActionCode.CallMethod);

                // this.destinationSlide = undefined;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                bpreloader.Emit(ActionCode.SetMember);

                // this._visible = false;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_visible");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
                bpreloader.Emit(ActionCode.SetMember);

                bpreloader.EndIfBlock();
                bpreloader.EndIfBlock();

                // Show loader while destination slide is not loaded
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.Undefined);
                bpreloader.Emit(ActionCode.Equals2);
                bpreloader.Emit(ActionCode.Not);

                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "destinationSlide");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_framesLoaded");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Decrement);
                bpreloader.Emit(ActionCode.Decrement);
                bpreloader.Emit(ActionCode.Greater);
                bpreloader.Emit(ActionCode.And);
                bpreloader.Emit(ActionCode.Not);

                bpreloader.BeginIfBlock();

                // this._visible = true;
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_visible");
                bpreloader.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
                bpreloader.Emit(ActionCode.SetMember);

                bpreloader.EndIfBlock();

                // this.PercentLoaded._xscale = 100 * this._parent.getBytesLoaded() / this._parent.getBytesTotal();
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "PercentLoaded");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_xscale");
                bpreloader.Emit(ActionCode.Push, PushType.Integer, 100);

                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
                bpreloader.Emit(ActionCode.CallMethod);
                bpreloader.Emit(ActionCode.Multiply);

                bpreloader.Emit(ActionCode.Push, PushType.Integer, 0);
                bpreloader.Emit(ActionCode.Push, PushType.String, "this");
                bpreloader.Emit(ActionCode.GetVariable);
                bpreloader.Emit(ActionCode.Push, PushType.String, "_parent");
                bpreloader.Emit(ActionCode.GetMember);
                bpreloader.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
                bpreloader.Emit(ActionCode.CallMethod);

                bpreloader.Emit(ActionCode.Divide);
                bpreloader.Emit(ActionCode.SetMember);
                // Like the external-slides script, this DoAction is added after the first
                // ShowFrame, in frame 2.
                loaderSprite.Tags.Add(aciPreloader);
            }
            #endregion
        
            // The second ShowFrame closes frame 2, so the sprite has two frames: the graphics,
            // then the script.
            loaderSprite.Tags.Add(new ShowFrame());
           
            //Writing SpriteDefinition into file and place it on this spot  
            writer.Write(loaderSprite);
            // HasCharacterID makes this tag place a new instance of the loader sprite rather than
            // change whatever sits at that depth. Depth 32000 puts it above content placed at
            // lower depths, under the name LoadingMC.
            PlaceObject2 po = new PlaceObject2();
            po.HasCharacterID = true;
            po.CharacterID = loaderSprite.CharacterID;
            po.Name = "LoadingMC";
            po.Depth = 32000;
            writer.Write(po);
        }
    }
}
