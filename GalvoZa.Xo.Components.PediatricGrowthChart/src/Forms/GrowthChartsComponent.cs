/*
 * Shows a patient's growth charts inside a host session, either as interactive chart images or as
 * tables, and prints them to a PDF. Patient changes, refresh requests, vitals events, visibility
 * changes and the Chart/Table buttons all lead to RefreshAll. RefreshAll fetches growth data over
 * remote RPCs, builds the charts through BuildCharts and recreates one tab per chart. Each tab's
 * Tag holds its chart, which the mouse, paint and print handlers read back. The vitals event
 * subscription is kept in CurrentVitalsSubscription so it can be swapped when the patient changes
 * and released on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;
using GalvoZa.Xo.Components.ASQ.Pdf;
using GalvoZa.Xo.Components.PediatricGrowthChart.Charts;
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using GalvoZa.Xo.Components.PediatricGrowthChart.Pdf;
using GalvoZa.Xo.Components.PediatricGrowthChart.Util;
using PdfSharp.Pdf;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Forms {
    public class GrowthChartsComponent : UserControl, LocalConsumer, RemoteSessionConsumer {
        private Label availabilityLabel;
        private PictureBox iconBox;
        private TabControl chartTabs;
        private Label headerLabel;
        private Button printChartsButton;
        private RadioButton showChart;
        private RadioButton showTable;
        private Label statusLabel;

        /// <summary>
        /// Backing fields for the session properties; both stay null until the host assigns them,
        /// and Context is null while LocalSession is.
        /// </summary>
        private LocalSession _localSession = null;
        private RemoteSession _remoteSession = null;

        /// <summary>
        /// Hover text built by pictureBox_MouseMove and drawn by statusPanel_Paint; kept as an
        /// empty string rather than null because statusPanel_Paint reads its Length.
        /// </summary>
        public string StatusText { get; set; } = "";

        private System.ComponentModel.IContainer components = null;

        public GrowthChartsComponent() {
            InitializeComponent();
            headerLabel.Text = "Pediatric Growth Charts";
        }

        /// <summary>
        /// Passed on to the PDF generator when printing.
        /// </summary>
        public bool PrintHRN { get; set; }

        #region Session

        public Context Context { get { return LocalSession?.Context; } }

        public LocalSession LocalSession {
            get { return _localSession; }
            // Besides storing the session, the setter registers it for logging, so assigning a
            // session has a side effect beyond this field.
            set {
                _localSession = value;
                LogService.RegisterSessionLogging(value);
            }
        }

        public RemoteSession RemoteSession {
            get { return _remoteSession; }
            set { _remoteSession = value; }
        }

        private void Context_Changed(object sender, ContextChangedArgs e) {
            // Other context changes are ignored; only a new patient triggers a rebuild.
            if (e.IsPatientChange) {
                SelectedIndex = 1;
                RefreshAll();
            }
        }

        public void Startup() {
            // Temp files from earlier PDF runs are cleared before anything else happens.
            PdfGenerator.ClearTempFiles();
            // With no context, no handlers are attached, and the component only refreshes on
            // visibility and button changes.
            if (Context != null) {
                Context.Changed += Context_Changed;
                LocalSession.EventServices.RefreshRequested += Session_RefreshRequested;
                LocalSession.EventServices.ApplicationEvent += Session_ApplicationEvent;
            }
            SelectedIndex = 1;
            // Setting Checked raises CheckedChanged when the value changes, which switches to
            // chart mode and runs RefreshAll.
            showChart.Checked = true;
        }

        private void Session_ApplicationEvent(object sender, LocalEventArgs e) {
            if (IsVitalsUpdatedEvent(e)) {
                RefreshAll();
            }
        }

        protected bool IsVitalsUpdatedEvent(LocalEventArgs anEvent) {
            // Matches any event type that starts with "PCC" and ends with "MSR", the same shape as
            // the per-patient "PCC.{Ien}.MSR" subscription, without checking the patient
            // identifier in between.
            return anEvent.EventType.StartsWith("PCC") && anEvent.EventType.EndsWith("MSR");
        }

        private void Session_RefreshRequested(object sender, EventArgs e) {
            RefreshAll();
        }

        #endregion

        /// <summary>
        /// True shows chart images and false shows list tables; the radio button handlers set it
        /// before rebuilding.
        /// </summary>
        public bool ShowChartsOrTables { get; set; }

        /// <summary>
        /// Name of the event currently subscribed for vitals, or null when there is none.
        /// </summary>
        public string CurrentVitalsSubscription { get; set; }

        /// <summary>
        /// Rebuilds every tab from fresh server data and resets the controls that depend on whether
        /// any tabs exist.
        /// </summary>
        private void RefreshAll() {
            // A hidden component does no RPC work; the VisibleChanged handler brings it up to date
            // once it is shown.
            if (!Visible) return;

            LogService.Debug("RefreshAll() started");
            if (Context != null) {
                UpdateCurrentVitalsSubscription();
            }
            try {
                // Drawing stays paused while tabs are rebuilt, and the outer finally resumes it
                // even after an error.
                WinformsHelper.PauseDrawing(this, true);
                List<InteractiveChart> charts = new List<InteractiveChart>();
                // Remembered so the user stays on the same tab index after the rebuild, within the
                // new tab count.
                int previousSelectedIndex = chartTabs.SelectedIndex;
                // Patient.Age is compared in years here; over 21 the tabs are cleared, and no data
                // is fetched.
                if (Context != null && Context.HasPatient && Context.Patient.Age > 21) {
                    LogService.Debug("Not generating charts - Patient is not under 21 years of age");
                    statusLabel.Text = "Patient must be 21 years old or younger";
                    chartTabs.TabPages.Clear();
                } else {
                    statusLabel.Text = string.Empty;
                    try {
                        // build all charts
                        if (Context != null && Context.HasPatient) {
                            string data = RemoteSession.TransmitRPC("VEN WCM INIT GROWTH DATA", Context.Patient.Ien, "VEN RPC");
                            // The split INIT result is used later: its second piece becomes the
                            // age in months.
                            string[] ageInMonthsRaw = RpmsString.PipePieces(data);
                            // A NullReferenceException during this call is swallowed, leaving
                            // rawVisitData null, which the next branch treats as having no visit
                            // data.
                            string rawVisitData = null; try { rawVisitData = RemoteSession.TransmitRPC("VEN WCM GET GROWTH DATA", Context.Patient.Ien, "VEN RPC"); } catch (NullReferenceException) { }
                            if (string.IsNullOrEmpty(rawVisitData)) {
                                LogService.Debug("No visit data available -- clearing charts");
                                charts = new List<InteractiveChart>();
                            } else {
                                LogService.Debug("Visit data is available -- generating charts");
                                string[] lines = RpmsString.PipePieces(rawVisitData);
                                var ptInfo = new PatientInfo(Context.Patient, RemoteSession);
                                // This replaces the Age * 12 estimate from the PatientInfo
                                // constructor with the server's value, whose decimals use "."
                                // whatever the machine's culture.
                                ptInfo.AgeInMonths = float.Parse(ageInMonthsRaw[1], System.Globalization.CultureInfo.InvariantCulture);
                                charts = BuildCharts(ptInfo, lines);
                            }
                        }
                        // Old tabs are removed only after the new charts have been built, so a
                        // build failure is handled by the catch below, which clears them as well.
                        chartTabs.TabPages.Clear();
                        // initialize display properties for all charts
                        foreach (InteractiveChart chart in charts) {
                            LogService.Debug($"Initializing properties for chart '{chart.Title}'");
                            TabPage tp = new TabPage();
                            tp.Tag = chart;
                            tp.Text = chart.Title;
                            // Chart mode puts the background image in a scrolling panel, with
                            // hover and paint handlers that draw the chart's points over it.
                            if (ShowChartsOrTables) {
                                Panel panel = new Panel();
                                panel.AutoScroll = true;
                                PictureBox box = new PictureBox();
                                box.Tag = chart;
                                box.Image = chart.BackgroundImage;
                                box.Size = chart.BackgroundImage.Size;
                                box.Dock = DockStyle.Top;
                                panel.Controls.Add(box);
                                panel.Dock = DockStyle.Fill;
                                tp.Controls.Add(panel);
                                box.MouseMove += pictureBox_MouseMove;
                                box.Paint += pictureBox_Paint;
                                box.Cursor = Cursors.Arrow;
                            } else {
                                ListView view = new ListView();
                                view.BeginUpdate();
                                view.FullRowSelect = true;
                                view.HideSelection = false;
                                view.View = View.Details;
                                view.Dock = DockStyle.Fill;
                                // Table columns are the distinct point labels in first-seen order;
                                // for example, points labelled Weight, Length, Weight give the
                                // columns Age, Weight and Length.
                                List<string> columnNames = new List<string>();
                                view.Columns.Add("Age", 120);
                                foreach (ChartPoint point in chart.Points) {
                                    string colName = point.Label;
                                    if (columnNames.IndexOf(point.Label) == -1) {
                                        view.Columns.Add(colName, 160);
                                        columnNames.Add(point.Label);
                                    }
                                }
                                foreach (ChartPoint point in chart.Points) {
                                    ListViewItem item = new ListViewItem(point.Age);
                                    // Each row fills only the column for its own label and leaves
                                    // the others blank, so a Weight point has text under Weight
                                    // and "" under Length.
                                    foreach (string name in columnNames) {
                                        if (name.Equals(point.Label)) {
                                            item.SubItems.Add(point.GridText);
                                        } else {
                                            item.SubItems.Add("");
                                        }
                                    }
                                    item.Tag = point;
                                    view.Items.Add(item);
                                }

                                view.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                                // Four pixels are added to every column after auto-sizing to the
                                // content.
                                foreach (ColumnHeader col in view.Columns) col.Width += 4;
                                view.EndUpdate();
                                tp.Controls.Add(view);
                            }
                            chartTabs.TabPages.Add(tp);
                        }
                    } catch (Exception x) {
                        LogService.Error(x);
                        MessageBox.Show(this, "Error while generating charts: " + x.Message);
                        chartTabs.TabPages.Clear();
                    }
                }
                // Clamps the remembered index into the new tab range: with previous index 2 and
                // two tabs this gives Min(2, 1) = 1, and with no tabs Min(2, -1) = -1 becomes 0.
                chartTabs.SelectedIndex = Math.Max(0, Math.Min(previousSelectedIndex, chartTabs.TabPages.Count - 1));
                bool hasCharts = chartTabs.TabPages.Count > 0;
                chartTabs.Visible = hasCharts;
                // availabilityLabel occupies the same area as chartTabs, so exactly one of the two
                // is visible.
                availabilityLabel.Text = hasCharts ? "" : "No data available to generate growth charts";
                availabilityLabel.Visible = !hasCharts;
                printChartsButton.Enabled = hasCharts;
                showChart.Enabled = hasCharts;
                showTable.Enabled = hasCharts;
            } catch (Exception x) {
                LogService.Error(x);
                MessageBox.Show(this, "Error in outer chart generation logic: " + x.Message);
                chartTabs.TabPages.Clear();
            } finally {
                WinformsHelper.ResumeDrawing(this, true);
            }
            LogService.Debug("RefreshAll() completed");
        }

        /// <summary>
        /// Moves the vitals subscription to the current patient and drops it when there is no
        /// patient; nothing changes while the name stays the same.
        /// </summary>
        private void UpdateCurrentVitalsSubscription() {
            if (Context.HasPatient) {
                string newSub = $"PCC.{Context.Patient.Ien}.MSR";
                if (newSub != CurrentVitalsSubscription) {
                    LogService.Debug($"Subscribing to event '{newSub}'");
                    // The old subscription is released before the new one is made, so at most one
                    // is held at a time.
                    ClearCurrentVitalsSubscription();
                    LocalSession.EventServices.Subscribe(newSub);
                    CurrentVitalsSubscription = newSub;
                }
            } else {
                ClearCurrentVitalsSubscription();
            }
        }

        protected void ClearCurrentVitalsSubscription() {
            if (CurrentVitalsSubscription != null) {
                LogService.Debug($"Unsubscribing from event '{CurrentVitalsSubscription}'");
                LocalSession.EventServices.Unsubscribe(CurrentVitalsSubscription);
                CurrentVitalsSubscription = null;
            }
        }

        /// <summary>
        /// LengthWeight is built for every age; for example, 18 months adds the head circumference
        /// chart (18 &lt; 24), and 30 months adds BMI (30 &gt;= 24).
        /// </summary>
        private List<InteractiveChart> BuildCharts(PatientInfo ptInfo, string[] visitData) {
            List<InteractiveChart> charts = new List<InteractiveChart>();
            int pgsMinAgeHead = 24;                 // < 24 mos
            int pgsMinAgeBMI = 24;                  // >= 24 mos

            charts.Add(new LengthWeight(ptInfo));
            // if age is < 24 mos, include head circumference and weight for length
            if (ptInfo.AgeInMonths < pgsMinAgeHead) {
                LogService.Debug($"Patient age in months ({ptInfo.AgeInMonths}) is < head chart threshold ({pgsMinAgeHead}). Building head circumference chart.");
                charts.Add(new HeadCircumferenceAndWFL(ptInfo));
            }
            // if age is >= 24 mos, include BMI
            if (ptInfo.AgeInMonths >= pgsMinAgeBMI) {
                LogService.Debug($"Patient age in months ({ptInfo.AgeInMonths}) is >= min age for BMI chart ({pgsMinAgeBMI}). Building BMI chart.");
                charts.Add(new BMI(ptInfo));
            }
            // Each chart loads its background image before plotting the visit lines onto it.
            foreach (InteractiveChart chart in charts) {
                chart.LoadBackgroundImage();
                chart.BuildChart(visitData, ptInfo);
            }

            return charts;
        }

        // event handler used to paint a chart and its highlighted point
        private void pictureBox_Paint(object sender, PaintEventArgs e) {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            ((sender as PictureBox).Tag as InteractiveChart).Paint(e.Graphics);
        }

        private void statusPanel_Paint(object sender, PaintEventArgs e) {
            if (StatusText.Length == 0) {
                e.Graphics.Clear(Color.White);
            } else {
                e.Graphics.Clear(Color.White);
                Font fnt = new Font("tahoma", 10F, FontStyle.Bold);
                e.Graphics.DrawString(StatusText, fnt, Brushes.Black, new PointF(5, 5));
            }
        }

        // event handler used to highlight displayed points on chart
        private void pictureBox_MouseMove(object sender, MouseEventArgs e) {
            // Cleared first so that moving off every point leaves no stale hover text.
            StatusText = "";
            PictureBox box = (PictureBox)sender;
            InteractiveChart chart = (InteractiveChart)box.Tag;
            ChartPoint pt = chart.HitTest(e.Location);
            if (pt != null) {
                // Text is the point's label followed by its X and Y labels, with the percentile on
                // a second line when there is one.
                StatusText = pt.Label + " " + pt.LabelX + ",  " + pt.LabelY;
                if (!string.IsNullOrEmpty(pt.Percentile))
                    StatusText += "\n" + pt.Percentile;
            }
            // The box is repainted only when the highlighted point changes, not on every mouse
            // move.
            if (chart.ActivePoint != pt) {
                chart.ActivePoint = pt;
                box.Invalidate();
            }
        }

        // event handler used to call public 'Startup()' when component is initially loaded
        private void GrowthChartsComponent_Load(object sender, EventArgs e) {
            Startup();
        }

        #region 'events'

        // implementation for tabs
        public int SelectedIndex { get; set; }

        // event handler to print charts
        private void printChartsButton_Click(object sender, EventArgs e) {
            LogService.Debug("Printing charts");
            try {
                // The audit RPC is sent before printing; a NullReferenceException from it is
                // swallowed, so printing continues.
                RemoteSession.TransmitRPC("VEN AUDIT EVENT", Context.Patient.Ien + "^PGCP");
            }
            catch (NullReferenceException) { }
            var pdf = new PediatricGrowthChartPdfGenerator();
            List<InteractiveChart> charts = new List<InteractiveChart>();
            // Prints exactly the charts currently shown as tabs, taken from each tab's Tag.
            foreach (TabPage page in chartTabs.TabPages) {
                charts.Add((InteractiveChart)page.Tag);
            }
            pdf.Charts = charts;
            // PatientPPN.Get reuses its cached instance while the patient identifier stays the
            // same.
            pdf.Patient = PatientPPN.Get(Context.Patient, RemoteSession);
            pdf.User = LocalSession.User;
            pdf.PrintHrn = PrintHRN;
            OpenPdfGenerator(pdf);
        }

        /// <summary>
        /// Print returns false on failure, and an exception from Print or from starting the viewer
        /// is logged and reported with the same message; the cursor is reset in every case.
        /// </summary>
        public void OpenPdfGenerator(PdfGenerator aPdf) {
            try {
                Cursor = Cursors.WaitCursor;
                if (aPdf.Print()) {
                    LogService.Info("PDF written to " + aPdf.Outfile);
                    Process pdfProcess = new Process();
                    // Mono's shell execute opens no documents: there the desktop's opener gets the file.
                    var startInfo = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + aPdf.Outfile + "\"") : new ProcessStartInfo(aPdf.Outfile);
                    startInfo.Verb = "Open";
                    pdfProcess.StartInfo = startInfo;
                    pdfProcess.Start();
                } else {
                    LogService.Info("PdfGenerator.Print() returned 'false'");
                    MessageBox.Show("Unable to generate or open PDF.", "PDF Acrobat Error");
                }
            } catch (Exception x) {
                LogService.Error(x);
                MessageBox.Show("Unable to generate or open PDF.", "PDF Acrobat Error");
            }
            finally { Cursor = Cursors.Default; }
        }

        private void showTable_CheckedChanged(object sender, EventArgs e) {
            ShowChartsOrTables = false;
            RefreshAll();
        }

        private void showChart_CheckedChanged(object sender, EventArgs e) {
            ShowChartsOrTables = true;
            RefreshAll();
        }

        private void GrowthChartsComponent_VisibleChanged(object sender, EventArgs e) {
            RefreshAll();
        }

        #endregion

        /// <summary>
        /// Double-clicking the icon opens an About dialog for this assembly, parented to the host
        /// control.
        /// </summary>
        private void iconBox_DoubleClick(object sender, EventArgs e) {
            var dlg = new AboutDialog();
            dlg.RootAssembly = Assembly.GetExecutingAssembly();
            dlg.IncludeRoot = true;
            dlg.Show(Parent);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Startup's handlers and the vitals subscription must not reach a disposed component.
            if (disposing && Context != null) {
                Context.Changed -= Context_Changed;
                LocalSession.EventServices.RefreshRequested -= Session_RefreshRequested;
                LocalSession.EventServices.ApplicationEvent -= Session_ApplicationEvent;
                ClearCurrentVitalsSubscription();
            }
            base.Dispose(disposing);
            // Runs on every Dispose call, whether or not disposing is true.
            LogService.DisposeService();
        }

        /// <summary>
        /// availabilityLabel and chartTabs share one location and size, and both start hidden until
        /// RefreshAll picks one.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GrowthChartsComponent));
            this.availabilityLabel = new Label();
            this.iconBox = new PictureBox();
            this.chartTabs = new TabControl();
            this.headerLabel = new Label();
            this.printChartsButton = new Button();
            this.showChart = new RadioButton();
            this.showTable = new RadioButton();
            this.statusLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
            this.SuspendLayout();
            //
            // availabilityLabel
            //
            this.availabilityLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.availabilityLabel.BorderStyle = BorderStyle.FixedSingle;
            this.availabilityLabel.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.availabilityLabel.ForeColor = Color.Black;
            this.availabilityLabel.Location = new Point(3, 43);
            this.availabilityLabel.Name = "availabilityLabel";
            this.availabilityLabel.Size = new Size(494, 408);
            this.availabilityLabel.TabIndex = 20;
            this.availabilityLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.availabilityLabel.Visible = false;
            //
            // iconBox
            //
            this.iconBox.ErrorImage = null;
            this.iconBox.Image = (Image)resources.GetObject("iconBox.Image");
            this.iconBox.InitialImage = null;
            this.iconBox.Location = new Point(3, 3);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new Size(36, 35);
            this.iconBox.TabIndex = 17;
            this.iconBox.TabStop = false;
            this.iconBox.DoubleClick += iconBox_DoubleClick;
            //
            // chartTabs
            //
            this.chartTabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chartTabs.Location = new Point(3, 43);
            this.chartTabs.Name = "chartTabs";
            this.chartTabs.SelectedIndex = 0;
            this.chartTabs.Size = new Size(494, 408);
            this.chartTabs.TabIndex = 26;
            this.chartTabs.TabStop = false;
            this.chartTabs.Visible = false;
            //
            // headerLabel
            //
            this.headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.headerLabel.Font = new Font("Arial", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.headerLabel.Location = new Point(41, 3);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new Size(251, 23);
            this.headerLabel.TabIndex = 27;
            //
            // printChartsButton
            //
            this.printChartsButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.printChartsButton.Location = new Point(420, 9);
            this.printChartsButton.Name = "printChartsButton";
            this.printChartsButton.Size = new Size(77, 23);
            this.printChartsButton.TabIndex = 29;
            this.printChartsButton.Text = "Print Charts";
            this.printChartsButton.UseVisualStyleBackColor = true;
            this.printChartsButton.Click += printChartsButton_Click;
            //
            // showChart
            //
            this.showChart.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.showChart.AutoSize = true;
            this.showChart.Location = new Point(298, 12);
            this.showChart.Name = "showChart";
            this.showChart.Size = new Size(50, 17);
            this.showChart.TabIndex = 32;
            this.showChart.TabStop = true;
            this.showChart.Text = "Chart";
            this.showChart.UseVisualStyleBackColor = true;
            this.showChart.CheckedChanged += showChart_CheckedChanged;
            //
            // showTable
            //
            this.showTable.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.showTable.AutoSize = true;
            this.showTable.Location = new Point(354, 12);
            this.showTable.Name = "showTable";
            this.showTable.Size = new Size(52, 17);
            this.showTable.TabIndex = 33;
            this.showTable.TabStop = true;
            this.showTable.Text = "Table";
            this.showTable.UseVisualStyleBackColor = true;
            this.showTable.CheckedChanged += showTable_CheckedChanged;
            //
            // statusLabel
            //
            this.statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.statusLabel.Font = new Font("Arial", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.statusLabel.ForeColor = Color.Black;
            this.statusLabel.Location = new Point(47, 23);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(245, 16);
            this.statusLabel.TabIndex = 34;
            //
            // GrowthChartsComponent
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.showChart);
            this.Controls.Add(this.showTable);
            this.Controls.Add(this.printChartsButton);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.chartTabs);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.availabilityLabel);
            this.Name = "GrowthChartsComponent";
            this.Size = new Size(500, 454);
            this.Load += GrowthChartsComponent_Load;
            this.VisibleChanged += GrowthChartsComponent_VisibleChanged;
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
