/*
 * Hosts a set of module user controls in one tabbed window, behind a login. On Load it builds the
 * toolbar, creates the framework and loads its settings and connection specs, then logs the user
 * in, makes sure a division is set and checks security keys. Any failure in those steps closes the
 * window. After that it loads each module by reflection, wraps each one in a FrameworkComponent,
 * and gives it its own tab and Help menu item. The loaded controls are kept in a separate list so
 * Dispose can release them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;

using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Util;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.BMXNet.WinForm.Configuration;


namespace GalvoZa.WellChildModule.Desktop
{
	public class DesktopWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem helpMenu;
        private MenuItem aboutMenuItem;
        private UltraToolbarsManager toolbarManager;
        private UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _DesktopWindow_Toolbars_Dock_Area_Bottom;
        private MenuItem exitMenuItem;
        private Panel contentPanel;
        private TabControl componentFolder;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        /// <summary>
        /// Holds every module control that AttemptToAddComponentFromName created, so Dispose can
        /// release them even though they are also inside tab pages.
        /// </summary>
        private readonly List<IDisposable> _disposableComponents = new List<IDisposable>();
        private ArrayList _wcmComponents = new ArrayList();
        /// <summary>
        /// Order of this list sets both the tab order and the order of the module items in the Help
        /// menu.
        /// </summary>
        private List<FrameworkComponent> _frameworkComponents = new List<FrameworkComponent>();

		public DesktopWindow()
		{
			// The designer code sets IsMdiContainer to true, so the override on the next line only
			// sticks if it runs after this call.
			InitializeComponent();
			IsMdiContainer = false;	// no MDI child is ever opened, and Mono draws the MDI client over the module tabs
		}

		// Mono creates the window again after a Load that closed it, and fails on the gone handle.
		protected override void OnCreateControl()
		{
			if (!IsDisposed) base.OnCreateControl();
		}


		/// <summary>
		/// Designer components are disposed only when disposing is true, but the module controls
		/// are disposed on either path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

            foreach (IDisposable disposable in _disposableComponents)
            {
                // Each Dispose runs in its own try, so one failing module does not stop the rest
                // from being released.
                try
                {
                    disposable.Dispose();
                }
                catch { /* ignored */}
            }
            // Clearing the list means a second Dispose call does not dispose the same controls
            // again.
            _disposableComponents.Clear();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesktopWindow));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.exitMenuItem = new System.Windows.Forms.MenuItem();
            this.helpMenu = new System.Windows.Forms.MenuItem();
            this.aboutMenuItem = new System.Windows.Forms.MenuItem();
            this._DesktopWindow_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.toolbarManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._DesktopWindow_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._DesktopWindow_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._DesktopWindow_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.componentFolder = new System.Windows.Forms.TabControl();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).BeginInit();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.helpMenu});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem3,
            this.exitMenuItem});
            this.menuItem1.Text = "RPMS";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Change Division...";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Index = 2;
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // helpMenu
            // 
            this.helpMenu.Index = 1;
            this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.aboutMenuItem});
            this.helpMenu.Text = "Help";
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Index = 0;
            this.aboutMenuItem.Text = "About...";
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // _DesktopWindow_Toolbars_Dock_Area_Left
            // 
            this._DesktopWindow_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DesktopWindow_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._DesktopWindow_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._DesktopWindow_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DesktopWindow_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 25);
            this._DesktopWindow_Toolbars_Dock_Area_Left.Name = "_DesktopWindow_Toolbars_Dock_Area_Left";
            this._DesktopWindow_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 610);
            this._DesktopWindow_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarManager;
            // 
            // toolbarManager
            // 
            this.toolbarManager.DesignerFlags = 1;
            this.toolbarManager.DockWithinContainer = this;
            this.toolbarManager.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            // 
            // _DesktopWindow_Toolbars_Dock_Area_Right
            // 
            this._DesktopWindow_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DesktopWindow_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._DesktopWindow_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._DesktopWindow_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DesktopWindow_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(725, 25);
            this._DesktopWindow_Toolbars_Dock_Area_Right.Name = "_DesktopWindow_Toolbars_Dock_Area_Right";
            this._DesktopWindow_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 610);
            this._DesktopWindow_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarManager;
            // 
            // _DesktopWindow_Toolbars_Dock_Area_Top
            // 
            this._DesktopWindow_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DesktopWindow_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._DesktopWindow_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._DesktopWindow_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DesktopWindow_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._DesktopWindow_Toolbars_Dock_Area_Top.Name = "_DesktopWindow_Toolbars_Dock_Area_Top";
            this._DesktopWindow_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(725, 25);
            this._DesktopWindow_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarManager;
            // 
            // _DesktopWindow_Toolbars_Dock_Area_Bottom
            // 
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 635);
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.Name = "_DesktopWindow_Toolbars_Dock_Area_Bottom";
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(725, 0);
            this._DesktopWindow_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarManager;
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.componentFolder);
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(0, 25);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(725, 610);
            this.contentPanel.TabIndex = 26;
            // 
            // componentFolder
            // 
            this.componentFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.componentFolder.Location = new System.Drawing.Point(2, 4);
            this.componentFolder.Name = "componentFolder";
            this.componentFolder.SelectedIndex = 0;
            this.componentFolder.Size = new System.Drawing.Size(719, 610);
            this.componentFolder.TabIndex = 27;
            // 
            // DesktopWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(725, 635);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._DesktopWindow_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu1;
            this.Name = "DesktopWindow";
            this.Text = "DesktopWindow";
            this.Load += new System.EventHandler(this.DesktopWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).EndInit();
            this.contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion
		#region Properties
		public ArrayList WcmComponents
		{
			get { return _wcmComponents; }
			set { _wcmComponents = value; }
		}

		internal List<FrameworkComponent> FrameworkComponents
		{
			get { return _frameworkComponents; }
			set { _frameworkComponents = value; }
		}

		/// <summary>
		/// Stays null until DesktopWindow_Load creates it, so members that depend on it can only be
		/// used after Load.
		/// </summary>
		public WinFramework Framework
		{
			get { return _framework;  }
			set { _framework = value; }
		}

		public RemoteSession RemoteSession
		{
			get { return _remoteSession; }
			set { _remoteSession = value; }
		}
		/// <summary>
		/// Reads through Framework, so it throws a NullReferenceException if used before Load has
		/// set Framework.
		/// </summary>
		public LocalSession LocalSession
		{
			get { return Framework.LocalSession; }
		}
		public Context Context
		{
			get { return LocalSession.Context; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Order matters: SetupToolBar creates ContextTool while Framework is still null, and
		/// Framework is handed to it later, once it exists.
		/// </summary>
		private void DesktopWindow_Load(object sender, System.EventArgs e)
		{
			UpdateTitle();

			SetupToolBar();
			ContextTool.WcmComponents = WcmComponents;

			Framework = WinFramework.CreateWithNetworkBroker(true);
			// Settings and connection specs both come from one store under LocalApplicationData in
			// a "Company/Product" subfolder, under the keys "settings" and "connections".
			Framework.LoadSettings(LocalPersistentStore.CreateIn(Environment.SpecialFolder.LocalApplicationData,
				EntryAssemblyInfo.AssemblyCompany + "/" + EntryAssemblyInfo.AssemblyProduct, false), 
				@"settings");
			Framework.LoadConnectionSpecs(LocalPersistentStore.CreateIn(Environment.SpecialFolder.LocalApplicationData,
				EntryAssemblyInfo.AssemblyCompany + "/" + EntryAssemblyInfo.AssemblyProduct, false),
				@"connections");

			LoginProcess login = Framework.CreateLoginProcess();
			// The login dialog appears only when no earlier attempt succeeded. Its third argument
			// allows editing unless the bootstrap setting "lockedit" is true, and it defaults to
			// false.
			if (!login.WasLoginAttempted || !login.WasSuccessful)
			{
				login.AttemptUserInputLogin("PCC+ Well Child Module Login", 3, !Framework.BootStrapSettings.Get("lockedit", false), this); 
			}

			if (!login.WasSuccessful)
			{
				// Closing inside Load is why OnCreateControl checks IsDisposed.
				Close();
				return;
			}


			// A user without a division must choose one now; cancelling closes the window.
			if (Framework.User.Division == null)
			{
				if (!Framework.AttemptUserInputSetDivision("Set Initial Division", this))
				{
					Close();
					return;
				}
			}

			RemoteSession = Framework.PrimaryRemoteSession;

			try
			{
				string[] keyList = new string[]{"PROVIDER", "VENZDESKTOP", "VENZMGUI"};
				// Passes only when all three keys are found. For example, a user who holds two of
				// them gets a Count of 2, which is not 3, so the message is shown and the window
				// closes.
				if (RemoteSession.User.HasSecurityKeys(keyList).Count != keyList.Length)
				{
					MessageBox.Show(this, "You are missing one of the following security keys:\n\n" + string.Join(", ", keyList) + "\n\nContact your site manager.  The application will now exit.", "Login Failed");
					Close();
					return;
				}
			}
			catch (BMXNetException bmxException)
			{
				MessageBox.Show(this, bmxException.Message, "Login Failed");
				Close();
				return;
			}

			// Subscribed only after every check has passed, so a window that closed early never
			// gets the handler.
			Framework.Context.Changed += Context_Changed;

			// Each module loads on its own; one that fails gets no tab and no help item, and the
			// rest still load.
			AttemptToAddComponentFromName("Reminder List", "GalvoZa.Xo.Components.WellChildReminderList",  "GalvoZa.Xo.Components.WellChildReminderList.Forms.WellChildReminderListComponent");
			AttemptToAddComponentFromName("Patient Education", "GalvoZa.Xo.Components.WellChildPatientEducation",  "GalvoZa.Xo.Components.WellChildPatientEducation.Forms.WellChildPatientEducationComponent");
			AttemptToAddComponentFromName("Pediatric Growth Charts", "GalvoZa.Xo.Components.PediatricGrowthChart",  "GalvoZa.Xo.Components.PediatricGrowthChart.Forms.GrowthChartsComponent");
			AttemptToAddComponentFromName("Ages and Stages (ASQ)", "GalvoZa.Xo.Components.ASQ",  "GalvoZa.Xo.Components.ASQ.Forms.AsqComponent");

			// Removes any pages the designer added, so only the loaded modules appear as tabs.
			componentFolder.TabPages.Clear();
			foreach (FrameworkComponent fc in FrameworkComponents)
			{ 
				// Sessions are given only to controls that implement the matching consumer
				// interface; other controls get none.
				LocalConsumer localSessionConsumer = fc.Control as LocalConsumer;
				if (localSessionConsumer != null)
					localSessionConsumer.LocalSession = LocalSession;

				RemoteSessionConsumer remoteSessionConsumer = fc.Control as RemoteSessionConsumer;
				if (remoteSessionConsumer != null)
					remoteSessionConsumer.RemoteSession = RemoteSession;

				var tp = new TabPage();
				tp.Tag = fc;

				tp.Text = fc.Title;

				// The control fills a panel with 4 pixels of padding, and the panel fills the tab
				// page.
				fc.Control.Dock = DockStyle.Fill;
				Panel panel = new Panel();
				panel.BackColor = SystemColors.Control;
				panel.Dock = DockStyle.Fill;
				panel.Padding = new Padding(4);
				panel.Controls.Add(fc.Control);
				
				tp.Controls.Add(panel);

				componentFolder.TabPages.Add(tp);
			}

			ConstructHelpMenu();

			// Now that Framework exists, it replaces the null value ContextTool was given in
			// SetupToolBar.
			ContextTool.Framework = Framework;
			UpdateTitle();

			ContextTool.Reset();
		}

		/// <summary>
		/// Inserts module items before the existing About item. Trace with modules A and B: pos
		/// starts at -1, the separator goes in at 0 and pos becomes 0, A goes in at 0, and B at 1.
		/// The result is A, B, a separator, then About.
		/// </summary>
		private void ConstructHelpMenu()
		{
			int pos = -1;

			if (FrameworkComponents.Count == 0)
				return;

			helpMenu.MenuItems.Add(1+pos++, new MenuItem("-"));


			foreach (FrameworkComponent fc in FrameworkComponents)
			{
				var mi = new MenuItem(fc.Title);
				mi.Tag = fc;
				mi.Click += componentHelpItem_Click;

				helpMenu.MenuItems.Add(pos++, mi);
			}
		}
		private void componentHelpItem_Click(object sender, EventArgs e)
		{
			// The help file name is taken from the module's assembly name plus ".chm", e.g. an
			// assembly named GalvoZa.Xo.Components.ASQ opens GalvoZa.Xo.Components.ASQ.chm,
			// resolved by Help.ShowHelp relative to the working directory.
			string helpFile = ((sender as MenuItem).Tag as FrameworkComponent).Control.GetType().Assembly.GetName().Name + ".chm";
			Help.ShowHelp(this, helpFile);
		}

		/// <summary>
		/// Returns false on any failure, such as a missing assembly, a type that is not found
		/// (which gives CreateInstance a null), or a type that is not a UserControl.
		/// </summary>
		protected bool AttemptToAddComponentFromName(string aTitle,  string anAssemblyName, string aFullyQualifiedName)
		{
			try 
			{
				Assembly asm = Assembly.Load(anAssemblyName);

				Type t = asm.GetType(aFullyQualifiedName);

				UserControl uc = (UserControl)Activator.CreateInstance(t);
				if (uc == null)
					return false;

				FrameworkComponents.Add(new FrameworkComponent(aTitle, uc));

				// The control is recorded for disposal only after it has been added to
				// FrameworkComponents.
				var asDisposable = uc as IDisposable;
				if (asDisposable != null)
					_disposableComponents.Add(asDisposable);

				return true;
			}
			catch 
			{
				return false;
			}
		}
		private void Context_Changed(object sender, ContextChangedArgs e)
		{
			UpdateTitle();
		}
		/// <summary>
		/// Context changes call this, but the title is always the entry assembly title, so those
		/// calls leave it the same.
		/// </summary>
		private void UpdateTitle()
		{
            this.Text = GalvoZa.BMXNet.Util.EntryAssemblyInfo.AssemblyTitle;
		}

		/// <summary>
		/// Builds a manifest resource name from the calling assembly's name, turning backslashes
		/// into dots. For example, "Icons\\check.png" becomes
		/// "&lt;AssemblyName&gt;.Icons.check.png". A missing resource gives a null stream.
		/// </summary>
		public System.Drawing.Image ExtractEmbeddedImage(string aPath)
		{
			string fullPath = Assembly.GetCallingAssembly().GetName().Name  + "." + aPath.Replace('\\', '.');
			return Image.FromStream(Assembly.GetCallingAssembly().GetManifestResourceStream(fullPath));
		}
		#endregion

		#region Toolbar
		private WinFramework _framework;
		private RemoteSession _remoteSession;

		/// <summary>
		/// Must run before ContextTool is used, because this is where ContextTool is created.
		/// </summary>
		protected virtual void SetupToolBar()
		{
			// General Settings
			toolbarManager.Style = ToolbarStyle.OfficeXP;
			toolbarManager.LockToolbars = true;
			toolbarManager.UseLargeImagesOnMenu = true;
			toolbarManager.UseLargeImagesOnToolbar = true;
			toolbarManager.ToolbarSettings.Appearance.BackColor = System.Drawing.Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackColor2 = System.Drawing.Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackGradientStyle = GradientStyle.Vertical;
			toolbarManager.Appearance.BackColor = System.Drawing.Color.White;
			toolbarManager.Appearance.BackColor2 = System.Drawing.Color.White;
			toolbarManager.DockAreaAppearance.BackColor = System.Drawing.Color.White;
			toolbarManager.DockAreaAppearance.BackColor2 = System.Drawing.Color.White;

			// Set up Toolbar Row
			UltraToolbar toolbarPrimary = toolbarManager.Toolbars.AddToolbar("Primary");
			toolbarPrimary.IsMainMenuBar = true;
			toolbarPrimary.Visible = true;
			toolbarPrimary.DockedPosition = DockedPosition.Top;
			toolbarPrimary.Settings.GrabHandleStyle = GrabHandleStyle.None;
			toolbarPrimary.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.RightOfImage;

			// Add Tools
				//Tool Save
				ButtonTool toolSave = new ButtonTool("SaveChanges");
				toolSave.SharedProps.Caption = "Save";
				toolSave.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\check.png");
				toolSave.SharedProps.ToolTipText = "Save Changes";
				toolbarManager.Tools.Add(toolSave);

				//Tool Refresh
				ButtonTool toolRefresh = new ButtonTool("Refresh");
				toolRefresh.SharedProps.Caption = "Refresh";
				toolRefresh.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\refresh.png");
				toolRefresh.SharedProps.ToolTipText = "Refresh data from RPMS";
				toolbarManager.Tools.Add(toolRefresh);

				// The Infragistics container tool hosts the patient/visit control, and the same
				// instance is kept in ContextTool.
				ControlContainerTool contextTool = new ControlContainerTool("Context");
				contextTool.SharedProps.ToolTipText = "Patient/Visit";
				toolbarManager.Tools.Add(contextTool);
				ContextTool = new PatientVisitContextTool { Framework = this.Framework };
				contextTool.Control = ContextTool;

				//Tool About
				ButtonTool toolAbout = new ButtonTool("About");
				toolAbout.ToolClick += new ToolClickEventHandler(about_ToolClick);
				toolAbout.SharedProps.Caption = "About";
				toolAbout.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\about.png");
				toolAbout.SharedProps.ToolTipText = "About and Help";
				toolbarManager.Tools.Add(toolAbout);

				// Spacer
				LabelTool lblSpacer = new LabelTool("LeftRightSpacer");
				lblSpacer.SharedProps.Width = 0;
				lblSpacer.InstanceProps.Caption = "";
				// Spring makes this zero-width label take up the leftover width, which pushes
				// About to the right edge.
				lblSpacer.SharedProps.Spring = true;
				toolbarManager.Tools.Add(lblSpacer);

			// Add Tools to Toolbar Row
			toolbarPrimary.Tools.AddTool("Context").InstanceProps.IsFirstInGroup = true;
			toolbarPrimary.Tools.AddTool("LeftRightSpacer");
			toolbarPrimary.Tools.AddTool("About");

			toolbarPrimary.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.RightOfImage;
			toolbarPrimary.Settings.ToolDisplayStyle = ToolDisplayStyle.ImageAndText;
		}

		private void exit_ToolClick(object sender, ToolClickEventArgs e)
		{
			ExitApplication();
		}
		private void about_ToolClick(object sender, ToolClickEventArgs e)
		{
			OpenAboutDialog();
		}

		public PatientVisitContextTool ContextTool
		{
			get { return _contextTool; }
			set { _contextTool = value; }
		}
		private PatientVisitContextTool _contextTool;
		#endregion

		private void OpenAboutDialog()
		{
			var aboutDialog = new AboutDialog();
			aboutDialog.ShowDialog(this);
		}

		public void ExitApplication()
		{
			// If clearing the patient succeeds, the window closes at once. Otherwise the user is
			// asked, and on OK the patient change is repeated with true as the second argument
			// before closing.
			if (Framework.ChangePatient(null))
			{
				Close();
				return;
			}

			DialogResult dlgRes = MessageBox.Show(this, "Please confirm, is it OK to close the application?", "Closing Application", MessageBoxButtons.OKCancel);
			if (dlgRes == DialogResult.OK)
			{
				Framework.ChangePatient(null, true);
				Close();
			}
		}

		private void exitMenuItem_Click(object sender, EventArgs e)
		{
			ExitApplication();
		}

		private void aboutMenuItem_Click(object sender, EventArgs e)
		{
			OpenAboutDialog();
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			// Nothing is reset when the user cancels the division change.
			if (Framework.AttemptUserInputSetDivision("Change Division", this))
				ContextTool.Reset();	// ChangePatient(null) and the search box back to its placeholder
		}
	}

	/// <summary>
	/// Pairs a tab title with its module control. Tab pages and help menu items store it in Tag,
	/// and the help handler reads it back from there.
	/// </summary>
	internal class FrameworkComponent
	{
		private string _title = "";
		public FrameworkComponent(string aTitle, UserControl aControl)
		{
			Title = aTitle;
			Control = aControl;
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public UserControl Control
		{
			get { return _control; }
			set { _control = value;  }
		}

		private UserControl _control;
	}

}
