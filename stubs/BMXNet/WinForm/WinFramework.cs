// Stand-in for the broker's Windows Forms framework: settings, connection spec, sign-in,
// division, sessions and the patient/visit context, over the in-process stand-in server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm.Configuration;

namespace GalvoZa.BMXNet.WinForm
{
	public class WinFramework
	{
		private readonly PersistentSettings _settings = new PersistentSettings();
		private string _connectionDataFile;
		private bool _useWindowsAuth;
		private RpmsServer _server;
		private RpmsUser _user;
		private RpmsContext _context;
		private RemoteSession _remoteSession;
		private LocalSession _localSession;

		private WinFramework()
		{
		}

		public static WinFramework CreateWithNetworkBroker(bool useNetwork)
		{
			return new WinFramework();
		}

		/// <summary>Reads the named settings file of the store; later Set calls write to it.</summary>
		public bool LoadSettings(LocalPersistentStore store, string name)
		{
			_settings.Load(store.FileFor(name));
			return true;
		}

		/// <summary>
		/// Reads the named connection spec ("key=value" lines) if the file exists:
		/// DataFile=path of another site data file, UseWindowsAuth=true|false.
		/// </summary>
		public bool LoadConnectionSpecs(LocalPersistentStore store, string name)
		{
			foreach (KeyValuePair<string, string> pair in PersistentSettings.Read(store.FileFor(name)))
			{
				if (pair.Key.Equals("DataFile", StringComparison.OrdinalIgnoreCase))
					_connectionDataFile = pair.Value;
				else if (pair.Key.Equals("UseWindowsAuth", StringComparison.OrdinalIgnoreCase))
					bool.TryParse(pair.Value, out _useWindowsAuth);
			}
			return true;
		}

		public LoginProcess CreateLoginProcess()
		{
			return new LoginProcess(this);
		}

		public PersistentSettings BootStrapSettings { get { return _settings; } }

		/// <summary>The same store as BootStrapSettings.</summary>
		public PersistentSettings Settengs { get { return _settings; } }

		public User User { get { return _user; } }
		public RemoteSession PrimaryRemoteSession { get { return _remoteSession; } }
		public LocalSession LocalSession { get { return _localSession; } }
		public Context Context { get { return _context; } }

		internal bool UseWindowsAuth { get { return _useWindowsAuth; } }
		internal bool IsSignedIn { get { return _user != null; } }

		internal RpmsServer Server
		{
			get { return _server ?? (_server = RpmsServer.Open(RpmsServer.ResolvePath(_connectionDataFile))); }
		}

		internal void SignIn(RpmsUser user)
		{
			_user = user;
			_context = new RpmsContext();
			_remoteSession = new RemoteSession(Server, user);
			_localSession = new LocalSession(_context, user);
		}

		/// <summary>A dialog listing the user's divisions; false when cancelled.</summary>
		public bool AttemptUserInputSetDivision(string title, IWin32Window owner)
		{
			if (_user == null)
				return false;
			List<RpmsDivision> divisions = _user.Divisions;
			if (divisions.Count == 0)
				return false;
			if (!string.IsNullOrEmpty(RpmsServer.AutoSignIn))
			{
				_user.Division = divisions[0];
				return true;
			}
			using (DivisionDialog dialog = new DivisionDialog(title, divisions, _user.Division))
			{
				if (dialog.ShowDialog(owner) != DialogResult.OK || dialog.Division == null)
					return false;
				_user.Division = dialog.Division;
				return true;
			}
		}

		public bool ChangePatient(Patient patient)
		{
			return ChangePatient(patient, false);
		}

		public bool ChangePatient(Patient patient, bool force)
		{
			return _context != null && _context.ChangePatient(patient, force);
		}

		public bool ChangeVisit(Visit visit)
		{
			return _context != null && _context.ChangeVisit(visit);
		}

		/// <summary>Chart number, or name starting with the text (case-insensitive), sorted by name.</summary>
		public List<Patient> FindPatients(string text, int max)
		{
			return Server.FindPatients(text, max).Cast<Patient>().ToList();
		}

		/// <summary>The patient's visits, newest first.</summary>
		public List<Visit> Visits(Patient patient, int max)
		{
			if (patient == null)
				return new List<Visit>();
			return Server.Visits(patient.Ien, max).Cast<Visit>().ToList();
		}
	}

	public class LoginProcess
	{
		private readonly WinFramework _framework;

		internal LoginProcess(WinFramework framework)
		{
			_framework = framework;
		}

		public bool WasLoginAttempted { get; private set; }
		public bool WasSuccessful { get; private set; }

		/// <summary>No Windows authentication here: true only when the connection spec says UseWindowsAuth=true.</summary>
		public bool HasDefaultConnectionWithUseWindowsAuth { get { return _framework.UseWindowsAuth; } }

		/// <summary>There is no Windows authentication in the stand-in: the attempt fails.</summary>
		public bool AttemptWindowsAuthLogin()
		{
			WasLoginAttempted = true;
			WasSuccessful = false;
			return false;
		}

		/// <summary>
		/// Shows the access/verify dialog up to maxTries times, checking each pair against the
		/// site data file. With RpmsServer.AutoSignIn ("ACCESS;VERIFY") set, that pair is checked
		/// instead and no dialog is shown. The connection cannot be edited here.
		/// </summary>
		public bool AttemptUserInputLogin(string title, int maxTries, bool allowConnectionEdit, IWin32Window owner)
		{
			WasLoginAttempted = true;
			WasSuccessful = false;
			if (!string.IsNullOrEmpty(RpmsServer.AutoSignIn))
			{
				string[] pair = RpmsServer.AutoSignIn.Split(';');
				return SignIn(pair[0], pair.Length > 1 ? pair[1] : "");
			}
			for (int attempt = 0; attempt < maxTries; attempt++)
			{
				using (LoginDialog dialog = new LoginDialog(title))
				{
					if (dialog.ShowDialog(owner) != DialogResult.OK)
						return false;
					if (SignIn(dialog.AccessCode, dialog.VerifyCode))
						return true;
					MessageBox.Show(owner, "Not a valid ACCESS CODE/VERIFY CODE pair.", title);
				}
			}
			return false;
		}

		private bool SignIn(string access, string verify)
		{
			RpmsUser user = _framework.Server.SignIn(access, verify);
			if (user == null)
				return false;
			_framework.SignIn(user);
			WasSuccessful = true;
			return true;
		}
	}
}
