/*
 * Writes a full-stage, semi-transparent rectangle into the SWF output, wraps it in a two-frame
 * movie clip whose script sets the clip's own visibility from bit 0 of _root.OLPOptions, and then
 * places that clip by name at a fixed depth. WriteViewerMask takes character IDs and the
 * presentation size from ConversionContext.Current, so a current context with a presentation must
 * exist before it is called. Tags are written in dependency order: the shape, then the sprite that
 * places it, then the PlaceObject2 that places the sprite.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
public partial class PptXmlConverter : IPptXmlConverter
{

	void WriteViewerMask(Rendalio.SwfSource.BitStreamWriter writer)
	{
		Rendalio.SwfSource.Tags.Movie.DefineSprite sprite = new Rendalio.SwfSource.Tags.Movie.DefineSprite();
		// Sprite and shape both draw IDs from the shared context counter, so they never collide
		// with each other or with IDs handed out elsewhere in the conversion.
		sprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

		// Alpha 100 of 255 is roughly 39% opacity over a very dark blue, so slide content stays
		// visible beneath the overlay.
		Rendalio.SwfSource.Tags.Shapes.SolidFillStyle fill = 
			new Rendalio.SwfSource.Tags.Shapes.SolidFillStyle(System.Drawing.Color.FromArgb(100, 0, 0, 50));

		// build the shape
		Rendalio.SwfSource.Tags.Shapes.DefineShape3 maskShape = 
			new Rendalio.SwfSource.Tags.Shapes.DefineShape3();
		maskShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
		maskShape.Shape.FillStyles.Add(fill);
		// The first record moves the pen to the origin and selects the fill, so the four edges
		// that follow enclose a filled area.
		maskShape.Shape.Records.Add
			(new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(new System.Drawing.Point(0,0), fill));
		// Edge deltas are in twips, 20 per pixel, so a 720-wide presentation gives a 14400-twip
		// edge.
		maskShape.Shape.Records.Add(
			new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(
				new System.Drawing.Size(ConversionContext.Current.Presentation.Width*20, 0)));
		maskShape.Shape.Records.Add(
			new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(
				new System.Drawing.Size(0, ConversionContext.Current.Presentation.Height*20)));
		// The four deltas sum to zero, for example +14400, +10800, -14400 and -10800, so the
		// outline closes back at the origin.
		maskShape.Shape.Records.Add(
			new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(
				new System.Drawing.Size(-ConversionContext.Current.Presentation.Width*20, 0)));
		maskShape.Shape.Records.Add(
			new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(
				new System.Drawing.Size(0, -ConversionContext.Current.Presentation.Height*20)));

		// The shape goes into the main stream before the sprite that refers to its CharacterID.
		writer.Write(maskShape);

		Rendalio.SwfSource.Tags.Display.PlaceObject place = 
			new Rendalio.SwfSource.Tags.Display.PlaceObject(maskShape.CharacterID, 0);

		sprite.Tags.Add(place);

		// The loop adds a single ShowFrame, which ends frame 1 so that the rectangle is placed
		// before the script frame.
		for(int i=0; i<1; i++)
			sprite.Tags.Add(new Rendalio.SwfSource.Tags.Display.ShowFrame());


		Rendalio.SwfSource.Tags.Actions.DoAction action = 
			new Rendalio.SwfSource.Tags.Actions.DoAction();
		Rendalio.SwfSource.Tags.Actions.ByteCodeGenerator gen =
			action.GetActionBuilder().GetByteCodeGenerator();

		// Pushes _root.OLPOptions & 1, compares it with 0 and negates the result, which leaves
		// true when bit 0 is set.
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "_root");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetVariable);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "OLPOptions");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetMember);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Int, 1);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.BitAnd);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Int, 0);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Equals2);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Not);
		gen.BeginIfBlock();

		// SetMember pops the value, the member name and the object, which sets this._visible to
		// false on the clip itself.
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "this");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetVariable);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "_visible");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Boolean, (byte)0);			// false
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.SetMember);

		gen.EndIfBlock();
		

		// This repeats the same test without the Not, so the two guarded blocks have opposite
		// conditions and exactly one of them applies.
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "_root");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetVariable);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "OLPOptions");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetMember);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Int, 1);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.BitAnd);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Int, 0);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Equals2);
		gen.BeginIfBlock();

		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "this");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.GetVariable);
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.String, "_visible");
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.Push, 
			Rendalio.SwfSource.Tags.Actions.PushType.Boolean, (byte)1);			// true
		gen.Emit(Rendalio.SwfSource.Tags.Actions.ActionCode.SetMember);

		gen.EndIfBlock();
		

		// The action is added after the first ShowFrame, so it belongs to frame 2, and the final
		// ShowFrame closes that frame.
		sprite.Tags.Add(action);
		sprite.Tags.Add(new Rendalio.SwfSource.Tags.Display.ShowFrame());
		writer.Write(sprite);

		Rendalio.SwfSource.Tags.Display.PlaceObject2 pobj
			= new Rendalio.SwfSource.Tags.Display.PlaceObject2();
		pobj.HasCharacterID = true;
		pobj.CharacterID = sprite.CharacterID;
		// The instance name lets ActionScript address the clip as MaskMC.
		pobj.Name = "MaskMC";
		// Higher depths draw above lower ones, so the overlay covers anything placed at smaller
		// depths.
		pobj.Depth = 32001;
		writer.Write(pobj);
	}
}
}
