/*
 * Typed list of Asset over CollectionBase; assets are written in this order, and Contains compares
 * by reference since Asset does not override Equals.
 */
using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags.Control
{
	public class AssetCollection : System.Collections.CollectionBase
	{
		public int Add(Asset a)
		{
			return base.List.Add(a);
		}
		
		public void Remove(Asset a)
		{
			base.List.Remove(a);
		}
		
		public void Insert(int i, Asset a)
		{
			base.List.Insert(i, a);
		}
		
		public Asset this[int i]
		{
			get { return (Asset)base.List[i]; }
			set { base.List[i] = value; }
		}

		public bool Contains(Asset a)
		{
			return base.List.Contains(a);
		}
	}
}
