using System;
using System.Windows.Forms;
using System.Globalization;

using System.Data;

using GalvoZa.BMXNet;
using GalvoZa.BMXNet.Model;

namespace GalvoZa.Xo.Components.ASQ
{
    public class Constants
    {
        public const string
        MODULE_NAME = "Well Child ASQ";
    }

    /// <summary>
    /// Holds one child's screening state for the current Context. CreateOn must run first, because
    /// nearly every member dereferences Context or RemoteSession and throws while they are null.
    /// </summary>
    public class AsqProfile
    {
        private RemoteSession _remoteSession = null;
        /// <summary>
        /// RemoteSession instance used to communnicate
        /// with VistA.
        /// </summary>
        public RemoteSession RemoteSession
        {
            get { return _remoteSession; }
            set { _remoteSession = value; }
        }

        /// <summary>
        /// Attempts to read a decimal number from aString.  If successful,
        /// the parsed numeber is returned.  Otherwise, the results is
        /// the value -1 if aString contains exactly zero non-whitespace
        /// characters.  ANY OTHER PARSE FAILURE results in a value of
        /// -2.
        /// </summary>
        /// <param name="aString"></param>
        /// <returns></returns>
        public decimal ParseValidValue(string aString)
        {
            // A null aString throws here. Only empty or whitespace-only input maps to -1.
            string trimmedArg = aString.Trim();
            if (trimmedArg.Length == 0)
            {
                return -1;
            }

            string trimmedString = aString.Trim();
            // Decimal places are counted against ".", the separator the text is parsed with.
            // "12.345" has 6 - (2 + 1) = 3 places and returns -2, while "12.5" returns 12.5.
            string decimalSeparator = ".";
            int decimalSeparatorIndex = trimmedString.IndexOf(decimalSeparator);

            int decimalPlaceCount;
            if (decimalSeparatorIndex == -1)
            {
                decimalPlaceCount = 0;
            }
            else
            {
                decimalPlaceCount = trimmedString.Length - (decimalSeparatorIndex + decimalSeparator.Length);
            }

            if (decimalPlaceCount > 2)
            {
                return -2;
            }

            decimal returnValue;
            NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo();
            numberFormat.NumberDecimalDigits = 2;
            numberFormat.NumberDecimalSeparator = ".";
            // Only digits and a decimal point: signs, thousands separators, parentheses and currency
            // symbols make the value invalid (-2).
            bool success = decimal.TryParse(trimmedArg, NumberStyles.AllowDecimalPoint, numberFormat, out returnValue);
            if (success)
            {
                return returnValue;
            }

            return -2;
        }

        private string _interventionFormFileName = null;
        /// <summary>
        /// The file name of the PDF file containing the empty intervention
        /// form image in VistA.  This file must be downloaded to a local
        /// directory before it can be viewed.
        /// </summary>
        public string InterventionFormFileName
        {
            get { return _interventionFormFileName; }
            set { _interventionFormFileName = value; }
        }

        /// <summary>
        /// These values are fields in the ASQ file (#9002018.6).  This
        /// evaluates to true if at least of the shown fields is a number
        /// and the value is less than its corresponding cutoff.
        /// </summary>
        public bool HasAnyValuesBelowCutoff
        {
            get
            {
                try
                {
                    // Scores are compared only when ProfileStatus is 1 or 4. Any other status
                    // yields false without reading ResultTable.
                    if (ProfileStatus == 1 || ProfileStatus == 4)
                    {
                        // Only the first row is read. An empty or null table, a missing column, or
                        // a cutoff that does not parse (with "." as its separator) throws and ends
                        // in the catch as false.
                        DataRow firstRow = ResultTable.Rows[0];

                        string[] labels = new string[] {
                        "FINE MOTOR",
                        "GROSS MOTOR",
                        "PROBLEM SOLVING",
                        "SOCIAL",
                        "COMMUNICATION" };

                        for (int i = 0; i < labels.Length; i++)
                        {
                            string label = labels[i];
                            string cutOffLabel = label + " CUTOFF";

                            decimal currentValue = ParseValidValue(firstRow[label].ToString());
                            decimal cutOffValue = decimal.Parse(firstRow[cutOffLabel].ToString(), CultureInfo.InvariantCulture);

                            // The >= 0 test drops the -1 (blank) and -2 (unparseable) codes from
                            // ParseValidValue, so only real scores can trip a cutoff. The first
                            // domain found below its cutoff ends the loop.
                            if (currentValue >= 0 && currentValue < cutOffValue)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                catch
                {
                    return false; // if <label> is alphanumeric, return false
                }
            }
        }

        private DataTable _resultTable = null;

        /// <summary>
        /// The DataTable provided by VistA containing either completed
        /// intervention results or the values to use for an in-progress
        /// intervention.  Clients should use AreResultsAvailable to check
        /// status.
        /// </summary>
        public DataTable ResultTable
        {
            get { return _resultTable; }
            set { _resultTable = value; }
        }

        private DataTable _scoreTable = null;
        /// <summary>
        /// The DataTable which houses the child's current state in
        /// the transaction.
        /// </summary>
        public DataTable ScoreTable
        {
            get { return _scoreTable; }
            set { _scoreTable = value; }
        }

        /// <summary>
        /// True if intervention results are available for export
        /// from VistA via FetchResults().  False if there are no
        /// active results in VistA.
        /// </summary>
        public bool AreResultsAvailable
        {
            get
            {
                if (ResultTable == null)
                {
                    return false;
                }
                // A lone row whose indicator is "0" or "1002" counts as no results.
                // TxRecordIndicator is only as current as the last UpdateActiveRowIEN call or
                // HasActiveRow read.
                if (ResultTable.Rows.Count == 1)
                {
                    if (TxRecordIndicator == "0" || TxRecordIndicator == "1002")
                    {
                        return false;
                    }
                }
                return ResultTable.Rows.Count > 0;
            }
        }

        private string _ActiveRowIEN = "";
        /// <summary>
        /// If there is an active row, this is its IEN.  This can
        /// be empty when using the stub answer.
        /// </summary>
        public string ActiveRowIEN
        {
            get { return _ActiveRowIEN; }
            set { _ActiveRowIEN = value; }
        }

        /// <summary>
        /// This method uses the current TxString to fill in
        /// the 'ActiveRowIEN' and 'TxIndicator' properties.
        /// </summary>
        public void UpdateActiveRowIEN()
        {
            // On an empty TxString the indicator is cleared but ActiveRowIEN keeps its previous
            // value.
            if (TxString == null || TxString == string.Empty)
            {
                TxRecordIndicator = string.Empty;
                return;
            }

            // TxString must have at least four '~' fields, otherwise indexing throws. Field 3 is
            // the indicator: "1002" and "1003" take the IEN from field 2, "1004" from field 1, and
            // anything else clears it.
            string[] fields = TxString.Split('~');
            TxRecordIndicator = fields[3].Trim();
            switch (TxRecordIndicator)
            {
                case "1002":
                case "1003":
                    ActiveRowIEN = fields[2];
                    break;
                case "1004":
                    ActiveRowIEN = fields[1];
                    break;
                default:
                    ActiveRowIEN = "";
                    break;
            }
        }

        /// <summary>
        /// True if there is at least on intervention started for the child.
        /// This may or may not be a TX for which scores are available.
        /// </summary>
        public bool HasActiveRow
        {
            get
            {
                if (TxString == null || TxString == string.Empty)
                {
                    return false;
                }

                string[] fields = TxString.Split('~');
                // Reading this property also overwrites TxRecordIndicator, the same side effect as
                // UpdateActiveRowIEN, but ActiveRowIEN is left alone.
                TxRecordIndicator = fields[3].Trim();
                switch (TxRecordIndicator)
                {
                    case "1002":
                    case "1003":
                    case "1004":
                        return true;
                    case "1001":
                    case "0":
                    default:
                        return false;
                }
            }
        }

        private int _profileStatus = 0;
        public int ProfileStatus
        {
            get { return _profileStatus; }
            set { _profileStatus = value; }
        }

        /// <summary>
        /// 40 weeks is the fallback when the server sends no parseable gestational age, and
        /// ShouldPromptForGestationalAge treats it as not yet entered.
        /// </summary>
        private int _patientsGenstationalAge = 40;

        /// <summary>
        /// Prompts for edits to the patient's gestational age
        /// if the patient is less than or equal to 24 months
        /// and the ASQ result table has not valid characters
        /// to show.
        /// </summary>
        public bool ShouldPromptForGestationalAge
        {
            get
            {
                // Prompts only while Age is 2 or less, no results are available, a visit is
                // selected, and gestational age still equals the 40-week fallback. A null Patient
                // throws here.
                if (Context.Patient.Age <= 2 && !AreResultsAvailable)
                {
                    if (Context.HasVisit && (PatientsGenstationalAge == 40))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private BMXNet.Model.Context _context;
        /// <summary>
        /// Descriptor instance used across the component to
        /// carry information across service domians.
        /// </summary>

        public BMXNet.Model.Context Context
        {
            get { return _context; }
            set { _context = value; }
        }
        private string _txString;
        /// <summary>
        /// String token passed around to let dependent parts
        /// of the VistA system know the state of the ASQ.  In
        /// general, this property should not be read from.
        /// </summary>
        public string TxString
        {
            get { return _txString; }
            set { _txString = value; }
        }

        private string _TxRecordIndicator;
        /// <summary>
        /// The VistA system uses numberic characters to indicate
        /// different things about the current intervention.  This
        /// instance variables caches that information for display on
        /// the GUI.
        /// </summary>
        public string TxRecordIndicator
        {
            get { return _TxRecordIndicator; }
            set { _TxRecordIndicator = value; }
        }

        public bool UpdateGestationalWeeks(int anInteger)
        {
            // The local value is set before the RPC and then reloaded from the server by
            // RefreshProfileData, so the server's value wins. When the child is out of ASQ range
            // the reload is skipped and the local value stays. The return value reflects only the
            // RPC reply.
            PatientsGenstationalAge = anInteger;
            string result = RemoteSession.TransmitRPC("VEN ASQ UPDATE GESTATIONAL AGE", Context.Patient.Ien + "|" + PatientsGenstationalAge, "VEN RPC");
            RefreshProfileData();
            return "OK".Equals(result);
        }

        public int PatientsGenstationalAge
        {
            get { return _patientsGenstationalAge; }
            set { _patientsGenstationalAge = value; }
        }

        private string _patientsMother = "";

        public string PatientsMother
        {
            get { return _patientsMother; }
            set { _patientsMother = value; }
        }

        private string _patientName = "";
        private string _dob = "";
        private string _gestage = "";
        private string _chart = "";
        private string _rel = "";
        private string _phone = "";
        private string _street = "";
        private string _city = "";
        private string _state = "";
        private string _zip = "";
        private string _asq = "";
        private string _month = "";
        private string _page = "";
        private string _next = "";
        private string _sex = "";
        private string _mom = "";

        /// <summary>
        /// This method poulates ths instance variables with the
        /// latest values from VistA.  It calls the remote
        /// method VEN ASQ GET DATA.  This method is automatically
        /// run during FetchResults and should not generally require
        /// client use.
        /// </summary>
        public bool RefreshProfileData()
        {
            try
            {
                // Data is loaded only for a patient within ASQ range. Otherwise IsValid becomes
                // false and the earlier field values stay.
                if (Context.HasPatient && IsWithinAsqRange)
                {
                    string result = RemoteSession.TransmitRPC("VEN ASQ GET DATA", Context.Patient.Ien, "VEN RPC"); // IEN from ^AUPNPAT

                    // The reply is '|'-delimited and needs at least 17 fields. Field 2 is not
                    // read. A shorter reply throws partway, leaving the fields assigned so far
                    // updated and IsValid false.
                    string[] fields = result.Split('|');
                    _patientName = fields[0].Trim();
                    _dob = fields[1].Trim();
                    _chart = fields[3].Trim();
                    _mom = fields[4].Trim();
                    _rel = fields[5].Trim();
                    _phone = fields[6].Trim();
                    _street = fields[7].Trim();
                    _city = fields[8].Trim();
                    _state = fields[9].Trim();
                    _zip = fields[10].Trim();
                    _asq = fields[11].Trim();
                    _month = fields[12].Trim();
                    _page = fields[13].Trim();
                    _next = fields[14].Trim();
                    int gestAgeInWeeks = 40;
                    // Unparseable weeks fall back to 40 while gestage keeps the raw text, so ""
                    // gives PatientsGenstationalAge 40 and an empty gestage on the printed form.
                    PatientsGenstationalAge = int.TryParse(fields[15].Trim(), out gestAgeInWeeks) ? gestAgeInWeeks : 40;
                    _gestage = fields[15].Trim();
                    _sex = fields[16].Trim();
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
        /// <summary>
        /// This method fills the 'InterventionFormFileName' property
        /// with the name of the PDF file as it is stored on the VistA
        /// server.
        /// </summary>
        public string LoadInterventionFormFileName()
        {
            // Must be called before AsqActivitiesPdfGenerator prints, which opens the template
            // named by this property.
            return InterventionFormFileName = RemoteSession.TransmitRPC("VEN ASQ GET INTERVENTION FORM", Context.Patient.Ien, "VEN RPC"); // IEN from ^AUPNPAT
        }

        /// <summary>
        /// This method establishes the pre-requisites for an instance
        /// of this component.  Specifically, this method should be called
        /// before any of the methods that habdle specific actions for
        /// this component.
        /// </summary>
        /// <param name="aContext">
        /// The Context instance which is to be used for
        /// the posterity for the life of the 'AsqProfile'
        /// instance.
        /// </param>
        /// <param name="aSession">
        /// RemoteSession instance to be used during the time
        /// that this instance lives in the instance.
        /// </param>
        public void CreateOn(BMXNet.Model.Context aContext, RemoteSession aSession)
        {
            RemoteSession = aSession;
            Context = aContext;
        }

        /// <summary>
        /// True if patient is within the range of 1 month &lt;= age &lt;= 66 months.
        /// </summary>
        public bool IsWithinAsqRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    var currentDate = DateTime.Now;
                    // Whole months of age, less one when the birth day of the month has not yet
                    // been reached. Born on the 15th and checked on the 10th of the next month
                    // gives 1 - 1 = 0, so the child is not yet in range. Dob must have a value.
                    int totalMonths = (currentDate.Year * 12 + currentDate.Month) - (Context.Patient.Dob.Value.Year * 12 + Context.Patient.Dob.Value.Month) - (Context.Patient.Dob.Value.Day > currentDate.Day ? 1 : 0);

                    // 1st month should be used as 1
                    return (totalMonths >= 1 && totalMonths <= 66);
                }
                return false;
            }
        }

        /// <summary>
        /// True if historical values are available age 1 months - 6 years
        /// </summary>
        public bool IsWithinHistAsqRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    var currentDate = DateTime.Now;
                    // Same month count as IsWithinAsqRange, with the upper bound widened from 66
                    // to 72 months.
                    int totalMonths = (currentDate.Year * 12 + currentDate.Month) - (Context.Patient.Dob.Value.Year * 12 + Context.Patient.Dob.Value.Month) - (Context.Patient.Dob.Value.Day > currentDate.Day ? 1 : 0);

                    // 1st month should be used as 1
                    return (totalMonths >= 1 && totalMonths <= 72);
                }
                return false;
            }
        }

        /// <summary>
        /// This resolves whether or not the patient has any historical visits
        /// greater than or equal to one year old.
        /// </summary>
        public bool HistoricalVisitInRange
        {
            get
            {
                if (Context.HasPatient)
                {
                    // Each read makes a server call. The reply is split on '\', so more than one
                    // element means it contained at least one separator.
                    string[] visits = RemoteSession.TransmitRPC(
                        "VEN ASQ GET VISITS",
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
        /// True if the Child is within range.  This is not tested
        /// by VistA, so you should perform necessary validation in
        /// this case.
        /// </summary>
        public bool PatientEligible
        {
            get { return IsWithinAsqRange; }
        }

        public bool FetchResults()
        {
            // Runs even if the refresh fails. IsValid records that outcome.
            RefreshProfileData();

            // Lookup is "patientIen|visitIen|1|FileMan date". A stub visit sends no visit IEN but
            // still sends its date. With no visit, both are empty.
            string lookupString = Context.Patient.Ien + "|" + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "") + "|1|" + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");

            ResultTable = RemoteSession.TableFromRPC("VEN ASQ START TX", lookupString, "VEN RPC");
            if (ResultTable == null)
            {
                TxString = "";
            }
            else
            {
                // TxString is the fourth '^' field of the raw reply.
                TxString = RemoteSession.RpcResult.Split('^')[3];
            }

            UpdateActiveRowIEN();
            int profileStatus;
            // ProfileStatus is the last character of the raw reply, and a non-digit leaves it at
            // 0. An empty reply throws here.
            int.TryParse(RemoteSession.RpcResult.Substring(RemoteSession.RpcResult.Length - 1, 1), out profileStatus);
            ProfileStatus = profileStatus;
            return ResultTable != null;
        }

        public bool StartTx()
        {
            string lookupString = string.Empty;
            // Unlike FetchResults, a stub visit sends no date either. Context.Visit must be set
            // here, since IsStub is read before any HasVisit check.
            if (Context.Visit.IsStub)
            {
                lookupString = Context.Patient.Ien + "||1|"; // No Visit string
            }
            else
            {
                lookupString = Context.Patient.Ien + "|" + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "") + "|1|" + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");
            }

            // Fills ScoreTable rather than ResultTable, and leaves ActiveRowIEN and
            // TxRecordIndicator untouched.
            ScoreTable = RemoteSession.TableFromRPC("VEN ASQ START TX", lookupString, "VEN RPC");
            if (ScoreTable == null)
            {
                TxString = "";
            }
            else
            {
                TxString = RemoteSession.RpcResult.Split('^')[3];
            }
            return ScoreTable != null;
        }

        public bool StartHistoricalTx(DataTable HistoricalScoreTable)
        {
            string lookupString = Context.Patient.Ien + "|" + (Context.HasVisit && !Context.Visit.IsStub ? Context.Visit.Ien : "") + "|1|" + (Context.HasVisit ? ToFileManString(Context.Visit.DateTime) : "");

            ScoreTable = HistoricalScoreTable;

            if (ScoreTable == null)
            {
                TxString = "";
            }
            else
            {
                // TxString comes from the last reply held by RemoteSession, so an earlier RPC must
                // have returned the transaction token.
                TxString = RemoteSession.RpcResult.Split('^')[3];
            }
            return ScoreTable != null;
        }

        /// <summary>
        /// Score rows are saved before the flush, so the flush acts on stored values. The flush
        /// payload is TxString~DUZ of the signed-in user. Any exception returns false.
        /// </summary>
        public bool CommitTx()
        {
            try
            {

                // Saving values in score table...
                RemoteSession.SaveChanges(ScoreTable);

                // After the changes have been saved, write out the results.  Likely, this will
                // operate only with ASQ results that were pre-collected and entered over a period of time.
                string result = RemoteSession.TransmitRPC(
                    "VEN ASQ FLUSH",
                    TxString + "~" + RemoteSession.User.Duz,
                    "VEN RPC");

                return "OK".Equals(result);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This function relates data from the current state of HistoricalScoreTable
        /// to the Vista.
        /// </summary>
        /// <returns>true if no errors occur</returns>
        public bool CommitHistoricalTx()
        {
            try
            {
                // An empty TxString returns false before anything is saved. A null one throws and
                // also returns false.
                if (TxString.Length == 0)
                {
                    return false;
                }
                RemoteSession.SaveChanges(ScoreTable);

                string result = RemoteSession.TransmitRPC(
                    "VEN ASQ FLUSH HX RESULTS",
                    TxString + "~" + RemoteSession.User.Duz,
                    "VEN RPC");
                return "OK".Equals(result);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool _isValid = false;
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        /// <summary>
        /// Empty parts keep their separators, so a blank address prints as ", ,  ".
        /// </summary>
        public string MailingAddress()
        {
            return Street + ", " + City + ", " + _state + " " + Zip;
        }
        public bool UsValid
        {
            get { return _isValid; }
        }
        public bool HasPatient
        {
            get { return Context.HasPatient; }
        }
        public string PatientName
        {
            get
            {
                if (!HasPatient)
                {
                    return "";
                }
                // Uses the cached PatientPPN display name, not the name loaded by
                // RefreshProfileData, so it can carry the preferred name.
                return Model.PatientPPN.Get(Context.Patient, RemoteSession).PatientName;
            }
        }
        public string Month
        {
            get { return _month; }
        }
        public string Sex
        {
            get { return _sex; }
        }
        public string Mom
        {
            get { return _mom; }
        }
        public string Dob
        {
            get { return _dob; }
        }
        public string gestage
        {
            get { return _gestage; }
        }
        public string Chart
        {
            get { return _chart; }
        }
        public string Rel
        {
            get { return _rel; }
        }
        public string Phone
        {
            get { return _phone; }
        }
        public string Street
        {
            get { return _street; }
        }
        public string City
        {
            get { return _city; }
        }
        public string Zip
        {
            get { return _zip; }
        }
        public string Asq
        {
            get { return _asq; }
        }
        public string Page
        {
            get { return _page; }
        }
        public string Next
        {
            get { return _next; }
        }
        public string ToFileManString(DateTime aDateTime)
        {
            // FileMan form is the year minus 1700 in three digits followed by MMdd, so year 2000
            // starts with "300". Midnight gives the date alone. Otherwise .HHmm is added, or
            // .HHmmss when seconds are nonzero. Milliseconds alone still count as a time and give
            // .0000.
            int fileManYear = aDateTime.Year - 1700;

            TimeSpan time = aDateTime.TimeOfDay;
            if (time.TotalSeconds == 0)
            {
                return fileManYear.ToString("000") + aDateTime.ToString(@"MMdd");
            }
            else
            {
                if (time.Seconds == 0)
                {
                    return fileManYear.ToString("000") + aDateTime.ToString(@"MMdd.HHmm");
                }
                else
                {
                    return fileManYear.ToString("000") + aDateTime.ToString(@"MMdd.HHmmss");
                }
            }
        }
    }
}
