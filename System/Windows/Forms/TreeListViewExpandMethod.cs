namespace System.Windows.Forms
{
    // Way of expanding sub-items
	public enum TreeListViewExpandMethod
	{
		/// <summary>
		/// IconDbleClick is first, so it is the default value, not None.
		/// </summary>
		IconDbleClick,		
        EntireItemDbleClick, 		
		ItemOnlyDbleClick,	
		None				
	}
}
