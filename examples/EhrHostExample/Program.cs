using System;
using System.Windows.Forms;
using CIA_CSS;
using CSS_Encounter;
using CSS_Patient;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.WinForm;
using GARRALIN.WCM.EHR.ASQ;
using GARRALIN.WCM.EHR.GrowthCharts;

namespace EhrHostExample
{
	// Does the EHR host's part for the two EHR controls (003 ASQ, 004 growth charts): creates them
	// on a form, sets the current patient and encounter on the host session (CSS_ServerClass), asks
	// each control before each change (Pending) and tells it after (Committed), then sends the
	// patient's vitals event (PCC.<patient>.MSR) through EventCallback.
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: EhrHostExample.exe <chart number>");
				return 2;
			}
			Application.EnableVisualStyles();
			AsqComponent asq = new AsqComponent { Dock = DockStyle.Fill };
			ChartComponent charts = new ChartComponent { Dock = DockStyle.Fill };
			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			split.Panel1.Controls.Add(asq);
			split.Panel2.Controls.Add(charts);
			Form form = new Form { Text = "EHR host example", Width = 1000, Height = 980 };
			form.Controls.Add(split);
			split.SplitterDistance = 330;
			asq.ContextChanged += (s, e) => Console.WriteLine("ASQ control: context changed, patient " + e.AfterContext.Patient?.PatientName);
			charts.ContextChanged += (s, e) => Console.WriteLine("Growth control: context changed, patient " + e.AfterContext.Patient?.PatientName);
			object[] sinks = { asq, charts };
			WinFramework session = (WinFramework)new CSS_ServerClass().Session;
			form.Shown += delegate
			{
				var found = session.FindPatients(args[0], 1);
				if (found.Count == 0)
				{
					Console.Error.WriteLine("No patient with chart number " + args[0]);
					form.Close();
					return;
				}
				Patient patient = found[0];
				if (Pending(sinks, true))
					session.ChangePatient(patient);
				foreach (ICSS_PatientEvents sink in sinks)
					sink.Committed();
				if (Pending(sinks, false))
					session.ChangeVisit(session.Visits(patient, 1)[0]);
				foreach (ICSS_EncounterEvents sink in sinks)
					sink.Committed();
				foreach (ICSS_SessionEvents sink in sinks)
					sink.EventCallback("PCC." + patient.Ien + ".MSR", "");
				// A subscriber that vetoes every change: the controls now answer "Cancel".
				asq.ContextChanging += (s, e) => e.Cancel = true;
				charts.ContextChanging += (s, e) => e.Cancel = true;
				Pending(sinks, true);
			};
			Application.Run(form);
			return 0;
		}

		// Asks every control about a patient (or encounter) change; true when none vetoes it.
		static bool Pending(object[] sinks, bool patient)
		{
			bool allowed = true;
			foreach (object sink in sinks)
			{
				string answer = patient ? ((ICSS_PatientEvents)sink).Pending(false) : ((ICSS_EncounterEvents)sink).Pending(false);
				Console.WriteLine(sink.GetType().Name + ": " + (patient ? "patient" : "encounter") + " Pending answers \"" + answer + "\"");
				allowed &= answer != "Cancel";
			}
			return allowed;
		}
	}
}
