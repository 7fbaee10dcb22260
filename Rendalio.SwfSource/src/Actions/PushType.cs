/*
 * The type byte ahead of each value in a Push action. Where the code uses several names for one
 * type, they carry the same value.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public enum PushType : byte
	{
		StringLiteral = 0,
		String = StringLiteral,
		Str = StringLiteral,
		FloatingPointLiteral = 1,
		Null = 2,
		Undefined = 3,
		Register = 4,
		Boolean = 5,
		Byte = Boolean,
		Double = 6,
		Integer = 7,
		Int = Integer,
		IntLiteral = Integer,
		// Every Push under this name carries a 32-bit integer, which the player reads as one only
		// under the integer type.
		Float = Integer,
		Constant8 = 8,
		Constant16 = 9
	}
}
