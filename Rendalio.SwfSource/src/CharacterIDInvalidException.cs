/*
 * Exception type that only passes an optional message and inner exception on to its base.
 */
using System;

namespace Rendalio.SwfSource.Tags
{
	public class CharacterIDInvalidException : Exception
	{
		public CharacterIDInvalidException()
		{
		}

		public CharacterIDInvalidException(string message) : base(message)
		{
		}

		public CharacterIDInvalidException(string message, Exception ex) : base(message, ex)
		{
		}
	}
}
