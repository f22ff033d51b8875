/*
 * Wraps a host patient for chart building, with sex, age in months and age in days at a date, and
 * keeps one cached display copy that adds a preferred name fetched over an RPC.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart.Model;

using System;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;

public class PatientInfo {
	public PatientInfo(Patient patient, RemoteSession remoteSession) {
		Patient = PatientPPN.Get(patient, remoteSession);
		// Any sex string beginning with "f" in any case is Female; everything else, including an
		// empty string, is Male.
		Sex = patient.Sex.ToLower().StartsWith("f") ? Sex.Female : Sex.Male;
		// An estimate from the age in years; RefreshAll overwrites it with the server's value.
		AgeInMonths = (patient.Age * 12);
	}

	public float AgeInMonths { get; set; }

	public Patient Patient { get; }

	public Sex Sex { get; set; }

	public int AgeInDaysAsOfDate(string dateString) {
		if (!DateTime.TryParse(dateString, out DateTime asOfDate) || !Patient.Dob.HasValue) {
			// Returns -1 when the date does not parse in the current culture or the birth date is
			// unknown.
			return -1;
		}
		// Fractional days are truncated, so 36.9 days gives 36.
		return (int)(asOfDate - Patient.Dob.Value).TotalDays;
	}
}

public class PatientPPN : Patient {
	private PatientPPN(Patient patient, RemoteSession remoteSession) {
		_patient = patient;
		_retrievePPN(remoteSession);
	}

#region Singleton
	private static PatientPPN? _instance;

	public static PatientPPN Get(Patient patient, RemoteSession remoteSession) {
		// Only one instance is cached: a different identifier replaces it and makes a new RPC
		// call.
		if (_instance?.Ien == patient.Ien) return _instance;
		return _instance = new PatientPPN(patient, remoteSession);
	}
#endregion

#region Patient delegation
	private Patient _patient;		// delegate all
	public DateTime? AdmitDate => _patient.AdmitDate;
	public float Age => _patient.Age;
	public DateTime? Dob => _patient.Dob;
	public string HealthRecordNumber => _patient.HealthRecordNumber;
	public string Ien => _patient.Ien;
	public string PatientName => _displayName;								// +PPN
	public string PrimaryProvider => _patient.PrimaryProvider;
	public string Sex => _patient.Sex;
	public string Ssn => _patient.Ssn;
#endregion

#region Privates
	private string? _preferredName;
	private string? _displayName;

	private void _retrievePPN(RemoteSession remoteSession) {
		string result = remoteSession.TransmitRPC("BEHOPTCX PTINFO", _patient.Ien, "");
		string[] pieces = result.Split('^');
		// A preferred name in the twentieth caret piece yields "Name - Preferred*"; otherwise the
		// plain name is used.
		if (pieces.Length >= 20 && !string.IsNullOrEmpty(pieces[19])) {
			_preferredName = pieces[19];
			_displayName = $"{_patient.PatientName} - {_preferredName}*";
		}
		else _displayName = _patient.PatientName;
	}
#endregion
}
