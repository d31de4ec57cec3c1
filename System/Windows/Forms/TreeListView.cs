using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using CommonData;
using DataStruct;
using NewPocketControls;

namespace System.Windows.Forms
{
	/// <summary>
	/// ListView that shows a tree of TreeListViewItem rows, each with a TDataEx in its Tag. A row
	/// is edited in place with the editor its TDataEx names (TypeEditor); the scenario and
	/// template rows (TYPE_EDTLIST) open a menu of the database dialogs instead. As on the
	/// Compact Framework, SelectedItems holds the indices of the selected rows.
	/// </summary>
	public class TreeListView : ListView
	{
		private TreeListViewItemCollection _items;
		/// <summary>
		/// Graphics of the list, for measuring text in its font.
		/// </summary>
		public Graphics gr;
		public bool ShowPlusMinus;
		/// <summary>
		/// Id of the scenario result saved last (TABLE_RES_SCN); ViewResultsSeans lists its
		/// cycles.
		/// </summary>
		public int LastIdResScn = -1;
		/// <summary>
		/// Rows of the running cycle whose values change during measurement: the timer repaints
		/// those whose text changed since they were drawn (the cycle row itself, and the other
		/// rows with all their children).
		/// </summary>
		public TreeListViewItem CycleItemsUpdate;
		public TreeListViewItem ResSignalItemsUpdate;
		public TreeListViewItem ResultItemsUpdate;
		public ArrayList ResCycleParamItemsUpdate;

		public event SubItemEventHandler SubItemBeginEditing;
		public event SubItemEndEditingEventHandler SubItemEndEditing;
		public event SubItemEventHandler DblClicked;
		public event ItemEventHandler ItemSelected;
		public event MenuClickEventHandler MenuOpenClicked;
		public event MenuClickEventHandler MenuSaveAsClicked;
		public event MenuClickEventHandler MenuOpenCfgClicked;
		public event MenuClickEventHandler MenuSaveCfgAsClicked;
		public event MenuClickEventHandler MenuOpenResultClicked;
		public event BeforeViewResultEventHandler BeforeViewResult;
		public event MaskClickEventHandler MaskOpenChangeClicked;
		public event GenLevelsClickEventHandler GenLevelsChangeClicked;

		private Control editor;				// открытый редактор значения
		private TreeListViewItem editItem;	// строка, значение которой редактируется
		private object editOldVal;			// значение строки до редактирования
		private TreeListViewItem downItem;	// строка под стилусом, выделенная еще до нажатия
		private TreeListViewItem selItem;	// строка последнего ItemSelected
		private TreeListViewItem menuItem;	// строка, для которой открыто меню
		private Timer timerUpdate;
		private StringFormat fmtText;

		public TreeListView(Control parent, Size size, Point location)
		{
			_items = new TreeListViewItemCollection(this);
			View = View.Details;
			OwnerDraw = true;
			FullRowSelect = true;
			MultiSelect = false;
			Parent = parent;
			Bounds = new Rectangle(location, size);
			gr = CreateGraphics();

			fmtText = new StringFormat(StringFormatFlags.NoWrap);
			fmtText.LineAlignment = StringAlignment.Center;
			fmtText.Trimming = StringTrimming.EllipsisCharacter;

			timerUpdate = new Timer();
			timerUpdate.Interval = 500;
			timerUpdate.Tick += new EventHandler(timerUpdate_Tick);
			timerUpdate.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				timerUpdate.Dispose();
				gr.Dispose();
			}
			base.Dispose(disposing);
		}

		public new TreeListViewItemCollection Items
		{
			get { return _items; }
		}

		public new SelectedIndexCollection SelectedItems
		{
			get { return base.SelectedIndices; }
		}

		public TreeListViewItem GetTreeListViewItemFromIndex(int index)
		{
			return (TreeListViewItem)base.Items[index];
		}

		/// <summary>
		/// First item below parent (depth first) whose TDataEx has the id, or null.
		/// </summary>
		public TreeListViewItem GetItem(TreeListViewItem parent, int id)
		{
			for (int i = 0; i < parent.Items.Count; i++)
			{
				TreeListViewItem item = parent.Items[i];
				if (((TDataEx)item.Tag).id_Param == id) return item;
				item = GetItem(item, id);
				if (item != null) return item;
			}
			return null;
		}

		/// <summary>
		/// Norm rows share the id of their measurement parameter and differ in id_Norm (type).
		/// </summary>
		public TreeListViewItem GetItem(TreeListViewItem parent, int id, int type)
		{
			for (int i = 0; i < parent.Items.Count; i++)
			{
				TreeListViewItem item = parent.Items[i];
				TDataEx d = (TDataEx)item.Tag;
				if (d.id_Param == id && d.id_Norm == type) return item;
				item = GetItem(item, id, type);
				if (item != null) return item;
			}
			return null;
		}

		public void Update_rcSubItems(TreeListViewItem item)
		{
			// Form1 passes the running signal's result row, null when the signal has none
			if (item == null) return;
			for (int i = 0; i < item.Items.Count; i++)
				item.Items[i].Set_rcSubItem();
		}

		internal void InsertRow(int row, TreeListViewItem item)
		{
			base.Items.Insert(row, item);
		}

		internal void RemoveRow(TreeListViewItem item)
		{
			base.Items.Remove(item);
		}

		#region Прорисовка
		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			TreeListViewItem item = (TreeListViewItem)e.Item;
			Rectangle rc = e.Bounds;
			item.rcItem = rc;
			item.drawnText = item.ShownText;

			Color back = item.Selected ? SystemColors.Highlight : item.BackColor;
			Color fore = item.Selected ? SystemColors.HighlightText : item.ForeColor;
			if (!item.Enabled) fore = SystemColors.GrayText;
			using (SolidBrush b = new SolidBrush(back))
				e.Graphics.FillRectangle(b, rc);

			// Отступ уровня и квадрат "+"/"-" шириной в высоту строки
			int x = rc.X + item.Level * rc.Height;
			if (ShowPlusMinus && item.Items.Count > 0)
			{
				int s = rc.Height / 2;
				Rectangle box = new Rectangle(x + (rc.Height - s) / 2, rc.Y + (rc.Height - s) / 2, s, s);
				e.Graphics.FillRectangle(Brushes.White, box);
				e.Graphics.DrawRectangle(Pens.Gray, box);
				int my = box.Y + s / 2;
				e.Graphics.DrawLine(Pens.Black, box.X + 2, my, box.Right - 2, my);
				if (!item.IsExpanded)
				{
					int mx = box.X + s / 2;
					e.Graphics.DrawLine(Pens.Black, mx, box.Y + 2, mx, box.Bottom - 2);
				}
			}
			x += rc.Height;
			using (SolidBrush f = new SolidBrush(fore))
				e.Graphics.DrawString(item.drawnText, Font, f, new RectangleF(x, rc.Y, rc.Right - x, rc.Height), fmtText);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			// строка целиком выводится в OnDrawItem
		}

		private void timerUpdate_Tick(object sender, EventArgs e)
		{
			RedrawChanged(CycleItemsUpdate, false);
			RedrawChanged(ResultItemsUpdate, true);
			RedrawChanged(ResSignalItemsUpdate, true);
			if (ResCycleParamItemsUpdate != null)
			{
				for (int i = 0; i < ResCycleParamItemsUpdate.Count; i++)
					RedrawChanged((TreeListViewItem)ResCycleParamItemsUpdate[i], true);
			}
		}

		private void RedrawChanged(TreeListViewItem item, bool children)
		{
			if (item == null || !item.Visual) return;
			if (item.drawnText != item.ShownText) item.Redraw();
			if (!children) return;
			for (int i = 0; i < item.Items.Count; i++)
				RedrawChanged(item.Items[i], true);
		}
		#endregion

		#region Стилус и клавиши
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Выделение меняется после этого вызова: здесь видно, была ли строка уже выделена
			downItem = null;
			TreeListViewItem item = (TreeListViewItem)GetItemAt(e.X, e.Y);
			if (item != null && e.Button == MouseButtons.Left)
			{
				Rectangle rc = item.Bounds;
				int x = rc.X + item.Level * rc.Height;
				if (ShowPlusMinus && item.Items.Count > 0 && e.X >= x && e.X < x + rc.Height)
				{
					if (item.IsExpanded)
						item.Collapse();
					else
						item.Expand();
					Invalidate();
				}
				else if (item.Selected)
				{
					downItem = item;
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// A tap on the row that is already selected starts editing its value.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			TreeListViewItem item = downItem;
			downItem = null;
			if (item != null && item == GetItemAt(e.X, e.Y))
				BeginEditing(item);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && base.SelectedIndices.Count > 0)
				BeginEditing(GetTreeListViewItemFromIndex(base.SelectedIndices[0]));
			base.OnKeyDown(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (base.SelectedIndices.Count > 0 && DblClicked != null)
				DblClicked(this, new SubItemEventArgs(GetTreeListViewItemFromIndex(base.SelectedIndices[0]), 0));
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (base.SelectedIndices.Count == 0) return;
			TreeListViewItem item = GetTreeListViewItemFromIndex(base.SelectedIndices[0]);
			if (item == selItem) return;
			selItem = item;
			if (ItemSelected != null) ItemSelected(this, new ItemEventArgs(item));
		}
		#endregion

		#region Редактирование значения
		private static bool IsList(EditorsTypes t)
		{
			return t == EditorsTypes.ComboBox || t == EditorsTypes.DropDownList || t == EditorsTypes.CB_CBBITEM;
		}

		private static bool IsTime(EditorsTypes t)
		{
			return t == EditorsTypes.TimeEdit || t == EditorsTypes.TextTime || t == EditorsTypes.TIME_;
		}

		private static bool IsDays(EditorsTypes t)
		{
			return t == EditorsTypes.DaysWeek || t == EditorsTypes.TimeInterval || t == EditorsTypes.DAYS_WEEK;
		}

		/// <summary>
		/// Norm rows (84 upper, 85 lower) of a measurement whose norm is a mask (typeParam 1, 3,
		/// 4, 5) hold the chosen masks in ListValues[0].
		/// </summary>
		private static bool IsMask(TDataEx d)
		{
			return (d.id_Norm == 84 || d.id_Norm == 85)
				&& (d.typeParam == 1 || d.typeParam == 3 || d.typeParam == 4 || d.typeParam == 5);
		}

		/// <summary>
		/// The value as the row shows it, formatted as Form1 does when it builds the rows.
		/// </summary>
		private static string ShowValue(TDataEx d)
		{
			if (IsMask(d))
				return d.ListValues.Count > 0 ? ((List_id)d.ListValues[0]).s_NAME : "";
			if (d.curVal == null) return "";
			if (IsList(d.TypeEditor))
			{
				for (int i = 0; i < d.ListValues.Count; i++)
				{
					if (((List_id)d.ListValues[i]).i_ID == d.curVal.ToString())
						return ((List_id)d.ListValues[i]).s_NAME;
				}
				return "";
			}
			if (IsTime(d.TypeEditor))
				return ConvertTime.ConvertValue(d.Format_Param, Convert.ToInt64(d.curVal));
			if (IsDays(d.TypeEditor))
				return ConvertDayWeeks.UpdateText(Convert.ToByte(d.curVal));
			if (d.curVal is int || d.curVal is float || d.curVal is double)
				return ((IFormattable)d.curVal).ToString(d.Format_Param, Setting.cultureRus);
			return d.curVal.ToString();
		}

		/// <summary>
		/// The text before the value: the name, a dimension if any, and the delimiter.
		/// </summary>
		private static string Prefix(TreeListViewItem item, TDataEx d)
		{
			string s = item.Text;
			if (d.Str_Delimiter.Length > 0 && s.StartsWith(d.Name))
			{
				int i = s.IndexOf(d.Str_Delimiter, d.Name.Length);
				if (i >= 0) return s.Substring(0, i + d.Str_Delimiter.Length);
			}
			return d.Name + d.Str_Delimiter;
		}

		/// <summary>
		/// The edited value in the type the row held (int, float, string...).
		/// </summary>
		private static object Typed(object old, object val)
		{
			if (old == null || old is string) return Convert.ToString(val, Setting.cultureRus);
			return Convert.ChangeType(val, old.GetType(), Setting.cultureRus);
		}

		/// <summary>
		/// Asks Form1 whether the row may be edited (SubItemBeginEditing: AccessEditing 1 yes, 0
		/// no, -1 the template row while a scenario runs: only its configuration items), then
		/// opens the editor of the row.
		/// </summary>
		private void BeginEditing(TreeListViewItem item)
		{
			EndEditing(true);
			TDataEx d = item.Tag as TDataEx;
			if (d == null || !item.Enabled) return;
			EditorsTypes t = d.TypeEditor;
			bool menu = t == EditorsTypes.TYPE_EDTLIST;
			bool levels = t == EditorsTypes.Button;
			bool mask = IsMask(d);
			bool inplace = t == EditorsTypes.Edit || t == EditorsTypes.TextBox || IsList(t) || IsTime(t) || IsDays(t)
				|| t == EditorsTypes.UpDownSpinEdit || t == EditorsTypes.numericUpDown || t == EditorsTypes.TimeIntervalEdit;
			if (!menu && !levels && !mask && !inplace) return;

			SubItemEventArgs e = new SubItemEventArgs(item, 1);
			if (SubItemBeginEditing != null) SubItemBeginEditing(this, e);
			if (e.AccessEditing == 0) return;
			if (menu)
			{
				ShowMenu(item, d, e.AccessEditing > 0);
				return;
			}
			if (e.AccessEditing < 0) return;

			object old = d.curVal;
			if (mask)
			{
				// MaskChangeForm пишет выбранные маски в d (curVal и ListValues[0])
				MaskEventArgs me = new MaskEventArgs();
				me.d = d;
				if (MaskOpenChangeClicked != null) MaskOpenChangeClicked(this, me);
				EndValue(item, d, old, false);
				return;
			}
			if (levels)
			{
				GenLevelsArgs ge = new GenLevelsArgs(item);
				ge.d = d;
				if (GenLevelsChangeClicked != null) GenLevelsChangeClicked(this, ge);
				EndValue(item, (TDataEx)item.Tag, old, false);
				return;
			}

			Control c = CreateEditor(d);
			Rectangle rc = item.Bounds;
			int x0 = rc.X + (item.Level + 1) * rc.Height;
			int x = x0 + (int)gr.MeasureString(Prefix(item, d), Font).Width;
			if (rc.Right - x < rc.Width / 3) x = x0;
			c.Bounds = new Rectangle(x, rc.Y, rc.Right - x, Math.Max(rc.Height, Font.Height + 6));
			editor = c;
			editItem = item;
			editOldVal = old;
			Controls.Add(c);
			if (c is ComBox)
				((ComBox)c).SelectedValue = old == null ? "" : old.ToString();
			c.BringToFront();
			c.KeyPress += new KeyPressEventHandler(editor_KeyPress);
			c.LostFocus += new EventHandler(editor_LostFocus);
			c.Focus();
		}

		private Control CreateEditor(TDataEx d)
		{
			EditorsTypes t = d.TypeEditor;
			if (IsList(t))
			{
				ComBox cb = new ComBox();
				cb.DataSource = d.ListValues;
				cb.DisplayMember = "s_NAME";
				cb.ValueMember = "i_ID";
				return cb;
			}
			if (IsTime(t))
			{
				TimeEdit te = new TimeEdit();
				te.Format = d.Format_Param;
				te.Value = Convert.ToInt64(d.curVal);
				return te;
			}
			if (IsDays(t))
			{
				DaysWeek dw = new DaysWeek();
				dw.Value = Convert.ToByte(d.curVal);
				return dw;
			}
			if (t == EditorsTypes.UpDownSpinEdit || t == EditorsTypes.numericUpDown)
			{
				NewPocketControls.UpDownSpinEdit ud = new NewPocketControls.UpDownSpinEdit();
				ud.Minimum = (decimal)d.minVal;
				ud.Maximum = (decimal)d.maxVal;
				ud.Increment = (decimal)d.inc;
				ud.Format = d.Format_Param;
				ud.Value = Convert.ToDecimal(d.curVal, Setting.cultureRus);
				return ud;
			}
			if (t == EditorsTypes.TimeIntervalEdit)
			{
				TimeIntervalEdit ti = new TimeIntervalEdit();
				ti.Format = d.Format_Param;
				ti.Text = d.curVal.ToString();
				ti.TextToValue();
				return ti;
			}
			TextCtrl tc = new TextCtrl();
			tc.Text = d.curVal == null ? "" : d.curVal.ToString();
			return tc;
		}

		private static object EditorValue(Control c)
		{
			if (c is ComBox) return ((ComBox)c).SelectedValue;
			if (c is TimeEdit) return ((TimeEdit)c).Value;
			if (c is DaysWeek) return ((DaysWeek)c).Value;
			if (c is NewPocketControls.UpDownSpinEdit) return ((NewPocketControls.UpDownSpinEdit)c).Value;
			return c.Text;
		}

		private void editor_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
				EndEditing(true);
			else if (e.KeyChar == (char)27)
				EndEditing(false);
		}

		/// <summary>
		/// The editors pass focus on to their inner boxes and lists, so the edit ends only when
		/// the focus has left the editor altogether.
		/// </summary>
		private void editor_LostFocus(object sender, EventArgs e)
		{
			if (editor == sender)
				BeginInvoke(new EventHandler(CheckEditorFocus));
		}

		private void CheckEditorFocus(object sender, EventArgs e)
		{
			if (editor != null && !editor.ContainsFocus)
				EndEditing(true);
		}

		/// <summary>
		/// Closes the open editor: with accept the value goes into the row's TDataEx and its text,
		/// then SubItemEndEditing tells Form1 (Cancel when not accepted or not a valid value).
		/// </summary>
		public void EndEditing(bool accept)
		{
			if (editor == null) return;
			Control c = editor;
			TreeListViewItem item = editItem;
			TDataEx d = (TDataEx)item.Tag;
			editor = null;
			editItem = null;

			bool cancel = !accept;
			if (accept)
			{
				try
				{
					object val = EditorValue(c);
					if (val == null)
						cancel = true;
					else
						d.curVal = Typed(editOldVal, val);
				}
				catch (FormatException)
				{
					cancel = true;
				}
			}
			Controls.Remove(c);
			c.Dispose();
			EndValue(item, d, editOldVal, cancel);
			Focus();
		}

		private void EndValue(TreeListViewItem item, TDataEx d, object old, bool cancel)
		{
			SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(item, 1);
			e.Cancel = cancel;
			if (!cancel)
			{
				e.IsChanged = Convert.ToString(old, Setting.cultureRus) != Convert.ToString(d.curVal, Setting.cultureRus);
				item.Text = Prefix(item, d) + ShowValue(d);
			}
			if (SubItemEndEditing != null) SubItemEndEditing(this, e);
		}
		#endregion

		#region Меню сценария и шаблона
		private void ShowMenu(TreeListViewItem item, TDataEx d, bool full)
		{
			ContextMenu m = new ContextMenu();
			if (d.id_Param == 1)
			{
				if (!full) return;
				AddMenuItem(m, "Открыть сценарий...", new EventHandler(menuOpen_Click));
				AddMenuItem(m, "Сохранить сценарий как...", new EventHandler(menuSaveAs_Click));
				AddMenuItem(m, "-", null);
				AddMenuItem(m, "Открыть результат...", new EventHandler(menuOpenResult_Click));
			}
			else
			{
				if (full)
				{
					AddMenuItem(m, "Открыть шаблон...", new EventHandler(menuOpen_Click));
					AddMenuItem(m, "Сохранить шаблон как...", new EventHandler(menuSaveAs_Click));
					AddMenuItem(m, "-", null);
				}
				AddMenuItem(m, "Открыть конфигурацию...", new EventHandler(menuOpenCfg_Click));
				AddMenuItem(m, "Сохранить конфигурацию как...", new EventHandler(menuSaveCfgAs_Click));
			}
			menuItem = item;
			Rectangle rc = item.Bounds;
			m.Show(this, new Point(rc.X + (item.Level + 1) * rc.Height, rc.Bottom));
		}

		private static void AddMenuItem(ContextMenu m, string text, EventHandler click)
		{
			MenuItem mi = new MenuItem(text);
			if (click != null) mi.Click += click;
			m.MenuItems.Add(mi);
		}

		/// <summary>
		/// Index of the cycle the item belongs to (its ancestor on level 1), -1 above the cycles.
		/// </summary>
		private static int CycleIndex(TreeListViewItem item)
		{
			if (item.Level < 1) return -1;
			while (item.Level > 1) item = item.Parent;
			return item.Parent.Items.GetIndexOf(item);
		}

		private MenuEventArgs MenuArgs(TreeListViewItem item, int id, string name)
		{
			MenuEventArgs m = new MenuEventArgs();
			m.d = (TDataEx)item.Tag;
			m.SelectedItem = item;
			m.IsScn = m.d.id_Param == 1;
			m.ID_Result = id;
			m.Name = name;
			m.curCycle = CycleIndex(item);
			m.idx_CurrPos = m.curCycle;
			m.clearCharts = !Setting.bStartScn;
			return m;
		}

		/// <summary>
		/// The row shows the name of the scenario or template it now holds.
		/// </summary>
		private static void SetName(TreeListViewItem item, TDataEx d, string name)
		{
			d.curVal = name;
			item.Text = Prefix(item, d) + name;
		}

		private void menuOpen_Click(object sender, EventArgs e)
		{
			TreeListViewItem item = menuItem;
			TDataEx d = (TDataEx)item.Tag;
			DialogForm f;
			if (d.id_Param == 1)
				f = new DialogForm("Сценарии", DialogForm.cRead, Setting.NodeScn, "", DialogForm.cScnEdit);
			else
				f = new DialogForm("Шаблоны", DialogForm.cRead, Setting.NodeTemplate, "", DialogForm.cTemplEdit);
			if (f.ShowDialog() != DialogResult.OK) return;
			MenuEventArgs m = MenuArgs(item, f.ID, f.NameObj);
			if (MenuOpenClicked != null) MenuOpenClicked(this, m);
			if (m.IsOk) SetName(item, d, f.NameObj);
		}

		private void menuSaveAs_Click(object sender, EventArgs e)
		{
			TreeListViewItem item = menuItem;
			TDataEx d = (TDataEx)item.Tag;
			string name = d.curVal == null ? "" : d.curVal.ToString();
			DialogForm f;
			if (d.id_Param == 1)
				f = new DialogForm("Сценарии", DialogForm.cSave, Setting.NodeScn, name, DialogForm.cScnEdit);
			else
				f = new DialogForm("Шаблоны", DialogForm.cSave, Setting.NodeTemplate, name, DialogForm.cTemplEdit);
			if (f.ShowDialog() != DialogResult.OK) return;
			MenuEventArgs m = MenuArgs(item, f.ID, f.NameObj);
			if (MenuSaveAsClicked != null) MenuSaveAsClicked(this, m);
			// Form1 записывает в d новое имя с датой сохранения
			if (m.IsOk) SetName(item, d, d.curVal.ToString());
		}

		private void menuOpenCfg_Click(object sender, EventArgs e)
		{
			DialogForm f = new DialogForm("Конфигурации", DialogForm.cRead, Setting.NodeConfig, "", DialogForm.cCfgEdit);
			if (f.ShowDialog() != DialogResult.OK) return;
			MenuEventArgs m = MenuArgs(menuItem, f.ID, f.NameObj);
			if (MenuOpenCfgClicked != null) MenuOpenCfgClicked(this, m);
		}

		private void menuSaveCfgAs_Click(object sender, EventArgs e)
		{
			DialogForm f = new DialogForm("Конфигурации", DialogForm.cSave, Setting.NodeConfig, "", DialogForm.cCfgEdit);
			if (f.ShowDialog() != DialogResult.OK) return;
			MenuEventArgs m = MenuArgs(menuItem, f.ID, f.NameObj);
			if (MenuSaveCfgAsClicked != null) MenuSaveCfgAsClicked(this, m);
		}

		private void menuOpenResult_Click(object sender, EventArgs e)
		{
			BeforeViewResultEventArgs b = new BeforeViewResultEventArgs(true, -1, -1);
			if (BeforeViewResult != null) BeforeViewResult(this, b);
			ShowResults(menuItem, (TDataEx)menuItem.Tag, b);
		}

		/// <summary>
		/// Lists the repeats of the current cycle in the scenario result saved last, and loads
		/// the one chosen into the cycle's results.
		/// </summary>
		public void ViewResultsSeans(TDataEx d)
		{
			BeforeViewResultEventArgs b = new BeforeViewResultEventArgs(false, LastIdResScn, Setting.curParamValues);
			if (BeforeViewResult != null) BeforeViewResult(this, b);
			ShowResults(null, d, b);
		}

		/// <summary>
		/// Shows the results Form1 read in BeforeViewResult and opens the chosen one
		/// (MenuOpenResultClicked). A scenario result also names the scenario row.
		/// </summary>
		private void ShowResults(TreeListViewItem item, TDataEx d, BeforeViewResultEventArgs b)
		{
			if (b.ds == null) return;
			DialogResultForm f = new DialogResultForm(b.ds, 1, b.IsScnResult);
			if (f.ShowDialog() != DialogResult.OK) return;
			MenuEventArgs m = new MenuEventArgs();
			m.d = d;
			m.SelectedItem = item;
			m.IsScn = b.IsScnResult;
			m.ID_Result = f.ID_Res_Scn;
			m.ID_Scn = f.ID_Scn;
			m.Name = f.NameObj;
			if (MenuOpenResultClicked != null) MenuOpenResultClicked(this, m);
			if (item != null) SetName(item, d, f.NameObj);
		}
		#endregion
	}
}
