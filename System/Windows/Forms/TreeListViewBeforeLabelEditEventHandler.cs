using System;

namespace System.Windows.Forms
{
	// Delegate for BeforeLabelEdit event
	public delegate void TreeListViewBeforeLabelEditEventHandler(object sender, TreeListViewBeforeLabelEditEventArgs e);
}
