// Stand-in for the broker's per-user settings storage: a folder under a special folder (the
// user's application-data folder) holding small "key=value" text files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GalvoZa.BMXNet.WinForm.Configuration
{
	public class LocalPersistentStore
	{
		private LocalPersistentStore(string folder)
		{
			Folder = folder;
		}

		/// <summary>The folder Environment.GetFolderPath(folder)/relativePath; it is made on first write.</summary>
		public static LocalPersistentStore CreateIn(Environment.SpecialFolder folder, string relativePath, bool isReadOnly)
		{
			return new LocalPersistentStore(Path.Combine(Environment.GetFolderPath(folder), (relativePath ?? "").TrimStart('/', '\\')));
		}

		public string Folder { get; private set; }

		/// <summary>The file that holds the named settings.</summary>
		public string FileFor(string name)
		{
			return Path.Combine(Folder, name + ".txt");
		}
	}

	/// <summary>
	/// A settings store (WinFramework.BootStrapSettings and .Settengs are this one object).
	/// Set writes through to its file, so values persist across runs.
	/// </summary>
	public class PersistentSettings
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string _file;

		/// <summary>Reads "key=value" lines from the file (if any) and writes there from now on.</summary>
		public void Load(string file)
		{
			_file = file;
			_values.Clear();
			foreach (KeyValuePair<string, string> pair in Read(file))
				_values[pair.Key] = pair.Value;
		}

		internal static IEnumerable<KeyValuePair<string, string>> Read(string file)
		{
			if (file == null || !File.Exists(file))
				yield break;
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					yield return new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
			}
		}

		public string Get(string key, string defaultValue)
		{
			string value;
			return _values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public bool Get(string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(Get(key, ""), out value) ? value : defaultValue;
		}

		public void Set(string key, string value)
		{
			_values[key] = value ?? "";
			if (_file == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(_file));
			File.WriteAllLines(_file, _values.Select(p => p.Key + "=" + p.Value).ToArray());
		}

		public void Set(string key, bool value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}
	}
}
