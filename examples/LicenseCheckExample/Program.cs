using System;
using GalvoZa.Xo.Components.ASQ.Nsis;

namespace LicenseCheckExample
{
  // Runs the ASQ licence check on the folder named on the command line and prints the result.
  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine("usage: LicenseCheckExample.exe <folder>");
        return 2;
      }
      Console.WriteLine(new LicenseCheck().ScanPathForAsqFiles(args[0]));
      return 0;
    }
  }
}
