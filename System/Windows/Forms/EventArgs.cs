namespace System.Windows.Forms
{
	/// <summary>
	/// TreeListViewEventArgs class names and events be arguments for
	/// event handler.
	/// </summary>
	public class TreeListViewEventArgs : EventArgs
	{
		/// <summary>
		/// The item and action are set once in the constructor and exposed read-only, so handlers
		/// cannot replace them.
		/// </summary>
		private TreeListViewItem _item;
		private TreeListViewAction _action;

		/// <summary>
		/// TreeListViewItem.
		/// </summary>
		public TreeListViewItem Item
		{
			get {
				return _item;
			}
		}

		/// <summary>
		/// TreeListViewAction.
		/// </summary>
		public TreeListViewAction Action
		{
			get {
				return _action;
			}
		}

		/// <summary>
		/// TreeListViewEventArgs constructor.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="action">Action.</param>
		public TreeListViewEventArgs(TreeListViewItem item, TreeListViewAction action)
		{
			_item     = item;
			_action   = action;
		}
	}


	public class BeforeViewResultEventArgs : EventArgs
	{
		public bool IsScnResult;
		public int id_Res_Scn;
		public int numCycle;
		/// <summary>
		/// The constructor never sets the DataSet, so it stays null until a handler fills it before
		/// the result is viewed.
		/// </summary>
		public System.Data.DataSet ds;

		public BeforeViewResultEventArgs(bool _ScnResult, int _id_Res_Scn, int _numCycle)
		{
			this.IsScnResult = _ScnResult;
			this.id_Res_Scn = _id_Res_Scn;
			this.numCycle = _numCycle;
		}
	
	}

	public class MenuEventArgs : EventArgs
	{
		public bool IsOk;
		public bool IsScn;
		public string Name = "";
		/// <summary>
		/// The ID_Result, ID_Scn and curCycle fields start at -1, which stands apart from any set
		/// value until a handler assigns one.
		/// </summary>
		public int ID_Result = -1;
		public int ID_Scn = -1;
		public int curCycle = -1;
		/// <summary>
		/// The d field is not set here; it stays null unless the sender or a handler assigns it.
		/// </summary>
		public DataStruct.TDataEx d;
		public TreeListViewItem SelectedItem;
		public bool bEndEditing;
		public bool clearCharts;
		public int idx_CurrPos;

		public MenuEventArgs() {}
	}

		public class MaskEventArgs : EventArgs
		{
			public DataStruct.TDataEx d;
			public MaskEventArgs(){}
		}

	public class GenLevelsArgs : EventArgs
	{
		private TreeListViewItem _item;
		/// <summary>
		/// Only the item is fixed at construction; d is public and left for the handler to set.
		/// </summary>
		public DataStruct.TDataEx d;
		
		public TreeListViewItem Item
		{
		get {
			return _item;
			}
		}

		public GenLevelsArgs(TreeListViewItem item) 
		{
			_item = item;
		}
	}	

	/// <summary>
	/// SubItemEventArgs class sub item names and events.
	/// </summary>
	public class SubItemEventArgs : EventArgs {
		private TreeListViewItem _item;
		private int _subItemIndex = -1;
		/// <summary>
		/// Defaults to -1 so the index stays "no sub-item" until the constructor runs; the
		/// constructor always overwrites it.
		/// </summary>
		public int AccessEditing;

		/// <summary>
		/// SubItem construcotr.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="subItem">Selected SubItem.</param>
		public SubItemEventArgs(TreeListViewItem item, int subItem) {
			_subItemIndex = subItem;
			_item         = item;
			// Every instance starts with editing access set to 1; a handler lowers or changes it
			// to alter editing of the sub-item.
			AccessEditing = 1;
		}

		/// <summary>
		/// Selected SubItem index.
		/// </summary>
		public int SubItem {
			get { return _subItemIndex; }
		}

		/// <summary>
		/// Selected Item.
		/// </summary>
		public TreeListViewItem Item {
			get { return _item; }
		}
	}

	/// <summary>
	/// ItemEventArgs class Item names and events.
	/// </summary>
	public class ItemEventArgs : EventArgs {
		private TreeListViewItem _item;

		/// <summary>
		/// Item constructor.
		/// </summary>
		/// <param name="item">Item.</param>
		public ItemEventArgs(TreeListViewItem item) {
			_item = item;
		}
		
		/// <summary>
		/// Selected Item.
		/// </summary>
		public TreeListViewItem Item {
			get { return _item; }
		}
	}
}
