using System;
using GalvoZa.Xo.Components.ASQ.Nsis;

namespace LicenseCheckExample
{
  // Starts the ASQ licence check as the installer does (prompt, folder dialog, scan), with the
  // folder named on the command line (else the current directory) as the default, and prints the result.
  static class Program
  {
    [STAThread]
    static void Main(string[] args)
    {
      Console.WriteLine(LicenseCheck.PromptForCd(args.Length > 0 ? args[0] : Environment.CurrentDirectory));
    }
  }
}
