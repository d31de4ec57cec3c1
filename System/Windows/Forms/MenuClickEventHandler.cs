using System;

namespace System.Windows.Forms
{
	// Delegate for Menu event
	public delegate void MenuClickEventHandler(object sender, MenuEventArgs e);
}
