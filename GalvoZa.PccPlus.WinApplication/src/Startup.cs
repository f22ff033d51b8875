/*
 * Runs a DesktopWindow as the main form, blocking until that window closes.
 */
using System;
using System.Windows.Forms;
using GalvoZa.WellChildModule.Desktop;

namespace GalvoZa.PccPlus.WinApplication
{
	public class Startup
	{
		public Startup()
		{
		}
		[STAThread]
		static void Main()
		{

			Application.Run(new DesktopWindow());
		}
	}
}
