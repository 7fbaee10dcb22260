/*
 * Parses page-range text such as "1-3,5" into inclusive Range objects held in a typed collection,
 * and answers whether a number falls inside any of them.
 */
using System;
using System.Collections;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for Range.
	/// </summary>
	public class Range
	{
		public int Start;
		public int End;
		public bool IsInRange(int i)
		{
			return(Start <= i && End >= i);
		}
		public static Range Parse(string s)
		{
			Range r = new Range();
			// A hyphen splits the text into start and end, so "2-6" covers 2 through 6; text
			// without one, such as "5", sets both ends to 5.
			if(s.IndexOf("-") != -1)
			{
				string[] ints = s.Split('-');
				r.Start = Convert.ToInt32(ints[0]);
				r.End = Convert.ToInt32(ints[1]);
			}
			else
				r.Start = r.End = Convert.ToInt32(s);
			return r;
		}
	}
	public class RangeCollection : CollectionBase
	{
		public int Add(Range r)
		{
			return List.Add(r);
		}
		public void Insert(int i, Range r)
		{
			List.Insert(i, r);
		}
		public void Remove(Range r)
		{
			List.Remove(r);
		}
		public Range this[int i]
		{
			get{return (Range)List[i];}
			set{List[i] = value;}
		}
		public bool Contains(Range r)
		{
			return List.Contains(r);
		}

		/// <summary>
		/// Stops at the first range that matches; an empty collection returns false.
		/// </summary>
		public bool IsInRange(int i)
		{
			foreach(Range r in List)
				if(r.IsInRange(i))
					return true;
			return false;
		}

		public void ParseAndAdd(string ranges)
		{
			// Commas separate the ranges, and Convert.ToInt32 accepts surrounding spaces, so "1-2,
			// 4" gives two ranges.
			string[] rs = ranges.Split(',');
			foreach(string s in rs)
				List.Add(Range.Parse(s));
		}
	}
}
