/*
 * The 16 flag bits of DefineFunction2, valued for a most-significant-first 16-bit write: the
 * first byte holds PreloadParent down to PreloadThis, and the second ends with PreloadGlobal.
 */
using System;

namespace Rendalio.SwfSource.Tags.Actions
{
	[Flags]
	public enum DefineFunctionFlags : ushort
	{
		PreloadParent = 0x8000,
		PreloadRoot = 0x4000,
		SuppressSuper = 0x2000,
		PreloadSuper = 0x1000,
		SuppressArguments = 0x0800,
		PreloadArguments = 0x0400,
		SuppressThis = 0x0200,
		PreloadThis = 0x0100,
		PreloadGlobal = 0x0001
	}
}
