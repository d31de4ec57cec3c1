namespace System.Windows.Forms
{
    // How the node was [un]expanded/[un]collapsed
	public enum TreeListViewAction
	{
		/// <summary>
		/// ByKeyboard is first, so it is the default value, not Unknown.
		/// </summary>
		ByKeyboard,
		ByMouse,
		Collapse,
		Expand,
		Unknown
	}
}
