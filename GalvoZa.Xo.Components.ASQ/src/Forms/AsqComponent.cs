/*
 * Shows a patient's ASQ screening results in a grouped, read-only grid and turns the print,
 * score-entry, historical-score and gestational-age buttons on or off. Startup runs on Load. It
 * clears temporary PDFs, decides read-only mode from the user's security keys, subscribes to
 * context and refresh events, and then calls RefreshAll. RefreshAll rebuilds the AsqProfile from
 * the Context and RemoteSession and writes the status text through UpdateMessageAndMode. It then
 * always rebuilds the grid and the button states. LocalSession and RemoteSession must be set
 * before Startup, because Context, the event hooks and the key check all read them.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;

using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.Xo.Components.ASQ.Pdf;
using System.ComponentModel;
using System.Reflection;
using GalvoZa.Xo.Components.ASQ.Forms;
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;

namespace GalvoZa.Xo.Components.ASQ.Forms
{
    public partial class AsqComponent : UserControl, RemoteSessionConsumer, LocalConsumer
    {
        /// <summary>
        /// Starts true in SetReadWriteMode and is cleared only when the user holds one of the
        /// accepted keys. It gates every write action and the write buttons.
        /// </summary>
        private bool _readOnlyMode;
        /// <summary>
        /// Reason shown after "Read Only - " in the status text and in the verifyWriteAccess alert.
        /// It is emptied once write access is granted.
        /// </summary>
        private string _readOnlyMessage;

        /// <summary>
        /// Rebuilt from scratch on every UpdateDisplayGrid call and bound as the grid's data
        /// source.
        /// </summary>
        private DataTable _gridTable;
        /// <summary>
        /// Null when there is no context or patient, when loading fails, or when the profile status
        /// is unrecognized. The button logic treats null as out of ASQ age range.
        /// </summary>
        private AsqProfile _asq;
        private bool _desktopmode;
        /// <summary>
        /// Recomputed by UpdateMessageAndMode on every refresh. Only profile statuses 2, 3 and 4,
        /// without read-only mode, turn it on.
        /// </summary>
        private bool _canEnterNewData;

        private LocalSession _localSession;
        private RemoteSession _remoteSession;

        public AsqComponent()
        {
            this.InitializeComponent();

            // The doubled ampersand shows one literal "&", because a Label treats a single "&" as
            // a mnemonic prefix.
            this.headerLabel.Text = "Ages && Stages Questionnaire (ASQ)";
            
            // The parameterless constructor selects desktop mode, which applies the stricter
            // score-entry rule in UpdateCues.
            this.DesktopMode = true;

        }

        public AsqComponent(bool desktopMode)
        {
            this.InitializeComponent();

            this.headerLabel.Text = "Ages && Stages Questionnaire (ASQ)";

            if (desktopMode)
            {
                this.DesktopMode = true;
            }
            else
            {
                this.DesktopMode = false;
            }
        }

        private void AsqComponent_Load(object sender, EventArgs e)
        {
            Startup();
        }

        /// <summary>
        /// Public so a host can run setup again. Each call adds another pair of event handlers
        /// through HookEvents, so later context changes would refresh once per call.
        /// </summary>
        public void Startup()
        {
            PdfGenerator.ClearTempFiles();

            // Must run before RefreshAll, because UpdateMessageAndMode and UpdateCues read
            // _readOnlyMode and _readOnlyMessage.
            SetReadWriteMode();

            HookEvents();
            RefreshAll();
        }
        private void HookEvents()
        {
            // Context is null until LocalSession is set. Without a local session no handlers are
            // attached, and the control refreshes only on Load and on visibility changes.
            if (this.Context != null)
            {
                this.Context.Changed += new EventHandler<ContextChangedArgs>(Context_Changed);
                this.LocalSession.EventServices.RefreshRequested += new EventHandler(Session_RefreshRequested);
            }
        }
        private void SetReadWriteMode()
        {
            // Read-only is the default, so the early return below and an unmatched key list both
            // leave it that way.
            _readOnlyMode = true;

            if (this.RemoteSession == null)
            {
                _readOnlyMessage = "Cannot check security keys: BMX RemoteSession is not set.";
                return;
            }

            _readOnlyMessage = "You do not have either of the following security keys: PROVIDER, VENZMGUI";

            // Asks the server for the current user's keys, identified by DUZ. Only the first
            // column of each returned row is compared.
            DataTable dt = this.RemoteSession.TableFromCommand("BMXUserKeyRS^" + this.RemoteSession.User.Duz);

            string[] keyarray = { "PROVIDER", "VENZMGUI" };

            foreach (DataRow dr in dt.Rows)
            {
                // Stops scanning rows once a match has been found. The inner break leaves only the
                // key loop.
                if (_readOnlyMode == false) return;

                foreach (string key in keyarray)
                {
                    // The comparison is exact and case-sensitive, so a row holding "provider" does
                    // not match. An empty result table keeps read-only mode.
                    if (dr[0].ToString() == key)
                    {
                        _readOnlyMode = false;
                        _readOnlyMessage = "";
                        break;
                    }
                }
            }
        }
        #region Local Session Handlers

        private void Session_RefreshRequested(object sender, EventArgs e)
        {
            RefreshAll();
        }

        private void Context_Changed(object sender, ContextChangedArgs e)
        {
            // Other context changes are ignored. Only a patient or visit change alters which
            // results and visit status apply.
            if (e.IsPatientChange || e.IsVisitChange)
            {
                RefreshAll();
            }
        }
        #endregion

        //***********Public  Member Properties**************
        public Context Context
        {
            get
            {
                if (this.LocalSession != null)
                {
                    return LocalSession.Context;
                }
                return null;
            }
        }

        public DataTable GridTable
        {
            get
            {
                return _gridTable;
            }
            set
            {
                _gridTable = value;
            }
        }
        public AsqProfile Asq
        {
            get
            {
                return _asq;
            }
            set
            {
                _asq = value;
            }
        }
        public bool DesktopMode
        {
            get
            {
                return _desktopmode;
            }
            set
            {
                _desktopmode = value;
            }
        }

        /// <summary>
        /// Works in a fixed order: rebuild the profile, set the status message, then rebuild the
        /// grid and button states in the finally block. Because of that block, the grid and buttons
        /// reflect even a failed load.
        /// </summary>
        public void RefreshAll()
        {
            string sMessage = "";

            // Cleared first so that a failure or a missing patient never leaves the previous
            // patient's profile in place.
            this.Asq = null;

            try
            {
                if (this.Context == null)
                {
                    sMessage = "Context is not initialized.";
                    this.CanEnterNewData = false;
                }
                else if (this.Context.HasPatient == false)
                {
                    sMessage = "No patient selected.";
                    this.CanEnterNewData = false;
                }
                else
                {
                    this.Asq = new AsqProfile();

                    // CreateOn must come before FetchResults, which loads results for the
                    // Context's patient over the RemoteSession.
                    this.Asq.CreateOn(this.Context, this.RemoteSession);

                    this.Asq.FetchResults();

                    sMessage = "";

                    // A locked visit for a patient inside the age range gets the visit message.
                    // For a patient outside the range, the age check below replaces it with the
                    // age message whatever the visit state.
                    if (this.Context.HasUnlockedVisit == false)
                    {
                        this.CanEnterNewData = false;
                        sMessage = (this.Asq.IsWithinAsqRange ? 
                            "New visit not selected.  No new results can be entered." :
                            "Patient must be 1 to 66 months old.  No new results can be entered.");
                    }

                    if (this.Asq.IsWithinAsqRange == false)
                    {
                        this.CanEnterNewData = false;
                        sMessage = "Patient must be 1 to 66 months old.  No new results can be entered.";
                    }
                }

                // A non-empty message makes UpdateMessageAndMode keep CanEnterNewData false. Only
                // an empty message lets the profile status decide, so the false assignments above
                // stay in force.
                this.UpdateMessageAndMode(sMessage);
            }
            catch (Exception)
            {
                this.Asq = null;

                // Called with no text and a null profile, it builds the generic patient/visit
                // message and the read-only note. The label text is then overwritten below, so
                // neither appears.
                this.UpdateMessageAndMode();

                this.CanEnterNewData = false;

                this.messageLabel.Text = "[Unable to determine status of visit and/or results]";
            }
            finally
            {
                this.UpdateDisplayGrid();

                this.UpdateCues();
            }
        }

        private void AsqComponent_VisibleChanged(object sender, EventArgs e)
        {
            // The handler does not check Visible, so hiding the control also runs a full refresh,
            // including the server calls.
            this.RefreshAll();
        }

        private void UpdateDisplayGrid()
        {
            try
            {
                // A disabled grid draws its text with ForeColorDisabled, which is set to black
                // further down.
                this.grid.Enabled = ((this.Context != null) && (this.Context.HasPatient));

                this.GridTable = new DataTable();

                DataColumnCollection cols = this.GridTable.Columns;

                // Column named after today's short date and marked read-only. It is placed in no
                // group.
                cols.Add(DateTime.Now.ToShortDateString());
                this.GridTable.Columns[0].ReadOnly = true;

                // Filled with "RESULTS" for every added row. Like the date-named column, it sits
                // in no group.
                this.GridTable.Columns.Add("MODE");
               
                // Typed as DateTime so that the descending sort below is chronological rather than
                // text order.
                this.GridTable.Columns.Add("ASQ TEST DATE").DataType = typeof(DateTime);
                this.GridTable.Columns.Add("ASQ FORM (MOS)");

                this.GridTable.Columns.Add("COMMUNICATION");
                this.GridTable.Columns.Add("COMMUNICATION CUTOFF");

                this.GridTable.Columns.Add("GROSS MOTOR");
                this.GridTable.Columns.Add("GROSS MOTOR CUTOFF");

                this.GridTable.Columns.Add("PROBLEM SOLVING");
                this.GridTable.Columns.Add("PROBLEM SOLVING CUTOFF");

                this.GridTable.Columns.Add("FINE MOTOR");
                this.GridTable.Columns.Add("FINE MOTOR CUTOFF");

                this.GridTable.Columns.Add("SOCIAL");
                this.GridTable.Columns.Add("SOCIAL CUTOFF");

                this.grid.DataSource = this.GridTable;

                UltraGridBand band = this.grid.DisplayLayout.Bands[0];

                band.Groups.Clear();

                // Each group gets a two-line caption. The data columns are placed under these
                // groups below, with the score before its cutoff.
                band.Groups.Add("DATE", "Date");
                band.Groups.Add("G0", "ASQ\n(months)");
                band.Groups.Add("G1", "Communi-\ncation");
                band.Groups.Add("G2", "Gross\nMotor");
                band.Groups.Add("G3", "Fine\nMotor");
                band.Groups.Add("G4", "Problem\nSolving");
                band.Groups.Add("G5", "Personal\nSocial");

                band.ColHeaderLines = 2;
                band.GroupHeaderLines = 2;

                // Column headers are hidden, so only the group captions label the grid.
                band.ColHeadersVisible = false;
                band.GroupHeadersVisible = true;

                band.Groups["DATE"].Columns.Add(band.Columns["ASQ TEST DATE"]);
                band.Groups["G0"].Columns.Add(band.Columns["ASQ FORM (MOS)"]);
                band.Groups["G1"].Columns.Add(band.Columns["COMMUNICATION"]);
                band.Groups["G1"].Columns.Add(band.Columns["COMMUNICATION CUTOFF"]);
                band.Groups["G2"].Columns.Add(band.Columns["GROSS MOTOR"]);
                band.Groups["G2"].Columns.Add(band.Columns["GROSS MOTOR CUTOFF"]);
                band.Groups["G3"].Columns.Add(band.Columns["FINE MOTOR"]);
                band.Groups["G3"].Columns.Add(band.Columns["FINE MOTOR CUTOFF"]);
                band.Groups["G4"].Columns.Add(band.Columns["PROBLEM SOLVING"]);
                band.Groups["G4"].Columns.Add(band.Columns["PROBLEM SOLVING CUTOFF"]);
                band.Groups["G5"].Columns.Add(band.Columns["SOCIAL"]);
                band.Groups["G5"].Columns.Add(band.Columns["SOCIAL CUTOFF"]);

                foreach (UltraGridGroup g in band.Groups)
                {
                    g.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                }

                foreach (UltraGridColumn c in band.Columns)
                {
                    c.MinWidth = 50;
                    c.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;

                    // This test must run before the caption is replaced with "X", while the
                    // caption still holds the column name. Cutoff cells become gray and cannot be
                    // edited.
                    if (c.Header.Caption.EndsWith("CUTOFF"))
                    {
                        c.CellActivation = Activation.NoEdit;
                        c.CellAppearance.BackColor = Color.LightGray;
                        c.CellAppearance.ForeColor = Color.Black;
                    }

                    c.Header.Caption = "X";
                }
                band.Columns["ASQ TEST DATE"].CellActivation = Activation.NoEdit;
                band.Columns["ASQ TEST DATE"].CellAppearance.BackColor = Color.LightGray;
                band.Columns["ASQ TEST DATE"].CellAppearance.ForeColor = Color.Black;
                band.Columns["ASQ TEST DATE"].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                band.Columns["ASQ TEST DATE"].MinWidth = 90;

                band.Columns["ASQ FORM (MOS)"].CellActivation = Activation.NoEdit;
                band.Columns["ASQ FORM (MOS)"].CellAppearance.BackColor = Color.LightGray;
                band.Columns["ASQ FORM (MOS)"].CellAppearance.ForeColor = Color.Black;
                band.Columns["ASQ FORM (MOS)"].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                band.Columns["ASQ FORM (MOS)"].MinWidth = 70;

                // The second argument requests descending order, so the newest test date is listed
                // first.
                band.SortedColumns.Add("ASQ TEST DATE", true);

                this.grid.DisplayLayout.Override.ActiveRowAppearance.BackColor = Color.White;
                this.grid.DisplayLayout.Override.ActiveCellAppearance.BackColor = Color.Empty;

                this.grid.DisplayLayout.Override.ActiveRowAppearance.ForeColor = Color.Black;
                this.grid.DisplayLayout.Override.ActiveCellAppearance.ForeColor = Color.Black;

                this.grid.Text = "ASQ Scores";

                this.grid.DisplayLayout.CaptionAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                this.grid.DisplayLayout.CaptionAppearance.ForeColor = System.Drawing.Color.White;
                this.grid.DisplayLayout.CaptionAppearance.BackColor = System.Drawing.Color.Black;

                this.grid.DisplayLayout.Override.CellAppearance.ForeColorDisabled = System.Drawing.Color.Black;

                this.grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
                this.grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;

                this.grid.DisplayLayout.Override.RowAppearance.BorderColor = Color.Black;
                this.grid.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
                this.grid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
                this.grid.DisplayLayout.Override.AllowColSwapping = AllowColSwapping.NotAllowed;
                this.grid.DisplayLayout.Override.AllowColMoving = AllowColMoving.NotAllowed;
                this.grid.DisplayLayout.Override.AllowColSizing = AllowColSizing.Default;
                this.grid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

                this.grid.DisplayLayout.GroupByBox.Hidden = true;

                // Without a profile or results, the table is left empty and the grid shows only
                // headers.
                if ((this.Asq != null) && (this.Asq.AreResultsAvailable) )
                {
                    foreach (DataRow resultRow in this.Asq.ResultTable.Rows)
                    {
                        DataRow row = GridTable.NewRow();

                        // Every copied field must exist as a column in ResultTable. A missing one
                        // throws, and the catch below unbinds the grid.
                        string[] fields = { "FINE MOTOR", "FINE MOTOR CUTOFF", "GROSS MOTOR", "GROSS MOTOR CUTOFF", "PROBLEM SOLVING", "PROBLEM SOLVING CUTOFF", 
                                               "SOCIAL", "SOCIAL CUTOFF", "COMMUNICATION", "COMMUNICATION CUTOFF", "ASQ FORM (MOS)", "ASQ TEST DATE" };

                        // The indicator belongs to the profile, not the row, so the same case
                        // applies to every result row. Inside the switch, continue moves to the
                        // next result row without adding it, while break leaves the switch and the
                        // row is added.
                        switch (this.Asq.TxRecordIndicator)
                        {
                            case ("1003"): 
                                {
                                    // With indicator 1003, the result whose BMXIEN equals
                                    // ActiveRowIEN is left out and all other results are shown.
                                    if (resultRow["BMXIEN"].ToString() == this.Asq.ActiveRowIEN)
                                    {
                                        continue;
                                    }
                                    foreach (string field in fields)
                                    {
                                        // Values are copied as text. The DateTime test-date column
                                        // converts its text and throws if the text cannot be read
                                        // as a date.
                                        row[field] = resultRow[field].ToString();
                                    }
                                    break;
                                }
                            case ("1001"):
                            case ("1004"):
                                {
                                    foreach (string field in fields)
                                    {
                                        row[field] = resultRow[field].ToString();
                                    }
                                    break;
                                }
                            // Indicators 0 and 1002, and any unlisted value, skip every row, so
                            // the grid stays empty.
                            case ("0"):
                            case ("1002"): 
                            default:
                                {
                                    continue;
                                }
                        }
   
                        row["MODE"] = "RESULTS";
                        GridTable.Rows.Add(row);
                    }

                    // Rows are locked after all of them are added, so no shown result can be
                    // edited.
                    foreach (UltraGridRow r in this.grid.Rows)
                    {
                        r.Activation = Activation.NoEdit;
                    }

                    this.UpdateCutoffColors();
                }
                else
                {
                    GridTable.Rows.Clear();
                }

                // Leaves no row active, so no row is drawn with the active-row styling.
                this.grid.ActiveRow = null;
            }
            catch (Exception)
            {
                // Any failure while building or filling the grid unbinds it, and the grid shows
                // nothing.
                this.grid.DataSource = null;
            }
        }
        /// <summary>
        /// For each row and each of the five domains, a score at or below its cutoff colors the
        /// cutoff cell purple with white text; otherwise the cell returns to gray with black text.
        /// Example: score "20" with cutoff "(25.1)" gives 20 &lt;= 25.1, so the cell turns purple,
        /// while score "30" leaves it gray. A negative parsed score never highlights.
        /// </summary>
        public void UpdateCutoffColors()
        {
            foreach (UltraGridRow gridRow in this.grid.Rows)
            {
                foreach (string domain in new string[]{"FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION"})
                {
                    string cutoffKey = domain + " CUTOFF";

                    Decimal score = this.ParseValidValue(gridRow.Cells[domain].Text);
                    Decimal cutoff = this.ParseCutoffValue(gridRow.Cells[cutoffKey].Text);

                    if ((score >= 0) && (score <= cutoff))
                    {
                        gridRow.Cells[cutoffKey].Appearance.ForeColor = Color.White;
                        gridRow.Cells[cutoffKey].Appearance.BackColor2 = Color.Purple;
                        gridRow.Cells[cutoffKey].Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
                        gridRow.Cells[cutoffKey].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                        gridRow.Cells[cutoffKey].Appearance.BackColor = System.Drawing.Color.Purple;
                        gridRow.Cells[cutoffKey].Appearance.ForeColor = Color.White;
                        gridRow.Cells[cutoffKey].Appearance.ForeColorDisabled = Color.White;
                    }
                    else
                    {
                        gridRow.Cells[cutoffKey].Appearance.ForeColor = Color.Black;
                        gridRow.Cells[cutoffKey].Appearance.ForeColorDisabled = Color.Black;
                        gridRow.Cells[cutoffKey].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                        gridRow.Cells[cutoffKey].Appearance.BackColor = Color.LightGray;
                        gridRow.Cells[cutoffKey].Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
                    }
                }
            }
        }
        private Decimal ParseCutoffValue(string cutoffText)
        {
            // Parentheses are stripped first because NumberStyles.Any allows them. Without this,
            // "(25.1)" would parse as -25.1, which no non-negative score could reach.
            string value = cutoffText.Replace("(", "").Replace(")", "");

            NumberFormatInfo nf = new NumberFormatInfo();
            nf.NumberDecimalDigits = 2;
            // A fixed "." separator keeps parsing independent of the user's culture. An empty or
            // non-numeric cutoff makes Decimal.Parse throw.
            nf.NumberDecimalSeparator = ".";

            return Decimal.Parse(value, NumberStyles.Any, nf);
        }
        /// <summary>
        /// Delegates to the profile, so it throws a NullReferenceException when Asq is null.
        /// </summary>
        public decimal ParseValidValue(string aString)
        {
            return this.Asq.ParseValidValue(aString);
        }

        /// <summary>
        /// Runs after UpdateMessageAndMode and sets each button's Enabled state afresh. The
        /// read-only disabling done there is repeated here through the read-only and
        /// CanEnterNewData conditions.
        /// </summary>
        private void UpdateCues()
        {
            // A null profile counts as out of range, which disables every button that depends on
            // age.
            bool isvalidage = (this.Asq == null) ? false : this.Asq.IsWithinAsqRange;
            bool isvalidhistage = (this.Asq == null) ? false : this.Asq.IsWithinHistAsqRange;

            this.printQuestionaireButton.Enabled = ((this.Context != null) && (this.Context.HasPatient)) && isvalidage;

            if (this.DesktopMode == true)
            {
                // isvalidage is tested before Asq.HasActiveRow, so short-circuiting never touches
                // a null profile. The visit must fall after midnight three days ago. On the 10th,
                // a visit at 09:00 on the 7th qualifies and one on the 6th does not.
                this.enterScoresButton.Enabled =
                    (((this.Context != null) &&
                     (this.Context.HasUnlockedVisit) &&
                    (this.Context.Visit.DateTime > DateTime.Today.AddDays(-3)) &&
                    (this.CanEnterNewData)) &&
                    (isvalidage) &&
                    (this.Asq.HasActiveRow));
            }
            else
            {
                if (this.Context != null)
                {
                    if (this.Context.HasVisit == true)
                    {
                        // A stub visit skips the unlocked-visit, CanEnterNewData and active-row
                        // checks. It needs only write access, the three-day window and a valid
                        // age.
                        if (this.Context.Visit.IsStub == true)
                        {
                            this.enterScoresButton.Enabled = 
                                (!this._readOnlyMode) && 
                                (this.Context.Visit.DateTime > DateTime.Today.AddDays(-3)) &&
                                (isvalidage);
                        }
                        else
                        {
                            this.enterScoresButton.Enabled =
                                (((this.Context != null) &&
                                (this.Context.HasUnlockedVisit) &&
                                (this.Context.Visit.DateTime > DateTime.Today.AddDays(-3)) &&
                                (this.CanEnterNewData)) &&
                                (isvalidage) &&
                                (this.Asq.HasActiveRow));
                        }
                    }
                    else
                    {
                        this.enterScoresButton.Enabled = false;
                    }
                }
                else
                {
                    this.enterScoresButton.Enabled = false;
                }
            }

            this.printActivitiesButton.Enabled = ((this.Context != null) && (this.Context.HasPatient)) && isvalidage;
            // Needs write access, a patient, a patient Age of at most 2.0 and a valid ASQ age.
            this.updateGestationalAgeButton.Enabled = ((this._readOnlyMode == false) &&
                                                       (this.Context != null) && 
                                                       (this.Context.Patient != null) &&
                                                       (this.Context.Patient.Age <= 2.0F) &&
                                                       (isvalidage));

            // isvalidhistage is tested before HistoricalVisitInRange, so a null profile
            // short-circuits to false.
            this.enterHistoricalScore.Enabled = (
                (this._readOnlyMode == false) && 
                (this.Context != null) && 
                (this.Context.HasPatient) &&
                (isvalidhistage) &&
                (this.Asq.HistoricalVisitInRange));
        }
        public void UpdateMessageAndMode()
        {
            this.UpdateMessageAndMode("");
        }
        /// <summary>
        /// Builds the status text and resets CanEnterNewData. A non-empty message is shown as given
        /// and leaves CanEnterNewData false. An empty one lets ProfileStatus choose both the text
        /// and the flag.
        /// </summary>
        public void UpdateMessageAndMode(string aMessage)
        {
            bool usemessage = false;

            this.CanEnterNewData = false;

            if (aMessage.Length > 0) usemessage = true;

            string message = "Message:  ";

            if (this.Asq == null && usemessage == false)
            {
                message += "Unable to determine valid patient/visit for ASQ testing";
            }
            else
            {
                if (usemessage == true)
                {
                    message += aMessage;
                }
                else
                {
                    // Statuses 0 and 1 block entry, 2 and 3 allow new results, and 4 allows
                    // updates. The last three allow entry only outside read-only mode.
                    switch (this.Asq.ProfileStatus)
                    {
                        case (0):
                            {
                                this.CanEnterNewData = false;
                                message += "No new results can be entered.";
                                break;
                            }
                        case (1):
                            {
                                this.CanEnterNewData = false;
                                message += "No new results can be entered";
                                break;
                            }

                        case (2):
                        case (3):
                            {
                                this.CanEnterNewData = ((this._readOnlyMode == false));
                                message += "New results can be entered";
                                break;
                            }
                        case (4):
                            {
                                this.CanEnterNewData = ((this._readOnlyMode == false));
                                message += "Results can be updated";
                                break;
                            }
                        default:
                            {
                                this.CanEnterNewData = false;
                                // An unknown status discards the profile. The grid then shows no
                                // results, and the buttons that depend on age are disabled.
                                this.Asq = null;
                                message += "<Unable to determine status of visit and/or results>";
                                break;
                            }
                    }

                    // Skipped when the default case above has cleared Asq.
                    if ((this.Asq != null) && (this.Asq.HasPatient == true))
                    {
                        message += " (Gestational age is " + this.Asq.PatientsGenstationalAge.ToString() + " weeks)";
                    }
                }
            }

            // The read-only reason is appended even to a caller's message, and the three write
            // buttons are disabled.
            if (this._readOnlyMode == true)
            {
                message += "\n\nRead Only - " + _readOnlyMessage;

                this.enterHistoricalScore.Enabled = this.updateGestationalAgeButton.Enabled = this.enterScoresButton.Enabled = false;
            }


            this.messageLabel.Text = message;
        }


        public bool CanEnterNewData
        {
            get
            {
                return _canEnterNewData;
            }
            set
            {
                _canEnterNewData = value;
            }
        }
        private void printQuestionaireButton_Click(object sender, EventArgs e)
        {
            // The button is enabled only when Asq is non-null, which this dereference relies on.
            // Yes opens the gestational age dialog, Cancel at either prompt stops printing, and No
            // prints with the current value.
            if ((this.Asq.ShouldPromptForGestationalAge == true) && (_readOnlyMode == false))
            {
                string message = "Do you need to update the gestational age which is currently set to " + this.Asq.PatientsGenstationalAge.ToString() + " weeks?"; ;

                DialogResult result = MessageBox.Show(message, "First-time ASQ Question", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Cancel) return;

                if (result == DialogResult.Yes)
                {

                    if (this.UpdateGestationalAge() == DialogResult.Cancel) return;

                    // Refreshes the status text, including the gestational age note.
                    RefreshAll();
                }
            }


            try
            {
                // Only a NullReferenceException is swallowed, so a missing session or patient does
                // not block printing. Other RPC errors propagate out of the handler.
                RemoteSession.TransmitRPC("VEN AUDIT EVENT", Context.Patient.Ien + "^ASQQ");
            }
            catch (NullReferenceException)
            {
            }

            // BeginInvoke queues the PDF work on the UI thread, to run after this click handler
            // has returned.
            this.BeginInvoke(new MethodInvoker(DoAsyncPrintQuestionaire));
        }

        private void enterScoresButton_Click(object sender, EventArgs e)
        {
            // A read-only user gets a stop dialog and nothing else happens, including no audit
            // record.
            if (!verifyWriteAccess())
                return;


            try
            {
                RemoteSession.TransmitRPC("VEN AUDIT EVENT", Context.Patient.Ien + "^ASQT");
            }
            catch (NullReferenceException)
            {
            }

            // Scores can be entered only against a visit. Without one, the click does nothing
            // after the audit call.
            if (this.Context.HasVisit)
            {
                AsqScoringDialog dia = new AsqScoringDialog();

                dia.StartPosition = FormStartPosition.CenterParent;
                dia.Profile = this.Asq;

                if (dia.ShowDialog(this) == DialogResult.OK)
                {
                    // Only an OK result reloads the profile, the grid and the buttons.
                    this.RefreshAll();
                }
            }
        }
        private void DoAsyncPrintQuestionaire()
        {
            try
            {
                // Creating the generator could fail before OpenPdfGenerator runs, so the finally
                // block here also resets the cursor.
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                AsqQuestionairePdfGenerator generator = new AsqQuestionairePdfGenerator();
                generator.AsqProfile = this.Asq;

                this.OpenPdfGenerator(generator);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public void OpenPdfGenerator(PdfGenerator aPdf)
        {
            try
            {
                // Print must return true before the output file is opened through the operating
                // system's file association with the Open verb. A false result or any exception
                // shows an alert instead.
                if (aPdf.Print() == true)
                {
                    Process viewer = new Process();
                    ProcessStartInfo viewerStartInfo = new ProcessStartInfo(aPdf.Outfile);
                    viewerStartInfo.Verb = "Open";
                    viewer.StartInfo = viewerStartInfo;

                    try
                    {
                        viewer.Start();
                    }
                    catch (Win32Exception)
                    {
                        // No program opens PDFs here (Mono without a viewer); the file is written.
                        Console.Error.WriteLine("No PDF viewer to open " + aPdf.Outfile);
                    }
                    // Disposing releases only this process handle. A viewer that has started keeps
                    // running.
                    viewer.Dispose();
                }
                else
                {
                    MessageBox.Show("Unable to generate or open PDF.", "PDF Acrobat Alert");
                }
            }
            catch
            {
                MessageBox.Show("Unable to generate or open PDF.", "PDF Acrobat Error");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void printActivitiesButton_Click(object sender, EventArgs e)
        {
            try
            {
                // An intervention form file name of five characters or fewer is treated as
                // unavailable. A null profile throws here and reaches the catch below.
                if (this.Asq.LoadInterventionFormFileName().Length > 5)
                {
                    AsqActivitiesPdfGenerator generator = new AsqActivitiesPdfGenerator();

                    generator.AsqProfile = this.Asq;

                    this.OpenPdfGenerator(generator);
                }
                else
                {
                    MessageBox.Show("Unable to generate intervention form", "WCM Alert");
                }
            }
            catch
            {
                MessageBox.Show("Unable to generate intervention form", "WCM Exception");
            }
        }

        public LocalSession LocalSession
        {
            get
            {
                return _localSession;
            }
            set
            {
                _localSession = value;

                // The value is passed to logging registration on every assignment, null included.
                // Set this before Startup, because Context and HookEvents both depend on it.
                LogService.RegisterSessionLogging(value);
            }
        }

        public RemoteSession RemoteSession
        {
            get
            {
                return _remoteSession;
            }
            set
            {
                _remoteSession = value;
            }
        }

        private void updateGestationalAgeButton_Click(object sender, EventArgs e)
        {
            if (!verifyWriteAccess())
                return;


            // Refreshes only on OK, so the status text then shows the new gestational age.
            if (UpdateGestationalAge() == DialogResult.OK)
            {
                this.RefreshAll();
            }
        }

        private bool verifyWriteAccess()
        {

            if (this._readOnlyMode == true)
            {
                MessageBox.Show(this, "Read Only - " + _readOnlyMessage, "Unable to perform action", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            return true;
        }

        private DialogResult UpdateGestationalAge()
        {

            AsqUpdateGestationalAgeDialog dia = new AsqUpdateGestationalAgeDialog();

            dia.Profile = this.Asq;

            dia.StartPosition = FormStartPosition.CenterParent;

            // The dialog is owned by the top-level window rather than this control, so
            // CenterParent centers it over the whole window.
            return dia.ShowDialog(this.TopLevelControl);

        }

        private void iconBox_DoubleClick(object sender, EventArgs e)
        {
            // Describes the executing assembly. Shown modeless, so the control stays usable while
            // it is open.
            var aboutDialog = new AboutDialog()
            {
                RootAssembly = Assembly.GetExecutingAssembly(),
                IncludeRoot = true
            };
            aboutDialog.Show(this.Parent);
        }

        private void enterHistoricalScore_Click(object sender, EventArgs e)
        {
            if (!verifyWriteAccess())
                return;


            try
            {
                RemoteSession.TransmitRPC("VEN AUDIT EVENT", Context.Patient.Ien + "^ASQH");
            }
            catch (NullReferenceException)
            {
            }

            // Unlike score entry, no visit is required here. The dialog works on the current
            // profile.
            var enterHistoricalScoreDialog = new AsqEnterHistoricalScoreDialog
            {
                Profile = this.Asq,
                StartPosition = FormStartPosition.CenterParent,
            };
            if (enterHistoricalScoreDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.RefreshAll();
            }
        }

    }
}
