/*
 * One frame of a video stream: the stream's character ID, a frame number, then a packet whose type
 * depends on the stream's codec.
 */
using System;

namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for VideoFrame.
	/// </summary>
	public class VideoFrame : TagBase
	{
		public VideoFrame() : base(0x003D)
		{
			this.AutoCalcLength = true;
		}

	    private DefineVideoStream _stream;
	    public DefineVideoStream Stream {
	       set { _stream = value; }
	       get { return _stream; }
	    }

	    private VideoPacket _packet;
	    public VideoPacket Packet {
	       set { _packet = value; }
	       get { return _packet; }
	    }

	    private ushort _frameNum;
	    public ushort FrameNum {
	       set { _frameNum = value; }
	       get { return _frameNum; }
	    }

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_stream.CharacterID);
			stream.Write(_frameNum);
			
			// A screen video stream must carry a ScreenVideoPacket; any other packet type is
			// rejected after the ID and frame number have been written.
			if (this._stream.Codec == VideoCodec.ScreenVideo && !(this._packet is ScreenVideo.ScreenVideoPacket))
				throw new InvalidOperationException("Invalid packet type");
			
			stream.Write(_packet);
		}

        protected override void ReadContent(BitStreamReader stream)
        {
            ushort characterID = stream.ReadWord();
            // Finds the ID in the characters dictionary of the context, so the DefineVideoStream
            // must be registered there before this frame is read.
            _stream = ((System.Collections.IDictionary)stream.Context["characters"])[characterID] as DefineVideoStream;
            _frameNum = stream.ReadWord();

            stream.Align();

            if (_stream.Codec == VideoCodec.ScreenVideo)
            {
                _packet = new ScreenVideo.ScreenVideoPacket();
                stream.Read(_packet);
            }
            else
            {
                // The packet fills the rest of the body after the 4 bytes of ID and frame number;
                // a Length of 1004 leaves 1000 bytes.
                int packetLength = (int)this.Length - 4;

                byte[] data = new byte[packetLength];
                stream.Stream.Read(data, 0, packetLength);
                _packet = new UnknownVideoPacket(data);
            }
        }
	}
}
