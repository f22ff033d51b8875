/*
 * Builds a throwaway folder tree and checks that ScanPathForAsqFiles answers false when the file
 * sits below the given folder or is named in other case, and when the folder is missing or empty;
 * the finally deletes the tree even when an assertion fails.
 */
using System.IO;
using GalvoZa.Xo.Components.ASQ.Nsis;
using Xunit;

namespace WellChild.Tests
{
	public class LicenseCheckTests
	{
		[Fact]
		public void ScanPathForAsqFiles_RefusesANameInASubfolderOtherCaseAMissingPathAndAnEmptyFolder()
		{
			string root = Path.Combine(Path.GetTempPath(), "asqlicense-" + Path.GetRandomFileName());
			string nested = Directory.CreateDirectory(Path.Combine(root, "nested", "sub")).FullName;
			string wrongCase = Directory.CreateDirectory(Path.Combine(root, "case")).FullName;
			string empty = Directory.CreateDirectory(Path.Combine(root, "empty")).FullName;
			File.WriteAllText(Path.Combine(nested, "Start.pdf"), "");
			File.WriteAllText(Path.Combine(wrongCase, "START.PDF"), "");
			var check = new LicenseCheck();
			try
			{
				// The file lies one level below this folder.
				Assert.False(check.ScanPathForAsqFiles(Path.Combine(root, "nested")));
				Assert.False(check.ScanPathForAsqFiles(wrongCase));
				Assert.False(check.ScanPathForAsqFiles(Path.Combine(root, "missing")));
				Assert.False(check.ScanPathForAsqFiles(empty));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}
	}
}
