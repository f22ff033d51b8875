/*
 * Lets the user enter ASQ scores for one visit in an UltraGrid and saves them back to the row they
 * came from. On Load, the form opens a transaction on Profile and builds GridTable. It then copies
 * the matching row of Profile.ScoreTable into an editable grid row: InputScoresRow is that grid
 * row, and NewScoresRow keeps the source row. While the user types, each edit is checked through
 * Profile.ParseValidValue, where -2 marks a bad value. Focus moves on by itself once a full value
 * is typed, and cutoff cells are recoloured after every change. OK runs FlushData, which writes
 * InputScoresRow into NewScoresRow, rewrites Profile.TxString and returns Profile.CommitTx;
 * Profile must be set before the form loads.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace GalvoZa.Xo.Components.ASQ.Forms
{
    public class AsqScoringDialog : Form
    {

        // instance variables
        AsqProfile _profile = null;  
        /// <summary>
        /// Editable row of GridTable shown in the grid; its values are copied into NewScoresRow on
        /// save.
        /// </summary>
        DataRow _inputScoresRow = null;
        /// <summary>
        /// Row of Profile.ScoreTable that the grid row was copied from; UpdateNewScoresRow writes
        /// the edited values back into it.
        /// </summary>
        DataRow _newScoresRow = null;
        /// <summary>
        /// Replaced with a new table each time UpdateDisplayGrid runs.
        /// </summary>
        DataTable _gridTable = null;

        /// <summary>
        /// Disposed in Dispose when not null; InitializeComponent never assigns it, so the null
        /// check skips it.
        /// </summary>
        private IContainer components = null;
        private Infragistics.Win.UltraWinGrid.UltraGrid grid;
        private Button cancelButton;
        private Button okButton;

        // constructor 
		public AsqScoringDialog()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			}

        /// <summary>
        /// Every step from Load to save reads this, so it must be set before the form is shown or
        /// those calls throw NullReferenceException.
        /// </summary>
        public AsqProfile Profile {
        
            get {
                return _profile;
                }

            // set-er 

            set { 
                _profile = value;
                }
             
            }

        #region "prompt for bad data"
        private void grid_BeforeCellUpdate(object sender, Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventArgs e) {
            bool isValidValue = false;
            
            try {
                // A null NewValue makes ToString throw, and the catch below counts that, like any
                // exception from parsing, as invalid.
                isValidValue = (ParseValidValue(e.NewValue.ToString()) != -2);
                }
            catch {
                isValidValue = false;
                }

            if (isValidValue == false) {
                 
                // Cancelling keeps the old cell value; the cell is made active again so the user
                // can retype it.
                e.Cancel = true;
                MessageBox.Show(this, "Score values must be blank or a multiple of 5", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                grid.ActiveCell = e.Cell;
                }

            // Recolours even when the edit was rejected, since the colours are computed from the
            // cells' current text.
            UpdateCutoffColors();

            }

        /// <summary>
        /// Callers treat a result of -2 as invalid input; other results below 0 are never treated
        /// as scores by UpdateCutoffColors.
        /// </summary>
        public decimal ParseValidValue(string aString) {
            return Profile.ParseValidValue(aString); 
            }

        // input row 
        public DataRow InputScoresRow {

            get {
                return _inputScoresRow;
                }

            set {
                _inputScoresRow = value;
                }

            }

        private void UpdateCues() {
            }

        private void grid_BeforeCellUpdate_1(object sender, BeforeCellUpdateEventArgs e)
        {

            // Shows the message for a bad value whatever the row's mode, but the edit is cancelled
            // for a bad value or for any row whose MODE is "RESULTS".
            decimal aValue = ParseValidValue(e.Cell.Text);
            e.Cancel = (aValue == -2) || e.Cell.Row.Cells["MODE"].Text.Equals("RESULTS");
            PromptBadValue(aValue);
        }

        // Note: This pops up a dialog to inform user of bad data 
        public bool PromptBadValue(decimal aValue) {
            
            // Returns true only after showing the message, so callers can stop on true; any other
            // value returns false silently.
            if (aValue == -2) { 
                 
                MessageBox.Show(this, "Score values must be blank or can only have up to 2 decimals", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
                }
            return false;
            }

        /// <summary>
        /// Checks the five score columns of InputScoresRow in order and stops at the first bad one,
        /// so at most one message is shown.
        /// </summary>
        public bool ValidDataOrPrompt() {
            //First check data if it's all numbers
            foreach(string scoreItem in new string[]{"FINE MOTOR"
                                                    ,"GROSS MOTOR"
                                                    ,"PROBLEM SOLVING"
                                                    ,"SOCIAL"
                                                    ,"COMMUNICATION"})
            {
                if (PromptBadValue(ParseValidValue(InputScoresRow[scoreItem].ToString()))) {
                    return false;
                }
            }

            return true;
            }

        private void grid_CellChange(Object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e) {
            
            if (e.Cell.Column.Key.Equals("ASQ FORM(MOS)")) { return; }
            
            // CellChange fires while the cell is being edited, so Text holds what the user has
            // typed so far.
            string oldText = e.Cell.Text; 
            decimal aValue = ParseValidValue(oldText);
            
            
            // A five-character value that parses to -1 or more counts as complete, for example
            // "30.00", and moves focus on; shorter text keeps the cell in edit.
            if ((oldText.Length == 5) && (aValue >= -1) ) {
               
                // move to next column
                if (e.Cell.Column.Key.Equals("SOCIAL")) {
                    // SOCIAL is the last score group in the layout, so instead of wrapping to
                    // another cell, focus goes to OK and Enter can save.
                    grid.ActiveRow = null;
                    okButton.Select();
                    }
                else {
                
                    grid.PerformAction(UltraGridAction.NextCell);
                    }
                
                }

            // Runs on every keystroke so the cutoff highlight follows the partly typed score.
            UpdateCutoffColors();
            }

        #endregion

        // new scores row 
        public DataRow NewScoresRow {

            get {
                return _newScoresRow;
                }

            set {
                _newScoresRow = value;
                }

            }

        // grid table 
        public DataTable GridTable {

            get {
                return _gridTable;
                }

            set {
                _gridTable = value;
                }

            }


        // update display grid method 
        private void UpdateDisplayGrid() {
            

            // add columns to grid table 
            GridTable = new DataTable();
            // Column order matters later: index 4 is COMMUNICATION, the cell first put into edit
            // mode.
            DataColumnCollection Cols = GridTable.Columns;
            DateTime lastDate = DateTime.Now;
            // The first column is named with today's short date and made read-only; it is not
            // placed in any group below.
            Cols.Add(lastDate.ToShortDateString());
            GridTable.Columns[0].ReadOnly = true;
            Cols.Add("MODE");
            Cols.Add("ASQ TEST DATE");
            Cols.Add("ASQ FORM (MOS)");
            Cols.Add("COMMUNICATION");
            Cols.Add("COMMUNICATION CUTOFF");
            Cols.Add("GROSS MOTOR");
            Cols.Add("GROSS MOTOR CUTOFF");
            Cols.Add("PROBLEM SOLVING");
            Cols.Add("PROBLEM SOLVING CUTOFF");
            Cols.Add("FINE MOTOR");
            Cols.Add("FINE MOTOR CUTOFF");
            Cols.Add("SOCIAL");
            Cols.Add("SOCIAL CUTOFF");
            Cols.Add("VISIT IEN");

            // set the grid to use that DataTable as a data source
            grid.DataSource = GridTable;

            // configure the band
            UltraGridBand aBand = grid.DisplayLayout.Bands[0];
            // Clears the band's groups so the groups added below start from an empty set.
            aBand.Groups.Clear();
            //Specific Groups
            aBand.Groups.Add("DATE", "Date");
            aBand.Groups.Add("G0", "ASQ\n(months)");
            aBand.Groups.Add("G1", "Communi-\ncation");
            aBand.Groups.Add("G2", "Gross\nMotor");
            aBand.Groups.Add("G3", "Fine\nMotor");
            aBand.Groups.Add("G4", "Problem\nSolving");
            aBand.Groups.Add("G5", "Personal\nSocial");
            //header contents//

            // split the caption into two lines 
            aBand.ColHeaderLines = 2;

            // leave two lines of space for the caption 
            aBand.GroupHeaderLines = 2;

            // Turn off the standard header text
            aBand.ColHeadersVisible = false;
            // Only the group headers are shown, so each column's caption is hidden; the group
            // captions use "\n" for the two header lines set above.
            aBand.GroupHeadersVisible = true;

            //here we add the columns and headers
            aBand.Groups["DATE"].Columns.Add(aBand.Columns["ASQ TEST DATE"]);
            aBand.Groups["G0"].Columns.Add(aBand.Columns["ASQ FORM (MOS)"]);
            aBand.Groups["G1"].Columns.Add(aBand.Columns["COMMUNICATION"]);
            aBand.Groups["G1"].Columns.Add(aBand.Columns["COMMUNICATION CUTOFF"]);
            aBand.Groups["G2"].Columns.Add(aBand.Columns["GROSS MOTOR"]);
            aBand.Groups["G2"].Columns.Add(aBand.Columns["GROSS MOTOR CUTOFF"]);
            aBand.Groups["G3"].Columns.Add(aBand.Columns["FINE MOTOR"]);
            aBand.Groups["G3"].Columns.Add(aBand.Columns["FINE MOTOR CUTOFF"]);
            aBand.Groups["G4"].Columns.Add(aBand.Columns["PROBLEM SOLVING"]);
            aBand.Groups["G4"].Columns.Add(aBand.Columns["PROBLEM SOLVING CUTOFF"]);
            aBand.Groups["G5"].Columns.Add(aBand.Columns["SOCIAL"]);
            aBand.Groups["G5"].Columns.Add(aBand.Columns["SOCIAL CUTOFF"]);

            // set header alignment
            foreach (UltraGridGroup aGroup in aBand.Groups)
            {
                aGroup.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            }
            
            // set the minimum width for each column 
            foreach(UltraGridColumn aCol in aBand.Columns)
            {
                aCol.MinWidth = 50;
                aCol.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                // The caption still equals the column key here, so this test must run before the
                // caption is overwritten with "X" below.
                if (aCol.Header.Caption.EndsWith("CUTOFF")) {
                    // Cutoff columns are display-only; UpdateCutoffColors later sets per-cell
                    // colours over this gray.
                    aCol.CellActivation = Activation.Disabled;
                    aCol.CellAppearance.BackColor = Color.LightGray;
                    aCol.CellAppearance.ForeColor = Color.Black;
                    }
                aCol.Header.Caption = "X";
                }

            // disable the date and form 
            aBand.Columns["ASQ TEST DATE"].CellActivation = Activation.Disabled;
            aBand.Columns["ASQ TEST DATE"].CellAppearance.BackColor = Color.LightGray;
            aBand.Columns["ASQ TEST DATE"].CellAppearance.ForeColor = Color.Black;
            aBand.Columns["ASQ TEST DATE"].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            aBand.Columns["ASQ TEST DATE"].MinWidth = 60;

            aBand.Columns["ASQ FORM (MOS)"].CellActivation = Activation.Disabled;
            aBand.Columns["ASQ FORM (MOS)"].CellAppearance.BackColor = Color.LightGray;
            aBand.Columns["ASQ FORM (MOS)"].CellAppearance.ForeColor = Color.Black;
            aBand.Columns["ASQ FORM (MOS)"].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            aBand.Columns["ASQ FORM (MOS)"].MinWidth = 70;

            // we want to see the date first
            aBand.SortedColumns.Add("ASQ TEST DATE", true);

            // Disabled cells would otherwise draw grayed text; black keeps the date, form and
            // cutoff values readable.
            grid.DisplayLayout.Override.CellAppearance.ForeColorDisabled = Color.Black;

            // Overrides the designer's highlight colours for the active row and cell so the
            // current row does not look selected.
            grid.DisplayLayout.Override.ActiveRowAppearance.BackColor = Color.White;
            grid.DisplayLayout.Override.ActiveCellAppearance.BackColor = Color.White;
            grid.DisplayLayout.Override.ActiveRowAppearance.ForeColor = Color.Black;
            grid.DisplayLayout.Override.ActiveCellAppearance.ForeColor = Color.Black;

            grid.Text = "ASQ Scores";
            grid.DisplayLayout.CaptionAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            grid.DisplayLayout.CaptionAppearance.ForeColor = Color.White;
            grid.DisplayLayout.CaptionAppearance.BackColor = Color.Black;

            // don't show the "entire row" as selected
            grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;

            //hide group by
            grid.DisplayLayout.GroupByBox.Hidden = true;

            // have columns auto-size themselves to fit the data
            grid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

            // Leaves row sizing at the grid default.
            grid.DisplayLayout.Override.RowSizing = RowSizing.Default;

            //disable header dragging
            grid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;

            // Only the visit's date is kept from here; the loop below matches rows by visit IEN.
            lastDate = Profile.Context.Visit.DateTime;
            DateTime visDate = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day);

            //load data
            foreach (DataRow dbTableRow in Profile.ScoreTable.Rows) {

                // Rows are loaded only when there is a visit; with no visit the grid stays empty
                // and the dialog closes below.
                if (Profile.Context.HasVisit) {
                   
                    if (Profile.Context.Visit.IsStub) {
                        // A stub visit has no IEN yet, so its row is the one stored with VISIT IEN
                        // "0". If several rows match, each is added to the grid, but NewScoresRow
                        // and InputScoresRow keep only the last.
                        if (Profile.HasActiveRow && dbTableRow["VISIT IEN"].ToString().Equals("0")) {
                            NewScoresRow = dbTableRow;
                            InputScoresRow = GridTable.NewRow();
                            foreach (string ascoreItem in new string[]{"ASQ TEST DATE","FINE MOTOR","FINE MOTOR CUTOFF"
                                                                        ,"GROSS MOTOR","GROSS MOTOR CUTOFF"
                                                                        ,"PROBLEM SOLVING","PROBLEM SOLVING CUTOFF"
                                                                        ,"SOCIAL","SOCIAL CUTOFF"
                                                                        ,"COMMUNICATION","COMMUNICATION CUTOFF"
                                                                        ,"ASQ FORM (MOS)", "VISIT IEN"}) {
                                string aVal = NewScoresRow[ascoreItem].ToString();
                                // A stored "*" is shown as a blank cell.
                                InputScoresRow[ascoreItem] = aVal.Equals("*") ?  "" : aVal;
                                 }
                            // MODE "NEWSCORES" keeps the row editable; grid_BeforeCellUpdate_1
                            // cancels edits only for "RESULTS".
                            InputScoresRow["MODE"] = "NEWSCORES";
                            GridTable.Rows.Add(InputScoresRow); 
                            }
                        }
                    else {
                        // For a saved visit the row is matched on the visit's own IEN compared as
                        // text.
                        if (Profile.HasActiveRow && dbTableRow["VISIT IEN"].ToString().Equals(Profile.Context.Visit.Ien.ToString())) {
                            NewScoresRow = dbTableRow;
                            InputScoresRow = GridTable.NewRow();
                            foreach (string ascoreItem in new string[]{"ASQ TEST DATE","FINE MOTOR","FINE MOTOR CUTOFF"
                                                                        ,"GROSS MOTOR","GROSS MOTOR CUTOFF"
                                                                        ,"PROBLEM SOLVING","PROBLEM SOLVING CUTOFF"
                                                                        ,"SOCIAL","SOCIAL CUTOFF"
                                                                        ,"COMMUNICATION","COMMUNICATION CUTOFF"
                                                                        ,"ASQ FORM (MOS)","VISIT IEN"}) {
                                string aVal = NewScoresRow[ascoreItem].ToString();
                                InputScoresRow[ascoreItem] = aVal.Equals("*") ?  "" : aVal;
                                }
                            InputScoresRow["MODE"] = "NEWSCORES";
                            GridTable.Rows.Add(InputScoresRow); 
                            }
                        }

                    }

                }

            foreach (UltraGridRow aRow in grid.Rows) {
                // Enables editing at row level; the date, form and cutoff columns were disabled at
                // column level above.
                aRow.Activation = Activation.AllowEdit;
                }

            UpdateCutoffColors();

                
            // With no matching row there is nothing to edit, and Rows[0] below would throw, so the
            // dialog closes here.
            if (grid.Rows.Count == 0) {
                MessageBox.Show("Unable to enter new scores due to system error.", "System Error");
                Close();
                return;
                }

            grid.ActiveRow = grid.Rows[0];
            // Index 4 is COMMUNICATION, the first score group shown.
            grid.ActiveCell = grid.ActiveRow.Cells[4];
            // start editing mode here
            grid.PerformAction(UltraGridAction.ExitEditMode);
            grid.PerformAction(UltraGridAction.EnterEditMode);
            // BeginInvoke queues a second exit and re-entry until after Load returns, so the first
            // score cell is in edit mode once the form is shown.
            BeginInvoke(new MethodInvoker(EnterEditModeOnFirstScore));
            
        }

        public void EnterEditModeOnFirstScore() {
            grid.PerformAction(UltraGridAction.ExitEditMode);
            grid.PerformAction(UltraGridAction.EnterEditMode);
            }

        /// <summary>
        /// For each row and each of the five domains, a cutoff cell turns purple when 0 ≤ score ≤
        /// cutoff. For example, score "25" with cutoff "(30.5)" gives 25 ≤ 30.5, so it is
        /// highlighted; a blank score fails the ≥ 0 test and stays gray.
        /// </summary>
        public void UpdateCutoffColors() {

            foreach (UltraGridRow aRow in grid.Rows) {
                foreach (string ascoreItem in new string[]{"FINE MOTOR","GROSS MOTOR","PROBLEM SOLVING","SOCIAL","COMMUNICATION"}) {

                    string cutoffKey = ascoreItem + " CUTOFF";
                    // Reads the displayed Text, so a score still being typed is included.
                    decimal actualScore = ParseValidValue(aRow.Cells[ascoreItem].Text);
                    decimal cutoff = ParseCutoffValue(aRow.Cells[cutoffKey].Text);

                    // highlight the cutoff when the score is at or below it
                    if (actualScore >= 0 && actualScore <= cutoff) {
                        // The cell is disabled, so ForeColorDisabled is what sets the visible text
                        // colour; BackColor and BackColor2 are both purple, so the gradient draws
                        // as solid purple.
                        aRow.Cells[cutoffKey].Appearance.ForeColor = Color.White;
                        aRow.Cells[cutoffKey].Appearance.BackColor2 = Color.Purple;
                        aRow.Cells[cutoffKey].Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
                        aRow.Cells[cutoffKey].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                        aRow.Cells[cutoffKey].Appearance.BackColor = Color.Purple;
                        aRow.Cells[cutoffKey].Appearance.ForeColor = Color.White;
                        aRow.Cells[cutoffKey].Appearance.ForeColorDisabled = Color.White;
                        }
                    else {
                        // Resets to the gray set in UpdateDisplayGrid, since a cell highlighted
                        // earlier keeps its colours until reset.
                        aRow.Cells[cutoffKey].Appearance.ForeColor = Color.Black;
                        aRow.Cells[cutoffKey].Appearance.ForeColorDisabled = Color.Black;
                        aRow.Cells[cutoffKey].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                        aRow.Cells[cutoffKey].Appearance.BackColor = Color.LightGray;
                        aRow.Cells[cutoffKey].Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
                        }
                    }

                // scores are always shown in bold
                foreach (string ascoreItem in new string[]{"FINE MOTOR","GROSS MOTOR","PROBLEM SOLVING","SOCIAL","COMMUNICATION"}) {
                    // Applied to each row on every call, whatever the cutoff result.
                    aRow.Cells[ascoreItem].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                    }
                }

            }

        /// <summary>
        /// Cutoff text may be wrapped in parentheses, for example "(30.5)". These are stripped
        /// first because NumberStyles.Any would read them as a negative number. The separator is
        /// fixed to "." so "30.5" parses the same under any culture. A blank cutoff (a stored "*")
        /// or other text that holds no number gives -1, which no score is at or below.
        /// </summary>
        private decimal ParseCutoffValue(string p) {
            string val = p.Replace("(", "").Replace(")", "");
            System.Globalization.NumberFormatInfo nFormat = new System.Globalization.NumberFormatInfo();
            nFormat.NumberDecimalDigits = 2;
            nFormat.NumberDecimalSeparator = ".";
            decimal cutoff;
            return decimal.TryParse(val, System.Globalization.NumberStyles.Any, nFormat, out cutoff) ? cutoff : -1;
            }

        #region "event listeners"

        private void AsqScoringDialog_Load(object sender, EventArgs e) {

            // StartTx runs before the grid is built; FlushData later reads Profile.TxString and
            // ends with Profile.CommitTx.
            Profile.StartTx();
            // May close the dialog itself when no matching score row is found.
            UpdateDisplayGrid();
            UpdateCues();


            }

        private void okButton_Click(object sender, EventArgs e) {
            // Moving focus off the grid ends any cell still being edited before FlushData reads
            // InputScoresRow.
            okButton.Focus();
            // send back to server and update 
            if (FlushData()==true) {
                MessageBox.Show(this, "Success, scores successfully saved", "Update Status", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Only a successful save closes with OK; on failure the dialog stays open so the
                // user can retry or cancel.
                DialogResult = DialogResult.OK;
                Close();
                }
            else {
                MessageBox.Show(this, "Unable to save scores", "ASQ Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            
            
            }

        /// <summary>
        /// Copies the five scores, form, test date and visit IEN from InputScoresRow into
        /// NewScoresRow; a blank value is written as "@". VISIT IEN comes last in the list, after
        /// the visit has been created by FlushData.
        /// </summary>
        protected void UpdateNewScoresRow( ) {
            
            // populate 
            foreach (string ascoreItem in new string[]{"FINE MOTOR","GROSS MOTOR","PROBLEM SOLVING","SOCIAL","COMMUNICATION","ASQ FORM (MOS)","ASQ TEST DATE", "VISIT IEN"}) {
                string aVal = InputScoresRow[ascoreItem].ToString().Trim();
                if (ascoreItem != "VISIT IEN") {
                    // For example, a blank FINE MOTOR cell becomes "@" and "25 " becomes "25".
                    NewScoresRow[ascoreItem] = aVal.Length == 0 ? "@" : aVal;
                    }
                else if (Profile.Context.Visit.Ien != null) {
                    // A "0" IEN from a stub row is replaced with the visit's IEN; nothing here
                    // runs when that IEN is null.
                    NewScoresRow[ascoreItem] = aVal == "0" ? Profile.Context.Visit.Ien : aVal;

                    //split filemanString on "~" and target piece and replace. 
                    string[] asqPartsArray = Profile.TxString.Split('~');
                    string bmxIen = NewScoresRow["BMXIEN"].ToString();
                    string activeRowIen = asqPartsArray[2].Trim();
                    string rowType = asqPartsArray[3].Trim();
                    Profile.TxString = "~" + bmxIen + "~" + activeRowIen + "~" + rowType;

                    }
                }
            // clear out if there are no scores

            bool hasScore = false;

            // hasScore becomes true as soon as any of the five inputs has non-blank text.
            foreach (string scoreItem in new string[]{"FINE MOTOR","GROSS MOTOR","PROBLEM SOLVING","SOCIAL","COMMUNICATION"}) {
                hasScore = hasScore || InputScoresRow[scoreItem].ToString().Trim().Length > 0;
                }

            if (!hasScore) {
                // With every score blank, the form value is also written as "@".
                NewScoresRow["ASQ FORM (MOS)"] = "@";
                }

            // clear out cutoffs                  
            foreach (string ascoreItem in new string[]{"FINE MOTOR CUTOFF","GROSS MOTOR CUTOFF","PROBLEM SOLVING CUTOFF","SOCIAL CUTOFF","COMMUNICATION CUTOFF"})
            {
                // Strips parentheses from the cutoffs already stored in NewScoresRow; the grid's
                // cutoff cells are not copied back.
                NewScoresRow[ascoreItem] = NewScoresRow[ascoreItem].ToString().Replace("(", "").Replace(")", "");
            }

            }
        /// <summary>
        /// Returns false, without touching the row, when TxString is empty; otherwise the result is
        /// that of CommitTx.
        /// </summary>
        public bool FlushData() {

            // check for error inside Profile 
            if (Profile.TxString.Length == 0) { return false; }

            // create visit object 

            Profile.Context.Visit.Create();
            
            // A stub visit must be created before its IEN can be written into the row; failure
            // returns false before any row value changes.
            if (Profile.Context.Visit.IsStub == true) {
                bool visitCreatedOk = Profile.Context.Visit.Create();
                if (visitCreatedOk == false) { return false; }
                }

            // update to the new scores row to have all the same input values 
            UpdateNewScoresRow();

            //flush data and check 
            return Profile.CommitTx();

            }


        private void cancelButton_Click(object sender, EventArgs e) {
            // The designer also assigns this button as the form's CancelButton, so Esc runs this
            // handler too.
            DialogResult = DialogResult.Cancel;
            Close();
            }

        #endregion

        #region "auto generated code"
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only disposes components when called from Dispose(); the base call releases the
			// form's own controls.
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
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
            this.grid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            appearance25.BackColor = System.Drawing.SystemColors.Window;
            appearance25.BorderColor = System.Drawing.SystemColors.ControlText;
            this.grid.DisplayLayout.Appearance = appearance25;
            this.grid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.grid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance26.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance26.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance26.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance26.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.GroupByBox.Appearance = appearance26;
            appearance27.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance27;
            this.grid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            appearance28.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance28.BackColor2 = System.Drawing.SystemColors.Control;
            appearance28.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance28.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.PromptAppearance = appearance28;
            this.grid.DisplayLayout.MaxColScrollRegions = 1;
            this.grid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance29.BackColor = System.Drawing.SystemColors.MenuHighlight;
            appearance29.BorderColor = System.Drawing.Color.Black;
            appearance29.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grid.DisplayLayout.Override.ActiveCellAppearance = appearance29;
            appearance30.BackColor = System.Drawing.SystemColors.Highlight;
            appearance30.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.grid.DisplayLayout.Override.ActiveRowAppearance = appearance30;
            this.grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance31.BackColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.CardAreaAppearance = appearance31;
            appearance32.BorderColor = System.Drawing.Color.Silver;
            appearance32.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.grid.DisplayLayout.Override.CellAppearance = appearance32;
            this.grid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            this.grid.DisplayLayout.Override.CellPadding = 0;
            appearance33.BackColor = System.Drawing.SystemColors.Control;
            appearance33.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance33.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance33.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance33.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.GroupByRowAppearance = appearance33;
            appearance34.TextHAlignAsString = "Left";
            this.grid.DisplayLayout.Override.HeaderAppearance = appearance34;
            this.grid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            appearance35.BackColor = System.Drawing.SystemColors.Window;
            appearance35.BorderColor = System.Drawing.Color.Silver;
            this.grid.DisplayLayout.Override.RowAppearance = appearance35;
            this.grid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance36.BackColor = System.Drawing.SystemColors.ControlLight;
            this.grid.DisplayLayout.Override.TemplateAddRowAppearance = appearance36;
            this.grid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.grid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.grid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.grid.Location = new System.Drawing.Point(12, 12);
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(671, 133);
            this.grid.TabIndex = 8;
            this.grid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.grid_CellChange);
            this.grid.BeforeCellUpdate += new Infragistics.Win.UltraWinGrid.BeforeCellUpdateEventHandler(this.grid_BeforeCellUpdate_1);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(601, 154);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(514, 154);
            this.okButton.Margin = new System.Windows.Forms.Padding(0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(81, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AsqScoringDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(696, 186);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.grid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AsqScoringDialog";
            this.ShowIcon = false;
            this.Text = "Enter ASQ Scores";
            this.Load += new System.EventHandler(this.AsqScoringDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
   }
}
