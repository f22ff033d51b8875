/*
 * Loads a Configuration from a file and writes it back to the same path. Read records the path
 * before opening the file, so Write depends on an earlier Read or ReadFrom. A failed read is only
 * printed to the console, and the path stays set.
 */
using System;
using System.IO;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	public class LocalConfiguration : Configuration
	{
		private string m_filePath;

		public LocalConfiguration()
		{
		}

		public void Read(string aFileName)
		{
			FileStream fileStream = null;
			m_filePath = aFileName;
			try
			{
				// FileShare.ReadWrite lets the file open even while another process has it open
				// for writing.
				fileStream = new FileStream(m_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				Load(fileStream);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		public override void Write()
		{
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates any existing file, and errors here are not caught,
				// unlike in Read.
				fileStream = new FileStream(m_filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
				Save(fileStream);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		public static LocalConfiguration ReadFromApplicationData(string aPath)
		{
			return ReadFrom(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + aPath);
		}

		public static LocalConfiguration ReadFrom(string aPath)
		{
			LocalConfiguration localConfiguration = new LocalConfiguration();
			localConfiguration.Read(aPath);
			return localConfiguration;
		}
	}
}
