using System.Collections;

namespace System.Windows.Forms
{
	// Specialized interface of IComparer for comparing TreeListViewItems
	public interface ITreeListViewItemComparer : IComparer
	{
		/// <summary>
		/// Compare itself comes from IComparer and takes untyped objects.
		/// </summary>
		SortOrder SortOrder {get; set;} 
		int Column {get; set;}          
	}
}
