using System;

namespace System.Windows.Forms
{
	// Delegate for AfterLabelEdit event
	public delegate void TreeListViewLabelEditEventHandler (object sender, TreeListViewLabelEditEventArgs e);
}
