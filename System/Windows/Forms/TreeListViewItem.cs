using System;
using System.Drawing;

namespace System.Windows.Forms
{
	/// <summary>
	/// A row of the TreeListView: a ListViewItem with child rows. Only the rows whose parents are
	/// all expanded stand in the ListView itself (Visual); the others wait in their parent's Items.
	/// </summary>
	public class TreeListViewItem : ListViewItem
	{
		private TreeListViewItemCollection _items;
		internal TreeListViewItemCollection Collection;	// список, в котором стоит элемент
		private bool _expanded;
		internal string drawnText;						// текст, выведенный при последней прорисовке

		/// <summary>
		/// Caption and Value are the two columns of a result row: the name and the measured value.
		/// While both are null the row shows Text.
		/// </summary>
		public string Caption;
		public string Value;
		public bool Enabled = true;
		/// <summary>
		/// True while the row stands in the ListView. The tree sets it whenever it shows or hides
		/// the row; a value set before the item is added is replaced then.
		/// </summary>
		public bool Visual;
		/// <summary>
		/// Rectangle of the row in the list, as it was last drawn or measured by Set_rcSubItem.
		/// </summary>
		public Rectangle rcItem;

		public TreeListViewItem() : base()
		{
			_items = new TreeListViewItemCollection(this);
		}

		public TreeListViewItem(string text) : base(text)
		{
			_items = new TreeListViewItemCollection(this);
		}

		public TreeListViewItemCollection Items
		{
			get { return _items; }
		}

		public TreeListViewItem Parent
		{
			get { return Collection == null ? null : Collection.Owner; }
		}

		/// <summary>
		/// Depth in the tree: 0 for a root row (the scenario), 1 for its children (the cycles).
		/// </summary>
		public int Level
		{
			get { return Parent == null ? 0 : Parent.Level + 1; }
		}

		public bool IsExpanded
		{
			get { return _expanded; }
		}

		/// <summary>
		/// The tree the item belongs to, found through its root row; null while it is in none.
		/// </summary>
		internal TreeListView TreeListView
		{
			get
			{
				if (Collection == null) return null;
				if (Collection.Owner != null) return Collection.Owner.TreeListView;
				return Collection.listView;
			}
		}

		/// <summary>
		/// Text shown on the row: the Caption and Value columns of a result, or Text.
		/// </summary>
		internal string ShownText
		{
			get
			{
				if (Caption == null && Value == null) return Text;
				return Caption + Value;
			}
		}

		public void Expand()
		{
			if (_expanded) return;
			_expanded = true;
			if (Visual)
			{
				int row = Index + 1;
				for (int i = 0; i < _items.Count; i++)
					_items[i].ShowRows(ref row);
			}
		}

		internal void Collapse()
		{
			if (!_expanded) return;
			_expanded = false;
			for (int i = 0; i < _items.Count; i++)
				_items[i].HideRows();
		}

		/// <summary>
		/// Puts the row and its expanded descendants into the list from the given row on.
		/// </summary>
		internal void ShowRows(ref int row)
		{
			TreeListView tlv = TreeListView;
			if (tlv == null) return;
			tlv.InsertRow(row++, this);
			Visual = true;
			if (_expanded)
			{
				for (int i = 0; i < _items.Count; i++)
					_items[i].ShowRows(ref row);
			}
		}

		/// <summary>
		/// Takes the row and all its descendants out of the list; they stay in the tree.
		/// </summary>
		internal void HideRows()
		{
			if (!Visual) return;
			for (int i = 0; i < _items.Count; i++)
				_items[i].HideRows();
			TreeListView tlv = TreeListView;
			if (tlv != null) tlv.RemoveRow(this);
			Visual = false;
		}

		/// <summary>
		/// Index of the last row shown for this item and its descendants.
		/// </summary>
		internal int LastRow()
		{
			if (_expanded)
			{
				for (int i = _items.Count - 1; i >= 0; i--)
				{
					if (_items[i].Visual) return _items[i].LastRow();
				}
			}
			return Index;
		}

		/// <summary>
		/// Removes the item with its children from the tree.
		/// </summary>
		public override void Remove()
		{
			if (Collection != null)
				Collection.Remove(this);
			else
				base.Remove();
		}

		/// <summary>
		/// Repaints the row at once, e.g. after its colours changed.
		/// </summary>
		public void Redraw()
		{
			TreeListView tlv = TreeListView;
			if (Visual && tlv != null)
			{
				rcItem = Bounds;
				tlv.Invalidate(rcItem);
			}
		}

		/// <summary>
		/// Takes the rectangle of the row again from the list (for instance after a scroll).
		/// </summary>
		public void Set_rcSubItem()
		{
			if (Visual && TreeListView != null)
				rcItem = Bounds;
		}

		/// <summary>
		/// Adds to count the rows shown for item and its descendants.
		/// </summary>
		public void GetCountItemVisual(ref int count, TreeListViewItem item)
		{
			if (item.Visual) count++;
			for (int i = 0; i < item.Items.Count; i++)
				GetCountItemVisual(ref count, item.Items[i]);
		}
	}
}
