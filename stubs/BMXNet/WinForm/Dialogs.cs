// Stand-in for the broker's sign-in and division dialogs: a small access/verify code form and a
// list of the user's divisions.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;

namespace GalvoZa.BMXNet.WinForm
{
	internal class LoginDialog : Form
	{
		private readonly TextBox _access = new TextBox();
		private readonly TextBox _verify = new TextBox();

		public LoginDialog(string title)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 120);
			_access.PasswordChar = _verify.PasswordChar = '*';
			AddRow("Access Code:", _access, 12);
			AddRow("Verify Code:", _verify, 44);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 82) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(212, 82) };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private void AddRow(string label, TextBox box, int top)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), AutoSize = true });
			box.Location = new Point(110, top);
			box.Width = 177;
			Controls.Add(box);
		}

		public string AccessCode { get { return _access.Text; } }
		public string VerifyCode { get { return _verify.Text; } }
	}

	internal class DivisionDialog : Form
	{
		private readonly ListBox _list = new ListBox();

		public DivisionDialog(string title, List<RpmsDivision> divisions, Site current)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 200);
			_list.SetBounds(12, 12, 276, 140);
			foreach (RpmsDivision d in divisions)
			{
				_list.Items.Add(d);
				if (current != null && current.Ien == d.Ien)
					_list.SelectedItem = d;
			}
			if (_list.SelectedIndex < 0)
				_list.SelectedIndex = 0;
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 164) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(212, 164) };
			_list.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; };
			Controls.Add(_list);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public RpmsDivision Division { get { return _list.SelectedItem as RpmsDivision; } }
	}
}
