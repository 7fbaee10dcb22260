/*
 * Base of every SWF tag. A tag is written as its record header (code and length, in the short form
 * when the length is under 63 bytes, else in the long form) followed by its content. With
 * AutoCalcLength the content is first written to a buffer and its size is the length; otherwise
 * the Length property gives it. Reading takes the header, keeps its length, then reads the content.
 */
using System;
using System.Collections;
using System.IO;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// Base class of all SWF tags.
	/// </summary>
	public abstract class TagBase : IBitStreamWriteable, IBitStreamReadable
	{
		private ushort _code;
		private uint _length;
		private bool _autoCalcLength;

		protected TagBase(ushort code)
		{
			_code = code;
		}

		protected TagBase(ushort code, uint length)
		{
			_code = code;
			_length = length;
		}

		/// <summary>
		/// The tag code of the record header.
		/// </summary>
		public ushort Code
		{
			get { return _code; }
		}

		/// <summary>
		/// The length of the content in bytes: the fixed length, or the one read from the header.
		/// </summary>
		public virtual uint Length
		{
			get { return _length; }
		}

		/// <summary>
		/// When set, Write measures the content by writing it to a buffer first.
		/// </summary>
		public bool AutoCalcLength
		{
			get { return _autoCalcLength; }
			set { _autoCalcLength = value; }
		}

		public void Write(BitStreamWriter writer)
		{
			writer.Context["tag"] = this;

			if(_autoCalcLength)
			{
				MemoryStream buffer = new MemoryStream();
				BitStreamWriter content = new BitStreamWriter(buffer);
				writer.CopyContext(content);
				content.Context["tag"] = this;
				WriteContent(content);
				content.Flush();

				WriteHeader(writer, (uint)buffer.Length);
				writer.Stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
			}
			else
			{
				WriteHeader(writer, this.Length);
				WriteContent(writer);
				writer.Flush();
			}
		}

		private void WriteHeader(BitStreamWriter writer, uint length)
		{
			writer.Align();
			if(length < 0x3f)
			{
				writer.Write((ushort)((_code << 6) | length));
			}
			else
			{
				writer.Write((ushort)((_code << 6) | 0x3f));
				writer.Write(length);
			}
			writer.Flush();
		}

		public void Read(BitStreamReader reader)
		{
			ushort header = reader.ReadWord();
			_code = (ushort)(header >> 6);
			_length = (uint)(header & 0x3f);
			if(_length == 0x3f)
				_length = reader.ReadDWord();

			reader.Context["tag"] = this;
			ReadContent(reader);

			// Characters are kept by ID, so tags read later can refer to them.
			if(this is ICharacter)
			{
				IDictionary characters = reader.Context["characters"] as IDictionary;
				if(characters == null)
					reader.Context["characters"] = characters = new Hashtable();
				characters[((ICharacter)this).CharacterID] = this;
			}
		}

		protected virtual void WriteContent(BitStreamWriter stream)
		{
		}

		protected virtual void ReadContent(BitStreamReader stream)
		{
		}
	}

	/// <summary>
	/// Tag codes that are named where the classes use them.
	/// </summary>
	public class Codes
	{
		public const ushort DefineMovie = 38;
		public const ushort DefineSprite = 39;
	}
}
