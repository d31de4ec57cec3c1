using System.ComponentModel;

namespace System.Windows.Forms
{
	/// <summary>
	/// SubItemEndEditingEventArgs: the row whose value was edited. Cancel when the edit was
	/// dropped (the value is unchanged); IsChanged when the new value differs from the old.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		public bool Cancel;
		public bool IsChanged;

		public SubItemEndEditingEventArgs(TreeListViewItem item, int subItem) : base(item, subItem)
		{
		}
	}

	/// <summary>
	/// Arguments of the label-edit and expand/collapse delegates, which no event of the tree
	/// raises.
	/// </summary>
	public class TreeListViewBeforeLabelEditEventArgs : CancelEventArgs
	{
	}

	public class TreeListViewLabelEditEventArgs : CancelEventArgs
	{
	}

	public class TreeListViewCancelEventArgs : CancelEventArgs
	{
	}
}
