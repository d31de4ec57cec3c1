using System;

namespace System.Windows.Forms
{
	// Delegate for BeforeCollapse and BeforeExpand events
	public delegate void TreeListViewCancelEventHandler(object sender, TreeListViewCancelEventArgs e);
}
