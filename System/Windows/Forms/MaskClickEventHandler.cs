using System;

namespace System.Windows.Forms
{
	// Delegate for Mask event
	public delegate void MaskClickEventHandler(object sender, MaskEventArgs e);
}
