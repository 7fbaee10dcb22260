/*
 * Typed list of Animation objects over CollectionBase; each method forwards to the inner list,
 * which keeps insertion order and allows duplicates.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Collections;

	public class AnimationCollection : CollectionBase
	{
		public int Add(Animation a)
		{
			return this.List.Add(a);
		}

		public void Remove(Animation a)
		{
			this.List.Remove(a);
		}

		public void Insert(int i, Animation a)
		{
			this.List.Insert(i, a);
		}

		public bool Contains(Animation a)
		{
			return this.List.Contains(a);
		}

		public int IndexOf(Animation a)
		{
			return this.List.IndexOf(a);
		}
	}
}
