/*
 * Emits into the movie an ActionScript class, SlideClass, that drives one slide. The class pauses
 * and resumes the slide's timeline and sounds, steps through numbered build sequences, jumps to a
 * given sequence, and plays the main or exit animation. WriteSlideApi first writes an empty
 * one-frame sprite, then exports it under the class linkage name, and last writes a DoActionInit
 * on the same character ID that holds the class as hand-emitted AVM1 byte code. The methods share
 * per-instance state (Slide, paused, advanceNext, advanceOnClick, sequenceCount, currentSequence)
 * and call each other and _parent through it. Host notifications go through PostHostCommand, gated
 * on bit 2 of OLPOptions.
 */
using System;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using Rendalio.SwfSource;
	using Rendalio.SwfSource.Tags;
	using Rendalio.SwfSource.Tags.Actions;
	using Rendalio.SwfSource.Tags.Control;
	using Rendalio.SwfSource.Tags.Display;
	using Rendalio.SwfSource.Tags.Movie;
	
	/// <summary>
	/// PPTXMLConverter Class: This is the COM containter class for converting PPT
	/// XML file data into a stream of bytes representing the SWF file.
	/// </summary>
	public partial class PptXmlConverter:IPptXmlConverter 
	{
		#region SlideClass API
		/// <summary>
		/// Must run while a ConversionContext is current, because the sprite's character ID comes
		/// from it. That one ID ties together the three tags written here.
		/// </summary>
		private void WriteSlideApi(BitStreamWriter writer)
		{
			// Create a sprite that contains the SlideClass API
			DefineSprite slideClassApi = new DefineSprite();
			slideClassApi.CharacterID = (ushort)ConversionContext.Current.GetNextID();
			// A single ShowFrame gives the sprite one empty frame. It has no display content and
			// serves only as an anchor for the exported class code.
			slideClassApi.Tags.Add(new ShowFrame());
			// The sprite is written before the ExportAssets and DoActionInit tags, because both of
			// them refer to its character ID.
			writer.Write(slideClassApi);
			
			// Make the sprite a linkage target
			ExportAssets slideClassDescriptor = new ExportAssets();
			Asset slideClassAsset = new Asset();
			// The linkage name is the __Packages. prefix followed by SlideClass, the class name
			// that DefineType declares below.
			slideClassAsset.Name = "__Packages.SlideClass";
			slideClassAsset.CharacterID = slideClassApi.CharacterID;
			slideClassDescriptor.Assets.Add(slideClassAsset);
			writer.Write(slideClassDescriptor);
			
			// Build the SlideClass class
			DoActionInit doInitClassApi = new DoActionInit();
			// Sharing the sprite's character ID binds these init actions to that sprite, so the
			// class definition runs as that sprite's initialization code.
			doInitClassApi.CharacterID = slideClassApi.CharacterID;
			// Every method below is emitted into this builder. Nothing reaches the writer until
			// the tag is written at the end.
			ActionBuilder building = doInitClassApi.GetActionBuilder();
			
			// Declare the class, a MovieClip
			TypeBuilder slideClass = building.DefineType("SlideClass", "MovieClip", null);
			
			// Declare class methods
			MethodBuilder pauseSlideFunction = slideClass.DefineMethod("PauseSlide", new string[] {}, true);
			// PauseSlide. Each call follows the AVM1 stack order for CallMethod: arguments first,
			// then their count, then the object, then the method name. The Push Int 0 is that
			// argument count, and the trailing Pop drops the unused return value. This method runs
			// this.Slide.stop(), sets this.paused to true and calls this._parent.StopSounds().
			ByteCodeGenerator pauseSlideCode = pauseSlideFunction.GetByteCodeGenerator();
			pauseSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			pauseSlideCode.Emit(ActionCode.GetVariable);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "Slide");
			pauseSlideCode.Emit(ActionCode.GetMember);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "stop");
			pauseSlideCode.Emit(ActionCode.CallMethod);
			pauseSlideCode.Emit(ActionCode.Pop);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			pauseSlideCode.Emit(ActionCode.GetVariable);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "paused");
			pauseSlideCode.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			pauseSlideCode.Emit(ActionCode.SetMember);
			pauseSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			pauseSlideCode.Emit(ActionCode.GetVariable);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "_parent");
			pauseSlideCode.Emit(ActionCode.GetMember);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "StopSounds");
			pauseSlideCode.Emit(ActionCode.CallMethod);
			pauseSlideCode.Emit(ActionCode.Pop);
			// Host notification test: OLPOptions & 2 is compared with 0. As with the explicit
			// Not/If jumps further down, the block opened by BeginIfBlock runs only when the
			// pushed test is false. So PostHostCommand("pause") is sent only when bit 2 of
			// OLPOptions is set.
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			pauseSlideCode.Emit(ActionCode.GetVariable);
			pauseSlideCode.Emit(ActionCode.Push, PushType.Int, 2);
			pauseSlideCode.Emit(ActionCode.BitAnd);
			pauseSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			pauseSlideCode.Emit(ActionCode.Equal2);
			pauseSlideCode.BeginIfBlock();
			// CallFunction pops the name, then the count 1, then one argument, so this is
			// PostHostCommand("pause").
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "pause");
			pauseSlideCode.Emit(ActionCode.Push, PushType.Int, 1);
			pauseSlideCode.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			pauseSlideCode.Emit(ActionCode.CallFunction);
			pauseSlideCode.Emit(ActionCode.Pop);
			pauseSlideCode.EndIfBlock();
			
			MethodBuilder playSlideFunction = slideClass.DefineMethod("PlaySlide", new string[] {}, true);
			// PlaySlide mirrors PauseSlide: it runs this.Slide.play(), sets paused to false, calls
			// this._parent.StartSounds(), and applies the same bit-2 test before
			// PostHostCommand("play"). Keep the two methods in step when changing either.
			ByteCodeGenerator playSlideCode = playSlideFunction.GetByteCodeGenerator();
			playSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			playSlideCode.Emit(ActionCode.GetVariable);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "Slide");
			playSlideCode.Emit(ActionCode.GetMember);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "play");
			playSlideCode.Emit(ActionCode.CallMethod);
			playSlideCode.Emit(ActionCode.Pop);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			playSlideCode.Emit(ActionCode.GetVariable);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "paused");
			playSlideCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			playSlideCode.Emit(ActionCode.SetMember);
			playSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "this");
			playSlideCode.Emit(ActionCode.GetVariable);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "_parent");
			playSlideCode.Emit(ActionCode.GetMember);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "StartSounds");
			playSlideCode.Emit(ActionCode.CallMethod);
			playSlideCode.Emit(ActionCode.Pop);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			playSlideCode.Emit(ActionCode.GetVariable);
			playSlideCode.Emit(ActionCode.Push, PushType.Int, 2);
			playSlideCode.Emit(ActionCode.BitAnd);
			playSlideCode.Emit(ActionCode.Push, PushType.Int, 0);
			playSlideCode.Emit(ActionCode.Equal2);
			playSlideCode.BeginIfBlock();
			playSlideCode.Emit(ActionCode.Push, PushType.String, "play");
			playSlideCode.Emit(ActionCode.Push, PushType.Int, 1);
			playSlideCode.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			playSlideCode.Emit(ActionCode.CallFunction);
			playSlideCode.Emit(ActionCode.Pop);
			playSlideCode.EndIfBlock();
			
			MethodBuilder togglePauseFunction = slideClass.DefineMethod("TogglePause", new string[] {}, true);
			// TogglePause compares this.paused with true, and the guarded block runs when that
			// test is false. In that case a playing slide is paused and the method returns true.
			// Otherwise it falls through, resumes the slide and returns false, so the return value
			// is the new paused state.
			ByteCodeGenerator togglePauseCode = togglePauseFunction.GetByteCodeGenerator();
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "this");
			togglePauseCode.Emit(ActionCode.GetVariable);
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "paused");
			togglePauseCode.Emit(ActionCode.GetMember);
			togglePauseCode.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			togglePauseCode.Emit(ActionCode.Equal2);
			togglePauseCode.BeginIfBlock();
			togglePauseCode.Emit(ActionCode.Push, PushType.Int, 0);
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "this");
			togglePauseCode.Emit(ActionCode.GetVariable);
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "PauseSlide");
			togglePauseCode.Emit(ActionCode.CallMethod);
			togglePauseCode.Emit(ActionCode.Pop);
			togglePauseCode.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			togglePauseCode.Emit(ActionCode.Return);
			togglePauseCode.EndIfBlock();
			togglePauseCode.Emit(ActionCode.Push, PushType.Int, 0);
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "this");
			togglePauseCode.Emit(ActionCode.GetVariable);
			togglePauseCode.Emit(ActionCode.Push, PushType.String, "PlaySlide");
			togglePauseCode.Emit(ActionCode.CallMethod);
			togglePauseCode.Emit(ActionCode.Pop);
			togglePauseCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			togglePauseCode.Emit(ActionCode.Return);
			
			MethodBuilder nextSequenceFunction = slideClass.DefineMethod("NextSequence", new string[] {}, true);
			// NextSequence chooses among three outcomes in order: leave the slide, end the final
			// sequence, or play the next sequence. The two early exits are prebuilt record lists,
			// so their byte size can be measured before the If that jumps over them is emitted.
			ByteCodeGenerator nextSequenceCode = nextSequenceFunction.GetByteCodeGenerator();

			// Native code that advances to the next slide
			ActionRecordCollection records = new ActionRecordCollection();
			// Leave-slide branch: call this._parent.NextSlide(), then return null so none of the
			// later code runs.
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Int, 0));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			records.Add(new SimpleActionRecord(ActionCode.GetVariable));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "_parent"));
			records.Add(new SimpleActionRecord(ActionCode.GetMember));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "NextSlide"));
			records.Add(new SimpleActionRecord(ActionCode.CallMethod));
			records.Add(new SimpleActionRecord(ActionCode.Pop));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Null));
			records.Add(new SimpleActionRecord(ActionCode.Return));
			// The If offset is the number of bytes to skip. It is the sum, over all records, of
			// each action's header length plus its payload length. An offset that is off by even
			// one byte would land in the middle of an action.
			int codeSize = 0;
			foreach (ActionRecord record in records) {
				codeSize += ActionRecord.GetHeaderLength(record.Code);
				codeSize += record.Length;
			}
			
			// Check to see if we should call the actual advancement method
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "advanceNext");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			nextSequenceCode.Emit(ActionCode.Equal2);
			
			// Check to see if there are advancement sequences
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			nextSequenceCode.Emit(ActionCode.Equal2);
			
			// Check to see if we have the OLP set to advance on next click
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "advanceOnClick");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			nextSequenceCode.Emit(ActionCode.Equal2);
			// Pushes C = not (advanceOnClick == false). And then combines B with C, and Or adds A,
			// giving A or (B and C).
			nextSequenceCode.Emit(ActionCode.Not);
			nextSequenceCode.Emit(ActionCode.And);
			nextSequenceCode.Emit(ActionCode.Or);
			nextSequenceCode.Emit(ActionCode.Not);
			// Not inverts A or (B and C), so the If skips the leave-slide records whenever that
			// expression is false. Example: advanceNext false, sequenceCount 0 and advanceOnClick
			// true give false or (true and true), so NextSlide runs.
			nextSequenceCode.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) nextSequenceCode.Emit(record);
			
			// Last-sequence branch: call this.EndSequence(), then set this.advanceNext to true so
			// the next NextSequence call takes the leave-slide branch, then return null.
			records = new ActionRecordCollection();
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Int, 0));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			records.Add(new SimpleActionRecord(ActionCode.GetVariable));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "EndSequence"));
			records.Add(new SimpleActionRecord(ActionCode.CallMethod));
			records.Add(new SimpleActionRecord(ActionCode.Pop));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			records.Add(new SimpleActionRecord(ActionCode.GetVariable));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "advanceNext"));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Boolean, (byte)1));
			records.Add(new SimpleActionRecord(ActionCode.SetMember));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Null));
			records.Add(new SimpleActionRecord(ActionCode.Return));
			
			// Now we know the size of the code ending the last sequence
			codeSize = 0;
			foreach (ActionRecord record in records) {
				codeSize += ActionRecord.GetHeaderLength(record.Code);
				codeSize += record.Length;
			}
			
			// End sequence and wait for the next advance if we are on the last sequence
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Decrement);
			nextSequenceCode.Emit(ActionCode.Decrement);
			nextSequenceCode.Emit(ActionCode.Greater);
			nextSequenceCode.Emit(ActionCode.Not);
			nextSequenceCode.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) nextSequenceCode.Emit(record);
			
			// Start the next sequence
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence_");
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Increment);
			nextSequenceCode.Emit(ActionCode.StringAdd);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "Slide");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			nextSequenceCode.Emit(ActionCode.CallMethod);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Int, 2);
			nextSequenceCode.Emit(ActionCode.BitAnd);
			nextSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			nextSequenceCode.Emit(ActionCode.Equal2);
			nextSequenceCode.BeginIfBlock();
			// Host report: PostHostCommand("advance", this._parent.currentSlide, currentSequence +
			// 2), with the arguments popped in that order after the count 3. currentSequence 0
			// reports 2. The same bit-2 gate as in PauseSlide applies.
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Increment);
			nextSequenceCode.Emit(ActionCode.Increment);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			nextSequenceCode.Emit(ActionCode.GetVariable);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "_parent");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSlide");
			nextSequenceCode.Emit(ActionCode.GetMember);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "advance");
			nextSequenceCode.Emit(ActionCode.Push, PushType.Int, 3);
			nextSequenceCode.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			nextSequenceCode.Emit(ActionCode.CallFunction);
			nextSequenceCode.Emit(ActionCode.Pop);
			nextSequenceCode.EndIfBlock();
			
			// GotoSequence takes a sequence number where n plays the frame label sequence_(n-1)
			// and sets currentSequence to n - 1, while 0 restarts at sequence_start.
			MethodBuilder gotoSequenceFunction = slideClass.DefineMethod("GotoSequence", new string[]{"sequence"}, true);
			ByteCodeGenerator gotoSequenceCode = gotoSequenceFunction.GetByteCodeGenerator();
			
			// Past the last sequence: go to the last one and end it
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			gotoSequenceCode.Emit(ActionCode.GetMember);
			gotoSequenceCode.Emit(ActionCode.Greater);
			gotoSequenceCode.Emit(ActionCode.Not);
			gotoSequenceCode.BeginIfBlock();
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			gotoSequenceCode.Emit(ActionCode.GetMember);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "GotoSequence");
			gotoSequenceCode.Emit(ActionCode.CallMethod);
			gotoSequenceCode.Emit(ActionCode.Pop);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "EndSequence");
			gotoSequenceCode.Emit(ActionCode.CallMethod);
			gotoSequenceCode.Emit(ActionCode.Return);
			gotoSequenceCode.EndIfBlock();
			
			// Only act if the sequence is in range
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			gotoSequenceCode.Emit(ActionCode.Less2);
			gotoSequenceCode.Emit(ActionCode.Not);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			gotoSequenceCode.Emit(ActionCode.GetMember);
			gotoSequenceCode.Emit(ActionCode.Greater);
			gotoSequenceCode.Emit(ActionCode.Not);
			gotoSequenceCode.Emit(ActionCode.And);
			gotoSequenceCode.Emit(ActionCode.Not);
			gotoSequenceCode.BeginIfBlock();
			
			// Start a numbered sequence
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			gotoSequenceCode.Emit(ActionCode.Equal2);
			gotoSequenceCode.BeginIfBlock();
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence_");
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Decrement);
			gotoSequenceCode.Emit(ActionCode.StringAdd);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "Slide");
			gotoSequenceCode.Emit(ActionCode.GetMember);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			gotoSequenceCode.Emit(ActionCode.CallMethod);
			gotoSequenceCode.Emit(ActionCode.Pop);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Decrement);
			gotoSequenceCode.Emit(ActionCode.SetMember);
			gotoSequenceCode.EndIfBlock();
			
			// Start from the beginning of the slide
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			gotoSequenceCode.Emit(ActionCode.Equal2);
			gotoSequenceCode.Emit(ActionCode.Not);
			gotoSequenceCode.BeginIfBlock();
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence_start");
			gotoSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "Slide");
			gotoSequenceCode.Emit(ActionCode.GetMember);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			gotoSequenceCode.Emit(ActionCode.CallMethod);
			gotoSequenceCode.Emit(ActionCode.Pop);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			gotoSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence");
			gotoSequenceCode.Emit(ActionCode.GetVariable);
			gotoSequenceCode.Emit(ActionCode.Decrement);
			gotoSequenceCode.Emit(ActionCode.SetMember);
			gotoSequenceCode.EndIfBlock();
			gotoSequenceCode.EndIfBlock();

			MethodBuilder previousSequenceFunction = slideClass.DefineMethod("PreviousSequence", new string[] {}, true);
			// PreviousSequence. When currentSequence is 0, the guarded records call
			// this._parent.PreviousSlide(); for any other value the If skips them.
			ByteCodeGenerator previousSequenceCode = previousSequenceFunction.GetByteCodeGenerator();

			// Native code that goes back to the previous slide
			records = new ActionRecordCollection();
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Int, 0));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "this"));
			records.Add(new SimpleActionRecord(ActionCode.GetVariable));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "_parent"));
			records.Add(new SimpleActionRecord(ActionCode.GetMember));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.String, "PreviousSlide"));
			records.Add(new SimpleActionRecord(ActionCode.CallMethod));
			records.Add(new SimpleActionRecord(ActionCode.Pop));
			records.Add(new ComplexActionRecord(ActionCode.Push, PushType.Null));
			records.Add(new SimpleActionRecord(ActionCode.Return));
			codeSize = 0;
			foreach (ActionRecord record in records) {
				codeSize += ActionRecord.GetHeaderLength(record.Code);
				codeSize += record.Length;
			}
			// Pushes not (currentSequence == 0), and the If jumps over the PreviousSlide records
			// when that value is true.
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			previousSequenceCode.Emit(ActionCode.GetVariable);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			previousSequenceCode.Emit(ActionCode.GetMember);
			previousSequenceCode.Emit(ActionCode.Push, PushType.Int, 0);
			previousSequenceCode.Emit(ActionCode.Equal2);
			previousSequenceCode.Emit(ActionCode.Not);
			previousSequenceCode.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) previousSequenceCode.Emit(record);
			
			// Start previous sequence
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			previousSequenceCode.Emit(ActionCode.GetVariable);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "advanceNext");
			previousSequenceCode.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			previousSequenceCode.Emit(ActionCode.SetMember);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence_");
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			previousSequenceCode.Emit(ActionCode.GetVariable);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			previousSequenceCode.Emit(ActionCode.GetMember);
			previousSequenceCode.Emit(ActionCode.Decrement);
			previousSequenceCode.Emit(ActionCode.StringAdd);
			previousSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			previousSequenceCode.Emit(ActionCode.GetVariable);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "Slide");
			previousSequenceCode.Emit(ActionCode.GetMember);
			previousSequenceCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			previousSequenceCode.Emit(ActionCode.CallMethod);
			
			MethodBuilder endSequenceFunction = slideClass.DefineMethod("EndSequence", new string[]{}, true);
			// EndSequence jumps this.Slide to the label "sequence_" + currentSequence + "e" and
			// stops there; currentSequence 2 gives sequence_2e. NextSequence and GotoSequence call
			// it to finish the final sequence.
			ByteCodeGenerator endSequenceCode = endSequenceFunction.GetByteCodeGenerator();
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "sequence_");
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			endSequenceCode.Emit(ActionCode.GetVariable);
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "currentSequence");
			endSequenceCode.Emit(ActionCode.GetMember);
			endSequenceCode.Emit(ActionCode.StringAdd);
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "e");
			endSequenceCode.Emit(ActionCode.StringAdd);
			endSequenceCode.Emit(ActionCode.Push, PushType.Int, 1);
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "this");
			endSequenceCode.Emit(ActionCode.GetVariable);
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "Slide");
			endSequenceCode.Emit(ActionCode.GetMember);
			endSequenceCode.Emit(ActionCode.Push, PushType.String, "gotoAndStop");
			endSequenceCode.Emit(ActionCode.CallMethod);
			endSequenceCode.Emit(ActionCode.Pop);

			MethodBuilder playMainFunction = slideClass.DefineMethod("PlayMainAnimation", new string[] {}, true);
			// PlayMainAnimation stops this on its Main frame label. It then uses GotoFrame2 with
			// flag value 1, which in the SWF GotoFrame2 action sets the play bit, to jump to the
			// label sequence_start taken from the stack and play from there.
			ByteCodeGenerator playMainCode = playMainFunction.GetByteCodeGenerator();
			playMainCode.Emit(ActionCode.Push, PushType.String, "Main");
			playMainCode.Emit(ActionCode.Push, PushType.Int, 1);
			playMainCode.Emit(ActionCode.Push, PushType.String, "this");
			playMainCode.Emit(ActionCode.GetVariable);
			playMainCode.Emit(ActionCode.Push, PushType.String, "gotoAndStop");
			playMainCode.Emit(ActionCode.CallMethod);
			playMainCode.Emit(ActionCode.Pop);
			playMainCode.Emit(ActionCode.Push, PushType.String, "sequence_start");
			playMainCode.Emit(ActionCode.GotoFrame2, (byte)1);
			
			MethodBuilder playExitFunction = slideClass.DefineMethod("PlayExitTransition", new string[] {}, true);
			// PlayExitTransition calls this.gotoAndPlay("Exit") and discards the result.
			ByteCodeGenerator playExitCode = playExitFunction.GetByteCodeGenerator();
			playExitCode.Emit(ActionCode.Push, PushType.String, "Exit");
			playExitCode.Emit(ActionCode.Push, PushType.Int, 1);
			playExitCode.Emit(ActionCode.Push, PushType.String, "this");
			playExitCode.Emit(ActionCode.GetVariable);
			playExitCode.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			playExitCode.Emit(ActionCode.CallMethod);
			playExitCode.Emit(ActionCode.Pop);
			
			// Don't forget to enqueue the actions!
			writer.Write(doInitClassApi);
		}
		#endregion SlideClass API
	}
}
