/*
 * Wraps a GrowthChartsComponent, docked to fill, in a COM-visible user control that the EHR host
 * creates and drives through the CSS patient, encounter and session event interfaces. The
 * constructor builds the child control and then calls AttachToEhr. That call opens an EhrFramework
 * on a new CSS_ServerClass session, attaches it to the child, and defaults HelpFile to the child
 * assembly's name plus ".chm". Patient and encounter Pending calls raise ContextChanging and
 * answer "Cancel" when a handler vetoes. Committed calls raise ContextChanged with the current
 * Context. Dispose closes the framework before releasing the designer components.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CIA_CSS;
using CSS_Encounter;
using CSS_Patient;
using GalvoZa.BMXNet; 
using GalvoZa.BMXNet.EHR;
using GalvoZa.BMXNet.Model;
using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;

namespace GARRALIN.WCM.EHR.GrowthCharts
{
	/// <summary>
	/// The fixed GUID is the COM class identity hosts use to create this control, so changing it
	/// stops hosts that were registered with the old one from finding it.
	/// </summary>
	[ComVisible(true), Guid("916E390F-CBE4-4fd0-95E0-5C26AA191906")]
	public class ChartComponent : UserControl, ICSS_PatientEvents, ICSS_EncounterEvents, ICSS_SessionEvents, IEhrEvents, IEhrComponent
	{
        GalvoZa.Xo.Components.PediatricGrowthChart.Forms.GrowthChartsComponent hostedComponent;
        private bool _printHRN = false;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private string _helpString = "";
        private string _helpContext = "";
        private string _helpFile = "";
        private EhrFramework _framework = null;

        public ChartComponent()
		{
            InitializeComponent();
            AttachToEhr(hostedComponent);
        }

        /// <summary>
        /// The setter forwards the value to the child at once, and the child's Load event applies
        /// it again, so both paths leave the child matching _printHRN.
        /// </summary>
        public bool PrintHRN
        {
            get { return _printHRN; }
            set
            {
                _printHRN = value;
                if (hostedComponent != null)
                {
                    hostedComponent.PrintHRN = value;
                }
            }
        }

        private void hostedComponent_Load(object sender, EventArgs e)
        {
            hostedComponent.PrintHRN = this.PrintHRN;
        }

        /// <summary>
        /// Builds the child before the constructor calls AttachToEhr, which needs hostedComponent
        /// to be non-null because it passes the child to the framework and reads its type.
        /// </summary>
        private void InitializeComponent()
        {
            this.hostedComponent = new GalvoZa.Xo.Components.PediatricGrowthChart.Forms.GrowthChartsComponent();
            this.SuspendLayout();
            // 
            // hostedComponent
            // 
            this.hostedComponent.BackColor = System.Drawing.SystemColors.Control;
            this.hostedComponent.CurrentVitalsSubscription = null;
            this.hostedComponent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hostedComponent.LocalSession = null;
            this.hostedComponent.Location = new System.Drawing.Point(0, 0);
            this.hostedComponent.Name = "hostedComponent";
            this.hostedComponent.PrintHRN = false;
            this.hostedComponent.RemoteSession = null;
            this.hostedComponent.SelectedIndex = 1;
            this.hostedComponent.ShowChartsOrTables = true;
            this.hostedComponent.Size = new System.Drawing.Size(501, 454);
            this.hostedComponent.StatusText = "";
            this.hostedComponent.TabIndex = 0;
            this.hostedComponent.Load += new System.EventHandler(this.hostedComponent_Load);
            // 
            // ChartComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.hostedComponent);
            this.Name = "ChartComponent";
            this.Size = new System.Drawing.Size(501, 454);
            this.ResumeLayout(false);

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
            // The framework is closed first, while the child control still exists, and only then
            // are the designer components and base control disposed.
            TeardownFramework();
            if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}

        #region IEHREvents Implementation

        public LocalSession LocalSession
        {
            // Framework is null until SetupFramework runs, so these session properties can only be
            // read after AttachToEhr.
            get { return Framework.LocalSession; }
        }

        public Context Context
        {
            get { return LocalSession.Context; }
        }

        public RemoteSession RemoteSession
        {
            get { return Framework.RemoteSession; }
        }

        [ComVisible(true)]
        public string HelpString
        {
            get { return _helpString; }
            set { _helpString = value; }
        }

        [ComVisible(true)]
        public string HelpContext
        {
            get { return _helpContext; }
            set { _helpContext = value; }
        }

        [ComVisible(true)]
        public string HelpFile
        {
            get { return _helpFile; }
            set { _helpFile = value; }
        }

        /// <summary>
        /// SetupFramework must run before AttachTo, since Framework is null until then; because
        /// HelpFile starts as an empty string, the first call always sets it from the consumer's
        /// assembly name, e.g. an assembly named X gives "X.chm".
        /// </summary>
        public virtual void AttachToEhr(object aConsumer)
		{
            SetupFramework();
			Framework.AttachTo(aConsumer);
            if (HelpFile.Length == 0)
            {
                HelpFileAssemblyName(aConsumer.GetType());
            }
		}

        public EhrFramework Framework
        {
            get { return _framework; }
            set { _framework = value; }
        }

        protected void SetupFramework()
        {
            // The control passes itself twice as the event targets, so the framework's callbacks
            // arrive on this instance.
            _framework = EhrFramework.On(new CSS_ServerClass().Session, this, this);
        }

        protected void TeardownFramework()
        {
            // Close is called only when a framework was created; the field is kept, so Framework
            // still returns the closed instance afterwards.
            if (_framework != null)
            {
                _framework.Close();
            }
        }
        public event EventHandler<ContextChangedArgs> ContextChanged;
        public event EventHandler<ContextChangingArgs> ContextChanging;

        void ICSS_EncounterEvents.Canceled()
        {            
        }

        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so they never propagate back into
        /// the EHR host that raised the commit.
        /// </summary>
        void ICSS_EncounterEvents.Committed()
        {
            try
            {
                if (ContextChanged != null)
                {
                    ContextChangedArgs events = new ContextChangedArgs();
                    events.IsVisitChange = true;
                    events.AfterContext = Context;
                    ContextChanged(this, events);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }

        /// <summary>
        /// Silent is ignored. Any subscriber may set Cancel to true, and the host is answered
        /// "Cancel"; with no subscribers, or if a handler throws, the answer is an empty string, so
        /// a failing handler never blocks the visit change.
        /// </summary>
        string ICSS_EncounterEvents.Pending(bool Silent)
        {
            try
            {
                if (ContextChanging == null) return "";
                ContextChangingArgs cancelParam = new ContextChangingArgs();
                cancelParam.BeforeContext = Context;
                cancelParam.IsVisitChange = true;
                cancelParam.Cancel = false;
                ContextChanging(this, cancelParam);
                return (cancelParam.Cancel) ? "Cancel" : "";
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return "";
            }
        }

        void ICSS_PatientEvents.Canceled()
        {
        }

        void ICSS_PatientEvents.Committed()
        {
            try
            {
                if (ContextChanged != null)
                {
                    ContextChangedArgs events = new ContextChangedArgs();
                    events.IsPatientChange = true;
                    events.AfterContext = Context;
                    ContextChanged(this, events);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }

        /// <summary>
        /// Same protocol as the encounter Pending, but flagged as a patient change: "Cancel"
        /// vetoes, an empty string allows the change, and exceptions allow it after logging.
        /// </summary>
        string ICSS_PatientEvents.Pending(bool Silent)
        {
            try
            {
                if (ContextChanging == null) return "";
                ContextChangingArgs cancelParam = new ContextChangingArgs();
                cancelParam.BeforeContext = Context;
                cancelParam.IsPatientChange = true;
                cancelParam.Cancel = false;
                ContextChanging(this, cancelParam);
                return (cancelParam.Cancel) ? "Cancel" : "";
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return "";
            }
        }

        protected virtual void UnhandledException(Exception aProblem)
        {
            MessageBox.Show(aProblem.Message + "  \n\n\n" + aProblem.StackTrace, "Exception");
        }

        protected void HelpFileAssemblyName(Type aType)
        {
            HelpFile = aType.Assembly.GetName().Name + ".chm";
        }

        /// <summary>
        /// Host events are passed straight to the framework, which dispatches them by event name.
        /// </summary>
        public void EventCallback(string anEvent, string aStub)
        {
            Framework.IncomingEventCallback(anEvent, aStub);
        }

        public void RPCCallback(int Handle, string Data)
        {
        }

        public void RPCCallbackError(int Handle, int ErrorCode, string ErrorText)
        {
        }

        #endregion
    }
}
