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
			ByteCodeGenerator pullRope1 = pauseSlideFunction.GetByteCodeGenerator();
			pullRope1.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope1.Emit(ActionCode.Push, PushType.String, "this");
			pullRope1.Emit(ActionCode.GetVariable);
			pullRope1.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope1.Emit(ActionCode.GetMember);
			pullRope1.Emit(ActionCode.Push, PushType.String, "stop");
			pullRope1.Emit(ActionCode.CallMethod);
			pullRope1.Emit(ActionCode.Pop);
			pullRope1.Emit(ActionCode.Push, PushType.String, "this");
			pullRope1.Emit(ActionCode.GetVariable);
			pullRope1.Emit(ActionCode.Push, PushType.String, "paused");
			pullRope1.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			pullRope1.Emit(ActionCode.SetMember);
			pullRope1.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope1.Emit(ActionCode.Push, PushType.String, "this");
			pullRope1.Emit(ActionCode.GetVariable);
			pullRope1.Emit(ActionCode.Push, PushType.String, "_parent");
			pullRope1.Emit(ActionCode.GetMember);
			pullRope1.Emit(ActionCode.Push, PushType.String, "StopSounds");
			pullRope1.Emit(ActionCode.CallMethod);
			pullRope1.Emit(ActionCode.Pop);
			// Host notification test: OLPOptions & 2 is compared with 0. As with the explicit
			// Not/If jumps further down, the block opened by BeginIfBlock runs only when the
			// pushed test is false. So PostHostCommand("pause") is sent only when bit 2 of
			// OLPOptions is set.
			pullRope1.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			pullRope1.Emit(ActionCode.GetVariable);
			pullRope1.Emit(ActionCode.Push, PushType.Int, 2);
			pullRope1.Emit(ActionCode.BitAnd);
			pullRope1.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope1.Emit(ActionCode.Equal2);
			pullRope1.BeginIfBlock();
			// CallFunction pops the name, then the count 1, then one argument, so this is
			// PostHostCommand("pause").
			pullRope1.Emit(ActionCode.Push, PushType.String, "pause");
			pullRope1.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope1.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			pullRope1.Emit(ActionCode.CallFunction);
			pullRope1.Emit(ActionCode.Pop);
			pullRope1.EndIfBlock();
			
			MethodBuilder playSlideFunction = slideClass.DefineMethod("PlaySlide", new string[] {}, true);
			// PlaySlide mirrors PauseSlide: it runs this.Slide.play(), sets paused to false, calls
			// this._parent.StartSounds(), and applies the same bit-2 test before
			// PostHostCommand("play"). Keep the two methods in step when changing either.
			ByteCodeGenerator pullRope2 = playSlideFunction.GetByteCodeGenerator();
			pullRope2.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope2.Emit(ActionCode.Push, PushType.String, "this");
			pullRope2.Emit(ActionCode.GetVariable);
			pullRope2.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope2.Emit(ActionCode.GetMember);
			pullRope2.Emit(ActionCode.Push, PushType.String, "play");
			pullRope2.Emit(ActionCode.CallMethod);
			pullRope2.Emit(ActionCode.Pop);
			pullRope2.Emit(ActionCode.Push, PushType.String, "this");
			pullRope2.Emit(ActionCode.GetVariable);
			pullRope2.Emit(ActionCode.Push, PushType.String, "paused");
			pullRope2.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			pullRope2.Emit(ActionCode.SetMember);
			pullRope2.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope2.Emit(ActionCode.Push, PushType.String, "this");
			pullRope2.Emit(ActionCode.GetVariable);
			pullRope2.Emit(ActionCode.Push, PushType.String, "_parent");
			pullRope2.Emit(ActionCode.GetMember);
			pullRope2.Emit(ActionCode.Push, PushType.String, "StartSounds");
			pullRope2.Emit(ActionCode.CallMethod);
			pullRope2.Emit(ActionCode.Pop);
			pullRope2.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			pullRope2.Emit(ActionCode.GetVariable);
			pullRope2.Emit(ActionCode.Push, PushType.Int, 2);
			pullRope2.Emit(ActionCode.BitAnd);
			pullRope2.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope2.Emit(ActionCode.Equal2);
			pullRope2.BeginIfBlock();
			pullRope2.Emit(ActionCode.Push, PushType.String, "play");
			pullRope2.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope2.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			pullRope2.Emit(ActionCode.CallFunction);
			pullRope2.Emit(ActionCode.Pop);
			pullRope2.EndIfBlock();
			
			MethodBuilder togglePauseFunction = slideClass.DefineMethod("TogglePause", new string[] {}, true);
			// TogglePause compares this.paused with true, and the guarded block runs when that
			// test is false. In that case a playing slide is paused and the method returns true.
			// Otherwise it falls through, resumes the slide and returns false, so the return value
			// is the new paused state.
			ByteCodeGenerator pullRope3 = togglePauseFunction.GetByteCodeGenerator();
			pullRope3.Emit(ActionCode.Push, PushType.String, "this");
			pullRope3.Emit(ActionCode.GetVariable);
			pullRope3.Emit(ActionCode.Push, PushType.String, "paused");
			pullRope3.Emit(ActionCode.GetMember);
			pullRope3.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			pullRope3.Emit(ActionCode.Equal2);
			pullRope3.BeginIfBlock();
			pullRope3.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope3.Emit(ActionCode.Push, PushType.String, "this");
			pullRope3.Emit(ActionCode.GetVariable);
			pullRope3.Emit(ActionCode.Push, PushType.String, "PauseSlide");
			pullRope3.Emit(ActionCode.CallMethod);
			pullRope3.Emit(ActionCode.Pop);
			pullRope3.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			pullRope3.Emit(ActionCode.Return);
			pullRope3.EndIfBlock();
			pullRope3.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope3.Emit(ActionCode.Push, PushType.String, "this");
			pullRope3.Emit(ActionCode.GetVariable);
			pullRope3.Emit(ActionCode.Push, PushType.String, "PlaySlide");
			pullRope3.Emit(ActionCode.CallMethod);
			pullRope3.Emit(ActionCode.Pop);
			pullRope3.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			pullRope3.Emit(ActionCode.Return);
			
			MethodBuilder nextSequenceFunction = slideClass.DefineMethod("NextSequence", new string[] {}, true);
			// NextSequence chooses among three outcomes in order: leave the slide, end the final
			// sequence, or play the next sequence. The two early exits are prebuilt record lists,
			// so their byte size can be measured before the If that jumps over them is emitted.
			ByteCodeGenerator pullRope4 = nextSequenceFunction.GetByteCodeGenerator();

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
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "advanceNext");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.Boolean, (byte)1);
			pullRope4.Emit(ActionCode.Equal2);
			
			// Check to see if there are advancement sequences
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope4.Emit(ActionCode.Equal2);
			
			// Check to see if we have the OLP set to advance on next click
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "advanceOnClick");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			pullRope4.Emit(ActionCode.Equal2);
			// Pushes C = not (advanceOnClick == false). And then combines B with C, and Or adds A,
			// giving A or (B and C).
			pullRope4.Emit(ActionCode.Not);
			pullRope4.Emit(ActionCode.And);
			pullRope4.Emit(ActionCode.Or);
			pullRope4.Emit(ActionCode.Not);
			// Not inverts A or (B and C), so the If skips the leave-slide records whenever that
			// expression is false. Example: advanceNext false, sequenceCount 0 and advanceOnClick
			// true give false or (true and true), so NextSlide runs.
			pullRope4.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) pullRope4.Emit(record);
			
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
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Decrement);
			pullRope4.Emit(ActionCode.Decrement);
			pullRope4.Emit(ActionCode.Greater);
			pullRope4.Emit(ActionCode.Not);
			pullRope4.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) pullRope4.Emit(record);
			
			// Start the next sequence
			pullRope4.Emit(ActionCode.Push, PushType.String, "sequence_");
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Increment);
			pullRope4.Emit(ActionCode.StringAdd);
			pullRope4.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			pullRope4.Emit(ActionCode.CallMethod);
			pullRope4.Emit(ActionCode.Push, PushType.String, "OLPOptions");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.Int, 2);
			pullRope4.Emit(ActionCode.BitAnd);
			pullRope4.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope4.Emit(ActionCode.Equal2);
			pullRope4.BeginIfBlock();
			// Host report: PostHostCommand("advance", this._parent.currentSlide, currentSequence +
			// 2), with the arguments popped in that order after the count 3. currentSequence 0
			// reports 2. The same bit-2 gate as in PauseSlide applies.
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Increment);
			pullRope4.Emit(ActionCode.Increment);
			pullRope4.Emit(ActionCode.Push, PushType.String, "this");
			pullRope4.Emit(ActionCode.GetVariable);
			pullRope4.Emit(ActionCode.Push, PushType.String, "_parent");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.String, "currentSlide");
			pullRope4.Emit(ActionCode.GetMember);
			pullRope4.Emit(ActionCode.Push, PushType.String, "advance");
			pullRope4.Emit(ActionCode.Push, PushType.Int, 3);
			pullRope4.Emit(ActionCode.Push, PushType.String, "PostHostCommand");
			pullRope4.Emit(ActionCode.CallFunction);
			pullRope4.Emit(ActionCode.Pop);
			pullRope4.EndIfBlock();
			
			// GotoSequence takes a sequence number where n plays the frame label sequence_(n-1)
			// and sets currentSequence to n - 1, while 0 restarts at sequence_start.
			MethodBuilder gotoSequenceFunction = slideClass.DefineMethod("GotoSequence", new string[]{"sequence"}, true);
			ByteCodeGenerator pullRope5 = gotoSequenceFunction.GetByteCodeGenerator();
			
			// Past the last sequence: go to the last one and end it
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			pullRope5.Emit(ActionCode.GetMember);
			pullRope5.Emit(ActionCode.Greater);
			pullRope5.Emit(ActionCode.Not);
			pullRope5.BeginIfBlock();
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			pullRope5.Emit(ActionCode.GetMember);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "GotoSequence");
			pullRope5.Emit(ActionCode.CallMethod);
			pullRope5.Emit(ActionCode.Pop);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "EndSequence");
			pullRope5.Emit(ActionCode.CallMethod);
			pullRope5.Emit(ActionCode.Return);
			pullRope5.EndIfBlock();
			
			// Only act if the sequence is in range
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope5.Emit(ActionCode.Less2);
			pullRope5.Emit(ActionCode.Not);
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequenceCount");
			pullRope5.Emit(ActionCode.GetMember);
			pullRope5.Emit(ActionCode.Greater);
			pullRope5.Emit(ActionCode.Not);
			pullRope5.Emit(ActionCode.And);
			pullRope5.Emit(ActionCode.Not);
			pullRope5.BeginIfBlock();
			
			// Start a numbered sequence
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope5.Emit(ActionCode.Equal2);
			pullRope5.BeginIfBlock();
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence_");
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Decrement);
			pullRope5.Emit(ActionCode.StringAdd);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope5.Emit(ActionCode.GetMember);
			pullRope5.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			pullRope5.Emit(ActionCode.CallMethod);
			pullRope5.Emit(ActionCode.Pop);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Decrement);
			pullRope5.Emit(ActionCode.SetMember);
			pullRope5.EndIfBlock();
			
			// Start from the beginning of the slide
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope5.Emit(ActionCode.Equal2);
			pullRope5.Emit(ActionCode.Not);
			pullRope5.BeginIfBlock();
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence_start");
			pullRope5.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope5.Emit(ActionCode.GetMember);
			pullRope5.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			pullRope5.Emit(ActionCode.CallMethod);
			pullRope5.Emit(ActionCode.Pop);
			pullRope5.Emit(ActionCode.Push, PushType.String, "this");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope5.Emit(ActionCode.Push, PushType.String, "sequence");
			pullRope5.Emit(ActionCode.GetVariable);
			pullRope5.Emit(ActionCode.Decrement);
			pullRope5.Emit(ActionCode.SetMember);
			pullRope5.EndIfBlock();
			pullRope5.EndIfBlock();

			MethodBuilder previousSequenceFunction = slideClass.DefineMethod("PreviousSequence", new string[] {}, true);
			// PreviousSequence. When currentSequence is 0, the guarded records call
			// this._parent.PreviousSlide(); for any other value the If skips them.
			ByteCodeGenerator pullRope7 = previousSequenceFunction.GetByteCodeGenerator();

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
			pullRope7.Emit(ActionCode.Push, PushType.String, "this");
			pullRope7.Emit(ActionCode.GetVariable);
			pullRope7.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope7.Emit(ActionCode.GetMember);
			pullRope7.Emit(ActionCode.Push, PushType.Int, 0);
			pullRope7.Emit(ActionCode.Equal2);
			pullRope7.Emit(ActionCode.Not);
			pullRope7.Emit(ActionCode.If, (ushort)codeSize);
			foreach (ActionRecord record in records) pullRope7.Emit(record);
			
			// Start previous sequence
			pullRope7.Emit(ActionCode.Push, PushType.String, "this");
			pullRope7.Emit(ActionCode.GetVariable);
			pullRope7.Emit(ActionCode.Push, PushType.String, "advanceNext");
			pullRope7.Emit(ActionCode.Push, PushType.Boolean, (byte)0);
			pullRope7.Emit(ActionCode.SetMember);
			pullRope7.Emit(ActionCode.Push, PushType.String, "sequence_");
			pullRope7.Emit(ActionCode.Push, PushType.String, "this");
			pullRope7.Emit(ActionCode.GetVariable);
			pullRope7.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope7.Emit(ActionCode.GetMember);
			pullRope7.Emit(ActionCode.Decrement);
			pullRope7.Emit(ActionCode.StringAdd);
			pullRope7.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope7.Emit(ActionCode.Push, PushType.String, "this");
			pullRope7.Emit(ActionCode.GetVariable);
			pullRope7.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope7.Emit(ActionCode.GetMember);
			pullRope7.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			pullRope7.Emit(ActionCode.CallMethod);
			
			MethodBuilder endSequenceFunction = slideClass.DefineMethod("EndSequence", new string[]{}, true);
			// EndSequence jumps this.Slide to the label "sequence_" + currentSequence + "e" and
			// stops there; currentSequence 2 gives sequence_2e. NextSequence and GotoSequence call
			// it to finish the final sequence.
			ByteCodeGenerator pullRope8 = endSequenceFunction.GetByteCodeGenerator();
			pullRope8.Emit(ActionCode.Push, PushType.String, "sequence_");
			pullRope8.Emit(ActionCode.Push, PushType.String, "this");
			pullRope8.Emit(ActionCode.GetVariable);
			pullRope8.Emit(ActionCode.Push, PushType.String, "currentSequence");
			pullRope8.Emit(ActionCode.GetMember);
			pullRope8.Emit(ActionCode.StringAdd);
			pullRope8.Emit(ActionCode.Push, PushType.String, "e");
			pullRope8.Emit(ActionCode.StringAdd);
			pullRope8.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope8.Emit(ActionCode.Push, PushType.String, "this");
			pullRope8.Emit(ActionCode.GetVariable);
			pullRope8.Emit(ActionCode.Push, PushType.String, "Slide");
			pullRope8.Emit(ActionCode.GetMember);
			pullRope8.Emit(ActionCode.Push, PushType.String, "gotoAndStop");
			pullRope8.Emit(ActionCode.CallMethod);
			pullRope8.Emit(ActionCode.Pop);

			MethodBuilder playMainFunction = slideClass.DefineMethod("PlayMainAnimation", new string[] {}, true);
			// PlayMainAnimation stops this on its Main frame label. It then uses GotoFrame2 with
			// flag value 1, which in the SWF GotoFrame2 action sets the play bit, to jump to the
			// label sequence_start taken from the stack and play from there.
			ByteCodeGenerator pullRope9 = playMainFunction.GetByteCodeGenerator();
			pullRope9.Emit(ActionCode.Push, PushType.String, "Main");
			pullRope9.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope9.Emit(ActionCode.Push, PushType.String, "this");
			pullRope9.Emit(ActionCode.GetVariable);
			pullRope9.Emit(ActionCode.Push, PushType.String, "gotoAndStop");
			pullRope9.Emit(ActionCode.CallMethod);
			pullRope9.Emit(ActionCode.Pop);
			pullRope9.Emit(ActionCode.Push, PushType.String, "sequence_start");
			pullRope9.Emit(ActionCode.GotoFrame2, (byte)1);
			
			MethodBuilder playExitFunction = slideClass.DefineMethod("PlayExitTransition", new string[] {}, true);
			// PlayExitTransition calls this.gotoAndPlay("Exit") and discards the result.
			ByteCodeGenerator pullRope10 = playExitFunction.GetByteCodeGenerator();
			pullRope10.Emit(ActionCode.Push, PushType.String, "Exit");
			pullRope10.Emit(ActionCode.Push, PushType.Int, 1);
			pullRope10.Emit(ActionCode.Push, PushType.String, "this");
			pullRope10.Emit(ActionCode.GetVariable);
			pullRope10.Emit(ActionCode.Push, PushType.String, "gotoAndPlay");
			pullRope10.Emit(ActionCode.CallMethod);
			pullRope10.Emit(ActionCode.Pop);
			
			// Don't forget to enqueue the actions!
			writer.Write(doInitClassApi);
		}
		#endregion SlideClass API
	}
}
