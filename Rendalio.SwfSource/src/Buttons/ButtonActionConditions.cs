/*
 * The state transitions of a DefineButton2 condition action.
 */
using System;

namespace Rendalio.SwfSource.Tags.Buttons
{
	[Flags]
	public enum ButtonActionConditions
	{
		IdleToOverUp = 0x01,
		OverUpToIdle = 0x02,
		OverUpToOverDown = 0x04,
		OverDownToOverUp = 0x08,
		OutDownToOverDown = 0x20,
		OutDownToIdle = 0x40,
		IdleToOverDown = 0x80,
		OverDownToIdle = 0x100,
		OverOutToOutDown = 0x10
	}
}
