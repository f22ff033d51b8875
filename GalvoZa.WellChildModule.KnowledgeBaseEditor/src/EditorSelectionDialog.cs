/*
 * Lets the user pick one editor from a list and hands back the pick, plus whether to open it
 * automatically, through Editor and AutoOpen. The caller fills Editors and may set Editor to
 * preselect an item. Load copies the list into the list box. Ok stores the selected item and the
 * check box state and closes with OK. Exit closes with Cancel. Double-clicking an entry goes
 * through Ok.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class EditorSelectionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox autoOpenCheckBox;
		private System.Windows.Forms.ListBox editorListBox;
		private System.Windows.Forms.Button exitButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// On entry this is the item to preselect; after Ok it is the editor the user chose.
        /// </summary>
        private Editor _editor;
        /// <summary>
        /// Set only by Ok, so after Exit it keeps whatever value it had before.
        /// </summary>
        private bool _autoOpen;
        /// <summary>
        /// Starts as an empty list, so if the caller never sets Editors the list box is empty and
        /// Ok stays disabled.
        /// </summary>
        private List<Editor> _editors = new List<Editor>();

		public EditorSelectionDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.autoOpenCheckBox = new System.Windows.Forms.CheckBox();
            this.editorListBox = new System.Windows.Forms.ListBox();
            this.exitButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // autoOpenCheckBox
            // 
            this.autoOpenCheckBox.Location = new System.Drawing.Point(16, 136);
            this.autoOpenCheckBox.Name = "autoOpenCheckBox";
            this.autoOpenCheckBox.Size = new System.Drawing.Size(312, 24);
            this.autoOpenCheckBox.TabIndex = 0;
            this.autoOpenCheckBox.Text = "Always open the selected editor";
            // 
            // editorListBox
            // 
            this.editorListBox.Location = new System.Drawing.Point(8, 24);
            this.editorListBox.Name = "editorListBox";
            this.editorListBox.Size = new System.Drawing.Size(312, 108);
            this.editorListBox.TabIndex = 1;
            this.editorListBox.SelectedIndexChanged += new System.EventHandler(this.editorListBox_SelectedIndexChanged);
            this.editorListBox.DoubleClick += new System.EventHandler(this.editorListBox_DoubleClick);
            // 
            // exitButton
            // 
            this.exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.exitButton.Location = new System.Drawing.Point(242, 158);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 2;
            this.exitButton.Text = "Exit";
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(161, 158);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Ok";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(312, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Available Knowledgebase Editors";
            // 
            // EditorSelectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.exitButton;
            this.ClientSize = new System.Drawing.Size(329, 189);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.editorListBox);
            this.Controls.Add(this.autoOpenCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditorSelectionDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Open Knowledgebase Editor...";
            this.Load += new System.EventHandler(this.EditorSelectionDialog_Load);
            this.ResumeLayout(false);

        }
		#endregion

        private void EditorSelectionDialog_Load(object sender, EventArgs e)
        {
            // Editors must be filled before the dialog is shown, because items are copied only on
            // Load. If Editor is not in the list, nothing is selected and Ok stays disabled.
            editorListBox.Items.AddRange(Editors.ToArray());
            editorListBox.SelectedItem = Editor;

            // Runs after the preselection, so Ok starts enabled only if Editor was found in the
            // list.
            UpdateCues();
        }

        public List<Editor> Editors
        {
            get { return _editors; }
            set { _editors = value; }
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // The cast holds because every list item comes from Editors; Ok is disabled while
            // nothing is selected, so this is not null.
            Editor = (Editor)editorListBox.SelectedItem;
            AutoOpen = autoOpenCheckBox.Checked;
            DialogResult = DialogResult.OK;
            Close();

        }

        public void UpdateCues()
        {
            // Ok is enabled only while an item is selected, and the Enter key goes through this
            // same button.
            okButton.Enabled = editorListBox.SelectedItem != null;
        }

        private void exitButton_Click(object sender, System.EventArgs e)
        {
            // Exit clears Editor, so on Cancel the caller always sees null.
            Editor = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void editorListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateCues();
        }

        private void editorListBox_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click on the list acts exactly like Ok, and does nothing while Ok is disabled.
            okButton.PerformClick();
        }

        public bool AutoOpen
        {
            get { return _autoOpen; }
            set { _autoOpen = value; }
        }

        public Editor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }
    }
}
