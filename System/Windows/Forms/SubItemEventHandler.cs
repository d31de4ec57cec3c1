using System;

namespace System.Windows.Forms
{
	// Delegate for SubItemClicked event
    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
