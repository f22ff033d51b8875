/*
 * Lets the user change the patient's gestational age in whole weeks: the profile's current value
 * is shown on load, and OK sends the new value to the server. On failure, an error appears and the
 * dialog stays open.
 */
using System;
using System.Windows.Forms;

namespace GalvoZa.Xo.Components.ASQ.Forms
{
    /// <summary>
    /// Shows Profile.PatientsGenstationalAge and stores the chosen number of weeks with
    /// Profile.UpdateGestationalWeeks. OK closes only when the server accepts the value.
    /// </summary>
    public class AsqUpdateGestationalAgeDialog : Form
    {

        // instance variables
        AsqProfile _profile = null;

        private Label weeksLabel;
        /// <summary>
        /// With no Minimum or Maximum set, the control accepts 0 to 100 and no decimals.
        /// </summary>
        private NumericUpDown weeksInput;
        private Button cancelButton;
        private Button okButton;

        // constructor 
        public AsqUpdateGestationalAgeDialog() {
            InitializeComponent();
            }

        public AsqProfile Profile {

            get {
                return _profile;
                }

            set {
                _profile = value;
                }

            }

        #region "event listeners"

        private void AsqUpdateGestationalAgeDialog_Load(object sender, EventArgs e) {
            // NumericUpDown throws ArgumentOutOfRangeException when the stored age lies outside
            // 0-100.
            weeksInput.Value = Profile.PatientsGenstationalAge;
            }

        private void okButton_Click(object sender, EventArgs e) {
            // send back to server and update 
            if (Profile.UpdateGestationalWeeks((int)weeksInput.Value)) {
                DialogResult = DialogResult.OK;
                Close();
                }
            else {
                MessageBox.Show(this, "Unable to update gestational age", "ASQ Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        private void cancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
            }

        #endregion

        #region "auto generated code"
        private void InitializeComponent() {
            this.weeksLabel = new System.Windows.Forms.Label();
            this.weeksInput = new System.Windows.Forms.NumericUpDown();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.weeksInput)).BeginInit();
            this.SuspendLayout();
            // 
            // weeksLabel
            // 
            this.weeksLabel.Location = new System.Drawing.Point(12, 16);
            this.weeksLabel.Name = "weeksLabel";
            this.weeksLabel.Size = new System.Drawing.Size(150, 20);
            this.weeksLabel.Text = "Gestational age (weeks):";
            // 
            // weeksInput
            // 
            this.weeksInput.Location = new System.Drawing.Point(168, 14);
            this.weeksInput.Name = "weeksInput";
            this.weeksInput.Size = new System.Drawing.Size(60, 20);
            this.weeksInput.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(153, 50);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(66, 50);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(81, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AsqUpdateGestationalAgeDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(240, 85);
            this.Controls.Add(this.weeksLabel);
            this.Controls.Add(this.weeksInput);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AsqUpdateGestationalAgeDialog";
            this.ShowIcon = false;
            this.Text = "Update Gestational Age";
            this.Load += new System.EventHandler(this.AsqUpdateGestationalAgeDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.weeksInput)).EndInit();
            this.ResumeLayout(false);
            }
        #endregion
    }
}
