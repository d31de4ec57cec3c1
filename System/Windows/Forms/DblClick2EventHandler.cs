using System;

namespace System.Windows.Forms
{
	// Delegate for DblClick event
    public delegate void DblClickEventHandler(object sender, SubItemEventArgs e);
}
