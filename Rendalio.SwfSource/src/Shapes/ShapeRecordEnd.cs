/*
 * Ends a shape's records with six zero bits, laid out like a change record with no flags set; Read
 * rejects anything else.
 */
using System;
using Rendalio.SwfSource;

namespace Rendalio.SwfSource.Tags.Shapes
{
	public class ShapeRecordEnd : ShapeRecord
	{
		public override void Write(BitStreamWriter writer)
		{
			writer.WriteBits(0, 6);
		}

		public override void Read(BitStreamReader reader)
		{
			if(reader.ReadBits(6) != 0)
				throw new Exception("Invalid fill data encountered");
		}
	}
}
