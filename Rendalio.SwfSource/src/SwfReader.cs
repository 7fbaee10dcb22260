/*
 * Parses a SWF movie into tag objects and reports each one through events. ReadHeader reads the
 * uncompressed start of the header, inflates the rest when the signature starts with 'C', finishes
 * the header and raises HeaderRead. Read then loops over tag records, maps each record code to a
 * registered TagBase type and raises TagRead for each tag. State that later tags need is passed
 * through the reader's Context, which is copied into each tag's own reader and copied back after
 * that tag is parsed.
 */
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

using Rendalio.SwfSource.Tags.Control;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Fonts;
using Rendalio.SwfSource.Tags.Sounds;
using Rendalio.SwfSource.Tags.Bitmaps;
using Rendalio.SwfSource.Tags.Shapes;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Buttons;
using Rendalio.SwfSource.Tags.Morphs;
using Rendalio.SwfSource.Tags.Video;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// Summary description for SwfHeaderReadEventArgs.
	/// </summary>
	public class SwfHeaderReadEventArgs
	{
		private SwfHeader _header;
		/// <summary>
		/// Holds the header after both ReadBegin and ReadEnd have filled it, so frame size, rate
		/// and count are already set.
		/// </summary>
		public SwfHeader Header
		{
			set { _header = value; }
			get { return _header; }
		}
	}

	/// <summary>
	/// Summary description for TagReadEvent.
	/// </summary>
	public class TagReadEventArgs
	{
		private TagBase _tag;
		public TagBase Tag
		{
			set { _tag = value; }
			get { return _tag; }
		}

		/// <summary>
		/// Taken from the record header's length field, so it counts the tag body only, not the 2
		/// or 6 record header bytes.
		/// </summary>
		private uint _length;
		/// <summary>
		/// The final length of the tag object.
		/// </summary>
		public uint Length
		{
			set { _length = value; }
			get { return _length; }
		}
	}

	/// <summary>
	/// Summary description for SwfReader.
	/// </summary>
	public class SwfReader
    {
        private event SwfHeaderReadEvent _headerRead;
        private event TagReadEventHandler _tagRead;
		/// <summary>
		/// Maps a boxed ushort record code to a TagBase type; lookups also use a ushort, so the
		/// boxed keys compare equal.
		/// </summary>
		private Hashtable _typeMap = new Hashtable();

		public SwfReader()
		{
			RegisterTag(0, typeof(End));
			RegisterTag(1, typeof(ShowFrame));
			RegisterTag(4, typeof(PlaceObject));
			RegisterTag(5, typeof(RemoveObject));
			RegisterTag(26, typeof(PlaceObject2));
			RegisterTag(28, typeof(RemoveObject2));				
			RegisterTag(12, typeof(DoAction));
			RegisterTag(59, typeof(DoActionInit));
			RegisterTag(10, typeof(DefineFont));
			RegisterTag(48, typeof(DefineFont2));
			RegisterTag(14, typeof(DefineSound));
			RegisterTag(15, typeof(StartSound));
			RegisterTag(18, typeof(SoundStreamHead));
			RegisterTag(19, typeof(SoundStreamBlock));
			RegisterTag(45, typeof(SoundStreamHead2));
			RegisterTag(24, typeof(Protect));
			RegisterTag(43, typeof(LabelFrame));
			RegisterTag(56, typeof(ExportAssets));
			RegisterTag(57, typeof(ImportAssets));
			RegisterTag(9, typeof(SetBackgroundColor));
			RegisterTag(20, typeof(DefineBitsLossless));
			RegisterTag(36, typeof(DefineBitsLossless2));
			RegisterTag(21, typeof(DefineBitsJpeg2));
			RegisterTag(35, typeof(DefineBitsJpeg3));
			RegisterTag(2, typeof(DefineShape));
			RegisterTag(22, typeof(DefineShape2));
			RegisterTag(32, typeof(DefineShape3));
			RegisterTag(Codes.DefineSprite, typeof(DefineSprite));
			RegisterTag(Codes.DefineMovie, typeof(DefineMovie));
			RegisterTag(7, typeof(DefineButton));
			RegisterTag(34, typeof(DefineButton2));
			RegisterTag(11, typeof(DefineText));
			RegisterTag(33, typeof(DefineText2));
			RegisterTag(37, typeof(DefineEditText));
			RegisterTag(13, typeof(DefineFontInfo));
			RegisterTag(62, typeof(DefineFontInfo2));
            RegisterTag(60, typeof(DefineVideoStream));
            RegisterTag(61, typeof(VideoFrame));
			RegisterTag(46, typeof(DefineMorphShape));
		}

		public void RegisterTag(ushort code, Type tagType)
		{
			// Hashtable.Add throws ArgumentException when the code is already mapped, so a second
			// registration cannot replace a built-in one.
			_typeMap.Add(code, tagType);
		}

		public void Read(BitStreamReader reader)
		{
			Read(reader, false);
		}

	    public BitStreamReader ReadHeader(BitStreamReader reader)
	    {
		    SwfHeader header = new SwfHeader();
		    header.ReadBegin(reader);

		    // Only the first signature byte is checked; any other value is read as an uncompressed
		    // movie.
		    if (header.Signature[0] == 'C')
		    {
			    // Inflate using SharpZipLib
			    InflaterInputStream iis = new InflaterInputStream(reader.Stream);

			    byte[] buffer = new byte[1024];
			    MemoryStream ms = new MemoryStream();

                // The file length covers the 8 uncompressed header bytes already read.
                long remaining = Math.Max(0L, (long)header.FileLength - 8);

                // Inflates in chunks of at most 1024 bytes until nothing remains or the inflater
                // returns no bytes; for FileLength 3000, 2992 bytes come in reads of 1024, 1024
                // and 944.
                while (remaining > 0)
                {
                    int bytesRead = iis.Read(buffer, 0, (int)Math.Min((long)buffer.Length, remaining));

                    if (bytesRead == 0)
                        break;

                    ms.Write(buffer, 0, bytesRead);
                    remaining -= bytesRead;
                }

                // Rewinds so the new reader starts at the frame-size rectangle that follows the 8
                // header bytes already read.
                ms.Position = 0;
			    reader = new BitStreamReader(ms);
		    }

		    // When the movie is compressed, this reads from the inflated stream, because the
		    // rectangle, rate and count are inside the compressed part.
		    header.ReadEnd(reader);

		    SwfHeaderReadEventArgs args = new SwfHeaderReadEventArgs();
		    args.Header = header;

		    if (_headerRead != null)
			    _headerRead(this, args);

		    // Callers must keep reading tags from this returned reader, which can differ from the
		    // one that was passed in.
		    return reader;
	    }

		public void Read(BitStreamReader reader, bool skipHeader)
		{
			// A compressed movie goes on in the inflated stream that ReadHeader returns.
			if (!skipHeader) reader = ReadHeader(reader);

            MemoryStream headerStream;

            byte[] headerData = new byte[2];

            TagBase tag;
			
			// Each pass reads one record: a 16-bit code-and-length word, an optional 32-bit
			// length, then the body.
			do
			{
                            // Total tag length
                            headerStream = new MemoryStream();

                            headerData = new byte[2];

                            // Read the 2 byte word containing code & length.
                            headerData[1] = reader.ReadByte();
                            headerData[0] = reader.ReadByte();

                            // The raw header bytes go into headerStream first, so the tag's own
                            // reader starts at the record header and not at the body.
                            headerStream.WriteByte(headerData[1]);
                            headerStream.WriteByte(headerData[0]);

                            ushort header = (ushort)BitOps.FromByteArray(headerData);

                            // The top 10 bits are the tag code and the low 6 bits are the body
                            // length; the word 0x0040 gives code 1 (ShowFrame) and length 0.
                            ushort code = (ushort)(header >> 6);
                            uint length = (uint)(header & 0x03f);

                            // Long header
                            if (length == 0x03f)
                            {
                                    // A short length of 0x3F means the real body length follows as
                                    // a 32-bit value, which makes the record header 6 bytes long.
                                    headerData = new byte[4];

                                    headerData[3] = reader.ReadByte();
                                    headerData[2] = reader.ReadByte();
                                    headerData[1] = reader.ReadByte();
                                    headerData[0] = reader.ReadByte();

                                    length = (uint)BitOps.FromByteArray(headerData);

                                    headerStream.WriteByte(headerData[3]);
                                    headerStream.WriteByte(headerData[2]);
                                    headerStream.WriteByte(headerData[1]);
                                    headerStream.WriteByte(headerData[0]);
                            }


                            reader.Align();

                            // Rejects a length larger than the data left in the stream before the
                            // body buffer is allocated.
                            long available = reader.Stream.Length - reader.Stream.Position;
                            if (length > available)
                                throw new EndOfStreamException("Tag length exceeds the remaining data");

                            byte[] data = new byte[length];
                            reader.Stream.Read(data, 0, (int)length);

                            headerStream.Write(data, 0, data.Length);
                            headerStream.Position = 0;

                            BitStreamReader tagReader = new BitStreamReader(headerStream);

                            // Just copy the current context to the
                            // new reader context.
                            reader.CopyContext(tagReader);

                            // A code with no registered type becomes an UnknownTag, so its body is
                            // still consumed and reported.
                            if (_typeMap[code] == null)
                            {
                                    tag = new UnknownTag();
                            } 
                            else if((Type)_typeMap[code] == typeof(SoundStreamBlock))
                            {
                                    // Stream blocks are created by the SoundStreamHead stored
                                    // under the context key soundStream, so a head must have been
                                    // read earlier.
                                    SoundStreamHead head = (SoundStreamHead)reader.Context["soundStream"];
                                    tag = head.CreateStreamBlock();
                            }
                            else
                            {
                                tag = (TagBase)Activator.CreateInstance((Type)_typeMap[code]);
                            }

                            // The tag parses from its own reader, so how much it reads does not
                            // move the main reader, which has already passed the whole body.
                            tag.Read(tagReader);

                            // restore data context from the tagReader
                            tagReader.CopyContext(reader);

                            TagReadEventArgs args = new TagReadEventArgs();
                            args.Tag = tag;
                            args.Length = length;

                            if (_tagRead != null)
                                    _tagRead(this, args);

			} while (reader.Stream.Position != reader.Stream.Length && !((tag as End) is End));
		}

        /// <summary>
        /// Explicit add and remove accessors send subscriptions to the private backing delegates.
        /// </summary>
        public event SwfHeaderReadEvent HeaderRead
        {
            add { _headerRead += value; }
            remove { _headerRead -= value; }
        }

        public event TagReadEventHandler TagRead
        {
            add { _tagRead += value; }
            remove { _tagRead -= value; }
        }
    }
}
