/*
 * Modal picker for one visit of a patient. When the form loads it fills the list from Visits,
 * selects the first entry and enables OK only while one entry is selected. OK, or a double-click
 * on the list, asks Framework.ChangeVisit to switch to the selected visit, and the dialog closes
 * with DialogResult.OK only if the framework accepts it. Cancel closes with DialogResult.Cancel
 * and changes nothing. Callers assign Framework, LocalSession, Visits and the infoText label
 * before ShowDialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GalvoZa.BMXNet;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.BMXNet.Model;

namespace GalvoZa.WellChildModule.Desktop
{
    /// <summary>
    /// Modal visit picker. The caller sets Framework, LocalSession, Visits and infoText before
    /// ShowDialog.
    /// </summary>
    public class SelectVisitDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListBox visitListBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Public so the opening control can write the patient summary into it before the dialog is
		/// shown.
		/// </summary>
		public Infragistics.Win.Misc.UltraLabel infoText;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.Container components = null;

        private LocalSession _localSession;
        private WinFramework _framework;
        /// <summary>
        /// Starts as an empty list, so a dialog shown without Visits assigned opens with nothing
        /// listed and OK disabled.
        /// </summary>
        private List<Visit> _visits = new List<Visit>();
        private ArrayList _components = new ArrayList();


        public SelectVisitDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.visitListBox = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.infoText = new Infragistics.Win.Misc.UltraLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // visitListBox
            // 
            this.visitListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.visitListBox.Location = new System.Drawing.Point(8, 84);
            this.visitListBox.Name = "visitListBox";
            this.visitListBox.Size = new System.Drawing.Size(406, 147);
            this.visitListBox.TabIndex = 2;
            this.visitListBox.SelectedIndexChanged += new System.EventHandler(this.visitListBox_SelectedIndexChanged);
            this.visitListBox.DoubleClick += new System.EventHandler(this.visitListBox_DoubleClick);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(256, 243);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "Ok";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(337, 243);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // infoText
            // 
            this.infoText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.infoText.BackColorInternal = System.Drawing.Color.White;
			this.infoText.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Etched;
			this.infoText.InnerBorderPadding = new System.Drawing.Size(3, 3);
            this.infoText.Location = new System.Drawing.Point(8, 8);
            this.infoText.Name = "infoText";
            this.infoText.Size = new System.Drawing.Size(406, 48);
            this.infoText.TabIndex = 29;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(6, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(334, 16);
            this.label2.TabIndex = 30;
            this.label2.Text = "Recent Visits";
            // 
            // SelectVisitDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(424, 272);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.infoText);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.visitListBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SelectVisitDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Select Visit";
            this.Load += new System.EventHandler(this.SelectVisitDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Stored for the caller. No code in this class reads it.
        /// </summary>
        public LocalSession LocalSession
        {
            get { return _localSession; }
            set { _localSession = value; }
        }

        /// <summary>
        /// Must be set before OK is pressed, because okButton_Click calls ChangeVisit on it.
        /// </summary>
        public WinFramework Framework
        {
            get { return _framework; }
            set { _framework = value; }
        }
		
		/// <summary>
		/// OK is enabled only while one visit is selected, so the cast receives a Visit rather than
		/// null.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
            // If the framework rejects the visit, the dialog stays open so the user can try again
            // or cancel.
            if (Framework.ChangeVisit((Visit)visitListBox.SelectedItem))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("Unable to change Visit.  Please try again.");
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Read once, in SelectVisitDialog_Load. Assigning it after the dialog is shown does not
        /// change the list.
        /// </summary>
        public List<Visit> Visits
        {
            get { return _visits; }
            set { _visits = value; }
        }

        public ArrayList Components
        {
            get { return _components; }
            set { _components = value; }
        }

        private void SelectVisitDialog_Load(object sender, System.EventArgs e)
        {
            // Load runs when the dialog is first shown, so Visits must already be assigned. An
            // empty list leaves nothing selected and OK disabled.
            foreach (Visit v in Visits) visitListBox.Items.Add(v);
            if (visitListBox.Items.Count > 0) visitListBox.SelectedIndex = 0;

            UpdateCues();
        }

		private void visitListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			UpdateCues();
        }		

		/// <summary>
		/// Called from Load and on every selection change, so the OK state always follows the
		/// current selection.
		/// </summary>
		private void UpdateCues()
        {
			// The list box uses single selection, so the count is 0 or 1.
			bool onlyOneIsSelected = (visitListBox.SelectedItems.Count == 1);
			okButton.Enabled = onlyOneIsSelected;
        }

        private void visitListBox_DoubleClick(object sender, System.EventArgs e)
		{
            // Double-click goes through the same path as OK, including the failure message, and
            // does nothing while OK is disabled.
            okButton.PerformClick();
		}
	}
}
