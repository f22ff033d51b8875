// Stands in for the Infragistics grid control (Infragistics.Win.UltraWinGrid.UltraGrid) on a
// plain Windows Forms DataGridView in virtual mode. The grid reads and writes the bound DataTable
// itself: edits go straight into the DataRow (so DataTable.GetChanges sees them), rows follow a
// DataView that carries the sort and the filter row's criteria, and group captions are painted as
// the header row.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	public class UltraGrid : Control, ISupportInitialize
	{
		/// <summary>The DataGridView underneath; Tab moves on as NextCell does.</summary>
		class GridView : DataGridView
		{
			internal UltraGrid Owner;
			public GridView() { DoubleBuffered = true; }

			protected override bool ProcessDialogKey(Keys keyData)
			{
				if (keyData == Keys.Tab && Owner.NextCell()) return true;
				return base.ProcessDialogKey(keyData);
			}

			protected override bool ProcessDataGridViewKey(KeyEventArgs e)
			{
				if (e.KeyData == Keys.Tab && Owner.NextCell()) return true;
				return base.ProcessDataGridViewKey(e);
			}
		}

		readonly GridView _dgv = new GridView();
		readonly Panel _groupByPanel = new Panel();
		readonly Panel _filterPanel = new Panel();
		readonly Dictionary<string, TextBox> _filterBoxes = new Dictionary<string, TextBox>();
		readonly Dictionary<DataRow, UltraGridRow> _rows = new Dictionary<DataRow, UltraGridRow>();
		readonly List<UltraGridColumn> _groupByColumns = new List<UltraGridColumn>();
		DataTable _table;
		DataView _view;
		object _dataSource;
		int _suspend;
		bool _inCellChange, _committing, _suppressCellChange, _applying;
		readonly List<MethodInvoker> _deferred = new List<MethodInvoker>();
		UltraGridCell _pendingCell, _pendingCheckCell;
		string _pendingText;
		CheckState _pendingCheck;
		TextBox _editBox;
		DataRow _editRow;
		Font _boldFont;
		UltraGridColumn _dragColumn;

		public UltraGrid()
		{
			DisplayLayout = new UltraGridLayout(this);
			Rows = new RowsCollection(this);
			ExitEditModeOnLeave = true;

			_dgv.Owner = this;
			_dgv.Dock = DockStyle.Fill;
			_dgv.VirtualMode = true;
			_dgv.AutoGenerateColumns = false;
			_dgv.AllowUserToAddRows = false;
			_dgv.AllowUserToDeleteRows = false;
			_dgv.AllowUserToResizeRows = false;
			_dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
			_dgv.MultiSelect = false;
			_dgv.BackgroundColor = SystemColors.Window;
			_dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			_dgv.CellValueNeeded += OnCellValueNeeded;
			_dgv.CellValuePushed += OnCellValuePushed;
			_dgv.CellFormatting += OnCellFormatting;
			_dgv.CellBeginEdit += OnCellBeginEdit;
			_dgv.CellEndEdit += OnCellEndEdit;
			_dgv.EditingControlShowing += OnEditingControlShowing;
			_dgv.CellMouseClick += OnCellMouseClick;
			_dgv.KeyDown += OnGridKeyDown;
			_dgv.CurrentCellChanged += delegate { _dgv.Invalidate(); };
			_dgv.CellPainting += OnCellPainting;
			_dgv.Paint += OnGridPaint;
			_dgv.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
			_dgv.MouseDown += OnGridMouseDown;
			_dgv.MouseUp += OnGridMouseUp;
			_dgv.DataError += delegate (object s, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
			_dgv.Leave += delegate { if (ExitEditModeOnLeave) EndEditAndCommit(); };
			_dgv.ColumnWidthChanged += delegate { PlaceFilterBoxes(); };
			_dgv.Scroll += delegate { PlaceFilterBoxes(); };
			_dgv.SizeChanged += delegate { PlaceFilterBoxes(); };

			_filterPanel.Dock = DockStyle.Top;
			_filterPanel.Height = 24;
			_filterPanel.Visible = false;
			_groupByPanel.Dock = DockStyle.Top;
			_groupByPanel.Height = 30;
			_groupByPanel.Visible = false;
			_groupByPanel.BackColor = SystemColors.ControlDark;
			_groupByPanel.Paint += OnGroupByPaint;
			_groupByPanel.MouseClick += OnGroupByClick;

			Controls.Add(_dgv);
			Controls.Add(_filterPanel);
			Controls.Add(_groupByPanel);
			Appearance.AnyChanged += OnAppearanceChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Appearance.AnyChanged -= OnAppearanceChanged;
				if (_boldFont != null) _boldFont.Dispose();
			}
			base.Dispose(disposing);
		}

		void OnAppearanceChanged(object sender, EventArgs e) { if (IsHandleCreated) _dgv.Invalidate(); }

		#region Public members

		public UltraGridLayout DisplayLayout { get; private set; }
		public RowsCollection Rows { get; private set; }
		public bool ExitEditModeOnLeave { get; set; }

		public event CellEventHandler CellChange;
		public event BeforeCellUpdateEventHandler BeforeCellUpdate;
		public event CellEventHandler AfterCellUpdate;
		public event RowEventHandler AfterRowUpdate;
		public event InitializeLayoutEventHandler InitializeLayout;
		public event EventHandler AfterExitEditMode;

		void ISupportInitialize.BeginInit() { _suspend++; }
		void ISupportInitialize.EndInit() { _suspend--; LayoutChanged(); }

		/// <summary>A DataTable to show, or null to show nothing.</summary>
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				EndEditAndCommit();
				if (_view != null) _view.ListChanged -= OnListChanged;
				_dataSource = value;
				// Only a DataTable is bound; any other value, such as a DataSet, DataView or list,
				// leaves the grid empty with no columns, whereas the real UltraGrid binds those
				// sources as well.
				_table = value as DataTable;
				_view = null;
				_rows.Clear();
				_groupByColumns.Clear();
				_suspend++;
				try
				{
					_dgv.CurrentCell = null;
					_dgv.RowCount = 0;
					_dgv.Columns.Clear();
					UltraGridBand band = Band;
					band.Grid = this;
					band.Columns.List.Clear();
					band.Groups.List.Clear();
					band.SortedColumns.List.Clear();
					foreach (TextBox box in _filterBoxes.Values) box.Dispose();
					_filterBoxes.Clear();
					if (_table != null)
					{
						foreach (DataColumn dc in _table.Columns) band.Columns.List.Add(new UltraGridColumn(band, dc));
						_view = new DataView(_table);
						_view.ListChanged += OnListChanged;
					}
				}
				finally { _suspend--; }
				ApplyLayout();
				if (_table != null) InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs());
			}
		}

		public UltraGridRow ActiveRow
		{
			get
			{
				DataGridViewCell c = _dgv.CurrentCell;
				return c == null ? null : RowAt(c.RowIndex);
			}
			set
			{
				if (Defer(delegate { ActiveRow = value; })) return;
				if (value == null)
				{
					EndEditAndCommit();
					_dgv.CurrentCell = null;
					return;
				}
				int index = IndexOf(value);
				if (index < 0) return;
				EndEditAndCommit();
				for (int i = 0; i < _dgv.Columns.Count; i++)
				{
					if (!_dgv.Columns[i].Visible) continue;
					_dgv.CurrentCell = _dgv[i, index];
					break;
				}
			}
		}

		public UltraGridCell ActiveCell
		{
			get
			{
				DataGridViewCell c = _dgv.CurrentCell;
				if (c == null) return null;
				UltraGridRow row = RowAt(c.RowIndex);
				return row == null ? null : row.CellFor(ColumnOf(c.ColumnIndex));
			}
			set
			{
				if (Defer(delegate { ActiveCell = value; })) return;
				if (value == null) { _dgv.CurrentCell = null; return; }
				int index = IndexOf(value.Row);
				int col = GridIndexOf(value.Column);
				if (index < 0 || col < 0 || !_dgv.Columns[col].Visible) return;
				EndEditAndCommit();
				_dgv.CurrentCell = _dgv[col, index];
			}
		}

		public bool PerformAction(UltraGridAction action)
		{
			if (Defer(delegate { PerformAction(action); })) return true;
			switch (action)
			{
				case UltraGridAction.ExitEditMode:
					return EndEditAndCommit();
				case UltraGridAction.EnterEditMode:
					if (_dgv.CurrentCell == null || !IsEditable(_dgv.CurrentCell.RowIndex, _dgv.CurrentCell.ColumnIndex)) return false;
					if (_dgv.CanFocus && !_dgv.ContainsFocus) _dgv.Focus();
					return _dgv.BeginEdit(true);
				case UltraGridAction.NextCell:
					return NextCell();
			}
			// Any other action does nothing and returns false, while the real grid carries out the
			// whole set of UltraGridAction values.
			return false;
		}

		/// <summary>Commits the cell being edited into its DataRow.</summary>
		public void UpdateData()
		{
			EndEditAndCommit();
		}

		#endregion

		#region Model access used by the layout objects

		/// <summary>
		/// Only the first band is ever used, so no child rows appear; the real grid shows a child
		/// band for each relation of a bound DataSet.
		/// </summary>
		internal UltraGridBand Band { get { return DisplayLayout.Bands[0]; } }
		internal int RowCountInternal { get { return _view == null ? 0 : _view.Count; } }

		internal UltraGridRow RowAt(int index)
		{
			if (_view == null || index < 0 || index >= _view.Count) return null;
			return RowFor(_view[index].Row);
		}

		UltraGridRow RowFor(DataRow dr)
		{
			UltraGridRow row;
			if (!_rows.TryGetValue(dr, out row)) _rows[dr] = row = new UltraGridRow(this, dr);
			return row;
		}

		int IndexOf(UltraGridRow row)
		{
			if (_view == null) return -1;
			for (int i = 0; i < _view.Count; i++) if (_view[i].Row == row.DataRow) return i;
			return -1;
		}

		UltraGridColumn ColumnOf(int index)
		{
			return index >= 0 && index < _dgv.Columns.Count ? _dgv.Columns[index].Tag as UltraGridColumn : null;
		}

		int GridIndexOf(UltraGridColumn col)
		{
			for (int i = 0; i < _dgv.Columns.Count; i++) if (_dgv.Columns[i].Tag == col) return i;
			return -1;
		}

		internal string CellText(UltraGridCell cell)
		{
			if (_pendingCell == cell) return _pendingText;
			DataGridViewCell current = _dgv.CurrentCell;
			if (current != null && _dgv.IsCurrentCellInEditMode && _dgv.EditingControl != null
				&& ColumnOf(current.ColumnIndex) == cell.Column && _editRow == cell.Row.DataRow)
				return _dgv.EditingControl.Text;
			DataRow dr = cell.Row.DataRow;
			if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached && dr.Table == null) return "";
			return DisplayText(dr[cell.Column.DataColumn]);
		}

		static string DisplayText(object value)
		{
			if (value == null || value == DBNull.Value) return "";
			if (value is DateTime)
			{
				DateTime d = (DateTime)value;
				return d.TimeOfDay == TimeSpan.Zero ? d.ToShortDateString() : d.ToString();
			}
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		internal void Repaint() { if (IsHandleCreated) _dgv.Invalidate(); }

		internal void LayoutChanged()
		{
			if (_suspend > 0 || _applying) return;
			ApplyLayout();
		}

		/// <summary>Runs an action later when called from inside a CellChange handler, where the
		/// editor is still raising its text change.</summary>
		bool Defer(MethodInvoker action)
		{
			if (!_inCellChange || !IsHandleCreated) return false;
			_deferred.Add(action);
			if (_deferred.Count == 1) BeginInvoke(new MethodInvoker(RunDeferred));
			return true;
		}

		void RunDeferred()
		{
			MethodInvoker[] actions = _deferred.ToArray();
			_deferred.Clear();
			foreach (MethodInvoker a in actions) a();
		}

		#endregion

		#region Layout

		UltraGridOverride BandOverride { get { return Band.OverrideOrNull; } }

		DefaultableBoolean? Effective(Func<UltraGridOverride, DefaultableBoolean?> pick)
		{
			UltraGridOverride b = BandOverride;
			DefaultableBoolean? v = b == null ? null : pick(b);
			return v ?? pick(DisplayLayout.Override);
		}

		bool FilteringOn { get { return Effective(o => o.allowRowFiltering) == DefaultableBoolean.True; } }

		bool GroupsShown
		{
			get { return Band.Groups.List.Count > 0 && Band.GroupHeadersVisible; }
		}

		DataGridViewColumn MakeGridColumn(UltraGridColumn col)
		{
			DataGridViewColumn c = col.IsCheckBox ? (DataGridViewColumn)new DataGridViewCheckBoxColumn { ThreeState = false } : new DataGridViewTextBoxColumn();
			c.Name = col.Key;
			c.HeaderText = col.Header.Caption;
			c.ValueType = col.IsCheckBox ? typeof(bool) : typeof(string);
			c.SortMode = DataGridViewColumnSortMode.Programmatic;
			c.Tag = col;
			return c;
		}

		/// <summary>Brings the DataGridView in line with the layout objects.</summary>
		void ApplyLayout()
		{
			if (_applying) return;
			_applying = true;
			try
			{
				UltraGridBand band = Band;
				UltraGridOverride o = DisplayLayout.Override;
				bool groups = band.Groups.List.Count > 0;
				List<UltraGridColumn> cols = band.Columns.List;
				_dgv.AutoSizeColumnsMode = DisplayLayout.AutoFit ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
				_dgv.ScrollBars = DisplayLayout.AutoFit ? ScrollBars.Vertical : ScrollBars.Both;
				// Screen order: the groups' columns in group order, then the rest in table order.
				List<UltraGridColumn> order = new List<UltraGridColumn>();
				foreach (UltraGridGroup g in band.Groups.List)
					foreach (UltraGridColumn col in g.Columns.List) if (cols.Contains(col) && !order.Contains(col)) order.Add(col);
				foreach (UltraGridColumn col in cols) if (!order.Contains(col)) order.Add(col);
				bool same = order.Count == _dgv.Columns.Count;
				for (int i = 0; same && i < order.Count; i++)
					same = _dgv.Columns[i].Tag == order[i] && order[i].IsCheckBox == _dgv.Columns[i] is DataGridViewCheckBoxColumn;
				if (!same) RebuildColumns(order);
				for (int i = 0; i < _dgv.Columns.Count; i++)
				{
					DataGridViewColumn c = _dgv.Columns[i];
					UltraGridColumn col = (UltraGridColumn)c.Tag;
					bool inGroup = !groups || band.Groups.List.Exists(g => g.Columns.List.Contains(col));
					bool visible = !col.Hidden && inGroup;
					if (c.Visible != visible)
					{
						if (!visible && _dgv.CurrentCell != null && _dgv.CurrentCell.ColumnIndex == i) _dgv.CurrentCell = null;
						c.Visible = visible;
					}
					if (c.HeaderText != col.Header.Caption) c.HeaderText = col.Header.Caption;
					c.MinimumWidth = Math.Max(2, col.MinWidth);
					if (col.Width > 0)
					{
						if (DisplayLayout.AutoFit) c.FillWeight = col.Width; else c.Width = Math.Max(c.MinimumWidth, col.Width);
					}
					c.ReadOnly = col.IsCheckBox || ColumnActivation(col) != Activation.AllowEdit;
				}
				int lineHeight = Font.Height;
				if (groups)
				{
					_dgv.ColumnHeadersVisible = band.GroupHeadersVisible || band.ColHeadersVisible;
					_dgv.ColumnHeadersHeight = Math.Max(band.GroupHeaderLines, 1) * lineHeight + 8;
				}
				else
				{
					_dgv.ColumnHeadersVisible = band.ColHeadersVisible;
					_dgv.ColumnHeadersHeight = Math.Max(band.ColHeaderLines, 1) * lineHeight + 8;
				}
				_dgv.RowHeadersVisible = Effective(x => x.rowSelectors) != DefaultableBoolean.False;
				_dgv.EditMode = DataGridViewEditMode.EditOnEnter;
				_dgv.BorderStyle = DisplayLayout.BorderStyle == UIElementBorderStyle.None ? BorderStyle.None : BorderStyle.FixedSingle;
				Color back = DisplayLayout.Appearance.BackColor;
				_dgv.BackgroundColor = back.IsEmpty ? SystemColors.Window : back;

				_groupByPanel.Visible = DisplayLayout.OutlookGroupBy && !DisplayLayout.GroupByBox.Hidden;
				bool filter = FilteringOn;
				if (_filterPanel.Visible != filter)
				{
					_filterPanel.Visible = filter;
					if (!filter)
					{
						foreach (TextBox box in _filterBoxes.Values) box.Text = "";
						ApplyFilter();
					}
				}
				PlaceFilterBoxes();
			}
			finally { _applying = false; }
			_dgv.Invalidate();
		}

		/// <summary>Makes the grid's columns again in this order, keeping the current cell.</summary>
		void RebuildColumns(List<UltraGridColumn> order)
		{
			UltraGridColumn currentCol = _dgv.CurrentCell == null ? null : ColumnOf(_dgv.CurrentCell.ColumnIndex);
			int currentRow = _dgv.CurrentCell == null ? -1 : _dgv.CurrentCell.RowIndex;
			if (_dgv.IsCurrentCellInEditMode) EndEditAndCommit();
			_dgv.CurrentCell = null;
			_dgv.RowCount = 0;
			_dgv.Columns.Clear();
			foreach (UltraGridColumn col in order) _dgv.Columns.Add(MakeGridColumn(col));
			if (_view != null && order.Count > 0) _dgv.RowCount = _view.Count;
			int ci = currentCol == null ? -1 : GridIndexOf(currentCol);
			if (ci >= 0 && currentRow >= 0 && currentRow < _dgv.RowCount && _dgv.Columns[ci].Visible) _dgv.CurrentCell = _dgv[ci, currentRow];
		}

		Activation ColumnActivation(UltraGridColumn col)
		{
			Activation a = col.CellActivation;
			if (col.DataColumn.ReadOnly || Effective(x => x.allowUpdate) == DefaultableBoolean.False)
				a = (Activation)Math.Max((int)a, (int)Activation.NoEdit);
			return a;
		}

		Activation CellActivation(int rowIndex, int colIndex)
		{
			UltraGridColumn col = ColumnOf(colIndex);
			UltraGridRow row = RowAt(rowIndex);
			if (col == null || row == null) return Activation.Disabled;
			return (Activation)Math.Max((int)ColumnActivation(col), (int)row.Activation);
		}

		bool IsEditable(int rowIndex, int colIndex) { return CellActivation(rowIndex, colIndex) == Activation.AllowEdit; }

		#endregion

		#region Sort, filter, group-by

		/// <summary>Orders the rows by the group-by columns, then the sorted columns.</summary>
		internal void ApplySort()
		{
			if (_view == null) return;
			List<string> parts = new List<string>();
			foreach (UltraGridColumn g in _groupByColumns) parts.Add("[" + g.Key.Replace("]", "\\]") + "]");
			foreach (KeyValuePair<string, bool> p in Band.SortedColumns.List)
				parts.Add("[" + p.Key.Replace("]", "\\]") + "]" + (p.Value ? " DESC" : ""));
			string sort = string.Join(", ", parts.ToArray());
			if (_view.Sort != sort) _view.Sort = sort;
			for (int i = 0; i < _dgv.Columns.Count; i++)
			{
				UltraGridColumn col = ColumnOf(i);
				int at = Band.SortedColumns.List.FindIndex(p => p.Key == col.Key);
				_dgv.Columns[i].HeaderCell.SortGlyphDirection = at < 0 ? SortOrder.None
					: Band.SortedColumns.List[at].Value ? SortOrder.Descending : SortOrder.Ascending;
			}
		}

		void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (GroupsShown || e.Button != MouseButtons.Left) return;
			UltraGridColumn col = ColumnOf(e.ColumnIndex);
			if (col == null) return;
			EndEditAndCommit();
			List<KeyValuePair<string, bool>> sorted = Band.SortedColumns.List;
			int at = sorted.FindIndex(p => p.Key == col.Key);
			bool descending = at >= 0 && !sorted[at].Value;
			HeaderClickAction action = (BandOverride != null ? BandOverride.headerClickAction : null) ?? DisplayLayout.Override.HeaderClickAction;
			if (action == HeaderClickAction.SortSingle || (ModifierKeys & Keys.Control) == 0) sorted.Clear();
			Band.SortedColumns.Add(col.Key, descending);
		}

		void PlaceFilterBoxes()
		{
			if (!_filterPanel.Visible) return;
			for (int i = 0; i < _dgv.Columns.Count; i++)
			{
				UltraGridColumn col = ColumnOf(i);
				if (col == null) continue;
				TextBox box;
				if (!_filterBoxes.TryGetValue(col.Key, out box))
				{
					box = new TextBox();
					box.TextChanged += delegate { ApplyFilter(); };
					_filterBoxes[col.Key] = box;
					_filterPanel.Controls.Add(box);
				}
				Rectangle r = _dgv.Columns[i].Visible ? _dgv.GetColumnDisplayRectangle(i, false) : Rectangle.Empty;
				box.Visible = r.Width > 0;
				if (r.Width > 0) box.SetBounds(r.X + _dgv.Left, 1, r.Width, _filterPanel.Height - 2);
			}
		}

		/// <summary>Keeps the rows whose text contains each filter box's text.</summary>
		void ApplyFilter()
		{
			if (_view == null) return;
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, TextBox> p in _filterBoxes)
			{
				string text = p.Value.Text.Trim();
				if (text.Length == 0 || Band.Columns.Find(p.Key) == null) continue;
				string escaped = text.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
				// Every box matches by "contains" on the value's string form; the real filter row
				// lets the user choose the comparison operator for each column.
				parts.Add("Convert([" + p.Key.Replace("]", "\\]") + "], 'System.String') LIKE '%" + escaped + "%'");
			}
			string filter = string.Join(" AND ", parts.ToArray());
			if (_view.RowFilter != filter)
			{
				EndEditAndCommit();
				_view.RowFilter = filter;
			}
		}

		/// <summary>A header press starts a drag; Mono raises no CellMouseDown for header cells.</summary>
		void OnGridMouseDown(object sender, MouseEventArgs e)
		{
			DataGridView.HitTestInfo hit = _dgv.HitTest(e.X, e.Y);
			_dragColumn = hit.Type == DataGridViewHitTestType.ColumnHeader && e.Button == MouseButtons.Left && !GroupsShown ? ColumnOf(hit.ColumnIndex) : null;
		}

		/// <summary>A column header dropped on the group-by box groups the rows by that column.</summary>
		void OnGridMouseUp(object sender, MouseEventArgs e)
		{
			UltraGridColumn col = _dragColumn;
			_dragColumn = null;
			if (col == null || !_groupByPanel.Visible) return;
			Point p = _groupByPanel.PointToClient(_dgv.PointToScreen(e.Location));
			if (!_groupByPanel.ClientRectangle.Contains(p) || _groupByColumns.Contains(col)) return;
			// Grouping here only sorts the rows by the dropped column; the real grid inserts
			// collapsible group-by rows, each with a caption, above every group.
			_groupByColumns.Add(col);
			ApplySort();
			_groupByPanel.Invalidate();
			_dgv.Invalidate();
		}

		void OnGroupByClick(object sender, MouseEventArgs e)
		{
			for (int i = 0; i < _groupByColumns.Count; i++)
			{
				if (GroupByLabelRect(i).Contains(e.Location))
				{
					_groupByColumns.RemoveAt(i);
					ApplySort();
					_groupByPanel.Invalidate();
					_dgv.Invalidate();
					return;
				}
			}
		}

		Rectangle GroupByLabelRect(int i) { return new Rectangle(6 + i * 130, 5, 124, _groupByPanel.Height - 10); }

		void OnGroupByPaint(object sender, PaintEventArgs e)
		{
			if (_groupByColumns.Count == 0)
			{
				TextRenderer.DrawText(e.Graphics, "Drag a column header here to group by that column.", Font,
					new Rectangle(6, 0, _groupByPanel.Width - 12, _groupByPanel.Height), SystemColors.ControlLightLight,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				return;
			}
			for (int i = 0; i < _groupByColumns.Count; i++)
			{
				Rectangle r = GroupByLabelRect(i);
				e.Graphics.FillRectangle(SystemBrushes.Control, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r);
				TextRenderer.DrawText(e.Graphics, _groupByColumns[i].Header.Caption, Font, r, SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
			}
		}

		#endregion

		#region Data in and out

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (_view == null) return;
			DataGridViewCell current = _dgv.CurrentCell;
			DataRow edited = _editRow;
			if (edited != null && current != null && (current.RowIndex >= _view.Count || _view[current.RowIndex].Row != edited))
			{
				// The row being edited moved: commit into it and follow it.
				UltraGridColumn col = ColumnOf(current.ColumnIndex);
				EndEditAndCommit();
				int index = IndexOf(RowFor(edited));
				if (index >= 0 && index < _dgv.RowCount && col != null) _dgv.CurrentCell = _dgv[GridIndexOf(col), index];
			}
			if (_dgv.RowCount != _view.Count && _dgv.Columns.Count > 0)
			{
				if (_dgv.CurrentCell != null && _dgv.CurrentCell.RowIndex >= _view.Count) _dgv.CurrentCell = null;
				_dgv.RowCount = _view.Count;
			}
			_dgv.Invalidate();
		}

		void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			UltraGridColumn col = ColumnOf(e.ColumnIndex);
			UltraGridRow row = RowAt(e.RowIndex);
			if (col == null || row == null) return;
			object raw = row.DataRow[col.DataColumn];
			if (col.IsCheckBox) e.Value = (_pendingCheckCell != null && _pendingCheckCell.Row == row && _pendingCheckCell.Column == col ? _pendingCheck : ToCheckState(col, raw)) == CheckState.Checked;
			else e.Value = DisplayText(raw);
		}

		static CheckState ToCheckState(UltraGridColumn col, object raw)
		{
			if (col.Editor.DataFilter != null)
			{
				object v = col.Editor.DataFilter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.OwnerToEditor, raw ?? DBNull.Value));
				if (v is CheckState) return (CheckState)v;
				if (v is bool) return (bool)v ? CheckState.Checked : CheckState.Unchecked;
			}
			if (raw is bool) return (bool)raw ? CheckState.Checked : CheckState.Unchecked;
			bool b;
			return raw != null && bool.TryParse(raw.ToString(), out b) && b ? CheckState.Checked : CheckState.Unchecked;
		}

		void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{
			if (_committing) return;
			// The edited row may have moved under the editor when rows were added or sorted.
			UltraGridColumn col = ColumnOf(e.ColumnIndex);
			UltraGridRow row = _editRow != null ? RowFor(_editRow) : RowAt(e.RowIndex);
			if (col == null || row == null || col.IsCheckBox) return;
			if ((Activation)Math.Max((int)ColumnActivation(col), (int)row.Activation) != Activation.AllowEdit) return;
			object newValue;
			string text = e.Value == null ? "" : e.Value.ToString();
			// Text that does not parse is dropped without any message and the old value stays; the
			// real UltraGrid raises CellDataError and by default shows an error dialog.
			if (!TryParse(text, col.DataColumn, out newValue)) return;
			Commit(row.CellFor(col), newValue, text);
		}

		static bool TryParse(string text, DataColumn column, out object value)
		{
			value = DBNull.Value;
			Type t = column.DataType;
			if (text.Length == 0) { if (column.AllowDBNull) return true; value = t == typeof(string) ? "" : null; return value != null; }
			if (t == typeof(string)) { value = text; return true; }
			try { value = Convert.ChangeType(text, t, CultureInfo.CurrentCulture); return true; }
			catch (FormatException) { return false; }
			catch (InvalidCastException) { return false; }
			catch (OverflowException) { return false; }
		}

		/// <summary>Asks BeforeCellUpdate, writes the value into the DataRow and reports it.</summary>
		void Commit(UltraGridCell cell, object newValue, string text)
		{
			DataRow dr = cell.Row.DataRow;
			object old = dr[cell.Column.DataColumn];
			if (Equals(old, newValue) || old == DBNull.Value && newValue is string && ((string)newValue).Length == 0) return;
			_committing = true;
			try
			{
				_pendingCell = cell;
				_pendingText = text;
				BeforeCellUpdateEventArgs before = new BeforeCellUpdateEventArgs(cell, newValue);
				BeforeCellUpdate?.Invoke(this, before);
				_pendingCell = null;
				if (before.Cancel) return;
				dr[cell.Column.DataColumn] = newValue;
				AfterCellUpdate?.Invoke(this, new CellEventArgs(cell));
				// AfterRowUpdate is raised after every single cell commit here, while the real
				// grid raises it only when the whole row's changes are committed, such as on
				// leaving the row or calling UpdateData.
				AfterRowUpdate?.Invoke(this, new RowEventArgs(cell.Row));
			}
			finally
			{
				_pendingCell = null;
				_committing = false;
			}
		}

		bool EndEditAndCommit()
		{
			if (_committing) return false;
			CommitPendingCheck();
			if (!_dgv.IsCurrentCellInEditMode) return true;
			return _dgv.EndEdit();
		}

		void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			if (!IsEditable(e.RowIndex, e.ColumnIndex)) { e.Cancel = true; return; }
			_editRow = RowAt(e.RowIndex).DataRow;
			_suppressCellChange = true;
		}

		void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (_editBox != null) _editBox.TextChanged -= OnEditTextChanged;
			_editBox = e.Control as TextBox;
			if (_editBox != null) _editBox.TextChanged += OnEditTextChanged;
			_suppressCellChange = false;
		}

		void OnEditTextChanged(object sender, EventArgs e)
		{
			if (_suppressCellChange || !_dgv.IsCurrentCellInEditMode) return;
			RaiseCellChange(ActiveCell);
		}

		void RaiseCellChange(UltraGridCell cell)
		{
			if (cell == null) return;
			bool outer = !_inCellChange;
			_inCellChange = true;
			try { CellChange?.Invoke(this, new CellEventArgs(cell)); }
			finally { if (outer) _inCellChange = false; }
		}

		void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			_suppressCellChange = true;
			_editRow = null;
			AfterExitEditMode?.Invoke(this, EventArgs.Empty);
		}

		void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.RowIndex >= 0) ToggleCheck(e.RowIndex, e.ColumnIndex);
		}

		void OnGridKeyDown(object sender, KeyEventArgs e)
		{
			DataGridViewCell current = _dgv.CurrentCell;
			if (e.KeyCode != Keys.Space || current == null || !_dgv.Columns[current.ColumnIndex].ReadOnly) return;
			if (ToggleCheck(current.RowIndex, current.ColumnIndex)) e.Handled = true;
		}

		/// <summary>A user's toggle of a check box: the editor's ValueChanged, then CellChange, then
		/// the value goes through the editor's data filter into the DataRow.</summary>
		bool ToggleCheck(int rowIndex, int colIndex)
		{
			UltraGridColumn col = ColumnOf(colIndex);
			UltraGridRow row = RowAt(rowIndex);
			if (col == null || row == null || !col.IsCheckBox || !IsEditable(rowIndex, colIndex)) return false;
			CommitPendingCheck();
			UltraGridCell cell = row.CellFor(col);
			_pendingCheck = ToCheckState(col, row.DataRow[col.DataColumn]) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
			_pendingCheckCell = cell;
			_dgv.InvalidateCell(colIndex, rowIndex);
			col.Editor.OnValueChanged(col.Editor);
			RaiseCellChange(cell);
			CommitPendingCheck();
			return true;
		}

		void CommitPendingCheck()
		{
			UltraGridCell cell = _pendingCheckCell;
			if (cell == null || _committing) return;
			_pendingCheckCell = null;
			UltraGridColumn col = cell.Column;
			object value;
			if (col.Editor.DataFilter != null)
				value = col.Editor.DataFilter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.EditorToOwner, _pendingCheck));
			else if (col.DataColumn.DataType == typeof(bool))
				value = _pendingCheck == CheckState.Checked;
			else
				value = (_pendingCheck == CheckState.Checked).ToString();
			Commit(cell, value, _pendingCheck.ToString());
			_dgv.Invalidate();
		}

		bool NextCell()
		{
			DataGridViewCell current = _dgv.CurrentCell;
			if (current == null) return false;
			bool editing = _dgv.IsCurrentCellInEditMode;
			EndEditAndCommit();
			for (int r = current.RowIndex; r < _dgv.RowCount; r++)
			{
				for (int i = r == current.RowIndex ? current.ColumnIndex + 1 : 0; i < _dgv.Columns.Count; i++)
				{
					if (!_dgv.Columns[i].Visible || CellActivation(r, i) == Activation.Disabled) continue;
					_dgv.CurrentCell = _dgv[i, r];
					if (editing && IsEditable(r, i)) _dgv.BeginEdit(true);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Painting

		Font BoldFont { get { return _boldFont ?? (_boldFont = new Font(_dgv.Font, FontStyle.Bold)); } }

		static Color First(params Color[] colors)
		{
			foreach (Color c in colors) if (!c.IsEmpty) return c;
			return Color.Empty;
		}

		static Color Back(Appearance a) { return a == null ? Color.Empty : a.BackColor; }
		static Color Fore(Appearance a) { return a == null ? Color.Empty : a.ForeColor; }
		static Color ForeDisabled(Appearance a) { return a == null ? Color.Empty : a.ForeColorDisabled; }

		/// <summary>Colours, font and alignment of a cell: its own appearance, then the active row and
		/// cell, the column, the override, the alternate row and the row appearance.</summary>
		void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			UltraGridColumn col = ColumnOf(e.ColumnIndex);
			UltraGridRow row = RowAt(e.RowIndex);
			if (col == null || row == null) return;
			UltraGridCell cell;
			row.CellMap.TryGetValue(col, out cell);
			Appearance own = cell == null ? null : cell.AppearanceOrNull;
			Appearance column = col.CellAppearanceOrNull;
			UltraGridOverride o = DisplayLayout.Override;
			UltraGridOverride bo = BandOverride;
			Appearance overrideCell = bo != null && bo.CellAppearanceOrNull != null ? bo.CellAppearanceOrNull : o.CellAppearanceOrNull;
			DataGridViewCell current = _dgv.CurrentCell;
			bool activeRow = current != null && current.RowIndex == e.RowIndex;
			bool activeCell = activeRow && current.ColumnIndex == e.ColumnIndex;
			Appearance ar = o.ActiveRowAppearanceOrNull, ac = o.ActiveCellAppearanceOrNull;
			Color activeBack = Color.Empty, activeFore = Color.Empty;
			if (activeRow)
			{
				activeBack = First(activeCell ? Back(ac) : Color.Empty, ar == null ? SystemColors.Highlight : Back(ar));
				activeFore = First(activeCell ? Fore(ac) : Color.Empty, ar == null ? SystemColors.HighlightText : Fore(ar));
			}
			Color alt = e.RowIndex % 2 == 1 ? Back(o.RowAlternateAppearanceOrNull) : Color.Empty;
			Color back = First(Back(own), activeBack, Back(column), Back(overrideCell), alt, Back(o.RowAppearanceOrNull), SystemColors.Window);
			Color fore = Color.Empty;
			if (CellActivation(e.RowIndex, e.ColumnIndex) == Activation.Disabled)
				fore = First(ForeDisabled(own), ForeDisabled(column), ForeDisabled(overrideCell));
			if (fore.IsEmpty)
				fore = First(Fore(own), activeFore, Fore(column), Fore(overrideCell), Fore(o.RowAppearanceOrNull), SystemColors.ControlText);
			e.CellStyle.BackColor = back;
			e.CellStyle.ForeColor = fore;
			e.CellStyle.SelectionBackColor = back;
			e.CellStyle.SelectionForeColor = fore;
			bool? bold = own != null && own.Bold.HasValue ? own.Bold : column != null ? column.Bold : null;
			if (bold == true) e.CellStyle.Font = BoldFont;
			bool center = own != null && own.HasTextHAlign || column != null && column.HasTextHAlign || overrideCell != null && overrideCell.HasTextHAlign;
			if (center) e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
		}

		void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex != -1 || e.ColumnIndex < 0 || !GroupsShown) return;
			using (Brush b = new SolidBrush(SystemColors.Control)) e.Graphics.FillRectangle(b, e.CellBounds);
			e.Handled = true;
		}

		/// <summary>Paints each group's caption across its columns' header cells.</summary>
		void OnGridPaint(object sender, PaintEventArgs e)
		{
			if (!GroupsShown || !_dgv.ColumnHeadersVisible) return;
			List<UltraGridColumn> cols = Band.Columns.List;
			foreach (UltraGridGroup g in Band.Groups.List)
			{
				Rectangle span = Rectangle.Empty;
				foreach (UltraGridColumn col in g.Columns.List)
				{
					int i = GridIndexOf(col);
					if (i < 0 || !_dgv.Columns[i].Visible) continue;
					Rectangle r = _dgv.GetCellDisplayRectangle(i, -1, false);
					if (r.Width <= 0) continue;
					span = span.IsEmpty ? r : Rectangle.Union(span, r);
				}
				if (span.IsEmpty) continue;
				using (Brush b = new SolidBrush(First(Back(g.Header.Appearance), SystemColors.Control))) e.Graphics.FillRectangle(b, span);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, span.X, span.Y, span.Width - 1, span.Height - 1);
				TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix
					| (g.Header.Appearance.HasTextHAlign ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
				TextRenderer.DrawText(e.Graphics, g.Header.Caption, _dgv.ColumnHeadersDefaultCellStyle.Font ?? Font, span,
					First(Fore(g.Header.Appearance), SystemColors.ControlText), flags);
			}
		}

		#endregion
	}
}
