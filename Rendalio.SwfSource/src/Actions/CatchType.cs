/*
 * Where a Try action puts the caught value: in a named variable or in a register.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public enum CatchType
	{
		Variable,
		Register
	}
}
