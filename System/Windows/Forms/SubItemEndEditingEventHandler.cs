using System;

namespace System.Windows.Forms
{
	// Delegate for SubItemEndEditing event
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
