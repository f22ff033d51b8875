/*
 * Drives the ASQ tab, its scoring, gestational-age and historical-score dialogs, and its PDF
 * generators against the RpmsServer, which works on a temporary copy of the site data file for
 * each test. Each test signs in through Session, which can also select a patient and visit. It
 * then either shows the tab on a throwaway form through ShowTab or loads an AsqProfile with
 * Profile and hands that profile to a dialog. Saves are checked by loading a fresh profile
 * afterwards, so a result counts only if it went through the server.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.Xo.Components.ASQ;
using GalvoZa.Xo.Components.ASQ.Forms;
using GalvoZa.Xo.Components.ASQ.Pdf;
using Infragistics.Win.UltraWinGrid;
using PdfSharp.Pdf.IO;
using Xunit;

namespace WellChild.Tests
{
	// The ASQ module (006) against the stand-in server, on a copy of the site data file.
	public class AsqTests : IDisposable
	{
		/// <summary>
		/// The random file name keeps test classes from sharing the copied data file, and building
		/// the SiteCopy points the server at that copy.
		/// </summary>
		readonly SiteCopy _site = new SiteCopy(Path.Combine(Path.GetTempPath(), "asq-site-" + Path.GetRandomFileName() + ".xml"));

		public void Dispose()
		{
			// Disposal puts back the server's previous data file and sign-in value and deletes the
			// copy, so each test starts from the shipped data.
			_site.Dispose();
		}

		// Signs in and selects the patient (chart number, or null for none) and visit (IEN, "stub", or null for none).
		static WinFramework Session(string user, string chart, string visit)
		{
			// Set before the framework is created, so the login attempt below signs in with these
			// access and verify codes instead of showing a login dialog.
			RpmsServer.AutoSignIn = user;
			var fw = WinFramework.CreateWithNetworkBroker(true);
			// The test fails here if sign-in does not succeed, rather than later with no user in
			// the context.
			Assert.True(fw.CreateLoginProcess().AttemptUserInputLogin("ASQ", 1, false, null));
			if (chart == null)
				return fw;
			// Single requires exactly one match for the chart number, so a search returning
			// several patients fails the test instead of picking one.
			var patient = fw.FindPatients(chart, 1).Single();
			fw.ChangePatient(patient);
			if (visit != null)
				fw.ChangeVisit(fw.Visits(patient, 20).First(v => visit == "stub" ? v.IsStub : v.Ien == visit));
			return fw;
		}

		static AsqProfile Profile(WinFramework fw)
		{
			var asq = new AsqProfile();
			// CreateOn binds the profile to the current context and remote session. FetchResults
			// must follow so that ResultTable and the status fields hold what the server has
			// stored.
			asq.CreateOn(fw.Context, fw.PrimaryRemoteSession);
			asq.FetchResults();
			return asq;
		}

		// The tab after Load, on a shown form; returns its status text.
		static string ShowTab(WinFramework fw, Action<AsqComponent> check = null)
		{
			using (var form = new Form())
			{
				// The sessions are assigned before the form is shown because the tab reads patient
				// and visit during Load.
				var tab = new AsqComponent { LocalSession = fw.LocalSession, RemoteSession = fw.PrimaryRemoteSession };
				form.Controls.Add(tab);
				form.Show();
				// Lets Load finish and the grid fill before the check runs against the tab.
				Application.DoEvents();
				check?.Invoke(tab);
				// Controls.Find searches nested controls, and [0] throws if the label is absent.
				// The form and tab are disposed once the text is read.
				return tab.Controls.Find("messageLabel", true)[0].Text;
			}
		}

		static bool Enabled(AsqComponent tab, string button)
		{
			return tab.Controls.Find(button, true)[0].Enabled;
		}

		[Fact]
		public void TabShowsEarlierResultsNewestFirstWithScoresAtOrBelowCutoffInPurple()
		{
			// Chart 100103 with visit 5021 has two earlier results, listed newest first (20 before
			// 30). The communication score is at or below its cutoff, so that cutoff cell is
			// purple, while the gross motor cutoff cell stays light gray.
			string message = ShowTab(Session("PROV1;PROV1!", "100103", "5021"), tab =>
			{
				var grid = (UltraGrid)tab.Controls.Find("grid", true)[0];
				Assert.Equal(2, grid.Rows.Count);
				Assert.Equal("20", grid.Rows[0].Cells["COMMUNICATION"].Text);
				Assert.Equal("30", grid.Rows[1].Cells["COMMUNICATION"].Text);
				Assert.Equal(Color.Purple, grid.Rows[0].Cells["COMMUNICATION CUTOFF"].Appearance.BackColor);
				Assert.Equal(Color.LightGray, grid.Rows[0].Cells["GROSS MOTOR CUTOFF"].Appearance.BackColor);
				Assert.True(Enabled(tab, "enterScoresButton"));
				Assert.True(Enabled(tab, "enterHistoricalScore"));
			});
			Assert.Equal("Message:  New results can be entered (Gestational age is 38 weeks)", message);
		}

		[Fact]
		public void TabRefusesEntryWithoutKeysOutOfRangeAndWithoutVisit()
		{
			// A user with neither key can still print but cannot enter scores, and the message
			// names both keys that would allow entry.
			string readOnly = ShowTab(Session("VIEW1;VIEW1!", "100103", "5021"), tab =>
			{
				Assert.False(Enabled(tab, "enterScoresButton"));
				Assert.True(Enabled(tab, "printQuestionaireButton"));
			});
			Assert.EndsWith("Read Only - You do not have either of the following security keys: PROVIDER, VENZMGUI", readOnly);
			// Chart 100105 falls outside the 1 to 66 month range, so printing the questionnaire is
			// disabled as well.
			Assert.Equal("Message:  Patient must be 1 to 66 months old.  No new results can be entered.",
				ShowTab(Session("PROV1;PROV1!", "100105", "5041"), tab => Assert.False(Enabled(tab, "printQuestionaireButton"))));
			// A patient with no visit blocks entry with its own message, which differs from the
			// message shown when there is no patient at all.
			Assert.Equal("Message:  New visit not selected.  No new results can be entered.", ShowTab(Session("PROV1;PROV1!", "100103", null)));
			Assert.Equal("Message:  No patient selected.", ShowTab(Session("PROV1;PROV1!", null, null)));
		}

		[Fact]
		public void ScoringDialogSavesTodaysScores()
		{
			var fw = Session("PROV1;PROV1!", "100103", "5021");
			// A stored "*" cutoff loads as a blank cell, which no score is at or below.
			var server = RpmsServer.Open(_site.Path);
			var startTx = server.Tables["VEN ASQ START TX"];
			// Wraps the original VEN ASQ START TX handler: the original call still runs, then the
			// row for visit 5021 has its social cutoff replaced.
			server.Tables["VEN ASQ START TX"] = call => { DataTable t = startTx(call); t.Select("[VISIT IEN] = '5021'")[0]["SOCIAL CUTOFF"] = "*"; return t; };
			using (var dialog = new AsqScoringDialog { Profile = Profile(fw) })
			{
				dialog.Show();
				Assert.Equal(Color.LightGray, ((UltraGrid)dialog.Controls.Find("grid", true)[0]).Rows[0].Cells["SOCIAL CUTOFF"].Appearance.BackColor);
				// Entering 25 for communication, then FlushData returning true, means the save
				// went through.
				dialog.InputScoresRow["COMMUNICATION"] = "25";
				Assert.True(dialog.FlushData());
			}
			AsqProfile saved = Profile(fw);
			// The reloaded profile is checked for the record indicator and status the save leaves,
			// and for the stored row under visit 5021, which keeps its 30-month form.
			Assert.Equal("1004", saved.TxRecordIndicator);
			Assert.Equal(4, saved.ProfileStatus);
			DataRow row = saved.ResultTable.Rows.Cast<DataRow>().Single(r => r["VISIT IEN"].ToString() == "5021");
			Assert.Equal("25", row["COMMUNICATION"]);
			Assert.Equal("30", row["ASQ FORM (MOS)"]);
		}

		[Fact]
		public void ScoringDialogOnStubVisitCreatesTheVisitAndSavesUnderIt()
		{
			// On a stub visit, saving must first create a real visit. Afterwards the context visit
			// is no longer a stub, and the new row is looked up under the visit's new IEN.
			var fw = Session("PROV1;PROV1!", "100103", "stub");
			using (var dialog = new AsqScoringDialog { Profile = Profile(fw) })
			{
				dialog.Show();
				dialog.InputScoresRow["SOCIAL"] = "40";
				Assert.True(dialog.FlushData());
			}
			Assert.False(fw.Context.Visit.IsStub);
			DataRow row = Profile(fw).ResultTable.Rows.Cast<DataRow>().Single(r => r["VISIT IEN"].ToString() == fw.Context.Visit.Ien);
			Assert.Equal("40", row["SOCIAL"]);
		}

		[Fact]
		public void GestationalAgeDialogStoresTheWeeks()
		{
			var fw = Session("PROV1;PROV1!", "100101", "5001");
			// Setting 34 weeks and pressing OK must close the dialog with OK, store the value, and
			// change the gestational age shown in the tab message.
			using (var dialog = new AsqUpdateGestationalAgeDialog { Profile = Profile(fw) })
			{
				dialog.Show();
				((NumericUpDown)dialog.Controls.Find("weeksInput", true)[0]).Value = 34;
				((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
			}
			Assert.Equal(34, Profile(fw).PatientsGenstationalAge);
			Assert.Contains("(Gestational age is 34 weeks)", ShowTab(fw));
		}

		[Fact]
		public void HistoricalDialogSavesAnEarlierScreening()
		{
			var fw = Session("PROV1;PROV1!", "100101", "5001");
			AsqProfile profile = Profile(fw);
			// With no historical row filled in yet, committing returns false.
			Assert.False(profile.CommitHistoricalTx());
			using (var dialog = new AsqEnterHistoricalScoreDialog { Profile = profile })
			{
				dialog.Show();
				// For this patient the dialog preselects visit 5002 as the earlier screening.
				Assert.Equal("5002", dialog.ScoresRow["VISIT IEN"]);
				// The first text box other than formInput receives the communication score; 12.5
				// has no more than the two decimals allowed.
				dialog.Controls.OfType<TextBox>().First(t => t.Name != "formInput").Text = "12.5";
				Assert.True(dialog.UpdateScoresRow());
				Assert.True(profile.CommitHistoricalTx());
			}
			DataRow row = Profile(fw).ResultTable.Rows.Cast<DataRow>().Single(r => r["VISIT IEN"].ToString() == "5002");
			Assert.Equal("12.5", row["COMMUNICATION"]);
		}

		[Fact]
		public void PdfGeneratorsWriteTheQuestionnaireAndActivitiesForm()
		{
			AsqProfile profile = Profile(Session("PROV1;PROV1!", "100103", "5021"));
			// The activities form file name follows this patient's 30-month form.
			Assert.Equal("30 Month Activities.pdf", profile.LoadInterventionFormFileName());
			var questionnaire = new AsqQuestionairePdfGenerator { AsqProfile = profile };
			var activities = new AsqActivitiesPdfGenerator { AsqProfile = profile };
			try
			{
				Assert.True(questionnaire.Print());
				Assert.True(activities.Print());
				// Import mode opens each file only to count its pages: six for the questionnaire
				// and one for the activities form. The finally block deletes both files even when
				// an assertion fails.
				Assert.Equal(6, PdfReader.Open(questionnaire.Outfile, PdfDocumentOpenMode.Import).PageCount);
				Assert.Equal(1, PdfReader.Open(activities.Outfile, PdfDocumentOpenMode.Import).PageCount);
			}
			finally
			{
				File.Delete(questionnaire.Outfile);
				File.Delete(activities.Outfile);
			}
		}

		[Fact]
		public void ScoresMustBeBlankOrPlainNumbersWithUpToTwoDecimals()
		{
			// ParseValidValue returns -1 for blank or whitespace and the number for a plain
			// non-negative value with up to two decimals. Anything else gives -2, including three
			// decimals, a comma, a minus sign, parentheses or letters.
			var profile = new AsqProfile();
			Assert.Equal(-1m, profile.ParseValidValue("  "));
			Assert.Equal(12.5m, profile.ParseValidValue("12.5"));
			foreach (string bad in new[] { "12.345", "4,5", "-3", "(5)", "x" })
				Assert.Equal(-2m, profile.ParseValidValue(bad));
		}
	}
}
