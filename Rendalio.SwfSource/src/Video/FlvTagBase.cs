using System;

namespace Rendalio.SwfSource.Tags.Video
{
	/// <summary>
	/// Summary description for FlvTagBase.
	/// </summary>
	public abstract class FlvTagBase : IBitStreamWriteable
	{
		private FlvTagType _type;
		protected FlvTagBase(FlvTagType type)
		{
			_type = type;
		}
		
		public FlvTagType Type
		{
			set { _type = value; }
			get { return _type; }
		}

		private uint _timestamp;
		public uint Timestamp
		{
			set { _timestamp = value; }
			get { return _timestamp; }
		}

		protected virtual void WriteContent(BitStreamWriter writer)
		{
		}

		/// <summary>
		/// Writes the tag: type, 24-bit data size, 24-bit timestamp and its upper 8 bits, a 24-bit
		/// stream id of 0, the data, then the size of the whole tag. FLV numbers are big-endian,
		/// which WriteBits gives.
		/// </summary>
		public void Write(BitStreamWriter writer)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			BitStreamWriter content = new BitStreamWriter(ms);
			WriteContent(content);
			content.Flush();

			writer.Write((byte)_type);
			writer.WriteBits((uint)ms.Length, 24);
			writer.WriteBits(_timestamp & 0xFFFFFF, 24);
			writer.Write((byte)(_timestamp >> 24));
			writer.WriteBits((uint)0, 24);
			writer.Stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			writer.WriteBits((uint)ms.Length + 11, 32);
		}
	}
}
