/*
 * Runs the media example through the presentation-to-SWF conversion and checks the written files,
 * then tests the MP3 frame parser and stream reader on bytes built in memory. MediaTests calls
 * Conversion.Run, which takes option overrides as name/value pairs, and reads the output SWF back
 * as a flat tag list. It checks that list with helpers that filter tags by type, collect the
 * values that DoActions push, find the sprite that pushes a value, and tell whether a character is
 * placed. Mp3ReaderTests pads a four-byte header with zeros into whole frames and reads them back
 * through streams.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using BeldeTia.PowerConverter.PptXmlConverter;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Sounds;
using Xunit;

namespace Tests
{
	/// <summary>
	/// examples/media through the program: a tone lame encodes, a clip ffmpeg encodes to FLV, a
	/// Flash clip and a linked sound.
	/// </summary>
	public class MediaTests
	{
		/// <summary>
		/// Reads every tag of an output SWF by file name and drops the parsed header.
		/// </summary>
		static ArrayList Tags(string folder, string file)
		{
			SwfHeader header;
			return Conversion.ReadTags(Path.Combine(folder, file), out header);
		}

		/// <summary>
		/// Keeps the tags in their order; IsInstanceOfType also matches subclasses of the given
		/// type.
		/// </summary>
		static ArrayList OfType(ArrayList tags, Type type)
		{
			ArrayList found = new ArrayList();
			foreach (object tag in tags)
				if (type.IsInstanceOfType(tag))
					found.Add(tag);
			return found;
		}

		/// <summary>
		/// The values the DoActions of a sprite push, or of the whole movie when sprite is null.
		/// </summary>
		static ArrayList Pushed(ArrayList tags, DefineSprite sprite)
		{
			// Only the list given is walked, so with a null sprite a DefineSprite's own DoActions
			// are not visited. PushType entries are dropped so only the pushed values remain.
			// Every Push record is cast to ComplexActionRecord.
			ArrayList values = new ArrayList();
			foreach (object tag in sprite == null ? tags : new ArrayList(sprite.Tags))
				if (tag is DoAction)
					foreach (ActionRecord record in ((DoAction)tag).Actions)
						if (record.Code == ActionCode.Push)
							foreach (object value in ((ComplexActionRecord)record).Parameters)
								if (!(value is PushType))
									values.Add(value);
			return values;
		}

		static void Has(ArrayList values, object value)
		{
			// ArrayList.Contains compares with Equals, so a boxed int such as 400 matches only an
			// int, not a double or a string.
			Assert.True(values.Contains(value), value + " is not pushed");
		}

		static DefineSprite SpritePushing(ArrayList tags, string value)
		{
			// Returns the first sprite in tag order whose own pushes hold the value, or null;
			// callers that read CharacterID then fail with a NullReferenceException.
			foreach (DefineSprite sprite in OfType(tags, typeof(DefineSprite)))
				if (Pushed(tags, sprite).Contains(value))
					return sprite;
			return null;
		}

		static bool Placed(ArrayList tags, ushort id)
		{
			// Only PlaceObject2 tags that add a character count; moves and other place tags are
			// ignored.
			foreach (PlaceObject2 place in OfType(tags, typeof(PlaceObject2)))
				if (place.HasCharacterID && !place.Move && place.CharacterID == id)
					return true;
			return false;
		}

		[Fact]
		public void EmbeddedAudioStreamsEveryMp3FrameInBlocksOfOneMovieFrame()
		{
			// With no overrides the sound is embedded and lame writes tone.mp3 next to the output.
			string folder = Conversion.Run("media");
			Assert.DoesNotContain("ERROR", Conversion.Status(folder));
			ArrayList tags = Tags(folder, "media.swf");

			SoundStreamHead head = (SoundStreamHead)Assert.Single(OfType(tags, typeof(SoundStreamHead)));
			Assert.Equal(SoundFormat.Mp3, head.Format);
			Assert.Equal(SoundRate.Rate22050, head.Rate);
			// 22050 Hz over 12 fps is 1837.5 samples a movie frame, rounded up to 1838.
			Assert.Equal(1838, head.SampleCount);

			// Every frame lame wrote lands in a block, and 22050 Hz at 12 fps makes one block of
			// each 1837.5 samples.
			ArrayList blocks = OfType(tags, typeof(SoundStreamBlock));
			int frames = 0, bytes = 0;
			foreach (SoundStreamBlock block in blocks)
				foreach (Mp3Frame frame in ((Mp3SoundData)block.Data).Mp3Frames)
				{
					frames++;
					bytes += frame.Data.Length;
				}
			// The totals only match if tone.mp3 holds nothing but frames and each of them is
			// streamed.
			Assert.Equal(new FileInfo(Path.Combine(folder, "tone.mp3")).Length, bytes);
			// Each frame holds 576 samples; for example 100 frames are 57600 samples, and 57600 /
			// 1837.5 = 31.3 gives 32 blocks.
			Assert.Equal((int)Math.Ceiling(frames * 576 / (22050 / 12.0)), blocks.Count);

			// The stream sprite sits on the timeline, and the play effect places the sprite that
			// starts it.
			DefineSprite stream = SpritePushing(tags, "startSlide");
			// The head must sit inside the sprite that pushes startSlide, not on the root
			// timeline.
			Assert.True(stream.Tags.Contains(head));
			Assert.True(Placed(tags, stream.CharacterID));
			Assert.True(Placed(tags, SpritePushing(tags, "audioMC_" + stream.CharacterID).CharacterID));
		}

		[Fact]
		public void ExternalAudioIsASmallMovieThatTheSlideStarts()
		{
			// EmbedAudio False turns the sound into a linked movie of its own.
			string folder = Conversion.Run("media", "EmbedAudio", "False");
			Assert.Contains("Add File: LinkedSWF - examples/media/tone.swf", Conversion.Status(folder));
			ArrayList tags = Tags(folder, "media.swf");
			Assert.Empty(OfType(tags, typeof(SoundStreamHead)));

			ArrayList sound = Tags(folder, "tone.swf");
			Assert.Single(OfType(sound, typeof(SoundStreamHead)));
			Assert.NotEmpty(OfType(sound, typeof(SoundStreamBlock)));

			// The preloader fetches it as _root.audioMC_0 from MediaRoot, kept in register 3 also
			// without external slides, and stops at the last audio.
			Has(Pushed(tags, null), "tone.swf");
			string preloader = Conversion.Script(SpritePushing(tags, "audioToPreload").Tags);
			// Conversion.Script lists the actions as text joined by bars, so these matches test
			// the exact order of actions.
			Assert.Contains("|_root|GetVariable|MediaRoot|GetMember|StoreRegister|PopStack|", preloader);
			Assert.Contains("|_root|GetVariable|audioToPreload|GetMember|1|Less2|Not|If|", preloader);
			// Its bytes are checked with calls that take no arguments.
			Assert.Contains("|0|_root|GetVariable|audioMC_|_root|GetVariable|audioToPreload|GetMember|Decrement|ToString|StringAdd|GetMember|getBytesLoaded|CallMethod|", preloader);
			// The slide's sprite plays it.
			DefineSprite start = SpritePushing(tags, "audioMC_0");
			Has(Pushed(tags, start), "gotoAndPlay");
			Assert.True(Placed(tags, start.CharacterID));
		}

		[Fact]
		public void VideoAndFlashClipsAreLoadedByTheirSprites()
		{
			// The prefix is an XPath to the fourth media shape's format element; after the bar
			// comes the attribute to set.
			string sound = "//Shape[@Name='Media 4']/MediaFormat|";
			// FlvBuffer 5 must reach the viewer as the 5 checked below, and the zero width and
			// height leave Media 4 without a known size.
			string folder = Conversion.Run("media", "FlvBuffer", "5", sound + "MediaWidth", "0", sound + "MediaHeight", "0");
			byte[] flv = File.ReadAllBytes(Path.Combine(folder, "clip.flv"));
			Assert.Equal("FLV", System.Text.Encoding.ASCII.GetString(flv, 0, 3));
			// The clip is encoded at its shape's width and height.
			Assert.Equal("160,120", LibraryTests.Run("ffprobe", "-v error -show_entries stream=width,height -of csv=p=0 \"" + Path.Combine(folder, "clip.flv") + "\"").Trim());
			ArrayList tags = Tags(folder, "media.swf");

			// The viewer is loaded, then asked to play the FLV with the buffer and controls set.
			DefineSprite video = SpritePushing(tags, "flvviewer.swf");
			ArrayList pushed = Pushed(tags, video);
			Has(pushed, "playVideo");
			int at = pushed.IndexOf("clip.flv");
			// The four values before the file name and the one after it are the arguments pushed
			// with it, so their order is fixed.
			Assert.Equal(new object[] { 1, 5, "_root", "MediaRoot", "clip.flv", 3 }, pushed.GetRange(at - 4, 6).ToArray());
			Assert.True(Placed(tags, video.CharacterID));

			// The Flash clip is scaled from its own 32 x 24 to the shape's 128 x 96.
			pushed = Pushed(tags, SpritePushing(tags, "clip.swf"));
			Has(pushed, "_xscale");
			// 128 / 32 and 96 / 24 are both 4, pushed as a scale of 400.
			Has(pushed, 400);

			// Other media get a progress bar that waits for VideoLoadPercent, and are sized to
			// their shape even when their own size is not known.
			DefineSprite other = SpritePushing(tags, "tone.wav");
			Has(Pushed(tags, other), 40);
			Has(Pushed(tags, other), 80);
			Has(Pushed(tags, other), 60);
			Assert.True(Placed(tags, other.CharacterID));
		}

		[Fact]
		public void AClipOnAFilledShapeIsMaskedFromJustBelowIt()
		{
			// The filled sound shape on slide 1 becomes a second video clip.
			string folder = Conversion.Run("media", "//Shape[@Name='Media 1']/MediaFormat|MediaSourceFileName", "examples/media/clip.mp4", "//Shape[@Name='Media 1']/MediaFormat|MediaDestinationFileName", "examples/media/clip.flv");
			ArrayList tags = Tags(folder, "media.swf");
			ArrayList videos = new ArrayList();
			// A video sprite is one that pushes the viewer's file name.
			foreach (DefineSprite sprite in OfType(tags, typeof(DefineSprite)))
				if (Pushed(tags, sprite).Contains("flvviewer.swf"))
					videos.Add(sprite.CharacterID);
			// Each clip's mask clips up to the clip's depth from the depth just below it.
			int masks = 0;
			// Only placements inside sprites are searched; for each video clip, every PlaceObject2
			// whose ClipDepth equals the clip's depth is a mask.
			foreach (DefineSprite slide in OfType(tags, typeof(DefineSprite)))
				foreach (PlaceObject2 clip in OfType(new ArrayList(slide.Tags), typeof(PlaceObject2)))
					if (clip.HasCharacterID && videos.Contains(clip.CharacterID))
						foreach (PlaceObject2 mask in OfType(new ArrayList(slide.Tags), typeof(PlaceObject2)))
							if (mask.HasClipDepth && mask.ClipDepth == clip.Depth)
							{
								Assert.Equal(clip.Depth - 1, mask.Depth);
								masks++;
							}
			// Two videos with one mask each; a missing or extra mask changes the count.
			Assert.Equal(2, masks);
		}

		[Fact]
		public void ExternalSlidesAreMoviesOfTheirOwnThatThePreloaderFetches()
		{
			// ExternalSlides True writes each slide to its own SWF next to media.swf.
			string folder = Conversion.Run("media", "ExternalSlides", "True");
			string status = Conversion.Status(folder);
			ArrayList tags = Tags(folder, "media.swf");
			Assert.True(Placed(tags, SpritePushing(tags, "slideToPreload").CharacterID));
			// The sound goes with its slide.
			Assert.Empty(OfType(tags, typeof(SoundStreamHead)));
			// Slides are fetched while slideToPreload < __SlideCount, and no further.
			Assert.Contains("|slideToPreload|GetMember|_root|GetVariable|__SlideCount|GetMember|Less2|Not|If|", Conversion.Script(tags));

			// The example has three slides, linked as slide0 to slide2.
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("Add File: LinkedSWF - examples/media/slide" + i + ".swf", status);
				ArrayList slide = Tags(folder, "slide" + i + ".swf");
				// Three frames wait for the loader, the fourth checks it is ready.
				Assert.IsType<DoAction>(slide[0]);
				// Only slide 0 carries the sound.
				Assert.Equal(i == 0 ? 1 : 0, OfType(slide, typeof(SoundStreamHead)).Count);
			}

			// The stream sprite sits on slide 0's own root, its control clip's parent.
			ArrayList slide0 = Tags(folder, "slide0.swf");
			DefineSprite stream = SpritePushing(slide0, "startSlide");
			// No sprite of slide0.swf may place the stream sprite; only its root timeline does.
			foreach (DefineSprite sprite in OfType(slide0, typeof(DefineSprite)))
				Assert.False(Placed(new ArrayList(sprite.Tags), stream.CharacterID));
			Assert.True(Placed(slide0, stream.CharacterID));
			// The control clip reaches the stream through _parent, which is the slide's root.
			Assert.Contains("|2|1|this|GetVariable|_parent|GetMember|audioMC_" + stream.CharacterID + "|GetMember|gotoAndPlay|", Conversion.Script(slide0));
		}

		[Theory]
		[InlineData("false", "ERROR: Error encoding MP3: 1")]
		[InlineData("no-such-encoder", "ERROR: ")]
		public void FailingEncoderIsReportedAndTheRestIsWritten(string program, string report)
		{
			string folder = Conversion.Run("media", "Mp3ConversionProgram", program);
			Assert.Contains(report, Conversion.Status(folder));
			ArrayList tags = Tags(folder, "media.swf");
			// The failed sound is left out while the video and Flash clip are still written.
			Assert.Empty(OfType(tags, typeof(SoundStreamHead)));
			Assert.NotNull(SpritePushing(tags, "playVideo"));
			Assert.NotNull(SpritePushing(tags, "clip.swf"));
		}

		[Fact]
		public void AssetFolderTakesTheMediaAndTheirEncodings()
		{
			// The first conversion writes ppt.xml and tone.wav, which this test reuses.
			string folder = Conversion.Run("media");
			string assets = Path.Combine(folder, "assets");
			Directory.CreateDirectory(assets);
			File.Copy(Path.Combine(folder, "tone.wav"), Path.Combine(assets, "tone.wav"));
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "ppt.xml"));
			// The encoder settings are copied from the options the first run wrote, so both runs
			// encode alike.
			XmlElement options = (XmlElement)doc.SelectSingleNode("PresPro/ConversionOptions");

			PptXmlConverter converter = new PptXmlConverter();
			converter.ConversionOptions.AssetFolder = "examples/media/assets";
			converter.ConversionOptions.ExternalSlides = false;
			converter.ConversionOptions.Mp3ConversionProgram = options.GetAttribute("Mp3ConversionProgram");
			converter.ConversionOptions.Mp3ConversionOptions = options.GetAttribute("Mp3ConversionOptions");
			converter.ConversionOptions.FlvConversionProgram = options.GetAttribute("FlvConversionProgram");
			converter.ConversionOptions.FlvConversionOptions = options.GetAttribute("FlvConversionOptions");
			converter.OutputFilename = "examples/media/assets.swf";
			string previous = Environment.CurrentDirectory;
			// The output folder is taken to be examples/media under a root, so its grandparent is
			// that root and the relative paths set above resolve from it.
			Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetDirectoryName(folder));
			try
			{
				converter.ConvertPresentation(doc);
			}
			finally
			{
				// Restored in finally so later tests see the same directory even if the conversion
				// throws.
				Environment.CurrentDirectory = previous;
			}

			// The sound is encoded from the asset folder into it, the clip from where it lies.
			Assert.True(File.Exists(Path.Combine(assets, "tone.mp3")));
			Assert.True(File.Exists(Path.Combine(assets, "tone.swf")));
			Assert.True(File.Exists(Path.Combine(assets, "clip.flv")));
		}
	}

	/// <summary>
	/// Mp3Frame and Mp3Reader on frames made here: header fields, lengths, rates and the errors.
	/// </summary>
	public class Mp3ReaderTests
	{
		// MPEG-2 layer III, 32 kbit/s, 22050 Hz, stereo: 104 bytes and 576 samples a frame.
		static readonly byte[] Mpeg2 = { 0xFF, 0xF3, 0x40, 0x00 };

		/// <summary>
		/// Copies the header into a zero-filled buffer of the given length, so only the header's
		/// bits decide the frame.
		/// </summary>
		static byte[] Frame(byte[] header, int length)
		{
			byte[] data = new byte[length];
			Array.Copy(header, data, 4);
			return data;
		}

		static MemoryStream Stream(params byte[][] parts)
		{
			MemoryStream stream = new MemoryStream();
			foreach (byte[] part in parts)
				stream.Write(part, 0, part.Length);
			// Rewound so the reader starts at the first part.
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Lengths follow the layer III rule 144 × bitrate / rate for MPEG-1 and 72 × bitrate /
		/// rate for MPEG-2 and 2.5, plus one padding byte: 144 × 128000 / 44100 is 417.9, so 417,
		/// or 418 with padding.
		/// </summary>
		[Theory]
		[InlineData(0xFF, 0xFB, 0x90, 0x00, 417, 44100, 128, 1152, true)]
		[InlineData(0xFF, 0xFB, 0x92, 0xC0, 418, 44100, 128, 1152, false)]
		[InlineData(0xFF, 0xFB, 0x94, 0x00, 384, 48000, 128, 1152, true)]
		[InlineData(0xFF, 0xF3, 0x40, 0x00, 104, 22050, 32, 576, true)]
		[InlineData(0xFF, 0xE3, 0x10, 0xC0, 52, 11025, 8, 576, false)]
		public void FrameHeaderGivesLengthRateAndSamples(byte b0, byte b1, byte b2, byte b3, int length, int rate, int bitrate, int samples, bool stereo)
		{
			Mp3Frame frame = new Mp3Frame();
			frame.Data = Frame(new byte[] { b0, b1, b2, b3 }, length);
			Assert.Equal(length, frame.FrameLength);
			Assert.Equal(rate, frame.SampleRate);
			Assert.Equal(bitrate, frame.Bitrate);
			Assert.Equal(samples, frame.SamplesPerFrame);
			Assert.Equal(stereo, frame.Stereo);
		}

		[Theory]
		[InlineData(new byte[] { 0x00, 0x00, 0x90, 0x00 }, "Invalid MP3 frame sync 0000")]
		[InlineData(new byte[] { 0xFF, 0xEB, 0x90, 0x00 }, "Invalid MPEG audio version")]
		[InlineData(new byte[] { 0xFF, 0xFD, 0x90, 0x00 }, "not layer III")]
		[InlineData(new byte[] { 0xFF, 0xFB, 0x00, 0x00 }, "Free-format")]
		[InlineData(new byte[] { 0xFF, 0xFB, 0xF0, 0x00 }, "Invalid bitrate index")]
		[InlineData(new byte[] { 0xFF, 0xFB, 0x9C, 0x00 }, "Invalid sampling rate index")]
		[InlineData(new byte[] { 0xFF, 0xFB }, "shorter than 4 bytes")]
		[InlineData(new byte[] { 0xFF, 0xFB, 0x90, 0x00 }, "4 bytes, its header gives 417")]
		public void BadFrameHeadersAreRefused(byte[] data, string message)
		{
			Mp3Frame frame = new Mp3Frame();
			// Assigning Data parses the header, so each bad header throws on assignment.
			Assert.Contains(message, Assert.ThrowsAny<Exception>(() => frame.Data = data).Message);
		}

		[Fact]
		public void ReaderSkipsTagsAndCutsBlocksAtMovieFrames()
		{
			// ID3v2 of 5 bytes, ten MPEG-2 frames of 576 samples, an ID3v1 tag.
			byte[] id3 = { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, 5, 1, 2, 3, 4, 5 };
			byte[] tag = new byte[128];
			tag[0] = (byte)'T'; tag[1] = (byte)'A'; tag[2] = (byte)'G';
			byte[][] parts = new byte[12][];
			parts[0] = id3;
			for (int i = 1; i <= 10; i++)
				parts[i] = Frame(Mpeg2, 104);
			parts[11] = tag;
			Mp3Reader reader = new Mp3Reader(Stream(parts));

			SoundStreamHead head = reader.GetSoundStreamHead(12);
			Assert.Equal(SoundRate.Rate22050, head.Rate);
			// As in the full run, 1837.5 samples a movie frame are rounded up to 1838.
			Assert.Equal(1838, head.SampleCount);
			Assert.True(head.Stereo);

			// A movie frame is 1837.5 samples: blocks end at 1837, 3675, 5512 and 7350.
			int bytes = 0, samples = 0;
			bool eof = false;
			ArrayList blocks = new ArrayList();
			for (int frame = 0; !eof; frame++)
			{
				// The loop runs until the reader sets eof, and a call that returns null adds no
				// block.
				SoundStreamBlock block = reader.GetSoundStreamBlock(12, frame, ref bytes, ref samples, ref eof);
				if (block != null)
					blocks.Add(block);
			}
			Assert.Equal(4, blocks.Count);
			// Block 1 takes frames ending at 576, 1152 and 1728, and the next would end at 2304,
			// past 1837; the last block holds only the tenth frame.
			Assert.Equal(new int[] { 3, 3, 3, 1 }, Array.ConvertAll((SoundStreamBlock[])blocks.ToArray(typeof(SoundStreamBlock)), b => ((Mp3SoundData)b.Data).Mp3Frames.Length));
			// Each value is the movie frame's start sample minus the samples already written: 1837
			// - 1728 = 109, 3675 - 3456 = 219, 5512 - 5184 = 328.
			Assert.Equal(new short[] { 0, 109, 219, 328 }, Array.ConvertAll((SoundStreamBlock[])blocks.ToArray(typeof(SoundStreamBlock)), b => ((Mp3SoundData)b.Data).SeekSamples));
			// 10 frames × 104 bytes and 10 × 576 samples; the ID3v2 and ID3v1 tags add nothing.
			Assert.Equal(1040, bytes);
			Assert.Equal(5760, samples);
		}

		[Theory]
		[InlineData(0xE3, 0x10, 11025)]
		[InlineData(0xF3, 0x40, 22050)]
		[InlineData(0xFB, 0x90, 44100)]
		[InlineData(0xE3, 0x18, 8000)]
		[InlineData(0xF3, 0x48, 16000)]
		[InlineData(0xFB, 0x98, 32000)]
		[InlineData(0xFB, 0x94, 48000)]
		public void OnlyTheRatesSwfCarriesAreStreamed(byte b1, byte b2, int hz)
		{
			// The 2000 zero bytes are longer than any of these frames, so each header has its
			// whole frame behind it.
			Mp3Reader reader = new Mp3Reader(Stream(new byte[] { 0xFF, b1, b2, 0x00 }, new byte[2000]));
			if (hz == 11025 || hz == 22050 || hz == 44100)
				Assert.Equal(hz == 11025 ? SoundRate.Rate11025 : hz == 22050 ? SoundRate.Rate22050 : SoundRate.Rate44100, reader.GetSoundStreamHead(12).Rate);
			else
				Assert.Contains(hz + " Hz cannot be streamed in SWF", Assert.ThrowsAny<Exception>(() => reader.GetSoundStreamHead(12)).Message);
		}

		[Fact]
		public void ReaderRefusesDataThatIsNoMp3()
		{
			// An empty stream has no frame to take a head from.
			Assert.Contains("holds no frame", Assert.ThrowsAny<Exception>(() => new Mp3Reader(Stream()).GetSoundStreamHead(12)).Message);
			// A frame rate of zero is refused before any division by it.
			Assert.Throws<ArgumentOutOfRangeException>(() => new Mp3Reader(Stream(Frame(Mpeg2, 104))).GetSoundStreamHead(0));

			int bytes = 0, samples = 0;
			bool eof = false;
			// The header gives 104 bytes but only 100 follow.
			Assert.Contains("Truncated MP3 frame", Assert.Throws<EndOfStreamException>(() => new Mp3Reader(Stream(Frame(Mpeg2, 100))).GetSoundStreamBlock(12, 0, ref bytes, ref samples, ref eof)).Message);
			// A whole frame followed by two bytes leaves the next header short.
			Assert.Contains("Truncated MP3 frame header", Assert.Throws<EndOfStreamException>(() => new Mp3Reader(Stream(Frame(Mpeg2, 104), new byte[] { 0xFF, 0xF3 })).GetSoundStreamBlock(12, 0, ref bytes, ref samples, ref eof)).Message);
			Assert.Contains("Invalid MP3 frame sync", Assert.ThrowsAny<Exception>(() => new Mp3Reader(Stream(Frame(Mpeg2, 104), new byte[8])).GetSoundStreamBlock(12, 0, ref bytes, ref samples, ref eof)).Message);
			// The syncsafe size 0,0,1,0 is 128 bytes, and none of them follow.
			Assert.Contains("Truncated ID3v2 tag", Assert.Throws<EndOfStreamException>(() => new Mp3Reader(Stream(new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 1, 0 })).GetSoundStreamHead(12)).Message);
		}
	}
}
