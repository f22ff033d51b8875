/*
 * Lets the user record the scores of a past screening for one of the patient's earlier visits.
 * When the form loads, it lists the visits returned by the server. Choosing a visit starts a
 * server transaction and stores that visit's row in _scoresRow. Editing a score recolours the
 * cutoffs, and OK copies the entries into that row before committing. Profile must be set before
 * the form is shown, because every step reads the session and patient from it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GalvoZa.Xo.Components.ASQ.Model;

namespace GalvoZa.Xo.Components.ASQ.Forms
{
    /// <summary>
    /// Enters the scores of an earlier screening. The visit list comes from VEN ASQ GET VISITS;
    /// choosing a visit opens its transaction with VEN ASQ START TX and StartHistoricalTx, and OK
    /// writes the row back and commits it with CommitHistoricalTx.
    /// </summary>
    public class AsqEnterHistoricalScoreDialog : Form
    {

        // instance variables
        AsqProfile _profile = null;
        /// <summary>
        /// Row of Profile.ScoreTable for the chosen visit that is written back on save.
        /// </summary>
        DataRow _scoresRow = null;

        /// <summary>
        /// The column names of the score table, in the same index order as scoreInputs,
        /// cutoffLabels and the captions in InitializeComponent; each cutoff column is the domain
        /// name plus " CUTOFF".
        /// </summary>
        static readonly string[] Domains = { "COMMUNICATION", "GROSS MOTOR", "PROBLEM SOLVING", "FINE MOTOR", "SOCIAL" };

        private ComboBox visitCombo;
        private DateTimePicker testDatePicker;
        private TextBox formInput;
        private TextBox[] scoreInputs = new TextBox[5];
        private Label[] cutoffLabels = new Label[5];
        private Button cancelButton;
        private Button okButton;

        // constructor 
        public AsqEnterHistoricalScoreDialog() {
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

        public DataRow ScoresRow {
            get {
                return _scoresRow;
                }
            }

        /// <summary>
        /// Each '\'-terminated visit of the reply is "visit IEN^FileMan date^date text"; the code
        /// holds the rest of the VEN ASQ START TX lookup after the patient IEN.
        /// </summary>
        public void LoadVisits() {
            string reply = Profile.RemoteSession.TransmitRPC("VEN ASQ GET VISITS", Profile.Context.Patient.Ien, "VEN RPC");
            foreach (string visit in reply.Split('\\')) {
                string[] pieces = visit.Split('^');
                // Skips pieces with fewer than three parts, such as the empty text after the final
                // '\'.
                if (pieces.Length >= 3) {
                    // Shows the date text and keeps "visitIen|1|second piece" as the code, e.g.
                    // "57|1|" plus the FileMan date; LoadVisit sends it after the patient IEN.
                    visitCombo.Items.Add(new TitledCode(pieces[2], pieces[0] + "|1|" + pieces[1]));
                    }
                }
            if (visitCombo.Items.Count > 0) {
                // Setting the index raises SelectedIndexChanged, so the first visit loads at once;
                // with no visits nothing loads and OK reports the system error.
                visitCombo.SelectedIndex = 0;
                }
            }

        /// <summary>
        /// Opens the chosen visit's transaction; StartHistoricalTx reads the token from this reply.
        /// </summary>
        public void LoadVisit(TitledCode visit) {
            // Cleared first so a failed lookup leaves no row from a previously chosen visit for OK
            // to save.
            _scoresRow = null;
            string visitIen = visit.Code.Split('|')[0];
            DataTable table = Profile.RemoteSession.TableFromRPC("VEN ASQ START TX", Profile.Context.Patient.Ien + "|" + visit.Code, "VEN RPC");
            // This runs before the null check, so the profile also receives a null table.
            Profile.StartHistoricalTx(table);
            if (table == null) { return; }

            // The table holds all of the patient's records; the last row whose VISIT IEN matches
            // is kept.
            foreach (DataRow row in table.Rows) {
                if (row["VISIT IEN"].ToString().Equals(visitIen)) {
                    _scoresRow = row;
                    }
                }
            if (_scoresRow == null) { return; }

            DateTime testDate;
            // An unparsable date leaves the picker at its previous value.
            if (DateTime.TryParse(_scoresRow["ASQ TEST DATE"].ToString(), out testDate)) {
                testDatePicker.Value = testDate;
                }
            formInput.Text = _scoresRow["ASQ FORM (MOS)"].ToString();
            for (int i = 0; i < Domains.Length; i++) {
                string aVal = _scoresRow[Domains[i]].ToString();
                // A stored "*" is shown as an empty box.
                scoreInputs[i].Text = aVal.Equals("*") ? "" : aVal;
                // Cutoffs are shown as stored, e.g. "(35)"; UpdateCutoffColors and UpdateScoresRow
                // strip the parentheses.
                cutoffLabels[i].Text = _scoresRow[Domains[i] + " CUTOFF"].ToString();
                }
            UpdateCutoffColors();
            }

        /// <summary>
        /// A cutoff turns purple when its score is at or below it, as in AsqScoringDialog.
        /// </summary>
        public void UpdateCutoffColors() {
            for (int i = 0; i < Domains.Length; i++) {
                decimal score = Profile.ParseValidValue(scoreInputs[i].Text);
                decimal cutoff;
                // Example: a label of "(35)" gives 35, so a score of 30 turns purple and 40 stays
                // grey; a negative parse result or an unparsable label stays grey.
                bool below = decimal.TryParse(cutoffLabels[i].Text.Replace("(", "").Replace(")", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out cutoff)
                    && score >= 0 && score <= cutoff;
                cutoffLabels[i].BackColor = below ? Color.Purple : Color.LightGray;
                cutoffLabels[i].ForeColor = below ? Color.White : Color.Black;
                }
            }

        /// <summary>
        /// Copies the entries into the row: blanks as "@", the form as "@" when no score is given,
        /// and cutoffs without their parentheses. False, with a message, at the first bad score.
        /// </summary>
        public bool UpdateScoresRow() {
            bool hasScore = false;
            for (int i = 0; i < Domains.Length; i++) {
                string aVal = scoreInputs[i].Text.Trim();
                // A result of -2 marks an invalid entry; the domains before it have already been
                // written into the row when this returns false.
                if (Profile.ParseValidValue(aVal) == -2) {
                    MessageBox.Show(this, "Score values must be blank or can only have up to 2 decimals", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    scoreInputs[i].Focus();
                    return false;
                    }
                hasScore = hasScore || aVal.Length > 0;
                _scoresRow[Domains[i]] = aVal.Length == 0 ? "@" : aVal;
                // Removing the parentheses again leaves an already stripped cutoff unchanged, so
                // repeated saves are harmless.
                _scoresRow[Domains[i] + " CUTOFF"] = _scoresRow[Domains[i] + " CUTOFF"].ToString().Replace("(", "").Replace(")", "");
                }
            _scoresRow["ASQ TEST DATE"] = testDatePicker.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The form count is sent as "@" unless at least one score was entered and the form box
            // is not blank.
            _scoresRow["ASQ FORM (MOS)"] = (!hasScore || formInput.Text.Trim().Length == 0) ? "@" : formInput.Text.Trim();
            return true;
            }

        #region "event listeners"

        /// <summary>
        /// Visits load only here, so Profile must be assigned before the dialog is shown.
        /// </summary>
        private void AsqEnterHistoricalScoreDialog_Load(object sender, EventArgs e) {
            LoadVisits();
            }

        private void visitCombo_SelectedIndexChanged(object sender, EventArgs e) {
            LoadVisit((TitledCode)visitCombo.SelectedItem);
            }

        private void scoreInput_TextChanged(object sender, EventArgs e) {
            UpdateCutoffColors();
            }

        private void okButton_Click(object sender, EventArgs e) {
            // The row is null when there were no visits or no row matched the chosen visit.
            if (_scoresRow == null) {
                MessageBox.Show(this, "Unable to enter historical scores due to system error.", "System Error");
                return;
                }
            if (!UpdateScoresRow()) { return; }

            // send back to server and update 
            if (Profile.CommitHistoricalTx()) {
                MessageBox.Show(this, "Success, scores successfully saved", "Update Status", MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
                }
            else {
                // The dialog stays open, and the row keeps the values just written, so OK can be
                // retried.
                MessageBox.Show(this, "Unable to save scores", "ASQ Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        private void cancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
            }

        #endregion

        #region "auto generated code"
        /// <summary>
        /// Adds the label to the form and returns it, so the caller can keep it as a cutoff label.
        /// </summary>
        private Label AddLabel(string text, int x, int y, int width) {
            Label label = new Label();
            label.Location = new Point(x, y);
            label.Size = new Size(width, 20);
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(label);
            return label;
            }

        /// <summary>
        /// The score loop fills scoreInputs and cutoffLabels at the same indexes as Domains; the
        /// caption "Personal Social" matches the SOCIAL column.
        /// </summary>
        private void InitializeComponent() {
            this.visitCombo = new System.Windows.Forms.ComboBox();
            this.testDatePicker = new System.Windows.Forms.DateTimePicker();
            this.formInput = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            AddLabel("Visit:", 12, 12, 110);
            this.visitCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.visitCombo.Name = "visitCombo";
            this.visitCombo.Location = new System.Drawing.Point(128, 12);
            this.visitCombo.Size = new System.Drawing.Size(230, 21);
            this.visitCombo.SelectedIndexChanged += new System.EventHandler(this.visitCombo_SelectedIndexChanged);
            AddLabel("Test date:", 12, 40, 110);
            this.testDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.testDatePicker.Name = "testDatePicker";
            this.testDatePicker.Location = new System.Drawing.Point(128, 40);
            this.testDatePicker.Size = new System.Drawing.Size(110, 20);
            AddLabel("ASQ form (months):", 12, 68, 110);
            this.formInput.Name = "formInput";
            this.formInput.Location = new System.Drawing.Point(128, 68);
            this.formInput.Size = new System.Drawing.Size(50, 20);
            AddLabel("Score", 128, 96, 60);
            AddLabel("Cutoff", 194, 96, 60);
            string[] captions = { "Communication", "Gross Motor", "Problem Solving", "Fine Motor", "Personal Social" };
            for (int i = 0; i < captions.Length; i++) {
                int y = 120 + i * 26;
                AddLabel(captions[i] + ":", 12, y, 110);
                this.scoreInputs[i] = new System.Windows.Forms.TextBox();
                this.scoreInputs[i].Location = new System.Drawing.Point(128, y);
                this.scoreInputs[i].Size = new System.Drawing.Size(60, 20);
                this.scoreInputs[i].TextChanged += new System.EventHandler(this.scoreInput_TextChanged);
                this.Controls.Add(this.scoreInputs[i]);
                this.cutoffLabels[i] = AddLabel("", 194, y, 60);
                this.cutoffLabels[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                }
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Location = new System.Drawing.Point(283, 260);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Name = "okButton";
            this.okButton.Location = new System.Drawing.Point(196, 260);
            this.okButton.Size = new System.Drawing.Size(81, 23);
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AsqEnterHistoricalScoreDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(370, 295);
            this.Controls.Add(this.visitCombo);
            this.Controls.Add(this.testDatePicker);
            this.Controls.Add(this.formInput);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AsqEnterHistoricalScoreDialog";
            this.ShowIcon = false;
            this.Text = "Enter Historical ASQ Scores";
            this.Load += new System.EventHandler(this.AsqEnterHistoricalScoreDialog_Load);
            this.ResumeLayout(false);
            }
        #endregion
    }
}
