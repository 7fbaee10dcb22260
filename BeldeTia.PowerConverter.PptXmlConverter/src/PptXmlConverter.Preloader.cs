/*
 * Builds a preloader sprite for the SWF movie being written; its scripts fetch slide movies and
 * audio clips one at a time. A one-time init script, tied to the sprite by character ID, does the
 * setup. It sets the counters on _root and on the sprite instance, creates the preloaderCache
 * clip, and stores the audio names and stop values from ConversionContext.Current in _root arrays.
 * A frame script runs again each time the sprite's timeline loops. It checks the bytes of the clip
 * requested last and, once those match, creates the next holder clip, calls loadMovie on it with a
 * URL built from register 3, and advances the counter. The slide part is emitted only when
 * ExternalSlides is set. The sprite, then its init script, then a PlaceObject2 named "preloader"
 * are written.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using System.Reflection;
using System.Web.UI;
using System.Reflection.Emit;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Sounds;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Movie;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{
		/// <summary>
		/// Writes the preloader sprite that loads the slide movies and the audio files one after another.
		/// </summary>
		/// <param name="writer">Writer of the movie being built</param>
		private void WritePreloader(BitStreamWriter writer)
		{
			DefineSprite sprite = new DefineSprite();
			DoActionInit init = new DoActionInit();
			// The init script carries the same character ID as the sprite, so the player ties it
			// to this sprite. The ID is drawn from ConversionContext.Current.GetNextID.
			sprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
			init.CharacterID = sprite.CharacterID;

			// The cast reaches the action builder that DoActionInit exposes through DoAction.
			// Everything emitted up to the generator switch below therefore lands in the init
			// script, which the SWF format runs once and not on every loop of the sprite.
			ByteCodeGenerator byteCodeGenerator = ((DoAction)init).GetActionBuilder().GetByteCodeGenerator();
			// this.first = undefined
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
			// GetVariable turns the pushed name into the object; the member name and value follow,
			// and SetMember pops all three. first and firstAudio live on the preloader instance,
			// and undefined marks that nothing has been requested yet, which the frame script
			// treats as the signal to start.
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "first");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// this.firstAudio = undefined
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "firstAudio");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// _root.slideToPreload = 0
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			// The two counters sit on _root and hold the index of the next slide or audio clip to
			// request; both start at 0.
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// _root.audioToPreload = 0
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// _root.createEmptyMovieClip("preloaderCache", 0)
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "preloaderCache");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 2);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "createEmptyMovieClip");
			byteCodeGenerator.Emit(ActionCode.CallMethod);
			byteCodeGenerator.Emit(ActionCode.Pop);

			// _root.audios = [ ... ]
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audios");
			// InitArray pops the count and then takes the next popped value as element 0, so the
			// names are pushed in reverse. With AudioFiles [a, b, c] the stack gets c, b, a, 3,
			// and _root.audios becomes [a, b, c]. An empty list pushes only 0 and gives an empty
			// array.
			for (int i = ConversionContext.Current.AudioFiles.Count - 1; i >= 0; i--)
			{
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, ConversionContext.Current.AudioFiles[i]);
			} // End of cycle for
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.AudioFiles.Count);
			byteCodeGenerator.Emit(ActionCode.InitArray);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// _root.audioStops = [ ... ]
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioStops");
			for (int i = ConversionContext.Current.AudioStops.Count - 1; i >= 0; i--)
			{
				// Each stop goes through the (int) cast and is pushed as an integer, in the same
				// reverse order, so _root.audioStops keeps the order of AudioStops.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, (int)ConversionContext.Current.AudioStops[i]);
			} // End of cycle for
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.AudioStops.Count);
			byteCodeGenerator.Emit(ActionCode.InitArray);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// From here on bytecode goes into a plain DoAction that is put in the sprite's first
			// frame, so it runs each time the sprite's timeline comes back to frame one.
			DoAction doAction = new DoAction();
			byteCodeGenerator = doAction.GetActionBuilder().GetByteCodeGenerator();

			// Keep the media root in register 3
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "MediaRoot");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			// StoreRegister leaves the value on the stack, hence the Pop. Register 3 is read
			// back below when building both the slide and the audio URLs.
			byteCodeGenerator.Emit(ActionCode.StoreRegister, (byte)3);
			byteCodeGenerator.Emit(ActionCode.Pop);

			// With ExternalSlides off, no slide request code is emitted and only the audio part
			// below follows.
			if (ConversionContext.Current.ConversionOptions.ExternalSlides)
			{
				// Restart preloading when the media root has changed
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				// On the first pass oldMediaRoot is undefined, so if MediaRoot is set the two
				// differ and the block runs, which only repeats the start values. If MediaRoot
				// changes later, both counters go back to 0 and first/firstAudio go back to
				// undefined. Loading then starts over from slide 0 and audio 0 at the new
				// location.
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "oldMediaRoot");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "MediaRoot");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Equals2);
				byteCodeGenerator.BeginIfBlock();
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
				byteCodeGenerator.Emit(ActionCode.SetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "first");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
				byteCodeGenerator.Emit(ActionCode.SetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
				byteCodeGenerator.Emit(ActionCode.SetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "firstAudio");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
				byteCodeGenerator.Emit(ActionCode.SetMember);
				byteCodeGenerator.EndIfBlock();

				// Keep old media root
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				// The store comes after the check so that the next pass compares against the root
				// used on this pass.
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "oldMediaRoot");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "MediaRoot");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.SetMember);

				// Compare loaded and total bytes of the previous slide
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
				// Builds preloaderCache["slide" + (slideToPreload - 1)], the holder of the slide
				// requested last; with slideToPreload = 3 that is slide2. The leading 0 is the
				// argument count for getBytesLoaded, and the same path is built again for
				// getBytesTotal.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "preloaderCache");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slide");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Decrement);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
				byteCodeGenerator.Emit(ActionCode.CallMethod);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "preloaderCache");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slide");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Decrement);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
				byteCodeGenerator.Emit(ActionCode.CallMethod);
				byteCodeGenerator.Emit(ActionCode.Equals2);
				// first == undefined is OR'ed in so the very first pass gets through even though
				// no slide-1 holder exists. The Not then flips the result before BeginIfBlock, in
				// the same way as the media root check, whose body serves the unequal case. The
				// body is for the case where the last slide is complete or nothing has been
				// requested yet.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "first");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
				byteCodeGenerator.Emit(ActionCode.Equals2);
				byteCodeGenerator.Emit(ActionCode.Or);
				byteCodeGenerator.Emit(ActionCode.Not);
				byteCodeGenerator.BeginIfBlock();
				// Setting first to false makes later passes depend only on the byte counts, until
				// a media root change sets it back to undefined.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "first");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
				byteCodeGenerator.Emit(ActionCode.SetMember);

				// The inner block runs while slideToPreload < _root.__SlideCount, so the last slide
				// requested is __SlideCount - 1.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "__SlideCount");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Less2);
				byteCodeGenerator.Emit(ActionCode.Not);
				byteCodeGenerator.BeginIfBlock();
				// Create the clip for the next slide
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slide");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 2);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "preloaderCache");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "createEmptyMovieClip");
				byteCodeGenerator.Emit(ActionCode.CallMethod);
				byteCodeGenerator.Emit(ActionCode.Pop);
				// Load the next slide from the media root
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Register, (byte)3);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slide");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.ToString);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, ".swf");
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				// One argument, the URL, then loadMovie on the holder created just above; its
				// result is popped.
				byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 1);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "preloaderCache");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slide");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.StringAdd);
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "loadMovie");
				byteCodeGenerator.Emit(ActionCode.CallMethod);
				byteCodeGenerator.Emit(ActionCode.Pop);
				// Switch to the next slide
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
				byteCodeGenerator.Emit(ActionCode.GetVariable);
				byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "slideToPreload");
				byteCodeGenerator.Emit(ActionCode.GetMember);
				byteCodeGenerator.Emit(ActionCode.Increment);
				byteCodeGenerator.Emit(ActionCode.SetMember);
				byteCodeGenerator.EndIfBlock();
				// The inner and outer blocks are closed in reverse order of opening; every
				// BeginIfBlock needs a matching EndIfBlock.
				byteCodeGenerator.EndIfBlock();
			}

			// Compare loaded and total bytes of the previous audio; as for the slides, the 0 is
			// the argument count for getBytesLoaded.
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioMC_");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Decrement);
			byteCodeGenerator.Emit(ActionCode.ToString);
			byteCodeGenerator.Emit(ActionCode.StringAdd);
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "getBytesLoaded");
			byteCodeGenerator.Emit(ActionCode.CallMethod);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 0);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioMC_");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Decrement);
			byteCodeGenerator.Emit(ActionCode.ToString);
			byteCodeGenerator.Emit(ActionCode.StringAdd);
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "getBytesTotal");
			byteCodeGenerator.Emit(ActionCode.CallMethod);
			byteCodeGenerator.Emit(ActionCode.Equals2);
			// firstAudio == undefined lets the first pass through when no audioMC_-1 exists; after
			// that it is false and only the byte counts decide.
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "firstAudio");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Undefined);
			byteCodeGenerator.Emit(ActionCode.Equals2);
			byteCodeGenerator.Emit(ActionCode.Or);
			byteCodeGenerator.Emit(ActionCode.Not);
			byteCodeGenerator.BeginIfBlock();
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "this");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "firstAudio");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			byteCodeGenerator.Emit(ActionCode.SetMember);

			// The inner block runs while audioToPreload < AudioFiles.Count, written in as a
			// constant. This is the same count as the _root.audios array built by the init script.
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, ConversionContext.Current.AudioFiles.Count);
			byteCodeGenerator.Emit(ActionCode.Less2);
			byteCodeGenerator.Emit(ActionCode.Not);
			byteCodeGenerator.BeginIfBlock();
			// Create the clip for the next audio
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			// Audio holders are created directly on _root, not in preloaderCache, at depth n + 500
			// with the name "audioMC_" + n. With n = 2 that is audioMC_2 at depth 502, well above
			// the depth-0 preloaderCache.
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 500);
			byteCodeGenerator.Emit(ActionCode.Add2);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioMC_");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.StringAdd);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 2);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "createEmptyMovieClip");
			byteCodeGenerator.Emit(ActionCode.CallMethod);
			byteCodeGenerator.Emit(ActionCode.Pop);
			// Load the next audio from the media root
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Register, (byte)3);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audios");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.ToString);
			byteCodeGenerator.Emit(ActionCode.StringAdd);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.Integer, 1);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioMC_");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.StringAdd);
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "loadMovie");
			byteCodeGenerator.Emit(ActionCode.CallMethod);
			byteCodeGenerator.Emit(ActionCode.Pop);
			// Switch to the next audio
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "_root");
			byteCodeGenerator.Emit(ActionCode.GetVariable);
			byteCodeGenerator.Emit(ActionCode.Push, PushType.String, "audioToPreload");
			byteCodeGenerator.Emit(ActionCode.GetMember);
			byteCodeGenerator.Emit(ActionCode.Increment);
			byteCodeGenerator.Emit(ActionCode.SetMember);
			byteCodeGenerator.EndIfBlock();
			byteCodeGenerator.EndIfBlock();

			// Add to preloader
			sprite.Tags.Add(doAction);
			// Frame one carries the polling script. The ShowFrame tags after it are empty frames
			// that only add time before the timeline loops back and the script runs again.
			sprite.Tags.Add(new ShowFrame());
			// Adds Max(1, FrameRate × LoadingDelay) frames. With FrameRate 12 and LoadingDelay 2
			// that is 24, so the sprite is 25 frames long and checks progress about every two
			// seconds. A zero or negative product still gives one extra frame.
			for (int i = 0; i < Math.Max(1, ConversionContext.Current.ConversionOptions.FrameRate * ConversionContext.Current.ConversionOptions.LoadingDelay); i++)
			{
				sprite.Tags.Add(new ShowFrame());
			} // End of cycle for

			// The sprite definition is written before its init script, which refers to it by
			// character ID, and both come before the PlaceObject2 that puts an instance on the
			// stage.
			writer.Write(sprite);
			writer.Write(init);

			// HasCharacterID marks this as placing a new character at the depth. The name makes
			// the instance reachable as "preloader" from its parent timeline, and "this" in both
			// scripts refers to that instance, so first and firstAudio are stored there.
			PlaceObject2 placeSprite = new PlaceObject2();
			placeSprite.CharacterID = sprite.CharacterID;
			placeSprite.Depth = 30000;
			placeSprite.HasCharacterID = true;
			placeSprite.Name = "preloader";

			writer.Write(placeSprite);
		}

	} // End of PptXmlConverter.

} // End of namespace BeldeTia.PowerConverter.PptXmlConverter
