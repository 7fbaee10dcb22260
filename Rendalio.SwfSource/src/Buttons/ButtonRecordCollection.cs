/*
 * Typed list of ButtonRecord over CollectionBase; DefineButton and DefineButton2 write records in
 * this order, and the indexer's cast throws if another type was added through the untyped IList.
 */
using System;
using System.Collections;

using Rendalio.SwfSource.Tags.Buttons;

namespace Rendalio.SwfSource.Tags.Buttons
{
	public class ButtonRecordCollection : System.Collections.CollectionBase
	{
		public int Add(ButtonRecord r)
		{
			return base.List.Add(r);
		}

		public void Insert(int i, Buttons.ButtonRecord r)
		{
			base.List.Insert(i, r);
		}

		public void Remove(Buttons.ButtonRecord r)
		{
			base.List.Remove(r);
		}

		public int IndexOf(Buttons.ButtonRecord r)
		{
			return base.List.IndexOf(r);
		}

		public Buttons.ButtonRecord this[int i]
		{
			get { return (Buttons.ButtonRecord)base.List[i]; }
			set { base.List[i] = value; }
		}
	}
}
