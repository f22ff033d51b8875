// Stands in for the Infragistics toolbars (Infragistics.Win.UltraWinToolbars) on plain Windows
// Forms ToolStrips: a manager with root tools, toolbars holding instances of them, and dock areas
// on the form's edges that hold the toolbars.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum ToolbarStyle { OfficeXP }
	public enum DockedPosition { Left, Right, Top, Bottom }
	public enum GrabHandleStyle { None, Hidden }
	public enum ToolDisplayStyle { ImageAndText }

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
	public delegate void ToolEventHandler(object sender, ToolEventArgs e);

	public class ToolClickEventArgs : EventArgs
	{
		internal ToolClickEventArgs(ToolBase tool) { Tool = tool; }
		public ToolBase Tool { get; private set; }
	}

	public class ToolEventArgs : EventArgs
	{
		internal ToolEventArgs(ToolBase tool) { Tool = tool; }
		/// <summary>
		/// Tool is internal in this stub, so a ToolValueChanged handler outside this assembly
		/// cannot read which tool changed; in the real ToolEventArgs, Tool is public.
		/// </summary>
		internal ToolBase Tool { get; private set; }
	}

	/// <summary>Owns the toolbars and the root tools of one form.</summary>
	public class UltraToolbarsManager : Component, ISupportInitialize
	{
		readonly List<UltraToolbarsDockArea> _areas = new List<UltraToolbarsDockArea>();
		Appearance _appearance, _dockAreaAppearance;

		public UltraToolbarsManager(IContainer container)
		{
			if (container != null) container.Add(this);
			Toolbars = new ToolbarsCollection(this);
			Tools = new RootToolsCollection(this);
			ToolbarSettings = new ToolbarSettings();
		}

		public int DesignerFlags { get; set; }
		public Control DockWithinContainer { get; set; }
		public Type DockWithinContainerBaseType { get; set; }
		/// <summary>
		/// Style is stored but never read: the strips always use the system renderer, unlike the
		/// real manager, which draws its toolbars in the chosen style.
		/// </summary>
		public ToolbarStyle Style { get; set; }
		public bool LockToolbars { get; set; }
		public bool UseLargeImagesOnMenu { get; set; }
		public bool UseLargeImagesOnToolbar { get; set; }
		public ToolbarSettings ToolbarSettings { get; private set; }
		public Appearance Appearance { get { return _appearance ?? (_appearance = new Appearance()); } }
		public Appearance DockAreaAppearance { get { return _dockAreaAppearance ?? (_dockAreaAppearance = new Appearance()); } }
		public ToolbarsCollection Toolbars { get; private set; }
		public RootToolsCollection Tools { get; private set; }

		public event ToolClickEventHandler ToolClick;
		public event ToolEventHandler ToolValueChanged;

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }

		internal void Register(UltraToolbarsDockArea area)
		{
			if (!_areas.Contains(area)) _areas.Add(area);
			PlaceToolbars();
		}

		/// <summary>Puts each toolbar's strip into the dock area of its position.</summary>
		internal void PlaceToolbars()
		{
			foreach (UltraToolbar bar in Toolbars)
			{
				UltraToolbarsDockArea area = _areas.Find(a => a.DockedPosition == bar.DockedPosition);
				if (area != null && bar.Strip.Parent != area) area.Controls.Add(bar.Strip);
			}
			foreach (UltraToolbarsDockArea a in _areas) a.FitToContent();
		}

		internal void OnToolClick(ToolBase tool) { ToolClick?.Invoke(this, new ToolClickEventArgs(tool)); }
		internal void OnToolValueChanged(ToolBase tool) { ToolValueChanged?.Invoke(this, new ToolEventArgs(tool)); }
	}

	/// <summary>Settings shared by all toolbars of a manager.</summary>
	public class ToolbarSettings
	{
		Appearance _appearance;
		public Appearance Appearance { get { return _appearance ?? (_appearance = new Appearance()); } }
	}

	/// <summary>One edge of the form; holds the toolbars docked there and sizes itself to them.</summary>
	public class UltraToolbarsDockArea : Panel
	{
		DockedPosition _position = DockedPosition.Top;
		UltraToolbarsManager _manager;

		public DockedPosition DockedPosition
		{
			get { return _position; }
			set
			{
				_position = value;
				Dock = value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right
					: value == DockedPosition.Bottom ? DockStyle.Bottom : DockStyle.Top;
				FitToContent();
			}
		}

		public UltraToolbarsManager ToolbarsManager
		{
			get { return _manager; }
			set { _manager = value; if (value != null) value.Register(this); }
		}

		internal void FitToContent()
		{
			bool vertical = _position == DockedPosition.Left || _position == DockedPosition.Right;
			int size = 0;
			foreach (Control c in Controls)
			{
				if (!c.Visible && c.Parent != null && c.Parent.Visible) continue;
				Size pref = c.AutoSize ? c.GetPreferredSize(Size.Empty) : c.Size;
				size += vertical ? pref.Width : pref.Height;
			}
			if (vertical) Width = size; else Height = size;
		}

		protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); FitToContent(); }
		protected override void OnControlRemoved(ControlEventArgs e) { base.OnControlRemoved(e); FitToContent(); }
	}

	public class ToolbarsCollection : IEnumerable
	{
		readonly UltraToolbarsManager _manager;
		readonly List<UltraToolbar> _list = new List<UltraToolbar>();
		internal ToolbarsCollection(UltraToolbarsManager manager) { _manager = manager; }

		public UltraToolbar AddToolbar(string key)
		{
			UltraToolbar bar = new UltraToolbar(_manager, key);
			_list.Add(bar);
			_manager.PlaceToolbars();
			return bar;
		}

		public UltraToolbar this[string key]
		{
			get
			{
				UltraToolbar bar = _list.Find(b => b.Key == key);
				if (bar == null) throw new KeyNotFoundException("No toolbar with key " + key);
				return bar;
			}
		}

		public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
	}

	/// <summary>A toolbar: a ToolStrip in a dock area showing instances of root tools.</summary>
	public class UltraToolbar
	{
		readonly UltraToolbarsManager _manager;
		DockedPosition _position = DockedPosition.Top;
		internal readonly ToolStrip Strip = new ToolStrip();

		internal UltraToolbar(UltraToolbarsManager manager, string key)
		{
			_manager = manager;
			Key = key;
			Settings = new UltraToolbarSettings(this);
			Tools = new ToolsCollection(manager, this);
			Strip.Dock = DockStyle.Top;
			Strip.GripStyle = ToolStripGripStyle.Hidden;
			Strip.RenderMode = ToolStripRenderMode.System;
			Strip.ShowItemToolTips = true;
			Strip.Font = Control.DefaultFont;
			Strip.CanOverflow = false;
			Strip.SizeChanged += delegate { FitSprings(); };
		}

		internal string Key { get; private set; }
		internal UltraToolbarsManager Manager { get { return _manager; } }
		/// <summary>
		/// IsMainMenuBar is stored but never read, so a main menu bar is laid out like any other
		/// toolbar here, while the real manager gives it menu-bar behaviour and placement.
		/// </summary>
		public bool IsMainMenuBar { get; set; }
		public bool Visible { get { return Strip.Visible; } set { Strip.Visible = value; _manager.PlaceToolbars(); } }
		public DockedPosition DockedPosition
		{
			get { return _position; }
			set
			{
				_position = value;
				bool vertical = value == DockedPosition.Left || value == DockedPosition.Right;
				Strip.Dock = vertical ? DockStyle.Fill : DockStyle.Top;
				Strip.LayoutStyle = vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
				_manager.PlaceToolbars();
			}
		}
		public UltraToolbarSettings Settings { get; private set; }
		public ToolsCollection Tools { get; private set; }

		/// <summary>Lays the strip out again from its tool instances, separators before groups.</summary>
		internal void Rebuild()
		{
			Strip.SuspendLayout();
			Strip.Items.Clear();
			Size large = _manager.UseLargeImagesOnToolbar ? new Size(32, 32) : new Size(16, 16);
			Strip.ImageScalingSize = large;
			Color back = _manager.ToolbarSettings.Appearance.BackColor;
			if (!back.IsEmpty) Strip.BackColor = back;
			foreach (ToolBase tool in Tools.Items)
			{
				if (tool.InstanceProps.IsFirstInGroup && Strip.Items.Count > 0) Strip.Items.Add(new ToolStripSeparator());
				ToolStripItem item = tool.Item;
				tool.Refresh();
				if (item is ToolStripButton) SizeButton(item, large);
				Strip.Items.Add(item);
			}
			int height = 25;
			foreach (ToolStripItem item in Strip.Items) height = Math.Max(height, item.Height + item.Margin.Vertical + Strip.Padding.Vertical + 2);
			Strip.AutoSize = false;
			Strip.Height = height;
			Strip.ResumeLayout(true);
			FitSprings();
			_manager.PlaceToolbars();
		}

		/// <summary>Gives a button a fixed size for its image and caption, placed as Settings say.</summary>
		void SizeButton(ToolStripItem item, Size imageSize)
		{
			bool below = Settings.CaptionPlacement == TextPlacement.BelowImage;
			item.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
			item.TextImageRelation = below ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
			item.ImageScaling = ToolStripItemImageScaling.SizeToFit;
			Size text = TextRenderer.MeasureText(item.Text ?? "", Strip.Font);
			Size image = item.Image == null ? Size.Empty : imageSize;
			item.AutoSize = false;
			item.Size = below ? new Size(Math.Max(image.Width, text.Width) + 12, image.Height + text.Height + 8)
				: new Size(image.Width + text.Width + 14, Math.Max(image.Height, text.Height) + 8);
		}

		bool _fitting;
		/// <summary>A spring label takes the width the other items leave, pushing the rest right.</summary>
		internal void FitSprings()
		{
			if (_fitting) return;
			List<ToolStripItem> springs = new List<ToolStripItem>();
			int used = Strip.Padding.Horizontal + 4;
			foreach (ToolBase tool in Tools.Items)
			{
				if (tool is LabelTool && tool.SharedProps.Spring) springs.Add(tool.Item);
			}
			if (springs.Count == 0) return;
			foreach (ToolStripItem item in Strip.Items)
			{
				if (!springs.Contains(item)) used += item.Width + item.Margin.Horizontal;
				else used += item.Margin.Horizontal;
			}
			_fitting = true;
			try
			{
				int each = Math.Max(0, (Strip.DisplayRectangle.Width - used) / springs.Count);
				foreach (ToolStripItem s in springs) { s.AutoSize = false; s.Width = each; }
			}
			finally { _fitting = false; }
		}
	}

	public class UltraToolbarSettings
	{
		readonly UltraToolbar _bar;
		TextPlacement _captionPlacement = TextPlacement.BelowImage;
		internal UltraToolbarSettings(UltraToolbar bar) { _bar = bar; }
		/// <summary>
		/// GrabHandleStyle and ToolDisplayStyle are stored but never read; the grip is always
		/// hidden by the UltraToolbar constructor, whereas the real toolbar shows or hides its grab
		/// handle as this setting says.
		/// </summary>
		public GrabHandleStyle GrabHandleStyle { get; set; }
		public TextPlacement CaptionPlacement { get { return _captionPlacement; } set { _captionPlacement = value; _bar.Rebuild(); } }
		public ToolDisplayStyle ToolDisplayStyle { get; set; }
	}

	/// <summary>The manager's root tools, by key.</summary>
	public class RootToolsCollection
	{
		readonly UltraToolbarsManager _manager;
		readonly List<ToolBase> _list = new List<ToolBase>();
		internal RootToolsCollection(UltraToolbarsManager manager) { _manager = manager; }

		public void Add(ToolBase tool)
		{
			tool.Manager = _manager;
			_list.Add(tool);
		}

		internal ToolBase Find(string key) { return _list.Find(t => t.Key == key); }
	}

	/// <summary>The tool instances on one toolbar, in display order.</summary>
	public class ToolsCollection
	{
		readonly UltraToolbarsManager _manager;
		readonly UltraToolbar _bar;
		internal readonly List<ToolBase> Items = new List<ToolBase>();
		internal ToolsCollection(UltraToolbarsManager manager, UltraToolbar bar) { _manager = manager; _bar = bar; }

		/// <summary>Places an instance of the root tool with this key on the toolbar.</summary>
		public ToolBase AddTool(string key)
		{
			ToolBase root = _manager.Tools.Find(key);
			if (root == null) throw new ArgumentException("No root tool with key " + key);
			ToolBase instance = root.CreateInstance();
			instance.Manager = _manager;
			instance.Root = root;
			instance.Toolbar = _bar;
			Items.Add(instance);
			_bar.Rebuild();
			return instance;
		}

		public bool Exists(string key) { return Items.Exists(t => t.Key == key); }

		public ToolBase this[string key]
		{
			get
			{
				ToolBase tool = Items.Find(t => t.Key == key);
				if (tool == null) throw new KeyNotFoundException("No tool with key " + key);
				return tool;
			}
		}
	}

	/// <summary>Properties shared by a root tool and all its instances.</summary>
	public class SharedProps
	{
		internal readonly List<ToolBase> Tools = new List<ToolBase>();
		string _caption, _toolTipText;
		bool _enabled = true, _spring;
		int _width;
		internal bool Checked;

		internal SharedProps() { AppearancesLarge = new AppearancesHolder(this); }

		public string Caption { get { return _caption; } set { _caption = value; Changed(); } }
		public string ToolTipText { get { return _toolTipText; } set { _toolTipText = value; Changed(); } }
		public AppearancesHolder AppearancesLarge { get; private set; }
		public int Width { get { return _width; } set { _width = value; Changed(); } }
		public bool Spring { get { return _spring; } set { _spring = value; Changed(); } }
		public bool Enabled { get { return _enabled; } set { _enabled = value; Changed(); } }

		internal void Changed()
		{
			foreach (ToolBase t in Tools) t.Refresh();
		}
	}

	public class AppearancesHolder
	{
		readonly SharedProps _owner;
		internal AppearancesHolder(SharedProps owner) { _owner = owner; Appearance = new Appearance(); }
		public Appearance Appearance { get; private set; }
	}

	/// <summary>Properties of one placed instance of a tool.</summary>
	public class InstanceProps
	{
		readonly ToolBase _tool;
		string _caption;
		bool _isFirstInGroup;
		internal InstanceProps(ToolBase tool) { _tool = tool; }
		public string Caption { get { return _caption; } set { _caption = value; _tool.Refresh(); } }
		public bool IsFirstInGroup
		{
			get { return _isFirstInGroup; }
			set { _isFirstInGroup = value; if (_tool.Toolbar != null) _tool.Toolbar.Rebuild(); }
		}
	}

	/// <summary>What all tools have: a key, shared and instance properties, and on a toolbar a
	/// ToolStrip item.</summary>
	public abstract class ToolBase
	{
		ToolStripItem _item;
		UIElement _element;

		protected ToolBase(string key)
		{
			Key = key;
			SharedProps = new SharedProps();
			SharedProps.Tools.Add(this);
			InstanceProps = new InstanceProps(this);
		}

		public string Key { get; private set; }
		public SharedProps SharedProps { get; private set; }
		public InstanceProps InstanceProps { get; private set; }
		public UIElement UIElement
		{
			get
			{
				if (Toolbar == null || _item == null || _item.Owner == null) return null;
				return _element ?? (_element = new UIElement(_item));
			}
		}

		internal UltraToolbarsManager Manager;
		internal ToolBase Root;
		internal UltraToolbar Toolbar;

		internal ToolStripItem Item
		{
			get
			{
				if (_item == null)
				{
					_item = CreateItem();
					_item.Click += delegate { OnItemClick(); };
				}
				return _item;
			}
		}

		/// <summary>Makes the toolbar instance: same type and key, the same SharedProps.</summary>
		internal ToolBase CreateInstance()
		{
			ToolBase instance = NewOfSameType(Key);
			instance.SharedProps.Tools.Remove(instance);
			instance.SharedProps = SharedProps;
			SharedProps.Tools.Add(instance);
			CopyTo(instance);
			return instance;
		}

		internal abstract ToolBase NewOfSameType(string key);
		internal virtual void CopyTo(ToolBase instance) { }
		internal abstract ToolStripItem CreateItem();

		internal virtual void OnItemClick() { }

		/// <summary>Shows the current caption, image, tooltip and enabled state on the item.</summary>
		internal virtual void Refresh()
		{
			if (_item == null) return;
			_item.Text = InstanceProps.Caption ?? SharedProps.Caption ?? "";
			_item.ToolTipText = SharedProps.ToolTipText;
			_item.Enabled = SharedProps.Enabled;
			_item.Image = SharedProps.AppearancesLarge.Appearance.Image;
			_item.Invalidate();
		}
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key) : base(key) { }

		public event ToolClickEventHandler ToolClick;

		internal override ToolBase NewOfSameType(string key) { return new ButtonTool(key); }
		internal override ToolStripItem CreateItem() { return new ToolStripButton(); }

		internal override void OnItemClick()
		{
			if (!SharedProps.Enabled) return;
			RaiseClick();
		}

		internal void RaiseClick()
		{
			ToolClickEventArgs e = new ToolClickEventArgs(this);
			ButtonTool root = Root as ButtonTool;
			if (root != null && root != this) root.ToolClick?.Invoke(root, e);
			ToolClick?.Invoke(this, e);
			if (Manager != null) Manager.OnToolClick(this);
		}
	}

	/// <summary>A button that stays pressed. A user's click flips Checked before ToolClick.</summary>
	public class StateButtonTool : ButtonTool
	{
		public StateButtonTool(string key) : base(key) { }

		public bool Checked
		{
			get { return SharedProps.Checked; }
			set
			{
				if (SharedProps.Checked == value) return;
				SharedProps.Checked = value;
				SharedProps.Changed();
				if (Manager != null) Manager.OnToolValueChanged(this);
			}
		}

		internal override ToolBase NewOfSameType(string key) { return new StateButtonTool(key); }

		internal override void OnItemClick()
		{
			if (!SharedProps.Enabled) return;
			Checked = !Checked;
			RaiseClick();
		}

		internal override void Refresh()
		{
			base.Refresh();
			ToolStripButton b = Toolbar == null ? null : Item as ToolStripButton;
			if (b != null) b.Checked = Checked;
		}
	}

	/// <summary>Text on the toolbar; with Spring it fills the free width.</summary>
	public class LabelTool : ToolBase
	{
		public LabelTool(string key) : base(key) { }
		internal override ToolBase NewOfSameType(string key) { return new LabelTool(key); }
		internal override ToolStripItem CreateItem() { return new ToolStripLabel(); }
		internal override void CopyTo(ToolBase instance) { instance.InstanceProps.Caption = InstanceProps.Caption; }
		internal override void Refresh()
		{
			base.Refresh();
			if (Toolbar != null && SharedProps.Width > 0 && !SharedProps.Spring) { Item.AutoSize = false; Item.Width = SharedProps.Width; }
		}
	}

	/// <summary>Hosts a control on the toolbar. The control is read when the tool is placed.</summary>
	public class ControlContainerTool : ToolBase
	{
		public ControlContainerTool(string key) : base(key) { }

		public Control Control { get; set; }

		internal override ToolBase NewOfSameType(string key) { return new ControlContainerTool(key); }
		internal override void CopyTo(ToolBase instance) { ((ControlContainerTool)instance).Control = Control; }
		internal override ToolStripItem CreateItem()
		{
			Control c = Control ?? new Panel();
			Font font = c.Font;
			ToolStripControlHost host = new ToolStripControlHost(c);
			host.Font = font;
			host.AutoSize = false;
			host.Size = c.Size;
			return host;
		}
		internal override void Refresh()
		{
			if (Toolbar == null) return;
			Item.ToolTipText = SharedProps.ToolTipText;
			Item.Enabled = SharedProps.Enabled;
		}
	}
}
