using System;

namespace System.Windows.Forms
{
	// Delegate for Item event
	public delegate void ItemEventHandler(object sender, ItemEventArgs e);
}
