using System.IO;
using GalvoZa.Xo.Components.ASQ.Nsis;
using Xunit;

namespace WellChild.Tests
{
	public class LicenseCheckTests
	{
		[Fact]
		public void ScanPathForAsqFiles_PassesOnlyOnAnExactNameAtTheTopLevel()
		{
			string root = Path.Combine(Path.GetTempPath(), "asqlicense-" + Path.GetRandomFileName());
			string top = Directory.CreateDirectory(Path.Combine(root, "top")).FullName;
			string nested = Directory.CreateDirectory(Path.Combine(root, "nested", "sub")).FullName;
			string wrongCase = Directory.CreateDirectory(Path.Combine(root, "case")).FullName;
			File.WriteAllText(Path.Combine(top, "Start.pdf"), "");
			File.WriteAllText(Path.Combine(nested, "Start.pdf"), "");
			File.WriteAllText(Path.Combine(wrongCase, "START.PDF"), "");
			var check = new LicenseCheck();
			try
			{
				Assert.True(check.ScanPathForAsqFiles(top));
				Assert.False(check.ScanPathForAsqFiles(Path.Combine(root, "nested")));
				Assert.False(check.ScanPathForAsqFiles(wrongCase));
				Assert.False(check.ScanPathForAsqFiles(Path.Combine(root, "missing")));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}
	}
}
