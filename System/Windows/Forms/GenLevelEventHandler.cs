using System;

namespace System.Windows.Forms
{
	// Delegate for GenLevels event
	public delegate void GenLevelsClickEventHandler(object sender, GenLevelsArgs e);
}
