/*
 * Exposes a settable 16-bit CharacterID for tags that create character objects.
 */
using System;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// Charaters are Actions.Tags that generate character objects. These character objects
	/// are referenced my the Actions.Tags.Place command via their CharacterID.
	/// </summary>
	public interface ICharacter
	{
		UInt16 CharacterID
		{
			get;
			set;
		}

	}
}
