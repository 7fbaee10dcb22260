using System;
using System.Collections;

namespace Rendalio.SwfSource.Tags
{
	/// <summary>
	/// A collection of SWF tags.
	/// </summary>
	public class TagCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Add a tag to the collection.
		/// </summary>
		public int Add(TagBase item)
		{
			return List.Add(item);
		}

		/// <summary>
		/// Remove a tag from the collection.
		/// </summary>
		/// <param name="item"></param>
		public void Remove(TagBase item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Insert a tag into the collection.
		/// </summary>
		/// <param name="item"></param>
		public void Insert(int i, TagBase item)
		{
			List.Insert(i, item);
		}

		/// <summary>
		/// Gets the TagBase derived tag at the specified index within the 
		/// collection.
		/// </summary>
		public TagBase this[int i]
		{
			get{ return (TagBase)List[i]; }
			set{ List[i] = value; }
		}

		/// <summary>
		/// Determines whether the collection contains a specific tag.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(TagBase item)
		{
			return List.Contains(item);
		}

		/// <summary>
		/// Searches the collection for an object and returns the zero-based
		/// index of the first occurrence within the entire collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int IndexOf(TagBase item)
		{
			return List.IndexOf(item);
		}
	}
}
