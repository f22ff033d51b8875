/*
 * A WinForms user control that lets the user search for a patient by text, pick one, then pick a
 * visit, and shows the chosen patient and visit in two labels. Searches go through the Framework,
 * and the results fill the combo box. Choosing an entry once the list is closed asks the Framework
 * to change patient, and if it accepts, a visit-picking dialog opens. The current patient and
 * visit are read from the local session's context, and the labels are redrawn whenever that
 * context raises Changed. Framework must be assigned before use, since the session, the context
 * and every handler reach through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using GalvoZa.BMXNet;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.BMXNet.Model;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.WellChildModule.Desktop
{
    public class PatientVisitContextTool : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Button findPatientButton;
        private Infragistics.Win.Misc.UltraLabel infoText;
		private Infragistics.Win.Misc.UltraLabel visitInfo;
        private System.Windows.Forms.ComboBox patientCombo;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private bool _supportsHistoryOnlyView;
        /// <summary>
        /// Null until assigned; LocalSession, Context and every search or selection handler
        /// dereference it, so it must be set before the control is used.
        /// </summary>
        private WinFramework _framework = null;
        private RemoteSession _remoteSession = null;

        public DesktopWindow Mdi;

        ArrayList _wcmComponents = new ArrayList();

        public PatientVisitContextTool()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

		#region Component Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.findPatientButton = new System.Windows.Forms.Button();
			this.infoText = new Infragistics.Win.Misc.UltraLabel();
			this.visitInfo = new Infragistics.Win.Misc.UltraLabel();
			this.patientCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// findPatientButton
			// 
			this.findPatientButton.BackColor = System.Drawing.SystemColors.Control;
			this.findPatientButton.Location = new System.Drawing.Point(6, 30);
			this.findPatientButton.Name = "findPatientButton";
			this.findPatientButton.Size = new System.Drawing.Size(80, 23);
			this.findPatientButton.TabIndex = 23;
			this.findPatientButton.Text = "Find Patient";
			this.findPatientButton.UseVisualStyleBackColor = false;
			this.findPatientButton.Click += new System.EventHandler(this.findPatientButton_Click);
			// 
			// infoText
			// 
			this.infoText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.infoText.BackColorInternal = System.Drawing.Color.White;
			this.infoText.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.infoText.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.None;
			this.infoText.Location = new System.Drawing.Point(200, 3);
			this.infoText.Name = "infoText";
			this.infoText.Size = new System.Drawing.Size(192, 50);
			this.infoText.TabIndex = 28;
			// 
			// visitInfo
			// 
			this.visitInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.visitInfo.BackColorInternal = System.Drawing.Color.White;
			this.visitInfo.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.visitInfo.Location = new System.Drawing.Point(398, 3);
			this.visitInfo.Name = "visitInfo";
			this.visitInfo.Size = new System.Drawing.Size(188, 50);
			this.visitInfo.TabIndex = 29;
			this.visitInfo.DoubleClick += new System.EventHandler(this.visitInfo_DoubleClick);
			// 
			// patientCombo
			// 
			this.patientCombo.BackColor = System.Drawing.Color.White;
			this.patientCombo.FormattingEnabled = true;
			this.patientCombo.Location = new System.Drawing.Point(5, 3);
			this.patientCombo.MaxDropDownItems = 30;
			this.patientCombo.Name = "patientCombo";
			this.patientCombo.Size = new System.Drawing.Size(189, 21);
			this.patientCombo.Sorted = true;
			this.patientCombo.TabIndex = 30;
			this.patientCombo.SelectedIndexChanged += new System.EventHandler(this.patientCombo_SelectedIndexChanged);
			this.patientCombo.DropDownClosed += new System.EventHandler(this.patientCombo_SelectedIndexChanged);	// Mono raises SelectedIndexChanged for a pick while the list is still dropped down
			this.patientCombo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.patientCombo_PreviewKeyDown);
			this.patientCombo.TextUpdate += new System.EventHandler(this.patientCombo_TextUpdate);
			// 
			// PatientVisitContextTool
			// 
			this.Controls.Add(this.patientCombo);
			this.Controls.Add(this.visitInfo);
			this.Controls.Add(this.infoText);
			this.Controls.Add(this.findPatientButton);
			this.Name = "PatientVisitContextTool";
			this.Size = new System.Drawing.Size(589, 56);
			this.ResumeLayout(false);

		}
		#endregion

		#region Connection to the Framework

        /// <summary>
        /// WinFramework instance used by this control
        /// </summary>
        public WinFramework Framework
        {
            get
            {
                return _framework;
            }
            set
            {
                _framework = value;
                if (_framework != null)
                {
                    // The session used by PatientInfoLines defaults to the framework's primary one
                    // but can be replaced afterwards through the RemoteSession property.
                    this.RemoteSession = _framework.PrimaryRemoteSession;
                    Context.Changed += new EventHandler<ContextChangedArgs>(Context_Changed);
                }
            }
        }

        /// <summary>
        /// Remote Procedure Call interface
        /// </summary>
        public RemoteSession RemoteSession
        {
            get { return _remoteSession; }
            set { _remoteSession = value; }
        }

		public LocalSession LocalSession
		{
            get { return Framework.LocalSession; }
		}
		
		public Context Context
		{
            get { return LocalSession.Context; }
		}

		#endregion

        private void Context_Changed(object sender, ContextChangedArgs e)
        {
            UpdateCues();
            UpdatePatientInfo();
        }

        public bool SupportsHistoryOnlyView 
        {
            get { return _supportsHistoryOnlyView; }
            set { _supportsHistoryOnlyView = value; }
        }

        /// <summary>
        /// Cues and labels are refreshed from the state before the patient is cleared; the
        /// placeholder text is then selected and focused so typing replaces it.
        /// </summary>
        public void Reset()
        {
            UpdateCues();
            UpdatePatientInfo();
            Framework.ChangePatient(null);
            patientCombo.Text = "Patient Search...";
            patientCombo.SelectAll();
            patientCombo.Focus();
        }

		private void patientCombo_TextUpdate(object sender, EventArgs e)
		{
			UpdateCues();
		}

        private void UpdateCues()
        {
            string searchText = patientCombo.Text;
            
            // Any non-empty text enables searching, including whitespace or a placeholder such as
            // "Patient Search..."; DoFindPatient trims before searching.
            bool hasText = (searchText.Length > 0);
            findPatientButton.Enabled = hasText;
        }

        private void chartText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                DoFindPatient();
        }

        private void findPatientButton_Click(object sender, EventArgs e)
        {
            DoFindPatient();
        }

        private void DoFindPatient()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                findPatientButton.Enabled = false;
                {
                    string searchText = patientCombo.Text.Trim();
                    // The trimmed text is upper-cased before the framework search, with a count of
                    // 40 passed; for example " ab12 " is sent as "AB12".
                    List<Patient> pats = Framework.FindPatients(searchText.ToUpper(), 40);
                    // Begun after the search, so a failed search leaves the list repainting.
                    patientCombo.BeginUpdate();
                    patientCombo.DisplayMember = "PatientName";
                    // Clearing the selection before the items can raise SelectedIndexChanged, and
                    // with the list closed that handler clears the current patient.
                    patientCombo.SelectedIndex = -1;
                    patientCombo.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                    patientCombo.Items.Clear();
                    foreach (Patient p in pats)
                    {
                        patientCombo.Items.Add(p);
                    }
                    patientCombo.EndUpdate();
                    // Three outcomes: none found leaves the list empty and asks for another entry;
                    // one found is selected directly, which runs the selection handler and so the
                    // visit dialog; several open the list so the user picks one.
                    if (pats.Count == 0)
                    {
                        MessageBox.Show("Please enter new chart #", "Unable to find patient");
                        patientCombo.Text = "Find Patient...";
                        patientCombo.Focus();
                        patientCombo.SelectAll();
                    }
                    else if (pats.Count == 1)
                    {
                        patientCombo.SelectedItem = pats[0];
                    }
                    else
                    {
                        patientCombo.Text = "Found " + pats.Count + " patients...";
                        // While the list is open the selection handler ignores index changes, so
                        // browsing the results doesn't switch patient.
                        patientCombo.DroppedDown = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any search failure leaves no patient selected and is shown.
                Framework.ChangePatient(null);
                MessageBox.Show(ex.Message, "Unable to find patient");
            }
            finally
            {
                // Re-enabled after every search, empty or failed, whatever the box's text is.
                findPatientButton.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens a modal visit picker for the context's current patient, loaded with the
        /// framework's visit list (count 30 passed) and the patient summary; any failure becomes a
        /// generic message and the exception detail is dropped.
        /// </summary>
        protected void DoFindVisit()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                if (Context.HasPatient)
                {
					SelectVisitDialog dialog = new SelectVisitDialog();
					dialog.Framework = Framework;
					dialog.LocalSession = LocalSession;
					Cursor = Cursors.WaitCursor;
					dialog.Visits = Framework.Visits(Context.Patient, 30);
                    Cursor = Cursors.Default;

					dialog.infoText.Text = PatientInfoLines();
					dialog.StartPosition = FormStartPosition.CenterParent;
					// Owned by the top-level form, so CenterParent centres it there and it blocks
					// that window until closed.
					dialog.ShowDialog(this.TopLevelControl);
				}
                else
                {
                    MessageBox.Show("Select a patient first by entering chart number.");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("System error finding visits");
            }
            finally
            {
				Cursor = Cursors.Default;
			}
        }

        /// <summary>
        /// Loads Patient Info and Visit Info into two panels
        /// </summary>
        public void UpdatePatientInfo()
        {
            // Each label falls back to a bracketed placeholder when the context lacks a patient or
            // visit, so from here PatientInfoLines and VisitInfoLines are reached only with data
            // present.
            infoText.Text = Context.HasPatient ? PatientInfoLines() : "[ No patient selected ]";
            visitInfo.Text = Context.HasVisit ? VisitInfoLines() : "[ No Visit selected ]";
        }


        protected string PatientInfoLines()
        {
            StringBuilder sb = new StringBuilder();

            // The display name comes from a PatientPPN lookup through RemoteSession, not from the
            // Patient object; the result is two lines, the name, then the sex followed by "  DOB:
            // " and the date's default ToString form.
            PatientPPN ppn = PatientPPN.Get(Context.Patient, this.RemoteSession);

            sb.Append(ppn.PatientName);
            sb.Append("\n");
            sb.Append(Context.Patient.Sex);
            sb.Append("  DOB: " + Context.Patient.Dob.ToString());
            return sb.ToString();
        }
        protected string VisitInfoLines()
        {
            StringBuilder sb = new StringBuilder();
            // Each field repeats the visit check so the method works without a visit; with one,
            // the result is "Clinic: <location>", a newline, "Date: <short date>" and a trailing
            // newline.
            sb.Append("Clinic: " + (Context.HasVisit ? Context.Visit.LocationName : "[No Visit selected]"));
            sb.Append("\n");
            sb.Append("Date: " + (Context.HasVisit ? Context.Visit.DateTime.ToShortDateString() : "[No Visit selected]"));
            sb.Append("\n");
            return sb.ToString();
        }

        public ArrayList WcmComponents
        {
            get { return _wcmComponents; }
            set { _wcmComponents = value; }
        }

		private void visitInfo_DoubleClick(object sender, System.EventArgs e)
		{
            DoFindVisit();
		}

        /// <summary>
        /// Shared by SelectedIndexChanged and DropDownClosed; changes made while the list is open
        /// are ignored, so only the item left selected when it closes, or set in code, takes
        /// effect.
        /// </summary>
        private void patientCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!patientCombo.DroppedDown)
            {
                Patient patient = patientCombo.SelectedItem as Patient;
                if (patient == null)
                {
                    Framework.ChangePatient(null);
                }
                else if (Framework.ChangePatient(patient))
                {
                    DoFindVisit();
                }
            }
        }

        private void patientCombo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Return runs a search at once, so Enter in the box acts like the Find Patient button.
            if (e.KeyCode == Keys.Return)
            {
                DoFindPatient();
            }
        }


	}
}
