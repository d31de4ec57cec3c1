/*
 * Delegate for tree list view events that carry a TreeListViewEventArgs.
 */
namespace System.Windows.Forms
{
	public delegate void TreeListViewEventHandler(object sender, TreeListViewEventArgs e);
}
