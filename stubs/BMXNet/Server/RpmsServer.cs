// Stand-in for the RPMS server behind the broker: an in-process server that answers every remote
// call from the site data file (plain XML, default RpmsSite.xml beside the programs) and writes
// changes back into it. Module RPCs live in the other partial files of this class:
// *Growth*.cs, *Asq*.cs and *KnowledgeBase*.cs each implement one of the partial methods below
// and add their handlers to Rpcs (TransmitRPC), Tables (TableFromRPC/TableFromCommand) and
// Savers (SaveChanges, keyed by DataTable.TableName, which defaults to the RPC name).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GalvoZa.BMXNet.Server
{
	/// <summary>One remote call: its name, argument string, context and the signed-in user.</summary>
	public class RpcCall
	{
		public RpcCall(string name, string args, string context, RpmsUser user)
		{
			Name = name;
			Args = args ?? "";
			Context = context;
			User = user;
		}

		public string Name { get; private set; }
		public string Args { get; private set; }
		/// <summary>"VEN RPC", "" or null (the two-argument TransmitRPC).</summary>
		public string Context { get; private set; }
		public RpmsUser User { get; private set; }
		/// <summary>Table calls: the raw reply text, which becomes RemoteSession.RpcResult.</summary>
		public string Result { get; set; }
	}

	public partial class RpmsServer
	{
		/// <summary>Environment variable naming another site data file.</summary>
		public const string DataFileVariable = "RPMS_SITE_DATA";
		/// <summary>Environment variable "ACCESS;VERIFY": sign in without the dialog (runs under Xvfb, tests).</summary>
		public const string AutoSignInVariable = "RPMS_AUTO_SIGNIN";
		public const string DefaultFileName = "RpmsSite.xml";

		/// <summary>
		/// Set by tests (or code) to point every new sign-in at another data file; wins over the
		/// environment variable, which wins over the connection spec's DataFile, which wins over
		/// RpmsSite.xml beside this assembly.
		/// </summary>
		public static string DataFilePath { get; set; }

		/// <summary>"ACCESS;VERIFY" used by AttemptUserInputLogin instead of the dialog; defaults to RPMS_AUTO_SIGNIN.</summary>
		public static string AutoSignIn { get; set; } = Environment.GetEnvironmentVariable(AutoSignInVariable);

		private static readonly Dictionary<string, RpmsServer> _open = new Dictionary<string, RpmsServer>(StringComparer.OrdinalIgnoreCase);

		internal static string ResolvePath(string connectionSpecFile)
		{
			string path = DataFilePath;
			if (string.IsNullOrEmpty(path))
				path = Environment.GetEnvironmentVariable(DataFileVariable);
			if (string.IsNullOrEmpty(path))
				path = connectionSpecFile;
			if (string.IsNullOrEmpty(path))
				path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(RpmsServer).Assembly.Location), DefaultFileName);
			return System.IO.Path.GetFullPath(path);
		}

		/// <summary>The server for a data file; one per file, so every session in the process shares its data.</summary>
		public static RpmsServer Open(string path)
		{
			path = System.IO.Path.GetFullPath(path);
			lock (_open)
			{
				RpmsServer server;
				if (!_open.TryGetValue(path, out server))
				{
					server = new RpmsServer(path);
					_open[path] = server;
				}
				return server;
			}
		}

		/// <summary>Forgets every open server, so the next Open re-reads its file (tests).</summary>
		public static void CloseAll()
		{
			lock (_open)
				_open.Clear();
		}

		public string Path { get; private set; }
		public XDocument Document { get; private set; }
		public XElement Root { get { return Document.Root; } }

		/// <summary>TransmitRPC handlers by RPC name.</summary>
		public Dictionary<string, Func<RpcCall, string>> Rpcs { get; } = new Dictionary<string, Func<RpcCall, string>>();
		/// <summary>TableFromRPC/TableFromCommand handlers by RPC (command) name; return null and set call.Result on failure.</summary>
		public Dictionary<string, Func<RpcCall, DataTable>> Tables { get; } = new Dictionary<string, Func<RpcCall, DataTable>>();
		/// <summary>SaveChanges handlers by DataTable.TableName; they write table.GetChanges() into the data and return true.</summary>
		public Dictionary<string, Func<DataTable, RpmsUser, bool>> Savers { get; } = new Dictionary<string, Func<DataTable, RpmsUser, bool>>();

		partial void AddGrowthRpcs();
		partial void AddAsqRpcs();
		partial void AddKnowledgeBaseRpcs();

		private RpmsServer(string path)
		{
			Path = path;
			Document = XDocument.Load(path);
			AddCoreRpcs();
			AddGrowthRpcs();
			AddAsqRpcs();
			AddKnowledgeBaseRpcs();
		}

		/// <summary>Writes the data back to its file.</summary>
		public void Save()
		{
			lock (this)
				Document.Save(Path);
		}

		internal string Transmit(RpcCall call)
		{
			Func<RpcCall, string> handler;
			if (!Rpcs.TryGetValue(call.Name ?? "", out handler))
				throw new BMXNetException("Remote procedure '" + call.Name + "' doesn't exist on the server.");
			return handler(call);
		}

		internal DataTable Table(RpcCall call)
		{
			Func<RpcCall, DataTable> handler;
			if (!Tables.TryGetValue(call.Name ?? "", out handler))
			{
				call.Result = "Remote procedure '" + call.Name + "' doesn't exist on the server.";
				return null;
			}
			DataTable table = handler(call);
			if (table != null)
			{
				if (string.IsNullOrEmpty(table.TableName))
					table.TableName = call.Name;
				table.ExtendedProperties["RpcArgs"] = call.Args;
				if (call.Result == null)
					call.Result = table.Rows.Count.ToString(CultureInfo.InvariantCulture);
			}
			return table;
		}

		internal bool SaveTable(DataTable table, RpmsUser user)
		{
			Func<DataTable, RpmsUser, bool> saver;
			if (!Savers.TryGetValue(table.TableName ?? "", out saver))
				return false;
			if (!saver(table, user))
				return false;
			Save();
			return true;
		}

		#region Data helpers

		public IEnumerable<XElement> Divisions { get { return Root.Element("divisions").Elements("division"); } }
		public IEnumerable<XElement> Users { get { return Root.Element("users").Elements("user"); } }
		public IEnumerable<XElement> Patients { get { return Root.Element("patients").Elements("patient"); } }

		public XElement Patient(string ien)
		{
			return Patients.FirstOrDefault(p => (string)p.Attribute("ien") == ien);
		}

		public XElement User(string duz)
		{
			return Users.FirstOrDefault(u => (string)u.Attribute("duz") == duz);
		}

		public XElement Division(string ien)
		{
			return Divisions.FirstOrDefault(d => (string)d.Attribute("ien") == ien);
		}

		/// <summary>The child element of Root with this name, made if missing.</summary>
		public XElement Section(string name)
		{
			XElement section = Root.Element(name);
			if (section == null)
			{
				section = new XElement(name);
				Root.Add(section);
			}
			return section;
		}

		/// <summary>The attribute's text, or "" when absent.</summary>
		public static string Text(XElement e, string attribute)
		{
			return (string)e.Attribute(attribute) ?? "";
		}

		/// <summary>One more than the highest numeric value of the attribute among the elements.</summary>
		public static string NextIen(IEnumerable<XElement> elements, string attribute = "ien")
		{
			long max = 0;
			foreach (XElement e in elements)
			{
				long n;
				if (long.TryParse(Text(e, attribute), out n) && n > max)
					max = n;
			}
			return (max + 1).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>A patient's date of birth: dob="yyyy-MM-dd", or ageMonths (+ ageDays) before today.</summary>
		public static DateTime Dob(XElement patient)
		{
			string dob = Text(patient, "dob");
			if (dob.Length > 0)
				return DateTime.ParseExact(dob, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			return DateTime.Today.AddMonths(-Int(patient, "ageMonths")).AddDays(-Int(patient, "ageDays"));
		}

		/// <summary>
		/// The date of a dated element (visit, measurement, screening): date="yyyy-MM-dd[ HH:mm]",
		/// or daysAgo (+ time="HH:mm") before today, or ageMonths (+ ageDays) after the
		/// enclosing patient's birth. Relative forms keep the data right in any year.
		/// </summary>
		public static DateTime When(XElement e)
		{
			string date = Text(e, "date");
			if (date.Length > 0)
				return DateTime.ParseExact(date, new[] { "yyyy-MM-dd HH:mm", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
			DateTime day;
			if (e.Attribute("daysAgo") != null)
				day = DateTime.Today.AddDays(-Int(e, "daysAgo"));
			else
				day = Dob(e.AncestorsAndSelf("patient").First()).AddMonths(Int(e, "ageMonths")).AddDays(Int(e, "ageDays"));
			string time = Text(e, "time");
			return time.Length > 0 ? day.Add(TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture)) : day;
		}

		/// <summary>Stores an absolute date on the element (replacing relative ones).</summary>
		public static void SetWhen(XElement e, DateTime when)
		{
			foreach (string a in new[] { "daysAgo", "time", "ageMonths", "ageDays" })
				e.SetAttributeValue(a, null);
			e.SetAttributeValue("date", when.ToString(when.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
		}

		public static int Int(XElement e, string attribute)
		{
			int n;
			int.TryParse(Text(e, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
			return n;
		}

		public static double Number(XElement e, string attribute)
		{
			double n;
			return double.TryParse(Text(e, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : double.NaN;
		}

		/// <summary>FileMan date: (year - 1700) as 3 digits, MMdd, and .HHmm[ss] when there is a time.</summary>
		public static string FileManDate(DateTime d)
		{
			string s = (d.Year - 1700).ToString("000", CultureInfo.InvariantCulture) + d.ToString("MMdd", CultureInfo.InvariantCulture);
			if (d.TimeOfDay != TimeSpan.Zero)
				s += "." + d.ToString(d.Second == 0 ? "HHmm" : "HHmmss", CultureInfo.InvariantCulture);
			return s;
		}

		/// <summary>Parses a FileMan date as FileManDate writes it; null when it isn't one.</summary>
		public static DateTime? ParseFileManDate(string s)
		{
			s = (s ?? "").Trim();
			string[] parts = s.Split('.');
			int ymd;
			if (parts[0].Length != 7 || !int.TryParse(parts[0], out ymd))
				return null;
			try
			{
				DateTime d = new DateTime(ymd / 10000 + 1700, ymd / 100 % 100, ymd % 100);
				if (parts.Length > 1)
				{
					string t = parts[1].PadRight(6, '0');
					d = d.AddHours(int.Parse(t.Substring(0, 2))).AddMinutes(int.Parse(t.Substring(2, 2))).AddSeconds(int.Parse(t.Substring(4, 2)));
				}
				return d;
			}
			catch (ArgumentOutOfRangeException)
			{
				return null;
			}
		}

		/// <summary>A DataTable of string columns.</summary>
		public static DataTable NewTable(string name, params string[] columns)
		{
			DataTable table = new DataTable(name);
			foreach (string c in columns)
				table.Columns.Add(c, typeof(string));
			return table;
		}

		#endregion

		#region Sign-in, users, patients, visits

		/// <summary>The user with this access/verify pair (case-insensitive, as typed), or null.</summary>
		public RpmsUser SignIn(string access, string verify)
		{
			XElement user = Users.FirstOrDefault(u =>
				string.Equals(Text(u, "access"), (access ?? "").Trim(), StringComparison.OrdinalIgnoreCase) &&
				string.Equals(Text(u, "verify"), (verify ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
			return user == null ? null : new RpmsUser(this, user);
		}

		/// <summary>The user marked default="true" (else the first): the host's user for EHR sessions.</summary>
		public RpmsUser DefaultUser()
		{
			XElement user = Users.FirstOrDefault(u => Text(u, "default") == "true") ?? Users.First();
			RpmsUser signedIn = new RpmsUser(this, user);
			if (signedIn.Division == null)
				signedIn.Division = signedIn.Divisions.FirstOrDefault();
			return signedIn;
		}

		/// <summary>Chart number equal to the text, or name starting with it (case-insensitive), sorted by name.</summary>
		public List<RpmsPatient> FindPatients(string text, int max)
		{
			text = (text ?? "").Trim();
			if (text.Length == 0)
				return new List<RpmsPatient>();
			return Patients
				.Where(p => string.Equals(Text(p, "hrn"), text, StringComparison.OrdinalIgnoreCase)
					|| Text(p, "name").StartsWith(text, StringComparison.OrdinalIgnoreCase))
				.Select(p => new RpmsPatient(p))
				.OrderBy(p => p.PatientName, StringComparer.OrdinalIgnoreCase)
				.Take(max)
				.ToList();
		}

		/// <summary>The patient's visits, newest first.</summary>
		public List<RpmsVisit> Visits(string patientIen, int max)
		{
			XElement patient = Patient(patientIen);
			if (patient == null)
				return new List<RpmsVisit>();
			return patient.Elements("visit")
				.Select(v => new RpmsVisit(this, v))
				.OrderByDescending(v => v.DateTime)
				.Take(max)
				.ToList();
		}

		#endregion

		private void AddCoreRpcs()
		{
			Rpcs["BEHOPTCX PTINFO"] = PatientInfo;
			Rpcs["VEN AUDIT EVENT"] = AuditEvent;
			Tables["BMXUserKeyRS"] = UserKeys;
		}

		/// <summary>
		/// Patient demographics, '^'-separated: name, sex, DOB (FileMan), SSN, chart number, age in
		/// years, DOB (text), primary provider, then blanks up to piece 19 = the preferred name.
		/// </summary>
		private string PatientInfo(RpcCall call)
		{
			XElement p = Patient(call.Args.Trim());
			if (p == null)
				return "-1^Patient " + call.Args + " not found";
			DateTime dob = Dob(p);
			string[] pieces = new string[20];
			for (int i = 0; i < pieces.Length; i++)
				pieces[i] = "";
			pieces[0] = Text(p, "name");
			pieces[1] = Text(p, "sex");
			pieces[2] = FileManDate(dob);
			pieces[3] = Text(p, "ssn");
			pieces[4] = Text(p, "hrn");
			pieces[5] = new RpmsPatient(p).Age.ToString("0", CultureInfo.InvariantCulture);
			pieces[6] = dob.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);
			pieces[7] = Text(p, "provider");
			pieces[19] = Text(p, "preferredName");
			return string.Join("^", pieces);
		}

		/// <summary>"patientIen^eventCode" is recorded under auditEvents with the time and the user.</summary>
		private string AuditEvent(RpcCall call)
		{
			string[] pieces = call.Args.Split('^');
			XElement record = new XElement("event",
				new XAttribute("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)),
				new XAttribute("duz", call.User == null ? "" : call.User.Duz),
				new XAttribute("patient", pieces[0]),
				new XAttribute("code", pieces.Length > 1 ? pieces[1] : ""));
			Section("auditEvents").Add(record);
			Save();
			return "OK";
		}

		/// <summary>"BMXUserKeyRS^DUZ": one row per security key the user holds, in column 0.</summary>
		private DataTable UserKeys(RpcCall call)
		{
			DataTable table = NewTable("BMXUserKeyRS", "KEY");
			XElement user = User(call.Args.Trim());
			if (user != null)
				foreach (XElement key in user.Elements("key"))
					table.Rows.Add(key.Value.Trim());
			return table;
		}
	}
}
