/*
 * Turns one slide shape that holds external media into a SWF movie clip and records where it goes
 * on the slide. ProcessMediaOther writes every shape and sprite definition to the shared
 * BitStreamWriter before the outer sprite that places them, because a SWF character must be
 * defined before it is placed. The outer sprite gets a centred red mask, a progress bar for
 * non-.swf media, and two frames of action bytecode. Frame one creates a child clip and loads the
 * file from _root.MediaRoot. Frame two polls load progress and, once the media is ready, starts,
 * sizes and centres the clip. The caller's ids, depths and rects lists each gain one entry per
 * call.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Xml.XPath;
    using Rendalio.SwfSource;
    using Rendalio.SwfSource.Tags;
    using Rendalio.SwfSource.Tags.Actions;
    using Rendalio.SwfSource.Tags.Display;
    using Rendalio.SwfSource.Tags.Fonts;
    using Rendalio.SwfSource.Tags.Movie;
    using Rendalio.SwfSource.Tags.Shapes;

    public partial class PptXmlConverter : IPptXmlConverter
    {
        /// <summary>
        /// Sizes in shape.Bounds are in pixels and are multiplied by 20 to get SWF twips, so half a
        /// side in twips is Width * 10; a 400 pixel wide shape spans -4000 to +4000 twips around
        /// the sprite's origin. A MediaSourceFilename ending in lowercase ".swf" is treated as a
        /// Flash clip. Anything else, including ".SWF", is treated as video and gets a progress bar
        /// and a load-percentage threshold.
        /// </summary>
        private static void ProcessMediaOther(BitStreamWriter writer, ShapeInfo shape, ushort currentDepth, ArrayList rects, ArrayList ids, ArrayList depths, ICharacter[] defShapes, string mediaFilename)
        {
            DefineSprite mediaSprite = new DefineSprite();
            mediaSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
            // The directory is dropped, and the bare file name is stored against the outer
            // sprite's ID in ExternalContent. At playback the same name is appended to
            // _root.MediaRoot, so the file must be reachable under that root.
            string name = Path.GetFileName(mediaFilename);
            ConversionContext.Current.ExternalContent[mediaSprite.CharacterID] = name;
            // doAction will hold frame one's load script; its bytecode is emitted further down and
            // it is added to the sprite after the display tags for that frame.
            DoAction doAction = new DoAction();
            DefineShape3 maskShape = new DefineShape3();
            maskShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
            maskShape.Shape = new ShapeWithStyle();
            maskShape.Shape.FillStyles.Add(new SolidFillStyle(Color.Red));
            // Red filled rectangle centred on the origin: it starts at minus half the size and
            // traces four full-length edges back to the start. Example: 400 by 300 pixels starts
            // at (-4000, -3000) and draws 8000 across, 6000 down, 8000 back and 6000 up.
            maskShape.Shape.Records.Add(new ShapeRecordChange(new Point((-shape.Bounds.Width * 10), (-shape.Bounds.Height * 10)), maskShape.Shape.FillStyles[0]));
            maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size((shape.Bounds.Width * 20), 0)));
            maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, (shape.Bounds.Height * 20))));
            maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size((-shape.Bounds.Width * 20), 0)));
            maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, (-shape.Bounds.Height * 20))));
            writer.Write(maskShape);
            // The mask sits at depth 0 with ClipDepth 1, so under SWF clipping it masks only depth
            // 1. That is the depth at which frame one's script creates the container clip, while
            // the loading bar at depth 3 stays unmasked.
            PlaceObject2 maskPlacement = new PlaceObject2();
            maskPlacement.Depth = 0;
            maskPlacement.HasCharacterID = true;
            maskPlacement.HasClipDepth = true;
            maskPlacement.CharacterID = maskShape.CharacterID;
            maskPlacement.ClipDepth = 1;
            // These stay null for .swf media, for which no progress bar is built.
            DefineSprite loadingBarSprite = null;
            LineStyle style = null;
            DefineShape3 barOutlineShape = null;
            SolidFillStyle fillStyle = null;
            DefineShape3 barFillShape = null;
            DefineSprite barFillSprite = null;
            PlaceObject2 barFillPlacement = null;
            PlaceObject2 barOutlinePlacement = null;
            PlaceObject2 percentLoadedPlacement = null;
            PlaceObject2 loadingAnimPlacement = null;
            // EndsWith is case sensitive, so only a lowercase ".swf" skips the progress bar.
            if (!shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
            {
                loadingBarSprite = new DefineSprite();
                loadingBarSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                // Progress bar outline: a 20 twip (one pixel) black line around a strip 300 twips
                // (15 pixels) high along the bottom edge of the shape, with no fill. Example: a
                // height of 300 pixels puts the strip from y 5700 to 6000 twips.
                style = new LineStyle(20, Color.Black);
                barOutlineShape = new DefineShape3();
                barOutlineShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                barOutlineShape.Shape.LineStyles.Add(style);
                barOutlineShape.Shape.Records.Add(new ShapeRecordChange(new Point(0, ((shape.Bounds.Height * 20) - 300)), null, style));
                barOutlineShape.Shape.Records.Add(new ShapeRecordStraight(new Size((shape.Bounds.Width * 20), 0)));
                barOutlineShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, 300)));
                barOutlineShape.Shape.Records.Add(new ShapeRecordStraight(new Size((-shape.Bounds.Width * 20), 0)));
                barOutlineShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -300)));
                writer.Write(barOutlineShape);
                // The same strip filled SteelBlue with no outline becomes the bar whose horizontal
                // scale shows progress. The strip starts at x 0, so scaling on x grows it from its
                // left edge.
                fillStyle = new SolidFillStyle(Color.SteelBlue);
                barFillShape = new DefineShape3();
                barFillShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                barFillShape.Shape.FillStyles.Add(fillStyle);
                barFillShape.Shape.Records.Add(new ShapeRecordChange(new Point(0, ((shape.Bounds.Height * 20) - 300)), fillStyle));
                barFillShape.Shape.Records.Add(new ShapeRecordStraight(new Size((shape.Bounds.Width * 20), 0)));
                barFillShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, 300)));
                barFillShape.Shape.Records.Add(new ShapeRecordStraight(new Size((-shape.Bounds.Width * 20), 0)));
                barFillShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -300)));
                writer.Write(barFillShape);
                // The fill is wrapped in its own sprite so the script can reach it by instance
                // name and change its _xscale.
                barFillSprite = new DefineSprite();
                barFillSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                barFillPlacement = new PlaceObject2(barFillShape.CharacterID, 0);
                barFillSprite.Tags.Add(barFillPlacement);
                writer.Write(barFillSprite);
                // The outline sits at depth 2, above the fill at depth 1, so the border stays
                // visible over the growing bar. Both are shifted by minus half the shape size so
                // the strip, drawn from (0,0), lines up with the centred mask.
                barOutlinePlacement = new PlaceObject2(barOutlineShape.CharacterID, 2);
                barOutlinePlacement.Matrix = new Matrix();
                barOutlinePlacement.Matrix.Translation = new Point((-shape.Bounds.Width * 10), (-shape.Bounds.Height * 10));
                loadingBarSprite.Tags.Add(barOutlinePlacement);
                percentLoadedPlacement = new PlaceObject2(barFillSprite.CharacterID, 1);
                percentLoadedPlacement.Name = "percentLoaded";
                percentLoadedPlacement.Matrix = new Matrix();
                percentLoadedPlacement.Matrix.Translation = new Point((-shape.Bounds.Width * 10), (-shape.Bounds.Height * 10));
                loadingBarSprite.Tags.Add(percentLoadedPlacement);
                writer.Write(loadingBarSprite);
                // The whole bar is placed in the outer sprite at depth 3 as loadingAnim, the name
                // that frame two's script uses to show, hide and scale it.
                loadingAnimPlacement = new PlaceObject2();
                loadingAnimPlacement.Depth = 3;
                loadingAnimPlacement.HasCharacterID = true;
                loadingAnimPlacement.CharacterID = loadingBarSprite.CharacterID;
                loadingAnimPlacement.Name = "loadingAnim";
                mediaSprite.Tags.Add(loadingAnimPlacement);
            }
            // The mask is added after the bar, but depth, not tag order, decides stacking.
            mediaSprite.Tags.Add(maskPlacement);
            // Frame one: if this.container does not exist yet, create an empty clip named
            // container at depth 1 and call its loadMovie with _root.MediaRoot joined to the file
            // name. As used throughout, BeginIfBlock enters its block when the value on the stack
            // is false. Here null == container is negated, so the block runs only while container
            // is null. That guard stops the load from repeating when the looping sprite comes back
            // to frame one.
            ByteCodeGenerator byteCodeGenerator = doAction.GetActionBuilder().GetByteCodeGenerator();
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Null });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Equals2);
            byteCodeGenerator.Emit(ActionCode.Not);
            byteCodeGenerator.BeginIfBlock();
            // A method call pushes its arguments last to first, then the argument count, the
            // object and the method name; here that forms createEmptyMovieClip("container", 1).
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 2 });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "createEmptyMovieClip" });
            byteCodeGenerator.Emit(ActionCode.CallMethod);
            byteCodeGenerator.Emit(ActionCode.Pop);
            // StringAdd joins MediaRoot and the file name into the single argument that loadMovie
            // receives.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_root" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "MediaRoot" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, name });
            byteCodeGenerator.Emit(ActionCode.StringAdd);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loadMovie" });
            byteCodeGenerator.Emit(ActionCode.CallMethod);
            byteCodeGenerator.Emit(ActionCode.Pop);
            byteCodeGenerator.EndIfBlock();
            // Frame two runs each time the looping sprite reaches it. It checks whether the loaded
            // media is ready and, if so, starts, sizes and positions it once. For video that is
            // not ready, it updates the progress bar instead. The first test is null == container,
            // so the following code is entered only once container exists.
            DoAction action2 = new DoAction();
            byteCodeGenerator = action2.GetActionBuilder().GetByteCodeGenerator();
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Null });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Equals2);
            byteCodeGenerator.BeginIfBlock();
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            // _framesLoaded > 1 means at least two frames of the loaded content have arrived;
            // Greater compares the second value on the stack against the top one.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_framesLoaded" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            if (shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
            {
                // For .swf media, ready means more than one frame loaded and scaled not yet set to
                // 1.
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
                byteCodeGenerator.Emit(ActionCode.Greater);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "scaled" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
                byteCodeGenerator.Emit(ActionCode.Equals2);
                byteCodeGenerator.Emit(ActionCode.Not);
                byteCodeGenerator.Emit(ActionCode.And);
            }
            else
            {
                // For video, ready also needs VideoLoadPercent < 100 * getBytesLoaded() /
                // getBytesTotal(), with the values pushed so that Multiply, Divide and Less
                // combine them in that order. Example: a threshold of 30 with 400 of 1000 bytes
                // gives 40, so 30 < 40 is true; at 250 bytes it gives 25 and the test fails.
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
                byteCodeGenerator.Emit(ActionCode.Greater);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, ConversionContext.Current.ConversionOptions.VideoLoadPercent });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 100 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 0 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "getBytesLoaded" });
                byteCodeGenerator.Emit(ActionCode.CallMethod);
                byteCodeGenerator.Emit(ActionCode.Multiply);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 0 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "getBytesTotal" });
                byteCodeGenerator.Emit(ActionCode.CallMethod);
                byteCodeGenerator.Emit(ActionCode.Divide);
                byteCodeGenerator.Emit(ActionCode.Less);
                byteCodeGenerator.Emit(ActionCode.And);
            }
            // StoreRegister copies the ready test into register 3 and leaves it on the stack. The
            // video progress branch below reads register 3.
            byteCodeGenerator.Emit(ActionCode.StoreRegister, (byte) 3);
            // Video is started only while its clip is still on frame 1.
            if (!shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
            {
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_currentFrame" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
                byteCodeGenerator.Emit(ActionCode.Equals2);
                byteCodeGenerator.Emit(ActionCode.And);
            }
            // The test is combined with "loaded is not true" and then negated. So the start block
            // runs once: when ready, on frame 1 for video, and not yet loaded.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loaded" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 1 });
            byteCodeGenerator.Emit(ActionCode.Equals2);
            byteCodeGenerator.Emit(ActionCode.Not);
            byteCodeGenerator.Emit(ActionCode.And);
            byteCodeGenerator.Emit(ActionCode.Not);
            byteCodeGenerator.BeginIfBlock();
            // The container jumps to "start" and plays. Then loaded = true keeps this block from
            // running again on later passes through frame two.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "start" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "gotoAndPlay" });
            byteCodeGenerator.Emit(ActionCode.CallMethod);
            byteCodeGenerator.Emit(ActionCode.Pop);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loaded" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 1 });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_width" });
            // The target sizes are the shape's width and height, pushed as literals in pixels,
            // the unit of _width and _height.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, shape.Bounds.Width });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_height" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, shape.Bounds.Height });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_x" });
            // Setting _x and _y to minus half the shape size puts the clip's top-left corner on
            // the mask's top-left corner. Integer division rounds toward zero, so a width of 401
            // pixels gives -200.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, -shape.Bounds.Width / 2 });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_y" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, -shape.Bounds.Height / 2 });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            // Setting scaled = 1 makes the .swf ready test false from then on, and loadingAnim is
            // hidden because loading is over.
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "scaled" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            byteCodeGenerator.Emit(ActionCode.GetVariable);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loadingAnim" });
            byteCodeGenerator.Emit(ActionCode.GetMember);
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_visible" });
            byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 0 });
            byteCodeGenerator.Emit(ActionCode.SetMember);
            byteCodeGenerator.EndIfBlock();
            // Video only: while register 3 is false, meaning the media is not ready, loadingAnim
            // is shown and the bar's _xscale tracks the loaded percentage against the threshold.
            if (!shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
            {
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Register, (byte) 3 });
                byteCodeGenerator.BeginIfBlock();
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loadingAnim" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_visible" });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 1 });
                byteCodeGenerator.Emit(ActionCode.SetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "loadingAnim" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "percentLoaded" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                // _xscale = (100 * loaded / total) * 100 / VideoLoadPercent, so the bar is full
                // when the threshold is reached. Example: a threshold of 30 with 15 percent loaded
                // gives 50, a half-full bar.
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "_xscale" });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 100 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 0 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "getBytesLoaded" });
                byteCodeGenerator.Emit(ActionCode.CallMethod);
                byteCodeGenerator.Emit(ActionCode.Multiply);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 0 });
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
                byteCodeGenerator.Emit(ActionCode.GetVariable);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
                byteCodeGenerator.Emit(ActionCode.GetMember);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.String, "getBytesTotal" });
                byteCodeGenerator.Emit(ActionCode.CallMethod);
                byteCodeGenerator.Emit(ActionCode.Divide);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 100 });
                byteCodeGenerator.Emit(ActionCode.Multiply);
                byteCodeGenerator.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, ConversionContext.Current.ConversionOptions.VideoLoadPercent });
                byteCodeGenerator.Emit(ActionCode.Divide);
                byteCodeGenerator.Emit(ActionCode.SetMember);
                byteCodeGenerator.EndIfBlock();
            }
            // Frame one now holds, in order: loadingAnim (video only), the mask, the load script
            // and the function definition.
            mediaSprite.Tags.Add(doAction);
            // Defines SubAnimationDone with no parameters on the outer sprite. If this.looped is
            // true, it sends the container back to "start" and plays it; otherwise it stops the
            // container. Both tests compare looped with true, so a looped that was never set
            // counts as not true.
            DoAction action3 = new DoAction();
            ActionBuilder actionBuilder = action3.GetActionBuilder();
            string functionName = "SubAnimationDone";
            string[] args = new string[0];
            ByteCodeGenerator actions = actionBuilder.DefineFunction(functionName, args).GetByteCodeGenerator();
            // looped == true is negated, so with BeginIfBlock entering on false this block runs
            // when looped is true.
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            actions.Emit(ActionCode.GetVariable);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "looped" });
            actions.Emit(ActionCode.GetMember);
            actions.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 1 });
            actions.Emit(ActionCode.Equals2);
            actions.Emit(ActionCode.Not);
            actions.BeginIfBlock();
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "start" });
            actions.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 1 });
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            actions.Emit(ActionCode.GetVariable);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            actions.Emit(ActionCode.GetMember);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "gotoAndPlay" });
            actions.Emit(ActionCode.CallMethod);
            actions.Emit(ActionCode.Pop);
            actions.EndIfBlock();
            // This comparison is not negated, so the block runs when looped is not true.
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            actions.Emit(ActionCode.GetVariable);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "looped" });
            actions.Emit(ActionCode.GetMember);
            actions.Emit(ActionCode.Push, new object[] { PushType.Boolean, (byte) 1 });
            actions.Emit(ActionCode.Equals2);
            actions.BeginIfBlock();
            actions.Emit(ActionCode.Push, new object[] { PushType.IntLiteral, 0 });
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "this" });
            actions.Emit(ActionCode.GetVariable);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "container" });
            actions.Emit(ActionCode.GetMember);
            actions.Emit(ActionCode.Push, new object[] { PushType.String, "stop" });
            actions.Emit(ActionCode.CallMethod);
            actions.Emit(ActionCode.Pop);
            actions.EndIfBlock();
            mediaSprite.Tags.Add(action3);
            // Two ShowFrame tags make a two-frame sprite with no stop action, so it loops. Frame
            // one's guarded load does nothing once container exists, and frame two's checks repeat
            // on each cycle.
            mediaSprite.Tags.Add(new ShowFrame());
            mediaSprite.Tags.Add(action2);
            mediaSprite.Tags.Add(new ShowFrame());
            // The outer sprite is written last, after every character it places.
            writer.Write(mediaSprite);
            // ids, depths and rects grow together, so one index refers to this sprite's ID, depth
            // and bounds.
            ids.Add(mediaSprite.CharacterID);
            // The depth is currentDepth plus twice defShapes.Length; with currentDepth 5 and three
            // entries it is 11. The ushort cast wraps any result above 65535.
            depths.Add((ushort)(currentDepth + (defShapes.Length * 2)));
            // The bounds are in twips from the origin; a 400 by 300 pixel shape gives 8000 by
            // 6000.
            rects.Add(new Rectangle(0, 0, shape.Bounds.Width * 20, shape.Bounds.Height * 20));
        }
    }
}
