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

		public void Write(BitStreamWriter writer)
		{
		}
	}
}
