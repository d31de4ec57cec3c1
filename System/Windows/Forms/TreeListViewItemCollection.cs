using System;
using System.Collections;

namespace System.Windows.Forms
{
	/// <summary>
	/// Children of a TreeListViewItem, or the root rows of a TreeListView. Items keep the order
	/// they are added in: the position of a cycle among the scenario's children is its index in
	/// the per-cycle tables of CommonData.Setting, so SortOrder is kept but reorders nothing.
	/// </summary>
	public class TreeListViewItemCollection : CollectionBase
	{
		private TreeListViewItem _owner;	// null for the root rows
		internal TreeListView listView;		// set for the root rows
		private SortOrder _sortOrder = SortOrder.None;

		internal TreeListViewItemCollection(TreeListViewItem owner)
		{
			_owner = owner;
		}

		internal TreeListViewItemCollection(TreeListView owner)
		{
			listView = owner;
		}

		internal TreeListViewItem Owner
		{
			get { return _owner; }
		}

		public TreeListViewItem this[int index]
		{
			get { return (TreeListViewItem)InnerList[index]; }
		}

		public SortOrder SortOrder
		{
			get { return _sortOrder; }
			set { _sortOrder = value; }
		}

		public int GetIndexOf(TreeListViewItem item)
		{
			return InnerList.IndexOf(item);
		}

		public int Add(TreeListViewItem item)
		{
			Insert(Count, item);
			return Count - 1;
		}

		/// <summary>
		/// Inserts item at position cycle of this collection (a cycle before the selected one).
		/// Its row follows from that position; index is the row of the selected cycle, where it
		/// lands.
		/// </summary>
		public void Add(TreeListViewItem item, int index, int cycle)
		{
			Insert(cycle, item);
		}

		private void Insert(int position, TreeListViewItem item)
		{
			InnerList.Insert(position, item);
			item.Collection = this;
			item.Visual = false;
			// Строка выводится сразу, только если виден развернутый родитель
			bool shown = _owner == null ? listView != null : _owner.Visual && _owner.IsExpanded;
			if (shown)
			{
				int row;
				if (position == 0)
					row = _owner == null ? 0 : _owner.Index + 1;
				else
					row = this[position - 1].LastRow() + 1;
				item.ShowRows(ref row);
			}
		}

		internal void Remove(TreeListViewItem item)
		{
			List.Remove(item);
		}

		protected override void OnRemove(int index, object value)
		{
			TreeListViewItem item = (TreeListViewItem)value;
			item.HideRows();
			item.Collection = null;
		}

		protected override void OnClear()
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].HideRows();
				this[i].Collection = null;
			}
		}
	}
}
