/*
 * Drives the desktop window through sign-in, the key and division checks, module loading, patient
 * search, visit selection, division change, About and exit, against the RpmsServer on a temporary
 * copy of the site data. ModalDialogs catches each modal dialog the window opens and passes it to
 * _answer, which each test reassigns to accept, cancel or fill in that dialog. The dialog's type
 * name or message lands in _seen, so tests can assert the exact sequence of dialogs. Open disposes
 * any earlier window, so one window is live at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.WellChildModule.Desktop;
using Xunit;

namespace WellChild.Tests
{
	// The desktop window (005) against the stand-in server, on a copy of the site data file.
	// Modal dialogs go to _answer; the ones seen are in _seen.
	public class DesktopTests : IDisposable
	{
		readonly SiteCopy _site = new SiteCopy(Path.Combine(Path.GetTempPath(), "desktop-site-" + Path.GetRandomFileName() + ".xml"));
		/// <summary>
		/// Built in the constructor with a callback that reads _answer when each dialog appears, so
		/// later reassignments of _answer take effect without rebuilding it.
		/// </summary>
		readonly ModalDialogs _dialogs;
		/// <summary>
		/// Cancelling by default makes an unexpected dialog close instead of blocking the test
		/// inside its modal loop.
		/// </summary>
		Action<Form> _answer = Cancel;
		DesktopWindow _window;

		/// <summary>
		/// This is the same list ModalDialogs appends to, so clearing it starts a fresh record.
		/// </summary>
		List<string> _seen { get { return _dialogs.Seen; } }

		public DesktopTests()
		{
			_dialogs = new ModalDialogs(f => _answer(f));
		}

		public void Dispose()
		{
			// The dialog timer is disposed first, so no tick tries to answer a form while the
			// window is being torn down.
			_dialogs.Dispose();
			_window?.Dispose();
			_site.Dispose();
		}

		/// <summary>
		/// Setting DialogResult on a modal form closes it with that result.
		/// </summary>
		static void Cancel(Form f) { f.DialogResult = DialogResult.Cancel; }
		static void Ok(Form f) { f.DialogResult = DialogResult.OK; }

		// Signs in through the login dialog; every other dialog goes to the given answer.
		static Action<Form> SignIn(string access, string verify, Action<Form> other)
		{
			return f =>
			{
				// Only a form whose type is named LoginDialog is filled in; every other form goes
				// to the given answer.
				if (f.GetType().Name != "LoginDialog") { other(f); return; }
				// The first two text boxes directly on the dialog take the access code and then
				// the verify code; the accept button submits them.
				var boxes = f.Controls.OfType<TextBox>().ToList();
				boxes[0].Text = access;
				boxes[1].Text = verify;
				f.AcceptButton.PerformClick();
			};
		}

		static T Find<T>(Control c, string name) where T : Control
		{
			// [0] throws if no control of that name exists anywhere below c.
			return (T)c.Controls.Find(name, true)[0];
		}

		// Shows the window (its Load signs in, checks keys and loads the modules); null user: the login dialog.
		DesktopWindow Open(string user)
		{
			RpmsServer.AutoSignIn = user;
			// The earlier window is disposed so that IsOpen and _window refer to the new one.
			_window?.Dispose();
			_window = new DesktopWindow();
			_window.Show();
			// DoEvents lets Load run, and Load may close the window on a failed sign-in or key
			// check; tests then look at IsOpen.
			Application.DoEvents();
			return _window;
		}

		/// <summary>
		/// A window closed during Load is either disposed or hidden, and either condition makes
		/// this false.
		/// </summary>
		bool IsOpen { get { return !_window.IsDisposed && _window.Visible; } }

		// Types a search into the context tool (TextUpdate enables Find Patient) and presses Find Patient.
		ComboBox Search(string text)
		{
			var combo = Find<ComboBox>(_window.ContextTool, "patientCombo");
			combo.Text = text;
			// Setting Text from code does not raise TextUpdate, so the protected OnTextUpdate is
			// invoked by reflection to enable Find Patient as typing would.
			typeof(ComboBox).GetMethod("OnTextUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
			Find<Button>(_window.ContextTool, "findPatientButton").PerformClick();
			Application.DoEvents();
			return combo;
		}

		[Fact]
		public void LoginGivesThreeTriesAndCancelOrFailureClosesTheWindow()
		{
			// A wrong verify code on every try: the login dialog and the error box each appear
			// three times, and then the window closes.
			_answer = SignIn("PROV1", "WRONG", Ok);
			Open(null);
			Assert.False(IsOpen);
			Assert.Equal(3, _seen.Count(s => s == "LoginDialog"));
			Assert.Equal(3, _seen.Count(s => s.EndsWith("Not a valid ACCESS CODE/VERIFY CODE pair.")));

			_seen.Clear();
			// Cancelling the first login dialog closes the window without any error box.
			_answer = Cancel;
			Open(null);
			Assert.False(IsOpen);
			Assert.Equal(new[] { "LoginDialog" }, _seen);

			// Correct codes with every other dialog cancelled leave the window open and signed in
			// as user 101.
			_answer = SignIn("PROV1", "PROV1!", Cancel);
			Open(null);
			Assert.True(IsOpen);
			Assert.Equal("101", _window.Framework.User.Duz);
		}

		[Fact]
		public void UserLackingADesktopKeyIsToldAndTheWindowCloses()
		{
			// CLERK1 signs in automatically but lacks the keys, so the only dialog is a message
			// box listing them, and the window closes.
			Open("CLERK1;CLERK1!");
			Assert.False(IsOpen);
			Assert.Equal("Login Failed: You are missing one of the following security keys:\n\nPROVIDER, VENZDESKTOP, VENZMGUI\n\nContact your site manager.  The application will now exit.", _seen.Single());
		}

		[Fact]
		public void UserWithoutDivisionPicksOneOrTheWindowCloses()
		{
			// NURSE1 has no division, so a DivisionDialog follows the login. Cancelling it closes
			// the window, while OK keeps the window open with a division set.
			_answer = SignIn("NURSE1", "NURSE1!", Cancel);
			Open(null);
			Assert.False(IsOpen);
			Assert.Equal(new[] { "LoginDialog", "DivisionDialog" }, _seen);

			_answer = SignIn("NURSE1", "NURSE1!", Ok);
			Open(null);
			Assert.True(IsOpen);
			Assert.NotNull(_window.Framework.User.Division);
		}

		[Fact]
		public void ModulesAreFoundByAssemblyNameGetTheSessionsAndAHelpItem()
		{
			Open("PROV1;PROV1!");
			// One tab per module, in this order. The module itself is the first control inside the
			// tab's first control, and it must hold the very same local and remote session objects
			// as the window.
			var tabs = Find<TabControl>(_window, "componentFolder").TabPages.Cast<TabPage>().ToList();
			Assert.Equal(new[] { "Pediatric Growth Charts", "Ages and Stages (ASQ)" }, tabs.Select(t => t.Text));
			foreach (Control module in tabs.Select(t => t.Controls[0].Controls[0]))
			{
				Assert.Same(_window.LocalSession, ((LocalConsumer)module).LocalSession);
				Assert.Same(_window.RemoteSession, ((RemoteSessionConsumer)module).RemoteSession);
			}
			// The second top-level menu lists one item per module, then a separator, then About.
			Assert.Equal(new[] { "Pediatric Growth Charts", "Ages and Stages (ASQ)", "-", "About..." },
				_window.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(m => m.Text));
		}

		class Probe : DesktopWindow
		{
			/// <summary>
			/// Exposes the protected AttemptToAddComponentFromName with a fixed first argument.
			/// </summary>
			public bool Add(string assembly, string type) { return AttemptToAddComponentFromName("t", assembly, type); }
		}

		[Fact]
		public void AModuleThatIsMissingOrNotFoundIsSkipped()
		{
			using (var probe = new Probe())
			{
				// A missing assembly and a missing type both return false instead of throwing;
				// only the known pair returns true.
				Assert.False(probe.Add("GalvoZa.Xo.Components.WellChildReminderList", "GalvoZa.Xo.Components.WellChildReminderList.Forms.WellChildReminderListComponent"));
				Assert.False(probe.Add("GalvoZa.Xo.Components.ASQ", "GalvoZa.Xo.Components.ASQ.Forms.NoSuchComponent"));
				Assert.True(probe.Add("GalvoZa.Xo.Components.ASQ", "GalvoZa.Xo.Components.ASQ.Forms.AsqComponent"));
			}
		}

		[Fact]
		public void PatientSearchWithNoMatchSaysSoAndKeepsNoPatient()
		{
			Open("PROV1;PROV1!");
			// With no match: one message box, the combo is reset to its prompt text, and no
			// patient is set.
			var combo = Search("zzz");
			Assert.Equal("Unable to find patient: Please enter new chart #", _seen.Single());
			Assert.Equal("Find Patient...", combo.Text);
			Assert.False(_window.Context.HasPatient);
		}

		[Fact]
		public void PatientSearchWithOneMatchSelectsItAndOpensTheVisitDialog()
		{
			Open("PROV1;PROV1!");
			// A single match is selected at once and the visit dialog opens (cancelled by the
			// default answer). The panels then show name, sex and birth date, with no visit.
			Search("100101");
			Assert.Equal(new[] { "SelectVisitDialog" }, _seen);
			Assert.Equal("1001", _window.Context.Patient.Ien);
			Assert.StartsWith("BABY,OLIVIA ROSE\nF  DOB: ", Find<Control>(_window.ContextTool, "infoText").Text);
			Assert.Equal("[ No Visit selected ]", Find<Control>(_window.ContextTool, "visitInfo").Text);
		}

		[Fact]
		public void PatientSearchWithSeveralMatchesFillsTheDropDownAndAPickSelects()
		{
			Open("PROV1;PROV1!");
			// Two matches fill the drop-down with both patients, and nothing is selected and no
			// dialog opens until one is picked.
			var combo = Search("child");
			Assert.Equal("Found 2 patients...", combo.Text);
			Assert.Equal(new[] { "CHILD,MIA SOFIA", "CHILD,NOAH JAMES" }, combo.Items.Cast<Patient>().Select(p => p.PatientName));
			Assert.False(_window.Context.HasPatient);
			Assert.Empty(_seen);

			combo.SelectedIndex = 1;		// moving through the open list changes nothing
			Assert.False(_window.Context.HasPatient);
			// Closing the drop-down commits the highlighted item, index 1: patient 1002 is set and
			// the visit dialog opens.
			combo.DroppedDown = false;
			Application.DoEvents();
			Assert.Equal("1002", _window.Context.Patient.Ien);
			Assert.Equal(new[] { "SelectVisitDialog" }, _seen);
		}

		[Fact]
		public void PatientSearchThatFailsKeepsNoPatientAndTheListRepainting()
		{
			Open("PROV1;PROV1!");
			// Removing the patients element from the open server's data makes the search fail. The
			// combo's non-public suspend_ctrlupdate flag must be cleared afterwards, or the list
			// stops repainting.
			RpmsServer.Open(_site.Path).Root.Element("patients").Remove();
			var combo = Search("100101");
			Assert.False((bool)typeof(ComboBox).GetField("suspend_ctrlupdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(combo));
			Assert.False(_window.Context.HasPatient);
		}

		// The visit dialog as DoFindVisit opens it, for the patient with chart number 100102.
		SelectVisitDialog VisitDialog()
		{
			Open("PROV1;PROV1!");
			var fw = _window.Framework;
			fw.ChangePatient(fw.FindPatients("100102", 1)[0]);
			// Builds the dialog as the window would, with up to 30 visits; the caller shows it,
			// and _answer decides the outcome.
			return new SelectVisitDialog { Framework = fw, LocalSession = fw.LocalSession, Visits = fw.Visits(_window.Context.Patient, 30) };
		}

		[Fact]
		public void VisitDialogOkOrDoubleClickChangesTheVisitAndThePanelShowsIt()
		{
			using (var dialog = VisitDialog())
			{
				// OK with the default selection changes the context to visit 5011, and the visit
				// panel then shows clinic and date.
				_answer = f => Find<Button>(f, "okButton").PerformClick();
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				Assert.Equal("5011", _window.Context.Visit.Ien);
				Assert.StartsWith("Clinic: WELL CHILD CLINIC\nDate: ", Find<Control>(_window.ContextTool, "visitInfo").Text);
			}
			using (var dialog = VisitDialog())
			{
				// Selecting the third entry (index 2) and double-clicking acts like OK, so visit
				// 5013 becomes current.
				_answer = f => { var list = Find<ListBox>(f, "visitListBox"); list.SelectedIndex = 2; typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty }); };
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				Assert.Equal("5013", _window.Context.Visit.Ien);
			}
		}

		[Fact]
		public void VisitDialogStaysOpenWhenTheVisitChangeIsRefused()
		{
			using (var dialog = VisitDialog())
			{
				// Every context change is vetoed, so OK cannot change the visit.
				_window.Context.Changing += (s, e) => e.Cancel = true;
				// Ok, then the refusal's box, then (the dialog still open) Cancel.
				_answer = f =>
				{
					// A form other than the visit dialog is the refusal box: it is cancelled, and
					// AnswerAgain re-queues the visit dialog. When the dialog is first seen, _seen
					// has one entry and OK is pressed; when it is seen again, _seen has three
					// entries and it is cancelled.
					if (f != dialog) { Cancel(f); _dialogs.AnswerAgain(dialog); }
					else if (_seen.Count == 1) Find<Button>(f, "okButton").PerformClick();
					else Cancel(f);
				};
				Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
				Assert.Equal(new[] { "SelectVisitDialog", ": Unable to change Visit.  Please try again.", "SelectVisitDialog" }, _seen);
				Assert.False(_window.Context.HasVisit);
			}
		}

		[Fact]
		public void DoubleClickOnTheVisitPanelOpensTheVisitDialogOnceAPatientIsSelected()
		{
			Open("PROV1;PROV1!");
			var panel = Find<Control>(_window.ContextTool, "visitInfo");
			var doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
			// Before any patient is selected, the double-click only shows a prompt box.
			doubleClick.Invoke(panel, new object[] { EventArgs.Empty });
			Assert.Equal(new[] { ": Select a patient first by entering chart number." }, _seen);

			// Calling ChangePatient directly skips the search and the visit dialog that the search
			// would open.
			_window.Framework.ChangePatient(_window.Framework.FindPatients("100101", 1)[0]);
			doubleClick.Invoke(panel, new object[] { EventArgs.Empty });
			Assert.Equal("SelectVisitDialog", _seen.Last());
		}

		[Fact]
		public void ChangeDivisionClearsThePatientAndTheSearchText()
		{
			Open("PROV1;PROV1!");
			var combo = Search("100101");
			// The first item of the first menu clears the patient, puts "Patient Search..." in the
			// combo and resets the info panel.
			_window.Menu.MenuItems[0].MenuItems[0].PerformClick();
			Assert.False(_window.Context.HasPatient);
			Assert.Equal("Patient Search...", combo.Text);
			Assert.Equal("[ No patient selected ]", Find<Control>(_window.ContextTool, "infoText").Text);
		}

		[Fact]
		public void AboutOpensFromTheMenuAndTheToolbar()
		{
			Open("PROV1;PROV1!");
			_window.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Last().PerformClick();
			// The toolbar dock area is found by its control name among the window's direct
			// children; the single ToolStrip there holds the About button.
			_window.Controls.Find("_DesktopWindow_Toolbars_Dock_Area_Top", false)[0].Controls.OfType<ToolStrip>().Single()
				.Items.Cast<ToolStripItem>().Single(i => i.Text == "About").PerformClick();
			Assert.Equal(new[] { "AboutDialog", "AboutDialog" }, _seen);
		}

		[Fact]
		public void ExitClosesAtOnceOrAsksWhenThePatientChangeIsRefused()
		{
			Open("PROV1;PROV1!");
			Search("100101");
			// Vetoing every change leaves exit unable to clear the patient, so it asks for
			// confirmation. The default Cancel answer keeps the window open.
			_window.Context.Changing += (s, e) => e.Cancel = true;
			_seen.Clear();
			_window.ExitApplication();
			Assert.True(IsOpen);
			Assert.Equal(new[] { "Closing Application: Please confirm, is it OK to close the application?" }, _seen);

			// With OK on the confirmation, the window closes and the patient is cleared anyway.
			_answer = Ok;
			_window.ExitApplication();
			Assert.False(IsOpen);
			Assert.False(_window.Context.HasPatient);

			Open("PROV1;PROV1!");
			_seen.Clear();
			// The third item of the first menu exits. With no patient selected there is nothing to
			// refuse, so no box appears.
			_window.Menu.MenuItems[0].MenuItems[2].PerformClick();
			Assert.False(IsOpen);
			Assert.Empty(_seen);
		}
	}
}
