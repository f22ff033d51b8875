/*
 * Wraps the ASQ form control in a COM-visible WinForms control that the EHR host can embed. The
 * constructor lays out the hosted control and then attaches it to an EhrFramework built on a new
 * CSS server session. Patient and encounter events from the host become ContextChanging and
 * ContextChanged events. A pending change can be vetoed when a handler sets Cancel, which makes
 * Pending return "Cancel". Dispose closes the framework.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.EHR;
using GalvoZa.BMXNet.Model;

namespace GARRALIN.WCM.EHR.ASQ
{
    [ComVisible(true)]
    [Guid("E75D9C45-8BFD-4fe0-A322-941DF2CAC1D9")]
    public class AsqComponent : UserControl, CSS_Patient.ICSS_PatientEvents, CSS_Encounter.ICSS_EncounterEvents, CIA_CSS.ICSS_SessionEvents, IEhrEvents, IEhrComponent, IDisposable
    {
        private IContainer components;
        /// <summary>
        /// Fills the whole control and is the only child; it is also the consumer passed to
        /// AttachToEhr.
        /// </summary>
        private GalvoZa.Xo.Components.ASQ.Forms.AsqComponent hostedComponent;
        private EhrFramework _framework;
        private string _helpString = "";
        private string _helpContext = "";
        private string _helpFile = "";

        public AsqComponent()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because hostedComponent is null until that method
            // creates it.
            AttachToEhr(hostedComponent);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AsqComponent));
            this.hostedComponent = new GalvoZa.Xo.Components.ASQ.Forms.AsqComponent();
            this.SuspendLayout();
            // 
            // hostedComponent
            // 
            this.hostedComponent.Asq = null;
            this.hostedComponent.BackColor = System.Drawing.SystemColors.Control;
            this.hostedComponent.CanEnterNewData = false;
            this.hostedComponent.DesktopMode = false;
            this.hostedComponent.Dock = DockStyle.Fill;
            this.hostedComponent.LocalSession = null;
            this.hostedComponent.Location = new System.Drawing.Point(0, 0);
            this.hostedComponent.Name = "hostedComponent";
            this.hostedComponent.RemoteSession = null;
            this.hostedComponent.Size = new System.Drawing.Size(621, 321);
            this.hostedComponent.TabIndex = 0;
            // 
            // AsqComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.hostedComponent);
            this.Name = "AsqComponent";
            this.Size = new System.Drawing.Size(621, 321);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whatever the value of disposing is, so the framework is closed on both dispose
            // paths.
            TeardownFramework();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public LocalSession LocalSession
        {
            // Relies on Framework, which the constructor sets through AttachToEhr; this and
            // Context and RemoteSession throw if it is null.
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

        public virtual void AttachToEhr(object aConsumer)
        {
            SetupFramework();
            Framework.AttachTo(aConsumer);
            // The help file is filled in only while no name has been set. For a consumer whose
            // assembly is named Foo it becomes "Foo.chm".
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
            // Each call builds a fresh CSS_ServerClass and replaces any earlier Framework without
            // closing it.
            Framework = EhrFramework.On(new CIA_CSS.CSS_ServerClass().Session, this, this);
        }

        protected void TeardownFramework()
        {
            if (Framework != null)
            {
                Framework.Close();
            }
        }

        public event EventHandler<ContextChangedArgs> ContextChanged;
        public event EventHandler<ContextChangingArgs> ContextChanging;

        void CSS_Encounter.ICSS_EncounterEvents.Canceled()
        {
        }

        void CSS_Encounter.ICSS_EncounterEvents.Committed()
        {
            // Exceptions from subscribers are swallowed so they never propagate back into the
            // host's event call.
            try
            {
                if (ContextChanged != null)
                {
                    ContextChangedArgs args = new ContextChangedArgs();
                    args.IsVisitChange = true;
                    args.AfterContext = Context;
                    ContextChanged(this, args);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Silent is not read. The result is "" when nothing subscribes, when no handler cancels,
        /// or when a handler throws. It is "Cancel" only when a handler leaves args.Cancel true.
        /// </summary>
        string CSS_Encounter.ICSS_EncounterEvents.Pending(bool Silent)
        {
            try
            {
                if (ContextChanging == null)
                {
                    return "";
                }
                ContextChangingArgs args = new ContextChangingArgs();
                args.BeforeContext = Context;
                args.IsVisitChange = true;
                args.Cancel = false;
                ContextChanging(this, args);
                return args.Cancel ? "Cancel" : "";
            }
            catch
            {
                return "";
            }
        }

        void CSS_Patient.ICSS_PatientEvents.Canceled()
        {
        }

        void CSS_Patient.ICSS_PatientEvents.Committed()
        {
            try
            {
                if (ContextChanged != null)
                {
                    ContextChangedArgs args = new ContextChangedArgs();
                    args.IsPatientChange = true;
                    args.AfterContext = Context;
                    ContextChanged(this, args);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same veto protocol as the encounter version, but the args are flagged as a patient
        /// change.
        /// </summary>
        string CSS_Patient.ICSS_PatientEvents.Pending(bool Silent)
        {
            try
            {
                if (ContextChanging == null)
                {
                    return "";
                }
                ContextChangingArgs args = new ContextChangingArgs();
                args.BeforeContext = Context;
                args.IsPatientChange = true;
                args.Cancel = false;
                ContextChanging(this, args);
                return args.Cancel ? "Cancel" : "";
            }
            catch
            {
                return "";
            }
        }

        protected virtual void UnhandledException(Exception aProblem)
        {
            // Shows the message with its stack trace in a modal box titled "Exception".
            MessageBox.Show(aProblem.Message + "  \n\n\n" + aProblem.StackTrace, "Exception");
        }

        protected void HelpFileAssemblyName(Type aType)
        {
            HelpFile = aType.Assembly.GetName().Name + ".chm";
        }

        public void EventCallback(string anEvent, string aStub)
        {
            // Host events are forwarded unchanged to the framework, which must already be set up.
            Framework.IncomingEventCallback(anEvent, aStub);
        }

        public void RPCCallback(int Handle, string Data)
        {
        }

        public void RPCCallbackError(int Handle, int ErrorCode, string ErrorText)
        {
        }
    }
}
