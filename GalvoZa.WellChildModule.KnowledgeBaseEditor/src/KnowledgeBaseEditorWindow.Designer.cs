using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class KnowledgeBaseEditorWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;

		private Infragistics.Win.UltraWinGrid.UltraGrid		kbGrid;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea	_Form1_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea	_Form1_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea	_Form1_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Bottom;

        private GalvoZa.BMXNet.WinForm.WinFramework _framework;
        private GalvoZa.BMXNet.RemoteSession       _remoteSession;

		public 		Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarManager;
		private MenuItem showFilterMenu;
		private MenuItem showGroupByMenu;
		private MenuItem menuItem9;
		private MenuItem menuItem7;
		private MenuItem viewMenu;
		private MenuItem changeEditorMenuItem;
		private MenuItem menuItem10;
		private MenuItem menuItem6;
		private System.ComponentModel.IContainer components;


		public KnowledgeBaseEditorWindow()
		{
			InitializeComponent();
		}

		// Mono creates the window again after a Load that closed it, and fails on the gone handle.
		protected override void OnCreateControl()
		{
			if (!IsDisposed) base.OnCreateControl();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KnowledgeBaseEditorWindow));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.changeEditorMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.viewMenu = new System.Windows.Forms.MenuItem();
			this.showFilterMenu = new System.Windows.Forms.MenuItem();
			this.showGroupByMenu = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.kbGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this._Form1_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form1_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form1_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form1_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.toolbarManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			((System.ComponentModel.ISupportInitialize)(this.kbGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.viewMenu,
            this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem5,
            this.menuItem7,
            this.menuItem4,
            this.changeEditorMenuItem,
            this.menuItem6,
            this.menuItem10,
            this.menuItem3});
			this.menuItem1.Text = "RPMS";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = "Save";
			this.menuItem1.Popup += new System.EventHandler(this.menuItem5_Popup);
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.Text = "Refresh";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// changeEditorMenuItem
			// 
			this.changeEditorMenuItem.Index = 3;
			this.changeEditorMenuItem.Text = "Change Editor...";
			this.changeEditorMenuItem.Click += new System.EventHandler(this.changeEditorMenuItem_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "Change Division...";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 6;
			this.menuItem3.Text = "E&xit";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// viewMenu
			// 
			this.viewMenu.Index = 1;
			this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.showFilterMenu,
            this.showGroupByMenu});
			this.viewMenu.Text = "View";
			// 
			// showFilterMenu
			// 
			this.showFilterMenu.Index = 0;
			this.showFilterMenu.Text = "Show Filter";
			this.showFilterMenu.Click += new System.EventHandler(this.showFilterMenu_Click);
			// 
			// showGroupByMenu
			// 
			this.showGroupByMenu.Index = 1;
			this.showGroupByMenu.Text = "Show Group By";
			this.showGroupByMenu.Click += new System.EventHandler(this.showGroupByMenu_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9});
			this.menuItem2.Text = "Help";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 0;
			this.menuItem9.Text = "About...";
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// kbGrid
			// 
			this.kbGrid.AfterExitEditMode += new System.EventHandler(this.kbGrid_AfterExitEditMode);
			this.kbGrid.DisplayLayout.GroupByBox.Hidden = true;
			this.kbGrid.DisplayLayout.MaxColScrollRegions = 1;
			this.kbGrid.DisplayLayout.MaxRowScrollRegions = 1;
			this.kbGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			this.kbGrid.DisplayLayout.Override.CellPadding = 0;
			this.kbGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
			this.kbGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.kbGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.kbGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			this.kbGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.kbGrid.ExitEditModeOnLeave = false;
			this.kbGrid.Location = new System.Drawing.Point(0, 0);
			this.kbGrid.Name = "kbGrid";
			this.kbGrid.Size = new System.Drawing.Size(936, 356);
			this.kbGrid.TabIndex = 0;
			this.kbGrid.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_AfterCellUpdate);
			this.kbGrid.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.kbGrid_AfterRowUpdate);
			this.kbGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.kbGrid_InitializeLayout);
			this.kbGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_CellChange);
			// 
			// _Form1_Toolbars_Dock_Area_Left
			// 
			this._Form1_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Form1_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
			this._Form1_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._Form1_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Form1_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
			this._Form1_Toolbars_Dock_Area_Left.Name = "_Form1_Toolbars_Dock_Area_Left";
			this._Form1_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 356);
			this._Form1_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarManager;
			// 
			// _Form1_Toolbars_Dock_Area_Right
			// 
			this._Form1_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Form1_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
			this._Form1_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._Form1_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Form1_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(936, 0);
			this._Form1_Toolbars_Dock_Area_Right.Name = "_Form1_Toolbars_Dock_Area_Right";
			this._Form1_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 356);
			this._Form1_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarManager;
			// 
			// _Form1_Toolbars_Dock_Area_Top
			// 
			this._Form1_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Form1_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
			this._Form1_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._Form1_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Form1_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._Form1_Toolbars_Dock_Area_Top.Name = "_Form1_Toolbars_Dock_Area_Top";
			this._Form1_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(936, 0);
			this._Form1_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarManager;
			// 
			// _Form1_Toolbars_Dock_Area_Bottom
			// 
			this._Form1_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._Form1_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
			this._Form1_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._Form1_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Form1_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 356);
			this._Form1_Toolbars_Dock_Area_Bottom.Name = "_Form1_Toolbars_Dock_Area_Bottom";
			this._Form1_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(936, 0);
			this._Form1_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarManager;
			// 
			// toolbarManager
			// 
			this.toolbarManager.DesignerFlags = 1;
			this.toolbarManager.DockWithinContainer = this;
			this.toolbarManager.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
			this.toolbarManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarManager_ToolClick);
			this.toolbarManager.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.toolbarManager_ToolValueChanged);
			// 
			// KnowledgeBaseEditorWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(936, 356);
			this.Controls.Add(this.kbGrid);
			this.Controls.Add(this._Form1_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._Form1_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._Form1_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._Form1_Toolbars_Dock_Area_Bottom);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "KnowledgeBaseEditorWindow";
			this.Text = "PCC+ Knowledgebase + Well Child Patient Education";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.kbGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new KnowledgeBaseEditorWindow());
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			SaveChanges();
		}

		public void SaveChanges() 
		{
		        if(this.ActiveEditor != null) 
		        {
		                Cursor = Cursors.WaitCursor;
		                bool status = false;
		                try 
		                {
		                        status = this.ActiveEditor.SaveChanges();
		                }
		                finally 
		                {
		                        Cursor = Cursors.Default;
		                }

			        if(status) 
			        {
			                IsDirty = false;
			                MessageBox.Show("Successfully saved changes.");
			        } 
			        else
			        {
			                MessageBox.Show("Unable to save changes.");
			        }
			}
		        UpdateCues();
		}

        private System.Collections.Generic.List<Editor> _editors = new List<Editor>();
        private Editor _activeEditor;

		public List<Editor> Editors
		{
		        get { return _editors; }
		        set { _editors = value; }
		}

        public BMXNet.WinForm.WinFramework Framework
        {
                get { return _framework; }
                set { _framework = value; }
        }

        public BMXNet.RemoteSession RemoteSession
        {
                get { return _remoteSession; }
                set { _remoteSession = value; }
        }

        public BMXNet.LocalSession LocalSession
        {
                get { return this.Framework.LocalSession; }
        }

		private void Form1_Load(object sender, EventArgs e)
		{
			ActiveEditor = new NoEditor();
			UpdateTitle();
			Editors.Add(new PatientEducationTopicsEditor());
			Editors.Add(new AutismScreeningQuestionsEditor());
			Editors.Add(new DevelopmentScreeningQuestionsEditor());
			Editors.Add(new PeriodicExamsEditor());
			UpdateTitle();

            Framework = BMXNet.WinForm.WinFramework.CreateWithNetworkBroker(true);
            Framework.LoadSettings(BMXNet.WinForm.Configuration.LocalPersistentStore.CreateIn(Environment.SpecialFolder.LocalApplicationData, BMXNet.Util.EntryAssemblyInfo.AssemblyCompany + "/" + BMXNet.Util.EntryAssemblyInfo.AssemblyProduct, false), "settings");
            Framework.LoadConnectionSpecs(BMXNet.WinForm.Configuration.LocalPersistentStore.CreateIn(Environment.SpecialFolder.LocalApplicationData, BMXNet.Util.EntryAssemblyInfo.AssemblyCompany + "/" + BMXNet.Util.EntryAssemblyInfo.AssemblyProduct, false), "connections");

            BMXNet.WinForm.LoginProcess loginProcess = Framework.CreateLoginProcess();
            if (loginProcess.HasDefaultConnectionWithUseWindowsAuth)
            {
                loginProcess.AttemptWindowsAuthLogin();
            }
            if (!loginProcess.WasLoginAttempted || !loginProcess.WasSuccessful)
            {
                loginProcess.AttemptUserInputLogin( "PCC+ Knowledgebase Editor" , 3, !Framework.Settengs.Get("lockedit", false), this);
            }

            if (!loginProcess.WasSuccessful)
            {
                this.Close();
                return;
            }

            if (Framework.User.Division == null)
            {
                if (!Framework.AttemptUserInputSetDivision("Set Initial Division", this))
                {
                    this.Close();
                    return;
                }
            }

            this.RemoteSession = Framework.PrimaryRemoteSession;

            try
            {
                string[] keys = {"PROVIDER", "VENZKBEDIT", "VENZMGUI"};
                if ( this.RemoteSession.User.HasSecurityKeys(keys).Count != keys.Length ) {
                    MessageBox.Show( this, "You are missing one of the following security keys:\n\n"+String.Join(", ",keys)+"\n\nContact your site manager.  The application will now exit." , "Login Failed" );
                    this.Close();
                    return;
                }
            }
            catch (BMXNet.BMXNetException ex)
            {
                MessageBox.Show(this, ex.Message, "Login Failed");
                this.Close();
                return;
            }

            Editor activeEditor = null;
            
            if (Framework.Settengs.Get("AutoOpen", false))
            {
	            foreach( Editor editor in Editors ) {
		            if ( editor.Title.Equals( Framework.Settengs.Get("AutoEditor", "")) ) {
			            activeEditor = editor;
		            }
	            }
            }
            if ( activeEditor == null ) {
                activeEditor = SelectEditor();
                if (!activeEditor.IsEditor)
                {
                    Close();
                    return;
                }
            }
            
            this.ActiveEditor = activeEditor;

			SetupToolBar();
			RefreshGrid();
			UpdateTitle();

		}

		protected void UpdateTitle()
		{
			this.Text = BMXNet.Util.EntryAssemblyInfo.AssemblyTitle + ( ActiveEditor == null ? "" : " - " + ActiveEditor.Title );
		}

		public Editor ActiveEditor
		{
		        get { return _activeEditor; }
		        set { 
		                _activeEditor = value; 
		                _activeEditor.RemoteSession = RemoteSession;
		        }
		}

		private bool IsAlt( )
		{
		        return ((ModifierKeys & Keys.Alt) == Keys.Alt);
		}

		public Editor SelectEditor( )
		{
			Editor activeEditor = new NoEditor();
			foreach ( Editor e in Editors ) {
				if ( e.Title.Equals( Framework.Settengs.Get("LastEditor", "")) ) {
					activeEditor = e;
				}
			}

			EditorSelectionDialog d = new EditorSelectionDialog();
			d.Editors = Editors;
			d.Editor = activeEditor;
			if (d.ShowDialog() == DialogResult.OK ) {
				Framework.BootStrapSettings.Set("LastEditor", d.Editor.Title);
				Framework.BootStrapSettings.Set("AutoEditor", d.Editor.Title);
				Framework.BootStrapSettings.Set("AutoOpen", d.AutoOpen);
				return d.Editor;
			}
			return new NoEditor();
		}

		public void CancelChanges()
		{

			if ( ActiveEditor.HasChanges() ) 
			{
				if ( MessageBox.Show( "Is it OK to discard your changes?" , "Cancel Changes" , MessageBoxButtons.OKCancel ) == DialogResult.OK )
				{
                                        RefreshGrid();
				}
			}
		}


		public void RefreshGrid()
		{
		        try
		        {
		                Cursor = Cursors.WaitCursor;

		                IsDirty = false;

				ActiveEditor.MainWindow = this;
				if ( ! IsAlt() )
				{

					ActiveEditor.RefreshData();
					if (!ActiveEditor.HasData) {
						MessageBox.Show( ActiveEditor.DataIssueMessage, "Unable to Access Data" );
						ActiveEditor = new NoEditor();
					}
					ActiveEditor.UpdateGrid(this.kbGrid);
				}
		                kbGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
                                kbGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
				kbGrid.DisplayLayout.Override.RowAlternateAppearance.BackColor = System.Drawing.Color.LightGray;

		                kbGrid.DisplayLayout.Override.FilterUIType = Infragistics.Win.UltraWinGrid.FilterUIType.FilterRow;
		                kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
		                kbGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
		                kbGrid.DisplayLayout.Override.SpecialRowSeparator = Infragistics.Win.UltraWinGrid.SpecialRowSeparator.TemplateAddRow;
		                kbGrid.DisplayLayout.Override.SpecialRowSeparatorAppearance.BackColor = System.Drawing.Color.DimGray;
		                kbGrid.DisplayLayout.GroupByBox.Hidden = true;

		                ResetTools();

		                UpdateCues();
		        } finally 
		        {
		                Cursor = Cursors.Default;
		        }
		}

		private bool _showFilter = false; 

		public bool ShowFilter
		{
		        get { return _showFilter; }
		        set { _showFilter = value; }
		}

		private bool _isDirty = false;
		public bool IsDirty
		{
		        get { return _isDirty; }
		        set { _isDirty = value; }
		}


		private bool _showGroupBy = false;
		public bool ShowGroupBy
		{
		        get { return _showGroupBy; }
		        set { _showGroupBy = value; }
		}

		public bool CloseEditor( ) {
			if (ActiveEditor.HasChanges()) 
			{
				DialogResult s = MessageBox.Show("Do you want to save the changes?" , "Closing Editor" , MessageBoxButtons.YesNoCancel );

				if ( s == DialogResult.Yes )
				{
				        try
				        {
				                Cursor = Cursors.WaitCursor;
				                SaveChanges();
				        }
				        finally
				        {
				                UpdateCues();
				                Cursor = Cursors.Default;
				        }
				        // A failed save keeps the editor and its changes open.
				        if (ActiveEditor.HasChanges()) return false;

				        this.ActiveEditor = new NoEditor();
				        return true;
				}
				else if ( s == DialogResult.Cancel )
				{
				        return false;
				}
				else // No
				{
				        this.ActiveEditor = new NoEditor();
				}
				return true;
			} 
			this.ActiveEditor = new NoEditor();

			return true;

		}

		public void CloseApplication()
		{
			try {
				if ( CloseEditor() ) {
					Close();
				}
			} catch (Exception e ) {
				System.Console.WriteLine( e.StackTrace );
				Close();
			}
		}

		private void menuItem3_Click(object sender, EventArgs e)
		{
		        CloseApplication();
		}

		private void menuItem7_Click(object sender, EventArgs e)
		{
			CancelChanges();
		}

		private void menuItem5_Popup(object sender, EventArgs e)
		{
			menuItem5.Enabled = ActiveEditor.HasChanges();
		}

		public void CheckTool(string aName, bool isChecked) 
		{
			if (toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) 
			{
				((Infragistics.Win.UltraWinToolbars.StateButtonTool)(toolbarManager.Toolbars["Primary"].Tools[aName])).Checked = isChecked;
			}
		}


		public bool isToolChecked(string aName) 
		{
			if (toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) 
			{
				return ((Infragistics.Win.UltraWinToolbars.StateButtonTool)(toolbarManager.Toolbars["Primary"].Tools[aName])).Checked;
			}
			return false;
		}


		public void EnabledTool(string aName, bool enabled) 
		{
			if (toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) 
			{
				toolbarManager.Toolbars["Primary"].Tools[aName].SharedProps.Enabled = enabled;

				if (toolbarManager.Toolbars["Primary"].Tools[aName].UIElement != null) 
				{
					toolbarManager.Toolbars["Primary"].Tools[aName].UIElement.Invalidate(false);
				}
			}
		}

		public Image ExtractEmbeddedImage( string aPath ) 
		{
			string tRes = "GalvoZa.WellChildModule.KnowledgeBaseEditor." + aPath;
			tRes = tRes.Replace("\\" , ".");
			return Image.FromStream( System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( tRes ) );
		}

		virtual protected void SetupToolBar() {
			toolbarManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.OfficeXP;

			toolbarManager.LockToolbars = true;
			toolbarManager.UseLargeImagesOnMenu = true;
			toolbarManager.UseLargeImagesOnToolbar = true;
			toolbarManager.ToolbarSettings.Appearance.BackColor = Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackColor2 = Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			toolbarManager.Appearance.BackColor = Color.White;
			toolbarManager.Appearance.BackColor2 = Color.White;
			toolbarManager.DockAreaAppearance.BackColor = Color.White;
			toolbarManager.DockAreaAppearance.BackColor2 = Color.White;


			Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolbar = toolbarManager.Toolbars.AddToolbar( "Primary" );
			mainToolbar.IsMainMenuBar = true;
			mainToolbar.Visible = true;
			mainToolbar.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			mainToolbar.Settings.GrabHandleStyle = Infragistics.Win.UltraWinToolbars.GrabHandleStyle.Hidden;
			mainToolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.BelowImage;

			Infragistics.Win.UltraWinToolbars.ButtonTool tool;

			tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( "SaveChanges" );
			/* Specify a caption for the tool */
			tool.SharedProps.Caption = "Save";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\check.png" );
			tool.SharedProps.ToolTipText = "Save Changes";
			toolbarManager.Tools.Add(tool);

			tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( "Refresh" );
			tool.SharedProps.Caption = "Refresh";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\refresh.png" );
			tool.SharedProps.ToolTipText = "Refresh data from RPMS";
			toolbarManager.Tools.Add(tool);

			tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( "Exit" );
			tool.SharedProps.Caption = "Exit";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\error.png" );
			tool.SharedProps.ToolTipText = "Exit Application";
			toolbarManager.Tools.Add(tool);

			tool = new Infragistics.Win.UltraWinToolbars.ButtonTool( "About" );
			tool.SharedProps.Caption = "About";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\about.png" );
			tool.SharedProps.ToolTipText = "About and Help";
			toolbarManager.Tools.Add(tool);

			tool = new Infragistics.Win.UltraWinToolbars.StateButtonTool( "Filter" );
			tool.SharedProps.Caption = "Filter";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\funnel.png" );
			tool.SharedProps.ToolTipText = "Toggle Filter Feature";
			toolbarManager.Tools.Add(tool);

			tool = new Infragistics.Win.UltraWinToolbars.StateButtonTool( "Group By" );
			tool.SharedProps.Caption = "Group By";
			tool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage( @"Icons\elements1.png" );
			tool.SharedProps.ToolTipText = "Toggle Group-By Feature";
			toolbarManager.Tools.Add(tool);

			Infragistics.Win.UltraWinToolbars.LabelTool ltool = new Infragistics.Win.UltraWinToolbars.LabelTool( "LeftRightSpacer" );

			/* Specify a caption for the tool */
			ltool.SharedProps.Width = 0;
			ltool.InstanceProps.Caption = "";
			ltool.SharedProps.Spring = true;
			toolbarManager.Tools.Add(ltool);

			mainToolbar.Tools.AddTool( "SaveChanges" ).InstanceProps.IsFirstInGroup = true;
			mainToolbar.Tools.AddTool( "Refresh" );
			mainToolbar.Tools.AddTool( "Exit" );
			mainToolbar.Tools.AddTool( "Filter" ).InstanceProps.IsFirstInGroup = true;
			mainToolbar.Tools.AddTool( "Group By" );
			mainToolbar.Tools.AddTool( "LeftRightSpacer" );
			mainToolbar.Tools.AddTool( "About" );


			mainToolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.BelowImage;
			mainToolbar.Settings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
		}

		private void kbGrid_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
		}

		private void toolbarManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{


			if ( e.Tool.Key.Equals( "SaveChanges" ) ) 
			{
				SaveChanges();
			} 
			else if ( e.Tool.Key.Equals( "Refresh" ) ) 
			{
				CancelChanges();
			} 
			else if ( e.Tool.Key.Equals( "Exit" ) ) 
			{
				CloseApplication();
			} 
			else if ( e.Tool.Key.Equals( "About" ) ) 
			{
				About();
			} 
			else if ( e.Tool.Key.Equals( "Filter" ) ) 
			{
				ShowFilter = isToolChecked( "Filter" );

				showFilterMenu.Checked = ShowFilter;
		                kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = ShowFilter ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
		                kbGrid.DisplayLayout.Override.AllowRowFiltering          = ShowFilter ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
			} 
			else if ( e.Tool.Key.Equals( "Group By" ) ) 
			{
		                ShowGroupBy = isToolChecked( "Group By" );
		                showGroupByMenu.Checked = ShowGroupBy;
		                kbGrid.DisplayLayout.GroupByBox.Hidden               = ! ShowGroupBy;
			} 
		}

		private void kbGrid_AfterRowUpdate(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
		{
			UpdateCues();
		}

		public void UpdateCues() 
		{
			bool hasChanges = IsDirty | ActiveEditor.HasChanges();
			EnabledTool( "SaveChanges" , hasChanges );
			EnabledTool( "Refresh"	   , hasChanges );
		}

		private void kbGrid_AfterCellUpdate(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			UpdateCues();
		}

		private void kbGrid_AfterExitEditMode(object sender, System.EventArgs e)
		{
			UpdateCues();
		}

		private void showFilterMenu_Click(object sender, System.EventArgs e)
		{
		        ShowFilter = ! ShowFilter;
		        showFilterMenu.Checked = ShowFilter;
			CheckTool( "Filter" , ShowFilter );
		        kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = ShowFilter ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
		        kbGrid.DisplayLayout.Override.AllowRowFiltering          = ShowFilter ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
		}

		private void showGroupByMenu_Click(object sender, System.EventArgs e)
		{
		        ShowGroupBy = ! ShowGroupBy;
		        showGroupByMenu.Checked = ShowGroupBy;
			CheckTool( "Group By" , ShowGroupBy );
		        kbGrid.DisplayLayout.GroupByBox.Hidden               = ! ShowGroupBy; 

		}

		public void ResetTools() 
		{
		        ShowGroupBy = true;
		        ShowFilter = true;
		        showGroupByMenu_Click( null , null );
		        showFilterMenu_Click( null , null );
		}

                private void toolbarManager_ToolValueChanged(object sender, Infragistics.Win.UltraWinToolbars.ToolEventArgs e)
		{
			System.Console.WriteLine( "hm" );
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			About();
		}

		public void About()
		{
			BMXNet.WinForm.AboutDialog form = new BMXNet.WinForm.AboutDialog();

			form.ShowDialog( this );
		}

		private void changeEditorMenuItem_Click(object sender, EventArgs e)
		{
			if (CloseEditor() ) {
				kbGrid.DataSource = null;
				this.ActiveEditor = SelectEditor();
				if ( this.ActiveEditor.IsEditor ) {
				      ResetTools();
 				      RefreshGrid();
				      UpdateTitle();
				} else {
 				      Close();
				}
			}
		}

		private void kbGrid_CellChange(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			kbGrid.UpdateData();
			UpdateCues();
		}

		private void menuItem6_Click(object sender, EventArgs e)
		{
			if ( Framework.AttemptUserInputSetDivision( "Change Division" , this ) ) {
				RefreshGrid();
			}
		}

	}
}
