/*
 * Stand-in for the outside FLV viewer movie named by the FlvViewer option. A video slide loads it
 * into a clip, sizes that clip and calls playVideo(url, buffer, showControls) on it; this movie
 * answers just that call: one video object named "video", and a frame script that defines
 * playVideo on the clip to play url through a NetConnection and NetStream into the video object
 * with setBufferTime(buffer). showControls is taken but draws nothing.
 *   FlvViewer.exe out.swf
 */
using System;
using System.Drawing;
using System.IO;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Video;

class Program
{
	static int Main(string[] args)
	{
		if(args.Length < 1)
		{
			Console.Error.WriteLine("usage: FlvViewer.exe out.swf");
			return 2;
		}

		MemoryStream tags = new MemoryStream();
		BitStreamWriter writer = new BitStreamWriter(tags);

		// No frames and codec 0: an empty video object for a NetStream to fill.
		DefineVideoStream video = new DefineVideoStream();
		video.CharacterID = 1;
		video.Size = new Size(320, 240);
		writer.Write(video);
		PlaceObject2 place = new PlaceObject2(1, 1);
		place.Name = "video";
		writer.Write(place);

		// this.playVideo = function(url, buffer, showControls) { ... };
		DoAction script = new DoAction();
		ActionBuilder builder = script.GetActionBuilder();
		ByteCodeGenerator gen = builder.GetByteCodeGenerator();
		gen.Emit(ActionCode.Push, PushType.String, "this");
		gen.Emit(ActionCode.GetVariable);
		gen.Emit(ActionCode.Push, PushType.String, "playVideo");
		ByteCodeGenerator body = builder.DefineFunction("", "url", "buffer", "showControls").GetByteCodeGenerator();
		gen.Emit(ActionCode.SetMember);

		// this.nc = new NetConnection(); this.nc.connect(null);
		body.Emit(ActionCode.Push, PushType.String, "this");
		body.Emit(ActionCode.GetVariable);
		body.Emit(ActionCode.Push, PushType.String, "nc", PushType.Integer, 0, PushType.String, "NetConnection");
		body.Emit(ActionCode.NewObject);
		body.Emit(ActionCode.SetMember);
		body.Emit(ActionCode.Push, PushType.Null, PushType.Integer, 1);
		EmitThisMember(body, "nc");
		body.Emit(ActionCode.Push, PushType.String, "connect");
		body.Emit(ActionCode.CallMethod);
		body.Emit(ActionCode.Pop);
		// this.ns = new NetStream(this.nc);
		body.Emit(ActionCode.Push, PushType.String, "this");
		body.Emit(ActionCode.GetVariable);
		body.Emit(ActionCode.Push, PushType.String, "ns");
		EmitThisMember(body, "nc");
		body.Emit(ActionCode.Push, PushType.Integer, 1, PushType.String, "NetStream");
		body.Emit(ActionCode.NewObject);
		body.Emit(ActionCode.SetMember);
		// this.video.attachVideo(this.ns); this.ns.setBufferTime(buffer); this.ns.play(url);
		EmitThisMember(body, "ns");
		EmitCall(body, "video", "attachVideo");
		body.Emit(ActionCode.Push, PushType.String, "buffer");
		body.Emit(ActionCode.GetVariable);
		EmitCall(body, "ns", "setBufferTime");
		body.Emit(ActionCode.Push, PushType.String, "url");
		body.Emit(ActionCode.GetVariable);
		EmitCall(body, "ns", "play");

		writer.Write(script);
		writer.Write(new ShowFrame());
		writer.Write(new End());
		writer.Flush();

		using(FileStream swf = File.Create(args[0]))
			SwfHeader.WriteSwf(swf, new SwfHeader(7, 0, new Rectangle(0, 0, 320 * 20, 240 * 20), 12, 1), tags.ToArray());
		Console.WriteLine("wrote {0}", args[0]);
		return 0;
	}

	/// <summary>Pushes this[name].</summary>
	static void EmitThisMember(ByteCodeGenerator gen, string name)
	{
		gen.Emit(ActionCode.Push, PushType.String, "this");
		gen.Emit(ActionCode.GetVariable);
		gen.Emit(ActionCode.Push, PushType.String, name);
		gen.Emit(ActionCode.GetMember);
	}

	/// <summary>Calls this[target][method] with the one argument on the stack and drops the result.</summary>
	static void EmitCall(ByteCodeGenerator gen, string target, string method)
	{
		gen.Emit(ActionCode.Push, PushType.Integer, 1);
		EmitThisMember(gen, target);
		gen.Emit(ActionCode.Push, PushType.String, method);
		gen.Emit(ActionCode.CallMethod);
		gen.Emit(ActionCode.Pop);
	}
}
