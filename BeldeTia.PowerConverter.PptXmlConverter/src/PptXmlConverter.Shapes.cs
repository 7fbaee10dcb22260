/*
 * Converts one slide shape into SWF definition tags and placements, and reports which characters
 * it placed, at which depths and with which bounds. WriteShape takes a running depth and returns
 * the next free one. A group shape calls it again for each of its children, which follow the group
 * in the slide's shape list, and draws them into a nested sprite. Every character tag is written
 * to the stream before any placement that refers to it. The ids, depths and bounds lists stay
 * parallel, one entry per placement, and are stored in ConversionContext.Current under the shape.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Buttons;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Shapes;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
public partial class PptXmlConverter : IPptXmlConverter
{
/// <summary>
/// Returns the depth after the last one used. skipSpecialShapes drops non-group special shapes, and
/// posTopLeft shifts placements by half the shape's size. initiallyVisible is passed to
/// GetRestingPlacement. grouping marks a call made for a group's
/// child, and parentSprite, when set, receives that child's hyperlink buttons instead of sprite.
/// </summary>
private ushort WriteShape(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, XmlDocument data, ushort currentDepth, out ushort[] idsOut, out ushort[] depthsOut, bool skipSpecialShapes, bool posTopLeft, bool initiallyVisible, bool grouping, DefineSprite parentSprite)
{
// Entry n of bounds, ids and depths describes the same placement; these lists become the arrays
// returned and stored in the context.
ArrayList bounds = new ArrayList();
ArrayList ids = new ArrayList();
ArrayList depths = new ArrayList();

if (shape.SpecialShapeType == SpecialShapeType.Group)
{
DefineSprite groupSprite = new DefineSprite();
// Two nested sprites: the inner one holds the children at slide positions, and the outer one
// re-centres the inner so the group's centre sits at the outer sprite's origin.
groupSprite.CharacterID = (ushort) ConversionContext.Current.GetNextID();
DefineSprite oldGroupSprite = new DefineSprite();
oldGroupSprite.CharacterID = (ushort) ConversionContext.Current.GetNextID();
// c is the running depth inside the inner sprite; children start at the group's own depth, and c
// is never passed back out.
ushort c = currentDepth;

int i;
// Children are the shapes right after the group whose GroupName equals the group's Name, and the
// scan stops at the first shape that is not one. The first child's bounds replace the group's
// bounds and later ones are unioned in, so a group with no children keeps its own bounds.
for (i = shape.Slide.Shapes.IndexOf(shape) + 1; i < shape.Slide.Shapes.Count && ((ShapeInfo) shape.Slide.Shapes[i]).GroupName == shape.Name; i++)
{
if (i == shape.Slide.Shapes.IndexOf(shape) + 1)
{
	shape.Bounds = ((ShapeInfo) shape.Slide.Shapes[i]).Bounds;
}
else
{
	shape.Bounds = Rectangle.Union(shape.Bounds, ((ShapeInfo) shape.Slide.Shapes[i]).Bounds);
}
}

// Each child is written with grouping true so it is not skipped, full visibility and no top-left
// shift. This sprite is passed as parentSprite, so child hyperlink buttons land beside the group
// rather than inside it.
for (i = shape.Slide.Shapes.IndexOf(shape) + 1; i < shape.Slide.Shapes.Count && ((ShapeInfo) shape.Slide.Shapes[i]).GroupName == shape.Name; i++)
{
ShapeInfo childShape = (ShapeInfo) shape.Slide.Shapes[i];

ushort[] childIds, childDepths;
c = this.WriteShape(writer, oldGroupSprite, childShape, data, c, out childIds, out childDepths, skipSpecialShapes, false, true, true, sprite);
}

// The inner sprite gets its single frame and is written before the outer sprite, whose placement
// refers to its character ID.
oldGroupSprite.Tags.Add(new ShowFrame());
writer.Write(oldGroupSprite);

PlaceObject2 oldGroupPlacement = new PlaceObject2();
oldGroupPlacement.HasCharacterID = true;
oldGroupPlacement.Depth = 0;
oldGroupPlacement.CharacterID = oldGroupSprite.CharacterID;
oldGroupPlacement.Move = false;
oldGroupPlacement.Matrix = new Matrix();
// Bounds are in pixels: times 20 gives twips and times 10 gives half the size in twips. For Left
// 100, Top 50, Width 40 and Height 20 this gives (-2400, -1200), which moves the group's centre to
// the origin.
oldGroupPlacement.Matrix.Translation = new Point(-shape.Bounds.Left * 20 - shape.Bounds.Width * 10, -shape.Bounds.Top * 20 - shape.Bounds.Height * 10);
groupSprite.Tags.Add(oldGroupPlacement);
groupSprite.Tags.Add(new ShowFrame());

writer.Write(groupSprite);

// The recorded bounds are centred on the origin to match that shift; for the same 40 by 20 group
// they are (-400, -200, 800, 400).
bounds.Add(new Rectangle(
-shape.Bounds.Width * 10,
-shape.Bounds.Height * 10,
shape.Bounds.Width * 20,
shape.Bounds.Height * 20));

ids.Add(groupSprite.CharacterID);
depths.Add(currentDepth);
idsOut = (ushort[]) ids.ToArray(typeof(ushort));
depthsOut = (ushort[]) depths.ToArray(typeof(ushort));

PlaceObject2 groupPlacement = new PlaceObject2();
groupPlacement.HasCharacterID = true;
groupPlacement.Depth = currentDepth;
groupPlacement.CharacterID = groupSprite.CharacterID;
groupPlacement.Matrix = new Matrix();
// Translating the outer sprite by the group's centre, (2400, 1200) in the example, puts the
// children back at their slide positions.
groupPlacement.Matrix.Translation = new Point(
shape.Bounds.Left * 20 + shape.Bounds.Width * 10,
shape.Bounds.Top * 20 + shape.Bounds.Height * 10);

// A group takes the fill transparency as alpha, as a single shape does, and RGB stays at 255 so
// colours are unchanged. Hiding a group until its entrance is left to the timeline.
groupPlacement.ColorTransform = new ColorTransformWithAlpha();
(groupPlacement.ColorTransform as ColorTransformWithAlpha).Multiply = TransformColor.FromArgb(shape.FillInfo.Transparency, 255, 255, 255);

sprite.Tags.Add(groupPlacement);

// The group fills a single depth on the outer sprite but still advances the depth by two, like one
// placed character.
currentDepth += 2;

ConversionContext.Current.ShapeIDs[shape] = idsOut;
ConversionContext.Current.Depths[shape] = depthsOut;
ConversionContext.Current.Bounds[shape] = (Rectangle[]) bounds.ToArray(typeof(Rectangle));

return currentDepth;
}
else if (shape.SpecialShapeType != SpecialShapeType.None && skipSpecialShapes == true ||
shape.GroupName != null && grouping == false)
{
idsOut = (ushort[]) ids.ToArray(typeof(ushort));
depthsOut = (ushort[]) depths.ToArray(typeof(ushort));

ConversionContext.Current.ShapeIDs[shape] = idsOut;
ConversionContext.Current.Depths[shape] = depthsOut;
ConversionContext.Current.Bounds[shape] = (Rectangle[]) bounds.ToArray(typeof(Rectangle));

return currentDepth;
}

Rectangle[] shapeBounds;
ICharacter[] shapes;

// shapeBounds[i] is the rectangle of shapes[i]; it is used for hit areas and for the recorded
// bounds.
shape.GetShapes(writer, out shapes, out shapeBounds);

bool hasMedia = false;
if (shape.MediaInfo != null)
{
hasMedia = true;

// ProcessMedia receives the three lists and the characters, and returns the depth to continue
// from.
if (shape.MediaInfo.MediaCaptureType != MediaCaptureType.None)
{
currentDepth = ProcessMedia(writer, sprite, shape, currentDepth, bounds, ids, depths, shapes);
}
}

// With no characters nothing is placed, but the depth still advances by two further down.
if (shapes != null &&
shapes.Length > 0)
{
for (int i = 0; i < shapes.Length; i++)
{
ICharacter ch = shapes[i];

// The definition tag goes out before its placement is added to the sprite.
writer.Write((TagBase) ch);

// place the block
PlaceObject2 pl = shape.GetRestingPlacement(
ConversionContext.Current.PrerotatedShapes[ch.CharacterID] == null,
initiallyVisible);
// The resting placement's first argument is true only for characters without a PrerotatedShapes
// entry; depth, id and alpha are then filled in here.
pl.Depth = currentDepth;
pl.HasCharacterID = true;
pl.CharacterID = ch.CharacterID;

// set up the alpha for fading
pl.ColorTransform = new ColorTransformWithAlpha();

// Characters listed in TextGroupMappings are drawn fully opaque; all others take the fill
// transparency, capped at 255, as alpha.
if (ConversionContext.Current.TextGroupMappings[ch.CharacterID] == null)
{
(pl.ColorTransform as ColorTransformWithAlpha).Multiply = TransformColor.FromArgb(Math.Min(255, shape.FillInfo.Transparency), 255, 255, 255);
}
else
{
(pl.ColorTransform as ColorTransformWithAlpha).Multiply = TransformColor.FromArgb(255, 255, 255, 255);
// Text keeps its reading direction, as AnimateSlide leaves text pieces unflipped: mirroring the
// resting placement again undoes its flip.
shape.Mirror(pl.Matrix);
}

// A clickable sound area is added only for media shapes whose mouse-click action code is 12 and
// that have a destination file.
if (hasMedia == true && shape.ActionSettings != null &&
shape.ActionSettings.MouseClick != null &&
shape.ActionSettings.MouseClick.Action == 12 &&
shape.MediaInfo.MediaDestinationFilename != null)
{
// This fill never shows, because the rectangle is the button's hit-test state only. The rectangle
// starts at the top-left corner and runs right, down, left and up, which closes the outline.
SolidFillStyle invFill = new SolidFillStyle(Color.Blue);

DefineButton invButton = new DefineButton();
invButton.CharacterID = (ushort) ConversionContext.Current.GetNextID();

DefineShape3 invShape = new DefineShape3();
invShape.CharacterID = (ushort) ConversionContext.Current.GetNextID();
invShape.Shape.FillStyles.Add(invFill);
invShape.Shape.Records.Add(new ShapeRecordChange(new Point(shapeBounds[i].Left, shapeBounds[i].Top), invFill));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(shapeBounds[i].Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, shapeBounds[i].Height)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(-shapeBounds[i].Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -shapeBounds[i].Height)));
writer.Write(invShape);

ButtonRecord invBR = new ButtonRecord();
invBR.CharacterID = invShape.CharacterID;
invBR.Matrix = new Matrix();
invBR.States = ButtonStates.HitTest;

// The clip name is the destination file name, lowercased and with .mp3 replaced by .swf, so
// C:\Media\Clip.MP3 becomes clip.swf.
string fileName = System.IO.Path.GetFileName(
System.IO.Path.GetFileName(
shape.MediaInfo.MediaDestinationFilename.ToLower().Replace(
".mp3", ".swf")));

DoAction playDA = new DoAction();
ByteCodeGenerator playBCG = playDA.GetActionBuilder().GetByteCodeGenerator();

// The script runs _root.createEmptyMovieClip("soundEffect", id), using the hit shape's character
// ID as the depth, and then _root.soundEffect.loadMovie(_root.MediaRoot + name). Arguments are
// pushed last first, followed by their count, the object and the method name, and each Pop
// discards a call's result.
playBCG.Emit(ActionCode.Push, PushType.Integer, (int) invShape.CharacterID);
playBCG.Emit(ActionCode.Push, PushType.Str, "soundEffect");
playBCG.Emit(ActionCode.Push, PushType.Integer, 2);
playBCG.Emit(ActionCode.Push, PushType.Str, "_root");
playBCG.Emit(ActionCode.GetVariable);
playBCG.Emit(ActionCode.Push, PushType.Str, "createEmptyMovieClip");
playBCG.Emit(ActionCode.CallMethod);
playBCG.Emit(ActionCode.Pop);
playBCG.Emit(ActionCode.Push, PushType.Str, "_root");
playBCG.Emit(ActionCode.GetVariable);
playBCG.Emit(ActionCode.Push, PushType.Str, "MediaRoot");
playBCG.Emit(ActionCode.GetMember);
playBCG.Emit(ActionCode.Push, PushType.Str, System.IO.Path.GetFileName(fileName));
playBCG.Emit(ActionCode.StringAdd);
playBCG.Emit(ActionCode.Push, PushType.Integer, 1);
playBCG.Emit(ActionCode.Push, PushType.Str, "_root");
playBCG.Emit(ActionCode.GetVariable);
playBCG.Emit(ActionCode.Push, PushType.Str, "soundEffect");
playBCG.Emit(ActionCode.GetMember);
playBCG.Emit(ActionCode.Push, PushType.Str, "loadMovie");
playBCG.Emit(ActionCode.CallMethod);
playBCG.Emit(ActionCode.Pop);

// The generated records move into the button's own action list, so they run when the button is
// released.
foreach (ActionRecord record in playDA.Actions)
{
invButton.Actions.Add(record);
}

invButton.Records.Add(invBR);

writer.Write(invButton);

// place the invisible button
PlaceObject2 invPlacement = shape.GetRestingPlacement(false);
// Sound buttons sit 25000 above the shape's depth, which puts them above both the shape and the
// hyperlink offset of 10000.
invPlacement.Depth = (ushort) (currentDepth + 25000);
invPlacement.HasCharacterID = true;
invPlacement.CharacterID = invButton.CharacterID;
sprite.Tags.Add(invPlacement);
ids.Add(invButton.CharacterID);
depths.Add(invPlacement.Depth);
bounds.Add(shapeBounds[i]);

if (ConversionContext.Current.ConversionOptions.EmbedAudio == false)
{
// Without embedded audio, AudioIndex is set to the current number of AudioFiles entries, which is
// the index the next appended file would take.
shape.AudioIndex = ConversionContext.Current.AudioFiles.Count;
}

}

if (ConversionContext.Current.Hyperlinks[ch.CharacterID] != null)
{
// As with the blue fill above, this red fill is used only for the invisible hit area.
SolidFillStyle invFill = new SolidFillStyle(Color.Red);

DefineButton invButton = new DefineButton();
invButton.CharacterID = (ushort) ConversionContext.Current.GetNextID();

ActionHyperlink hyperlink = ConversionContext.Current.Hyperlinks[ch.CharacterID] as 
ActionHyperlink;

// An empty Address means an internal link. SubAddress is split on commas and args[2] selects the
// action; with two or fewer parts, the button gets no actions.
if (hyperlink.Address == "" || hyperlink.Address == null)
{
string[] args = hyperlink.SubAddress.Split(',');
if (args.Length > 2)
{
// Every action is wrapped in a test of the lowest bit of _root.OLPOptions, emitted as
// not((OLPOptions & 1) == 0), so the link does nothing while that bit is clear.
if (args[2].StartsWith("PREV"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.PreviousSlide();
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "PreviousSlide");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("NEXTSEQUENCE"))
{
// This branch must stay ahead of the NEXT test, because StartsWith("NEXT") also matches
// NEXTSEQUENCE.
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent.NextSequence();
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
// NextSequence and TogglePause are called one level up, on this._parent, while slide moves and
// Play are called two levels up.
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "NextSequence");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("NEXT"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.NextSlide();
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "NextSlide");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("FIRST"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.GotoSlide(0);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "GotoSlide");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("LAST"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.GotoSlide(_root.__SlideCount - 1);
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "__SlideCount");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Decrement);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "GotoSlide");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("PAUSE"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent.TogglePause();
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "TogglePause");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else if (args[2].StartsWith("PLAY"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.Play()
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "Play");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
else
{
// If args[1] is not a number, Convert throws before anything is emitted. The catch then leaves the
// button without actions, although the button is still drawn and placed.
try
{
// The fallback target is the number in args[1]. A converted slide whose ID text equals args[0], or
// whose Name equals args[2], overrides it with its 1-based position among the converted slides,
// and the last match wins. For "257,3,Title", where converted slide 4 has ID 257, slideId becomes
// 5 and GotoSlide(4) is emitted.
int slideId = Convert.ToInt32(args[1]);

for (int z = 0; z < ConversionContext.Current.ActualSlides; z++)
{
SlideInfo converted = (SlideInfo)ConversionContext.Current.ConvertedSlides[z];
if (converted.ID.ToString() == args[0])
slideId = z + 1;

if (converted.Name == args[2])
slideId = z + 1;
}

ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
// CODE: this._parent._parent.GotoSlide(slideId - 1);
bcg.Emit(ActionCode.Push, PushType.Integer, slideId - 1);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.Push, PushType.Str, "this");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "_parent");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Str, "GotoSlide");
bcg.Emit(ActionCode.CallMethod);
bcg.Emit(ActionCode.Pop);
bcg.EndIfBlock();
}
catch
{
}
}
}
}
else
{
// A non-empty Address is opened with GetURL. Mailto links get an empty target, and all other
// addresses get the configured HyperlinkTarget.
string uri = (ConversionContext.Current.Hyperlinks[ch.CharacterID] as ActionHyperlink).Address;

if (!uri.StartsWith("mailto:"))
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
bcg.Emit(ActionCode.GetURL, uri, ConversionContext.Current.ConversionOptions.HyperlinkTarget);
bcg.EndIfBlock();
}
else
{
ByteCodeGenerator bcg = new ByteCodeGenerator(invButton);
// CODE: if ((_root.OLPOptions & 1) != 0) {
bcg.Emit(ActionCode.Push, PushType.Str, "_root");
bcg.Emit(ActionCode.GetVariable);
bcg.Emit(ActionCode.Push, PushType.Str, "OLPOptions");
bcg.Emit(ActionCode.GetMember);
bcg.Emit(ActionCode.Push, PushType.Integer, 1);
bcg.Emit(ActionCode.BitAnd);
bcg.Emit(ActionCode.Push, PushType.Integer, 0);
bcg.Emit(ActionCode.Equals2);
bcg.Emit(ActionCode.Not);
bcg.BeginIfBlock();
bcg.Emit(ActionCode.GetURL, uri, "");
bcg.EndIfBlock();
}

}

DefineShape3 invShape = new DefineShape3();
invShape.CharacterID = (ushort) ConversionContext.Current.GetNextID();
invShape.Shape.FillStyles.Add(invFill);

// The hit area is the stored HyperlinkBounds rectangle when one exists for this character;
// otherwise it is the character's whole bounds.
if (ConversionContext.Current.HyperlinkBounds[ch.CharacterID] == null)
{
invShape.Shape.Records.Add(new ShapeRecordChange(new Point(shapeBounds[i].Left, shapeBounds[i].Top), invFill));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(shapeBounds[i].Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, shapeBounds[i].Height)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(-shapeBounds[i].Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -shapeBounds[i].Height)));
}
else
{
Rectangle b = (Rectangle) ConversionContext.Current.HyperlinkBounds[ch.CharacterID];
invShape.Shape.Records.Add(new ShapeRecordChange(new Point(b.Left, b.Top), invFill));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(b.Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, b.Height)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(-b.Width, 0)));
invShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -b.Height)));
}

writer.Write(invShape);

ButtonRecord invBR = new ButtonRecord();
invBR.CharacterID = invShape.CharacterID;
invBR.Matrix = new Matrix();
invBR.States = ButtonStates.HitTest;
invButton.Records.Add(invBR);

writer.Write(invButton);

// place the invisible button
PlaceObject2 invPlacement = shape.GetRestingPlacement(false, parentSprite != null);
// Hyperlink buttons sit 10000 above the shape's depth, so they stack above it.
invPlacement.Depth = (ushort) (currentDepth + 10000);
invPlacement.HasCharacterID = true;
invPlacement.CharacterID = invButton.CharacterID;
// posTopLeft moves the origin to half the shape's size in twips, which is (400, 200) for a 40 by
// 20 shape. The same shift is applied to the character below so the two line up.
if (posTopLeft)
invPlacement.Matrix.Translation = new Point(shape.Bounds.Width * 20 / 2, shape.Bounds.Height * 20 / 2);
// Only top-level calls record the button. A group child puts it in parentSprite and leaves it out
// of ids, depths and bounds.
if (parentSprite == null)
{
sprite.Tags.Add(invPlacement);
ids.Add(invButton.CharacterID);
depths.Add(invPlacement.Depth);
bounds.Add(shapeBounds[i]);
}
else
parentSprite.Tags.Add(invPlacement);
}
if (posTopLeft)
pl.Matrix.Translation = new Point(shape.Bounds.Width * 20 / 2, shape.Bounds.Height * 20 / 2);
// The character is placed after its buttons, but its lower depth keeps it beneath them.
sprite.Tags.Add(pl);
// Each character takes two depths, so one shape's characters sit at currentDepth, then +2, +4 and
// so on.
ids.Add(ch.CharacterID);
depths.Add(pl.Depth);
bounds.Add(shapeBounds[i]);

// update the depth
currentDepth += 2;
}
}

// reserve a couple ids so child IDs don't overlap
currentDepth += 2;

// The arrays are both returned and stored under the shape. A shape with no characters gets empty
// arrays unless ProcessMedia added entries.
idsOut = (ushort[]) ids.ToArray(typeof(ushort));
depthsOut = (ushort[]) depths.ToArray(typeof(ushort));

ConversionContext.Current.ShapeIDs[shape] = idsOut;
ConversionContext.Current.Depths[shape] = depthsOut;
ConversionContext.Current.Bounds[shape] = (Rectangle[]) bounds.ToArray(typeof(Rectangle));

return currentDepth;
}
}
}
