/*
 * Maps each animated target object to its AnimationCollection. Reading the indexer creates an
 * empty collection for an unseen key, so even a lookup adds that key to Keys, while Remove drops a
 * key once its last animation is gone.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System.Collections;

	public class AnimationTable : DictionaryBase
	{
		private void EnsureList(object o)
		{
			if (Dictionary[o] == null)
				Dictionary[o] = new AnimationCollection();
		}

		public void Insert(object o, Animation a)
		{
			this[o].Add(a);
		}

		public void Remove(object o, Animation a)
		{
			this[o].Remove(a);
			if (this[o].Count == 0)
				this.Dictionary.Remove(o);
		}

		public AnimationCollection this[object o]
		{
			get
			{
				EnsureList(o); 
				return ((AnimationCollection)Dictionary[o]);
			}
		}

		public ICollection Keys
		{
			get
			{
				return Dictionary.Keys;
			}
		}
	}
}
