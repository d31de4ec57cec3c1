namespace System.Windows.Forms
{
	// Options of checkbox types to draw
	public enum CheckBoxesTypes
	{
		/// <summary>
		/// None is the first member, so it is the default value.
		/// </summary>
		None,      // no check boxes
		Simple,    // simple (non-cascaded) check boxes
		Recursive  // recursive (cascaded) check boxes
	}
}
