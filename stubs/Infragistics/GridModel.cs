// Stands in for the Infragistics grid's layout objects (Infragistics.Win.UltraWinGrid): layout,
// override, band, columns, groups, rows and cells, with the enums and events the screens use.
// The control itself is in UltraGrid.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Infragistics.Win.UltraWinGrid
{
	// Values are ordered from the least to the most restrictive.
	public enum Activation { AllowEdit = 0, NoEdit = 2, Disabled = 3 }
	/// <summary>
	/// This stub has only two click actions; Infragistics also has others, such as Default,
	/// RowSelect and CellSelect.
	/// </summary>
	public enum CellClickAction { EditAndSelectText, Edit }
	/// <summary>
	/// Only two of the Infragistics header click actions are here; that enum also has Default and
	/// Select, among others.
	/// </summary>
	public enum HeaderClickAction { SortMulti, SortSingle }
	public enum ScrollBounds { ScrollToFill }
	public enum ScrollStyle { Immediate }
	public enum ViewStyleBand { OutlookGroupBy }
	public enum RowSizing { Fixed, Default }
	public enum AllowColSwapping { NotAllowed }
	public enum AllowColMoving { NotAllowed }
	public enum AllowColSizing { Default }
	public enum AutoFitStyle { ResizeAllColumns }
	public enum UltraGridAction { NextCell, ExitEditMode, EnterEditMode }
	public enum ColumnStyle { CheckBox }
	public enum FilterUIType { FilterRow }
	public enum SpecialRowSeparator { TemplateAddRow }

	public delegate void CellEventHandler(object sender, CellEventArgs e);
	public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
	public delegate void RowEventHandler(object sender, RowEventArgs e);
	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

	public class CellEventArgs : EventArgs
	{
		internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
		public UltraGridCell Cell { get; private set; }
	}

	public class BeforeCellUpdateEventArgs : System.ComponentModel.CancelEventArgs
	{
		internal BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
		public UltraGridCell Cell { get; private set; }
		public object NewValue { get; private set; }
	}

	public class RowEventArgs : EventArgs
	{
		internal RowEventArgs(UltraGridRow row) { Row = row; }
		/// <summary>
		/// Row is internal in this stub, whereas the Infragistics RowEventArgs exposes Row
		/// publicly.
		/// </summary>
		internal UltraGridRow Row { get; private set; }
	}

	public class InitializeLayoutEventArgs : EventArgs
	{
	}

	/// <summary>The grid's DisplayLayout.</summary>
	public class UltraGridLayout
	{
		readonly UltraGrid _grid;
		Appearance _appearance, _captionAppearance;
		UIElementBorderStyle _borderStyle = UIElementBorderStyle.Solid;
		ViewStyleBand? _viewStyleBand;
		AutoFitStyle? _autoFitStyle;

		internal UltraGridLayout(UltraGrid grid)
		{
			_grid = grid;
			Override = new UltraGridOverride(grid);
			GroupByBox = new GroupByBox(grid);
			Bands = new BandsCollection(grid);
			BandsSerializer = new BandsSerializer(Bands);
		}

		public Appearance Appearance { get { return _appearance ?? (_appearance = new Appearance()); } set { _appearance = value; _grid.LayoutChanged(); } }
		public BandsSerializer BandsSerializer { get; private set; }
		public BandsCollection Bands { get; private set; }
		public UIElementBorderStyle BorderStyle { get { return _borderStyle; } set { _borderStyle = value; _grid.LayoutChanged(); } }
		public DefaultableBoolean CaptionVisible { get; set; }
		public Appearance CaptionAppearance { get { return _captionAppearance ?? (_captionAppearance = new Appearance()); } }
		public GroupByBox GroupByBox { get; private set; }
		public int MaxColScrollRegions { get; set; }
		public int MaxRowScrollRegions { get; set; }
		public UltraGridOverride Override { get; private set; }
		public ScrollBounds ScrollBounds { get; set; }
		public ScrollStyle ScrollStyle { get; set; }
		public ViewStyleBand ViewStyleBand { get { return _viewStyleBand ?? ViewStyleBand.OutlookGroupBy; } set { _viewStyleBand = value; _grid.LayoutChanged(); } }
		internal bool OutlookGroupBy { get { return _viewStyleBand == ViewStyleBand.OutlookGroupBy; } }
		/// <summary>
		/// If never set, this property reads ResizeAllColumns while AutoFit stays false.
		/// Infragistics defaults AutoFitStyle to None.
		/// </summary>
		public AutoFitStyle AutoFitStyle { get { return _autoFitStyle ?? AutoFitStyle.ResizeAllColumns; } set { _autoFitStyle = value; _grid.LayoutChanged(); } }
		internal bool AutoFit { get { return _autoFitStyle == AutoFitStyle.ResizeAllColumns; } }
	}

	/// <summary>The area above the grid where columns are dropped to group rows by them.</summary>
	public class GroupByBox
	{
		readonly UltraGrid _grid;
		bool _hidden;
		internal GroupByBox(UltraGrid grid) { _grid = grid; }
		public Appearance Appearance { get; set; }
		public Appearance BandLabelAppearance { get; set; }
		public Appearance PromptAppearance { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public bool Hidden { get { return _hidden; } set { _hidden = value; _grid.LayoutChanged(); } }
	}

	/// <summary>Settings of the whole layout (DisplayLayout.Override) or of one band; unset band
	/// settings fall back to the layout's.</summary>
	public class UltraGridOverride
	{
		internal UltraGrid Grid;
		Appearance _activeCell, _activeRow, _cell, _rowAlternate, _row, _specialRowSeparator;
		internal DefaultableBoolean? allowRowFiltering, allowUpdate, rowSelectors;
		internal CellClickAction? cellClickAction;
		internal HeaderClickAction? headerClickAction;
		internal FilterUIType? filterUIType;

		internal UltraGridOverride(UltraGrid grid) { Grid = grid; }
		void Layout() { if (Grid != null) Grid.LayoutChanged(); }
		void Paint() { if (Grid != null) Grid.Repaint(); }

		public Appearance ActiveCellAppearance { get { return _activeCell ?? (_activeCell = new Appearance()); } set { _activeCell = value; Paint(); } }
		public Appearance ActiveRowAppearance { get { return _activeRow ?? (_activeRow = new Appearance()); } set { _activeRow = value; Paint(); } }
		internal Appearance ActiveRowAppearanceOrNull { get { return _activeRow; } }
		internal Appearance ActiveCellAppearanceOrNull { get { return _activeCell; } }
		public AllowColMoving AllowColMoving { get; set; }
		public AllowColSizing AllowColSizing { get; set; }
		public AllowColSwapping AllowColSwapping { get; set; }
		/// <summary>
		/// When unset, this stub reads AllowRowFiltering as False and AllowUpdate and RowSelectors
		/// as True. In Infragistics, an override's unset DefaultableBoolean properties read
		/// Default.
		/// </summary>
		public DefaultableBoolean AllowRowFiltering { get { return allowRowFiltering ?? DefaultableBoolean.False; } set { allowRowFiltering = value; Layout(); } }
		public DefaultableBoolean AllowUpdate { get { return allowUpdate ?? DefaultableBoolean.True; } set { allowUpdate = value; Layout(); } }
		public UIElementBorderStyle BorderStyleCell { get; set; }
		public UIElementBorderStyle BorderStyleRow { get; set; }
		public Appearance CardAreaAppearance { get; set; }
		public Appearance CellAppearance { get { return _cell ?? (_cell = new Appearance()); } set { _cell = value; Paint(); } }
		internal Appearance CellAppearanceOrNull { get { return _cell; } }
		/// <summary>
		/// When unset, this stub reads Edit, whereas Infragistics reads CellClickAction.Default.
		/// </summary>
		public CellClickAction CellClickAction { get { return cellClickAction ?? CellClickAction.Edit; } set { cellClickAction = value; Layout(); } }
		public int CellPadding { get; set; }
		public FilterUIType FilterUIType { get { return filterUIType ?? FilterUIType.FilterRow; } set { filterUIType = value; Layout(); } }
		public Appearance GroupByRowAppearance { get; set; }
		public Appearance HeaderAppearance { get; set; }
		/// <summary>
		/// When unset, this stub reads SortSingle, whereas Infragistics reads
		/// HeaderClickAction.Default. Unlike the other override setters, this setter does not
		/// relayout.
		/// </summary>
		public HeaderClickAction HeaderClickAction { get { return headerClickAction ?? HeaderClickAction.SortSingle; } set { headerClickAction = value; } }
		public HeaderStyle HeaderStyle { get; set; }
		public Appearance RowAlternateAppearance { get { return _rowAlternate ?? (_rowAlternate = new Appearance()); } }
		internal Appearance RowAlternateAppearanceOrNull { get { return _rowAlternate; } }
		public Appearance RowAppearance { get { return _row ?? (_row = new Appearance()); } set { _row = value; Paint(); } }
		internal Appearance RowAppearanceOrNull { get { return _row; } }
		public DefaultableBoolean RowSelectors { get { return rowSelectors ?? DefaultableBoolean.True; } set { rowSelectors = value; Layout(); } }
		public RowSizing RowSizing { get; set; }
		public SpecialRowSeparator SpecialRowSeparator { get; set; }
		public Appearance SpecialRowSeparatorAppearance { get { return _specialRowSeparator ?? (_specialRowSeparator = new Appearance()); } }
		public Appearance TemplateAddRowAppearance { get; set; }
	}

	public class BandsCollection : IEnumerable
	{
		internal readonly List<UltraGridBand> List = new List<UltraGridBand>();
		readonly UltraGrid _grid;
		internal BandsCollection(UltraGrid grid)
		{
			_grid = grid;
			// In this stub, Bands holds one keyless band from construction, before any data is
			// bound. In Infragistics, the bands follow the structure of the bound data.
			UltraGridBand band = new UltraGridBand("", -1);
			band.Grid = grid;
			List.Add(band);
		}
		public UltraGridBand this[int index] { get { return List[index]; } }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	/// <summary>Takes the bands the designer saved; the first becomes Bands[0].</summary>
	public class BandsSerializer
	{
		readonly BandsCollection _bands;
		internal BandsSerializer(BandsCollection bands) { _bands = bands; }
		public void Add(UltraGridBand band)
		{
			UltraGridBand old = _bands.List[0];
			band.Grid = old.Grid;
			_bands.List[0] = band;
		}
	}

	public class HeaderBase
	{
		readonly UltraGrid _grid;
		Appearance _appearance;
		string _caption;
		internal HeaderBase(UltraGrid grid, string caption) { _grid = grid; _caption = caption; }
		public Appearance Appearance { get { return _appearance ?? (_appearance = new Appearance()); } set { _appearance = value; } }
		public string Caption { get { return _caption; } set { _caption = value; if (_grid != null) _grid.LayoutChanged(); } }
	}

	/// <summary>One level of the data: here always the bound DataTable.</summary>
	public class UltraGridBand
	{
		UltraGrid _grid;
		internal UltraGrid Grid { get { return _grid; } set { _grid = value; if (_override != null) _override.Grid = value; } }
		int _colHeaderLines = 1, _groupHeaderLines = 1;
		bool _colHeadersVisible = true, _groupHeadersVisible = true;
		UltraGridOverride _override;

		/// <summary>
		/// This stub ignores key and parentIndex, so the band has no Key, unlike the Infragistics
		/// band, which has a Key.
		/// </summary>
		public UltraGridBand(string key, int parentIndex)
		{
			Columns = new ColumnsCollection();
			Groups = new GroupsCollection(this);
			SortedColumns = new SortedColumnsCollection(this);
		}

		public HeaderBase Header { get { return _header ?? (_header = new HeaderBase(null, "")); } }
		HeaderBase _header;
		public UltraGridOverride Override { get { return _override ?? (_override = new UltraGridOverride(Grid)); } }
		internal UltraGridOverride OverrideOrNull { get { return _override; } }
		public ColumnsCollection Columns { get; private set; }
		public GroupsCollection Groups { get; private set; }
		public SortedColumnsCollection SortedColumns { get; private set; }
		public int ColHeaderLines { get { return _colHeaderLines; } set { _colHeaderLines = value; Changed(); } }
		public int GroupHeaderLines { get { return _groupHeaderLines; } set { _groupHeaderLines = value; Changed(); } }
		public bool ColHeadersVisible { get { return _colHeadersVisible; } set { _colHeadersVisible = value; Changed(); } }
		public bool GroupHeadersVisible { get { return _groupHeadersVisible; } set { _groupHeadersVisible = value; Changed(); } }

		internal void Changed() { if (Grid != null) Grid.LayoutChanged(); }
	}

	public class ColumnsCollection : IEnumerable
	{
		internal readonly List<UltraGridColumn> List = new List<UltraGridColumn>();
		public UltraGridColumn this[string key]
		{
			get
			{
				UltraGridColumn c = Find(key);
				if (c == null) throw new KeyNotFoundException("Key not found: " + key);
				return c;
			}
		}
		internal UltraGridColumn Find(string key) { return List.Find(c => c.Key == key); }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	public class GroupsCollection : IEnumerable
	{
		readonly UltraGridBand _band;
		internal readonly List<UltraGridGroup> List = new List<UltraGridGroup>();
		internal GroupsCollection(UltraGridBand band) { _band = band; }

		public void Clear() { List.Clear(); _band.Changed(); }

		public UltraGridGroup Add(string key, string caption)
		{
			UltraGridGroup g = new UltraGridGroup(_band, key, caption);
			List.Add(g);
			_band.Changed();
			return g;
		}

		public UltraGridGroup this[string key]
		{
			get
			{
				UltraGridGroup g = List.Find(x => x.Key == key);
				if (g == null) throw new KeyNotFoundException("Key not found: " + key);
				return g;
			}
		}

		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	/// <summary>Columns under one header caption; the groups give the grid its header row.</summary>
	public class UltraGridGroup
	{
		internal UltraGridGroup(UltraGridBand band, string key, string caption)
		{
			Key = key;
			Header = new HeaderBase(band.Grid, caption);
			Columns = new GroupColumnsCollection(band);
		}
		internal string Key { get; private set; }
		public HeaderBase Header { get; private set; }
		public GroupColumnsCollection Columns { get; private set; }
	}

	public class GroupColumnsCollection
	{
		readonly UltraGridBand _band;
		internal readonly List<UltraGridColumn> List = new List<UltraGridColumn>();
		internal GroupColumnsCollection(UltraGridBand band) { _band = band; }
		public void Add(UltraGridColumn column)
		{
			foreach (UltraGridGroup g in _band.Groups.List) g.Columns.List.Remove(column);
			List.Add(column);
			_band.Changed();
		}
	}

	/// <summary>The columns the rows are sorted by, in order.</summary>
	public class SortedColumnsCollection
	{
		readonly UltraGridBand _band;
		internal readonly List<KeyValuePair<string, bool>> List = new List<KeyValuePair<string, bool>>();
		internal SortedColumnsCollection(UltraGridBand band) { _band = band; }

		public UltraGridColumn Add(string key, bool descending)
		{
			UltraGridColumn c = _band.Columns[key];
			List.RemoveAll(p => p.Key == key);
			List.Add(new KeyValuePair<string, bool>(key, descending));
			if (_band.Grid != null) _band.Grid.ApplySort();
			return c;
		}
	}

	public class UltraGridColumn
	{
		readonly UltraGridBand _band;
		bool _hidden;
		int _width, _minWidth;
		Activation _cellActivation = Activation.AllowEdit;
		Appearance _cellAppearance;
		ColumnStyle? _style;

		internal UltraGridColumn(UltraGridBand band, DataColumn dataColumn)
		{
			_band = band;
			DataColumn = dataColumn;
			Key = dataColumn.ColumnName;
			Header = new HeaderBase(band.Grid, Key);
			Editor = new EmbeddableEditorBase();
		}

		internal readonly DataColumn DataColumn;
		internal UltraGridBand Band { get { return _band; } }
		public string Key { get; private set; }
		public HeaderBase Header { get; private set; }
		public bool Hidden { get { return _hidden; } set { _hidden = value; _band.Changed(); } }
		public int Width { get { return _width; } set { _width = value; _band.Changed(); } }
		public int MinWidth { get { return _minWidth; } set { _minWidth = value; _band.Changed(); } }
		public Activation CellActivation { get { return _cellActivation; } set { _cellActivation = value; _band.Changed(); } }
		public Appearance CellAppearance { get { return _cellAppearance ?? (_cellAppearance = new Appearance()); } }
		internal Appearance CellAppearanceOrNull { get { return _cellAppearance; } }
		/// <summary>
		/// When never set, this property reads CheckBox while IsCheckBox stays false. Infragistics
		/// reads ColumnStyle.Default for an unset style.
		/// </summary>
		public ColumnStyle Style { get { return _style ?? ColumnStyle.CheckBox; } set { _style = value; _band.Changed(); } }
		internal bool IsCheckBox { get { return _style == ColumnStyle.CheckBox; } }
		public EmbeddableEditorBase Editor { get; private set; }
	}

	public class RowsCollection : IEnumerable
	{
		readonly UltraGrid _grid;
		internal RowsCollection(UltraGrid grid) { _grid = grid; }
		public int Count { get { return _grid.RowCountInternal; } }
		public UltraGridRow this[int index] { get { return _grid.RowAt(index); } }
		public IEnumerator GetEnumerator()
		{
			int n = Count;
			for (int i = 0; i < n; i++) yield return _grid.RowAt(i);
		}
	}

	/// <summary>A data row as the grid shows it; kept per DataRow for the life of one binding.</summary>
	public class UltraGridRow
	{
		readonly UltraGrid _grid;
		Activation _activation = Activation.AllowEdit;
		internal readonly DataRow DataRow;
		internal readonly Dictionary<UltraGridColumn, UltraGridCell> CellMap = new Dictionary<UltraGridColumn, UltraGridCell>();

		internal UltraGridRow(UltraGrid grid, DataRow row)
		{
			_grid = grid;
			DataRow = row;
			Cells = new CellsCollection(this);
		}

		internal UltraGrid Grid { get { return _grid; } }
		public Activation Activation { get { return _activation; } set { _activation = value; _grid.Repaint(); } }
		public CellsCollection Cells { get; private set; }

		internal UltraGridCell CellFor(UltraGridColumn column)
		{
			UltraGridCell cell;
			if (!CellMap.TryGetValue(column, out cell)) CellMap[column] = cell = new UltraGridCell(this, column);
			return cell;
		}
	}

	public class CellsCollection
	{
		readonly UltraGridRow _row;
		internal CellsCollection(UltraGridRow row) { _row = row; }
		public UltraGridCell this[string key] { get { return _row.CellFor(_row.Grid.Band.Columns[key]); } }
		public UltraGridCell this[int index] { get { return _row.CellFor(_row.Grid.Band.Columns.List[index]); } }
	}

	public class UltraGridCell
	{
		Appearance _appearance;
		internal UltraGridCell(UltraGridRow row, UltraGridColumn column) { Row = row; Column = column; }

		public UltraGridRow Row { get; private set; }
		public UltraGridColumn Column { get; private set; }
		/// <summary>The text shown, or while the cell is edited the editor's current text.</summary>
		public string Text { get { return Row.Grid.CellText(this); } }
		public Appearance Appearance { get { return _appearance ?? (_appearance = new Appearance()); } }
		internal Appearance AppearanceOrNull { get { return _appearance; } }
	}
}
