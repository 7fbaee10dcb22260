/*
 * Clip event flags in the order of the 32-bit field, first written bit highest.
 */
using System;

namespace Rendalio.SwfSource.Tags.Display
{
	[Flags]
	public enum ClipEvents : uint
	{
		None = 0,
		KeyUp = 0x80000000,
		KeyDown = 0x40000000,
		MouseUp = 0x20000000,
		MouseDown = 0x10000000,
		MouseMove = 0x08000000,
		Unload = 0x04000000,
		EnterFrame = 0x02000000,
		Load = 0x01000000,
		DragOver = 0x00800000,
		RollOut = 0x00400000,
		RollOver = 0x00200000,
		ReleaseOutside = 0x00100000,
		Release = 0x00080000,
		Press = 0x00040000,
		Initialize = 0x00020000,
		Data = 0x00010000,
		Construct = 0x00000400,
		KeyPress = 0x00000200,
		DragOut = 0x00000100
	}
}
