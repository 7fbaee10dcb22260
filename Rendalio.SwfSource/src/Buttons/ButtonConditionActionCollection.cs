/*
 * Typed list of ButtonConditionAction over CollectionBase; DefineButton2 writes the blocks in this
 * order, and the indexer's cast throws if an object of another type was added through the untyped
 * IList.
 */
using System;
using System.Collections;

using Rendalio.SwfSource.Tags.Buttons;

namespace Rendalio.SwfSource.Tags.Buttons
{
	public class ButtonConditionActionCollection : System.Collections.CollectionBase
	{
		public int Add(ButtonConditionAction r)
		{
			return base.List.Add(r);
		}

		public void Insert(int i, Buttons.ButtonConditionAction r)
		{
			base.List.Insert(i, r);
		}

		public void Remove(Buttons.ButtonConditionAction r)
		{
			base.List.Remove(r);
		}

		public int IndexOf(Buttons.ButtonConditionAction r)
		{
			return base.List.IndexOf(r);
		}

		public Buttons.ButtonConditionAction this[int i]
		{
			get { return (Buttons.ButtonConditionAction)base.List[i]; }
			set { base.List[i] = value; }
		}
	}
}
