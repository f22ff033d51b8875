using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalvoZa.BMXNet.Server;

namespace WellChild.Tests
{
	// A copy of the stand-in site data file that the server uses until disposed; the server's
	// data file and sign-in settings are then restored.
	sealed class SiteCopy : IDisposable
	{
		readonly string _oldPath = RpmsServer.DataFilePath, _oldSignIn = RpmsServer.AutoSignIn;
		public readonly string Path;

		public SiteCopy(string path)
		{
			Path = path;
			File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RpmsServer.DefaultFileName), path);
			RpmsServer.DataFilePath = path;
			RpmsServer.CloseAll();
		}

		public void Dispose()
		{
			RpmsServer.DataFilePath = _oldPath;
			RpmsServer.AutoSignIn = _oldSignIn;
			RpmsServer.CloseAll();
			File.Delete(Path);
		}
	}

	// Answers modal dialogs by a timer that ticks inside their message loop: each new one is noted
	// in Seen ("caption: message" for a message box, else its type name) and handed to the answer,
	// outside the tick, so a box the answer opens is answered in turn.
	sealed class ModalDialogs : IDisposable
	{
		readonly Timer _timer = new Timer { Interval = 50 };
		readonly HashSet<Form> _handled = new HashSet<Form>();
		public readonly List<string> Seen = new List<string>();

		public ModalDialogs(Action<Form> answer)
		{
			_timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && _handled.Add(f)).ToList())
				{
					string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
					Seen.Add(text == null ? f.GetType().Name : f.Text + ": " + text);
					f.BeginInvoke((Action)(() => answer(f)));
				}
			};
			_timer.Start();
		}

		// Hands a dialog still open to the answer once more at the next tick.
		public void AnswerAgain(Form f)
		{
			_handled.Remove(f);
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
