namespace System.Windows.Forms
{
	// Part of item rectangle to consider
	public enum TreeListViewItemBoundsPortion
	{
		/// <summary>
		/// Entire is first, so zero-initialized values mean Entire.
		/// </summary>
		Entire,	        
		Icon,	        
		Label,	        
		ItemOnly,       
		PlusMinus	    
	}
}
