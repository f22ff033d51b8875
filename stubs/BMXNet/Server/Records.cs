// Stand-in for the broker's model objects (user, division, patient, visit, context) and its
// local event services, read live from the stand-in server's site data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GalvoZa.BMXNet.Model;

namespace GalvoZa.BMXNet.Server
{
	/// <summary>
	/// Wraps division, user, patient and visit elements of the site data and reads each property
	/// from the element's attributes on every access, so edits to the XML show at once; a missing
	/// attribute reads as "". Create gives a visit marked stub the next IEN across every patient's
	/// visits, stores its date as an absolute date, drops the stub mark and saves the whole file.
	/// RpmsContext raises Changing, which handlers may cancel (forcing overrides this for a patient
	/// change), before it switches, then Changed after. A patient change also clears the visit, and
	/// choosing the same patient with no visit returns true without raising either event.
	/// LocalEventServices raises ApplicationEvent only for subscribed event names.
	/// </summary>
	public class RpmsDivision : Site
	{
		private readonly XElement _element;

		public RpmsDivision(XElement element)
		{
			_element = element;
		}

		public string Ien { get { return RpmsServer.Text(_element, "ien"); } }
		public string Name { get { return RpmsServer.Text(_element, "name"); } }

		public override string ToString()
		{
			return Name;
		}
	}

	public class RpmsUser : User
	{
		private readonly RpmsServer _server;
		private readonly XElement _element;

		public RpmsUser(RpmsServer server, XElement element)
		{
			_server = server;
			_element = element;
			XElement division = _server.Division(RpmsServer.Text(element, "division"));
			Division = division == null ? null : new RpmsDivision(division);
		}

		public string Ien { get { return Duz; } }
		public string Name { get { return RpmsServer.Text(_element, "name"); } }
		public string Duz { get { return RpmsServer.Text(_element, "duz"); } }

		/// <summary>The division chosen for this sign-in (the user's default one to start with); null when none.</summary>
		public Site Division { get; set; }

		/// <summary>The divisions the user may work in (divisions="1,2").</summary>
		public List<RpmsDivision> Divisions
		{
			get
			{
				return RpmsServer.Text(_element, "divisions").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(ien => _server.Division(ien.Trim()))
					.Where(d => d != null)
					.Select(d => new RpmsDivision(d))
					.ToList();
			}
		}

		/// <summary>The subset of the requested keys that the user holds.</summary>
		public List<string> HasSecurityKeys(string[] keys)
		{
			HashSet<string> held = new HashSet<string>(_element.Elements("key").Select(k => k.Value.Trim()));
			return keys.Where(held.Contains).ToList();
		}
	}

	public class RpmsPatient : Patient
	{
		private readonly XElement _element;

		public RpmsPatient(XElement element)
		{
			_element = element;
		}

		public XElement Element { get { return _element; } }
		public string Ien { get { return RpmsServer.Text(_element, "ien"); } }
		public string HealthRecordNumber { get { return RpmsServer.Text(_element, "hrn"); } }
		public string PatientName { get { return RpmsServer.Text(_element, "name"); } }
		public DateTime? AdmitDate { get { return null; } }

		/// <summary>Age in years.</summary>
		public float Age { get { return (float)((DateTime.Today - RpmsServer.Dob(_element)).TotalDays / 365.25); } }
		public DateTime? Dob { get { return RpmsServer.Dob(_element); } }
		public string PrimaryProvider { get { return RpmsServer.Text(_element, "provider"); } }
		public string Sex { get { return RpmsServer.Text(_element, "sex"); } }
		public string Ssn { get { return RpmsServer.Text(_element, "ssn"); } }

		public override string ToString()
		{
			return PatientName;
		}
	}

	public class RpmsVisit : Visit
	{
		private readonly RpmsServer _server;
		private readonly XElement _element;

		public RpmsVisit(RpmsServer server, XElement element)
		{
			_server = server;
			_element = element;
		}

		public XElement Element { get { return _element; } }

		/// <summary>Null for a stub visit until Create() makes it real.</summary>
		public string Ien { get { return IsStub ? null : RpmsServer.Text(_element, "ien"); } }
		public string ProviderName { get { return RpmsServer.Text(_element, "provider"); } }
		public string LocationName { get { return RpmsServer.Text(_element, "location"); } }
		public DateTime DateTime { get { return RpmsServer.When(_element); } }
		public bool IsLocked { get { return RpmsServer.Text(_element, "locked") == "true"; } }
		public bool IsStub { get { return RpmsServer.Text(_element, "stub") == "true"; } }
		public bool IsFutureAppointment { get { return DateTime > DateTime.Now; } }

		/// <summary>Makes a stub visit real (gives it an IEN and saves); true when the visit exists.</summary>
		public bool Create()
		{
			if (!IsStub)
				return true;
			_element.SetAttributeValue("ien", RpmsServer.NextIen(_server.Patients.SelectMany(p => p.Elements("visit"))));
			RpmsServer.SetWhen(_element, DateTime);
			_element.SetAttributeValue("stub", null);
			_server.Save();
			return true;
		}

		public override string ToString()
		{
			return DateTime.ToString("MMM dd, yyyy HH:mm", CultureInfo.InvariantCulture) + "  " + LocationName
				+ (IsLocked ? "  (locked)" : "") + (IsStub ? "  (stub)" : "");
		}
	}

	/// <summary>The patient/visit context shared by the framework and its local session.</summary>
	public class RpmsContext : Context
	{
		public event EventHandler<ContextChangedArgs> Changed;
		public event EventHandler<ContextChangingArgs> Changing;

		public Patient Patient { get; private set; }
		public Visit Visit { get; private set; }
		public bool HasPatient { get { return Patient != null; } }
		public bool HasVisit { get { return Visit != null; } }
		public bool HasUnlockedVisit { get { return HasVisit && !Visit.IsLocked; } }

		/// <summary>Raises Changing (a cancel wins unless forced), then sets the patient, clears the visit and raises Changed.</summary>
		public bool ChangePatient(Patient patient, bool force)
		{
			if (SamePatient(patient) && !HasVisit)
				return true;
			if (!AllowChange(true, false) && !force)
				return false;
			bool visitChange = HasVisit;
			Patient = patient;
			Visit = null;
			RaiseChanged(true, visitChange);
			return true;
		}

		public bool ChangeVisit(Visit visit)
		{
			if (!AllowChange(false, true))
				return false;
			Visit = visit;
			RaiseChanged(false, true);
			return true;
		}

		private bool SamePatient(Patient patient)
		{
			return patient == null ? Patient == null : Patient != null && Patient.Ien == patient.Ien;
		}

		private bool AllowChange(bool patient, bool visit)
		{
			if (Changing == null)
				return true;
			ContextChangingArgs args = new ContextChangingArgs();
			args.BeforeContext = this;
			args.IsPatientChange = patient;
			args.IsVisitChange = visit;
			Changing(this, args);
			return !args.Cancel;
		}

		private void RaiseChanged(bool patient, bool visit)
		{
			if (Changed == null)
				return;
			ContextChangedArgs args = new ContextChangedArgs();
			args.IsPatientChange = patient;
			args.IsVisitChange = visit;
			args.AfterContext = this;
			Changed(this, args);
		}
	}

	/// <summary>The object behind LocalSession.EventServices.</summary>
	public class LocalEventServices
	{
		private readonly HashSet<string> _subscriptions = new HashSet<string>();

		public event EventHandler RefreshRequested;
		public event EventHandler<LocalEventArgs> ApplicationEvent;

		public void Subscribe(string eventName)
		{
			_subscriptions.Add(eventName);
		}

		public void Unsubscribe(string eventName)
		{
			_subscriptions.Remove(eventName);
		}

		public bool IsSubscribed(string eventName)
		{
			return _subscriptions.Contains(eventName);
		}

		/// <summary>Raises ApplicationEvent when the event name is subscribed.</summary>
		public void TriggerEvent(string eventName, string details)
		{
			if (IsSubscribed(eventName) && ApplicationEvent != null)
				ApplicationEvent(this, new LocalEventArgs(eventName, details));
		}

		public void TriggerRefreshRequested()
		{
			if (RefreshRequested != null)
				RefreshRequested(this, EventArgs.Empty);
		}
	}
}
