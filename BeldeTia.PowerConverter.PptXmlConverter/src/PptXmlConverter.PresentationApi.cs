/*
 * Generates, at conversion time, the ActionScript bytecode for a class named PresentationClass2
 * and writes it into the movie as init actions on an empty exported sprite. WritePresentationApi
 * emits the methods one region after another, reusing one set of generator variables. It reads the
 * conversion options EmbedAudio, ExternalSlides, AudioLoadPercent and LoopUntilStopped, so the
 * emitted code changes with each conversion. At runtime the methods share state on the instance
 * (currentSlide, transitioning, SlideMC, SlideMCNext, lastViewedSlide) and on _root (__SlideList,
 * __SlideCount, audioStops, audioMC clips). NextSlide and PreviousSlide pick a target and call
 * GotoSlideWithTransition or GotoSlide. GotoSlideWithTransition leaves the new slide in
 * SlideMCNext until FinalizeTransition swaps it in, and bit 2 of OLPOptions chooses between
 * PostHostCommand and _root.__CallPresPro for navigation notices.
 */
using System;
using System.Reflection;
using System.Drawing.Imaging;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Display;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public partial class PptXmlConverter : IPptXmlConverter
	{

		/// <summary>
		/// Every branch on ConversionContext options is decided here, in C#, and not in the player.
		/// Changing an option's effect therefore means converting again; the emitted bytecode holds
		/// only the branch that was chosen.
		/// </summary>
		private void WritePresentationApi(BitStreamWriter writer)
		{
			// The class code needs a character to hang its init actions on. An empty sprite with
			// one ShowFrame and a fresh ID fills that role, and it is written before the export
			// and the DoActionInit that refer to its ID.
			DefineSprite presApiSprite = new DefineSprite();
			presApiSprite.CharacterID = (ushort)ConversionContext.Current.GetNextID();
			presApiSprite.Tags.Add(new ShowFrame());
			writer.Write(presApiSprite);

			ByteCodeGenerator actionGenerator;
			TypeBuilder typeBuilder;
			MethodBuilder method;
			OffsetMarker label, endOfNavigation;
			ActionRecordCollection arc;
			int tagLen;

			// The DoActionInit shares the sprite's character ID. The method regions below fill it,
			// and it is written only at the very end, after every method is complete.
			DoActionInit actions = new DoActionInit();
			actions.CharacterID = presApiSprite.CharacterID;

			// Exports the sprite under __Packages.PresentationClass2 so the class code has a
			// linkage name. The sprite is already written at this point, so the ID the export
			// names is defined.
			ExportAssets assets = new ExportAssets();
			Asset asset = new Asset();
			asset.Name = "__Packages.PresentationClass2";
			asset.CharacterID = presApiSprite.CharacterID;
			assets.Assets.Add(asset);
			writer.Write(assets);

			ActionBuilder actionBuilder = actions.GetActionBuilder();
			// The class extends MovieClip and has no interfaces. Each region below assigns a fresh
			// method and actionGenerator, so the code a region emits goes only into that region's
			// method.
			typeBuilder = actionBuilder.DefineType("PresentationClass2", "MovieClip", new string[0]);

			#region StopPrevSounds method
			// StopPrevSounds walks the members of an audio holder. For each member whose name
			// contains audioMC, it compares that clip's startSlide with this.currentSlide, and
			// when the guard passes it sets the clip's playing to 0 and stops it. The holder
			// expression is emitted again at each use because the bytecode keeps no reference to
			// it between steps.
			method = typeBuilder.DefineMethod("StopPrevSounds", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			// EmbedAudio changes only where this method looks for clips: this._parent when audio
			// is embedded, _root otherwise.
			if (ConversionContext.Current.ConversionOptions.EmbedAudio)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
			}
			else
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
				actionGenerator.Emit( ActionCode.GetVariable );
			}
			// Enumerate2 pushes a null marker and then every member name. The loop below takes one
			// name per pass and ends when it reaches the marker.
			actionGenerator.Emit( ActionCode.Enumerate2 );
			label = actionGenerator.BeginOffset();
			// The loop label starts here, so each pass begins at StoreRegister. Register 0 keeps
			// the current name for every later lookup, and StoreRegister also leaves the name on
			// the stack for the null test.
			actionGenerator.Emit( ActionCode.StoreRegister, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.Null );
			actionGenerator.Emit( ActionCode.Equals2 );
			// endOfNavigation is measured from the start of this If to just before the closing
			// Jump. Both are five-byte records, so that span equals the distance from the end of
			// the If to the end of the Jump, and a null name exits just past the loop.
			endOfNavigation = actionGenerator.BeginOffset();
			actionGenerator.Emit( ActionCode.If, endOfNavigation );
			// Calls name.indexOf("audioMC") with one argument. As CallMethod expects, the
			// arguments are pushed first, then the count, the object and the method name.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioMC" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "indexOf" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, -1 );
			actionGenerator.Emit( ActionCode.Equals2 );
			// BeginIfBlock skips its block when the value on top of the stack is true. This block
			// therefore runs only when indexOf did not return -1, that is, for names containing
			// audioMC. The same rule applies to every negated guard below.
			actionGenerator.BeginIfBlock();
			if (ConversionContext.Current.ConversionOptions.EmbedAudio)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
			}
			else
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
				actionGenerator.Emit( ActionCode.GetVariable );
			}
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			// Pushes holder[name].startSlide and this.currentSlide, which Greater and Not below
			// turn into the guard for the inner block.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "startSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Greater );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			if (ConversionContext.Current.ConversionOptions.EmbedAudio)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
			}
			else
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
				actionGenerator.Emit( ActionCode.GetVariable );
			}
			// Sets holder[name].playing to 0. SetMember pops the value, then the member name, then
			// the object, so the three are pushed in the reverse order.
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "playing" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.SetMember );
			// This 0 is the argument count for the stop() call that follows. Its result is popped
			// so that only the enumeration names stay on the stack.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			if (ConversionContext.Current.ConversionOptions.EmbedAudio)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
			}
			else
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
				actionGenerator.Emit( ActionCode.GetVariable );
			}
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "stop" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			actionGenerator.EndIfBlock();
			// Reverse marks label as a backward target, so the Jump emitted after it returns to
			// the StoreRegister at the top of the loop.
			label.Reverse = true;
			// Closing endOfNavigation here, before the Jump, is what makes the exit branch land
			// just after the Jump.
			actionGenerator.EndOffset(endOfNavigation);
			actionGenerator.Emit( ActionCode.Jump, label );
			actionGenerator.EndOffset(label);
			#endregion StopPrevSounds

			#region StopSounds method
			// StopSounds uses the same enumeration loop, but always over _root and with no slide
			// check. Each member whose name contains audioMC and whose playing value is nonzero
			// gets stop() called on _root[name], and playing is then set back to 0.
			method = typeBuilder.DefineMethod("StopSounds", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Enumerate2 );
			label = actionGenerator.BeginOffset();
			actionGenerator.Emit( ActionCode.StoreRegister, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.Null );
			actionGenerator.Emit( ActionCode.Equals2 );
			endOfNavigation = actionGenerator.BeginOffset();
			actionGenerator.Emit( ActionCode.If, endOfNavigation );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioMC" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "indexOf" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, -1 );
			actionGenerator.Emit( ActionCode.Equals2 );
			// Builds !((indexOf != -1) && (playing != 0)) from the name in register 0, so the
			// block below runs only for audioMC names whose playing value is not 0.
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "playing" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.And );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "stop" );
			actionGenerator.Emit( ActionCode.CallMethod );
			// Drops stop()'s return value before playing is reset, which keeps the stack holding
			// only the remaining enumeration names.
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "playing" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.SetMember );
			actionGenerator.EndIfBlock();
			label.Reverse = true;
			actionGenerator.EndOffset(endOfNavigation);
			actionGenerator.Emit( ActionCode.Jump, label );
			actionGenerator.EndOffset(label);
			actionGenerator.Emit( ActionCode.Return );
			#endregion StopSound

			#region GetNextSlide method
			// GetNextSlide returns the index after start and skips hidden slides. It sets
			// destination to start + 1, and if __SlideList[destination] is hidden while the
			// current slide is not, it recurses from destination. Example: currentSlide 2, slide 3
			// hidden and slide 4 visible; GetNextSlide(2) sees that 3 is hidden and returns
			// GetNextSlide(3), which returns 4.
			method = typeBuilder.DefineMethod("GetNextSlide", new string[] { "start" }, true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "start" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Increment );
			actionGenerator.Emit( ActionCode.SetVariable );
			// Left operand of the And below: the Hidden member of the candidate's entry in
			// _root.__SlideList, indexed by destination.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideList" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "Hidden" );
			actionGenerator.Emit( ActionCode.GetMember );
			// Right operand: the negated Hidden of the entry at this.currentSlide. Hidden slides
			// are skipped only while the viewer is on a visible slide; from a hidden slide the
			// next index is returned even if it is hidden.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideList" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "Hidden" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.And );
			actionGenerator.Emit( ActionCode.Not );
			// The recursion passes destination as the new start and returns that call's result
			// directly, so the chain stops at the first index that passes the test.
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "GetNextSlide" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Return );
			actionGenerator.EndIfBlock();
			// Reached when the candidate is visible or the current slide is hidden. The candidate
			// is returned with no range check against __SlideCount.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Return );
			#endregion GetNextSlide method

			#region StartSounds method
			// StartSounds enumerates _root and calls play() on each member whose name contains
			// audioMC and whose playing value is not 0. Clips whose playing is 0 are left
			// untouched.
			method = typeBuilder.DefineMethod("StartSounds", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Enumerate2 );
			label = actionGenerator.BeginOffset();
			actionGenerator.Emit( ActionCode.StoreRegister, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.Null );
			actionGenerator.Emit( ActionCode.Equals2 );
			endOfNavigation = actionGenerator.BeginOffset();
			actionGenerator.Emit( ActionCode.If, endOfNavigation );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioMC" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "indexOf" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, -1 );
			actionGenerator.Emit( ActionCode.Equals2 );
			// Outer guard, by the skip rule: entered only for names containing audioMC.
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "playing" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			// Inner guard: playing == 0 makes the block skip, so play() is called only when
			// _root[name].playing is nonzero.
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)0 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "play" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			actionGenerator.EndIfBlock();
			label.Reverse = true;
			actionGenerator.EndOffset(endOfNavigation);
			actionGenerator.Emit( ActionCode.Jump, label );
			actionGenerator.EndOffset(label);
			actionGenerator.Emit( ActionCode.Return );
			#endregion StartSounds

			#region IsAudioBuffered method
			// IsAudioBuffered returns true when the current slide has no audio stop. Otherwise it
			// returns whether the clip _root["audioMC_" + n] exists and has loaded more than
			// AudioLoadPercent percent, where n is audioStops[currentSlide] - 1.
			method = typeBuilder.DefineMethod("IsAudioBuffered", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			// Greater pushes audioStops[currentSlide] > 0. The block skips on true, so a value of
			// 0, or anything not above 0, returns true at once.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioStops" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Greater );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)1 );
			actionGenerator.Emit( ActionCode.Return );
			actionGenerator.EndIfBlock();
			// Builds the clip name. Example: audioStops[currentSlide] = 3 becomes 2 after
			// Decrement, "2" after ToString, and "audioMC_2" after StringAdd.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioMC_" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "audioStops" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Decrement );
			actionGenerator.Emit( ActionCode.ToString );
			actionGenerator.Emit( ActionCode.StringAdd );
			// Register 3 keeps the name for the three lookups below. Pop removes the copy that
			// StoreRegister leaves on the stack.
			actionGenerator.Emit( ActionCode.StoreRegister, (byte)3 );
			actionGenerator.Emit( ActionCode.Pop );
			// AudioLoadPercent is a constant fixed at conversion time. It waits under the computed
			// percentage until the Less below; each 0 pushed before a CallMethod is that call's
			// argument count.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, ConversionContext.Current.ConversionOptions.AudioLoadPercent );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 100 );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)3 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "getBytesLoaded" );
			actionGenerator.Emit( ActionCode.CallMethod );
			// Multiply gives 100 * getBytesLoaded().
			actionGenerator.Emit( ActionCode.Multiply );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)3 );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "getBytesTotal" );
			actionGenerator.Emit( ActionCode.CallMethod );
			// Divide gives 100 * loaded / total, and Less tests AudioLoadPercent < that value.
			// Example: 300 of 1000 bytes gives 30, which passes with AudioLoadPercent 25 but fails
			// with 30, because equal values do not pass.
			actionGenerator.Emit( ActionCode.Divide );
			actionGenerator.Emit( ActionCode.Less );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Register, (byte)3 );
			actionGenerator.Emit( ActionCode.GetMember );
			// The And also requires _root[name] to be defined, so a clip that is not there reports
			// false whatever the percentage test gave.
			actionGenerator.Emit( ActionCode.Push, PushType.Undefined );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.And );
			actionGenerator.Emit( ActionCode.Return );
			#endregion IsAudioBuffered method

			#region AddSlide method
			// AddSlide appends slide to this.slides through push(slide) with one argument. Push's
			// return value is popped so nothing stays on the stack.
			method = typeBuilder.DefineMethod("AddSlide", new string[] { "slide" }, true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slide" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slides" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "push" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			#endregion AddSlide method

			#region GotoSlide method
			// GotoSlide switches to slideNum at once, with no transition. For an index from 0 to
			// __SlideCount - 1 it clears transitioning, replaces SlideMC with the library symbol
			// Slide_<slideNum>, sets currentSlide, starts the main animation, removes any pending
			// SlideMCNext, stops earlier sounds and notifies navigation.
			method = typeBuilder.DefineMethod("GotoSlide", new string[] { "slideNum" }, true);
			actionGenerator = method.GetByteCodeGenerator();
			// With slides inside this movie, frames may still be loading; when ExternalSlides is
			// set, this check is not emitted at all.
			if (!ConversionContext.Current.ConversionOptions.ExternalSlides)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_framesloaded" );
				actionGenerator.Emit( ActionCode.GetMember );
				// The two Decrements make the test slideNum < _parent._framesloaded - 2, and the
				// block runs when that is false. Example: with 10 frames loaded, slides 0 to 7
				// pass, while slideNum 8 makes LoadingMC visible and stores 8 as its
				// destinationSlide.
				actionGenerator.Emit( ActionCode.Decrement );
				actionGenerator.Emit( ActionCode.Decrement );
				actionGenerator.Emit( ActionCode.Less2 );
				actionGenerator.BeginIfBlock();
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "LoadingMC" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_visible" );
				actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)1 );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "LoadingMC" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "destinationSlide" );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.Null );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.EndIfBlock();
			}
			// The loading block has no Return, so execution continues here. The guard !(!(slideNum
			// < 0) && slideNum < __SlideCount) lets the block run for 0 <= slideNum <
			// __SlideCount. Example: with __SlideCount 5, indexes 0 to 4 switch, and -1 or 5 do
			// nothing here.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Less2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideCount" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Less2 );
			actionGenerator.Emit( ActionCode.And );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			// Clearing transitioning here lets a later GotoSlideWithTransition start, since that
			// method does nothing while the flag is true.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "transitioning" );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)0 );
			actionGenerator.Emit( ActionCode.SetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "removeMovieClip" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			// Pushes the arguments for attachMovie("Slide_" + slideNum, "SlideMC", slideNum) from
			// last to first. The depth therefore equals the slide index, and the new clip takes
			// the name the removed one freed.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "Slide_" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.StringAdd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 3 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "attachMovie" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			// currentSlide is set to the new index here. GetNextSlide, IsAudioBuffered,
			// PreviousSlide and NextSlide all read it.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.SetMember );
			// SlideMC.PlayMainAnimation() starts the new slide; the 0 is its argument count.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PlayMainAnimation" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			// Removes SlideMCNext so that a transition target left by GotoSlideWithTransition does
			// not stay on stage after the direct switch.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMCNext" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "removeMovieClip" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			// StopPrevSounds is called with 0 arguments after currentSlide changes, so its
			// comparison uses the new index.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "StopPrevSounds" );
			actionGenerator.Emit( ActionCode.CallMethod );
			// Bit 2 of OLPOptions chooses the notification. When the bit is clear,
			// _root.__CallPresPro("refreshNavigation", false) is called; when it is set, GotoSlide
			// sends nothing.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "OLPOptions" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.BitAnd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "refreshNavigation" );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__CallPresPro" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			actionGenerator.EndIfBlock();
			#endregion GotoSlide method

			#region GotoSlideWithTransition method
			// GotoSlideWithTransition runs the same loading check and then stops
			// _root.soundEffect. For an in-range slideNum with no transition running, it has
			// SlideMC play its exit transition and attaches the target as SlideMCNext. The swap
			// waits for FinalizeTransition.
			method = typeBuilder.DefineMethod("GotoSlideWithTransition", new string[] { "slideNum" }, true);
			actionGenerator = method.GetByteCodeGenerator();
			if (!ConversionContext.Current.ConversionOptions.ExternalSlides)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_framesloaded" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Decrement );
				actionGenerator.Emit( ActionCode.Decrement );
				actionGenerator.Emit( ActionCode.Less2 );
				actionGenerator.BeginIfBlock();
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "LoadingMC" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_visible" );
				actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)1 );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "LoadingMC" );
				actionGenerator.Emit( ActionCode.GetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "destinationSlide" );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.Emit( ActionCode.Push, PushType.Null );
				actionGenerator.Emit( ActionCode.SetMember );
				actionGenerator.EndIfBlock();
			}
			// soundEffect is stopped on every call, even when slideNum is out of range or a
			// transition is already running.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "soundEffect" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "stop" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Less2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideCount" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Less2 );
			actionGenerator.Emit( ActionCode.And );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "transitioning" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)1 );
			actionGenerator.Emit( ActionCode.Equals2 );
			// transitioning == true skips the block, so a call made during a transition does not
			// start another. The flag is set first, and only FinalizeTransition or GotoSlide
			// clears it.
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "transitioning" );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)1 );
			actionGenerator.Emit( ActionCode.SetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PlayExitTransition" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			// lastViewedSlide is taken before currentSlide changes. It is read as the member
			// currentSlide of this.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "lastViewedSlide" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.SetMember );
			// attachMovie("Slide_" + slideNum, "SlideMCNext", slideNum) puts the target at the
			// depth of its index, while the old SlideMC stays on stage for its exit transition.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMCNext" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "Slide_" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.StringAdd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 3 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "attachMovie" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			// currentSlide already points at the target while SlideMCNext is still pending, so
			// readers during the transition see the new index.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.SetMember );
			actionGenerator.EndIfBlock();
			// When bit 2 is set, the host is told through the global PostHostCommand("goto",
			// slideNum). This runs even when the range check above skipped the switch.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "OLPOptions" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.BitAnd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "slideNum" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "goto" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PostHostCommand" );
			actionGenerator.Emit( ActionCode.CallFunction );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			// When bit 2 is clear, _root.__CallPresPro("refreshNavigation", false) is called as in
			// GotoSlide. Exactly one of these two notices runs per call.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "OLPOptions" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.BitAnd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.Emit( ActionCode.Not );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "refreshNavigation" );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)0 );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__CallPresPro" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			actionGenerator.EndIfBlock();
			#endregion GotoSlideWithTransition method

			#region FinalizeTransition method
			// FinalizeTransition completes what GotoSlideWithTransition starts. It removes the
			// outgoing SlideMC, renames SlideMCNext to SlideMC through _name so later calls find
			// it under the usual name, clears transitioning, and starts the new slide's main
			// animation.
			method = typeBuilder.DefineMethod("FinalizeTransition", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "removeMovieClip" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			// The rename follows the removal, so two clips are never both named SlideMC at the
			// same time.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMCNext" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_name" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.SetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "transitioning" );
			actionGenerator.Emit( ActionCode.Push, PushType.Boolean, (byte)0 );
			actionGenerator.Emit( ActionCode.SetMember );
			// PlayMainAnimation is called with 0 arguments on the renamed clip, which is now
			// reached as SlideMC.
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "SlideMC" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PlayMainAnimation" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			#endregion FinalizeTransition method

			#region PreviousSlide method
			// PreviousSlide goes back one slide without a transition: if currentSlide > 0 it calls
			// GotoSlide(currentSlide - 1). When bit 2 of OLPOptions is set, it first sends
			// PostHostCommand("previousslide"). Hidden slides are not skipped going back.
			method = typeBuilder.DefineMethod("PreviousSlide", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			// The GotoSlide call is built as a separate record list so that its byte length is
			// known before the If that jumps over it is emitted.
			arc = new ActionRecordCollection();
			arc.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			arc.Add(new SimpleActionRecord(ActionCode.GetVariable));
			arc.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "currentSlide"));
			arc.Add(new SimpleActionRecord(ActionCode.GetMember));
			arc.Add(new SimpleActionRecord(ActionCode.Decrement));
			arc.Add(new ComplexActionRecord(ActionCode.Push, PushType.Integer, 1));
			arc.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			arc.Add(new SimpleActionRecord(ActionCode.GetVariable));
			arc.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "GotoSlide"));
			arc.Add(new SimpleActionRecord(ActionCode.CallMethod));
			arc.Add(new SimpleActionRecord(ActionCode.Pop));
			// tagLen adds up each record's header and body length. Used as the If offset, it makes
			// the branch land just past the last of these records.
			tagLen = 0;
			foreach (ActionRecord ar in arc)
			{
				tagLen += ActionRecord.GetHeaderLength(ar.Code);
				tagLen += ar.Length;
			}
			// !(currentSlide > 0) is pushed now and stays beneath the host-command guard, which is
			// consumed first; the If at the end pops it. Example: currentSlide 0 gives true and
			// skips GotoSlide, while currentSlide 3 gives false and goes to 2.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Greater );
			actionGenerator.Emit( ActionCode.Not );
			// When bit 2 is set, this block runs and posts previousslide with one argument through
			// the global PostHostCommand.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "OLPOptions" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.BitAnd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.BeginIfBlock();
			actionGenerator.Emit( ActionCode.Push, PushType.String, "previousslide" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PostHostCommand" );
			actionGenerator.Emit( ActionCode.CallFunction );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			// Branches over the GotoSlide records when currentSlide is 0 or less.
			actionGenerator.Emit( ActionCode.If, (ushort)tagLen );
			// The records are emitted right after the If, so tagLen covers exactly them.
			foreach (ActionRecord ar in arc) actionGenerator.Emit(ar);
			#endregion PreviousSlide method

			#region NextSlide method
			// NextSlide advances with a transition. With LoopUntilStopped, reaching the loop point
			// goes to slide 0 without a transition. Otherwise, unless on the last index, it calls
			// GotoSlideWithTransition(GetNextSlide(currentSlide)), and with bit 2 set it reports
			// nextslide through this._parent.PostHostCommand.
			method = typeBuilder.DefineMethod("NextSlide", new string[0], true);
			actionGenerator = method.GetByteCodeGenerator();
			// LoopUntilStopped is read from the presentation at conversion time, so the looping
			// branch is emitted only when the setting is on.
			if (ConversionContext.Current.Presentation.SlideShowSettings.LoopUntilStopped)
			{
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
				actionGenerator.Emit( ActionCode.GetMember );
				// Chooses at conversion time which index is the loop point. ConvertedSlides
				// [ActualSlides - 1] is the last converted slide, so ActualSlides must be at least
				// 1. A Closing last slide makes the loop point __SlideCount - 2, which leaves it
				// out; otherwise the loop point is __SlideCount - 1.
				if (((SlideInfo)ConversionContext.Current.ConvertedSlides[ConversionContext.Current.ActualSlides-1]).SpecialSlideType!=SpecialSlideType.Closing)
				{
					actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
					actionGenerator.Emit( ActionCode.GetVariable );
					actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideCount" );
					actionGenerator.Emit( ActionCode.GetMember );
					actionGenerator.Emit( ActionCode.Decrement );
				}
				else
				{
					actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
					actionGenerator.Emit( ActionCode.GetVariable );
					actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideCount" );
					actionGenerator.Emit( ActionCode.GetMember );
					actionGenerator.Emit( ActionCode.Decrement );
					actionGenerator.Emit( ActionCode.Decrement );
				}
				// Equals2 then Not makes the block run when currentSlide equals the loop point.
				// Example: with __SlideCount 6, it loops from 5 without a closing slide and from 4
				// with one.
				actionGenerator.Emit( ActionCode.Equals2 );
				actionGenerator.Emit( ActionCode.Not );
				actionGenerator.BeginIfBlock();
				// GotoSlide(0) restarts without a transition, and Return ends NextSlide so the
				// regular advance below does not also run.
				actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
				actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
				actionGenerator.Emit( ActionCode.GetVariable );
				actionGenerator.Emit( ActionCode.Push, PushType.String, "GotoSlide" );
				actionGenerator.Emit( ActionCode.CallMethod );
				actionGenerator.Emit( ActionCode.Return );
				actionGenerator.EndIfBlock();
			}
			// The guard currentSlide > __SlideCount - 2 skips the advance on the last index.
			// Example: with __SlideCount 5, currentSlide 3 advances and currentSlide 4 does
			// nothing.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_root" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "__SlideCount" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Decrement );
			actionGenerator.Emit( ActionCode.Decrement );
			actionGenerator.Emit( ActionCode.Greater );
			actionGenerator.BeginIfBlock();
			// destination holds GetNextSlide(currentSlide), so hidden slides are skipped. It is
			// read twice below.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "currentSlide" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "GetNextSlide" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.SetVariable );
			// GotoSlideWithTransition already sends goto or refreshNavigation. When bit 2 is set,
			// the block below also sends nextslide.
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 1 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "GotoSlideWithTransition" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "OLPOptions" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.BitAnd );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 0 );
			actionGenerator.Emit( ActionCode.Equals2 );
			actionGenerator.BeginIfBlock();
			// PostHostCommand is called here as a method of this._parent, not as a global
			// function. The arguments are pushed from last to first, which gives ("nextslide",
			// destination).
			actionGenerator.Emit( ActionCode.Push, PushType.String, "destination" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "nextslide" );
			actionGenerator.Emit( ActionCode.Push, PushType.Integer, 2 );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "this" );
			actionGenerator.Emit( ActionCode.GetVariable );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "_parent" );
			actionGenerator.Emit( ActionCode.GetMember );
			actionGenerator.Emit( ActionCode.Push, PushType.String, "PostHostCommand" );
			actionGenerator.Emit( ActionCode.CallMethod );
			actionGenerator.Emit( ActionCode.Pop );
			actionGenerator.EndIfBlock();
			actionGenerator.EndIfBlock();
			#endregion NextSlide method

			// Written last, after every method region has added its code through the builder taken
			// from these actions.
			writer.Write(actions);
		}
	}

}
