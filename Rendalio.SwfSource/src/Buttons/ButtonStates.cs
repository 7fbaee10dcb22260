/*
 * The states a button record shows in; Hit is another name of HitTest.
 */
using System;

namespace Rendalio.SwfSource.Tags.Buttons
{
	[Flags]
	public enum ButtonStates
	{
		Up = 1,
		Over = 2,
		Down = 4,
		HitTest = 8,
		Hit = HitTest
	}
}
