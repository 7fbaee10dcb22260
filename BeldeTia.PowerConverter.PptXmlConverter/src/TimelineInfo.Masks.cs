/*
 * Builds the mask characters that animate a shape's entrance or exit. For each piece of the shape
 * it walks the main sequence's effects, keeps those that apply to the piece, and turns every
 * Filter behavior into a morph shape, a static shape or a sprite that places blocks, bars or wedge
 * morphs frame by frame. Shape data comes from ConversionContext.Current, which must already hold
 * the shape's ids, depths and bounds, and every new tag takes its character id from that same
 * context. Each mask is written to the writer at once, mapped back to its piece in
 * ConversionContext.Current.Masks, and its id and depth are returned as two parallel arrays. Any
 * shape or morph that a sprite places is always written before that sprite.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.CodeDom.Compiler;
using System.Web;

using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Morphs;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class TimelineInfo {
		/// <summary>
		/// Returns through idsOut and depthsOut one entry per mask written, in write order, so
		/// idsOut[k] belongs at depthsOut[k]. A shape with no matching Filter behaviors yields two
		/// empty arrays. Fade, Image, Pixelate and Stretch behaviors add nothing. Any filter type
		/// not handled below throws, and then the out arrays are never assigned while the masks
		/// already written stay in the writer.
		/// </summary>
		public void WriteMasks(BitStreamWriter writer, ShapeInfo shape, XmlDocument doc, out ushort[] idsOut, out ushort[] depthsOut) {
			// Scratch angles in radians, shared by the Wedge and Wheel branches. Each branch sets
			// both values before reading them, so nothing carries over from one behavior to the
			// next.
			double angle1, angle2;

			// Get shape information
			ushort[] ids = (ushort[])ConversionContext.Current.ShapeIDs[shape];
			// ShapeIDs, Depths and Bounds hold parallel arrays for the shape, one slot per piece.
			// The piece loop runs over ids.Length, so depths and bounds must be at least that
			// long.
			ushort[] depths = (ushort[])ConversionContext.Current.Depths[shape];
			// Each piece's box is widened before use by a tenth of its size on every side. A 100
			// by 50 box at (0, 0) becomes (-10, -5) with size 120 by 60. Integer division gives no
			// margin to a side shorter than 10. Each mask for the piece takes depth depths[i] - 1,
			// one below the piece itself.
			Rectangle[] bounds = (Rectangle[])ConversionContext.Current.Bounds[shape];

			// Load up fill styles into arrays (so that you can pull random colors out)
			SolidFillStyle fill = new SolidFillStyle(System.Drawing.Color.Green);
			// Two shared style objects serve every mask. fill goes to the static DefineShape3
			// masks (Dissolve, RandomBar, Strips, Wipe), and fillMorph, blending green to yellow,
			// goes to every DefineMorphShape. Each shape adds the style to its own FillStyles
			// before its ShapeRecordChange records select it, and a new mask type has to do the
			// same.
			MorphSolidFillStyle fillMorph = new MorphSolidFillStyle(System.Drawing.Color.Green, System.Drawing.Color.Yellow);

			// Id's and depths for masks
			ArrayList maskIds = new ArrayList();
			// maskIds and maskDepths grow together, with one Add each per mask, which keeps their
			// indices aligned. ToArray(typeof(ushort)) at the end needs every element to be a
			// boxed ushort, and a value of any other type makes that conversion throw
			// InvalidCastException.
			ArrayList maskDepths = new ArrayList();

			// Text mask on
			DoAction doPlayAction = new DoAction();
			// This one DoAction instance, followed by a ShowFrame, is appended as the last frame
			// of every sprite mask: Dissolve, RandomBar, Wedge and the one- and two-spoke Wheel.
			// The same object therefore sits in several sprites' tag lists, and changing it
			// changes all of them.
			doPlayAction.Actions.Add(new SimpleActionRecord(ActionCode.Play));

			// Create masks for all text
			for (int i = 0; i < ids.Length; i ++) {
				// Store current depth
				ushort origDepth = (ushort)(depths[i] - 1);

				// Store current bounds
				Rectangle bound = bounds[i];

				// But make them 10% larger than the bounds (to allow room for blurs)
				bound = new Rectangle(bound.Left - bound.Width / 10, bound.Top - bound.Height / 10, bound.Width + bound.Width / 5, bound.Height + bound.Height / 5);
				
				// Loop through effects looking for ones that apply to this shape
				// There MAY be more than one effect, and there MAY be multiple 
				// behaviors - but MOST of the time neither is the case, which is why
				// you don't see loops one or two layers deeper.
				foreach (TimelineEffect effect in MainSequence) {
					// Find text unit effect
					TextUnitEffect txtEffect = effect.EffectInformation.TextUnitEffect ;

					// Is this a text shape at all?
					if (!effect.EffectInformation.AnimateBackground && (TextGroupMapping)ConversionContext.Current.TextGroupMappings[ids[i]] == null && ids.Length > 1) {
						// No - so we can't animate this - continue to next piece of shape
						continue;
					}
						
					// Check paragraph
					// Paragraph is either 0 or a positive integer
					// The paragraph value for a StdEffect is a 1-based index of which
					// paragraph in the  text body to apply to (or 0
					// to apply to the entire text)
					if (effect.Paragraph != 0 && (TextGroupMapping)ConversionContext.Current.TextGroupMappings[ids[i]] != null && 
						((TextGroupMapping)ConversionContext.Current.TextGroupMappings[ids[i]]).Paragraph != effect.Paragraph) {
						// Two filters run before this point. First, a piece with no
						// TextGroupMapping is skipped when the effect does not animate the
						// background and the shape has more than one piece, so a single-piece
						// shape always passes. Second, an effect aimed at one paragraph (Paragraph
						// 1 or more) skips mapped pieces from any other paragraph. Pieces without
						// a mapping are not filtered by paragraph at all.
						continue;
					}

					// Create shapes for each type of mask and add it to the main shape
					// record

					// If this text is being animated as a whole, it can get cut off - so make
					// bounds slightly larger
					if (txtEffect == TextUnitEffect.None) {
						// When the effect animates the text as a whole, the widened piece box is
						// replaced by one centred on the origin and twenty times the shape's size.
						// A 200 by 100 shape gives (-2000, -1000) with size 4000 by 2000. The
						// piece's own position is not used. Because bound belongs to the piece,
						// the replacement stays in force for that piece's later effects too.
						bound = new Rectangle(-shape.Bounds.Width * 10, -shape.Bounds.Height * 10, shape.Bounds.Width * 20, shape.Bounds.Height * 20);
						// For a grouped shape the box is sized from the group instead. The group
						// is found by matching GroupName against the names of the slide's shapes.
						if (shape.GroupName != null) {
							foreach (ShapeInfo group in shape.Slide.Shapes) {
								// The loop does not stop at a match. If several shapes share the
								// group name, the last one in slide order sets the box, and with
								// no match the shape-based box stays.
								if (group.Name == shape.GroupName) {
									// Same size rule as above, using the group's width and height;
									// position is again ignored.
									bound = new Rectangle(-group.Bounds.Width * 10, -group.Bounds.Height * 10, group.Bounds.Width * 20, group.Bounds.Height * 20);
								}
							}
						}
					}

					// Check exit point
					if (effect.AppliesTo(shape)) {
						// Animate entire shape all at once
						double oneSixth = .1465d, oneSixthDown = .207d, fiveSixths = .8535d;

						// Loop through animations
						foreach (TimelineEffectBehavior behavior in effect.Behaviors) {
							// Store duration in # of frames from duration in seconds
							int duration = (int)(behavior.Timing.Duration * ConversionContext.Current.ConversionOptions.FrameRate) - 1;

							// What type of behavior?
							if (behavior.Type == MsoAnimType.Filter) {
								// Reveal has 2 possible values (0 and -1)
								// 0  means "Out"
								// -1 means "In"
								bool reveal = (behavior.FilterEffect.Reveal != MsoFilterRevealType.False);

								// Apply the appropriate filter
								switch(behavior.FilterEffect.Type) {
									// Only effects whose AppliesTo(shape) is true reach the
									// behaviors, and each Filter behavior picks one case below.
									// The frame count is the behavior's seconds times the frame
									// rate, truncated, minus one: 0.5 s at 24 fps gives 11. reveal
									// is true for every Reveal value except False. Each case ends
									// the same way: write the tag, add its id, map it to the piece
									// in Masks, and add origDepth.
									case MsoFilterType.Barn:
											// Create the morph shape
											DefineMorphShape barnMorph = new DefineMorphShape();
											// Character ids here always come from
											// ConversionContext.Current.GetNextID, one call per
											// character created.
											barnMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											// The fill style must be listed before the shapes
											// refer to it. Start and end shapes must list matching
											// records in the same order, because each edge of the
											// start morphs into the edge at the same position in
											// the end. Every barn variant keeps the counts equal,
											// at 10 or 15 records per side.
											barnMorph.FillStyles.Add(fillMorph);

											// BarnDoorHorizontalIn
											// BarnDoorHorizontalOut
											// BarnDoorVerticalIn
											// BarnDoorVerticalOut
											if (behavior.FilterEffect.SubType == MsoFilterSubType.InHorizontal && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.OutHorizontal && reveal == false) {
										// Define start shape
												barnMorph.StartShape = new Shape();
												// Covers in-horizontal reveal and out-horizontal
												// hide. The start is two strips one unit high along
												// the top and bottom edges, and the end turns each
												// strip into half the box, so the covered area
												// closes in from both edges. With Height 100 each
												// half is 50 high. With 101 the halves are still 50
												// each, and the middle row stays outside both.
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
                                                // The bottom strip starts at bound.Bottom and draws
                                                // upward with negative heights, mirroring the top
                                                // strip.
                                                barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Bottom), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
                                                barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// Define end shape
												barnMorph.EndShape = new Shape();
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												// Each half reaches Height / 2 from its own edge:
												// the top one downward, and the bottom one, after
												// the next move, upward.
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
                                                barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Bottom), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
											}
											// This test is separate from the horizontal one above,
											// but the two conditions never hold together, so at
											// most one geometry block runs for a given subtype and
											// reveal value.
											if (behavior.FilterEffect.SubType == MsoFilterSubType.InVertical && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.OutVertical && reveal == false) {
								// Define start shape
												barnMorph.StartShape = new Shape();
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												// The strips here are one unit wide and full height.
												// The left one starts at bound.Left and the right
												// one is drawn leftward from bound.Right, and in the
												// end shape each widens to Width / 2.
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Right, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));

												// Define end shape
												barnMorph.EndShape = new Shape();
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												// With Width 300 each half is 150 wide. An odd width
												// leaves one column in the middle outside both
												// halves.
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Right, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2, 0)));
											}
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.OutHorizontal && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.InHorizontal && reveal == false) {
								// Define start shape
												barnMorph.StartShape = new Shape();
												// Covers out-horizontal reveal and in-horizontal
												// hide. Both shapes begin with the whole box as a
												// first path and then add two edge strips. That
												// first path does not change between start and end;
												// only the strips become half-height boxes. The
												// result is 15 records on each side.
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
                                                barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
                                                barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Bottom), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// Define end shape
												barnMorph.EndShape = new Shape();
												// The end repeats the same full-box first path, so
												// only the second and third paths move.
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Bottom), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(bound.Height / 2))));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
											}
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.OutVertical && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.InVertical && reveal == false) {
								// Define start shape
												barnMorph.StartShape = new Shape();
												// Covers out-vertical reveal and in-vertical hide.
												// This is the previous layout turned on its side: a
												// full-box first path, then left and right strips
												// that widen to Width / 2 in the end shape.
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Right, bound.Top), fillMorph));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

												// Define end shape
												barnMorph.EndShape = new Shape();
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Right, bound.Top), fillMorph));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2, 0)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												barnMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2, 0)));
											}
											// Once the morph is written, the mask is recorded
											// three ways. Its id goes into maskIds, its depth into
											// maskDepths, and ConversionContext.Current.Masks maps
											// the mask's character id to the piece id ids[i]. The
											// two Adds must stay paired to keep the output arrays
											// aligned.
											writer.Write(barnMorph);
											maskIds.Add(barnMorph.CharacterID);
                                            ConversionContext.Current.Masks[barnMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Blinds builds one morph whose stripes start one unit thick
									// and end a tenth of the box thick. Adjacent end stripes
									// touch, so the stripes widen side by side until they meet.
									case MsoFilterType.Blinds:
											// Create morph shape for mask
											DefineMorphShape newMorph;
											newMorph = new DefineMorphShape();
											newMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											// Every stripe goes into this single morph, so the
											// whole set is one mask character whatever the stripe
											// count.
											newMorph.FillStyles.Add(fillMorph);

											// Create shapes
											newMorph.StartShape = new Shape();
											newMorph.EndShape = new Shape();
											// The step is Width / numBlinds, or Height / numBlinds
											// for horizontal, so the loops need a side of at least
											// 10; anything smaller gives a step of zero. The bound
											// is side + step, so the last stripe starts on the far
											// edge. Width 200 gives step 20 and 11 stripes at x =
											// 0, 20, ..., 200, the last reaching 20 past the box.
											int numBlinds = 10;
									
											// Vertical stripes start at bound.Left + x, one unit
											// wide and full height, and end Width / 10 wide.
											if (behavior.FilterEffect.SubType == MsoFilterSubType.Vertical) {
												// Make a set of vertical stripes of fixed width, filled in to start with, empty to end with
												for (int x=0; x < bound.Width + bound.Width / numBlinds; x += (bound.Width / numBlinds)) {
													newMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x, bound.Top), fillMorph));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
													newMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x, bound.Top), fillMorph));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / numBlinds, 0)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / numBlinds, 0)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												}
												// The vertical and horizontal branches each write
												// and record the morph themselves, so exactly one
												// mask is added whichever branch runs.
												writer.Write(newMorph);
												maskIds.Add(newMorph.CharacterID);
                                                ConversionContext.Current.Masks[newMorph.CharacterID] = ids[i];
												maskDepths.Add(origDepth);
											}
											// Horizontal
											else {
												// Make a set of horizontal stripes of fixed width, filled in to start with, empty to end with
												for (int x=0; x < bound.Height + bound.Height / numBlinds; x += (bound.Height / numBlinds)) {
													// Horizontal stripes are full width and sit at
													// bound.Top + x. Their start outline uses one-unit
													// vertical steps.
													newMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + x), fillMorph));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
													newMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
													// End stripes are full width and Height / 10 tall.
													// Height 120 gives stripes 12 tall, 11 of them from
													// Top to Top + 120.
													newMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + x), fillMorph));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / numBlinds)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
													newMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(bound.Height / numBlinds))));
												}
												writer.Write(newMorph);
												maskIds.Add(newMorph.CharacterID);
                                                ConversionContext.Current.Masks[newMorph.CharacterID] = ids[i];
												maskDepths.Add(origDepth);
											}
										break;
									// Checkerboard builds a grid of cells, with every other row or
									// column shifted by half a cell. Each cell starts as a
									// one-unit sliver and grows to a full cell of Width / 8 by
									// Height / 8.
									case MsoFilterType.Checkerboard:
											// Create morph shape for mask
											DefineMorphShape checkerboardMorph;
											checkerboardMorph = new DefineMorphShape();
											checkerboardMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											checkerboardMorph.FillStyles.Add(fillMorph);

											// Create shapes
											checkerboardMorph.StartShape = new Shape();
											checkerboardMorph.EndShape = new Shape();
											// As with the blinds, the loops run to side + step, so
											// both branches produce 9 by 9 = 81 cells. Width and
											// Height must each be at least 8 to give a nonzero
											// step.
											int squares = 8;
									
											// Make a set of small squares
											if (behavior.FilterEffect.SubType == MsoFilterSubType.Across) {
												for (int x=0; x < bound.Width + bound.Width / squares; x += (bound.Width / squares)) {
													// In the Across branch keepCount restarts for each
													// column, so within every column the odd rows shift
													// right by half a cell. With Width 160 and Height 80
													// a cell is 20 by 10, and the odd rows move 10 to
													// the right.
													int keepCount = 0;
													for (int y=0; y < bound.Height + bound.Height / squares; y += (bound.Height / squares), keepCount ++) {
														// Alternators - input parity for x, and output parity for the opposite of x
														int alt = (keepCount % 2 == 0 ? 0 : bound.Width / squares / 2);

														// Start state - mask is "full" in that there are a couple of
														// squares overlapping every ~16th of the zone.
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x + alt, bound.Top + y), fillMorph));
														// The start is a sliver one unit wide down the
														// cell's left side, and the end is the full cell at
														// the same corner, so each cell fills from left to
														// right.
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / squares)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / squares)));

														// Same spot, but empty
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x + alt, bound.Top + y), fillMorph));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / squares, 0)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / squares)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / squares, 0)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / squares)));
													}
												}
											}
											// Down
											else {
												// In the Down branch keepCount is declared outside
												// the column loop and keeps counting. With 9 rows
												// per column, the parity flips from column to
												// column: column 0 starts on count 0, column 1 on
												// count 9. The half-cell shift here is vertical.
												int keepCount = 0;
												for (int x=0; x < bound.Width + bound.Width / squares; x += (bound.Width / squares)) {
													// Loop through vertical slices
													for (int y=0; y < bound.Height + bound.Height / squares; y += (bound.Height / squares), keepCount ++) {
														// Alternators - input parity for x, and output parity for the opposite of x
														int alt = (keepCount % 2 == 0 ? 0 : bound.Height / squares / 2);

														// Start state - mask is "full" in that there are a couple of
														// squares overlapping every ~16th of the zone.
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x, bound.Top + y + alt), fillMorph));
														// The start is a sliver one unit tall across the
														// cell's top, and the end is the full cell, so each
														// cell fills from top to bottom.
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / squares, 0)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size( - bound.Width / squares, 0)));
														checkerboardMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));

														// Same spot, but empty
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + x, bound.Top + y + alt), fillMorph));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / squares, 0)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / squares)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / squares, 0)));
														checkerboardMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / squares)));
													}
												}
											}
											writer.Write(checkerboardMorph);
											maskIds.Add(checkerboardMorph.CharacterID);
                                            ConversionContext.Current.Masks[checkerboardMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// The Circle outlines are eight quadratic curves. Each curve's
									// control and anchor offsets are the fixed fractions oneSixth,
									// oneSixthDown and fiveSixths of outerX and outerY.
									case MsoFilterType.Circle:
											// Create morph shape for mask
											DefineMorphShape circleMorph = new DefineMorphShape();
											circleMorph.FillStyles.Add(fillMorph);
											circleMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();

											// This branch is taken for any subtype but Out with
											// reveal, or for Out when hiding. The start is the
											// bound rectangle plus a large ellipse, and the end is
											// the same rectangle plus a tiny ellipse, giving 14
											// records on each side.
											if (behavior.FilterEffect.SubType != MsoFilterSubType.Out && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.Out && reveal == false) { // BoxIn, BoxOut
												// Traced through the eight curves, the x and y steps
												// each sum to zero. The outline reaches .8535 of
												// outerX left of its first point and .1465 of it
												// right (likewise above and below in y), so it spans
												// exactly outerX by outerY. Starting at Left -
												// Width/2 + .8535 * 2W centres this 2W by 2H ellipse
												// on the box centre. Each box corner scores (1/2)² +
												// (1/2)² = 1/2 < 1, so all four lie inside the
												// ellipse.
												int outerX = bound.Width * 2, outerY = bound.Height * 2;

												// Define start shape (just an oval)
												circleMorph.StartShape = new Shape();
												circleMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												circleMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												circleMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												circleMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												circleMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// Start shape 2
												circleMorph.StartShape.Records.Add(new ShapeRecordChange(new Point((int)(bound.Left - bound.Width / 2 + fiveSixths * outerX), (int)(bound.Top - bound.Height / 2 + fiveSixths * outerY)), fillMorph));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY)), new Size((int)(-oneSixthDown * outerX), 0)));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixthDown * outerX), 0), new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY)), new Size(0, (int)(-oneSixthDown * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-oneSixthDown * outerY)), new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY)), new Size((int)(oneSixthDown * outerX), 0)));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixthDown * outerX), 0), new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY)), new Size(0, (int)(oneSixthDown * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(oneSixthDown * outerY)), new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY))));

												// Define end shape (a point in the middle) -> scaling
												outerX = (int)(bound.Width * .05); outerY = (int)(bound.Height * .05);
												circleMorph.EndShape = new Shape();
												circleMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												circleMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												circleMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												circleMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												circleMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// End shape 2 (filled in)
												circleMorph.EndShape.Records.Add(new ShapeRecordChange(new Point((int)(bound.Left + bound.Width / 2 + fiveSixths * outerX), (int)(bound.Top + bound.Height / 2 + fiveSixths * outerY)), fillMorph));
												// The end's second path is the small ellipse, listed
												// in the same eight-curve order so each curve morphs
												// into its counterpart.
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY)), new Size((int)(-oneSixthDown * outerX), 0)));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixthDown * outerX), 0), new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY)), new Size(0, (int)(-oneSixthDown * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-oneSixthDown * outerY)), new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY)), new Size((int)(oneSixthDown * outerX), 0)));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixthDown * outerX), 0), new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY)), new Size(0, (int)(oneSixthDown * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(oneSixthDown * outerY)), new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY))));
											}
											else {
												// In the other case the start is the large ellipse
												// alone, and the end an ellipse with fixed size 20
												// by 20, whose left and top edges sit on the box
												// centre.
												int outerX = bound.Width * 2, outerY = bound.Height * 2;

												// Define start shape (just an oval)
												circleMorph.StartShape = new Shape();
												circleMorph.StartShape.Records.Add(new ShapeRecordChange(new Point((int)(bound.Left - bound.Width / 2 + fiveSixths * outerX), (int)(bound.Top - bound.Height / 2 + fiveSixths * outerY)), fillMorph));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY)), new Size((int)(-oneSixthDown * outerX), 0)));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixthDown * outerX), 0), new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY)), new Size(0, (int)(-oneSixthDown * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-oneSixthDown * outerY)), new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY)), new Size((int)(oneSixthDown * outerX), 0)));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixthDown * outerX), 0), new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY)), new Size(0, (int)(oneSixthDown * outerY))));
												circleMorph.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(oneSixthDown * outerY)), new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY))));

												// Define end shape (a point in the middle) -> scaling
												outerX = 20; outerY = 20;
												circleMorph.EndShape = new Shape();
												circleMorph.EndShape.Records.Add(new ShapeRecordChange(new Point((int)(bound.Left + bound.Width / 2 + fiveSixths * outerX), (int)(bound.Top + bound.Height / 2 + fiveSixths * outerY)), fillMorph));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY)), new Size((int)(-oneSixthDown * outerX), 0)));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixthDown * outerX), 0), new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-oneSixth * outerX), (int)(-oneSixth * outerY)), new Size(0, (int)(-oneSixthDown * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-oneSixthDown * outerY)), new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(-oneSixth * outerY)), new Size((int)(oneSixthDown * outerX), 0)));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixthDown * outerX), 0), new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(oneSixth * outerX), (int)(oneSixth * outerY)), new Size(0, (int)(oneSixthDown * outerY))));
												circleMorph.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(oneSixthDown * outerY)), new Size((int)(-oneSixth * outerX), (int)(oneSixth * outerY))));
											}
											writer.Write(circleMorph);
											maskIds.Add(circleMorph.CharacterID);
                                            ConversionContext.Current.Masks[circleMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									case MsoFilterType.Diamond:
											// Create morph shape for mask
											DefineMorphShape diamondMorph;
											diamondMorph = new DefineMorphShape();
											diamondMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											diamondMorph.FillStyles.Add(fillMorph);

											// As for the Circle: any subtype but Out with reveal,
											// or Out when hiding, takes the box with a diamond
											// hole; every other case the diamond alone.
											if (behavior.FilterEffect.SubType != MsoFilterSubType.Out && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.Out && reveal == false) {
												// Define start shape (just the box)
												diamondMorph.StartShape = new Shape();
												diamondMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// Start shape 2 (diamond)
												diamondMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left - bound.Width * 3 / 2, bound.Top + bound.Height / 2), fillMorph));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * bound.Width, -2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * bound.Width, 2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * bound.Width, 2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * bound.Width, -2 * bound.Height)));

												// Define end shape (diamond)
												diamondMorph.EndShape = new Shape();
												diamondMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));

												// End shape 2 (filled in)
												diamondMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, -20)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 20)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, -20)));
											}
											else {
												// Define start shape (diamond)
												diamondMorph.StartShape = new Shape();
												// The else branch uses only the large diamond, which
												// shrinks to a diamond two units across whose left
												// corner is the box centre; there are 5 records per
												// side.
												diamondMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left - bound.Width * 3 / 2, bound.Top + bound.Height / 2), fillMorph));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * bound.Width, -2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * bound.Width, 2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * bound.Width, 2 * bound.Height)));
												diamondMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * bound.Width, -2 * bound.Height)));

												// Define end shape (mini-box)
												diamondMorph.EndShape = new Shape();
												diamondMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, -1)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 1)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 1)));
												diamondMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, -1)));
											}
											writer.Write(diamondMorph);
											maskIds.Add(diamondMorph.CharacterID);
                                            ConversionContext.Current.Masks[diamondMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Dissolve builds a sprite that places copies of one small
									// block, from an n by n = 625 grid, in random order, one batch
									// per frame.
									case MsoFilterType.Dissolve:
											// Create a small squares
											int n = 25;
											ArrayList blocks = new ArrayList();
											for (int x = 0; x < n; x++)
												for (int y = 0; y < n; y++)
													blocks.Add(new Point(x, y));

											// Create a shape with one of those blocks
											int w = bound.Width / n, h = bound.Height / n;
											DefineShape3 singleBlock = new DefineShape3();
											// The block uses the plain fill rather than fillMorph,
											// because it is a static DefineShape3.
											singleBlock.Shape.FillStyles.Add(fill);
											singleBlock.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), fill));
											singleBlock.Shape.Records.Add(new ShapeRecordStraight(new Size(w + 20, 0)));
											singleBlock.Shape.Records.Add(new ShapeRecordStraight(new Size(0, h + 20)));
											singleBlock.Shape.Records.Add(new ShapeRecordStraight(new Size(-w - 20, 0)));
											singleBlock.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -h - 20)));
											// The block is written before the sprite, because the
											// sprite's placements refer to its character id.
											singleBlock.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											writer.Write(singleBlock);

											// Allocate one of each to the 25 keyframes
											DefineSprite dissolveSprite = new DefineSprite();
											// new Random() takes a time-based seed, so the order
											// of blocks differs from one conversion to the next.
											Random rand = new Random();
											// Each of the duration frames places about n * n /
											// duration blocks, the remainder spread over the
											// frames: duration 24 places 26 or 27 per frame,
											// 625 in all. A duration of 0 or less skips the loop
											// entirely, which also avoids the division, and a
											// duration above 625 gives empty batches.
											for (int k=0; k < duration; k++) {
												// Add a random order selection of the blocks to the keyframe
												for (int j=0; j < (k + 1) * n * n / duration - k * n * n / duration; j++) {
													// Pick a random block
													int randIndex = rand.Next(blocks.Count); Point pt = (Point)blocks[randIndex];

													// Place it
													Matrix m = new Matrix();
													// Grid cell (pt.X, pt.Y) is placed at bound.Left +
													// pt.X * w, bound.Top + pt.Y * h. With w = 10, cell
													// (3, 7) lands 30 to the right and 7h down.
													m.Translation = new Point(bound.Left + pt.X * w, bound.Top + pt.Y * h);
													// The depth is the list's count before removal, so
													// the first block goes to depth 625 and each later
													// one goes one lower. Because the count shrinks on
													// every pick, no two blocks share a depth.
													PlaceObject2 placed = new PlaceObject2(singleBlock.CharacterID, (ushort)blocks.Count, false, m);
													dissolveSprite.Tags.Add(placed);

													// Remove from list
													blocks.RemoveAt(randIndex);
												}
												// Go to next frame
												if (reveal) dissolveSprite.Tags.Add(new ShowFrame());
											}

											// Out reverse
											if (!reveal) {
												// When hiding, the first loop placed every block
												// without ending a frame, so they all appear in the
												// first frame. This loop then removes the same batches
												// of depths per frame, counting depth numbers
												// up from 0, and ends a frame after each batch.
												int tempd = 0;

												// For every cycle
												for (int k=0; k < duration; k++) {
													// Place an object of each depth
													for (int j=0; j < (k + 1) * n * n / duration - k * n * n / duration; j++) {
														// RemoveObject2 clears whatever sits at the given
														// depth in the sprite. tempd runs across all frames,
														// so with batch size b the k-th batch targets depths
														// k*b to k*b + b - 1.
														RemoveObject2 removed = new RemoveObject2();
														removed.Depth = (ushort)(tempd);
														dissolveSprite.Tags.Add(removed);
														tempd ++;
													}
													// Go to next frame
													dissolveSprite.Tags.Add(new ShowFrame());
												}
											}

											// Add the actions
											dissolveSprite.Tags.Add(doPlayAction);
											// The sprite's character id is taken only after its
											// tags are built, and after the block's id.
											dissolveSprite.Tags.Add(new ShowFrame());

											// Define sprite
											dissolveSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											writer.Write(dissolveSprite);
											maskIds.Add(dissolveSprite.CharacterID);
                                            ConversionContext.Current.Masks[dissolveSprite.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Fade, Image, Pixelate and, further down, Stretch make no
									// mask. They break out without writing anything or touching
									// maskIds and maskDepths.
									case MsoFilterType.Fade:
										break;
									case MsoFilterType.Image:
										break;
									case MsoFilterType.Pixelate:
										break;
									// Plus builds one morph between a cross and the full box. The
									// cross's arms are 40 units wide, centred on the box's middle
									// lines and reaching its edges. Both outlines use 17 records
									// that pair corner for corner.
									case MsoFilterType.Plus:
											// Create morph shape for mask
											DefineMorphShape plusMorph;
											plusMorph = new DefineMorphShape();
											plusMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											plusMorph.FillStyles.Add(fillMorph);

											// Horizontal
											if (behavior.FilterEffect.SubType == MsoFilterSubType.Out && reveal == true || behavior.FilterEffect.SubType != MsoFilterSubType.Out && reveal == false) {
												// Define start shape (horizontal stripe)
												plusMorph.StartShape = new Shape();
												// First case, Out with reveal or other subtypes when
												// hiding: the cross grows into the box. With Width
												// 200 and Height 100 the vertical arm spans Left +
												// 80 to Left + 120, and the horizontal arm spans Top
												// + 30 to Top + 70. An edge that is one straight run
												// in one outline is split into two records in the
												// other, so the counts match.
												plusMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + bound.Height / 2), fillMorph));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));

												// Define end shape (plus)
												plusMorph.EndShape = new Shape();
												// The end walks the full box with the same 17
												// records, starting from the middle of its left
												// side, so each inner corner of the cross moves out
												// to a box edge.
												plusMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + bound.Height / 2), fillMorph));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
                                            } 
											// Vertical
											else {
												// Define start shape (horizontal stripe)
												plusMorph.StartShape = new Shape();
												// In the else branch both sides start with the plain
												// box outline and then add a second 17-record
												// outline. In the start shape that second outline is
												// the full-box walk used as the first case's end. In
												// the end shape it is the cross used as the first
												// case's start. This gives 22 records per side.
												plusMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												plusMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + bound.Height / 2), fillMorph));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
												plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
                                                plusMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));

												// Define end shape (plus)
												plusMorph.EndShape = new Shape();
												plusMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												// The cross outline follows as a second path in the
												// end shape.
												plusMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top + bound.Height / 2), fillMorph));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width / 2 - 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height / 2 - 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height / 2 + 20)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width / 2 + 20, 0)));
                                                plusMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
                                            }
											writer.Write(plusMorph);
											maskIds.Add(plusMorph.CharacterID);
                                            ConversionContext.Current.Masks[plusMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// RandomBar builds a sprite that places copies of one thin
									// bar, out of n2 = 100 slots, in random order, one batch per
									// frame.
									case MsoFilterType.RandomBar:
											// Create a bunch of single bars
											int n2 = 100;
											ArrayList bars = new ArrayList();
											for (int j=0; j < n2; j++)
												bars.Add(j);

											// Check horizontal/vertical
											int ww, hh; 
											// Horizontal bars are full width and Height / 100
											// tall, so Height 300 gives 3. Vertical bars are Width
											// / 100 wide and full height. A side under 100 gives
											// bars of zero size.
											if (behavior.FilterEffect.SubType == MsoFilterSubType.Horizontal) {
												ww = bound.Width;
												hh = bound.Height / n2;
											}
											else {
												ww = bound.Width / n2;
												hh = bound.Height;
											}

											// Create shape
											DefineShape3 singleBar = new DefineShape3();
											// Uses the plain fill, like the dissolve block, since
											// this is a static shape placed many times.
											singleBar.Shape.FillStyles.Add(fill);
											singleBar.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), fill));
											singleBar.Shape.Records.Add(new ShapeRecordStraight(new Size(ww, 0)));
											singleBar.Shape.Records.Add(new ShapeRecordStraight(new Size(0, hh)));
											singleBar.Shape.Records.Add(new ShapeRecordStraight(new Size(-ww, 0)));
											singleBar.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -hh)));
											singleBar.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											// Written before the sprite, whose placements refer to
											// it.
											writer.Write(singleBar);

											// Randomly allocate the bars across the duration
											DefineSprite randomBarSprite = new DefineSprite();
											// Seeded from the clock like the dissolve generator,
											// so the bar order changes between conversions.
											Random rand2 = new Random();
											// When revealing, each frame places n2 / duration
											// bars. Duration 11 gives 9 per frame and 99 of the
											// 100 bars. A duration above 100 gives empty frames,
											// and 0 or less skips the loop.
											if (reveal) {
												for (int k=0; k < duration; k++) {
													for (int j=0; j < n2 / duration; j++) {
														// Random bar
														int rBar = rand2.Next(bars.Count - 1); int val = (int)bars[rBar];

														// Place it
														Matrix m = new Matrix();
														// Bar number val sits val bar heights below the top,
														// or val widths right of the left edge, so bar 42
														// with height 3 lands at bound.Top + 126.
														if (behavior.FilterEffect.SubType == MsoFilterSubType.Horizontal) 
															m.Translation = new Point(bound.Left, bound.Top + val * hh);
														else 
															m.Translation = new Point(bound.Left + val * ww, bound.Top);
														// Depth k * n2 + j is unique because j stays below
														// n2. With duration 11, frame 0 uses depths 0 to 8,
														// frame 1 uses 100 to 108, and so on.
														PlaceObject2 placed = new PlaceObject2(singleBar.CharacterID, (ushort)(k * n2 + j), false, m);
														// After placing, the chosen value is removed from
														// bars, so no bar is placed twice within the sprite.
														randomBarSprite.Tags.Add(placed);

														// Remove
														bars.RemoveAt(rBar);
													}
													// Go to next frame
													randomBarSprite.Tags.Add(new ShowFrame());
												}
											}
											else {
												// When hiding, the same random placement runs first
												// without ending any frame, so every placed bar is
												// present in the first frame.
												for (int k=0; k < duration; k++) {
													for (int j=0; j < n2 / duration; j++) {
														// Random bar
														int rBar = rand2.Next(bars.Count - 1); int val = (int)bars[rBar];

														// Place it
														Matrix m = new Matrix();
														if (behavior.FilterEffect.SubType == MsoFilterSubType.Horizontal) 
															m.Translation = new Point(bound.Left, bound.Top + val * hh);
														else 
															m.Translation = new Point(bound.Left + val * ww, bound.Top);
														PlaceObject2 placed = new PlaceObject2(singleBar.CharacterID, (ushort)(k * n2 + j), false, m);
														randomBarSprite.Tags.Add(placed);

														// Remove
														bars.RemoveAt(rBar);
													}
												}
												// Go backwards for "from"
												for (int k=0; k < duration; k++) {
													for (int j=0; j < n2 / duration; j++) {
														// Remove object j
														RemoveObject2 removed = new RemoveObject2();
														// The removal loop walks the same k * n2 + j depths
														// in placement order, one batch per frame, so the
														// bars vanish in the order they were placed.
														removed.Depth = (ushort)(k * n2 + j);
														randomBarSprite.Tags.Add(removed);
													}
													// Go to next frame
													randomBarSprite.Tags.Add(new ShowFrame());
												}
											}

											// Add the actions
											randomBarSprite.Tags.Add(doPlayAction);
											// This closing frame holds the shared Play action, as
											// in the other sprites.
											randomBarSprite.Tags.Add(new ShowFrame());

											// Define sprite
											randomBarSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											writer.Write(randomBarSprite);
											maskIds.Add(randomBarSprite.CharacterID);
                                            ConversionContext.Current.Masks[randomBarSprite.CharacterID] = ids[i];
											maskDepths.Add(origDepth);

											break;
									case MsoFilterType.Stretch:
										break;
									// Strips builds a single static shape with no morph or frames.
									// The subtype picks one of four quadrilaterals, each with one
									// side twice the box width and one diagonal edge. A subtype
									// not listed below leaves the shape with its fill style but no
									// records.
									case MsoFilterType.Strips:
											// Create shape with solid fill
											ShapeWithStyle stripesShape = new ShapeWithStyle();
											// Static masks like this one use a ShapeWithStyle with
											// the plain fill, with no start or end shapes.
											stripesShape.FillStyles.Add(fill);

											// Up left filled in.
											if (behavior.FilterEffect.SubType == MsoFilterSubType.UpLeft) {
												// UpLeft traces (Left, Top), (Left + W, Top), (Left
												// + W, Top + H), (Left - W, Top + H) and back to the
												// start. That is the box plus a triangle hanging off
												// its left side.
												stripesShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fill));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-2*bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, -bound.Height)));
											}
											// Up right filled in
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.UpRight) {
												// UpRight runs along the top over the box, then
												// diagonally out to Left + 2W at the bottom, back
												// along the bottom and up the left side, so the
												// extra triangle is on the right.
												stripesShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fill));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, bound.Height)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-2*bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
											}
											// Down left filled in
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.DownLeft) {
												// DownLeft runs twice the width along the top, down
												// at Left + 2W, back W along the bottom to the box's
												// bottom-right corner, then diagonally to the start.
												// The diagonal runs from that corner to the top-left
												// one, so only the upper-right half of the box is
												// inside.
												stripesShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fill));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(2*bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, -bound.Height)));
											}
											// Down right filled in
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.DownRight) {
												// DownRight starts one width left of the box and
												// runs 2W along the top to Left + W, then diagonally
												// to (Left, Top + H). That top-right to bottom-left
												// diagonal bounds the shape, so only the upper-left
												// half of the box is inside.
												stripesShape.Records.Add(new ShapeRecordChange(new Point(bound.Left - bound.Width, bound.Top), fill));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(2*bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, bound.Height)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												stripesShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
											}

											// Create define shape tag
											DefineShape3 stripesDefShape = new DefineShape3();
											// The style-carrying shape is wrapped in a
											// DefineShape3 tag, which carries the character id
											// that gets recorded.
											stripesDefShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											stripesDefShape.Shape = stripesShape;
											writer.Write(stripesDefShape);
											maskIds.Add(stripesDefShape.CharacterID);
                                            ConversionContext.Current.Masks[stripesDefShape.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Wedge first writes four morphs. Each is a sliver from the
									// box centre that opens into a triangle. A sprite then drives
									// their ratios frame by frame.
									case MsoFilterType.Wedge:
											// Calculate distances
											int length = Math.Max(bound.Height * 2, bound.Width * 2);

											// Define initial angles
											angle1 = 3 * Math.PI / 2;
											angle2 = Math.PI;

											// Create morph shape for upper left triangle
											DefineMorphShape wedgeMorph1 = new DefineMorphShape();
											wedgeMorph1.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											wedgeMorph1.FillStyles.Add(fillMorph);
											wedgeMorph1.StartShape = new Shape();
											wedgeMorph1.EndShape = new Shape();

											// Start point
											wedgeMorph1.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											// The start goes from the centre out length along
											// angle1, takes a (20, 20) step, then returns to the
											// centre, closing a thin sliver. At angle1 = 3π/2 the
											// cosine is only a rounding error and the cast gives
											// 0, so the first edge is (0, -length), straight up in
											// y-down coordinates.
											wedgeMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length), (int)(Math.Sin(angle1) * length))));
											wedgeMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
											wedgeMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length - 20), (int)(-Math.Sin(angle1) * length - 20))));

											// Ending triangle
											int x1 = (int)(Math.Cos(angle1) * length), y1 = (int)(Math.Sin(angle1) * length), x2 = (int)(Math.Cos(angle2) * length), y2 = (int)(Math.Sin(angle2) * length);
											wedgeMorph1.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
											wedgeMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x2 - x1, y2 - y1)));
											wedgeMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x2, -y2)));

											// Shift angles (upper right)
											angle1 = 3 * Math.PI / 2;
											angle2 = Math.PI / 2;
											// After the shift, angle1 is 2π and angle2 is π.
											angle1 += Math.PI / 2; angle2 += Math.PI / 2;

											// Create morph shape for upper left triangle
											DefineMorphShape wedgeMorph2 = new DefineMorphShape();
											wedgeMorph2.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											wedgeMorph2.FillStyles.Add(fillMorph);
											wedgeMorph2.StartShape = new Shape();
											wedgeMorph2.EndShape = new Shape();

											// Start point
											wedgeMorph2.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length), (int)(Math.Sin(angle1) * length))));
											wedgeMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
											wedgeMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length - 20), (int)(-Math.Sin(angle1) * length - 20))));

											// Ending triangle
											x1 = (int)(Math.Cos(angle1) * length); y1 = (int)(Math.Sin(angle1) * length); x2 = (int)(Math.Cos(angle2) * length); y2 = (int)(Math.Sin(angle2) * length);
											wedgeMorph2.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
											wedgeMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x2 - x1, y2 - y1)));
											wedgeMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x2, -y2)));
							
											// Shift angles (lower left)
											angle1 = Math.PI / 2;
											angle2 = Math.PI;
											// After the shift, angle1 is π and angle2 is 3π/2.
											angle1 += Math.PI / 2; angle2 += Math.PI / 2;

											// Create morph shape for upper left triangle
											DefineMorphShape wedgeMorph3 = new DefineMorphShape();
											wedgeMorph3.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											wedgeMorph3.FillStyles.Add(fillMorph);
											wedgeMorph3.StartShape = new Shape();
											wedgeMorph3.EndShape = new Shape();

											// Start point
											wedgeMorph3.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length), (int)(Math.Sin(angle1) * length))));
											wedgeMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
											wedgeMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length - 20), (int)(-Math.Sin(angle1) * length - 20))));

											// Ending triangle
											x1 = (int)(Math.Cos(angle1) * length); y1 = (int)(Math.Sin(angle1) * length); x2 = (int)(Math.Cos(angle2) * length); y2 = (int)(Math.Sin(angle2) * length);
											wedgeMorph3.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
											wedgeMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x2 - x1, y2 - y1)));
											wedgeMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x2, -y2)));

											// Shift angles (lower right)
											angle1 = Math.PI;
											angle2 = 3 * Math.PI / 2;
											// After the shift, angle1 is 3π/2 and angle2 is 2π.
											// The swap below then makes angle1 2π and angle2 3π/2.
											angle1 += Math.PI / 2; angle2 += Math.PI / 2;

											// Flip these angles because they're opposite for some reason
											double temp = angle2;
											angle2 = angle1;
											angle1 = temp;

											// Create morph shape for upper left triangle
											DefineMorphShape wedgeMorph4 = new DefineMorphShape();
											wedgeMorph4.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											wedgeMorph4.FillStyles.Add(fillMorph);
											wedgeMorph4.StartShape = new Shape();
											wedgeMorph4.EndShape = new Shape();

											// Start point
											wedgeMorph4.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length), (int)(Math.Sin(angle1) * length))));
											wedgeMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
											wedgeMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length - 20), (int)(-Math.Sin(angle1) * length - 20))));

											// Ending triangle
											x1 = (int)(Math.Cos(angle1) * length); y1 = (int)(Math.Sin(angle1) * length); x2 = (int)(Math.Cos(angle2) * length); y2 = (int)(Math.Sin(angle2) * length);
											wedgeMorph4.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
											wedgeMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
											wedgeMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x2 - x1, y2 - y1)));
											wedgeMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x2, -y2)));

											// Write morphs
											writer.Write(wedgeMorph1);
											writer.Write(wedgeMorph2);
											writer.Write(wedgeMorph3);
											writer.Write(wedgeMorph4);

											// Create this as a animation inside a sprite
											DefineSprite wedgeSprite = new DefineSprite();
											// In the wedge sprite, depths 1 to 4 hold morphs 1 to
											// 4. Each PlaceObject2 sets Ratio, the morph blend
											// from 0 (start shape) to 65535 (end shape). The first
											// placement at a depth has Move false to add the
											// character; later ones have Move true to update it.
											wedgeSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											if (reveal) {
												// When revealing, morphs 1 and 2 open together over
												// duration / 2 + 1 frames, then morphs 3 and 4 do
												// the same. With duration 11, duration / 2 is 5 and
												// the ratios step 0, 13107, 26214, 39321, 52428,
												// 65535, giving 12 frames. Since duration / 2 is a
												// divisor, this path needs a duration of at least 2;
												// a smaller value makes the integer division throw
												// DivideByZeroException.
												for (int a=0; a <= (duration / 2); a++) {
													// First Frame
													PlaceObject2 po1 = new PlaceObject2();
													po1.Depth = (ushort)1;
													// Integer maths truncates each step, so with
													// duration / 2 = 3 the ratios are 0, 21845, 43690,
													// 65535.
													po1.Ratio = (ushort)(65535 * a / (duration / 2));
													po1.HasRatio = true;
													po1.CharacterID = wedgeMorph1.CharacterID;
													po1.HasCharacterID = true;
													// Move is false only on the first step, when the
													// depth is still empty.
													po1.Move = (a > 0 ? true : false);
													wedgeSprite.Tags.Add(po1);

													// Second Frame
													PlaceObject2 po2 = new PlaceObject2();
													po2.Depth = (ushort)2;
													po2.Ratio = (ushort)(65535 * a / (duration / 2));
													po2.HasRatio = true;
													po2.CharacterID = wedgeMorph2.CharacterID;
													po2.HasCharacterID = true;
													po2.Move = (a > 0 ? true : false);
													wedgeSprite.Tags.Add(po2);

													// One frame per step, with both morphs updated
													// inside it.
													wedgeSprite.Tags.Add(new ShowFrame());
												}
												for (int a=0; a <= duration / 2; a++) {
													// Third Frame
													PlaceObject2 po3 = new PlaceObject2();
													po3.Depth = (ushort)3;
													po3.Ratio = (ushort)(65535 * a / (duration / 2));
													po3.HasRatio = true;
													po3.CharacterID = wedgeMorph3.CharacterID;
													po3.HasCharacterID = true;
													po3.Move = (a > 0 ? true : false); 
													wedgeSprite.Tags.Add(po3);

													// Fourth Frame
													PlaceObject2 po4 = new PlaceObject2();
													po4.Depth = (ushort)4;
													po4.Ratio = (ushort)(65535 * a / (duration / 2));
													po4.HasRatio = true;
													po4.CharacterID = wedgeMorph4.CharacterID;
													po4.HasCharacterID = true;
													po4.Move = (a > 0 ? true : false);
													wedgeSprite.Tags.Add(po4);

													wedgeSprite.Tags.Add(new ShowFrame());
												}
											}
											else {
												// When hiding, this single pass places morphs 1 and
												// 2 fully open without ending a frame, so they share
												// the first frame with morphs 3 and 4 below. At a =
												// 0, 65535 - 65535 * a / (duration / 2) is 65535,
												// the full end shape.
												for (int a=0; a <= 0; a++) {
													// First Frame
													PlaceObject2 po1 = new PlaceObject2();
													po1.Depth = (ushort)1;
													po1.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po1.HasRatio = true;
													po1.CharacterID = wedgeMorph1.CharacterID;
													po1.HasCharacterID = true;
													po1.Move = false; 
													wedgeSprite.Tags.Add(po1);

													// Second Frame
													PlaceObject2 po2 = new PlaceObject2();
													po2.Depth = (ushort)2;
													po2.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po2.HasRatio = true;
													po2.CharacterID = wedgeMorph2.CharacterID;
													po2.HasCharacterID = true;
													po2.Move = false;
													wedgeSprite.Tags.Add(po2);
												}
												// Morphs 3 and 4 close from 65535 down to 0. Their a
												// = 0 step adds them with Move false and ends the
												// first frame.
												for (int a=0; a <= duration / 2; a++) {
													// Third Frame
													PlaceObject2 po3 = new PlaceObject2();
													po3.Depth = (ushort)3;
													po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po3.HasRatio = true;
													po3.CharacterID = wedgeMorph3.CharacterID;
													po3.HasCharacterID = true;
													po3.Move = (a > 0 ? true : false); 
													wedgeSprite.Tags.Add(po3);

													// Fourth Frame
													PlaceObject2 po4 = new PlaceObject2();
													po4.Depth = (ushort)4;
													po4.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po4.HasRatio = true;
													po4.CharacterID = wedgeMorph4.CharacterID;
													po4.HasCharacterID = true;
													po4.Move = (a > 0 ? true : false);
													wedgeSprite.Tags.Add(po4);

													wedgeSprite.Tags.Add(new ShowFrame());
												}
												// Then morphs 1 and 2 close the same way, updating
												// their existing depths with Move true. With
												// duration 11 the hide runs 12 frames, the first
												// showing all four fully open.
												for (int a=0; a <= duration / 2; a++) {
													// Third Frame
													PlaceObject2 po3 = new PlaceObject2();
													po3.Depth = (ushort)1;
													po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po3.HasRatio = true;
													po3.CharacterID = wedgeMorph1.CharacterID;
													po3.HasCharacterID = true;
													po3.Move = true; 
													wedgeSprite.Tags.Add(po3);

													// Fourth Frame
													PlaceObject2 po4 = new PlaceObject2();
													po4.Depth = (ushort)2;
													po4.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
													po4.HasRatio = true;
													po4.CharacterID = wedgeMorph2.CharacterID;
													po4.HasCharacterID = true;
													po4.Move = true;
													wedgeSprite.Tags.Add(po4);

													wedgeSprite.Tags.Add(new ShowFrame());
												}
											}

											// Add the actions
											wedgeSprite.Tags.Add(doPlayAction);
											wedgeSprite.Tags.Add(new ShowFrame());

											// Write the sprite
											writer.Write(wedgeSprite);
											maskIds.Add(wedgeSprite.CharacterID);
                                            ConversionContext.Current.Masks[wedgeSprite.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Wheel takes its spoke count from the subtype, defaulting to
									// 4 when none of the listed subtypes matches. One and two
									// spokes use four quarter morphs animated inside a sprite;
									// three or more use a single morph that holds every sector.
									case MsoFilterType.Wheel:
											// 1 spoke is the only one that has "out" and "in" variants
											int wheelSpokes = 4;
											// Spokes1 to Spokes8 map directly to their counts; the
											// Spokes4 test sets the value the variable already
											// holds.
											if (behavior.FilterEffect.SubType == MsoFilterSubType.Spokes1) wheelSpokes = 1;
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.Spokes2) wheelSpokes = 2;
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.Spokes3) wheelSpokes = 3;
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.Spokes4) wheelSpokes = 4;
											else if (behavior.FilterEffect.SubType == MsoFilterSubType.Spokes8) wheelSpokes = 8;

											// 1 spoke
											if (wheelSpokes == 1) {
												// Calculate distances
												int length2 = Math.Max(bound.Height * 2, bound.Width * 2);

												// Define initial angles
												angle1 = -Math.PI / 2;
												// These are the quarter angles for the spoke morphs:
												// the first runs from -π/2 (straight up) to 0
												// (right). length2 is twice the longer side, as for
												// Wedge.
												angle2 = 0;

												// Create morph shape for upper left triangle
												DefineMorphShape oneWheel1 = new DefineMorphShape();
												oneWheel1.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												oneWheel1.FillStyles.Add(fillMorph);
												oneWheel1.StartShape = new Shape();
												oneWheel1.EndShape = new Shape();

												// Start point
												oneWheel1.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												// The start slivers follow the Wedge construction:
												// out along angle1, a (20, 20) step, then back to
												// the centre.
												oneWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												oneWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												oneWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												int x11 = (int)(Math.Cos(angle1) * length2), y11 = (int)(Math.Sin(angle1) * length2), x22 = (int)(Math.Cos(angle2) * length2), y22 = (int)(Math.Sin(angle2) * length2);
												// x11, y11 is the angle1 point and x22, y22 the
												// angle2 point; the closing edge returns to the
												// centre by (-x22, -y22).
												oneWheel1.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x11, y11)));
												oneWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x22 - x11, y22 - y11)));
												oneWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x22, -y22)));

												// Shift angles (upper right)
												angle1 = -Math.PI / 2;
												angle2 = Math.PI / 2;
												// After the shift, angle1 is 0 and angle2 is π.
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape oneWheel2 = new DefineMorphShape();
												oneWheel2.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												oneWheel2.FillStyles.Add(fillMorph);
												oneWheel2.StartShape = new Shape();
												oneWheel2.EndShape = new Shape();

												// Start point
												oneWheel2.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												oneWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												oneWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x11 = (int)(Math.Cos(angle1) * length2); y11 = (int)(Math.Sin(angle1) * length2); x22 = (int)(Math.Cos(angle2) * length2); y22 = (int)(Math.Sin(angle2) * length2);
												oneWheel2.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x11, y11)));
												oneWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x22 - x11, y22 - y11)));
												oneWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x22, -y22)));
							
												// Shift angles (lower left)
												angle1 = Math.PI / 2;
												angle2 = Math.PI;
												// After the shift, angle1 is π and angle2 is 3π/2.
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape oneWheel3 = new DefineMorphShape();
												oneWheel3.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												oneWheel3.FillStyles.Add(fillMorph);
												oneWheel3.StartShape = new Shape();
												oneWheel3.EndShape = new Shape();

												// Start point
												oneWheel3.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												oneWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												oneWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x11 = (int)(Math.Cos(angle1) * length2); y11 = (int)(Math.Sin(angle1) * length2); x22 = (int)(Math.Cos(angle2) * length2); y22 = (int)(Math.Sin(angle2) * length2);
												oneWheel3.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x11, y11)));
												oneWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x22 - x11, y22 - y11)));
												oneWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x22, -y22)));

												// Shift angles (lower right)
												angle1 = Math.PI;
												angle2 = 3 * Math.PI / 2;
												// After the shift, angle1 is 3π/2 and angle2 is 2π.
												// Unlike Wedge, no swap follows.
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape oneWheel4 = new DefineMorphShape();
												oneWheel4.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												oneWheel4.FillStyles.Add(fillMorph);
												oneWheel4.StartShape = new Shape();
												oneWheel4.EndShape = new Shape();

												// Start point
												oneWheel4.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												oneWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												oneWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x11 = (int)(Math.Cos(angle1) * length2); y11 = (int)(Math.Sin(angle1) * length2); x22 = (int)(Math.Cos(angle2) * length2); y22 = (int)(Math.Sin(angle2) * length2);
												oneWheel4.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												oneWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x11, y11)));
												oneWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x22 - x11, y22 - y11)));
												oneWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x22, -y22)));

												// Write morphs
												writer.Write(oneWheel1);
												writer.Write(oneWheel2);
												writer.Write(oneWheel3);
												writer.Write(oneWheel4);

												// Create this as a animation inside a sprite
												DefineSprite oneWheel = new DefineSprite();
												oneWheel.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												// duration drops by one for this sprite. It is a
												// local of the behavior loop, so each later behavior
												// starts from its own value.
												duration = duration - 1;
												if (reveal) {
													// When revealing, the four morphs open one after
													// another at depths 1 to 4, each over duration / 4 +
													// 1 frames. Duration 13 becomes 12, so duration / 4
													// is 3 and each quarter steps 0, 21845, 43690,
													// 65535, making 16 frames in all. Since duration / 4
													// is a divisor, the decremented duration must be at
													// least 4 or the division throws.
													for (int a=0; a <= duration / 4; a++) {
														// First Frame
														PlaceObject2 po1 = new PlaceObject2();
														po1.Depth = (ushort)1;
														po1.Ratio = (ushort)(65535 * a / (duration / 4));
														po1.HasRatio = true;
														po1.CharacterID = oneWheel1.CharacterID;
														po1.HasCharacterID = true;
														po1.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po1);

														oneWheel.Tags.Add(new ShowFrame());
													}

													for (int a=0; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}
								
													for (int a=0; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)3;
														po3.Ratio = (ushort)(65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel3.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}

													for (int a=0; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)4;
														po3.Ratio = (ushort)(65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel4.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}
												}
												else {
													// When hiding, these four single passes add morphs
													// 3, 2, 1 and 4 at ratio 65535 with no frame break
													// between them, so the first frame shows all four
													// fully open.
													for (int a=0; a <= 0; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)3;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel3.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);
													}
													for (int a=0; a <= 0; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po3);

													}
													for (int a=0; a <= 0; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)1;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel1.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po3);
													}
													for (int a=0; a <= 0; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)4;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel4.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po3);
													}
													// From here the quarters close in turn: depth 1 from
													// a = 1, then depth 4 from a = 0, then depth 3, then
													// depth 2. The a = 0 step for depth 4 places it
													// again with Move false at ratio 65535.
													for (int a=1; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)1;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel1.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}
													for (int a=0; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)4;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel4.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}
													for (int a=1; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)3;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel3.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														oneWheel.Tags.Add(po3);

														oneWheel.Tags.Add(new ShowFrame());
													}
													// This last loop adds no ShowFrame, so all its depth
													// 2 placements fall into the closing frame that
													// holds the Play action.
													for (int a=1; a <= duration / 4; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 4));
														po3.HasRatio = true;
														po3.CharacterID = oneWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														oneWheel.Tags.Add(po3);
													}
												}

												// Add the actions
												oneWheel.Tags.Add(doPlayAction);
												oneWheel.Tags.Add(new ShowFrame());

												// Write the sprite
												writer.Write(oneWheel);
												maskIds.Add(oneWheel.CharacterID);
                                                ConversionContext.Current.Masks[oneWheel.CharacterID] = ids[i];
												maskDepths.Add(origDepth);
											}

											// 2 Spokes
											else if (wheelSpokes == 2) {
												// Calculate distances
												int length2 = Math.Max(bound.Height * 2, bound.Width * 2);

												// Define initial angles
												angle1 = -Math.PI / 2;
												// Two spokes use the same four quarter morphs and
												// angles as the one-spoke case, animated in opposite
												// pairs.
												angle2 = 0;

												// Create morph shape for upper left triangle
												DefineMorphShape twoWheel1 = new DefineMorphShape();
												twoWheel1.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												twoWheel1.FillStyles.Add(fillMorph);
												twoWheel1.StartShape = new Shape();
												twoWheel1.EndShape = new Shape();

												// Start point
												twoWheel1.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												twoWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												twoWheel1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												int x111 = (int)(Math.Cos(angle1) * length2), y111 = (int)(Math.Sin(angle1) * length2), x222 = (int)(Math.Cos(angle2) * length2), y222 = (int)(Math.Sin(angle2) * length2);
												twoWheel1.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x111, y111)));
												twoWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x222 - x111, y222 - y111)));
												twoWheel1.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x222, -y222)));

												// Shift angles (upper right)
												angle1 = -Math.PI / 2;
												angle2 = Math.PI / 2;
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape twoWheel2 = new DefineMorphShape();
												twoWheel2.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												twoWheel2.FillStyles.Add(fillMorph);
												twoWheel2.StartShape = new Shape();
												twoWheel2.EndShape = new Shape();

												// Start point
												twoWheel2.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												twoWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												twoWheel2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x111 = (int)(Math.Cos(angle1) * length2); y111 = (int)(Math.Sin(angle1) * length2); x222 = (int)(Math.Cos(angle2) * length2); y222 = (int)(Math.Sin(angle2) * length2);
												twoWheel2.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x111, y111)));
												twoWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x222 - x111, y222 - y111)));
												twoWheel2.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x222, -y222)));
							
												// Shift angles (lower left)
												angle1 = Math.PI / 2;
												angle2 = Math.PI;
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape twoWheel3 = new DefineMorphShape();
												twoWheel3.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												twoWheel3.FillStyles.Add(fillMorph);
												twoWheel3.StartShape = new Shape();
												twoWheel3.EndShape = new Shape();

												// Start point
												twoWheel3.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												twoWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												twoWheel3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x111 = (int)(Math.Cos(angle1) * length2); y111 = (int)(Math.Sin(angle1) * length2); x222 = (int)(Math.Cos(angle2) * length2); y222 = (int)(Math.Sin(angle2) * length2);
												twoWheel3.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x111, y111)));
												twoWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x222 - x111, y222 - y111)));
												twoWheel3.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x222, -y222)));

												// Shift angles (lower right)
												angle1 = Math.PI;
												angle2 = 3 * Math.PI / 2;
												angle1 += Math.PI / 2; angle2 += Math.PI / 2;

												// Create morph shape for upper left triangle
												DefineMorphShape twoWheel4 = new DefineMorphShape();
												twoWheel4.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												twoWheel4.FillStyles.Add(fillMorph);
												twoWheel4.StartShape = new Shape();
												twoWheel4.EndShape = new Shape();

												// Start point
												twoWheel4.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
												twoWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
												twoWheel4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));

												// Ending triangle
												x111 = (int)(Math.Cos(angle1) * length2); y111 = (int)(Math.Sin(angle1) * length2); x222 = (int)(Math.Cos(angle2) * length2); y222 = (int)(Math.Sin(angle2) * length2);
												twoWheel4.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												twoWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x111, y111)));
												twoWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x222 - x111, y222 - y111)));
												twoWheel4.EndShape.Records.Add(new ShapeRecordStraight(new Size(-x222, -y222)));

												// Write morphs
												writer.Write(twoWheel1);
												writer.Write(twoWheel2);
												writer.Write(twoWheel3);
												writer.Write(twoWheel4);

												// Create this as a animation inside a sprite
												DefineSprite twoWheel = new DefineSprite();
												twoWheel.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												// As with one spoke, duration drops by one. Since
												// duration / 2 is a divisor below, it must still be
												// at least 2 after the decrement.
												duration = duration - 1;
												if (reveal) {
													// When revealing, depths 1 and 3, opposite quarters,
													// open together, then depths 2 and 4 do the same.
													// Duration 12 becomes 11, so duration / 2 is 5,
													// giving 6 frames per pair and 12 in all.
													for (int a=0; a <= duration / 2; a++) {
														// First Frame
														PlaceObject2 po1 = new PlaceObject2();
														po1.Depth = (ushort)1;
														po1.Ratio = (ushort)(65535 * a / (duration / 2));
														po1.HasRatio = true;
														po1.CharacterID = twoWheel1.CharacterID;
														po1.HasCharacterID = true;
														po1.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po1);

														// First Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)3;
														po3.Ratio = (ushort)(65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel3.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po3);

														twoWheel.Tags.Add(new ShowFrame());
													}

													for (int a=0; a <= duration / 2; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														twoWheel.Tags.Add(po3);

														// Third Frame
														PlaceObject2 po4 = new PlaceObject2();
														po4.Depth = (ushort)4;
														po4.Ratio = (ushort)(65535 * a / (duration / 2));
														po4.HasRatio = true;
														po4.CharacterID = twoWheel4.CharacterID;
														po4.HasCharacterID = true;
														po4.Move = (a > 0 ? true : false); 
														twoWheel.Tags.Add(po4);

														twoWheel.Tags.Add(new ShowFrame());
													}
												}
												else {
													// When hiding, depths 3 and 1 go in fully open with
													// no frame break. They join depths 2 and 4, placed
													// at a = 0 in the next loop, in the first frame.
													for (int a=0; a <= 0; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)3;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel3.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														twoWheel.Tags.Add(po3);

														PlaceObject2 po4 = new PlaceObject2();
														po4.Depth = (ushort)1;
														po4.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po4.HasRatio = true;
														po4.CharacterID = twoWheel1.CharacterID;
														po4.HasCharacterID = true;
														po4.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po4);
													}
													// Depths 2 and 4 close together, one frame per step.
													for (int a=0; a <= duration / 2; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po3);

														// Third Frame
														PlaceObject2 po4 = new PlaceObject2();
														po4.Depth = (ushort)4;
														po4.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po4.HasRatio = true;
														po4.CharacterID = twoWheel4.CharacterID;
														po4.HasCharacterID = true;
														po4.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po4);

														twoWheel.Tags.Add(new ShowFrame());
													}
													// To model Shockwave's strange bug
													for (int a=1; a <= duration / 2; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														// Then depths 1 and 3 close, starting from a = 1 and
														// updating their existing depths with Move true.
														po3.Depth = (ushort)1;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel1.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false); 
														twoWheel.Tags.Add(po3);

														// Third Frame
														PlaceObject2 po4 = new PlaceObject2();
														po4.Depth = (ushort)3;
														po4.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po4.HasRatio = true;
														po4.CharacterID = twoWheel3.CharacterID;
														po4.HasCharacterID = true;
														po4.Move = (a > 0 ? true : false); 
														twoWheel.Tags.Add(po4);

														twoWheel.Tags.Add(new ShowFrame());
													}
													// As in the one-spoke case, this final depth 2 loop
													// ends no frame, so its placements fall into the
													// closing frame.
													for (int a=1; a <= duration / 2; a++) {
														// Third Frame
														PlaceObject2 po3 = new PlaceObject2();
														po3.Depth = (ushort)2;
														po3.Ratio = (ushort)(65535 - 65535 * a / (duration / 2));
														po3.HasRatio = true;
														po3.CharacterID = twoWheel2.CharacterID;
														po3.HasCharacterID = true;
														po3.Move = (a > 0 ? true : false);
														twoWheel.Tags.Add(po3);
													}
												}

												// Add the actions
												twoWheel.Tags.Add(doPlayAction);
												twoWheel.Tags.Add(new ShowFrame());

												// Write the sprite
												writer.Write(twoWheel);
												maskIds.Add(twoWheel.CharacterID);
                                                ConversionContext.Current.Masks[twoWheel.CharacterID] = ids[i];
												maskDepths.Add(origDepth);
											}
											// More than 2 spokes
											else {
												// Create morph shape for mask
												DefineMorphShape wheelMorph = new DefineMorphShape();
												// Three or more spokes build one morph and no
												// sprite. Each spoke adds four records to both
												// shapes, so start and end stay the same length: 8
												// spokes give 32 records per side.
												wheelMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
												wheelMorph.FillStyles.Add(fillMorph);
												wheelMorph.StartShape = new Shape();
												wheelMorph.EndShape = new Shape();

												// length2 is twice the longer side, as in the other
												// wheel cases.
												int length2 = Math.Max(bound.Height * 2, bound.Width * 2);

												// Create this using multiple triangles
												for (int j=0; j < wheelSpokes; j ++) {
													// Each spoke's path starts with its own move record
													// at the box centre, with the sliver at angle 2πj/s,
													// j counting from 0. With 4 spokes the slivers point
													// right, down, left and up in y-down coordinates.
													angle1 = 2 * Math.PI * j / (double)wheelSpokes;

													wheelMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
													wheelMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(angle1) * length2), (int)(Math.Sin(angle1) * length2))));
													wheelMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
													wheelMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(angle1) * length2 - 20), (int)(-Math.Sin(angle1) * length2 - 20))));
												}

												// Ending shape
												for (int j=0; j < wheelSpokes; j ++) {
													angle1 = 2 * Math.PI * j / (double)wheelSpokes;
													// Each sliver opens into the triangle between its
													// own angle and the next one; the last triangle ends
													// at 2π, back on the first. A triangle's far edge
													// lies length2 · cos(π/s) from the centre. For 3
													// spokes that is half of length2, the longer side
													// itself, which is already beyond the box's
													// half-diagonal, so together the triangles cover the
													// box.
													angle2 = 2 * Math.PI * (j + 1) / (double)wheelSpokes;

													int px1 = (int)(Math.Cos(angle1) * length2), py1 = (int)(Math.Sin(angle1) * length2), px2 = (int)(Math.Cos(angle2) * length2), py2 = (int)(Math.Sin(angle2) * length2);
													wheelMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
													wheelMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(px1, py1)));
													wheelMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(px2 - px1, py2 - py1)));
													wheelMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-px2, -py2)));
												}

												// Write morph
												writer.Write(wheelMorph);
												maskIds.Add(wheelMorph.CharacterID);
                                                ConversionContext.Current.Masks[wheelMorph.CharacterID] = ids[i];
												maskDepths.Add(origDepth);
											}
										break;
									// Box builds one morph between a small square at the centre
									// and the full box.
									case MsoFilterType.Box:
											// Create morph shape for mask
											DefineMorphShape boxMorph = new DefineMorphShape();
											boxMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											boxMorph.FillStyles.Add(fillMorph);

											if (behavior.FilterEffect.SubType == MsoFilterSubType.Out && reveal == true || behavior.FilterEffect.SubType == MsoFilterSubType.In && reveal == false) {
												// Box ring out

												// We need a matching box for this - use 20x20
												// Define start shape (a point in the middle) -> scaling
												boxMorph.StartShape = new Shape();
												// For Out with reveal, or In when hiding, a 20 by 20
												// square whose top-left corner is the box centre
												// grows into the bound rectangle. Both sides have 5
												// records, paired corner for corner.
												boxMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));

												// Define end shape (a point in the middle) -> scaling
												boxMorph.EndShape = new Shape();
												boxMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
											}
											else {
												// Box ring in

												// We need a matching box for this - use 20x20
												// Define start shape (a point in the middle) -> scaling
												boxMorph.StartShape = new Shape();
												// In the other cases the start is the box outline
												// plus a one-unit square at the centre, and the end
												// is the box outline twice. The inner square's
												// corners travel out to the box corners, with 10
												// records per side.
												boxMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												boxMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(bound.Left + bound.Width / 2, bound.Top + bound.Height / 2), fillMorph));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
												boxMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));

												// Define end shape (a point in the middle) -> scaling
												boxMorph.EndShape = new Shape();
												boxMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
												boxMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fillMorph));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
												boxMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));
											}
											writer.Write(boxMorph);
											maskIds.Add(boxMorph.CharacterID);
                                            ConversionContext.Current.Masks[boxMorph.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									// Slide and Wipe share a static mask: a single rectangle
									// covering bound, with no direction, morph or frames built
									// here.
									case MsoFilterType.Slide:
									case MsoFilterType.Wipe:
											// Create shape with solid fill
											ShapeWithStyle wipeShape = new ShapeWithStyle();
											wipeShape.FillStyles.Add(fill);

											// Up left filled in.
											wipeShape.Records.Add(new ShapeRecordChange(new Point(bound.Left, bound.Top), fill));
											wipeShape.Records.Add(new ShapeRecordStraight(new Size(bound.Width, 0)));
											wipeShape.Records.Add(new ShapeRecordStraight(new Size(0, bound.Height)));
											wipeShape.Records.Add(new ShapeRecordStraight(new Size(-bound.Width, 0)));
											wipeShape.Records.Add(new ShapeRecordStraight(new Size(0, -bound.Height)));

											// Create define shape tag
											DefineShape3 wipeDefShape = new DefineShape3();
											// The shape is wrapped in a DefineShape3 tag, which
											// carries the character id.
											wipeDefShape.CharacterID = (ushort)ConversionContext.Current.GetNextID();
											wipeDefShape.Shape = wipeShape;
											writer.Write(wipeDefShape);
											maskIds.Add(wipeDefShape.CharacterID);
                                            ConversionContext.Current.Masks[wipeDefShape.CharacterID] = ids[i];
											maskDepths.Add(origDepth);
										break;
									default: 
										// Every other filter type aborts the whole call. Tags
										// already written for earlier pieces or behaviors stay in
										// the writer.
										throw new Exception("Filter type not supported");
								}
							}
						}
					}
				}
			}

			// Assign output parameters
			idsOut = (ushort[])maskIds.ToArray(typeof(ushort));
			// The ArrayLists become the out arrays in write order, with idsOut[k] paired to
			// depthsOut[k]; when no masks were made, both arrays are empty.
			depthsOut = (ushort[])maskDepths.ToArray(typeof(ushort));
}

	}
}
