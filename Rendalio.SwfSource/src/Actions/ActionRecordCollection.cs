/*
 * Typed list of action records built on CollectionBase that keeps their order. The indexer casts
 * each stored entry back to ActionRecord, and an out-of-range index throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for ActionRecordCollection.
	/// </summary>
	public class ActionRecordCollection : CollectionBase
	{
		public int Add(ActionRecord r)
		{
			return this.List.Add(r);
		}
		public void Insert(int i, ActionRecord r)
		{
			this.List.Insert(i, r);
		}
		public void Remove(ActionRecord r)
		{
			this.List.Remove(r);
		}
		public int IndexOf(ActionRecord r)
		{
			return this.List.IndexOf(r);
		}

		public ActionRecord this[int i]
		{
			get { return (ActionRecord)this.List[i]; }
			set { this.List[i] = value; }
		}
	}
}
