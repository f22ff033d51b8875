/*
 * Drives the knowledge-base editors and their window end to end, each test on its own copy of the
 * site data file in a fresh temporary folder that also serves as XDG_DATA_HOME. The constructor
 * sets the folder, the sign-in account and a dialog hook that answers every modal dialog through
 * the swappable _answer delegate. Editor tests build an editor, give it a Session and call
 * RefreshData before touching Data or SaveChanges. Window tests set _answer before Open, because
 * Load runs its dialogs during Show.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.WellChildModule.KnowledgeBaseEditor;
using Infragistics.Win;
using Xunit;

namespace WellChild.Tests
{
	// The knowledge-base editor (009) against the stand-in server, on a copy of the site data file,
	// with its settings in a temporary folder. Modal dialogs are closed with what _answer gives;
	// the ones seen are in _seen.
	public class KnowledgeBaseEditorTests : IDisposable
	{
		/// <summary>
		/// Kept so Dispose can put the process-wide variable back; it is null when the variable was
		/// unset, and setting null removes it.
		/// </summary>
		readonly string _oldXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		/// <summary>
		/// A random name keeps concurrent or leftover runs from sharing a folder.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "kb-" + Path.GetRandomFileName());
		readonly string _data;
		readonly SiteCopy _site;
		readonly ModalDialogs _dialogs;
		/// <summary>
		/// The default Cancel makes an unprepared Open exit at the first chooser, which
		/// ExitInTheFirstChooserClosesTheWindow relies on.
		/// </summary>
		Func<Form, DialogResult> _answer = f => DialogResult.Cancel;
		/// <summary>
		/// Only one window lives at a time: Open disposes the previous one and Dispose disposes the
		/// last.
		/// </summary>
		KnowledgeBaseEditorWindow _window;

		/// <summary>
		/// Entries are a form's type name, or "caption: text" for a message; an empty caption
		/// leaves a leading ": ", which assertions trim.
		/// </summary>
		List<string> _seen { get { return _dialogs.Seen; } }

		public KnowledgeBaseEditorTests()
		{
			Directory.CreateDirectory(_dir);
			_data = Path.Combine(_dir, "site.xml");
			_site = new SiteCopy(_data);
			// Set after the folder exists, so the editor's saved settings start empty in every
			// test.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
			// Every Session and window Load signs in as this account without a dialog; tests
			// change it before signing in, or set null to get the login and division dialogs.
			RpmsServer.AutoSignIn = "PROV1;PROV1!";
			// The lambda reads _answer only when a dialog appears, so reassigning it partway
			// through a test affects later dialogs only.
			_dialogs = new ModalDialogs(f => f.DialogResult = _answer(f));
		}

		public void Dispose()
		{
			// The hook is removed before the window it answers for is disposed.
			_dialogs.Dispose();
			_window?.Dispose();
			_site.Dispose();
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldXdg);
			// Runs last, after the window and the site copy that use files in this folder are
			// disposed.
			Directory.Delete(_dir, true);
		}

		// A signed-in session of the stand-in server (AutoSignIn), in the user's own division.
		static RemoteSession Session()
		{
			// Each call builds a new framework, so every call returns a new session.
			WinFramework framework = WinFramework.CreateWithNetworkBroker(true);
			framework.CreateLoginProcess().AttemptUserInputLogin("test", 3, false, null);
			return framework.PrimaryRemoteSession;
		}

		// Picks an editor in the selection dialog (and ticks "Always open" if asked); other dialogs get OK.
		static Func<Form, DialogResult> Choose(string title, bool always = false)
		{
			return f =>
			{
				if (!(f is EditorSelectionDialog))
					return DialogResult.OK;
				// Single fails the test at once if the dialog gains a second list or check box.
				ListBox list = f.Controls.OfType<ListBox>().Single();
				// The item is the Editor whose Title matches exactly; a misspelt title throws
				// here.
				list.SelectedItem = list.Items.Cast<Editor>().Single(e => e.Title == title);
				f.Controls.OfType<CheckBox>().Single().Checked = always;
				// Clicking the accept button lets the dialog run its own accept handling before
				// the hook also applies the OK returned below.
				f.AcceptButton.PerformClick();
				return DialogResult.OK;
			};
		}

		// Shows the window: its Load signs in, checks the keys, picks the editor and loads its table.
		KnowledgeBaseEditorWindow Open()
		{
			_window?.Dispose();
			_window = new KnowledgeBaseEditorWindow();
			_window.Show();
			// DoEvents lets Load and its modal dialogs finish before returning; on the exit paths
			// the window is already closed when Open returns.
			Application.DoEvents();
			return _window;
		}

		/// <summary>
		/// A closed window may be disposed or merely hidden, and either counts as not open.
		/// </summary>
		bool IsOpen { get { return !_window.IsDisposed && _window.Visible; } }

		/// <summary>
		/// Find searches nested controls and takes the first match.
		/// </summary>
		object GridSource { get { return ((Infragistics.Win.UltraWinGrid.UltraGrid)_window.Controls.Find("kbGrid", true)[0]).DataSource; } }

		MenuItem Menu(string menu, string item)
		{
			// Matching is on the exact text, mnemonic ampersands included, so callers write
			// "E&xit".
			return _window.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu).MenuItems.Cast<MenuItem>().Single(m => m.Text == item);
		}

		[Theory]
		[InlineData(typeof(PatientEducationTopicsEditor), "VEN KB EDIT PTED")]
		[InlineData(typeof(AutismScreeningQuestionsEditor), "VEN KB EDIT AUT")]
		[InlineData(typeof(DevelopmentScreeningQuestionsEditor), "VEN KB EDIT DEV")]
		[InlineData(typeof(PeriodicExamsEditor), "VEN KB EDIT EXAM")]
		public void EachEditorLoadsItsDivisionsTableWithOnlyActiveWritable(Type type, string rpc)
		{
			Editor editor = (Editor)Activator.CreateInstance(type);
			editor.RemoteSession = Session();
			DataTable table = editor.RefreshData();

			Assert.True(editor.HasData);
			// Column order is part of the check, not just the set of names.
			Assert.Equal(new[] { "BMXIEN", "START (MOS)", "STOP (MOS)", "TYPE", "TITLE", "CODE", "ACTIVE" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			// ACTIVE is the only writable column.
			Assert.Equal(new[] { "ACTIVE" }, table.Columns.Cast<DataColumn>().Where(c => !c.ReadOnly).Select(c => c.ColumnName));
			// Division 1 is the signed-in user's division; Single fails if the copy holds no table
			// or two for this pair.
			XElement source = XDocument.Load(_data).Descendants("table").Single(t => (string)t.Attribute("rpc") == rpc && (string)t.Attribute("division") == "1");
			// Rows must come back in the file's item order.
			Assert.Equal(source.Elements("item").Select(i => (string)i.Attribute("title")), table.Rows.Cast<DataRow>().Select(r => (string)r["TITLE"]));
			Assert.False(editor.HasChanges());
		}

		[Fact]
		public void AnEditorTheServerRefusesHasNoDataAndKeepsTheServersMessage()
		{
			RpmsServer.AutoSignIn = "NURSE1;NURSE1!";   // no division chosen yet
			Editor editor = new PeriodicExamsEditor { RemoteSession = Session() };

			// A refused load returns null rather than throwing, and the server's message is kept
			// word for word.
			Assert.Null(editor.RefreshData());
			Assert.False(editor.HasData);
			Assert.Equal("No division is selected.", editor.DataIssueMessage);
		}

		[Fact]
		public void TheActiveFilterMapsYesAndNoToTheCheckBoxAndBack()
		{
			IEditorDataFilter filter = new InfraCheckEditorDataFilter();
			// The args constructor is non-public, so reflection builds them from a direction and a
			// value.
			Func<ConversionDirection, object, object> convert = (d, v) => filter.Convert((EditorDataFilterConvertArgs)Activator.CreateInstance(
				typeof(EditorDataFilterConvertArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { d, v }, null));

			Assert.Equal(CheckState.Checked, convert(ConversionDirection.OwnerToEditor, "YES"));
			Assert.Equal(CheckState.Unchecked, convert(ConversionDirection.OwnerToEditor, "NO"));
			// A blank or DBNull ACTIVE shows as checked, yet an Indeterminate box writes back an
			// empty string.
			Assert.Equal(CheckState.Checked, convert(ConversionDirection.OwnerToEditor, ""));
			Assert.Equal(CheckState.Checked, convert(ConversionDirection.OwnerToEditor, DBNull.Value));
			Assert.Equal("YES", convert(ConversionDirection.EditorToOwner, CheckState.Checked));
			Assert.Equal("NO", convert(ConversionDirection.EditorToOwner, CheckState.Unchecked));
			Assert.Equal("", convert(ConversionDirection.EditorToOwner, CheckState.Indeterminate));
			Assert.Equal(CheckState.Unchecked, convert(ConversionDirection.DisplayToEditor, "Unchecked"));
			// Assert.Throws matches the exact type, so the filter must throw a plain Exception for
			// an unknown state.
			Assert.Throws<Exception>(() => convert(ConversionDirection.EditorToOwner, (CheckState)5));
		}

		[Fact]
		public void SavingStoresActiveInTheServerAndClearsHasChanges()
		{
			Editor editor = new PatientEducationTopicsEditor { RemoteSession = Session() };
			editor.RefreshData();
			DataRow toilet = editor.Data.Rows.Cast<DataRow>().Single(r => (string)r["CODE"] == "WC-TOILET");
			Assert.Throws<ReadOnlyException>(() => toilet["TITLE"] = "X");
			toilet["ACTIVE"] = "YES";
			Assert.True(editor.HasChanges());

			Assert.True(editor.SaveChanges());
			Assert.False(editor.HasChanges());
			RpmsServer.CloseAll();   // a reload reads the written file
			// CloseAll ends the old session, so the reload needs a new one.
			editor.RemoteSession = Session();
			editor.RefreshData();
			Assert.Equal("YES", editor.Data.Rows.Cast<DataRow>().Single(r => (string)r["CODE"] == "WC-TOILET")["ACTIVE"]);
		}

		[Fact]
		public void SavingFailsAndKeepsTheChangesWhenTheServerLacksTheItem()
		{
			RemoteSession session = Session();
			Editor editor = new PatientEducationTopicsEditor { RemoteSession = session };
			editor.RefreshData();
			editor.Data.Rows[0]["ACTIVE"] = "NO";
			// The item is removed from the server's open document after loading, so the save
			// targets an item that no longer exists.
			RpmsServer.Open(_data).Root.Descendants("item").Where(i => (string)i.Attribute("code") == (string)editor.Data.Rows[0]["CODE"]).Remove();

			Assert.False(editor.SaveChanges());
			Assert.True(editor.HasChanges());
		}

		[Fact]
		public void AUserMissingAKeyIsToldAndTheWindowCloses()
		{
			RpmsServer.AutoSignIn = "CLERK1;CLERK1!";   // lacks VENZKBEDIT
			Open();

			Assert.False(IsOpen);
			// Compared exactly, including the blank line and the key list.
			Assert.Equal("Login Failed: You are missing one of the following security keys:\n\nPROVIDER, VENZKBEDIT, VENZMGUI\n\nContact your site manager.  The application will now exit.", _seen.Single());
		}

		[Fact]
		public void SignInFailsAfterThreeTriesAndTheWindowCloses()
		{
			RpmsServer.AutoSignIn = null;
			_answer = f =>
			{
				if (f.GetType().Name == "LoginDialog")
					f.Controls.OfType<TextBox>().First().Text = "NOBODY";
				return DialogResult.OK;
			};
			Open();

			Assert.False(IsOpen);
			// Three login dialogs appear before the window gives up.
			Assert.Equal(3, _seen.Count(s => s == "LoginDialog"));
		}

		[Fact]
		public void TheChosenEditorOpensThenIsPreselectedAndAlwaysOpenSkipsTheChooser()
		{
			_answer = Choose("Autism Screening Questions");
			Open();
			Assert.True(IsOpen);
			Assert.IsType<AutismScreeningQuestionsEditor>(_window.ActiveEditor);
			// The grid is bound to the editor's own DataTable instance, not a copy.
			Assert.Same(_window.ActiveEditor.Data, GridSource);
			Assert.EndsWith(" - Autism Screening Questions", _window.Text);

			string preselected = null;
			// The second Open must preselect the first choice; it then picks another editor with
			// Always open ticked.
			_answer = f => { preselected = ((EditorSelectionDialog)f).Editor.Title; return Choose("Periodic Exams", true)(f); };
			Open();
			Assert.Equal("Autism Screening Questions", preselected);

			_seen.Clear();
			Open();
			// With Always open saved, the third Open shows no dialog at all.
			Assert.Empty(_seen);
			Assert.IsType<PeriodicExamsEditor>(_window.ActiveEditor);
		}

		[Fact]
		public void ExitInTheFirstChooserClosesTheWindow()
		{
			Open();

			Assert.False(IsOpen);
			Assert.Equal(new[] { "EditorSelectionDialog" }, _seen);
		}

		[Fact]
		public void ATableTheServerRefusesShowsUnableToAccessData()
		{
			XDocument doc = XDocument.Load(_data);
			// Removes this RPC's table for every division, and saves before Open so the server
			// reads the changed file.
			doc.Descendants("table").Where(t => (string)t.Attribute("rpc") == "VEN KB EDIT DEV").Remove();
			doc.Save(_data);
			_answer = Choose("Development Screening Questions");
			Open();

			Assert.True(IsOpen);
			Assert.Equal("Unable to Access Data: There is no VEN KB EDIT DEV knowledge base for MAIN CLINIC.", _seen.Last());
			// The window stays open, but its editor is marked as not an editor.
			Assert.False(_window.ActiveEditor.IsEditor);
		}

		[Fact]
		public void SaveRefreshAndChangeEditorTellOrAskAboutChanges()
		{
			_answer = Choose("Periodic Exams");
			Open();
			_window.ActiveEditor.Data.Rows[0]["ACTIVE"] = "NO";
			_window.SaveChanges();
			Assert.Equal("Successfully saved changes.", _seen.Last().TrimStart(':', ' '));
			Assert.False(_window.ActiveEditor.HasChanges());
			// Invoking OnPopup runs the menu's popup handling, which refreshes Save's Enabled
			// state just as opening the menu would.
			Func<bool> saveOnOpen = () => { typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Menu("RPMS", "Save").Parent, new object[] { EventArgs.Empty }); return Menu("RPMS", "Save").Enabled; };
			Assert.False(saveOnOpen());

			_window.ActiveEditor.Data.Rows[1]["ACTIVE"] = "NO";
			Assert.True(saveOnOpen());
			// Cancel on the discard prompt keeps the edit.
			_answer = f => DialogResult.Cancel;
			Menu("RPMS", "Refresh").PerformClick();
			Assert.Equal("Cancel Changes: Is it OK to discard your changes?", _seen.Last());
			Assert.True(_window.ActiveEditor.HasChanges());
			_answer = f => DialogResult.OK;
			Menu("RPMS", "Refresh").PerformClick();
			Assert.False(_window.ActiveEditor.HasChanges());
			// Row 0 still reads NO because that change was saved before the refresh.
			Assert.Equal("NO", _window.ActiveEditor.Data.Rows[0]["ACTIVE"]);
			// The refresh rebinds the grid to the editor's reloaded table.
			Assert.Same(_window.ActiveEditor.Data, GridSource);

			// Exit with Yes (save) when the save fails keeps the window and the changes.
			_window.ActiveEditor.Data.Rows[1]["ACTIVE"] = "NO";
			RpmsServer.Open(_data).Root.Descendants("item").Where(i => (string)i.Attribute("code") == (string)_window.ActiveEditor.Data.Rows[1]["CODE"]).Remove();
			_answer = f => DialogResult.Yes;
			Menu("RPMS", "E&xit").PerformClick();
			Assert.Equal("Unable to save changes.", _seen.Last().TrimStart(':', ' '));
			Assert.True(IsOpen);
			Assert.True(_window.ActiveEditor.HasChanges());

			_answer = f => f is EditorSelectionDialog ? DialogResult.Cancel : DialogResult.No;
			Menu("RPMS", "Change Editor...").PerformClick();
			// The save prompt is second to last because the chooser is shown after it.
			Assert.Equal("Closing Editor: Do you want to save the changes?", _seen[_seen.Count - 2]);
			Assert.False(IsOpen);   // the chooser's Cancel (Exit) closes the application
		}

		[Fact]
		public void ChangeDivisionShowsTheNewDivisionsTable()
		{
			_answer = Choose("Patient Education Topics");
			Open();
			_answer = f =>
			{
				f.Controls.OfType<ListBox>().Single().SelectedIndex = 1;   // EAST CLINIC
				return DialogResult.OK;
			};
			RpmsServer.AutoSignIn = null;   // the division dialog is shown
			Menu("RPMS", "Change Division...").PerformClick();

			Assert.Same(_window.ActiveEditor.Data, GridSource);
			Assert.Equal("CAR SEAT SAFETY", _window.ActiveEditor.Data.Rows[0]["TITLE"]);
		}

		[Fact]
		public void FilterAndGroupByStayInStepAcrossMenuToolbarAndRefresh()
		{
			_answer = Choose("Patient Education Topics");
			Open();
			Menu("View", "Show Filter").PerformClick();
			Menu("View", "Show Group By").PerformClick();
			// The toolbar tools follow the menu items.
			Assert.True(_window.isToolChecked("Filter") && _window.isToolChecked("Group By"));

			_window.ActiveEditor.Data.Rows[0]["ACTIVE"] = "NO";
			_answer = f => DialogResult.OK;
			// Discarding with OK reloads the table and turns off filter and group-by in the
			// properties, the toolbar and the menu alike.
			_window.CancelChanges();
			Assert.False(_window.ShowFilter || _window.ShowGroupBy || _window.isToolChecked("Filter") || _window.isToolChecked("Group By"));
			Assert.False(Menu("View", "Show Filter").Checked || Menu("View", "Show Group By").Checked);
		}
	}
}
