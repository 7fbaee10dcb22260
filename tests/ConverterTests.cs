using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using BeldeTia.PowerConverter.PptXmlConverter;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Fonts;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Shapes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs PCXmlConverter.Main on a copy of an example folder and reads the movie back.
	/// </summary>
	public class Conversion
	{
		public static string Root
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, ".gitignore")))
					dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		/// <summary>
		/// Copies examples/name into a new folder laid out like the repository, runs the program
		/// there with the given changes, and returns the example folder. A change names an
		/// attribute of ConversionOptions, or "XPath|Attribute", followed by its value; "XPath|"
		/// appends the value to that element as XML.
		/// </summary>
		public static string Run(string name, params string[] options)
		{
			string work = Path.Combine(Path.GetTempPath(), "conv" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(work, "examples", name);
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(Path.Combine(Root, "examples", name)))
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));

			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "ppt.xml"));
			for (int i = 0; i < options.Length; i += 2)
			{
				string[] target = options[i].Split('|');
				XmlElement element = (XmlElement)doc.SelectSingleNode(target.Length == 1 ? "PresPro/ConversionOptions" : target[0]);
				if (target[target.Length - 1] == "")
					element.InnerXml += options[i + 1];
				else
					element.SetAttribute(target[target.Length - 1], options[i + 1]);
			}
			doc.Save(Path.Combine(folder, "ppt.xml"));

			string previous = Environment.CurrentDirectory;
			Environment.CurrentDirectory = work;
			try
			{
				typeof(PCXmlConverter).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[] { folder } });
			}
			finally
			{
				Environment.CurrentDirectory = previous;
			}
			return folder;
		}

		public static string Status(string folder)
		{
			return File.ReadAllText(Path.Combine(folder, "PCXmlConverterStatus.txt"));
		}

		/// <summary>
		/// Every tag of the movie in order, the tags of sprites following their sprite.
		/// </summary>
		public static ArrayList ReadTags(string swf, out SwfHeader header)
		{
			ArrayList tags = new ArrayList();
			SwfHeader read = null;
			SwfReader reader = new SwfReader();
			reader.HeaderRead += delegate(object sender, SwfHeaderReadEventArgs e) { read = e.Header; };
			reader.TagRead += delegate(object sender, TagReadEventArgs e) { Add(tags, e.Tag); };
			using (FileStream stream = File.OpenRead(swf))
				reader.Read(new BitStreamReader(stream));
			header = read;
			return tags;
		}

		static void Add(ArrayList tags, TagBase tag)
		{
			tags.Add(tag);
			if (tag is DefineSprite)
				foreach (TagBase inner in ((DefineSprite)tag).Tags)
					Add(tags, inner);
		}

		/// <summary>
		/// The actions of every DoAction, DoActionInit and DefineButton, function bodies inline, as
		/// "|"-joined words: each pushed value, and the name of every other action.
		/// </summary>
		public static string Script(IEnumerable tags)
		{
			string script = "|";
			foreach (object tag in tags)
				if (tag is TagBase && tag is IActionContainer)
					script += Script(((IActionContainer)tag).Actions);
			return script;
		}

		static string Script(ActionRecordCollection actions)
		{
			string script = "";
			foreach (ActionRecord action in actions)
			{
				if (action.Code != ActionCode.Push)
					script += action.Code + "|";
				else
					foreach (object value in ((ComplexActionRecord)action).Parameters)
						if (!(value is PushType))
							script += value + "|";
				if (action is DefineFunctionActionRecord)
					script += Script(((DefineFunctionActionRecord)action).Actions);
			}
			return script;
		}

		public static int Count(ArrayList tags, Type type)
		{
			int n = 0;
			foreach (object tag in tags)
				if (type.IsInstanceOfType(tag))
					n++;
			return n;
		}
	}

	public class ConverterTests
	{
		[Fact]
		public void BasicPresentationConvertsToAMovieThatReadsBack()
		{
			string folder = Conversion.Run("basic");
			string status = Conversion.Status(folder);
			Assert.Contains("Converting: ", status);
			Assert.Contains("Writing Slide 1...", status);
			Assert.Contains("Add File: SWFFilename", status);
			Assert.DoesNotContain("ERROR", status);
			Assert.DoesNotContain("Exception", status);

			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(folder, "basic.swf"), out header);
			Assert.Equal(720 * 20, header.FrameSize.Width);
			Assert.Equal(540 * 20, header.FrameSize.Height);
			// Two backgrounds, a rectangle, an oval, a line and the picture.
			Assert.True(Conversion.Count(tags, typeof(DefineShape3)) >= 6);
			Assert.Equal(1, Conversion.Count(tags, typeof(DefineBitsLossless2)));
			Assert.True(Conversion.Count(tags, typeof(PlaceObject2)) >= 6);
			Assert.True(Conversion.Count(tags, typeof(Rendalio.SwfSource.Tags.Control.LabelFrame)) >= 2);

			// The player's scripts need the slide count and list on _root, and both classes are
			// MovieClips, whose methods call attachMovie and gotoAndPlay on themselves.
			string script = Conversion.Script(tags);
			Assert.Contains("|__SlideCount|2|SetVariable|", script);
			Assert.Contains("|__SlideList|Hidden|0|1|InitObject|Hidden|0|1|InitObject|2|InitArray|SetVariable|", script);
			Assert.Contains("|PresentationClass2|GetMember|MovieClip|GetVariable|Extends|", script);
			Assert.Contains("|SlideClass|GetMember|MovieClip|GetVariable|Extends|", script);
			// removeMovieClip is called with its argument count, 0.
			Assert.DoesNotMatch(@"\|(?!0\|)[^|]*\|this\|GetVariable\|SlideMC(Next)?\|GetMember\|removeMovieClip\|", script);
		}

		[Fact]
		public void GroupRestsVisibleAtItsCentre()
		{
			// A group head with no fill and two rectangles, 60,300 to 260,400 together.
			string rectangle = "<Shape Name='{0}' Type='1' AutoShapeType='1' Left='{1}' Top='300' Width='100' Height='100'{2}><Fill Type='1' Visible='-1' Transparency='0'><ForeColor Type='1' RGB='{3}' /></Fill></Shape>";
			string folder = Conversion.Run("basic", "PresPro/ActivePresentation/Slides/Slide[1]/Shapes|",
				"<Shape Name='Group 4' Type='6' Left='60' Top='300' Width='200' Height='100' WasGrouped='-1'><Tags><Tag Name='PRESPRO' Value='SpecialShape=Group' /></Tags></Shape>"
				+ string.Format(rectangle, "Rectangle 5", 60, "", 65280) + string.Format(rectangle, "Rectangle 6", 160, " EndOfGroup='-1'", 16711680));

			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(folder, "basic.swf"), out header);
			PlaceObject2 group = null;
			foreach (object tag in tags)
				if (tag is PlaceObject2 && ((PlaceObject2)tag).Matrix != null && ((PlaceObject2)tag).Matrix.Translation == new System.Drawing.Point(160 * 20, 350 * 20))
					group = (PlaceObject2)tag;
			Assert.Equal(255, group.ColorTransform.Multiply.A);
		}

		[Fact]
		public void MirroredShapeKeepsItsTextReadable()
		{
			// A box flipped left to right and turned 30 degrees, with a word on it, centred at (400, 430) px.
			string folder = Conversion.Run("basic", "PresPro/ActivePresentation/Slides/Slide[1]/Shapes|",
				"<Shape Name='Text 4' Type='1' AutoShapeType='1' Left='300' Top='400' Width='200' Height='60' Rotation='30' HorizontalFlip='-1'><Fill Type='1' Visible='-1' Transparency='0'><ForeColor Type='1' RGB='255' /></Fill>"
				+ "<TextFrame><Paragraph><Run Text='Hi' IndentLevel='1' Count='2'><Font NameAscii='Arial' Size='24' Bold='0' Italic='0' Underline='0' Superscript='0' Subscript='0' Shadow='0' BaselineOffset='0'><Color RGB='0' /></Font></Run></Paragraph></TextFrame></Shape>");

			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(folder, "basic.swf"), out header);
			Hashtable defined = new Hashtable();
			foreach (object tag in tags)
				if (tag is ICharacter)
					defined[((ICharacter)tag).CharacterID] = tag;
			// The box is mirrored once and turned without a skew (determinant -1); its text is only turned.
			string placed = "";
			foreach (object tag in tags)
			{
				Matrix m = tag is PlaceObject2 ? ((PlaceObject2)tag).Matrix : null;
				if (m != null && m.Translation == new System.Drawing.Point(400 * 20, 430 * 20))
					placed += defined[((PlaceObject2)tag).CharacterID].GetType().Name + " " + Math.Round(m.Scale.X * m.Scale.Y - m.Rotation.X * m.Rotation.Y, 2) + ",";
			}
			Assert.Equal("DefineShape3 -1,DefineText 1,", placed);
		}

		[Fact]
		public void GradientFillRunsFromForeToBackColourOverTheShape()
		{
			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(Conversion.Run("basic"), "basic.swf"), out header);
			GradientFillStyle fill = null;
			foreach (object tag in tags)
				if (tag is DefineShape3 && ((DefineShape3)tag).Shape.FillStyles.Count > 0 && ((DefineShape3)tag).Shape.FillStyles[0] is GradientFillStyle)
					fill = (GradientFillStyle)((DefineShape3)tag).Shape.FillStyles[0];

			// The oval goes from its blue fore colour to its green back colour.
			Assert.Equal(GradientType.Linear, fill.GradientType);
			Assert.Equal(2, fill.GradientRecords.Count);
			Assert.Equal(System.Drawing.Color.Blue.ToArgb(), fill.GradientRecords[0].Color.ToArgb());
			Assert.Equal(System.Drawing.Color.Lime.ToArgb(), fill.GradientRecords[1].Color.ToArgb());
			// The 32768-twip gradient square is sized to the oval's 200 x 160 pixels in twips.
			Assert.Equal(4000, Math.Round(32768 * Math.Sqrt(fill.Matrix.Scale.X * fill.Matrix.Scale.X + fill.Matrix.Rotation.Y * fill.Matrix.Rotation.Y)));
			Assert.Equal(3200, Math.Round(32768 * Math.Sqrt(fill.Matrix.Scale.Y * fill.Matrix.Scale.Y + fill.Matrix.Rotation.X * fill.Matrix.Rotation.X)));
		}

		[Fact]
		public void LoadingScreenCaptionCarriesRealGlyphOutlines()
		{
			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(Conversion.Run("basic"), "basic.swf"), out header);
			DefineFont font = null;
			DefineText text = null;
			foreach (object tag in tags)
			{
				if (tag is DefineFont) font = (DefineFont)tag;
				if (tag is DefineText) text = (DefineText)tag;
			}

			// The font is defined before the caption, whose records then find it.
			Assert.True(tags.IndexOf(font) < tags.IndexOf(text));
			Assert.Same(font, text.Records[0].Font);

			// "Loading..." has eight distinct letters, each drawn with edges.
			Assert.Equal(8, font.GlyphTable.Count);
			foreach (Glyph glyph in font.GlyphTable.Values)
				Assert.True(glyph.Shape.Records.Count > 2);

			// Every glyph moves the pen on, so positions grow left to right.
			int glyphs = 0;
			foreach (TextRecord record in text.Records)
				foreach (GlyphEntry entry in record.GlyphEntries)
				{
					Assert.True(entry.Advance > 0);
					glyphs++;
				}
			Assert.Equal(10, glyphs);
		}

		[Fact]
		public void TextIsDrawnInPiecesOfTheUnitItsEffectAnimates()
		{
			SwfHeader header;
			ArrayList tags = Conversion.ReadTags(Path.Combine(Conversion.Run("animations"), "animations.swf"), out header);
			ArrayList glyphCounts = new ArrayList();
			foreach (object tag in tags)
				if (tag is DefineText && !(tag is DefineText2))
				{
					int glyphs = 0;
					foreach (TextRecord record in ((DefineText)tag).Records)
						glyphs += record.GlyphEntries.Count;
					glyphCounts.Add(glyphs);
				}

			// "Say hello" is drawn whole, "Word by word" a piece a word, and "One two" and "Three"
			// a piece a letter.
			string all = ",";
			foreach (object glyphs in glyphCounts)
				all += glyphs + ",";
			Assert.Contains(",9,4,2,4,", all);
			int letters = 0;
			foreach (object glyphs in glyphCounts)
				if ((int)glyphs == 1)
					letters++;
			Assert.Equal(11, letters);
			Assert.Equal(1, Conversion.Count(tags, typeof(DefineFont2)));
		}

		[Fact]
		public void CancelledConversionReportsItAndClosesTheMovie()
		{
			string folder = Conversion.Run("basic");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "ppt.xml"));
			PptXmlConverter converter = new PptXmlConverter();
			converter.OutputFilename = Path.Combine(folder, "cancelled.swf");
			// The host cancels once the movie's file is made.
			string status = "";
			converter.StatusMessage += delegate(object sender, StatusMessageEventArgs e)
			{
				status += e.Message + "\n";
				if (e.Message == "Process the slides")
					converter.CancelConversion();
			};
			converter.ConvertPresentation(doc);

			Assert.Contains("User canceled conversion", status);
			using (File.Open(converter.OutputFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
		}

		[Fact]
		public void ProgramReportsVersionAndMissingInput()
		{
			string folder = Path.Combine(Path.GetTempPath(), "conv" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			MethodInfo main = typeof(PCXmlConverter).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

			main.Invoke(null, new object[] { new string[] { folder, "getversion" } });
			Assert.Equal(new PptXmlConverter().GetVersion(), Conversion.Status(folder).Trim());

			main.Invoke(null, new object[] { new string[] { folder } });
			Assert.Contains("ppt.xml does not exist", Conversion.Status(folder));
		}
	}
}
