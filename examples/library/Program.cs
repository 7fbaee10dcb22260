/*
 * A short example of the SWF library: lists the header and tags of a SWF, then writes an FLV
 * holding one screen-video frame of a bitmap (the picture given, or a drawn one).
 *   LibraryExample.exe movie.swf [picture] [out.flv]
 */
using System;
using System.Drawing;
using System.IO;
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Video;
using Rendalio.SwfSource.Tags.Video.ScreenVideo;

class Program
{
	static int Main(string[] args)
	{
		if(args.Length < 1)
		{
			Console.Error.WriteLine("usage: LibraryExample.exe movie.swf [picture] [out.flv]");
			return 2;
		}

		SwfReader reader = new SwfReader();
		reader.HeaderRead += delegate(object sender, SwfHeaderReadEventArgs e)
		{
			SwfHeader h = e.Header;
			Console.WriteLine("{0}WS version {1}, {2} bytes, {3}x{4} twips, {5} fps, {6} frames",
				(char)h.Signature[0], h.Version, h.FileLength, h.FrameSize.Width, h.FrameSize.Height, h.FrameRate, h.FrameCount);
		};
		reader.TagRead += delegate(object sender, TagReadEventArgs e)
		{
			Console.WriteLine("  {0,3} {1,-20} {2} bytes", e.Tag.Code, e.Tag.GetType().Name, e.Length);
		};
		using(FileStream swf = File.OpenRead(args[0]))
			reader.Read(new BitStreamReader(swf));

		Bitmap picture = args.Length > 1 ? new Bitmap(args[1]) : new Bitmap(160, 120);
		if(args.Length < 2)
			using(Graphics g = Graphics.FromImage(picture))
			{
				g.Clear(Color.Navy);
				g.FillEllipse(Brushes.Orange, 40, 20, 80, 80);
			}

		FlvHeader header = new FlvHeader();
		header.ContainsVideo = true;
		VideoFlvTag frame = new VideoFlvTag();
		frame.Packet = ScreenVideoPacket.FromBitmap(null, picture, BlockSize.Size64, BlockSize.Size64);
		string flvPath = args.Length > 2 ? args[2] : Path.ChangeExtension(args[0], ".flv");
		using(FileStream flv = File.Create(flvPath))
		{
			BitStreamWriter writer = new BitStreamWriter(flv);
			writer.Write(header);
			writer.Write(frame);
			writer.Flush();
		}
		Console.WriteLine("wrote {0}", flvPath);
		return 0;
	}
}
