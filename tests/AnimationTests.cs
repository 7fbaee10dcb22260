using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using BeldeTia.PowerConverter.PptXmlConverter;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Buttons;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Fonts;
using Rendalio.SwfSource.Tags.Morphs;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Shapes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Transitions, animations and the player's scripts of examples/animations, converted by
	/// PCXmlConverter.Main and read back through SwfReader.
	/// </summary>
	public class AnimationTests
	{
		#region Helpers
		/// <summary>
		/// Converts a copy of examples/animations and returns the movie's top-level tags. A setting
		/// is an attribute of ConversionOptions, or "XPath|Attribute", followed by its value.
		/// </summary>
		static ArrayList Movie(params string[] settings)
		{
			string file;
			return Movie(out file, settings);
		}

		static ArrayList Movie(out string swf, params string[] settings)
		{
			string folder = Conversion.Run("animations", settings);
			Assert.DoesNotContain("ERROR", Conversion.Status(folder));

			swf = Path.Combine(folder, "animations.swf");
			ArrayList tags = new ArrayList();
			SwfReader reader = new SwfReader();
			reader.TagRead += delegate(object sender, TagReadEventArgs e) { tags.Add(e.Tag); };
			using (FileStream stream = File.OpenRead(swf))
				reader.Read(new BitStreamReader(stream));
			return tags;
		}

		static ICharacter Character(ArrayList tags, ushort id)
		{
			foreach (object tag in tags)
				if (tag is ICharacter && ((ICharacter)tag).CharacterID == id)
					return (ICharacter)tag;
			return null;
		}

		static DefineSprite Sprite(ArrayList tags, ushort id)
		{
			return Character(tags, id) as DefineSprite;
		}

		/// <summary>
		/// The outer sprite of each converted slide, in slide order: it places the slide's content
		/// sprite at depth 1 under the name Slide.
		/// </summary>
		static ArrayList Slides(ArrayList tags)
		{
			ArrayList slides = new ArrayList();
			foreach (object tag in tags)
				if (tag is DefineSprite && Named(((DefineSprite)tag).Tags, "Slide") != null)
					slides.Add(tag);
			return slides;
		}

		static DefineSprite Content(ArrayList tags, DefineSprite slide)
		{
			return Sprite(tags, Named(slide.Tags, "Slide").CharacterID);
		}

		static PlaceObject2 Named(IEnumerable tags, string name)
		{
			foreach (object tag in tags)
				if (tag is PlaceObject2 && ((PlaceObject2)tag).Name == name)
					return (PlaceObject2)tag;
			return null;
		}

		/// <summary>
		/// The sprite's tags split into frames at each ShowFrame.
		/// </summary>
		static ArrayList Frames(DefineSprite sprite)
		{
			ArrayList frames = new ArrayList();
			ArrayList frame = new ArrayList();
			foreach (TagBase tag in sprite.Tags)
				if (tag is ShowFrame)
				{
					frames.Add(frame);
					frame = new ArrayList();
				}
				else
					frame.Add(tag);
			return frames;
		}

		static int FrameOf(DefineSprite sprite, string label)
		{
			ArrayList frames = Frames(sprite);
			for (int i = 0; i < frames.Count; i++)
				foreach (object tag in (ArrayList)frames[i])
					if (tag is LabelFrame && ((LabelFrame)tag).Label == label)
						return i;
			return -1;
		}

		/// <summary>
		/// Placements of one depth, each as { frame, PlaceObject2 or RemoveObject }.
		/// </summary>
		static ArrayList AtDepth(DefineSprite sprite, int depth)
		{
			ArrayList found = new ArrayList();
			ArrayList frames = Frames(sprite);
			for (int i = 0; i < frames.Count; i++)
				foreach (object tag in (ArrayList)frames[i])
					if (tag is PlaceObject2 && ((PlaceObject2)tag).Depth == depth || tag is RemoveObject && ((RemoveObject)tag).Depth == depth)
						found.Add(new object[] { i, tag });
			return found;
		}

		static int X(object placement)
		{
			return ((PlaceObject2)((object[])placement)[1]).Matrix.Translation.X;
		}

		/// <summary>
		/// Every string the actions push, function bodies included, and the GetUrl arguments.
		/// </summary>
		static string[] Strings(IEnumerable actions)
		{
			ArrayList strings = new ArrayList();
			foreach (ActionRecord action in actions)
			{
				if (action is ComplexActionRecord && ((ComplexActionRecord)action).Parameters != null)
					foreach (object parameter in ((ComplexActionRecord)action).Parameters)
						if (parameter is string)
							strings.Add(parameter);
				if (action is DefineFunctionActionRecord)
					strings.AddRange(Strings(((DefineFunctionActionRecord)action).Actions));
			}
			return (string[])strings.ToArray(typeof(string));
		}

		static string[] Strings(ArrayList tags, Type type)
		{
			ArrayList strings = new ArrayList();
			foreach (object tag in tags)
				if (type.IsInstanceOfType(tag))
					strings.AddRange(tag is DefineButton ? Strings(((DefineButton)tag).Actions) : Strings(((DoAction)tag).Actions));
			return (string[])strings.ToArray(typeof(string));
		}

		static ArrayList All(DefineSprite sprite)
		{
			return new ArrayList(sprite.Tags);
		}

		/// <summary>
		/// The sum of an outline's straight edges: empty when it comes back to where it started.
		/// </summary>
		static Size Edges(Shape shape)
		{
			Size sum = Size.Empty;
			foreach (object record in shape.Records)
				if (record is ShapeRecordStraight)
					sum += ((ShapeRecordStraight)record).Offset;
			return sum;
		}
		#endregion

		#region Through the converter
		[Fact]
		public void TransitionsMoveMaskAndFadeTheSlideSprites()
		{
			ArrayList tags = Movie();
			ArrayList slides = Slides(tags);

			// Push left: the content sprite enters one slide width (720 px) to the right and
			// reaches 0 on the Main frame; Speed 2 at 12 fps gives 6 frames.
			DefineSprite push = (DefineSprite)slides[0];
			ArrayList moves = AtDepth(push, 1);
			Assert.Equal(720 * 20, X(moves[1]));
			Assert.Equal(0, X(moves[moves.Count - 1]));
			Assert.Equal(6, FrameOf(push, "Main"));
			Assert.Equal(6, (int)((object[])moves[moves.Count - 1])[0]);

			// Blinds: a morph at depth 0 clips the slide while its ratio opens, then goes away.
			ArrayList blinds = AtDepth((DefineSprite)slides[1], 0);
			PlaceObject2 first = (PlaceObject2)((object[])blinds[0])[1];
			Assert.True(first.HasClipDepth);
			Assert.Equal(2, first.ClipDepth);
			Assert.IsType<DefineMorphShape>(Character(tags, first.CharacterID));
			Assert.Equal(65535, ((PlaceObject2)((object[])blinds[blinds.Count - 2])[1]).Ratio);
			Assert.IsType<RemoveObject>(((object[])blinds[blinds.Count - 1])[1]);

			// Fade: a black cover at depth 0 over the first half, the slide's alpha over the
			// second; the slide before it fades out after its Exit label.
			DefineSprite fade = (DefineSprite)slides[2];
			Assert.NotNull(((PlaceObject2)((object[])AtDepth(fade, 0)[0])[1]).ColorTransform);
			int exit = FrameOf((DefineSprite)slides[1], "Exit");
			bool fadesOut = false;
			foreach (object[] placement in AtDepth((DefineSprite)slides[1], 1))
				fadesOut |= (int)placement[0] > exit && ((PlaceObject2)placement[1]).ColorTransform != null;
			Assert.True(fadesOut);
		}

		[Fact]
		public void DissolvePlacesEveryCellAndMaskOutlinesClose()
		{
			// Dissolve over the 6 frames of Speed 2, which do not divide its 625 cells: all are
			// placed. Plus out starts from a thin plus whose edges come back to their start.
			string transition = "PresPro/ActivePresentation/Slides/Slide[1]/SlideShowTransition|EntryEffect";
			ArrayList tags = Movie(transition, "1537");
			PlaceObject2 mask = (PlaceObject2)((object[])AtDepth((DefineSprite)Slides(tags)[0], 0)[0])[1];
			Assert.Equal(625, Conversion.Count(new ArrayList(Sprite(tags, mask.CharacterID).Tags), typeof(PlaceObject2)));
			tags = Movie(transition, "3851");
			mask = (PlaceObject2)((object[])AtDepth((DefineSprite)Slides(tags)[0], 0)[0])[1];
			Assert.Equal(Size.Empty, Edges(((DefineMorphShape)Character(tags, mask.CharacterID)).StartShape));

			// The box's Dissolve and Plus filters, whose frames do not divide 625 either, do the same,
			// and so do the outlines of the Barn and horizontal Blinds filters.
			string filter = "//Effect[@Shape='Box 2']/Behavior/FilterEffect|";
			tags = Movie(filter + "Type", ((int)MsoFilterType.Dissolve).ToString());
			mask = (PlaceObject2)((object[])AtDepth(Content(tags, (DefineSprite)Slides(tags)[0]), 4)[1])[1];
			Assert.Equal(625, Conversion.Count(new ArrayList(Sprite(tags, mask.CharacterID).Tags), typeof(PlaceObject2)));
			int[][] filters = { new int[] { (int)MsoFilterType.Plus, (int)MsoFilterSubType.In }, new int[] { (int)MsoFilterType.Plus, (int)MsoFilterSubType.Out },
				new int[] { (int)MsoFilterType.Barn, (int)MsoFilterSubType.OutHorizontal }, new int[] { (int)MsoFilterType.Blinds, (int)MsoFilterSubType.Horizontal } };
			foreach (int[] typeAndSubtype in filters)
			{
				tags = Movie(filter + "Type", typeAndSubtype[0].ToString(), filter + "Subtype", typeAndSubtype[1].ToString());
				mask = (PlaceObject2)((object[])AtDepth(Content(tags, (DefineSprite)Slides(tags)[0]), 4)[1])[1];
				DefineMorphShape morph = (DefineMorphShape)Character(tags, mask.CharacterID);
				Assert.Equal(Size.Empty, Edges(morph.StartShape));
				Assert.Equal(Size.Empty, Edges(morph.EndShape));
			}
		}

		[Fact]
		public void ClickSlidesStopAndTimedSlidesMoveOnOrLoop()
		{
			ArrayList tags = Movie();
			ArrayList slides = Slides(tags);

			// Advance on click: a Stop ends the frame before each click step and the last step.
			DefineSprite click = Content(tags, (DefineSprite)slides[0]);
			ArrayList frames = Frames(click);
			foreach (int frame in new int[] { FrameOf(click, "sequence_0") - 1, FrameOf(click, "sequence_1e") })
			{
				bool stops = false;
				foreach (object tag in (ArrayList)frames[frame])
					stops |= tag is DoAction && ((DoAction)tag).Actions.Count == 1 && ((DoAction)tag).Actions[0].Code == ActionCode.Stop;
				Assert.True(stops);
			}

			// Advance after 2 s on the last slide before the closing one: LoopUntilStopped goes
			// back to slide 0, otherwise the slide calls NextSlide.
			string[] timed = Strings(All(Content(tags, (DefineSprite)slides[2])), typeof(DoAction));
			Assert.Contains("GotoSlideWithTransition", timed);
			Assert.DoesNotContain("NextSlide", timed);
			tags = Movie("PresPro/ActivePresentation/SlideShowSettings|LoopUntilStopped", "0");
			timed = Strings(All(Content(tags, (DefineSprite)Slides(tags)[2])), typeof(DoAction));
			Assert.Contains("NextSlide", timed);
			Assert.DoesNotContain("GotoSlideWithTransition", timed);
		}

		[Fact]
		public void AnimationsPlaceTheirShapesAtTheFramesTheirTimingGives()
		{
			ArrayList tags = Movie();
			DefineSprite slide = Content(tags, (DefineSprite)Slides(tags)[0]);

			// The first click step follows the 6-frame push.
			Assert.Equal(7, FrameOf(slide, "sequence_0"));

			// The box's Set hides it from frame 0 and shows it at its centre on the step.
			ArrayList box = AtDepth(slide, 5);
			Assert.Equal(0, (int)((object[])box[1])[0]);
			Assert.Equal(30000, X(box[1]));
			Assert.Equal(7, (int)((object[])box[2])[0]);
			Assert.Equal((60 + 100) * 20, X(box[2]));

			// Its wipe mask (depth 4, clipping the box) enters one width to the left, reaches the
			// box over 1 s less two frames and is removed a frame later.
			ArrayList mask = AtDepth(slide, 4);
			object[] placed = (object[])mask[1];
			Assert.Equal(7, (int)placed[0]);
			Assert.False(((PlaceObject2)placed[1]).Move);
			Assert.Equal(5, ((PlaceObject2)placed[1]).ClipDepth);
			Assert.Equal(3200 - 4000, X(placed));
			Assert.Equal(17, (int)((object[])mask[mask.Count - 2])[0]);
			Assert.Equal(3200, X(mask[mask.Count - 2]));
			Assert.IsType<RemoveObject>(((object[])mask[mask.Count - 1])[1]);

			// The oval follows its path with the box (a quarter of the slide to the right), then
			// after it flies in from below (Y of the slide height plus its own) to its centre.
			ArrayList oval = AtDepth(slide, 9);
			Assert.Equal(7, (int)((object[])oval[1])[0]);
			Assert.Equal(9000, X(oval[1]));
			bool pathEnd = false, flyStart = false;
			foreach (object[] placement in oval)
			{
				PlaceObject2 place = (PlaceObject2)placement[1];
				pathEnd |= place.Matrix != null && place.Matrix.Translation == new Point(9000 + 720 * 20 / 4, 3400);
				flyStart |= place.Matrix != null && place.Matrix.Translation == new Point(12600, (540 + 100) * 20);
			}
			Assert.True(pathEnd);
			Assert.True(flyStart);
			Assert.Equal(3400, ((PlaceObject2)((object[])oval[oval.Count - 1])[1]).Matrix.Translation.Y);
		}

		[Fact]
		public void NarrationTimingsSpaceTheClickSteps()
		{
			ArrayList tags = Movie();
			DefineSprite timed = Content(tags, (DefineSprite)Slides(tags)[2]);

			// NarrationTiming "|1.5|2" at 12 fps: 18 and 24 frames from the first step at 7.
			Assert.Equal(7, FrameOf(timed, "sequence_0"));
			Assert.Equal(7 + 18 - 1, FrameOf(timed, "sequence_0e"));
			Assert.Equal(7 + 18, FrameOf(timed, "sequence_1"));
			Assert.Equal(7 + 18 + 24 - 1, FrameOf(timed, "sequence_1e"));
		}

		[Fact]
		public void SlidesAreNumberedAmongTheConvertedSlidesWhenAHiddenOneIsSkipped()
		{
			// Intro, Timed and Closing are converted; Hidden is skipped. The link goes to Timed.
			string swf;
			ArrayList tags = Movie(out swf, "IncludeHiddenSlides", "False",
				"//Shape[@Name='Link 6']/ActionSettings/MouseClick/Hyperlink|Address", "",
				"//Shape[@Name='Link 6']/ActionSettings/MouseClick/Hyperlink|SubAddress", "258,3,Timed");
			ArrayList slides = Slides(tags);
			Assert.Equal(3, slides.Count);
			SwfHeader header;
			string script = Conversion.Script(Conversion.ReadTags(swf, out header));
			Assert.Contains("|Timed|Thumbnail_1|", script);
			Assert.Contains("|Timed|this|GetVariable|SlideTitle_1|", script);
			// Closing is the last converted slide, so NextSlide loops from the one before it.
			Assert.Matches(@"\|currentSlide\|GetMember\|_root\|GetVariable\|__SlideCount\|GetMember\|Decrement\|Decrement\|Equals?2\|", script);
			// Timed, the last slide before Closing, loops back to slide 0 after its time.
			string timed = Conversion.Script(Content(tags, (DefineSprite)slides[1]).Tags);
			Assert.Contains("|0|1|this|GetVariable|_parent|GetMember|_parent|GetMember|_parent|GetMember|PresentationMC|GetMember|GotoSlideWithTransition|", timed);
			Assert.DoesNotContain("NextSlide", timed);
			Assert.Contains("|1|1|this|GetVariable|_parent|GetMember|_parent|GetMember|GotoSlide|", script);
		}

		[Fact]
		public void PlayerScriptsRegisterThePresentationAndEverySlide()
		{
			ArrayList tags = Movie();
			string[] api = Strings(tags, typeof(DoActionInit));
			foreach (string name in new string[] { "PresentationClass2", "NextSlide", "PreviousSlide", "GotoSlideWithTransition", "FinalizeTransition", "SlideClass", "NextSequence", "PreviousSequence", "PlayExitTransition" })
				Assert.Contains(name, api);
			// PreviousSequence returns once it has gone back a slide; GotoSlideWithTransition keeps
			// this.currentSlide as the last viewed; StopSounds reads playing on the clip _root[name].
			string script = Conversion.Script(tags);
			Assert.Contains("|PreviousSlide|CallMethod|PopStack|Return|", script);
			Assert.Contains("|lastViewedSlide|this|GetVariable|currentSlide|GetMember|SetMember|", script);
			Assert.Contains("|Not|_root|GetVariable|0|GetMember|playing|GetMember|", script);

			Hashtable exported = new Hashtable();
			foreach (object tag in tags)
				if (tag is ExportAssets)
					foreach (Asset asset in ((ExportAssets)tag).Assets)
						exported[asset.Name] = asset.CharacterID;
			Hashtable registered = new Hashtable();
			foreach (object tag in tags)
				if (tag is DoActionInit)
					registered[((DoActionInit)tag).CharacterID] = Strings(((DoActionInit)tag).Actions);

			string[] presentation = (string[])registered[exported["Presentation"]];
			Assert.Contains("registerClass", presentation);
			Assert.Contains("attachMovie", presentation);
			Assert.Contains("PresentationMC", presentation);

			ArrayList slides = Slides(tags);
			Assert.Equal(4, slides.Count);
			for (int i = 0; i < slides.Count; i++)
			{
				Assert.Equal(((DefineSprite)slides[i]).CharacterID, exported["Slide_" + i]);
				string[] slide = (string[])registered[((DefineSprite)slides[i]).CharacterID];
				Assert.Contains("Slide_" + i, slide);
				Assert.Contains("SlideClass", slide);
			}
		}

		[Fact]
		public void EmbeddedNavigationAddsClickAreasAndTheNavigationSlide()
		{
			ArrayList tags = Movie();
			ArrayList slides = Slides(tags);
			DefineSprite intro = Content(tags, (DefineSprite)slides[0]);

			// Forward on the right half, back on the left.
			Assert.Contains("NextSequence", Strings(tags, typeof(DefineButton)));
			Assert.Contains("PreviousSlide", Strings(new ArrayList(new object[] { Character(tags, ((PlaceObject2)((object[])AtDepth(intro, 9999)[0])[1]).CharacterID) }), typeof(DefineButton)));

			// The navigation slide's buttons lie over every slide but the closing one: "0,0,NEXT"
			// calls NextSlide and a link to slide 256 goes to slide 0.
			ArrayList buttons = new ArrayList();
			foreach (object tag in All(intro))
				if (tag is PlaceObject2 && ((PlaceObject2)tag).Depth > 10000)
					buttons.Add(Character(tags, ((PlaceObject2)tag).CharacterID));
			string[] actions = Strings(buttons, typeof(DefineButton));
			Assert.Contains("NextSlide", actions);
			Assert.Contains("GotoSlide", actions);
			foreach (object tag in All(Content(tags, (DefineSprite)slides[3])))
				Assert.False(tag is PlaceObject2 && ((PlaceObject2)tag).Depth > 10000);

			// A navigation shape that the slide wipes in and then out has a mask for each wipe.
			string wipe = "<Effect DisplayName='Wipe' EffectType='22' Exit='{0}' Index='{1}' Shape='__nav__Logo'><Timing Duration='1' TriggerType='2' TriggerDelayTime='0' /><EffectInformation TextUnitEffect='0' AnimateBackground='0' AfterEffect='0' /><Behavior Type='7'><Timing Duration='1' /><FilterEffect Type='18' Subtype='23' Reveal='{2}' /></Behavior></Effect>";
			tags = Movie("//Slide[@Name='Navigation']/Shapes|", "<Shape Name='Logo' Left='20' Top='500' Width='60' Height='30'><Fill Type='1' Visible='-1' Transparency='0'><ForeColor Type='1' RGB='255' /></Fill></Shape>",
				"//Slide[@Name='Intro']/TimeLine/MainSequence|", string.Format(wipe, 0, 6, -1) + string.Format(wipe, -1, 7, 0));
			ArrayList masks = new ArrayList();
			foreach (object tag in All(Content(tags, (DefineSprite)Slides(tags)[0])))
				if (tag is PlaceObject2 && ((PlaceObject2)tag).HasClipDepth && !masks.Contains(((PlaceObject2)tag).CharacterID))
					masks.Add(((PlaceObject2)tag).CharacterID);
			foreach (object tag in All(intro))
				if (tag is PlaceObject2 && ((PlaceObject2)tag).HasClipDepth)
					masks.Remove(((PlaceObject2)tag).CharacterID);
			Assert.Equal(2, masks.Count);

			tags = Movie("AllowBackwardNavigation", "False");
			intro = Content(tags, (DefineSprite)Slides(tags)[0]);
			Assert.Single(AtDepth(intro, 9998));
			Assert.Empty(AtDepth(intro, 9999));

			tags = Movie("EmbedNavigation", "False");
			intro = Content(tags, (DefineSprite)Slides(tags)[0]);
			Assert.Empty(AtDepth(intro, 9998));
		}

		[Fact]
		public void EveryPageCounterRunShowsItsOwnSlide()
		{
			// A second "-/-" run in the navigation slide's counter: each slide draws both runs
			// with its own number.
			ArrayList tags = Movie("//Shape[@Name='Counter']/TextFrame/Paragraph|", "<Run Text='-/-' IndentLevel='1' Count='3'><Font NameAscii='Arial' Size='24' Bold='0' Italic='0' Underline='0' Superscript='0' Subscript='0' Shadow='0' BaselineOffset='0'><Color RGB='0' /></Font></Run>");
			string texts = ",";
			foreach (object tag in tags)
				if (tag is DefineText)
				{
					foreach (TextRecord record in ((DefineText)tag).Records)
						foreach (GlyphEntry entry in record.GlyphEntries)
							texts += entry.Code;
					texts += ",";
				}
			for (int slide = 1; slide <= 3; slide++)
				Assert.Contains(string.Format(", {0}/3, {0}/3,", slide), texts);
		}

		[Fact]
		public void HyperlinksOpenTheirAddressInTheConfiguredTarget()
		{
			foreach (string target in new string[] { "_self", "_blank" })
			{
				bool found = false;
				foreach (object tag in Movie("HyperlinkTarget", target))
					if (tag is DefineButton)
						foreach (ActionRecord action in ((DefineButton)tag).Actions)
							if (action.Code == ActionCode.GetUrl)
							{
								Assert.Equal(new object[] { "http://example.com/", target }, ((ComplexActionRecord)action).Parameters);
								found = true;
							}
				Assert.True(found);
			}
		}

		[Fact]
		public void ThumbnailsTitlesAndSpeakerNotesAddTheirSprites()
		{
			ArrayList tags = Movie();
			PlaceObject2 thumbnails = Named(tags, "Thumbnails");
			Assert.Equal(2, thumbnails.Depth);
			DefineSprite strip = Sprite(tags, thumbnails.CharacterID);
			for (int i = 0; i < 4; i++)
				Assert.NotNull(Named(strip.Tags, "Thumbnail_" + i));

			// Slide 0's thumbnail shows its picture and a button that asks the host for the slide.
			DefineSprite thumbnail = Sprite(tags, Named(strip.Tags, "Thumbnail_0").CharacterID);
			Assert.Equal(1, FrameOf(thumbnail, "start"));
			ArrayList start = (ArrayList)Frames(thumbnail)[1];
			Assert.Equal(new Point(48 * 20, 36 * 20), ((PlaceObject2)start[start.Count - 2]).Matrix.Translation);
			string[] ask = Strings(new ArrayList(new object[] { Character(tags, ((PlaceObject2)start[start.Count - 1]).CharacterID) }), typeof(DefineButton));
			Assert.Contains("gotoslide", ask);
			Assert.Contains("__CallPresPro", ask);

			PlaceObject2 titles = Named(tags, "SlideTitles");
			Assert.Equal(3, titles.Depth);
			DefineSprite title = Sprite(tags, Named(Sprite(tags, titles.CharacterID).Tags, "SlideTitle_0").CharacterID);
			Assert.Equal(new Point(300 * 20, 30 * 20), ((PlaceObject2)((ArrayList)Frames(title)[1])[2]).Matrix.Translation);

			// The notes sprite has a parked frame, then a frame per slide with that slide's notes.
			PlaceObject2 notes = Named(tags, "SpeakerNotes");
			Assert.Equal(4, notes.Depth);
			ArrayList frames = Frames(Sprite(tags, notes.CharacterID));
			Assert.Equal(5, frames.Count);
			DefineSprite note = Sprite(tags, ((PlaceObject2)((ArrayList)frames[1])[0]).CharacterID);
			Assert.Single(Frames(note));
			Assert.IsType<PlaceObject2>(((ArrayList)Frames(note)[0])[0]);

			tags = Movie("IncludeThumbnails", "False");
			Assert.Null(Named(tags, "Thumbnails"));
			Assert.Null(Named(tags, "SlideTitles"));
		}

		[Fact]
		public void HiddenSlidesAreConvertedOnlyWhenIncluded()
		{
			foreach (bool include in new bool[] { true, false })
			{
				ArrayList tags = Movie("IncludeHiddenSlides", include ? "True" : "False");
				ArrayList slides = Slides(tags);
				Assert.Equal(include ? 4 : 3, slides.Count);

				// An included hidden slide is listed by its number among the converted slides.
				bool listed = false;
				foreach (object tag in tags)
					if (tag is DoAction && !(tag is DoActionInit) && Array.IndexOf(Strings(((DoAction)tag).Actions), "push") >= 0)
					{
						listed = true;
						Assert.Equal(1, ((ComplexActionRecord)((DoAction)tag).Actions[0]).Parameters[1]);
					}
				Assert.Equal(include, listed);

				// The closing slide, with no effects, clears its own advance-on-click step.
				Assert.Contains("advanceOnClick", Strings(All(Content(tags, (DefineSprite)slides[slides.Count - 1])), typeof(DoAction)));
			}
		}

		[Fact]
		public void CompressedMovieReadsBackWhole()
		{
			string plain, compressed;
			ArrayList plainTags = Movie(out plain);
			ArrayList compressedTags = Movie(out compressed, "CompressOutput", "True");
			Assert.Equal("FWS", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(plain), 0, 3));
			Assert.Equal("CWS", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(compressed), 0, 3));
			Assert.Equal(plainTags.Count, compressedTags.Count);
			Assert.Equal(Slides(plainTags).Count, Slides(compressedTags).Count);
		}

		[Fact]
		public void ViewerSlideAsksForTheViewerMask()
		{
			PlaceObject2 mask = Named(Movie(), "MaskMC");
			Assert.Equal(32001, mask.Depth);
			Assert.Null(Named(Movie("PresPro/ActivePresentation/Slides/Slide[@Name='Viewer']/Tags/Tag|Value", "SpecialSlide=Load"), "MaskMC"));
		}

		[Theory]
		[InlineData(MsoFilterType.Circle, MsoFilterSubType.In)]
		[InlineData(MsoFilterType.Circle, MsoFilterSubType.Out)]
		[InlineData(MsoFilterType.Diamond, MsoFilterSubType.In)]
		[InlineData(MsoFilterType.Diamond, MsoFilterSubType.Out)]
		public void CircleAndDiamondEntrancesRevealTheirShape(MsoFilterType type, MsoFilterSubType subtype)
		{
			string filter = "//Effect[@Shape='Box 2']/Behavior/FilterEffect|";
			ArrayList tags = Movie(filter + "Type", ((int)type).ToString(), filter + "Subtype", ((int)subtype).ToString());
			ArrayList mask = AtDepth(Content(tags, (DefineSprite)Slides(tags)[0]), 4);
			PlaceObject2 first = (PlaceObject2)((object[])mask[1])[1];
			DefineMorphShape morph = (DefineMorphShape)Character(tags, first.CharacterID);

			// In: the box with a hole over it (ratio 0) that closes to a dot (65535). Out: a dot
			// (65535) that grows past the box (0), no box path in the start outline.
			bool hole = subtype == MsoFilterSubType.In;
			Point corner = new Point(-200 * 20 / 2, -100 * 20 / 2);
			Assert.Equal(hole ? 0 : 65535, first.Ratio);
			Assert.Equal(hole, ((ShapeRecordChange)morph.StartShape.Records[0]).MoveTo == corner);
			Assert.Equal(hole, ((ShapeRecordChange)morph.EndShape.Records[0]).MoveTo == corner);
		}

		[Fact]
		public void WordsShowOnlyAtTheirFade()
		{
			ArrayList tags = Movie();
			DefineSprite slide = Content(tags, (DefineSprite)Slides(tags)[0]);

			// Each word of "Word by word" (depths 19, 21, 23) is off the stage from frame 0 until
			// its fade: 0.5 s after the second click step, then a word every 3 frames.
			Assert.Equal(29, FrameOf(slide, "sequence_1"));
			for (int word = 0; word < 3; word++)
			{
				ArrayList placements = AtDepth(slide, 19 + 2 * word);
				Assert.Equal(new int[] { 0, 30000 }, new int[] { (int)((object[])placements[1])[0], X(placements[1]) });
				int shown = -1;
				foreach (object[] placement in placements)
					if (shown < 0 && (int)placement[0] > 0 && ((PlaceObject2)placement[1]).Matrix != null)
						shown = (int)placement[0];
				Assert.Equal(29 + 6 + 3 * word, shown);
			}
		}

		[Fact]
		public void AnExitShowsItsShapeUntilItsSetHidesIt()
		{
			// The box's wipe as an exit whose set hides the box a second after the click step.
			string box = "//Effect[@Shape='Box 2']";
			ArrayList tags = Movie(box + "|Exit", "-1", box + "/Behavior/SetEffect|To", "hidden", box + "/Behavior/Timing|Duration", "1", box + "/Behavior/FilterEffect|Reveal", "0");
			ArrayList placements = AtDepth(Content(tags, (DefineSprite)Slides(tags)[0]), 5);
			// At its centre from frame 0, off the stage once the set lands at 7 + 12.
			foreach (object[] placement in placements)
				if (placement[1] is PlaceObject2 && ((PlaceObject2)placement[1]).Matrix != null)
					Assert.Equal((int)placement[0] < 7 + 12 ? (60 + 100) * 20 : 30000, X(placement));
			Assert.Equal(30000, X(placements[placements.Count - 1]));
		}
		#endregion
	}

	/// <summary>
	/// The rules beneath the animations: value formulas, motion paths, tween profiles, the
	/// engine's frame events, the effects' tracks, ranges and narration timings.
	/// </summary>
	public class AnimationRuleTests
	{
		#region Helpers
		/// <summary>
		/// A fresh context (12 fps, a 720 by 540 slide) and a piece of a shape at the given bounds.
		/// </summary>
		static AnimatedObject Piece(int left, int top, int width, int height)
		{
			ConversionContext.Current = new ConversionContext();
			ConversionContext.Current.ConversionOptions = new ConversionOptions();
			ConversionContext.Current.ConversionOptions.FrameRate = 12;
			ConversionContext.Current.Presentation = new PresentationInfo();
			ConversionContext.Current.Presentation.Width = 720;
			ConversionContext.Current.Presentation.Height = 540;
			ShapeInfo shape = new ShapeInfo();
			shape.Name = "Shape";
			shape.Bounds = new Rectangle(left, top, width, height);
			AnimatedObject piece = new AnimatedObject();
			piece.ID = 7;
			piece.Source = shape;
			return piece;
		}

		static TimelineEffect Effect(double seconds, TextUnitEffect unit)
		{
			TimelineEffect effect = new TimelineEffect();
			effect.Timing = new TimelineEffectTiming();
			effect.Timing.PptDuration = seconds;
			effect.EffectInformation.TextUnitEffectInt = (int)unit;
			return effect;
		}

		static TimelineEffectBehavior Behavior(double seconds)
		{
			TimelineEffectBehavior behavior = new TimelineEffectBehavior();
			behavior.Timing.PptDuration = seconds;
			return behavior;
		}

		static Animation Only(AnimationTable table, object target, string property)
		{
			Animation found = null;
			foreach (Animation animation in table[target])
				if (animation.Property == property)
				{
					Assert.Null(found);
					found = animation;
				}
			return found;
		}

		static Animation Nth(AnimationTable table, object target, int i)
		{
			return (Animation)((IList)table[target])[i];
		}

		static PropertyEffectPoint Point(double time, string value)
		{
			PropertyEffectPoint point = new PropertyEffectPoint();
			point.Time = time;
			point.Value = value;
			return point;
		}

		static XmlNode Node(string xml)
		{
			return ConverterRuleTests.Node(xml);
		}
		#endregion

		[Theory]
		[InlineData("#ppt_x", 2400)]
		[InlineData("ppt_y", 1200)]
		[InlineData("(-#ppt_h)", -400)]
		[InlineData("#ppt_x-#ppt_w/2", 2000)]
		[InlineData("#ppt_y+#ppt_h/2", 1400)]
		[InlineData("1+#ppt_h/2", 540 * 20 + 400)]
		[InlineData("0-#ppt_w/2", -800)]
		[InlineData("#ppt_x+0.1", 2400 + 1440)]
		[InlineData("#ppt_y-0.5-0.25", 1200 - 8100)]
		[InlineData("1/2*#ppt_w", 400)]
		[InlineData("#ppt_w+0.5", 800 + 400)]
		[InlineData("#ppt_h*1", 400)]
		[InlineData("ppt_w+0.1", 800 + 1440)]
		[InlineData("#ppt_y-(0.354*#ppt_w-0.172*#ppt_h)-#ppt_h/2", (70 - 10.72 - 10) * 20)]
		[InlineData("1+(6*min(max(#ppt_w*#ppt_h,.3),1)-7.4)/-.7*#ppt_h/2", 540 * 20 + 400)]
		[InlineData("visible", 255)]
		[InlineData("hidden", 0)]
		[InlineData("-0.5", -0.5)]
		public void PropertyEvaluatorReadsShapeTokensInTwips(string value, double expected)
		{
			// Left 100, Top 50, Width 40, Height 20: centre (120, 60) px.
			Assert.Equal(expected, PropertyEvaluator.GetValue(Piece(100, 50, 40, 20), value));
		}

		[Fact]
		public void PropertyEvaluatorRejectsWhatItCannotRead()
		{
			AnimatedObject piece = Piece(100, 50, 40, 20);
			Assert.Equal("Unrecognized string: bogus", Assert.Throws<Exception>(() => PropertyEvaluator.GetValue(piece, "bogus")).Message);
			Assert.Throws<Exception>(() => PropertyEvaluator.GetValue(piece, "-(#ppt_w)"));
			Assert.Throws<FormatException>(() => PropertyEvaluator.GetValue(piece, "#ppt_x+a"));

			// Without a shape only numbers and keywords can be read.
			piece.Source = null;
			Assert.Equal(0.25, PropertyEvaluator.GetValue(piece, "0.25"));
			Assert.Throws<NullReferenceException>(() => PropertyEvaluator.GetValue(piece, "#ppt_x"));
		}

		[Fact]
		public void MotionPathSplitsMovesLinesAndCurves()
		{
			Assert.Empty(MotionPath.GetPath(null));

			MotionPath[] path = MotionPath.GetPath("M  0 0 L 0.25 0 C 0.3 0 0.3 0.1 0.25 0.1 E");
			Assert.Equal(3, path.Length);
			Assert.Equal(MotionPathType.Move, path[0].PathType);
			Assert.Equal(MotionPathType.Line, path[1].PathType);
			Assert.Equal(0.25, path[1].V1);
			// A curve starts where the pen was left and lists its controls and end after that.
			Assert.Equal(MotionPathType.Curve, path[2].PathType);
			Assert.Equal(new double[] { 0.25, 0, 0.3, 0, 0.3, 0.1, 0.25, 0.1 },
				new double[] { path[2].V1, path[2].V2, path[2].V3, path[2].V4, path[2].V5, path[2].V6, path[2].V7, path[2].V8 });
		}

		[Fact]
		public void MotionPathRejectsShortOrNonNumericCommands()
		{
			Assert.Throws<IndexOutOfRangeException>(() => MotionPath.GetPath("M 0 0 L 1"));
			Assert.Throws<FormatException>(() => MotionPath.GetPath("M a b"));
		}

		[Fact]
		public void AnimationApplyFollowsItsProfile()
		{
			AnimatedObject o = new AnimatedObject();

			// Linear: 20 to 120 over 10 frames is 60 on frame 4; outside its frames it does nothing.
			Animation linear = new Animation("X", 20, 120, 0, 10, false);
			linear.Apply(o, 4);
			Assert.Equal(60, o.X);
			linear.Apply(o, 11);
			Assert.Equal(60, o.X);

			// Accelerating over 4 frames and decelerating over 4 still covers the distance.
			Animation eased = new Animation("X", 0, 100, 0, 10, false);
			eased.AccelDuration = 4;
			eased.DecelDuration = 4;
			foreach (int[] expected in new int[][] { new int[] { 2, 8 }, new int[] { 5, 50 }, new int[] { 8, 92 }, new int[] { 10, 100 } })
			{
				eased.Apply(o, expected[0]);
				Assert.Equal(expected[1], o.X);
			}

			// A start delay holds the start value before the tween begins.
			Animation delayed = new Animation("Y", 0, 100, 0, 10, false);
			delayed.StartDelay = 5;
			delayed.Apply(o, 5);
			Assert.Equal(0, o.Y);
			delayed.Apply(o, 15);
			Assert.Equal(100, o.Y);

			// A curve runs through its control values as a cubic Bezier.
			Animation curve = new Animation("Rotation", 0, 100, 0, 10, false);
			curve.Curved = true;
			curve.ControlPosition2 = 100;
			curve.Apply(o, 5);
			Assert.Equal(50, o.Rotation);

			// By scales the value found on its first frame; Relative adds to it.
			o.ScaleX = 2;
			Animation by = new Animation("ScaleX", 1, 0, 3, 4, true);
			by.By = true;
			by.EndPosition = 1.5;
			by.Apply(o, 3);
			by.Apply(o, 7);
			Assert.Equal(3, o.ScaleX);
			o.X = 500;
			Animation relative = new Animation("X", 0, 100, 0, 10, true);
			relative.Apply(o, 0);
			relative.Apply(o, 10);
			Assert.Equal(600, o.X);

			// A calculator takes over from the profile; the start position is added to it.
			Animation calculated = new Animation("Height", 1000, 0, 2, 10, false);
			calculated.Calculate = delegate(object target, int duration, int time) { return duration * time; };
			calculated.Apply(o, 5);
			Assert.Equal(1000 + 10 * 3, o.Height);
		}

		[Fact]
		public void AnimationApplyTurnsBadValuesIntoZeroOrOffStage()
		{
			// Acceleration and deceleration that fill the whole duration leave no cruise speed.
			AnimatedObject o = new AnimatedObject();
			Animation animation = new Animation("X", 0, 100, 0, 2, false);
			animation.AccelDuration = 2;
			animation.DecelDuration = 2;
			animation.Apply(o, 0);
			Assert.Equal(0, o.X);
			animation.Apply(o, 1);
			Assert.Equal(30000, o.X);

			// Without a duration nothing is applied.
			new Animation("Y", 5, 5, 0, 0, false).Apply(o, 0);
			Assert.Equal(0, o.Y);
		}

		[Fact]
		public void AnimationEngineTurnsTheTableIntoFrameEvents()
		{
			AnimationEngine engine = new AnimationEngine();
			Assert.Equal(-1, engine.GetEndTime());

			AnimatedObject o = new AnimatedObject();
			Animation move = new Animation("X", 0, 20, 1, 2, false);
			move.PlaceAtBegin = true;
			move.RemoveAtEnd = true;
			engine.Animations.Insert(o, move);
			Animation label = new Animation();
			label.ExtraData = "Main";
			engine.Animations.Insert(VirtualObject.Label, label);
			Animation stop = new Animation();
			stop.StartTime = 2;
			engine.Animations.Insert(VirtualObject.Stop, stop);
			Assert.Equal(3, engine.GetEndTime());

			ArrayList events = new ArrayList();
			engine.Animate(0, 4, delegate(object sender, AnimateEventArgs e)
			{
				string type = e.Type == AnimateType.Place ? (e.Target == null ? "end" : "Place") : e.Type.ToString();
				events.Add(e.Time + ":" + (e.Target == null ? "" : "o.") + type + (e.ExtraData is string ? "." + e.ExtraData : ""));
				Assert.Equal("sprite", e.Parameters);
			}, "sprite");

			// Every frame ends with a bare event; Place opens the object's window, Remove
			// follows it.
			Assert.Equal(new object[] {
				"0:Label.Main", "0:end",
				"1:o.Place", "1:end",
				"2:Stop", "2:o.Move", "2:end",
				"3:o.Move", "3:end",
				"4:o.Remove", "4:end" }, events.ToArray());
			Assert.Equal(20, o.X);
		}

		[Fact]
		public void TextPiecesWaitForTheirLetterOrWord()
		{
			// A 1 s effect at 12 fps with the default iterate interval of a tenth.
			AnimatedObject piece = Piece(100, 50, 40, 20);
			TextGroupMapping mapping = new TextGroupMapping();
			mapping.Letter = 3;
			mapping.Word = 2;
			ConversionContext.Current.TextGroupMappings[piece.ID] = mapping;

			// By letter: ceil(12 * 3 * 0.1) = 4 frames; a fade in is two frames short of 1 s.
			FilterEffect fade = new FilterEffect();
			fade.TypeInt = (int)MsoFilterType.Fade;
			fade.Reveal = -1;
			AnimationTable table = new AnimationTable();
			fade.GetAnimation(Effect(1, TextUnitEffect.ByLetter), Behavior(1), table, piece, 20);
			Animation alpha = Only(table, piece, "Alpha");
			Assert.Equal(4, alpha.StartDelay);
			Assert.Equal(20, alpha.StartTime);
			Assert.Equal(10, alpha.Duration);

			// By word, behind the background: a whole effect first, then ceil(2.4) = 3.
			TimelineEffect byWord = Effect(1, TextUnitEffect.ByWord);
			byWord.EffectInformation.AnimateBackgroundInt = -1;
			table = new AnimationTable();
			fade.GetAnimation(byWord, Behavior(1), table, piece, 20);
			Assert.Equal(12 + 3, Only(table, piece, "Alpha").StartDelay);

			// A mask waits as long as the piece it masks.
			AnimatedObject mask = Piece(100, 50, 40, 20);
			mask.ID = 8;
			ConversionContext.Current.TextGroupMappings[(ushort)7] = mapping;
			ConversionContext.Current.Masks[(ushort)8] = (ushort)7;
			table = new AnimationTable();
			fade.GetAnimation(Effect(1, TextUnitEffect.ByLetter), Behavior(1), table, mask, 20);
			Assert.Equal(4, Only(table, mask, "Alpha").StartDelay);

			// Behind the background a masked letter's colour waits a whole effect and its letter,
			// not its behavior's trigger delay as well.
			TimelineEffect darken = Effect(1, TextUnitEffect.ByLetter);
			darken.EffectType = 73;
			darken.EffectInformation.AnimateBackgroundInt = -1;
			TimelineEffectBehavior later = Behavior(1);
			later.Timing.TriggerDelayTime = 0.5;
			table = new AnimationTable();
			new ColorEffect().GetAnimation(darken, later, table, mask, 20);
			Assert.Equal(20 + 12 + 4, Only(table, mask, "Brightness").StartTime);

			// Rotations start later by the same delay; a half-way interval halves the letters'.
			RotationEffect turn = new RotationEffect();
			turn.By = 90;
			TimelineEffect halfway = Effect(1, TextUnitEffect.ByLetter);
			halfway.StrIterateInterval = "50%";
			table = new AnimationTable();
			turn.GetAnimation(halfway, Behavior(1), table, piece, 20);
			Assert.Equal(20 + 18, Only(table, piece, "Rotation").StartTime);
		}

		[Fact]
		public void IterateIntervalIsAShareOrSecondsOverTheDuration()
		{
			TimelineEffect effect = Effect(0.5, TextUnitEffect.ByLetter);
			Assert.Equal(0.1, effect.IterateInterval);
			effect.StrIterateInterval = "25%";
			Assert.Equal(0.25, effect.IterateInterval);
			effect.StrIterateInterval = "0.05";
			Assert.Equal(0.1, effect.IterateInterval, 10);
			effect.StrIterateInterval = "x";
			Assert.Throws<FormatException>(() => effect.IterateInterval);
		}

		[Fact]
		public void PropertyEffectTweensBetweenItsPoints()
		{
			AnimatedObject piece = Piece(100, 50, 40, 20);

			// From below the slide to the shape's centre over the behavior's 12 frames.
			PropertyEffect fly = new PropertyEffect();
			fly.PropertyInt = (int)MsoAnimProperty.Y;
			fly.From = "1+#ppt_h/2";
			fly.To = "#ppt_y";
			AnimationTable table = new AnimationTable();
			fly.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 30);
			Animation y = Only(table, piece, "Y");
			Assert.Equal(new double[] { 30, 12, 540 * 20 + 400, 1200 }, new double[] { y.StartTime, y.Duration, y.StartPosition, y.EndPosition });

			// By goes out and back, each half a full behavior long.
			PropertyEffect by = new PropertyEffect();
			by.PropertyInt = (int)MsoAnimProperty.Width;
			by.By = "#ppt_w";
			table = new AnimationTable();
			by.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			Assert.Equal(2, table[piece].Count);
			Assert.Equal(new double[] { 0, 12, 800, 1600 }, new double[] { Nth(table, piece, 0).StartTime, Nth(table, piece, 0).Duration, Nth(table, piece, 0).StartPosition, Nth(table, piece, 0).EndPosition });
			Assert.Equal(new double[] { 12, 12, 1600, 800 }, new double[] { Nth(table, piece, 1).StartTime, Nth(table, piece, 1).Duration, Nth(table, piece, 1).StartPosition, Nth(table, piece, 1).EndPosition });

			// A spin of two points gains a third that turns back to the shape's angle.
			PropertyEffect spin = new PropertyEffect();
			spin.PropertyInt = (int)MsoAnimProperty.Rotation;
			spin.Points = new PropertyEffectPoint[] { Point(0, "0"), Point(0.5, "360") };
			TimelineEffect spinEffect = Effect(1, TextUnitEffect.None);
			spinEffect.EffectType = 35;
			piece.Rotation = 10;
			table = new AnimationTable();
			spin.GetAnimation(spinEffect, Behavior(1), table, piece, 0);
			Assert.Equal(3, spin.Points.Length);
			Assert.Equal(new double[] { 10, 370, 370, 10 }, new double[] { Nth(table, piece, 0).StartPosition, Nth(table, piece, 0).EndPosition, Nth(table, piece, 1).StartPosition, Nth(table, piece, 1).EndPosition });

			// A spin by a value, with no points, turns from the shape's angle and back once.
			PropertyEffect spinBy = new PropertyEffect();
			spinBy.PropertyInt = (int)MsoAnimProperty.Rotation;
			spinBy.By = "90";
			table = new AnimationTable();
			spinBy.GetAnimation(spinEffect, Behavior(1), table, piece, 0);
			Assert.Equal(new double[] { 10, 100, 100, 10 }, new double[] { Nth(table, piece, 0).StartPosition, Nth(table, piece, 0).EndPosition, Nth(table, piece, 1).StartPosition, Nth(table, piece, 1).EndPosition });

			// Both ends given as fractions of the slide are turned into twips.
			PropertyEffect across = new PropertyEffect();
			across.PropertyInt = (int)MsoAnimProperty.X;
			across.Points = new PropertyEffectPoint[] { Point(0, "0.1"), Point(1, "0.5") };
			table = new AnimationTable();
			across.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			Assert.Equal(new double[] { 1440, 7200 }, new double[] { Only(table, piece, "X").StartPosition, Only(table, piece, "X").EndPosition });

			// An auto-reversed path that ends halfway returns to 0 over the rest of the duration.
			PropertyEffect drop = new PropertyEffect();
			drop.PropertyInt = (int)MsoAnimProperty.Y;
			drop.Points = new PropertyEffectPoint[] { Point(0, "#ppt_y"), Point(0.5, "#ppt_y+0.2") };
			TimelineEffectBehavior reversed = Behavior(1);
			reversed.Timing.AutoReverse = -1;
			table = new AnimationTable();
			drop.GetAnimation(Effect(1, TextUnitEffect.None), reversed, table, piece, 30);
			Assert.Equal(new double[] { 30, 12, 1200 + 2160, 0 }, new double[] { Nth(table, piece, 1).StartTime, Nth(table, piece, 1).Duration, Nth(table, piece, 1).StartPosition, Nth(table, piece, 1).EndPosition });
		}

		[Fact]
		public void PropertyEffectColorsAndFormulasMakeTheirOwnTracks()
		{
			AnimatedObject piece = Piece(100, 50, 40, 20);

			// A colour point pair gives an alpha track and one track per channel.
			PropertyEffect color = new PropertyEffect();
			color.PropertyInt = (int)MsoAnimProperty.TextFontColor;
			color.Points = new PropertyEffectPoint[] { Point(0, "#FF8000"), Point(1, "#0000FF") };
			AnimationTable table = new AnimationTable();
			color.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 5);
			Assert.Equal(255, Only(table, piece, "Alpha").EndPosition);
			Assert.Equal(new double[] { 255, 0 }, new double[] { Only(table, piece, "ColorR").StartPosition, Only(table, piece, "ColorR").EndPosition });
			Assert.Equal(new double[] { 128, 0 }, new double[] { Only(table, piece, "ColorG").StartPosition, Only(table, piece, "ColorG").EndPosition });
			Assert.Equal(new double[] { 0, 255 }, new double[] { Only(table, piece, "ColorB").StartPosition, Only(table, piece, "ColorB").EndPosition });

			// Without From, a fill colour starts from the shape's own fill.
			PropertyEffect fill = new PropertyEffect();
			fill.PropertyInt = (int)MsoAnimProperty.ShapeFillColor;
			fill.To = "#FF0000";
			((ShapeInfo)piece.Source).FillInfo.ForeColor.Color = Color.FromArgb(0, 128, 255);
			table = new AnimationTable();
			fill.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 5);
			Assert.Equal(new double[] { 0, 255, 128, 0, 255, 0 }, new double[] { Only(table, piece, "ColorR").StartPosition, Only(table, piece, "ColorR").EndPosition, Only(table, piece, "ColorG").StartPosition, Only(table, piece, "ColorG").EndPosition, Only(table, piece, "ColorB").StartPosition, Only(table, piece, "ColorB").EndPosition });

			// A swivel formula hands the frames to a calculator: the width in twips times a sine.
			PropertyEffect swivel = new PropertyEffect();
			swivel.PropertyInt = (int)MsoAnimProperty.Width;
			PropertyEffectPoint start = Point(0, null);
			start.Formula = "#ppt_w*sin(2.5*pi*$)";
			swivel.Points = new PropertyEffectPoint[] { start, Point(1, "0") };
			table = new AnimationTable();
			swivel.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			CalculatePositionHandler calculate = Only(table, piece, "Width").Calculate;
			Assert.Equal(0, calculate(piece, 12, 0), 6);
			Assert.Equal(800, calculate(piece, 10, 2), 6);

			// A bounce names its divisor after the formula; anything else there is refused.
			PropertyEffect bounce = new PropertyEffect();
			bounce.PropertyInt = (int)MsoAnimProperty.Y;
			PropertyEffectPoint drop = Point(0, null);
			drop.Formula = "#ppt_y-sin(pi*$)/x";
			bounce.Points = new PropertyEffectPoint[] { drop, Point(1, "#ppt_y") };
			Assert.Throws<FormatException>(() => bounce.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), new AnimationTable(), piece, 0));
		}

		[Fact]
		public void SetColorScaleAndRotationEffectsTimeTheirTracks()
		{
			AnimatedObject piece = Piece(100, 50, 40, 20);
			AnimationTable table = new AnimationTable();

			// A set lands when its behavior ends; a hiding set leaves its shape shown until then.
			SetEffect opacity = new SetEffect();
			opacity.PropertyInt = (int)MsoAnimProperty.Opacity;
			opacity._To = "0.5";
			opacity.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(0.5), table, piece, 10);
			Assert.Equal(new double[] { 16, 127 }, new double[] { Only(table, piece, "Alpha").StartTime, Only(table, piece, "Alpha").EndPosition });
			SetEffect hide = new SetEffect();
			hide.PropertyInt = (int)MsoAnimProperty.Visibility;
			hide._to = "hidden";
			hide.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(0.5), table, piece, 10);
			Assert.Equal(16, Only(table, piece, "Visibility").StartTime);

			// Colour 73 darkens; other colour effects tween each channel from the fill.
			ColorEffect darken = new ColorEffect();
			TimelineEffect darkenEffect = Effect(1, TextUnitEffect.None);
			darkenEffect.EffectType = 73;
			table = new AnimationTable();
			darken.GetAnimation(darkenEffect, Behavior(1), table, piece, 0);
			Assert.Equal(new double[] { 255, 128, 12 }, new double[] { Only(table, piece, "Brightness").StartPosition, Only(table, piece, "Brightness").EndPosition, Only(table, piece, "Brightness").Duration });
			ColorEffect fill = new ColorEffect();
			fill.AttributeName = "fillcolor";
			fill.From = new ColorInfo();
			fill.To = new ColorInfo();
			fill.To.Type = 1;
			fill.To.RGB = 0xFF0000;
			((ShapeInfo)piece.Source).FillInfo.ForeColor.Color = Color.FromArgb(0, 255, 0);
			table = new AnimationTable();
			fill.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			Assert.Equal(new double[] { 255, 0 }, new double[] { Only(table, piece, "ColorG").StartPosition, Only(table, piece, "ColorG").EndPosition });
			Assert.Equal(255, Only(table, piece, "ColorB").EndPosition);
			fill.AttributeName = "style.color";
			table = new AnimationTable();
			fill.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			Assert.Empty(table.Keys);

			// Scaling by 150% grows from the scale found on its first frame.
			ScaleEffect grow = new ScaleEffect();
			grow.ByX = 150;
			grow.ByY = 150;
			table = new AnimationTable();
			grow.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 0);
			foreach (Animation animation in table[piece])
			{
				animation.Apply(piece, 0);
				animation.Apply(piece, 12);
			}
			Assert.Equal(1.5, piece.ScaleX, 6);
			Assert.Equal(1.5, piece.ScaleY, 6);

			// A reversed turn comes back after it, and the piece keeps its angle.
			RotationEffect turn = new RotationEffect();
			turn.By = 90;
			TimelineEffectBehavior reversed = Behavior(1);
			reversed.Timing.AutoReverse = -1;
			table = new AnimationTable();
			turn.GetAnimation(Effect(1, TextUnitEffect.None), reversed, table, piece, 0);
			Assert.Equal(new double[] { 0, 0, 90 }, new double[] { Nth(table, piece, 0).StartTime, Nth(table, piece, 0).StartPosition, Nth(table, piece, 0).EndPosition });
			Assert.Equal(new double[] { 12, 90, 0 }, new double[] { Nth(table, piece, 1).StartTime, Nth(table, piece, 1).StartPosition, Nth(table, piece, 1).EndPosition });
			Assert.Equal(0, piece.Rotation);

			// A reversed 150% scale shrinks back once it has grown.
			table = new AnimationTable();
			grow.GetAnimation(Effect(1, TextUnitEffect.None), reversed, table, piece, 0);
			piece.ScaleX = 1;
			AnimationEngine engine = new AnimationEngine();
			engine.Animations = table;
			engine.Animate(0, engine.GetEndTime(), delegate { }, null);
			Assert.Equal(1, piece.ScaleX, 6);
		}

		[Fact]
		public void MotionEffectSharesItsTimeAlongThePath()
		{
			// Centre (120, 60) px; a quarter of the slide to the right in 12 frames.
			AnimatedObject piece = Piece(100, 50, 40, 20);
			MotionEffect motion = new MotionEffect();
			motion.Path = "M 0 0 L 0.25 0";
			AnimationTable table = new AnimationTable();
			motion.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 10);
			ArrayList xs = new ArrayList();
			foreach (Animation animation in table[piece])
				if (animation.Property == "X")
					xs.Add(new double[] { animation.StartTime, animation.Duration, animation.StartPosition, animation.EndPosition });
			Assert.Equal(new double[] { 10, 1, 2400, 2400 }, xs[0]);
			Assert.Equal(new double[] { 11, 12, 2400, 2400 + 3600 }, xs[1]);

			// Reversed, it comes back along the line in the second half of twice the time.
			motion.AutoReverse = true;
			table = new AnimationTable();
			motion.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 10);
			xs.Clear();
			foreach (Animation animation in table[piece])
				if (animation.Property == "X")
					xs.Add(new double[] { animation.StartTime, animation.Duration, animation.StartPosition, animation.EndPosition });
			Assert.Equal(new double[] { 23, 12, 2400 + 3600, 2400 }, xs[2]);
			motion.AutoReverse = false;

			// A path that goes nowhere leaves the shape at its centre.
			motion.Path = "M 0 0 L 0 0";
			table = new AnimationTable();
			motion.GetAnimation(Effect(1, TextUnitEffect.None), Behavior(1), table, piece, 10);
			Assert.Equal(new double[] { 2400, 2400 }, new double[] { Only(table, piece, "X").StartPosition, Only(table, piece, "X").EndPosition });
			Assert.Equal(new double[] { 1200, 1200 }, new double[] { Only(table, piece, "Y").StartPosition, Only(table, piece, "Y").EndPosition });

			// A letter that waits must start its path with a move.
			TextGroupMapping mapping = new TextGroupMapping();
			mapping.Letter = 1;
			ConversionContext.Current.TextGroupMappings[piece.ID] = mapping;
			motion.Path = "L 0.25 0";
			Assert.Equal("Path is expected to start with move", Assert.Throws<Exception>(() => motion.GetAnimation(Effect(1, TextUnitEffect.ByLetter), Behavior(1), new AnimationTable(), piece, 0)).Message);
		}

		[Fact]
		public void CommandEffectShowsItsShapeAndRecordsWhereItsSoundStops()
		{
			AnimatedObject piece = Piece(100, 50, 40, 20);
			ConversionContext.Current.CurrentSlide = new SlideInfo();
			ConversionContext.Current.CurrentSlide.Index = 3;
			((ShapeInfo)piece.Source).AudioIndex = 1;
			TimelineEffect effect = Effect(2, TextUnitEffect.None);
			effect.EffectInformation.PlaySettings = new PlaySettings();
			effect.EffectInformation.PlaySettings.StopAfterSlides = 2;
			AnimationTable table = new AnimationTable();
			new CommandEffect().GetAnimation(effect, Behavior(2), table, piece, 5);

			Assert.Equal("Media7", piece.Name);
			Animation shown = Only(table, piece, "Visibility");
			Assert.True(shown.PlaceAtBegin);
			Assert.Equal(24, shown.Duration);
			DoAction action = (DoAction)Nth(table, VirtualObject.Action, 0).ExtraData;
			Assert.Equal("stopAudio_0_After", ((ComplexActionRecord)action.Actions[2]).Parameters[1]);
			Assert.Equal(2 + 3 - 1, ((ComplexActionRecord)action.Actions[3]).Parameters[1]);
			// Hidden while not playing: the fill goes fully opaque.
			Assert.Equal(255, ((ShapeInfo)piece.Source).FillInfo.Transparency);
		}

		[Fact]
		public void RangesCoverTheirEndsAndListsAnyOfThem()
		{
			Range range = Range.Parse("2-6");
			Assert.True(range.IsInRange(2));
			Assert.True(range.IsInRange(6));
			Assert.False(range.IsInRange(7));
			Assert.True(Range.Parse("5").IsInRange(5));
			Assert.False(Range.Parse("5").IsInRange(4));

			RangeCollection ranges = new RangeCollection();
			Assert.False(ranges.IsInRange(1));
			ranges.ParseAndAdd("1-2, 4");
			Assert.True(ranges.IsInRange(4));
			Assert.False(ranges.IsInRange(3));

			Assert.Throws<FormatException>(() => Range.Parse("x"));
			Assert.Throws<FormatException>(() => Range.Parse("1-"));
		}

		[Fact]
		public void NarrationTimingsAreReadFromTheSlideAndTheMainSequence()
		{
			string slide = "<Slide Name='S' SlideID='1' SlideIndex='1' SlideNumber='1' DisplayMasterShapes='0' FollowMasterBackground='0' Layout='2' {0}><Background><Shape Name='B' Left='0' Top='0' Width='10' Height='10' /></Background></Slide>";
			Assert.Equal(new float[] { 1.5f, 3, 4.25f }, SlideInfo.GetSlideInfo(Node(string.Format(slide, "NarrationTiming='1.5|3|4.25'"))).NarrationTimings);
			Assert.Null(SlideInfo.GetSlideInfo(Node(string.Format(slide, "NarrationTiming=''"))).NarrationTimings);
			Assert.Throws<FormatException>(() => SlideInfo.GetSlideInfo(Node(string.Format(slide, "NarrationTiming='1.5|x'"))));

			// The main sequence's list starts with a bar; empty entries are 0 and so is the last
			// slot. Only click steps read it.
			string timeline = "<TimeLine><MainSequence NarrationTiming='{0}'><Effect Shape='A'><Timing Duration='1' TriggerType='{1}' /></Effect></MainSequence></TimeLine>";
			FieldInfo timings = typeof(TimelineInfo).GetField("NarrationTimings", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(new double[] { 1.5, 0, 2, 0 }, timings.GetValue(TimelineInfo.GetTimelineInfo(null, Node(string.Format(timeline, "|1.5||2", 1)))));
			Assert.Null(timings.GetValue(TimelineInfo.GetTimelineInfo(null, Node(string.Format(timeline, "|1.5||2", 3)))));
			Assert.Throws<FormatException>(() => TimelineInfo.GetTimelineInfo(null, Node(string.Format(timeline, "|x", 1))));
		}

		[Fact]
		public void SlideTitleAndNotesAreTheTextOfTheirShapes()
		{
			string slide = "<Slide Name='S' SlideID='1' SlideIndex='1' SlideNumber='1' DisplayMasterShapes='0' FollowMasterBackground='0' Layout='2'><Background><Shape Name='B' Left='0' Top='0' Width='10' Height='10' /></Background><Shapes>{0}</Shapes></Slide>";
			string shape = "<Shape Name='{0}' Left='0' Top='0' Width='10' Height='10'><TextFrame><Paragraph><Run Text='{1}' IndentLevel='1' Count='1' /></Paragraph><Paragraph><Run Text='{2}' IndentLevel='1' Count='1' /></Paragraph></TextFrame><Tags><Tag Name='PRESPRO' Value='SpecialShape={0}' /></Tags></Shape>";
			SlideInfo info = SlideInfo.GetSlideInfo(Node(string.Format(slide, string.Format(shape, "SlideTitle", "Two", "lines") + string.Format(shape, "SpeakerNote", "Say", "hi"))));
			Assert.Equal("Two\rlines", info.SlideTitle);
			Assert.Equal("Say\rhi", info.SpeakerNotes);
			Assert.Equal("", SlideInfo.GetSlideInfo(Node(string.Format(slide, ""))).SlideTitle);
		}
	}
}
