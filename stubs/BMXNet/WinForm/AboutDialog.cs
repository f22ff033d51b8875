// Stand-in for the broker's About box: the program's title, product, company and version, and,
// with IncludeRoot, those of a module's root assembly.
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GalvoZa.BMXNet.Util;

namespace GalvoZa.BMXNet.WinForm
{
	public class AboutDialog : Form
	{
		private readonly Label _text = new Label();

		public AboutDialog()
		{
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 170);
			_text.SetBounds(12, 12, 336, 110);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(273, 135) };
			ok.Click += (s, e) => Close();
			Controls.Add(_text);
			Controls.Add(ok);
			AcceptButton = CancelButton = ok;
			Load += (s, e) => _text.Text = Describe();
		}

		/// <summary>The module assembly described along with the program when IncludeRoot is set.</summary>
		public Assembly RootAssembly { get; set; }
		public bool IncludeRoot { get; set; }

		private string Describe()
		{
			string text = EntryAssemblyInfo.AssemblyTitle + "\n" + EntryAssemblyInfo.AssemblyProduct + "  " + EntryAssemblyInfo.AssemblyVersion + "\n" + EntryAssemblyInfo.AssemblyCompany;
			if (IncludeRoot && RootAssembly != null)
			{
				AssemblyName name = RootAssembly.GetName();
				AssemblyTitleAttribute title = (AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(RootAssembly, typeof(AssemblyTitleAttribute));
				text += "\n\n" + (title != null ? title.Title : name.Name) + "  " + name.Version;
			}
			return text;
		}
	}
}

namespace GalvoZa.Xo.Components
{
	/// <summary>
	/// The About box as the modules (006, 008) name it: they import only GalvoZa.BMXNet and
	/// .Model, and this namespace encloses theirs. A copy in GalvoZa.BMXNet would make 005's
	/// plain "AboutDialog" ambiguous with the WinForm one.
	/// </summary>
	public class AboutDialog : GalvoZa.BMXNet.WinForm.AboutDialog
	{
	}
}
