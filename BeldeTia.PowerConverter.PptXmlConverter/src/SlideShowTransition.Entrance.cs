/*
 * Turns the slide's EntryEffect into Flash drawing and timing data in one large switch. Each case
 * builds the geometry it needs (morph shapes, static shapes, or sprites of per-frame placements)
 * and writes each definition through the BitStreamWriter. It then registers one or more Animation
 * entries in the AnimationTable, either on the slide itself or on new AnimatedObject masks. All
 * geometry is computed in a stage rectangle anchored at (0, 0) and sized as the presentation times
 * 20. Every definition is written before the AnimatedObject that refers to its CharacterID is
 * inserted, because a SWF character must be defined before it is placed. A few locals (sx, ex, sa,
 * ea, pos, unit) and one Stop action are declared once and reused by whichever single case runs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml.XPath;
using System.Web;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Font = System.Drawing.Font;

using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Morphs;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Actions;
using BeldeTia.PowerConverter;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class SlideShowTransition 
	{
		/// <summary>
		/// Emits the entrance for one slide. Depending on EntryEffect, it either animates
		/// properties of slide directly (X, Y, rotation, scale, alpha) or defines new mask
		/// characters and inserts AnimatedObjects for them into table. It reads the members
		/// EntryEffect and FrameDuration and asks ConversionContext.Current for the presentation
		/// size and for fresh character IDs, so every call consumes new IDs even for the same
		/// transition. An effect with no matching case label adds nothing, since the switch has no
		/// default. FrameDuration serves as a frame count and as a divisor, so the sprite-building
		/// cases need it to be positive and large enough (see Wedge and Wheel).
		/// </summary>
		public void GetTransitionEntranceAnimations(AnimationTable table, AnimatedObject slide, BitStreamWriter writer) 
		{
			// Solid red fill used by the static mask shapes (Strips, Wipe/Uncover) and by the
			// Dissolve square and the RandomBars bar.
			FillStyle fillStyle = new SolidFillStyle(Color.Red);
			// Morph fill with the same colour at both ends, so only geometry changes as a
			// DefineMorphShape's ratio moves. Every morph mask below adds this one style to its
			// FillStyles and names it in each ShapeRecordChange.
			MorphFillStyle	morphFillStyle = new MorphSolidFillStyle(Color.Red, Color.Red);
			// Stage in the ×20 coordinate space that every shape record and matrix below uses,
			// matching the twips of SWF coordinates. For a 720 × 540 presentation this gives Width
			// 14400 and Height 10800, the sizes used in the worked examples below. Left and Top
			// are always 0, which the Comb case relies on by writing literal 0 coordinates.
			Rectangle	stageRect = new Rectangle(0, 0, ConversionContext.Current.Presentation.Width * 20, ConversionContext.Current.Presentation.Height * 20);

			// Scratch values shared by the cases. Strips stores its X start in sx and its Y start
			// in ex, while the straight Wipe/Uncover case reads sx and ex as the X start and end.
			// Because exactly one case runs per call, a value still 0 here is the default those
			// cases count on.
			int	sx = 0, ex = 0;
			// Ratio or Y endpoints. The Split and diagonal Uncover cases set them as morph ratios,
			// while the straight Wipe/Uncover case reads them as the mask's Y start and end, with
			// ea left at 0 so the mask ends aligned with the stage.
			double sa = 0, ea = 0;
			// Outline size for the CircleOut curve records: pos scales the X parts and unit the Y
			// parts of every curve delta.
			int	pos = 0;
			int	unit = 0;
			// Fixed fractions multiplied by pos and unit to build the eight curve records of the
			// CircleOut outline. The X and Y deltas of the eight curves sum to zero with these
			// values, so the outline returns to its start point apart from integer truncation.
			double v = 0.1465;
			double u = 0.207;

			// ve = 1 - v = 0.8535. It offsets the outline's start point from the corner passed to
			// ShapeRecordChange.
			double ve = 1 - v;

			// One Stop action shared by the Wedge sprite and the one- and two-spoke Wheel sprites.
			// It is appended after their last tween frame so the sprite halts there instead of
			// looping back to its first frame, which Flash sprites otherwise do.
			DoAction	stop = new DoAction();
			stop.Actions.Add(new SimpleActionRecord(ActionCode.Stop));

			// Apply a transition effect to an animated object
			// This adds animation commands to the slide's animation table
			// and may add additional child objects with their own animation tables.  
			switch(EntryEffect) {
				// Blinds: a single morph mask of parallel strips. Each strip starts as a 1-twip
				// sliver and ends one tenth of the stage wide (vertical) or tall (horizontal), so
				// all strips open together as the ratio advances.
				case PpEntryEffect.BlindsHorizontal:
				case PpEntryEffect.BlindsVertical:
				{
					DefineMorphShape	blinds = new DefineMorphShape();
					blinds.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					blinds.FillStyles.Add(morphFillStyle);
					blinds.StartShape	=	new Shape();
					blinds.EndShape		=	new Shape();

					int numBlinds = 10;

					if (EntryEffect == PpEntryEffect.BlindsVertical)
					{
						// Steps x by W / 10 up to and including x = W. With W = 14400 the step is
						// 1440 and x takes 0, 1440, …, 14400, giving 11 strips, the last one
						// starting at the right edge.
						for(int x = 0; x < stageRect.Width + stageRect.Width / numBlinds; x += stageRect.Width / numBlinds)
						{
							// The start strip is 1 twip wide and full height. Start and end strips
							// use the same five records (one move, four edges) in the same order,
							// which DefineMorphShape needs because it pairs start and end edges
							// one to one.
							blinds.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x, stageRect.Top), morphFillStyle));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));

							// The end strip begins at the same corner but is W / 10 wide, so
							// interpolation widens each strip rightward from its left edge.
							blinds.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x, stageRect.Top), morphFillStyle));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / numBlinds, 0)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / numBlinds, 0)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						}
					}
					else
					{
						// Horizontal blinds mirror the vertical case. y steps by H / 10 (1080 for
						// H = 10800) through 11 bands, each growing downward from a 1-twip band to
						// H / 10 tall.
						for(int y = 0; y < stageRect.Height + stageRect.Height / numBlinds; y += stageRect.Height / numBlinds)
						{
							blinds.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top + y), morphFillStyle));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
							blinds.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));

							blinds.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top + y), morphFillStyle));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / numBlinds)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
							blinds.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / numBlinds)));
						}
					}

					// The definition is written before the AnimatedObject naming its CharacterID
					// is inserted, keeping the define-before-place order that SWF requires.
					writer.Write(blinds);

					// Mask object for the morph. Depth 0 and ClipDepth 2 are the same pair that
					// every single mask in this method uses.
					AnimatedObject	blindsObject = new AnimatedObject();
					blindsObject.Visibility		=	1;
					blindsObject.ID				=	blinds.CharacterID;
					blindsObject.ClipDepth		=	(ushort)(2);
					blindsObject.Depth			=	(ushort)(0);

					// The Ratio animation drives the morph: in SWF, ratio 0 shows the start shape
					// and 65535 the end shape. It runs over FrameDuration - 1 frames from frame 0,
					// with the object flagged by PlaceAtBegin and RemoveAtEnd.
					Animation	blindsAnimation = new Animation();
					blindsAnimation.Property		=	"Ratio";
					blindsAnimation.Duration		=	FrameDuration - 1;
					blindsAnimation.StartTime		=	0;
					blindsAnimation.PlaceAtBegin	=	true;
					blindsAnimation.RemoveAtEnd		=	true;
					blindsAnimation.StartPosition	=	1;
					blindsAnimation.EndPosition		=	65535;
					blindsAnimation.Relative		=	false;

					table.Insert(blindsObject, blindsAnimation);
					break;
				}
				// Checkerboard: one morph mask of staggered squares, 8 per stage side, each
				// growing from a 1-twip sliver to a full square. Across grows them to the right;
				// Down grows them downward.
				case PpEntryEffect.CheckerboardAcross:
				case PpEntryEffect.CheckerboardDown:
				{
					DefineMorphShape	checkerboard = new DefineMorphShape();
					checkerboard.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					checkerboard.FillStyles.Add(morphFillStyle);
					checkerboard.StartShape		=	new Shape();
					checkerboard.EndShape		=	new Shape();

					int numSquares = 8;
					// With W = 14400 and H = 10800, a square is 1800 × 1350 twips.
					int squareWidth = stageRect.Width / numSquares;
					int squareHeight = stageRect.Height / numSquares;

					if (EntryEffect == PpEntryEffect.CheckerboardAcross)
					{
						// Both loops start one square before the stage and stop one square past
						// it, so x and y each take 10 values (−1800 … 14400 for x). Together with
						// the half-square stagger, this still covers the stage from edge to edge.
						for(int x = -squareWidth; x < stageRect.Width + squareWidth; x += squareWidth)
						{
							int row = 0;
							for(int y = -squareHeight; y < stageRect.Height + squareHeight; y += squareHeight, row++)
							{
								// Odd rows are shifted right by half a square (900 twips in the
								// example). row restarts at 0 for every column because it is
								// declared inside the outer loop.
								int offset = row % 2 == 0 ? 0 : squareWidth / 2;

								// The start square is 1 twip wide and squareHeight tall at the
								// square's left edge. The end square has the same record layout
								// but is squareWidth wide, so each square fills in from left to
								// right.
								checkerboard.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x + offset, stageRect.Top + y), morphFillStyle));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, squareHeight)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -squareHeight)));

								checkerboard.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x + offset, stageRect.Top + y), morphFillStyle));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(squareWidth, 0)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, squareHeight)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(-squareWidth, 0)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -squareHeight)));
							}
						}
					}
					else
					{
						// The Down variant swaps the roles. column counts across the whole outer
						// loop, odd columns are shifted down by squareHeight / 2, and each square
						// starts as a 1-twip band at its top and grows to full height.
						int column = 0;
						for(int x = -squareWidth; x < stageRect.Width + squareWidth; x += squareWidth, column++)
						{
							for(int y = -squareHeight; y < stageRect.Height + squareHeight; y += squareHeight)
							{
								int offset = column % 2 == 0 ? 0 : squareHeight / 2;

								checkerboard.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x, stageRect.Top + y + offset), morphFillStyle));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(squareWidth, 0)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(-squareWidth, 0)));
								checkerboard.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));

								checkerboard.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + x, stageRect.Top + y + offset), morphFillStyle));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(squareWidth, 0)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, squareHeight)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(-squareWidth, 0)));
								checkerboard.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -squareHeight)));
							}
						}
					}

					writer.Write(checkerboard);

					// Same placement as Blinds: Depth 0, ClipDepth 2, and a Ratio tween from 1 to
					// 65535 over FrameDuration - 1 frames.
					AnimatedObject	checkerboardObject = new AnimatedObject();
					checkerboardObject.ID			=	checkerboard.CharacterID;
					checkerboardObject.ClipDepth	=	(ushort)(2);
					checkerboardObject.Depth		=	(ushort)(0);
					checkerboardObject.Visibility	=	1;

					Animation	checkerboardAnimation = new Animation();
					checkerboardAnimation.Property		=	"Ratio";
					checkerboardAnimation.Duration		=	FrameDuration - 1;
					checkerboardAnimation.StartTime		=	0;
					checkerboardAnimation.PlaceAtBegin	=	true;
					checkerboardAnimation.RemoveAtEnd	=	true;
					checkerboardAnimation.StartPosition	=	1;
					checkerboardAnimation.EndPosition	=	65535;
					checkerboardAnimation.Relative		=	false;

					table.Insert(checkerboardObject, checkerboardAnimation);
					break;
				}
				// Cover and Push are handled identically here. Both move slide itself, with no
				// extra mask, along Y from −H (above the stage) to 0 over the full FrameDuration.
				// Only the incoming slide passed to this method is animated.
				case PpEntryEffect.CoverDown:
				case PpEntryEffect.PushDown:
				{
					Animation	coverAnimation = new Animation();
					coverAnimation.Property			=	"Y";
					coverAnimation.StartTime		=	0;
					coverAnimation.Duration			=	FrameDuration;
					coverAnimation.StartPosition	=	-stageRect.Height;
					coverAnimation.EndPosition		=	0;
					table.Insert(slide, coverAnimation);
					break;
				}
				// Starts one stage height below the stage (Y = H = 10800 in the example) and rises
				// to 0.
				case PpEntryEffect.CoverUp:
				case PpEntryEffect.PushUp:
				{
					Animation	coverAnimation = new Animation();
					coverAnimation.Property			=	"Y";
					coverAnimation.StartTime		=	0;
					coverAnimation.Duration			=	FrameDuration;
					coverAnimation.StartPosition	=	stageRect.Height;
					coverAnimation.EndPosition		=	0;
					table.Insert(slide, coverAnimation);
					break;
				}
				// Starts one stage width to the right (X = W) and moves left to 0.
				case PpEntryEffect.CoverLeft:
				case PpEntryEffect.PushLeft:
				{
					Animation	coverAnimation = new Animation();
					coverAnimation.Property			=	"X";
					coverAnimation.StartTime		=	0;
					coverAnimation.Duration			=	FrameDuration;
					coverAnimation.StartPosition	=	stageRect.Width;
					coverAnimation.EndPosition		=	0;
					table.Insert(slide, coverAnimation);
					break;
				}
				// Starts one stage width to the left (X = −W) and moves right to 0.
				case PpEntryEffect.CoverRight:
				case PpEntryEffect.PushRight:
				{
					Animation	coverAnimation = new Animation();
					coverAnimation.Property			=	"X";
					coverAnimation.StartTime		=	0;
					coverAnimation.Duration			=	FrameDuration;
					coverAnimation.StartPosition	=	-stageRect.Width;
					coverAnimation.EndPosition		=	0;
					table.Insert(slide, coverAnimation);
					break;
				}
				// Diagonal cover as two independent entries on slide over the same frames: Y from
				// −H to 0 and X from W to 0. The slide therefore enters from the top-right, moving
				// down and left.
				case PpEntryEffect.CoverLeftDown:
				{
					Animation	coverYAnimation = new Animation();
					coverYAnimation.Property		=	"Y";
					coverYAnimation.StartTime		=	0;
					coverYAnimation.Duration		=	FrameDuration;
					coverYAnimation.StartPosition	=	-stageRect.Height;
					coverYAnimation.EndPosition		=	0;
					table.Insert(slide, coverYAnimation);

					Animation	coverXAnimation = new Animation();
					coverXAnimation.Property		=	"X";
					coverXAnimation.StartTime		=	0;
					coverXAnimation.Duration		=	FrameDuration;
					coverXAnimation.StartPosition	=	stageRect.Width;
					coverXAnimation.EndPosition		=	0;
					table.Insert(slide, coverXAnimation);
					break;
				}
				// Enters from the top-left: X from −W and Y from −H, both to 0. Here the X entry
				// is inserted before the Y entry; both share StartTime 0 and Duration
				// FrameDuration.
				case PpEntryEffect.CoverRightDown:
				{
					Animation	coverXAnimation = new Animation();
					coverXAnimation.Property		=	"X";
					coverXAnimation.StartTime		=	0;
					coverXAnimation.Duration		=	FrameDuration;
					coverXAnimation.StartPosition	=	-stageRect.Width;
					coverXAnimation.EndPosition		=	0;
					table.Insert(slide, coverXAnimation);

					Animation	coverYAnimation = new Animation();
					coverYAnimation.Property		=	"Y";
					coverYAnimation.StartTime		=	0;
					coverYAnimation.Duration		=	FrameDuration;
					coverYAnimation.StartPosition	=	-stageRect.Height;
					coverYAnimation.EndPosition		=	0;
					table.Insert(slide, coverYAnimation);
					break;
				}
				// Enters from the bottom-right: X from W and Y from H, both to 0.
				case PpEntryEffect.CoverLeftUp:
				{
					Animation	coverXAnimation = new Animation();
					coverXAnimation.Property		=	"X";
					coverXAnimation.StartTime		=	0;
					coverXAnimation.Duration		=	FrameDuration;
					coverXAnimation.StartPosition	=	stageRect.Width;
					coverXAnimation.EndPosition		=	0;
					table.Insert(slide, coverXAnimation);

					Animation	coverYAnimation = new Animation();
					coverYAnimation.Property		=	"Y";
					coverYAnimation.StartTime		=	0;
					coverYAnimation.Duration		=	FrameDuration;
					coverYAnimation.StartPosition	=	stageRect.Height;
					coverYAnimation.EndPosition		=	0;
					table.Insert(slide, coverYAnimation);
					break;
				}
				// Enters from the bottom-left: X from −W and Y from H, both to 0.
				case PpEntryEffect.CoverRightUp:
				{
					Animation	coverXAnimation = new Animation();
					coverXAnimation.Property		=	"X";
					coverXAnimation.StartTime		=	0;
					coverXAnimation.Duration		=	FrameDuration;
					coverXAnimation.StartPosition	=	-stageRect.Width;
					coverXAnimation.EndPosition		=	0;
					table.Insert(slide, coverXAnimation);

					Animation	coverYAnimation = new Animation();
					coverYAnimation.Property		=	"Y";
					coverYAnimation.StartTime		=	0;
					coverYAnimation.Duration		=	FrameDuration;
					coverYAnimation.StartPosition	=	stageRect.Height;
					coverYAnimation.EndPosition		=	0;
					table.Insert(slide, coverYAnimation);
					break;
				}
				// CircleOut: a morph whose start and end shapes each hold the stage rectangle
				// followed by an eight-curve outline. The start outline is scaled to twice the
				// stage size and the end outline to 20 × 20 twips, so both shapes have identical
				// records and the ratio can interpolate them edge by edge.
				case PpEntryEffect.CircleOut:
				{
					DefineMorphShape	circleOut = new DefineMorphShape();
					circleOut.FillStyles.Add(morphFillStyle);
					circleOut.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();

					if (EntryEffect == PpEntryEffect.CircleOut)
					{
						// Start outline size: pos = 2W = 28800 and unit = 2H = 21600 in the
						// example.
						pos = stageRect.Width * 2;
						unit = stageRect.Height * 2;

						circleOut.StartShape = new Shape();
						// First subpath of both shapes: the stage rectangle, traced down, right,
						// up, then left from the top-left corner.
						circleOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top),	morphFillStyle));
						circleOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						circleOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						circleOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						circleOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// Start point of the large outline, worked through: x = (int)(0 − 7200 +
						// 0.8535 × 28800) = 17380 and y = (int)(0 − 5400 + 0.8535 × 21600) =
						// 13035. The cast truncates the whole sum.
						circleOut.StartShape.Records.Add(new ShapeRecordChange(new Point((int)(stageRect.Left - stageRect.Width / 2 + ve * pos), (int)(stageRect.Top - stageRect.Height / 2 + ve * unit)), morphFillStyle));
						// Each curve record takes a control delta and an anchor delta relative to
						// the current point. The eight records go left twice, up twice, right
						// twice, then down twice, with X parts scaled by pos and Y parts by unit.
						// The end shape repeats the same pattern with its own pos and unit.
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-v * pos), (int)(v * unit)), new Size((int)(-u * pos), 0)));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-u * pos), 0), new Size((int)(-v * pos), (int)(-v * unit))));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(-v * pos), (int)(-v * unit)), new Size(0, (int)(-u * unit))));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-u * unit)), new Size((int)(v * pos), (int)(-v * unit))));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(v * pos), (int)(-v * unit)), new Size((int)(u * pos), 0)));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(u * pos), 0), new Size((int)(v * pos), (int)(v * unit))));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size((int)(v * pos), (int)(v * unit)), new Size(0, (int)(u * unit))));
						circleOut.StartShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(u * unit)), new Size((int)(-v * pos), (int)(v * unit))));

						// The end outline uses pos = unit = 20, so each delta is only a few twips:
						// u × 20 = 4.14 truncates to 4, and v × 20 = 2.93 truncates to 2.
						pos = 20;
						unit = 20;

						circleOut.EndShape = new Shape();
						circleOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						circleOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						circleOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						circleOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						circleOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// The small outline's start is measured from the stage centre (7200, 5400
						// in the example) plus ve × 20 ≈ 17 twips on each axis, giving (7217,
						// 5417), so the tiny outline sits at the middle of the stage.
						circleOut.EndShape.Records.Add(new ShapeRecordChange(new Point((int)(stageRect.Left + stageRect.Width / 2 + ve * pos), (int)(stageRect.Top + stageRect.Height / 2 + ve * unit)), morphFillStyle));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-v * pos), (int)(v * unit)), new Size((int)(-u * pos), 0)));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-u * pos), 0), new Size((int)(-v * pos), (int)(-v * unit))));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(-v * pos), (int)(-v * unit)), new Size(0, (int)(-u * unit))));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(-u * unit)), new Size((int)(v * pos), (int)(-v * unit))));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(v * pos), (int)(-v * unit)), new Size((int)(u * pos), 0)));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(u * pos), 0), new Size((int)(v * pos), (int)(v * unit))));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size((int)(v * pos), (int)(v * unit)), new Size(0, (int)(u * unit))));
						circleOut.EndShape.Records.Add(new ShapeRecordCurved(new Size(0, (int)(u * unit)), new Size((int)(-v * pos), (int)(v * unit))));
					}

					writer.Write(circleOut);

					AnimatedObject	circleOutObject = new AnimatedObject();
					circleOutObject.Visibility	=	1;
					circleOutObject.ID			=	circleOut.CharacterID;
					circleOutObject.ClipDepth	=	(ushort)(2);
					circleOutObject.Depth		=	(ushort)(0);

					// Unlike Blinds, this ratio starts at 0, so the first frame shows exactly the
					// start shape.
					Animation	circleOutAnimation = new Animation();
					circleOutAnimation.Property			=	"Ratio";
					circleOutAnimation.Duration			=	FrameDuration - 1;
					circleOutAnimation.StartTime		=	0;
					circleOutAnimation.PlaceAtBegin		=	true;
					circleOutAnimation.RemoveAtEnd		=	true;
					circleOutAnimation.StartPosition	=	0;
					circleOutAnimation.EndPosition		=	65535;
					circleOutAnimation.Relative			=	false;

					table.Insert(circleOutObject, circleOutAnimation);

					break;
				}
				// Newsflash animates slide itself, with no mask. Rotation goes from 0 to −360
				// while both scales go from 0 to 1, all starting at frame 0 and lasting
				// FrameDuration frames.
				case PpEntryEffect.Newsflash:
				{
					Animation	rotationAnimation = new Animation();
					rotationAnimation.Property			=	"Rotation";
					rotationAnimation.StartTime			=	0;
					rotationAnimation.Duration			=	FrameDuration;
					rotationAnimation.StartPosition		=	0;
					rotationAnimation.EndPosition		=	-360;
					table.Insert(slide, rotationAnimation);

					Animation	yScaleAnimation = new Animation();
					yScaleAnimation.Property			=	"ScaleY";
					yScaleAnimation.StartTime			=	0;
					yScaleAnimation.Duration			=	FrameDuration;
					yScaleAnimation.StartPosition		=	0;
					yScaleAnimation.EndPosition			=	1;
					table.Insert(slide, yScaleAnimation);

					Animation	xScaleAnimation = new Animation();
					xScaleAnimation.Property			=	"ScaleX";
					xScaleAnimation.StartTime			=	0;
					xScaleAnimation.Duration			=	FrameDuration;
					xScaleAnimation.StartPosition		=	0;
					xScaleAnimation.EndPosition			=	1;
					table.Insert(slide, xScaleAnimation);
				}
					break;
				// Comb: two morph masks over alternate strips. maskMorphLeft covers the even
				// strips and grows from the left (or top) edge; maskMorphRight covers the odd
				// strips and grows from the right (or bottom) edge. slide moves one way, while a
				// second placement of the same character, named Mask, moves the opposite way under
				// the right-hand mask.
				case PpEntryEffect.CombHorizontal:
				case PpEntryEffect.CombVertical:
				{
					DefineMorphShape	maskMorphLeft = new DefineMorphShape();
					maskMorphLeft.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					maskMorphLeft.FillStyles.Add(morphFillStyle);
					maskMorphLeft.StartShape	=	new Shape();
					maskMorphLeft.EndShape		=	new Shape();

					DefineMorphShape	maskMorphRight = new DefineMorphShape();
					maskMorphRight.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorphRight.FillStyles.Add(morphFillStyle);
					maskMorphRight.StartShape	=	new Shape();
					maskMorphRight.EndShape		=	new Shape();

					// Ten strips in all. Indices 0, 2, 4, 6, 8 go to the left mask and 1, 3, 5, 7,
					// 9 to the right mask, each H / 10 = 1080 twips tall in the horizontal comb.
					int numSplines = 10;

					if (EntryEffect == PpEntryEffect.CombHorizontal)
					{
						for(int i = 0; i < numSplines; i+= 2)
						{
							// Strip i starts at y = i × H / 10, e.g. 4320 for i = 4. Its start
							// shape is 1 twip wide at x = 0 and its end shape spans the full
							// width, so it widens rightward.
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordChange(new Point(0, i * stageRect.Height / numSplines), morphFillStyle));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / numSplines)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / numSplines)));	

							maskMorphLeft.EndShape.Records.Add(new ShapeRecordChange(new Point(0, i * stageRect.Height / numSplines), morphFillStyle));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / numSplines)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / numSplines)));
						}

						for(int i = 1; i < numSplines; i+= 2)
						{
							// Odd strips are anchored at x = W and drawn leftward. The start shape
							// is 1 twip wide and the end shape W wide, so they widen from the
							// right edge.
							maskMorphRight.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Width, i * stageRect.Height / numSplines), morphFillStyle));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / numSplines)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / numSplines)));

							maskMorphRight.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Width, i * stageRect.Height / numSplines), morphFillStyle));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / numSplines)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / numSplines)));
						}
					}
					else
					{
						// The vertical comb uses columns W / 10 = 1440 twips wide. Even columns
						// start as a 1-twip band at the top and grow down to full height.
						for(int i = 0; i < numSplines; i+= 2)
						{
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordChange(new Point(i * stageRect.Width / numSplines, 0), morphFillStyle));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / numSplines, 0)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
							maskMorphLeft.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / numSplines, 0)));	

							maskMorphLeft.EndShape.Records.Add(new ShapeRecordChange(new Point(i * stageRect.Width / numSplines, 0), morphFillStyle));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / numSplines, 0)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
							maskMorphLeft.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / numSplines, 0)));
						}

						for(int i = 1; i < numSplines; i+= 2)
						{
							// Odd columns are anchored at y = H. Their end shape's first edge runs
							// −H, so they grow upward from the bottom edge.
							maskMorphRight.StartShape.Records.Add(new ShapeRecordChange(new Point(i * stageRect.Width / numSplines, stageRect.Height), morphFillStyle));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / numSplines, 0)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
							maskMorphRight.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / numSplines, 0)));

							maskMorphRight.EndShape.Records.Add(new ShapeRecordChange(new Point(i * stageRect.Width / numSplines, stageRect.Height), morphFillStyle));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / numSplines, 0)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
							maskMorphRight.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / numSplines, 0)));
						}
					}

					writer.Write(maskMorphLeft);
					writer.Write(maskMorphRight);

					// A second placement of the slide's own character (slide.ID) at depth 4, named
					// Mask. Only the odd-strip mask is paired with it (see maskObjectRight).
					AnimatedObject maskObject = new AnimatedObject();
					maskObject.ID			=	slide.ID;
					maskObject.Depth		=	(ushort)(4);
					maskObject.Name			=	"Mask";
					maskObject.Visibility	=	1;

					if (EntryEffect == PpEntryEffect.CombHorizontal)
					{
						// Horizontal comb: the copy moves X from W to 0 over FrameDuration - 1
						// frames with the place and remove flags set. Meanwhile slide moves X from
						// −W to 0 over FrameDuration frames, so the two placements converge on 0
						// from opposite sides.
						Animation	maskAnimation = new Animation();
						maskAnimation.StartPosition		=	stageRect.Width;
						maskAnimation.EndPosition		=	0;
						maskAnimation.PlaceAtBegin		=	true;
						maskAnimation.RemoveAtEnd		=	true;
						maskAnimation.Duration			=	FrameDuration - 1;
						maskAnimation.Property			=	"X";

						table.Insert(maskObject, maskAnimation);

						Animation	slideAnimation = new Animation();
						slideAnimation.StartPosition	=	-stageRect.Width;
						slideAnimation.Duration			=	FrameDuration;
						slideAnimation.EndPosition		=	0;
						slideAnimation.Property			=	"X";

						table.Insert(slide, slideAnimation);
					}
					else
					{
						// The vertical comb uses the same pairing on Y: the copy from H to 0, and
						// the slide from −H to 0.
						Animation	maskAnimation			=	new Animation();
						maskAnimation.StartPosition		=	stageRect.Height;
						maskAnimation.EndPosition		=	0;
						maskAnimation.PlaceAtBegin		=	true;
						maskAnimation.RemoveAtEnd		=	true;
						maskAnimation.Duration			=	FrameDuration - 1;
						maskAnimation.Property			=	"Y";

						table.Insert(maskObject, maskAnimation);

						Animation	slideAnimation	=	new Animation();
						slideAnimation.StartPosition	=	-stageRect.Height;
						slideAnimation.Duration			=	FrameDuration;
						slideAnimation.EndPosition		=	0;
						slideAnimation.Property			=	"Y";

						table.Insert(slide, slideAnimation);
					}

					// The even-strip mask uses the standard Depth 0 / ClipDepth 2 pair, like every
					// single-mask case.
					AnimatedObject	maskObjectLeft = new AnimatedObject();
					maskObjectLeft.Visibility		=	1;
					maskObjectLeft.ID				=	maskMorphLeft.CharacterID;
					maskObjectLeft.ClipDepth		=	(ushort)(2);
					maskObjectLeft.Depth			=	(ushort)(0);

					Animation	maskAnimationLeft = new Animation();
					maskAnimationLeft.Property			=	"Ratio";
					maskAnimationLeft.Duration			=	FrameDuration - 1;
					maskAnimationLeft.StartTime			=	0;
					maskAnimationLeft.PlaceAtBegin		=	true;
					maskAnimationLeft.RemoveAtEnd		=	true;
					maskAnimationLeft.StartPosition		=	1;
					maskAnimationLeft.EndPosition		=	65535;
					maskAnimationLeft.Relative			=	false;

					table.Insert(maskObjectLeft, maskAnimationLeft);

					// The odd-strip mask sits one depth below the copy: Depth = 4 − 1 = 3 and
					// ClipDepth = 4, pairing it with the copy at depth 4. Changing
					// maskObject.Depth moves both values together.
					AnimatedObject	maskObjectRight = new AnimatedObject();
					maskObjectRight.Visibility		=	1;
					maskObjectRight.ID				=	maskMorphRight.CharacterID;
					maskObjectRight.ClipDepth		=	(ushort)(maskObject.Depth);
					maskObjectRight.Depth			=	(ushort)(maskObject.Depth - 1);

					Animation	maskAnimationRight = new Animation();
					maskAnimationRight.Property			=	"Ratio";
					maskAnimationRight.Duration			=	FrameDuration - 1;
					maskAnimationRight.StartTime		=	0;
					maskAnimationRight.PlaceAtBegin		=	true;
					maskAnimationRight.RemoveAtEnd		=	true;
					maskAnimationRight.StartPosition	=	1;
					maskAnimationRight.EndPosition		=	65535;
					maskAnimationRight.Relative			=	false;

					table.Insert(maskObjectRight, maskAnimationRight);

					break;
				}
				// Fades through black in two halves. A black full-stage rectangle fades in over
				// the first half while slide is held at alpha 0; the rectangle is then taken away
				// and slide fades from 0 to 255 over the second half. With FrameDuration = 30 each
				// half is 15 frames; with 31 they are still 15 each because of integer division.
				case PpEntryEffect.Fade:
				{
					// A static DefineShape3 rather than a morph, since only the rectangle's alpha
					// changes.
					DefineShape3	blackRect = new DefineShape3();
					blackRect.CharacterID = (ushort)ConversionContext.Current.GetNextID();

						SolidFillStyle	blackRectFillStyle= new SolidFillStyle(Color.FromArgb(0, 0, 0));
						ShapeWithStyle	blackRectShape = new ShapeWithStyle();
						blackRectShape.FillStyles.Add(blackRectFillStyle);

						blackRectShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left,  stageRect.Top), blackRectFillStyle));
						blackRectShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						blackRectShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						blackRectShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						blackRectShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));

						blackRect.Shape = blackRectShape;

					writer.Write(blackRect);

					AnimatedObject	blackRectObject = new AnimatedObject();
					blackRectObject.Depth		=	(ushort)(0);
					blackRectObject.ID			=	blackRect.CharacterID;
					// Bounds come from the drawn outline, which spans the whole stage.
					blackRectObject.Bounds		=	blackRectShape.GetBounds();
					blackRectObject.Visibility	=	1;

					// The rectangle is placed at frame 0 and faded from alpha 0 to 255 over
					// FrameDuration / 2 frames. RemoveAtEnd is false, so it stays for the second
					// entry below.
					Animation	blackRect_start_animation = new Animation();
					blackRect_start_animation.PlaceAtBegin		=	true;
					blackRect_start_animation.RemoveAtEnd		=	false;
					blackRect_start_animation.StartPosition		=	0;
					blackRect_start_animation.EndPosition		=	255;
					blackRect_start_animation.StartTime			=	0;
					blackRect_start_animation.Duration			=	FrameDuration / 2;
					blackRect_start_animation.Property			=	"Alpha";

					table.Insert(blackRectObject, blackRect_start_animation);

					// Holds the slide at alpha 0 (start and end both 0) during the first half, so
					// only the darkening rectangle shows.
					Animation	slide_start_animation = new Animation();
					slide_start_animation.Property	= "Alpha";
					slide_start_animation.StartTime = 0;
					slide_start_animation.Duration = FrameDuration / 2;
					slide_start_animation.StartPosition = 0;
					slide_start_animation.EndPosition = 0;

					table.Insert(slide, slide_start_animation);

					// A second entry for the same rectangle. It starts at FrameDuration / 2, does
					// not place the rectangle again (PlaceAtBegin false), and is flagged for
					// removal at its end. Its X start and end are left at the Animation defaults.
					Animation	blackRect_stop_animation = new Animation();
					blackRect_stop_animation.PlaceAtBegin	= false;
					blackRect_stop_animation.RemoveAtEnd		= true;
					blackRect_stop_animation.StartTime		= FrameDuration / 2;
					blackRect_stop_animation.Duration		= FrameDuration / 2;
					blackRect_stop_animation.Property		= "X";

					table.Insert(blackRectObject, blackRect_stop_animation);

					// Slide alpha rises from 0 to 255 over the second half, starting at the frame
					// where the first half ended.
					Animation	slide_stop_animation = new Animation();
					slide_stop_animation.Property	= "Alpha";
					slide_stop_animation.StartTime	= FrameDuration / 2;
					slide_stop_animation.Duration	= FrameDuration / 2;
					slide_stop_animation.StartPosition = 0;
					slide_stop_animation.EndPosition	= 255;

					table.Insert(slide, slide_stop_animation);

					break;
				}

				// DiamondOut: a morph from the stage rectangle plus a diamond larger than the
				// stage, to the stage rectangle plus a 2-twip diamond at the centre. Each subpath
				// has the same records in the same order.
				case PpEntryEffect.DiamondOut:
				{
					DefineMorphShape	diamondOut = new DefineMorphShape();
					diamondOut.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();

					diamondOut.FillStyles.Add(morphFillStyle);

					if (EntryEffect == PpEntryEffect.DiamondOut)
					{
						diamondOut.StartShape		=	new Shape();
						diamondOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// The large diamond is traced from its left vertex at (−1.5W, H/2) using
						// edges of (±2W, ±2H). In the example its vertices are (−21600, 5400),
						// (7200, −16200), (36000, 5400) and (7200, 27000), centred on the stage
						// centre (7200, 5400). A stage corner lies a quarter of the half-width
						// plus a quarter of the half-height from that centre, so the whole stage
						// is inside.
						diamondOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left - stageRect.Width * 3 / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * stageRect.Width, -2 * stageRect.Height)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(2 * stageRect.Width, 2 * stageRect.Height)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * stageRect.Width, 2 * stageRect.Height)));
						diamondOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-2 * stageRect.Width, -2 * stageRect.Height)));

						diamondOut.EndShape = new Shape();
						diamondOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// The end diamond starts at the stage centre and has unit edges, so it is
						// 2 twips across and pairs edge for edge with the large one.
						diamondOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, -1)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 1)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 1)));
						diamondOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, -1)));
					}

					writer.Write(diamondOut);

					AnimatedObject	diamondOutObject = new AnimatedObject();
					diamondOutObject.Visibility		=	1;
					diamondOutObject.ID				=	diamondOut.CharacterID;
					diamondOutObject.ClipDepth		=	(ushort)(2);
					diamondOutObject.Depth			=	(ushort)(0);
		
					// Ratio 0 → 65535 over FrameDuration - 1 frames interpolates from the start
					// shape to the end shape.
					Animation	diamondOutAnimation = new Animation();
					diamondOutAnimation.Property			=	"Ratio";
					diamondOutAnimation.Duration			=	FrameDuration - 1;
					diamondOutAnimation.StartTime			=	0;
					diamondOutAnimation.PlaceAtBegin		=	true;
					diamondOutAnimation.RemoveAtEnd			=	true;
					diamondOutAnimation.StartPosition		=	0;
					diamondOutAnimation.EndPosition			=	65535;
					diamondOutAnimation.Relative			=	false;
					
					table.Insert(diamondOutObject, diamondOutAnimation);
					break;
				}
				// These objects are the same, with the sign of some vars inverted
				case PpEntryEffect.BoxOut:
				// BoxOut and BoxIn share one morph variable and one Animation. BoxIn plays the
				// ratio from 65535 down to 0, i.e. from its end shape back to its start shape.
				case PpEntryEffect.BoxIn:
				{
					DefineMorphShape	boxOut = new DefineMorphShape();
					boxOut.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					boxOut.FillStyles.Add(morphFillStyle);

					if (EntryEffect == PpEntryEffect.BoxOut)
					{
						// BoxOut start: a 20 × 20-twip square whose top-left corner is the stage
						// centre. End: the whole stage. Both are one subpath of four edges, so the
						// square grows to fill the stage.
						boxOut.StartShape		=	new Shape();
						boxOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));

						boxOut.EndShape = new Shape();
						boxOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
					}
					else
					{
						// BoxIn start: the stage rectangle followed by a 1-twip square at the
						// centre.
						boxOut.StartShape = new Shape();
						boxOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));

						boxOut.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
						boxOut.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));

						// BoxIn end: two coincident stage rectangles, which gives the second
						// subpath the same record layout as the centre square it morphs from.
						boxOut.EndShape = new Shape();
						boxOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));

						boxOut.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						boxOut.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
					}

					writer.Write(boxOut);

					AnimatedObject	boxOutObject = new AnimatedObject();
					boxOutObject.Visibility		=	1;
					boxOutObject.ID				=	boxOut.CharacterID;
					boxOutObject.ClipDepth		=	(ushort)(2);
					boxOutObject.Depth			=	(ushort)(0);
		
					Animation	boxOutAnimation = new Animation();
					boxOutAnimation.Property		=	"Ratio";
					// Box uses the full FrameDuration rather than FrameDuration - 1 like the other
					// masks.
					boxOutAnimation.Duration		=	FrameDuration;
					boxOutAnimation.StartTime		=	0;
					boxOutAnimation.PlaceAtBegin	=	true;
					boxOutAnimation.RemoveAtEnd		=	true;

					// Because the ratio runs backwards, BoxIn's first frame shows the two stage
					// rectangles and its last frame shows the stage rectangle with the centre
					// square.
					if (EntryEffect == PpEntryEffect.BoxIn)
					{
						boxOutAnimation.StartPosition	=	65535;
						boxOutAnimation.EndPosition		=	0;
						boxOutAnimation.Relative		=	false;
						
						table.Insert(boxOutObject, boxOutAnimation);
					}
					else
					{
						boxOutAnimation.StartPosition	=	0;
						boxOutAnimation.EndPosition		=	65535;
						boxOutAnimation.Relative		=	false;

						table.Insert(boxOutObject, boxOutAnimation);
					}
					break;
				}
				// Plain fade: slide's alpha goes from 0 to 255 over FrameDuration frames, with no
				// mask and no extra object.
				case PpEntryEffect.FadeSmoothly:
				{
					Animation	fade_in_animation = new Animation();
					fade_in_animation.Property	= "Alpha";
					fade_in_animation.StartTime = 0;
					fade_in_animation.Duration = FrameDuration;
					fade_in_animation.StartPosition = 0;
					fade_in_animation.EndPosition = 255;

					table.Insert(slide, fade_in_animation);
					break;
				}
				
				// Dissolve: the mask is a sprite that adds randomly chosen grid squares frame by
				// frame.
				case PpEntryEffect.Dissolve:
				{
					// A 25 × 25 grid, so the list holds 625 cell coordinates (column i, row j).
					// Cells are removed as they are placed, so no cell is placed twice.
					int numSquares = 25;
					ArrayList squares = new ArrayList();
					for(int i = 0; i < numSquares; i++)
					{
						for(int j = 0; j < numSquares; j++)
						{
							squares.Add(new Point(i, j));
						}
					}

					// Cell size by integer division: 576 × 432 twips for a 14400 × 10800 stage.
					int squareWidth = stageRect.Width / numSquares;
					int squareHeight = stageRect.Height / numSquares;

					DefineShape3 dissolveSquare = new DefineShape3();
					dissolveSquare.Shape.FillStyles.Add(fillStyle);
					dissolveSquare.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), fillStyle));
					// Each square is drawn 20 twips wider and taller than a cell, so neighbouring
					// squares overlap rather than meeting exactly at truncated cell edges.
					dissolveSquare.Shape.Records.Add(new ShapeRecordStraight(new Size(squareWidth + 20, 0)));
					dissolveSquare.Shape.Records.Add(new ShapeRecordStraight(new Size(0, squareHeight + 20)));
					dissolveSquare.Shape.Records.Add(new ShapeRecordStraight(new Size(-squareWidth - 20, 0)));
					dissolveSquare.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -squareHeight - 20)));
					dissolveSquare.CharacterID = (ushort)ConversionContext.Current.GetNextID();

					writer.Write(dissolveSquare);

					DefineSprite	dissolveSquares = new DefineSprite();
					// Random() without a seed is seeded from the system clock, so the order in
					// which cells appear differs between exports.
					Random	dissolveRandom = new Random();

					// One sprite frame per step of FrameDuration. Each frame adds about 625 /
					// FrameDuration squares, e.g. 25 per frame for FrameDuration = 25, with any
					// remainder spread over the frames so that all 625 cells are placed.
					for(int j = 0; j < FrameDuration; j++)
					{
						for(int i = 0; i < (j + 1) * numSquares * numSquares / FrameDuration - j * numSquares * numSquares / FrameDuration; i++)
						{
							// Picks a random index into the cells still in the list; the list
							// shrinks by one with every placement.
							int index = dissolveRandom.Next(squares.Count);
							Point square = (Point)squares[index];
							Matrix matrix = new Matrix();
							// Moves the square from its drawn origin (0, 0) to the cell's top-left
							// corner; cell (3, 2) lands at (1728, 864) in the example.
							matrix.Translation = new Point(stageRect.Left + square.X * squareWidth, stageRect.Top + square.Y * squareHeight);
							// The depth is the number of cells still in the list before removal,
							// which drops by one after every placement (625, 624, …). Every square
							// therefore gets its own depth, and later squares sit below earlier
							// ones.
							dissolveSquares.Tags.Add(new PlaceObject2(dissolveSquare.CharacterID, (ushort)squares.Count, false, matrix));
							squares.RemoveAt(index);
						}
						// ShowFrame closes the frame, so all squares placed since the previous
						// ShowFrame appear together.
						dissolveSquares.Tags.Add(new ShowFrame());
					}
					// The sprite's ID is taken only now, after the square's ID, and the square
					// definition was already written above, so it precedes the sprite that places
					// it.
					dissolveSquares.CharacterID = (ushort)ConversionContext.Current.GetNextID();
					writer.Write(dissolveSquares);

					AnimatedObject	dissolveObject = new AnimatedObject();
					dissolveObject.ID			=	dissolveSquares.CharacterID;
					dissolveObject.ClipDepth	=	(ushort)(2);
					dissolveObject.Depth		=	(ushort)(0);
					dissolveObject.Visibility	=	1;

					// An X tween from 0 to 0 changes nothing. The entry gives the table a record
					// that places the sprite at frame 0 and removes it after FrameDuration - 1
					// frames, while the sprite's own frames produce the dissolve.
					Animation	dissolveAnimation = new Animation();
					dissolveAnimation.Property			=	"X";
					dissolveAnimation.Duration			=	FrameDuration - 1;
					dissolveAnimation.StartTime			=	0;
					dissolveAnimation.PlaceAtBegin		=	true;
					dissolveAnimation.RemoveAtEnd		=	true;
					dissolveAnimation.StartPosition		=	0;
					dissolveAnimation.EndPosition		=	0;

					table.Insert(dissolveObject, dissolveAnimation);
					break;
				}

				// Random bars: like Dissolve, but with 100 full-width (horizontal) or full-height
				// (vertical) bars placed in random order.
				case PpEntryEffect.RandomBarsHorizontal:
				case PpEntryEffect.RandomBarsVertical:
				{
					int numBars = 100;
					ArrayList bars = new ArrayList();
					for(int i = 0; i < numBars; i++)
					{
						bars.Add(i);
					}
					
					int width;
					int height;
						
					// Bar size: 14400 × 108 twips for horizontal bars, or 144 × 10800 for vertical
					// bars, in the example stage.
					if (EntryEffect == PpEntryEffect.RandomBarsHorizontal)
					{
						width = stageRect.Width;
						height = stageRect.Height / numBars;
					}
					else
					{
						width = stageRect.Width / numBars;
						height = stageRect.Height;
					}
						
					DefineShape3 randomBar = new DefineShape3();
					randomBar.Shape.FillStyles.Add(fillStyle);
					randomBar.Shape.Records.Add(new ShapeRecordChange(new Point(0, 0), fillStyle));
					randomBar.Shape.Records.Add(new ShapeRecordStraight(new Size(width, 0)));
					randomBar.Shape.Records.Add(new ShapeRecordStraight(new Size(0, height)));
					randomBar.Shape.Records.Add(new ShapeRecordStraight(new Size(-width, 0)));
					randomBar.Shape.Records.Add(new ShapeRecordStraight(new Size(0, -height)));
					randomBar.CharacterID = (ushort)ConversionContext.Current.GetNextID();

					writer.Write(randomBar);

					DefineSprite	randomBars = new DefineSprite();
					Random	randomBarsRandom = new Random();

					for(int j = 0; j < FrameDuration; j++)
					{
						// numBars / FrameDuration bars per frame, e.g. 4 per frame for
						// FrameDuration = 25, which places all 100 bars in 25 frames.
						for(int i = 0; i < numBars / FrameDuration; i++)
						{
							int index = randomBarsRandom.Next(bars.Count - 1);
							int bar = (int)bars[index];
							Matrix matrix = new Matrix();
							// The bar index times the bar size gives the offset along the only
							// axis that varies; horizontal bar 37 lands at y = 37 × 108 = 3996.
							if (EntryEffect == PpEntryEffect.RandomBarsHorizontal)
								matrix.Translation = new Point(stageRect.Left, stageRect.Top + bar * height);
							else
								matrix.Translation = new Point(stageRect.Left + bar * width, stageRect.Top);
							// Depth j × 100 + i: frame 3 with 4 bars per frame uses depths
							// 300–303. Depths therefore grow with time and never repeat while
							// fewer than 100 bars go into one frame.
							randomBars.Tags.Add(new PlaceObject2(randomBar.CharacterID, (ushort)(j * numBars + i), false, matrix));
							bars.RemoveAt(index);
						}
						randomBars.Tags.Add(new ShowFrame());
					}
					// One more empty frame follows the last bar frame, giving the sprite
					// FrameDuration + 1 frames.
					randomBars.Tags.Add(new ShowFrame());
					randomBars.CharacterID = (ushort)ConversionContext.Current.GetNextID();
					writer.Write(randomBars);

					AnimatedObject	randomBarObject = new AnimatedObject();
					randomBarObject.Visibility	=	1;
					randomBarObject.ID			=	randomBars.CharacterID;
					randomBarObject.ClipDepth	=	(ushort)(2);
					randomBarObject.Depth		=	(ushort)(0);

					// As with Dissolve, an X tween from 0 to 0 only keeps the sprite placed for
					// the transition.
					Animation	randomBarAnimation = new Animation();
					randomBarAnimation.Property			=	"X";
					randomBarAnimation.Duration			=	FrameDuration - 1;
					randomBarAnimation.StartTime		=	0;
					randomBarAnimation.PlaceAtBegin		=	true;
					randomBarAnimation.RemoveAtEnd		=	true;
					randomBarAnimation.StartPosition	=	0;
					randomBarAnimation.EndPosition		=	0;

					table.Insert(randomBarObject, randomBarAnimation);
					break;
				}
				
				// Strips: a static slanted mask twice as wide as the stage slides horizontally
				// across it. The four variants differ in which side carries the diagonal edge and
				// in the X start and end.
				case PpEntryEffect.StripsLeftUp:
				case PpEntryEffect.StripsRightUp:
				case PpEntryEffect.StripsRightDown:
				case PpEntryEffect.StripsLeftDown:
				{
					// Uses the plain fillStyle in a static DefineShape3, since the outline never
					// changes; only the object's X moves.
					ShapeWithStyle maskShape = new ShapeWithStyle();
					maskShape.FillStyles.Add(fillStyle);

					if (EntryEffect == PpEntryEffect.StripsLeftUp)
					{
						// LeftUp outline: (0,0) → (W,0) → (W,H) → (−W,H) → back to (0,0), so its
						// left side is a diagonal from (−W,H) at the bottom to (0,0) at the top.
						maskShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), fillStyle));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width * 2, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, -stageRect.Height)));
					}
					else if (EntryEffect == PpEntryEffect.StripsRightUp)
					{
						// RightUp outline: (0,0) → (W,0) → (2W,H) → (0,H) → (0,0), putting the
						// diagonal on the right side.
						maskShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), fillStyle));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, stageRect.Height)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width * 2, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
					}
					else if (EntryEffect == PpEntryEffect.StripsLeftDown)
					{
						// LeftDown outline: (0,0) → (2W,0) → (2W,H) → (W,H) → (0,0), with the
						// diagonal running from (W,H) at the bottom to (0,0) at the top-left.
						maskShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), fillStyle));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width * 2, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, -stageRect.Height)));
					}
					else if (EntryEffect == PpEntryEffect.StripsRightDown)
					{
						// RightDown outline starts one stage width to the left: (−W,0) → (W,0) →
						// (0,H) → (−W,H) → (−W,0), with the diagonal running from (W,0) at the top
						// to (0,H) at the bottom.
						maskShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left - stageRect.Width, stageRect.Top), fillStyle));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width * 2, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, stageRect.Height)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
						maskShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
					}
	
					// The shape ID is taken after the outline is complete, and the definition is
					// written before the object that refers to it.
					DefineShape3	maskMorph = new DefineShape3();
					maskMorph.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph.Shape				=	maskShape;

					writer.Write(maskMorph);

					// sx is reused as the X start and ex as the Y start; endX and endY begin at
					// the stage origin.
					sx = stageRect.Left;
					ex = stageRect.Top;
					int endX = stageRect.Left;
					int endY = stageRect.Top;

					// RightUp: X goes from −W (−14400) to 0.
					if (EntryEffect == PpEntryEffect.StripsRightUp)
					{
						sx -= stageRect.Width;
					}
					// RightDown: X goes from −W to +W, a travel of 2W (28800 twips).
					if (EntryEffect == PpEntryEffect.StripsRightDown)
					{
						sx -= stageRect.Width;
						endX = endX + stageRect.Width;
					}
					// LeftUp: X goes from +W to 0.
					if (EntryEffect == PpEntryEffect.StripsLeftUp)
					{
						sx += stageRect.Width;
					}
					// LeftDown: X goes from +W to −W.
					if (EntryEffect == PpEntryEffect.StripsLeftDown)
					{
						sx += stageRect.Width;
						endX = endX - stageRect.Width;
					}		

					AnimatedObject	maskObject = new AnimatedObject();
					maskObject.Visibility	=	1;
					maskObject.ID			=	maskMorph.CharacterID;
					maskObject.ClipDepth	=	(ushort)(2);
					maskObject.Depth		=	(ushort)(0);

					// X tween over FrameDuration - 1 frames. This entry also carries the
					// place-at-start and remove-at-end flags.
					Animation	maskAnimationX = new Animation();
					maskAnimationX.Property				=	"X";
					maskAnimationX.Duration				=	FrameDuration - 1;
					maskAnimationX.StartTime			=	0;
					maskAnimationX.PlaceAtBegin			=	true;
					maskAnimationX.RemoveAtEnd			=	true;
					maskAnimationX.StartPosition		=	sx;
					maskAnimationX.EndPosition			=	endX;
					maskAnimationX.Relative				=	false;

					table.Insert(maskObject, maskAnimationX);

					// Y entry for the same object over the same frames. It runs from Top to Top,
					// so Y stays at 0, and it leaves placing and removal to the X entry.
					Animation	maskAnimationY = new Animation();
					maskAnimationY.Property				=	"Y";
					maskAnimationY.Duration				=	FrameDuration - 1;
					maskAnimationY.StartTime			=	0;
					maskAnimationY.PlaceAtBegin			=	false;
					maskAnimationY.RemoveAtEnd			=	false;
					maskAnimationY.StartPosition		=	ex;
					maskAnimationY.EndPosition			=	endY;
					maskAnimationY.Relative				=	false;

					table.Insert(maskObject, maskAnimationY);

					break;
				}

				
				// Split: one morph of thin bands at opposite stage edges. The In variants grow two
				// 1-twip bands into halves that meet in the middle (ratio 0 → 65535). The Out
				// variants put a full stage rectangle before the bands and play the ratio from
				// 65535 back to 0.
				case PpEntryEffect.SplitHorizontalOut:
				case PpEntryEffect.SplitHorizontalIn:
				case PpEntryEffect.SplitVerticalOut:
				case PpEntryEffect.SplitVerticalIn:
				{
					DefineMorphShape maskMorph = new DefineMorphShape();
					maskMorph.CharacterID = (ushort)ConversionContext.Current.GetNextID();
					maskMorph.FillStyles.Add(morphFillStyle);

					// Ratio endpoints for this case; every branch below sets its own pair.
					sa = 0;
					ea = 0;

					if (EntryEffect == PpEntryEffect.SplitHorizontalIn)
					{
						maskMorph.StartShape = new Shape();
						// SplitHorizontalIn start: one 1-twip band along the top edge and another
						// along the bottom edge, the second traced upward from stageRect.Bottom.
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Bottom), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// End: the top band becomes H / 2 = 5400 twips tall downward and the
						// bottom band H / 2 tall upward, so together they cover the stage.
						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Bottom), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0,	-(stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						sa = 0;
						ea = 65535;
					}
					else if (EntryEffect == PpEntryEffect.SplitVerticalIn)
					{
						// SplitVerticalIn: the same idea with 1-twip bands at the left and right
						// edges that widen to W / 2 = 7200 twips each, the right band drawn
						// leftward from stageRect.Right.
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / 2, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-(stageRect.Width / 2), 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-(stageRect.Width / 2), 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size((stageRect.Width / 2), 0)));

						sa = 0;
						ea = 65535;
					}
					else if (EntryEffect == PpEntryEffect.SplitHorizontalOut)
					{
						// SplitHorizontalOut: both shapes begin with the full stage rectangle,
						// then the two bands. The start has 1-twip bands at top and bottom and the
						// end has them H / 2 tall, giving three subpaths in the same order on each
						// side.
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Bottom), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -(stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Bottom), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0,	-(stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, (stageRect.Height / 2))));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// The Out variants reverse the ratio: the animation starts at 65535 (end
						// shape, bands at half height) and finishes at 0 (start shape, bands 1
						// twip tall).
						ea = 0;
						sa = 65535;
					}
					else if (EntryEffect == PpEntryEffect.SplitVerticalOut)
					{
						// SplitVerticalOut: the stage rectangle plus left and right bands, 1 twip
						// wide at the start and W / 2 wide at the end. It plays in reverse like
						// SplitHorizontalOut.
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size((stageRect.Width / 2), 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-(stageRect.Width / 2), 0)));

						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-(stageRect.Width / 2), 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size((stageRect.Width / 2), 0)));

						ea = 0;
						sa = 65535;
					}

					writer.Write(maskMorph);

					AnimatedObject	maskObject = new AnimatedObject();
					maskObject.Visibility		=	1;
					maskObject.ID				=	maskMorph.CharacterID;
					maskObject.ClipDepth		=	(ushort)(2);
					maskObject.Depth			=	(ushort)(0);

					// sa and ea, set above, decide the direction of the ratio tween, which runs
					// over FrameDuration - 1 frames.
					Animation	maskAnimation = new Animation();
					maskAnimation.Property		=	"Ratio";
					maskAnimation.Duration		=	FrameDuration - 1;
					maskAnimation.StartTime		=	0;
					maskAnimation.PlaceAtBegin	=	true;
					maskAnimation.RemoveAtEnd	=	true;
					maskAnimation.StartPosition	=	sa;
					maskAnimation.EndPosition	=	ea;

					table.Insert(maskObject, maskAnimation);

					break;
				}
				
				// Wedge: four quarter morphs, each growing from a sliver at the stage centre to a
				// triangle reaching far beyond the stage. A sprite tweens pieces 1 and 2 together
				// in its first half and pieces 3 and 4 in its second half, then stops.
				case PpEntryEffect.Wedge:
				{
					DefineMorphShape	maskMorph1 = new DefineMorphShape();
					maskMorph1.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph1.FillStyles.Add(morphFillStyle);
					maskMorph1.StartShape		=	new Shape();
					maskMorph1.EndShape			=	new Shape();

					// Radius of the pieces: twice the larger stage side (28800 in the example).
					// Even a 90° triangle's chord then lies about 1.4 stage sides from the centre,
					// outside the stage.
					int pos1	=	Math.Max(stageRect.Height * 2, stageRect.Width * 2);
					// Angles are in radians with Y pointing down: −π/2 points straight up and −π
					// points left, so piece 1 spans the upper-left quarter.
					double radians1	=	(-Math.PI / 2);
					double radians1end	=	-Math.PI;

					// Start sliver: from the centre out to radius pos1 at the start angle, then a
					// 20 × 20-twip step, then back toward the centre. The last edge is the
					// negation of the first two, so the subpath closes. It has three edges like
					// the end triangle, so the two shapes morph edge for edge.
					maskMorph1.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(radians1) * pos1), (int)(Math.Sin(radians1) * pos1))));
					maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
					maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(radians1) * pos1 - 20), (int)(-Math.Sin(radians1) * pos1 - 20))));

					// Triangle corners at the start and end angles; for piece 1 these are (0,
					// −28800) and (−28800, 0) in the example, because the (int) cast truncates the
					// tiny cos/sin residues at right angles to 0.
					int x1		=	(int)(Math.Cos(radians1) * pos1);
					int y1		=	(int)(Math.Sin(radians1) * pos1);
					int xEnd1	=	(int)(Math.Cos(radians1end) * pos1);
					int yEnd1	=	(int)(Math.Sin(radians1end) * pos1);
						
					// End triangle: centre → start-angle corner → end-angle corner → centre,
					// written as relative edges.
					maskMorph1.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
					maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(xEnd1 - x1, yEnd1 - y1)));
					maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(-xEnd1, -yEnd1)));

					// Piece 2 runs from −π/2 (up) to 0 (right): the values are set to −π and −π/2
					// and then both shifted by π/2.
					radians1		=	-Math.PI;
					radians1end		=	-Math.PI / 2;
					radians1		+=	(Math.PI / 2);
					radians1end		+=	(Math.PI / 2);

					DefineMorphShape	maskMorph2 = new DefineMorphShape();
					maskMorph2.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph2.FillStyles.Add(morphFillStyle);
					maskMorph2.StartShape		=	new Shape();
					maskMorph2.EndShape			=	new Shape();

					maskMorph2.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(radians1) * pos1), (int)(Math.Sin(radians1) * pos1))));
					maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
					maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(radians1) * pos1 - 20), (int)(-Math.Sin(radians1) * pos1 - 20))));

					x1		=	(int)(Math.Cos(radians1) * pos1);
					y1		=	(int)(Math.Sin(radians1) * pos1);
					xEnd1	=	(int)(Math.Cos(radians1end) * pos1);
					yEnd1	=	(int)(Math.Sin(radians1end) * pos1);
						
					maskMorph2.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
					maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(xEnd1 - x1, yEnd1 - y1)));
					maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(-xEnd1, -yEnd1)));

					// Piece 3 is shifted again and runs from 0 (right) to π/2 (down).
					radians1		+=	(Math.PI / 2);
					radians1end		+=	(Math.PI / 2);

					DefineMorphShape	maskMorph3 = new DefineMorphShape();
					maskMorph3.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph3.FillStyles.Add(morphFillStyle);
					maskMorph3.StartShape		=	new Shape();
					maskMorph3.EndShape			=	new Shape();

					maskMorph3.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(radians1) * pos1), (int)(Math.Sin(radians1) * pos1))));
					maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
					maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(radians1) * pos1 - 20), (int)(-Math.Sin(radians1) * pos1 - 20))));

					x1		=	(int)(Math.Cos(radians1) * pos1);
					y1		=	(int)(Math.Sin(radians1) * pos1);
					xEnd1	=	(int)(Math.Cos(radians1end) * pos1);
					yEnd1	=	(int)(Math.Sin(radians1end) * pos1);
						
					maskMorph3.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
					maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(xEnd1 - x1, yEnd1 - y1)));
					maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(-xEnd1, -yEnd1)));

					radians1		+=	(Math.PI / 2);
					radians1end		+=	(Math.PI / 2);

					// The shift gives π/2 and π; the swap makes piece 4 start at π (left) and end
					// at π/2 (down), so it grows toward the bottom like piece 3 but from the
					// opposite side.
					double swap		=	radians1end;
					radians1end		=	radians1;
					radians1		=	swap;

					DefineMorphShape	maskMorph4 = new DefineMorphShape();
					maskMorph4.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph4.FillStyles.Add(morphFillStyle);
					maskMorph4.StartShape		=	new Shape();
					maskMorph4.EndShape			=	new Shape();

					maskMorph4.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(radians1) * pos1), (int)(Math.Sin(radians1) * pos1))));
					maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
					maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(radians1) * pos1 - 20), (int)(-Math.Sin(radians1) * pos1 - 20))));

					x1		=	(int)(Math.Cos(radians1) * pos1);
					y1		=	(int)(Math.Sin(radians1) * pos1);
					xEnd1	=	(int)(Math.Cos(radians1end) * pos1);
					yEnd1	=	(int)(Math.Sin(radians1end) * pos1);
						
					maskMorph4.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(x1, y1)));
					maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(xEnd1 - x1, yEnd1 - y1)));
					maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(-xEnd1, -yEnd1)));

					// All four morphs are written before the sprite that places them.
					writer.Write(maskMorph1);
					writer.Write(maskMorph2);
					writer.Write(maskMorph3);
					writer.Write(maskMorph4);

					DefineSprite maskSprite = new DefineSprite();
					maskSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

					// First half: pieces 1 and 2 at depths 1 and 2 tween together, with i running
					// from 0 to FrameDuration / 2 inclusive and one ShowFrame per step. With
					// FrameDuration = 20 that is 11 frames with ratios 0, 6553, …, 65535.
					// FrameDuration must be at least 2, or the ratio division is by zero.
					for(int i = 0; i <= FrameDuration / 2; i++)
					{
						PlaceObject2 place = new PlaceObject2();
						place.Depth				=	1;
						place.Ratio				=	(ushort)(i * 65535 / (FrameDuration / 2));
						place.HasRatio			=	true;
						place.CharacterID		=	maskMorph1.CharacterID;
						place.HasCharacterID	=	true;
						// The first tag for a depth (i = 0) places the character. Later tags set
						// Move so they update that object's ratio rather than placing a new one.
						place.Move				=	i > 0;
						maskSprite.Tags.Add(place);

						place = new PlaceObject2();
						place.Depth				=	2;
						place.Ratio				=	(ushort)(i * 65535 / (FrameDuration / 2));
						place.HasRatio			=	true;
						place.CharacterID		=	maskMorph2.CharacterID;
						place.HasCharacterID	=	true;
						place.Move				=	i > 0;
						maskSprite.Tags.Add(place);

						maskSprite.Tags.Add(new ShowFrame());
					}

					// Second half: pieces 3 and 4 at depths 3 and 4 make the same 0 → 65535 sweep,
					// while pieces 1 and 2 stay at their final ratio.
					for(int i = 0; i <= FrameDuration / 2; i++)
					{
						PlaceObject2 place = new PlaceObject2();
						place.Depth				=	3;
						place.Ratio				=	(ushort)(i * 65535 / (FrameDuration / 2));
						place.HasRatio			=	true;
						place.CharacterID		=	maskMorph3.CharacterID;
						place.HasCharacterID	=	true;
						place.Move				=	i > 0;
						maskSprite.Tags.Add(place);

						place = new PlaceObject2();
						place.Depth				=	4;
						place.Ratio				=	(ushort)(i * 65535 / (FrameDuration / 2));
						place.HasRatio			=	true;
						place.CharacterID		=	maskMorph4.CharacterID;
						place.HasCharacterID	=	true;
						place.Move				=	i > 0;
						maskSprite.Tags.Add(place);

						maskSprite.Tags.Add(new ShowFrame());
					}

					// Stop ends the sprite on its last frame instead of letting it loop. With
					// FrameDuration = 20 the sprite has 11 + 11 + 1 = 23 frames.
					maskSprite.Tags.Add(stop);
					maskSprite.Tags.Add(new ShowFrame());

					writer.Write(maskSprite);

					AnimatedObject	maskObject = new AnimatedObject();
					maskObject.Visibility		=	1;
					maskObject.ID				=	maskSprite.CharacterID;
					maskObject.ClipDepth		=	(ushort)(2);
					maskObject.Depth			=	(ushort)(0);

					// Alpha held at 255 from start to end changes nothing. The entry only places
					// the sprite at frame 0 and removes it after FrameDuration - 1 frames.
					Animation	maskAnimation = new Animation();
					maskAnimation.StartPosition		=	255;
					maskAnimation.EndPosition		=	255;
					maskAnimation.PlaceAtBegin		=	true;
					maskAnimation.RemoveAtEnd		=	true;
					maskAnimation.StartTime			=	0;
					maskAnimation.Duration			=	FrameDuration - 1;
					maskAnimation.Property			=	"Alpha";

					table.Insert(maskObject, maskAnimation);
					break;
				}
				// Wheel: one, two, three, four or eight spokes. The 1- and 2-spoke wheels tween
				// four quarter morphs in sequence inside a sprite, while 3, 4 and 8 spokes use a
				// single morph with one wedge per spoke, all growing at once.
				case PpEntryEffect.Wheel1Spoke:
				case PpEntryEffect.Wheel2Spokes:
				case PpEntryEffect.Wheel3Spokes:
				case PpEntryEffect.Wheel4Spokes:
				case PpEntryEffect.Wheel8Spokes:
				{
					int tweenDuration = FrameDuration;

					// The default of 4 is overwritten by the chain below for every case label of
					// this block.
					int	numberOfSpokes = 4;

					if (EntryEffect == PpEntryEffect.Wheel1Spoke)
						numberOfSpokes = 1;
					else if (EntryEffect == PpEntryEffect.Wheel2Spokes)
						numberOfSpokes = 2;
					else if (EntryEffect == PpEntryEffect.Wheel3Spokes)
						numberOfSpokes = 3;
					else if (EntryEffect == PpEntryEffect.Wheel4Spokes)
						numberOfSpokes = 4;
					else if (EntryEffect == PpEntryEffect.Wheel8Spokes)
						numberOfSpokes = 8;

					if (numberOfSpokes == 1)
					{
						// numPieces is used as the radius of the quarter triangles: twice the
						// larger stage side.
						int			numPieces		= Math.Max(stageRect.Height * 2, stageRect.Width * 2);

						// Quarter 1 spans from −π/2 (up) to 0 (right). Each following quarter adds
						// π/2, so quarters 2, 3 and 4 span right→down, down→left and left→up.
						double		pieceDegree		=	-Math.PI / 2;
						double		nextPieceDegree	=	0d;

						DefineMorphShape	maskMorph1 = new DefineMorphShape();
						maskMorph1.FillStyles.Add(morphFillStyle);
						maskMorph1.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
						maskMorph1.StartShape		=	new Shape();
						maskMorph1.EndShape			=	new Shape();

						// Same sliver and triangle construction as the Wedge pieces: three edges
						// each, closing back at the stage centre.
						maskMorph1.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						maskMorph1.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						int thisPieceX;
						int thisPieceY;
						int nextPieceX;
						int nextPieceY;

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						maskMorph1.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						maskMorph1.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);

						DefineMorphShape	maskMorph2 = new DefineMorphShape();
						maskMorph2.FillStyles.Add(morphFillStyle);
						maskMorph2.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
						maskMorph2.StartShape		=	new Shape();
						maskMorph2.EndShape			=	new Shape();

						maskMorph2.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						maskMorph2.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						maskMorph2.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						maskMorph2.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);						

						DefineMorphShape	maskMorph3 = new DefineMorphShape();
						maskMorph3.FillStyles.Add(morphFillStyle);
						maskMorph3.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
						maskMorph3.StartShape		=	new Shape();
						maskMorph3.EndShape			=	new Shape();

						maskMorph3.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						maskMorph3.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						maskMorph3.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						maskMorph3.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);					

						DefineMorphShape	maskMorph4 = new DefineMorphShape();
						maskMorph4.FillStyles.Add(morphFillStyle);
						maskMorph4.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
						maskMorph4.StartShape		=	new Shape();
						maskMorph4.EndShape			=	new Shape();

						maskMorph4.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						maskMorph4.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						maskMorph4.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						maskMorph4.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						writer.Write(maskMorph1);
						writer.Write(maskMorph2);
						writer.Write(maskMorph3);
						writer.Write(maskMorph4);

						DefineSprite	maskSprite = new DefineSprite();
						maskSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

						// One frame is removed before dividing into quarters. tweenDuration / 4
						// must be at least 1, so FrameDuration must be 5 or more or the ratio
						// division throws.
						tweenDuration --;

						// A single pass (i = 0) places all four quarters at ratio 0 with Move
						// false. There is no ShowFrame here, so these placements join the first
						// frame of the next loop.
						for(int i = 0; i <= 0; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	3;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph3.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	2;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph2.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	1;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph1.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	4;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph4.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
						}

						// Quarter 2 (right→down) at depth 2 tweens first, starting from i = 1
						// because i = 0 was placed above. With FrameDuration = 21, tweenDuration =
						// 20 and each quarter gets 5 steps, e.g. ratio 3 × 65535 / 5 = 39321 at i
						// = 3.
						for(int i = 1; i <= tweenDuration / 4; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	2;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph2.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
							maskSprite.Tags.Add(new ShowFrame());
						}

						// Next, quarter 3 (down→left) tweens at depth 3.
						for(int i = 1; i <= tweenDuration / 4; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	3;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph3.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
							maskSprite.Tags.Add(new ShowFrame());
						}

						// Quarter 4 (left→up) starts at i = 0, so it spends one extra frame at
						// ratio 0, with Move false, before tweening.
						for(int i = 0; i <= tweenDuration / 4; i++) 
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	4;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph4.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
							maskSprite.Tags.Add(new ShowFrame());
						}

						// Quarter 1 (up→right) goes last, completing a clockwise sweep that began
						// at the right. With the example numbers the sprite has 5 + 5 + 6 + 5 = 21
						// tween frames before the stop frame.
						for(int i = 1; i <= tweenDuration / 4; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	1;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 4));
							place.HasRatio			=	true;
							place.CharacterID		=	maskMorph1.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
							maskSprite.Tags.Add(new ShowFrame());
						}

						maskSprite.Tags.Add(stop);
						maskSprite.Tags.Add(new ShowFrame());

						writer.Write(maskSprite);

						AnimatedObject	maskObject = new AnimatedObject();
						maskObject.Visibility	=	1;
						maskObject.ID			=	maskSprite.CharacterID;
						maskObject.ClipDepth	=	(ushort)(2);
						maskObject.Depth		=	(ushort)(0);

						// The table entry tweens Ratio 0 → 65535 on the sprite object over
						// FrameDuration - 1 frames with the usual place and remove flags; the
						// sweep itself comes from the sprite's own frames.
						Animation	maskAnimation = new Animation();
						maskAnimation.Property		=	"Ratio";
						maskAnimation.Duration		=	FrameDuration - 1;
						maskAnimation.StartTime		=	0;
						maskAnimation.PlaceAtBegin	=	true;
						maskAnimation.RemoveAtEnd	=	true;
						maskAnimation.StartPosition	=	0;
						maskAnimation.EndPosition	=	65535;

						table.Insert(maskObject, maskAnimation);
					}
					else if (numberOfSpokes == 2)
					{
						// Two spokes: the same four quarters (up→right, right→down, down→left,
						// left→up) are built, but opposite quarters tween together, so two spokes
						// sweep at once.
						int			numPieces		=	Math.Max(stageRect.Height * 2, stageRect.Width * 2);

						double		pieceDegree		=	-Math.PI / 2;
						double		nextPieceDegree	=	0d;

						// The four quarters are built in turn, and the sprite puts them at depths
						// 1, 2, 3 and 4.
						DefineMorphShape	firstQuarter = new DefineMorphShape();
						firstQuarter.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
						firstQuarter.FillStyles.Add(morphFillStyle);
						firstQuarter.StartShape		=	new Shape();
						firstQuarter.EndShape		=	new Shape();

						firstQuarter.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						firstQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						firstQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						firstQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						int thisPieceX;
						int thisPieceY;
						int nextPieceX;
						int nextPieceY;

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						firstQuarter.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						firstQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						firstQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						firstQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);

						DefineMorphShape	secondQuarter = new DefineMorphShape();
						secondQuarter.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
						secondQuarter.FillStyles.Add(morphFillStyle);
						secondQuarter.StartShape		=	new Shape();
						secondQuarter.EndShape		=	new Shape();

						secondQuarter.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						secondQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						secondQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						secondQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						secondQuarter.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						secondQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						secondQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						secondQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);

						DefineMorphShape	thirdQuarter = new DefineMorphShape();
						thirdQuarter.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
						thirdQuarter.FillStyles.Add(morphFillStyle);
						thirdQuarter.StartShape		=	new Shape();
						thirdQuarter.EndShape		=	new Shape();

						thirdQuarter.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						thirdQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						thirdQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						thirdQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						thirdQuarter.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						thirdQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						thirdQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						thirdQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						pieceDegree			+=	(Math.PI / 2);
						nextPieceDegree		+=	(Math.PI / 2);

						DefineMorphShape	fourthQuarter = new DefineMorphShape();
						fourthQuarter.CharacterID		=	(ushort)ConversionContext.Current.GetNextID();
						fourthQuarter.FillStyles.Add(morphFillStyle);;
						fourthQuarter.StartShape		=	new Shape();
						fourthQuarter.EndShape		=	new Shape();

						fourthQuarter.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						fourthQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
						fourthQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
						fourthQuarter.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));

						thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
						thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
						nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
						nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
						fourthQuarter.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
						fourthQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
						fourthQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
						fourthQuarter.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));

						writer.Write(firstQuarter);
						writer.Write(secondQuarter);
						writer.Write(thirdQuarter);
						writer.Write(fourthQuarter);

						DefineSprite	maskSprite = new DefineSprite();
						maskSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();

						// One frame is removed, then the rest is split into halves. With
						// FrameDuration = 21, tweenDuration = 20 and each half has 10 steps.
						// FrameDuration must be at least 3 so tweenDuration / 2 is not 0.
						tweenDuration --;

						// Places quarters up→right (depth 1) and down→left (depth 3) at ratio 0;
						// the first ShowFrame of the next loop shows them.
						for(int i = 0; i <= 0; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	1;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	firstQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	3;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	thirdQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);
						}
						// First half: both tween from i = 1 to tweenDuration / 2, one frame per
						// step, reaching 65535 together.
						for(int i = 1; i <= tweenDuration / 2; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	1;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	firstQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	3;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	thirdQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							maskSprite.Tags.Add(new ShowFrame());
						}
						// Second half: right→down (depth 2) and left→up (depth 4) are placed at i
						// = 0 and tween to 65535, taking 11 frames with the example numbers,
						// before the stop frame ends the sprite.
						for(int i = 0; i <= tweenDuration / 2; i++)
						{
							PlaceObject2 place = new PlaceObject2();
							place.Depth				=	2;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	secondQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							place = new PlaceObject2();
							place.Depth				=	4;
							place.Ratio				=	(ushort)(i * 65535 / (tweenDuration / 2));
							place.HasRatio			=	true;
							place.CharacterID		=	fourthQuarter.CharacterID;
							place.HasCharacterID	=	true;
							place.Move				=	i > 0;
							maskSprite.Tags.Add(place);

							maskSprite.Tags.Add(new ShowFrame());
						}

						maskSprite.Tags.Add(stop);
						maskSprite.Tags.Add(new ShowFrame());
						
						writer.Write(maskSprite);

						AnimatedObject	maskObject = new AnimatedObject();
						maskObject.Visibility	=	1;
						maskObject.ID			=	maskSprite.CharacterID;
						maskObject.ClipDepth	=	(ushort)(2);
						maskObject.Depth		=	(ushort)(0);

						Animation	maskAnimation = new Animation();
						maskAnimation.Property		=	"Ratio";
						maskAnimation.Duration		=	FrameDuration - 1;
						maskAnimation.StartTime		=	0;
						maskAnimation.PlaceAtBegin	=	true;
						maskAnimation.RemoveAtEnd	=	true;
						maskAnimation.StartPosition	=	0;
						maskAnimation.EndPosition	=	65535;

						table.Insert(maskObject, maskAnimation);
					}
					else  // Case 8 spokes, 4 spokes
					{
						// Three, four or eight spokes: one morph holds numberOfSpokes slivers in
						// its start shape and the same number of triangles in its end shape, so
						// all wedges grow together as the table drives the ratio.
						int			numPieces		= Math.Max(stageRect.Height * 2, stageRect.Width * 2);
						DefineMorphShape	maskMorph = new DefineMorphShape();
						maskMorph.FillStyles.Add(morphFillStyle);
						maskMorph.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
						maskMorph.StartShape	=	new Shape();
						maskMorph.EndShape		=	new Shape();

						// Start slivers sit at angles 2π·i/n from 0 (pointing right), e.g. 0, 2π/3
						// and 4π/3 for three spokes. Each is its own subpath starting at the stage
						// centre.
						for(int i = 0; i < numberOfSpokes; i++)
						{
							double		pieceDegree		= Math.PI*2 * i/numberOfSpokes;

							maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
							maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(Math.Cos(pieceDegree) * numPieces), (int)(Math.Sin(pieceDegree) * numPieces))));
							maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 20)));
							maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size((int)(-Math.Cos(pieceDegree) * numPieces - 20), (int)(-Math.Sin(pieceDegree) * numPieces - 20))));
						}
						// Each end triangle spans from spoke i to spoke i + 1, so the n triangles
						// tile the full circle. For three spokes, the chord of a 120° triangle
						// lies R·cos 60° = R/2 from the centre; with R twice the larger side, that
						// equals the larger side, more than half the stage diagonal.
						for(int i = 0; i < numberOfSpokes; i++)
						{
							double		pieceDegree		= Math.PI*2 * i/numberOfSpokes;
							double		nextPieceDegree	= Math.PI*2 * (i+1)/numberOfSpokes;

							int thisPieceX;
							int thisPieceY;
							int nextPieceX;
							int nextPieceY;

							thisPieceX	=	(int)(Math.Cos(pieceDegree) * numPieces);
							thisPieceY	=	(int)(Math.Sin(pieceDegree) * numPieces);
							nextPieceX	=	(int)(Math.Cos(nextPieceDegree) * numPieces);
							nextPieceY	=	(int)(Math.Sin(nextPieceDegree) * numPieces);
						
							maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left + stageRect.Width / 2, stageRect.Top + stageRect.Height / 2), morphFillStyle));
							maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(thisPieceX, thisPieceY)));
							maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(nextPieceX - thisPieceX, nextPieceY - thisPieceY)));
							maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-nextPieceX, -nextPieceY)));
						}

						writer.Write(maskMorph);
						
						AnimatedObject	maskObject = new AnimatedObject();
						maskObject.Visibility	=	1;
						maskObject.ID			=	maskMorph.CharacterID;
						maskObject.ClipDepth	=	(ushort)(2);
						maskObject.Depth		=	(ushort)(0);

						Animation	maskAnimation = new Animation();
						maskAnimation.Property		=	"Ratio";
						maskAnimation.Duration		=	FrameDuration - 1;
						maskAnimation.StartTime		=	0;
						maskAnimation.PlaceAtBegin	=	true;
						maskAnimation.RemoveAtEnd	=	true;
						maskAnimation.StartPosition	=	0;
						maskAnimation.EndPosition	=	65535;

						table.Insert(maskObject, maskAnimation);
					}

					break;
				}
				// Straight Wipe and Uncover share one mask: a static full-stage rectangle that
				// slides in along X or Y and ends aligned with the stage at (0, 0).
				case PpEntryEffect.UncoverLeft:
				case PpEntryEffect.UncoverUp:
				case PpEntryEffect.UncoverRight:
				case PpEntryEffect.UncoverDown:
				case PpEntryEffect.WipeLeft:
				case PpEntryEffect.WipeUp:
				case PpEntryEffect.WipeRight:
				case PpEntryEffect.WipeDown:
				{
					ShapeWithStyle	shape = new ShapeWithStyle();
					shape.FillStyles.Add(fillStyle);
					shape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), fillStyle));
					shape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
					shape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
					shape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));
					shape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));

					DefineShape3	defineShape = new DefineShape3();
					defineShape.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					defineShape.Shape	=	shape;
					writer.Write(defineShape);

					// Both tweens use the full FrameDuration.
					int duration	=	FrameDuration;

					// Sets only the start offset: sx for the X tween or sa for the Y tween, one
					// stage size on the side the mask enters from (WipeRight: sx = −14400). ex and
					// ea keep their initial 0, which becomes the end position.
					switch (EntryEffect)
					{
						case PpEntryEffect.UncoverRight:
						case PpEntryEffect.WipeRight:
							sx = -stageRect.Width;
							break;
						case PpEntryEffect.UncoverDown:
						case PpEntryEffect.WipeDown:
							sa = -stageRect.Height;
							break;
						case PpEntryEffect.UncoverLeft:
						case PpEntryEffect.WipeLeft:
							sx = stageRect.Width;
							break;
						case PpEntryEffect.UncoverUp:
						case PpEntryEffect.WipeUp:
							sa = stageRect.Height;
							break;
					}

					AnimatedObject	defineShapeObject = new AnimatedObject();
					defineShapeObject.Visibility	=	1;
					defineShapeObject.ID			=	defineShape.CharacterID;
					defineShapeObject.ClipDepth		=	(ushort)(2);
					defineShapeObject.Depth			=	(ushort)(0);

					// X tween from sx to ex (0). For the Up and Down effects sx stays 0, so X does
					// not move. This entry carries the place and remove flags.
					Animation	defineShapeXAnimation = new Animation();
					defineShapeXAnimation.Property	=	"X";
					defineShapeXAnimation.Duration	=	duration;
					defineShapeXAnimation.StartTime	=	0;
					defineShapeXAnimation.PlaceAtBegin	=	true;
					defineShapeXAnimation.RemoveAtEnd	=	true;
					defineShapeXAnimation.StartPosition	=	sx;
					defineShapeXAnimation.EndPosition	=	ex;
					defineShapeXAnimation.Relative		=	false;

					table.Insert(defineShapeObject, defineShapeXAnimation);

					// Y tween from sa to ea (0) over the same frames; for the Left and Right
					// effects sa stays 0.
					Animation	defineShapeYAnimation = new Animation();
					defineShapeYAnimation.Property	=	"Y";
					defineShapeYAnimation.Duration	=	duration;
					defineShapeYAnimation.StartTime	=	0;
					defineShapeYAnimation.StartPosition	=	sa;
					defineShapeYAnimation.EndPosition	=	ea;
					defineShapeYAnimation.Relative		=	false;

					table.Insert(defineShapeObject, defineShapeYAnimation);

					break;
				}
				// Diagonal Uncover: a morph whose start is two coincident stage rectangles and
				// whose end is the stage rectangle plus a 1-twip square at one corner. The second
				// rectangle collapses into that corner as the ratio goes from 0 to 65535.
				case PpEntryEffect.UncoverRightDown:
				case PpEntryEffect.UncoverRightUp:
				case PpEntryEffect.UncoverLeftUp:
				case PpEntryEffect.UncoverLeftDown:
				{
					DefineMorphShape	maskMorph = new DefineMorphShape();
					maskMorph.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph.FillStyles.Add(morphFillStyle);

					sa = 0;
					ea = 0;

					if (EntryEffect == PpEntryEffect.UncoverRightDown)
					{
						maskMorph.StartShape = new Shape();
						// Both start subpaths trace the same rectangle with five records each,
						// matching the two end subpaths record for record.
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// RightDown: the collapse point is the bottom-right corner (W, H).
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Bottom), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						sa = 0;
						ea = 65535;
					}
					else if (EntryEffect == PpEntryEffect.UncoverRightUp)
					{
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// RightUp: the collapse point is the top-right corner (W, 0).
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Right, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						sa = 0;
						ea = 65535;
					}
					else if (EntryEffect == PpEntryEffect.UncoverLeftUp)
					{
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// LeftUp: with the stage at (0, 0), this point is the top-left corner.
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Top, stageRect.Left), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						sa = 0;
						ea = 65535;
					}
					else
					{
						maskMorph.StartShape = new Shape();
						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						maskMorph.EndShape = new Shape();
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width, 0)));

						// LeftDown: the collapse point is the bottom-left corner (0, H).
						maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Bottom), morphFillStyle));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(1, 0)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 1)));
						maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-1, 0)));

						sa = 0;
						ea = 65535;
					}

					writer.Write(maskMorph);

					AnimatedObject	maskObject = new AnimatedObject();
					maskObject.Visibility	=	1;
					maskObject.ID			=	maskMorph.CharacterID;
					maskObject.ClipDepth	=	(ushort)(2);
					maskObject.Depth		=	(ushort)(0);

					// The ratio endpoints come from sa and ea, which every branch above sets to 0
					// and 65535.
					Animation	maskAnimation = new Animation();
					maskAnimation.Property			=	"Ratio";
					maskAnimation.Duration			=	FrameDuration - 1;
					maskAnimation.StartTime			=	0;
					maskAnimation.PlaceAtBegin		=	true;
					maskAnimation.RemoveAtEnd		=	true;
					maskAnimation.StartPosition		=	sa;
					maskAnimation.EndPosition		=	ea;

					table.Insert(maskObject, maskAnimation);

					break;
				}
				
				// PlusOut: a morph from a thin plus through the stage centre to the stage
				// rectangle. Both outlines start at the middle of the left edge and have sixteen
				// straight edges, so each corner of the plus moves to a matching point on the
				// stage border.
				case PpEntryEffect.PlusOut:
				{
					DefineMorphShape	maskMorph = new DefineMorphShape();
					maskMorph.CharacterID	=	(ushort)ConversionContext.Current.GetNextID();
					maskMorph.FillStyles.Add(morphFillStyle);
					maskMorph.StartShape	=	new Shape();
					// Start outline, traced: up 20, right to 20 short of the vertical centre line,
					// up to the top edge, then 40 across. It goes down to 20 above the middle,
					// right to the right edge, down 40 and back left, down to the bottom edge, 40
					// across, then up and left. Each arm is therefore 40 twips thick.
					maskMorph.StartShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / 2 - 20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / 2 + 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / 2 - 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / 2 - 20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / 2 + 20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / 2 - 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / 2 + 20)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / 2 + 20, 0)));
					maskMorph.StartShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
					// The end outline walks the stage border clockwise from the middle of the left
					// edge: up to the top-left corner, across the top, down the right side, back
					// along the bottom and up the left side. It places vertices 20 twips from each
					// corner and at each edge's midpoint.
					maskMorph.EndShape		=	new Shape();
					maskMorph.EndShape.Records.Add(new ShapeRecordChange(new Point(stageRect.Left, stageRect.Top + stageRect.Height / 2), morphFillStyle));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / 2 + 20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / 2 - 20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(stageRect.Width / 2 - 20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / 2 - 20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, stageRect.Height / 2 - 20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, 20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / 2 + 20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-stageRect.Width / 2 + 20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(-20, 0)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -20)));
					maskMorph.EndShape.Records.Add(new ShapeRecordStraight(new Size(0, -stageRect.Height / 2 + 20)));

					writer.Write(maskMorph);

					AnimatedObject	maskObject = new AnimatedObject();
					maskObject.Visibility		=	1;
					maskObject.ID				=	maskMorph.CharacterID;
					maskObject.ClipDepth		=	(ushort)(2);
					maskObject.Depth			=	(ushort)(0);

					// Ratio 0 → 65535 over FrameDuration - 1 frames, with the usual Depth 0 /
					// ClipDepth 2 mask placement.
					Animation	maskAnimation = new Animation();
					maskAnimation.Property		=	"Ratio";
					maskAnimation.Duration		=	FrameDuration - 1;
					maskAnimation.StartTime		=	0;
					maskAnimation.PlaceAtBegin	=	true;
					maskAnimation.RemoveAtEnd	=	true;
					maskAnimation.StartPosition	=	0;
					maskAnimation.EndPosition	=	65535;

					table.Insert(maskObject, maskAnimation);
				}
					break;
			}
		}
	}
}
