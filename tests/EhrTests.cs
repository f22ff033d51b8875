using System;
using System.IO;
using CIA_CSS;
using CSS_Patient;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;
using Xunit;

namespace WellChild.Tests
{
	// The EHR controls (003 ASQ, 004 growth charts) driven as the host drives them: a patient
	// change asked (Pending) and told (Committed) through the CSS stand-in's shared session.
	public class EhrTests
	{
		[Fact]
		public void AsqControlCommitsPatientToHostedModuleAndAnswersPending()
		{
			var control = new GARRALIN.WCM.EHR.ASQ.AsqComponent();
			var hosted = (GalvoZa.Xo.Components.ASQ.Forms.AsqComponent)control.Controls[0];
			ContextChangedArgs changed = null;
			bool veto = false;
			control.ContextChanged += (s, e) => changed = e;
			control.ContextChanging += (s, e) => e.Cancel = veto;

			Patient patient = CommitPatient(control, "100102");
			Assert.True(changed.IsPatientChange);
			Assert.Equal(patient.Ien, changed.AfterContext.Patient.Ien);
			Assert.Equal(patient.Ien, hosted.Context.Patient.Ien);
			veto = true;
			Assert.Equal("Cancel", ((ICSS_PatientEvents)control).Pending(false));
		}

		[Fact]
		public void GrowthControlCommitsPatientToHostedModuleAndAnswersPending()
		{
			var control = new GARRALIN.WCM.EHR.GrowthCharts.ChartComponent();
			var hosted = (GalvoZa.Xo.Components.PediatricGrowthChart.Forms.GrowthChartsComponent)control.Controls[0];
			ContextChangedArgs changed = null;
			bool veto = false;
			control.ContextChanged += (s, e) => changed = e;
			control.ContextChanging += (s, e) => e.Cancel = veto;

			Patient patient = CommitPatient(control, "100101");
			Assert.True(changed.IsPatientChange);
			Assert.Equal(patient.Ien, changed.AfterContext.Patient.Ien);
			Assert.Equal(patient.Ien, hosted.Context.Patient.Ien);
			veto = true;
			Assert.Equal("Cancel", ((ICSS_PatientEvents)control).Pending(false));
		}

		// The host's part: ask the control, set the patient on the shared session, tell the control.
		static Patient CommitPatient(ICSS_PatientEvents control, string chartNumber)
		{
			WinFramework session = (WinFramework)new CSS_ServerClass().Session;
			Patient patient = session.FindPatients(chartNumber, 1)[0];
			Assert.Equal("", control.Pending(false));
			Assert.True(session.ChangePatient(patient));
			control.Committed();
			return patient;
		}
	}
}
