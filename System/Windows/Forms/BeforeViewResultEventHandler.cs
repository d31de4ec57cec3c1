using System;

namespace System.Windows.Forms
{
	// Delegate for BeforeViewResult event
	public delegate void BeforeViewResultEventHandler(object sender, BeforeViewResultEventArgs e);
}
