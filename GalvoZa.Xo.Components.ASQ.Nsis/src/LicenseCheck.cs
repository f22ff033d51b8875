/*
 * Asks the user to insert a disc and pick its drive, then reports whether that folder's top level
 * holds one of the known file names. The static entry point builds an instance and runs the
 * prompt, which passes the chosen path to the scan; cancelling either dialog yields false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace GalvoZa.Xo.Components.ASQ.Nsis
{
  public class LicenseCheck
  {
    public static bool PromptForCd(string defaultDirectory)
    {
      return new LicenseCheck().PromptUserForCD(defaultDirectory);
    }

    public bool PromptUserForCD(string defaultDirectory)
    {
      // Choosing Cancel here skips the folder dialog entirely.
      if( MessageBox.Show("Please place ASQ CD-ROM in CD-DRIVE, press OK, then select CD-DRIVE", "Verify ASQ License", MessageBoxButtons.OKCancel) == DialogResult.OK )
      {
        FolderBrowserDialog folderDialog = new FolderBrowserDialog();

        folderDialog.SelectedPath = defaultDirectory;
        folderDialog.ShowNewFolderButton = false;
        if( folderDialog.ShowDialog() == DialogResult.OK )
        {
          return ScanPathForAsqFiles(folderDialog.SelectedPath);
        }
      }
      return false;
    }

    public bool ScanPathForAsqFiles( String aPath )
    {
      // Keys use the default case-sensitive comparer, so "START.PDF" would not match.
      Dictionary<string,bool> licenseFiles = new Dictionary<string,bool>();
      licenseFiles["easqq.pdf"] = true;
      licenseFiles["Start.pdf"] = true;

      int licenseFilesFound = 0;

      try
      {
        // Lists only direct entries, folders included, without recursing.
        string[] files = Directory.GetFileSystemEntries(aPath);
        foreach (string f in files)
        {
          string file = Path.GetFileName(f);
          if (licenseFiles.ContainsKey(file))
          {
            licenseFilesFound++;
          }

          // A single match is enough, so the method returns on the first hit.
          if (licenseFilesFound >= 1)
          {
            return true;
          }
        }
      }
      catch
      {
      }
      // Reached when nothing matched or the listing threw, such as for an empty drive.
      return false;
    }
  }
}
