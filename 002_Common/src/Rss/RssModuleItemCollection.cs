/*
 * A typed list of RssModuleItem on top of CollectionBase, whose methods cast and forward to the
 * inner List. It also keeps a separate record of item hash codes that the collection is bound to.
 */
namespace Rss
{
	using System;
	using System.Collections;

	/// <summary>
	///		How wonderful, a specialized collection of modules.
	/// </summary>
	public class RssModuleItemCollection : CollectionBase
	{
		public RssModuleItem this[int index]
		{
			// The cast throws InvalidCastException if another type was added through the untyped
			// IList interface.
			get	{ return (RssModuleItem)this.List[index]; }
			set	{ this.List[index] = value; }
		}

		public int Add(RssModuleItem rssModuleItem)
		{
			return this.List.Add(rssModuleItem);
		}

		public bool Contains(RssModuleItem rssModuleItem)
		{
			return this.List.Contains(rssModuleItem);
		}

		public void CopyTo(RssModuleItem[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		public int IndexOf(RssModuleItem rssModuleItem)
		{
			return this.List.IndexOf(rssModuleItem);
		}

		public void Insert(int index, RssModuleItem rssModuleItem)
		{
			this.List.Insert(index, rssModuleItem);
		}

		public void Remove(RssModuleItem rssModuleItem)
		{
			this.List.Remove( rssModuleItem );
		}
		/// <summary>
		/// Codes are stored boxed, and duplicates are kept. Contains compares by value, so
		/// IsBoundTo is true for any code passed earlier to BindTo.
		/// </summary>
		ArrayList _alBindTo = new ArrayList();
		public void BindTo(int itemHashCode)
		{
			_alBindTo.Add(itemHashCode);
		}
		public bool IsBoundTo(int itemHashCode)
		{
			return _alBindTo.Contains(itemHashCode);
		}
	}
}
