/*
 * Holds one patient's ASQ state and talks to the server through "VEN ..." RPCs on a RemoteSession.
 * CreateOn must run first, because nearly every member reads Context or RemoteSession.
 * RefreshProfileData fills the demographic fields from a '|'-delimited reply. FetchResults and
 * StartTx open a transaction that yields a DataTable and a TxString. CommitTx and
 * CommitHistoricalTx save the score table and flush that TxString together with the user's DUZ.
 * Age windows, cutoff checks and the FileMan date string are computed locally.
 */
using System;
using System.Data;
using System.Globalization;

namespace GalvoZa.Xo.Components.ASQ
{
    class Constants
    {
        /// <summary>
        /// Name of the module.
        /// </summary>
        public const string MODULE_NAME = "Well Child ASQ";
    }

    class AsqProfile
    {
        #region Properties
        public BMXNet.RemoteSession RemoteSession { get; set; }

        /// <summary>
        /// Returns -1 for blank input and -2 for any value that is rejected. Examples: "" gives -1,
        /// "12" gives 12, "3.256" gives -2 (three decimals), and "-3" gives -2, since only a
        /// decimal point is allowed and a sign is not. Callers treat any negative result as "no
        /// usable score".
        /// </summary>
        public decimal ParseValidValue(string aString)
        {

            string strString = aString.Trim();
            //  User left the box blank
            if (strString.Length == 0)
            {
                return -1.0M;
            }
            //  Number must be a positive decimal, (After this check, limit two decimal places)
            string tryString = aString.Trim();
            string separator = ".";
            int indexOfSep = tryString.IndexOf(separator);
            int decimalDigits;
            if (indexOfSep == -1)
            {
                decimalDigits = 0;
            }
            else
            {
                // Counts the characters after the first ".", the separator the parse below uses, so
                // "3.25" gives 2.
                decimalDigits = tryString.Length - (indexOfSep + separator.Length);
            }
            if (decimalDigits > 2)
            {
                return -2.0M;
            }
            else
            {
                NumberFormatInfo localeInfo = new NumberFormatInfo();
                localeInfo.NumberDecimalDigits = 2;
                localeInfo.NumberDecimalSeparator = ".";

                // The trimmed string is parsed with a fixed "." separator, whatever the machine's
                // culture.
                if (decimal.TryParse(strString, NumberStyles.AllowDecimalPoint, localeInfo, out decimal aDecimal))
                { 
                return aDecimal;
            }
            return (-2.0M);
        }
        }

        public string InterventionFormFileName
        {
            get
            {
                return _interventionFormFileName;
            }
            set
            {
                _interventionFormFileName = value;
            }
        }

        public bool HasAnyValuesBelowCutoff
        {
            get
            {
                try
                {
                    // Rows are only examined when ProfileStatus is 1 or 4; any other status
                    // reports false.
                    if (ProfileStatus.Equals(1) || ProfileStatus.Equals(4))
                    {
                        DataRow row = ResultTable.Rows[0];
                        var areAnyMarkedBelow = false;
                        string[] domains = { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION" };
                        //  Iterate over each domain and check to see if the test result is above or below the cut-off
                        for (int i = 0; i < domains.Length; i++)
                        {

                            var domain = domains[i];
                            var cutoffColumn = domain + " CUTOFF";
                            // Blank or invalid scores come back negative and are skipped by the >=
                            // 0 test. Example: a score of "25" against a cutoff of "33.3" is
                            // below, so the result is true.
                            decimal parsedResult = ParseValidValue(row[domain].ToString());
                            // Cutoffs go through decimal.Parse with "." as the separator, while
                            // scores go through ParseValidValue.
                            decimal result = decimal.Parse(row[cutoffColumn].ToString(), CultureInfo.InvariantCulture);
                            if (parsedResult >= 0 && parsedResult < result)
                            {
                                areAnyMarkedBelow = true;
                                break;
                            }
                        }
                        return areAnyMarkedBelow;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    // Any failure returns false: a missing row, a missing column, or a cutoff that
                    // won't parse.
                    return false; // Grid was populated with errors
                }
            }
        }

        public DataTable ResultTable
        {
            get
            {
                return _resultTable;
            }
            set
            {
                _resultTable = value;
            }
        }

        public DataTable ScoreTable
        {
            get
            {
                return _scoreTable;
            }
            set
            {
                _scoreTable = value;
            }
        }

        public bool AreResultsAvailable
        {
            get
            {
                if (ResultTable == null)
                {
                    return false;
                }
                // A table with one row whose row type is "0" or "1002" counts as having no
                // results. Otherwise any row does.
                if (ResultTable.Rows.Count == 1)
                {
                    if ((TxRecordIndicator == "0") || (TxRecordIndicator == "1002"))
                    {
                        return false;
                    }
                }
                return (ResultTable.Rows.Count > 0);
            }
        }

        public string ActiveRowIEN
        {
            get
            {
                return _ActiveRowIEN;
            }
            set
            {
                _ActiveRowIEN = value;
            }
        }

        public void UpdateActiveRowIEN()
        {
            // With no TxString the indicator is cleared and ActiveRowIEN is left as it was.
            if (TxString == null || TxString == string.Empty)
            {
                TxRecordIndicator = string.Empty;
                return;
            }
            // TxString must have at least four '~' fields, or the index throws. Field 3 is the row
            // type, and it decides which field supplies the IEN.
            string[] positions = TxString.Split('~');
            TxRecordIndicator = positions[3].Trim();
            switch (TxRecordIndicator)
            {
                case ("1002"):
                case ("1003"):
                    ActiveRowIEN = positions[2];
                    break;
                case ("1004"):
                    ActiveRowIEN = positions[1];
                    break;
                case ("1001"):
                case ("0"):
                default:
                    ActiveRowIEN = ""; //should not happen
                    break;
            }
        }

        public bool HasActiveRow
        {
            get
            {
                if (TxString == null || TxString == string.Empty)
                {
                    return false;
                }
                //// VEN_ASQ_VISIT(IEN)^VEN_ASQ_ACTIVITY(IEN)^VEN_ASQ_PATIENT_ACTIVITY(IEN)^Row Type  // from RPC result
                string[] positions = TxString.Split('~');
                // Reading this property also overwrites TxRecordIndicator as a side effect.
                TxRecordIndicator = positions[3].Trim();
                switch (TxRecordIndicator)
                {
                    case ("1002"):
                    case ("1003"):
                    case ("1004"):
                        return true;
                    case ("1001"):
                    case ("0"):
                    default:
                        return false;
                }
            }

        }

        public int ProfileStatus
        {
            get
            {
                return _profileStatus;
            }
            set
            {
                _profileStatus = value;
            }

        }

        public bool ShouldPromptForGestationalAge
        {
            get
            {
                // Prompting requires a patient aged 2 or under, no results, a visit, and an age
                // still at 40. 40 is the field's initial value and the fallback when the server
                // value won't parse.
                return ((Context.Patient.Age <= 2) && !AreResultsAvailable && Context.HasVisit && (PatientsGenstationalAge == 40));
            }
        }

        /// <summary>
        /// The Context
        /// </summary>
        public BMXNet.Model.Context Context
        {
            get { return _context; }
            set { _context = value; }
        }


        public string TxString
        {
            get { return _txString; }
            set { _txString = value; }
        }

        public string TxRecordIndicator
        {
            get
            {
                return _TxRecordIndicator;
            }
            set
            {
                _TxRecordIndicator = value;

            }
        }

        /// <summary>
        /// The local value is set before the RPC, then RefreshProfileData reloads it from the
        /// server reply. Only an exact "OK" reply returns true; the result of the refresh is
        /// ignored.
        /// </summary>
        public bool UpdateGestationalWeeks(int anInteger)
        {
            PatientsGenstationalAge = anInteger;
            string str = RemoteSession.TransmitRPC("VEN ASQ UPDATE GESTATIONAL AGE",
                                                     Context.Patient.Ien + "|" + PatientsGenstationalAge.ToString(),
                                                     "VEN RPC");
            RefreshProfileData();
            return "OK".Equals(str);
        }

        public int PatientsGenstationalAge
        {
            get
            {
                return _patientsGenstationalAge;
            }
            set
            {
                _patientsGenstationalAge = value;
            }
        }

        public string PatientsMother
        {
            get
            {
                return _patientsMother;
            }
            set
            {
                _patientsMother = value;
            }
        }

        /// <summary>
        /// Fetch the demodrog 
        /// </summary>
        public bool RefreshProfileData()
        {
            try
            {
                // The patient must be in the ASQ age window; otherwise nothing is fetched and
                // IsValid becomes false.
                if (Context.HasPatient && IsWithinAsqRange)
                {
                    // The reply must have at least 17 '|' fields; field 2 is not used. A shorter
                    // reply throws partway through, leaving the fields already read updated while
                    // IsValid is set to false.
                    string[] results = RemoteSession.TransmitRPC("VEN ASQ GET DATA" ,
                    Context.Patient.Ien
                    ,
                    "VEN RPC").Split('|');

                    _patientName = results[0].Trim();
                    _dob = results[1].Trim();
                    _chart = results[3].Trim();
                    _mom = results[4].Trim();
                    _rel = results[5].Trim();
                    _phone = results[6].Trim();
                    _street = results[7].Trim();
                    _city = results[8].Trim();
                    _state = results[9].Trim();
                    _zip = results[10].Trim();
                    _asq = results[11].Trim();
                    _month = results[12].Trim();
                    _page = results[13].Trim();
                    _next = results[14].Trim();
                    Int32 gesAge = 0;
                    // A non-numeric gestational age falls back to 40, while _gestage keeps the raw
                    // text for printing.
                    PatientsGenstationalAge = Int32.TryParse(results[15].Trim(), out gesAge) ? gesAge : 40;
                    _gestage = results[15].Trim();
                    _sex = results[16].Trim();
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
            catch
            {
                IsValid = false;
            }

            return IsValid;
        }

        public string LoadInterventionFormFileName()
        {
            // The RPC reply is stored and also returned.
            return InterventionFormFileName = RemoteSession.TransmitRPC(
                                                            "VEN ASQ GET INTERVENTION FORM",
                                                             Context.Patient.Ien,
                                                            "VEN RPC");
        }

        /// <summary>
        /// Must be called before any member that reads Context or RemoteSession.
        /// </summary>
        public void CreateOn(BMXNet.Model.Context aContext, BMXNet.RemoteSession aSession)
        {
            RemoteSession = aSession;
            Context = aContext;
        }

        /// <summary>
        /// is within the range needed by the ASQ test for demo purposes at least 1month and 5 years old
        /// </summary>
        public bool IsWithinAsqRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    // The age in whole months is (year*12 + month) now minus the same at DOB,
                    // minus 1 when the DOB day is later than today's day. Example: 12 calendar
                    // months apart, born on the 20th, today the 10th gives 12 − 1 = 11. The range
                    // accepted is 1 to 66 inclusive.
                    return (((((DateTime.Now.Year) * 12) + DateTime.Now.Month) - ((Context.Patient.Dob.Value.Year * 12) + Context.Patient.Dob.Value.Month)
                    - (Context.Patient.Dob.Value.Day > DateTime.Now.Day ? 1 : 0)) >= 1 && (((((DateTime.Now.Year) * 12)
                    + DateTime.Now.Month) - ((Context.Patient.Dob.Value.Year * 12) + Context.Patient.Dob.Value.Month)
                    - (Context.Patient.Dob.Value.Day > DateTime.Now.Day ? 1 : 0)) <= 66));
                }
                return false;
            }
        }

        /// <summary>
        /// is within the range needed by the historical ASQ test for demo purposes at least 1month and 6 years old
        /// </summary>
        public bool IsWithinHistAsqRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    // The month count is the same as in IsWithinAsqRange, but the upper bound is
                    // 72.
                    return (((((DateTime.Now.Year) * 12) + DateTime.Now.Month) - ((Context.Patient.Dob.Value.Year * 12) + Context.Patient.Dob.Value.Month)
                    - (Context.Patient.Dob.Value.Day > DateTime.Now.Day ? 1 : 0)) >= 1 && (((((DateTime.Now.Year) * 12)
                    + DateTime.Now.Month) - ((Context.Patient.Dob.Value.Year * 12) + Context.Patient.Dob.Value.Month)
                    - (Context.Patient.Dob.Value.Day > DateTime.Now.Day ? 1 : 0)) <= 72));
                }
                return false;
            }
        }

        public bool HistoricalVisitInRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    // True when the reply splits into more than one '\'-separated piece, so an
                    // empty reply gives false.
                    string[] visits = RemoteSession.TransmitRPC("VEN ASQ GET VISITS",
                                                                        Context.Patient.Ien,
                                                                        "VEN RPC").Split('\\');
                    if (visits.Length > 1)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// if it is then the user can enter results
        /// </summary>
        public bool PatientEligible
        {
            get
            {
                return IsWithinAsqRange;
            }
        }

        /// <summary>
        /// get the results what a shame it does not return back the data immediately.
        /// It causes more trips into the VistA world then makes sense  
        /// </summary>
        /// <returns>a flag indicatine the results are available</returns>
        public bool FetchResults()
        {
            RefreshProfileData();
            // The request is "patientIen|visitIen|1|FileManDate". The visit IEN is blank for a
            // stub visit, and the date is blank with no visit.
            string sendOver = Context.Patient.Ien + "|"
                            + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "")
                            + "|1|"
                            + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");
            ResultTable = RemoteSession.TableFromRPC("VEN ASQ START TX",
                                             sendOver,
                                             "VEN RPC");
            // TxString is field 3 of the '^'-split raw RpcResult. It must be set before
            // UpdateActiveRowIEN, which parses it.
            TxString = ResultTable != null ? TxString = RemoteSession.RpcResult.Split('^')[3] : "";
            UpdateActiveRowIEN();
            int tmpProfileStatus = 0;
            // The last character of the raw reply is read as ProfileStatus. A non-digit leaves it
            // at 0.
            int.TryParse(RemoteSession.RpcResult.Substring(RemoteSession.RpcResult.Length - 1, 1), out tmpProfileStatus);
            ProfileStatus = tmpProfileStatus;
            return (this.ResultTable != null);
        }

        /// <summary>
        /// seems the rpc transmit and table from rpc work differently so we have to call
        /// the rpcs for each set up as opposed to changing a paramter on step
        /// </summary>
        /// <returns>flag indicating started successfully</returns>
        public bool StartTx()
        {
            string sendOver = string.Empty;
            // Context.Visit must be non-null here. A stub visit sends "patientIen||1|" with no
            // date.
            if (Context.Visit.IsStub)
            {
                sendOver = Context.Patient.Ien + "||1|";
            }
            else
            {
                sendOver = Context.Patient.Ien + "|"
                                             + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "")
                                             + "|1|"
                                             + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");
            }
            ScoreTable = RemoteSession.TableFromRPC("VEN ASQ START TX",
                                                    sendOver,
                                                    "VEN RPC");
            TxString = ScoreTable != null ? TxString = RemoteSession.RpcResult.Split('^')[3] : "";
            return (ScoreTable != null);
        }

        public bool StartHistoricalTx(DataTable HistoricalScoreTable)
        {
            string sendOver = Context.Patient.Ien + "|"
                                                  + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "")
                                                  + "|1|"
                                                  + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");
            ScoreTable = HistoricalScoreTable;

            // No RPC is made here, so TxString comes from the RpcResult left by whatever RPC ran
            // last on the session.
            TxString = ScoreTable != null ? TxString = RemoteSession.RpcResult.Split('^')[3] : "";
            return (ScoreTable != null);
        }

        /// <summary>
        /// commits the current changes in the grid back into VistA
        /// </summary>
        public bool CommitTx()
        {
            try
            {
                // Table changes are saved before the flush, which sends "TxString~DUZ". Only an
                // exact "OK" counts as success; any exception returns false.
                RemoteSession.SaveChanges(ScoreTable);

                string result = RemoteSession.TransmitRPC("VEN ASQ FLUSH",
                                                            TxString + "~"
                                                            + RemoteSession.User.Duz,
                                                           "VEN RPC");

                return ("OK".Equals(result));

            }
            catch (Exception)
            {

                return false;
            }
        }
        public bool CommitHistoricalTx()
        {
            try
            {
                // An empty TxString returns false without saving anything. A null one throws, is
                // caught, and also returns false.
                if (TxString.Length == 0)
                {
                    return false;
                }
                RemoteSession.SaveChanges(ScoreTable);

                string result = RemoteSession.TransmitRPC("VEN ASQ FLUSH HX RESULTS",
                                                            TxString + "~"
                                                            + RemoteSession.User.Duz,
                                                           "VEN RPC");

                return ("OK".Equals(result));

            }
            catch (Exception)
            {

                return false;
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }

        /// <summary>
        /// get whether or not the use is a valid patient
        /// </summary>
        /// <returns>flag indicating if the domain is set to valid</returns>
        public bool UsValid
        {
            // Reads the same field as IsValid.
            get
            {
                return _isValid;
            }
        }

        /// <summary>
        /// get whether or not the component thinks there is a patient
        /// </summary>
        public bool HasPatient { get { return Context.HasPatient; } }

        public string PatientName
        {
            get
            {
                if (!HasPatient)
                {
                    return "";
                }
                // Looked up through PatientPPN, not taken from the name that RefreshProfileData
                // stores.
                return GalvoZa.Xo.Components.ASQ.Model.PatientPPN.Get(Context.Patient, RemoteSession).PatientName;
            }
        }

        public string Month
        {
            get
            {
                return _month;
            }
        }

        public string Sex
        {
            get
            {
                return _sex;
            }
        }

        public string Mom
        {
            get
            {
                return _mom;
            }
        }

        public string Dob
        {
            get
            {
                return _dob;
            }
        }

        public string gestage
        {
            get
            {
                return _gestage;
            }
        }

        public string Chart
        {
            get
            {
                return _chart;
            }
        }

        public string Rel
        {
            get
            {
                return _rel;
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
        }

        public string MailingAddress()
        {
            // Produces "Street, City, State Zip"; with every field empty the result is ", ,  ".
            return Street + ", " + City + ", " + _state + " " + Zip;

        }

        public string Street
        {
            get
            {
                return _street;
            }
        }

        public string City
        {
            get
            {
                return _city;
            }
        }

        public string Zip
        {
            get
            {
                return _zip;
            }
        }

        public string Asq
        {
            get
            {
                return _asq;
            }
        }

        public string Page
        {
            get
            {
                return _page;
            }
        }

        public string Next
        {
            get
            {
                return _next;
            }
        }


        /// <summary>
        /// dish it out to FileMan lame style
        /// </summary>
        /// <param name="aDateTime">date</param>
        /// <returns>fileman date</returns>
        public string ToFileManString(DateTime aDateTime)
        {
            // The year is stored as an offset from 1700, padded to three digits. A time of exactly
            // midnight drops the time part, and a time with zero seconds drops the seconds.
            // Example: 2020-03-05 00:00 gives "3200305", at 14:30:00 gives "3200305.1430", and at
            // 14:30:15 gives "3200305.143015".
            int year = aDateTime.Year - 1700;

            if (aDateTime.TimeOfDay.TotalSeconds == 0)
            {
                return year.ToString("000") + aDateTime.ToString("MMdd");
            }
            else
            {
                if (aDateTime.TimeOfDay.Seconds == 0)
                {
                    return year.ToString("000") + aDateTime.ToString("MMdd.HHmm");
                }
                else
                {
                    return year.ToString("000") + aDateTime.ToString("MMdd.HHmmss");
                }
            }
        }
        #endregion
        #region methods
        #endregion
        #region aggregates
        #endregion

        #region attributes
        string _interventionFormFileName;
        DataTable _resultTable;
        DataTable _scoreTable;
        string _ActiveRowIEN;
        int _profileStatus;
        BMXNet.Model.Context _context;
        string _txString;
        string _TxRecordIndicator;
        bool _isValid;
        /// <summary>
        /// Starts at 40, the value ShouldPromptForGestationalAge treats as not yet supplied.
        /// </summary>
        int _patientsGenstationalAge = 40;
        string _patientsMother = "";
        string _patientName  = "";
        string _dob = "";
        string _gestage = "";
        string _chart = "";
        string _rel = "";
        string _phone = "";
        string _street = "";
        string _city = "";
        string _state = "";
        string _zip = "";
        string _asq = "";
        string _month = "";
        string _page = "";
        string _next = "";
        string _sex = "";
        string _mom = "";
        #endregion
    }
}
