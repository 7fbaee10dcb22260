/*
 * Embeds one slide's external video or Flash clip as a masked, self-loading sprite. The method
 * writes a rectangular mask shape and places it on the slide sprite, then writes a two-frame media
 * sprite. Frame one creates an empty "container" clip and starts loading the media from
 * _root.MediaRoot. Frame two compares the bytes loaded with the bytes total. When they match, it
 * starts playback, sizes and centres the container, marks it as scaled and stops. The caller's
 * ids, depths and rects lists each get one matching entry, and the shared ConversionContext
 * records the sprite's external file name and instance name.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Web;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Sounds;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Buttons;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
		/// <summary>
		/// Works only through side effects: tags go to writer and sprite, entries go to the three
		/// lists, and mappings go to ConversionContext.Current.
		/// </summary>
		private static void ProcessMediaSwf(BitStreamWriter writer, DefineSprite sprite, ShapeInfo shape, ushort currentDepth, System.Collections.ArrayList rects, System.Collections.ArrayList ids, System.Collections.ArrayList depths, ICharacter[] defShapes, string mediaFilename, string flvFilename)
		{
			DefineSprite mediaSprite = new DefineSprite();
			// Each character id comes from the shared context counter, so the mask and the media
			// sprite never share an id.
			mediaSprite.CharacterID = (ushort) ConversionContext.Current.GetNextID();
			string mediaTarget = Path.GetFileName(mediaFilename);
			// Only the bare file name is stored, keyed by the sprite's id, because the script
			// below loads it relative to MediaRoot.
			ConversionContext.Current.ExternalContent[mediaSprite.CharacterID] = mediaTarget;
			DoAction action = new DoAction();
			DefineShape3 maskShape = new DefineShape3();
			maskShape.CharacterID = (ushort) ConversionContext.Current.GetNextID();
			maskShape.Shape = new ShapeWithStyle();
			maskShape.Shape.FillStyles.Add(new SolidFillStyle(Color.Red));
			// Bounds are in pixels and shapes use twips (20 per pixel), so the rectangle is
			// centred on the origin. For example, a width of 200 starts the outline at -2000 and
			// draws edges 4000 twips long.
			maskShape.Shape.Records.Add(new ShapeRecordChange(new Point(-shape.Bounds.Width * 10, -shape.Bounds.Height * 10), maskShape.Shape.FillStyles[0]));
			maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(shape.Bounds.Width * 20, 0)));
			maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, shape.Bounds.Height * 20)));
			maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(-shape.Bounds.Width * 20, 0)));
			maskShape.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -shape.Bounds.Height * 20)));
			writer.Write(maskShape);
			PlaceObject2 maskPlacer = new PlaceObject2();
			maskPlacer.Depth = (ushort) (currentDepth + defShapes.Length * 2 - 1);
			maskPlacer.HasCharacterID = true;
			maskPlacer.HasClipDepth = true;
			maskPlacer.CharacterID = maskShape.CharacterID;
			// This ClipDepth is the same value recorded in depths for the media sprite at the end
			// of the method.
			maskPlacer.ClipDepth = (ushort) (currentDepth + defShapes.Length * 2);
			maskPlacer.Matrix = new Matrix();
			// Moves the origin-centred mask to the centre of the shape's bounds. For example, Left
			// 100 and Width 200 give 2000 + 2000 = 4000 twips, which is pixel 200.
			maskPlacer.Matrix.Translation = new Point(shape.Bounds.Left * 20 + shape.Bounds.Width * 10, shape.Bounds.Top * 20 + shape.Bounds.Height * 10);
			sprite.Tags.Add(maskPlacer);
			ByteCodeGenerator gen = action.GetActionBuilder().GetByteCodeGenerator();
			// Compares this.container with null; the block that follows creates the container and
			// starts the load.
			gen.Emit(ActionCode.Push, PushType.Null);
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Equals2);
			gen.Emit(ActionCode.Not);
			gen.BeginIfBlock();
			// ActionScript calls take their arguments in reverse order, then the argument count,
			// the object and the method name. This runs createEmptyMovieClip("container", 1), and
			// Pop discards the return value.
			gen.Emit(ActionCode.Push, PushType.Integer, 1);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.Push, PushType.Integer, 2);
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "createEmptyMovieClip");
			gen.Emit(ActionCode.CallMethod);
			gen.Emit(ActionCode.Pop);

			// Builds the URL as _root.MediaRoot plus the URL-encoded file name. UrlEncode turns
			// "my clip.swf" into "my+clip.swf".
			gen.Emit(ActionCode.Push, PushType.String, "_root");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "MediaRoot");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Push, PushType.String, HttpUtility.UrlEncode(mediaTarget));
			gen.Emit(ActionCode.StringAdd);
			gen.Emit(ActionCode.Push, PushType.Integer, 1);
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Push, PushType.String, "loadMovie");
			gen.Emit(ActionCode.CallMethod);
			gen.Emit(ActionCode.Pop);
			gen.EndIfBlock();

			DoAction progressChecker = new DoAction();
			gen = progressChecker.GetActionBuilder().GetByteCodeGenerator();
			// Calls getBytesLoaded() and getBytesTotal() with no arguments, and Equals2 compares
			// the two results.
			gen.Emit(ActionCode.Push, PushType.Integer, 0);
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
			gen.Emit(ActionCode.CallMethod);
			gen.Emit(ActionCode.Push, PushType.Integer, 0);
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
			gen.Emit(ActionCode.CallMethod);
			gen.Emit(ActionCode.Equals2);
			gen.Emit(ActionCode.Not);
			gen.BeginIfBlock();
			// The FLV branch pushes showControls, then buffer, then the URL, with a count of 3, so
			// playVideo receives (url, buffer, showControls).
			if (flvFilename != null)
			{
				gen.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.ConversionOptions.FlvShowControls ? 1 : 0);
				gen.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.ConversionOptions.FlvBuffer);
				gen.Emit(ActionCode.Push, PushType.String, "_root");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "MediaRoot");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, HttpUtility.UrlEncode(Path.GetFileName(flvFilename)));
				gen.Emit(ActionCode.StringAdd);
				gen.Emit(ActionCode.Push, PushType.Integer, 3);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
			}
			else
			{
				// Other media are sent to their "start" frame with gotoAndPlay.
				gen.Emit(ActionCode.Push, PushType.String, "start");
				gen.Emit(ActionCode.Push, PushType.Integer, 1);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
			}
			// Only the method name is pushed here, so the single CallMethod and Pop below serve
			// both branches.
			if (flvFilename != null)
				gen.Emit(ActionCode.Push, PushType.String, "playVideo");
			else
				gen.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			gen.Emit(ActionCode.CallMethod);
			gen.Emit(ActionCode.Pop);
			// Flash clips are scaled by percentage against their original size. A bounds width of
			// 300 with an original width of 400 gives 75 by integer division. An original size of
			// zero throws DivideByZeroException during conversion.
			if (shape.MediaInfo.MediaSourceFilename.EndsWith(".swf"))
			{
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_xscale");
				gen.Emit(ActionCode.Push, PushType.Integer, 100 * shape.Bounds.Width / shape.MediaInfo.MediaOrgWidth);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_yscale");
				gen.Emit(ActionCode.Push, PushType.Integer, 100 * shape.Bounds.Height / shape.MediaInfo.MediaOrgHeight);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_x");
				// Moves the container left and up by half the bounds so that it lines up with the
				// origin-centred mask. Integer division truncates, so a width of 201 gives -100.
				gen.Emit(ActionCode.Push, PushType.Integer, -shape.Bounds.Width / 2);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_y");
				gen.Emit(ActionCode.Push, PushType.Integer, -shape.Bounds.Height / 2);
				gen.Emit(ActionCode.SetMember);
			}
			else
			{
				// Other media set their absolute width and height directly from MediaWidth and
				// MediaHeight instead of scale percentages.
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_width");
				gen.Emit(ActionCode.Push, PushType.Integer, shape.MediaInfo.MediaWidth);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_height");
				gen.Emit(ActionCode.Push, PushType.Integer, shape.MediaInfo.MediaHeight);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_x");
				gen.Emit(ActionCode.Push, PushType.Integer, -shape.Bounds.Width / 2);
				gen.Emit(ActionCode.SetMember);
				gen.Emit(ActionCode.Push, PushType.String, "this");
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Push, PushType.String, "container");
				gen.Emit(ActionCode.GetMember);
				gen.Emit(ActionCode.Push, PushType.String, "_y");
				gen.Emit(ActionCode.Push, PushType.Integer, -shape.Bounds.Height / 2);
				gen.Emit(ActionCode.SetMember);
			}
			// Sets scaled = 1 on the container. Stop then halts the media sprite's timeline, so
			// the progress check in frame two stops repeating.
			gen.Emit(ActionCode.Push, PushType.String, "this");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, "container");
			gen.Emit(ActionCode.GetMember);
			gen.Emit(ActionCode.Push, PushType.String, "scaled");
			gen.Emit(ActionCode.Push, PushType.Integer, 1);
			gen.Emit(ActionCode.SetMember);
			gen.Emit(ActionCode.Stop);
			gen.EndIfBlock();

			// The load script goes in frame one and the progress check in frame two, each followed
			// by a ShowFrame.
			mediaSprite.Tags.Add(action);
			mediaSprite.Tags.Add(new ShowFrame());
			mediaSprite.Tags.Add(progressChecker);
			mediaSprite.Tags.Add(new ShowFrame());
			writer.Write(mediaSprite);

			// The caller reads ids, depths and rects by index, so each list gets exactly one entry
			// here. The rectangle has the bounds size in twips with its corner at the origin.
			ids.Add(mediaSprite.CharacterID);
			depths.Add((ushort) (currentDepth + defShapes.Length * 2));
			rects.Add(new Rectangle(0, 0, shape.Bounds.Width * 20, shape.Bounds.Height * 20));
			// The instance name is built from the id, so id 42 becomes "ContentMC_42".
			ConversionContext.Current.InstanceNames[mediaSprite.CharacterID] = "ContentMC_" + mediaSprite.CharacterID;
		}
	}
}
