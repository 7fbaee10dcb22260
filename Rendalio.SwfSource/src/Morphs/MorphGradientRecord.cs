/*
 * Holds one stop of a morphing gradient: a start and end ratio with a start and end color. Both
 * are read and written in the same fixed order of two ratio bytes followed by two colors.
 * MorphGradientRecordCollection creates these records and calls Read or Write once for each.
 */
using System.Drawing;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Morphs
{
	public class MorphGradientRecord : IBitStreamWriteable, IBitStreamReadable
	{
		private byte			_ratioEnd;
		private Color			_colorStart;
		private byte			_ratioStart;
		private Color			_colorEnd;

		public MorphGradientRecord()
		{
		}

		public MorphGradientRecord(byte ratioStart, Color colorStart, byte ratioEnd, Color colorEnd)
		{
			_ratioEnd = ratioEnd;
			_colorEnd = colorEnd;
			_ratioStart = ratioStart;
			_colorStart = colorStart;
		}

		public byte RatioEnd
		{
			get{return _ratioEnd;}
			set{_ratioEnd =  value;}
		}
		public Color ColorStart
		{
			get{return _colorStart;}
			set{_colorStart =  value;}
		}
		public byte RatioStart
		{
			get{return _ratioStart;}
			set{_ratioStart =  value;}
		}
		public Color ColorEnd
		{
			get{return _colorEnd;}
			set{_colorEnd =  value;}
		}

		public void Write(BitStreamWriter writer)
		{
			// Both ratios come before both colors, and Read expects this exact order, so changing
			// one side breaks round-tripping.
			writer.Write(_ratioStart);
			writer.Write(_ratioEnd);
			SwfUtility.Write(writer, _colorStart, true);
			SwfUtility.Write(writer, _colorEnd, true);
		}

		public void Read(BitStreamReader stream)
		{
			this._ratioStart = stream.ReadByte();
			this._ratioEnd = stream.ReadByte();
			this._colorStart = new Color();
			this._colorEnd = new Color();
			// Both colors always pass true, whatever the enclosing tag is, unlike GradientRecord,
			// which decides from the current tag.
			this._colorStart = SwfUtility.ReadColor(stream, true);
			this._colorEnd = SwfUtility.ReadColor(stream, true);
		}
	}
}
