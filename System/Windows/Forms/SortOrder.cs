namespace System.Windows.Forms
{
	// Sorting order
	public enum SortOrder
	{
		Ascending  = 0,  // sort ascending
		Descending = 1,  // sort descending
		/// <summary>
		/// None is 2, so default(SortOrder) is Ascending, not None.
		/// </summary>
		None       = 2   // no sorting
	}
}
