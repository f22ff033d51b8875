/*
 * Wraps a BMXNet Patient and passes its fields through unchanged, except PatientName, which
 * returns a display name built from one BEHOPTCX PTINFO call made when the wrapper is created. Get
 * keeps only the most recently built wrapper in a static field and reuses it while the requested
 * Ien matches, so repeated lookups for the same patient make no further remote calls.
 */
using System;
using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;

namespace GalvoZa.Xo.Components.ASQ.Model
{
    public class PatientPPN : GalvoZa.BMXNet.Model.Patient
    {
        /// <summary>
        /// Shared by every caller and replaced whenever Get is asked for a patient with a different
        /// Ien, so switching back and forth between two patients rebuilds and re-queries each time.
        /// </summary>
        static private PatientPPN _instance = null;
        GalvoZa.BMXNet.Model.Patient _patient = null;
        string _preferredName = null;
        string _displayName = null;

        private PatientPPN(GalvoZa.BMXNet.Model.Patient patient, RemoteSession remoteSession) : base()
        {
            _patient = patient;
            _retrievePPN(remoteSession);
        }

        public DateTime? AdmitDate
        {
            get
            {
                return _patient.AdmitDate;
            }
        }

        public float Age
        {
            get
            {
                return _patient.Age;
            }
        }

        public DateTime? Dob
        {
            get
            {
                return _patient.Dob;
            }
        }

        public string HealthRecordNumber
        {
            get
            {
                return _patient.HealthRecordNumber;
            }
        }

        public string Ien
        {
            get
            {
                return _patient.Ien;
            }
        }

        public string PatientName
        {
            get
            {
                return _displayName;
            }
        }

        public string PrimaryProvider
        {
            get
            {
                return _patient.PrimaryProvider;
            }
        }

        public string Sex
        {
            get
            {
                return _patient.Sex;
            }
        }

        public string Ssn
        {
            get
            {
                return _patient.Ssn;
            }
        }

        /// <summary>
        /// A hit is decided by Ien alone: the passed session is ignored and the stored display name
        /// is not refreshed.
        /// </summary>
        static public PatientPPN Get(GalvoZa.BMXNet.Model.Patient patient, RemoteSession remoteSession)
        {
            if (_instance?.Ien == patient.Ien)
            {
                return _instance;
            }
            return _instance = new PatientPPN(patient, remoteSession);
        }

        private void _retrievePPN(RemoteSession remoteSession)
        {
            string result = remoteSession.TransmitRPC("BEHOPTCX PTINFO", _patient.Ien, "");

            string[] tokens = result.Split('^');
            // The preferred name is the twentieth caret-separated field. With a name N and
            // preferred name P, the display name becomes "N - P*". A shorter reply or an empty
            // field leaves just N.
            if (tokens.Length >= 20 && !string.IsNullOrEmpty(tokens[19]))
            {
                _preferredName = tokens[19];
                _displayName = _patient.PatientName + " - " + _preferredName + "*";
            }
            else
            {
                _displayName = _patient.PatientName;
            }
        }
    }
}
