using System;
using System.Drawing;

using Rendalio.SwfSource.Tags;

namespace Rendalio.SwfSource
{
	/// <summary>
	/// Summary description for SwfHeader.
	/// </summary>
	public class SwfHeader : IBitStreamWriteable, IBitStreamReadable
	{
		private byte version;
		/// <summary>
		/// File version (e.g. 6 for Flash Player 6).
		/// </summary>
		public byte Version
		{
			set{ version = value;}
			get{ return version;}
		}

		private uint fileLength;
		/// <summary>
		/// Length of the entire file in bytes.
		/// </summary>
		public uint FileLength
		{
			set{ fileLength = value;}
			get{ return fileLength;}
		}

		private Rectangle frameSize;
		/// <summary>
		/// Size of the movie in twips.
		/// </summary>
		public Rectangle FrameSize
		{
			set{ frameSize = value;}
			get{ return frameSize;}
		}

		private float frameRate;
		/// <summary>
		/// Frame delay in 8.8 fixed number of frames per second.
		/// </summary>
		public float FrameRate
		{
			set{ frameRate = value;}
			get{ return frameRate;}
		}

		private ushort frameCount;
		/// <summary>
		/// Total number of frames in the file.
		/// </summary>
		public ushort FrameCount
		{
			set{ frameCount = value;}
			get{ return frameCount;}
		}

		private byte[] _signature = new byte[3];

		public SwfHeader()
		{
			_signature[0] = 0x046;
			_signature[1] = 0x057;
			_signature[2] = 0x053;
		}

		/// <param name="version"></param>
		/// <param name="fileLength"></param>
		/// <param name="frameSize"></param>
		/// <param name="frameRate"></param>
		/// <param name="frameCount"></param>
		public SwfHeader(byte version, uint fileLength, Rectangle frameSize, float frameRate, ushort frameCount)
		{
			this.version = version;
			this.fileLength = fileLength;
			this.frameSize = frameSize;
			this.frameRate = frameRate;
			this.frameCount = frameCount;

			_signature[0] = 0x046;
			_signature[1] = 0x057;
			_signature[2] = 0x053;
		}

		public void Write(BitStreamWriter writer)
		{
			WriteBegin(writer);
			WriteEnd(writer);
		}

		public void WriteBegin(BitStreamWriter writer)
		{
			writer.Write(_signature[0]);
			writer.Write(_signature[1]);
			writer.Write(_signature[2]);
			writer.Write(version); 
			writer.Write(fileLength);
		}

		public void WriteEnd(BitStreamWriter writer)
		{
			SwfUtility.Write(writer, frameSize);
			writer.Align();
			writer.Write((ushort)BitOps.ToFixedBits16(frameRate));
			writer.Write(frameCount);
			writer.Align();
		}

		public byte[] Signature
		{
			get { return _signature; }
		}

		public void ReadBegin(BitStreamReader stream)
		{
			_signature[0] = stream.ReadByte();
			_signature[1] = stream.ReadByte();
			_signature[2] = stream.ReadByte();
			this.version = stream.ReadByte();
			this.fileLength = stream.ReadDWord();
			stream.Align();
		}

		public void ReadEnd(BitStreamReader stream)
		{
			this.frameSize = SwfUtility.ReadRect(stream);
			stream.Align();
			this.frameRate = BitOps.FromFixedBits((short)stream.ReadWord());
			this.frameCount = stream.ReadWord();
			stream.Align();
		}

		public void Read(BitStreamReader stream)
		{
			ReadBegin(stream);
			ReadEnd(stream);
		}

		#region Static members for serialization / deserialization
		public static void WriteSwf(System.IO.Stream output, SwfHeader header, byte[] data)
		{
			// FileLength var is the next conversion required.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			BitStreamWriter tempWriter = new BitStreamWriter(ms);


			// Get length of what we are converting
			header.Write(tempWriter);

			// Set the length in the SwfHeader
			header.FileLength = (uint)ms.Position + (uint)data.Length;

			// Write the content
			BitStreamWriter writer = new BitStreamWriter(output);
			writer.Write(header);
			writer.Align();
			writer.Flush();

			output.Write(data, 0, data.Length);
		}

		public static void WriteSwfCompressed(System.IO.Stream output, SwfHeader header, byte[] data)
		{
			// FileLength var is the next conversion required.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			BitStreamWriter tempWriter = new BitStreamWriter(ms);

			// Get length of what we are converting
			header.Write(tempWriter);

			// Set the length in the SwfHeader
			header.FileLength = (uint)ms.Position + (uint)data.Length;

			// Set the signature to CWS
			header._signature = new byte[] {0x43, 0x57, 0x53};

			// Write the Header + Content
			BitStreamWriter writer = new BitStreamWriter(output);
			header.WriteBegin(writer);
			writer.Align();
			writer.Flush();

			System.IO.MemoryStream outs = new System.IO.MemoryStream();
			ICSharpCode.SharpZipLib.Zip.Compression.Deflater deflater = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(9, false);
			ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream output2 = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream(outs, deflater);

			BitStreamWriter writer2 = new BitStreamWriter(output2);
			header.WriteEnd(writer2);

			writer2.Flush();

			output2.Write(data, 0, data.Length);
			output2.Close();

			data = outs.ToArray();
            
			output.Write(data, 0, data.Length);
		}
		#endregion
	}
}
