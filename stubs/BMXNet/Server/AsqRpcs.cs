// Stand-in for the RPMS server's ASQ remote procedures (the VEN ASQ calls of the ASQ module),
// answered from the site data file: the patients, their visits and <asq> records, and the
// questionnaire intervals with the cutoffs of new screenings under <asqForms>.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GalvoZa.BMXNet.Server
{
	public partial class RpmsServer
	{
		public const string AsqTable = "VEN ASQ START TX";

		/// <summary>Record attribute of each domain, in the table's column order.</summary>
		private static readonly string[][] AsqDomains =
		{
			new[] { "COMMUNICATION", "communication" },
			new[] { "GROSS MOTOR", "grossMotor" },
			new[] { "PROBLEM SOLVING", "problemSolving" },
			new[] { "FINE MOTOR", "fineMotor" },
			new[] { "SOCIAL", "social" },
		};

		partial void AddAsqRpcs()
		{
			Rpcs["VEN ASQ GET DATA"] = AsqGetData;
			Rpcs["VEN ASQ UPDATE GESTATIONAL AGE"] = AsqUpdateGestationalAge;
			Rpcs["VEN ASQ GET INTERVENTION FORM"] = AsqInterventionForm;
			Rpcs["VEN ASQ GET VISITS"] = AsqVisits;
			Rpcs["VEN ASQ FLUSH"] = AsqFlush;
			Rpcs["VEN ASQ FLUSH HX RESULTS"] = AsqFlush;
			Tables[AsqTable] = AsqStartTx;
			Savers[AsqTable] = AsqSave;
		}

		private IEnumerable<XElement> AsqForms { get { return Section("asqForms").Elements("asqForm").OrderBy(f => Int(f, "months")); } }

		private IEnumerable<XElement> AsqRecords { get { return Patients.SelectMany(p => p.Elements("asq")); } }

		/// <summary>Whole months of age on a day, less one before the day of the month of birth.</summary>
		private static int AgeInMonths(XElement patient, DateTime day)
		{
			DateTime dob = Dob(patient);
			return (day.Year * 12 + day.Month) - (dob.Year * 12 + dob.Month) - (dob.Day > day.Day ? 1 : 0);
		}

		/// <summary>The questionnaire for an age: the last interval not past it (the first below it); null outside 1-66 months.</summary>
		private XElement AsqFormFor(int months)
		{
			if (months < 1 || months > 66)
				return null;
			return AsqForms.LastOrDefault(f => Int(f, "months") <= months) ?? AsqForms.FirstOrDefault();
		}

		private static string QuestionnaireName(XElement form)
		{
			return Text(form, "months") + " Month Questionnaire.pdf";
		}

		/// <summary>
		/// name|DOB|age in months|chart|mother|relationship|phone|street|city|state|zip|template|
		/// months|page|next valid test time|gestational weeks|sex
		/// </summary>
		private string AsqGetData(RpcCall call)
		{
			XElement p = Patient(call.Args.Trim());
			if (p == null)
				return "-1^Patient " + call.Args + " not found";
			int months = AgeInMonths(p, DateTime.Today);
			XElement form = AsqFormFor(months);
			if (form == null)
				return "-1^Patient is not 1 to 66 months old";
			XElement next = AsqForms.FirstOrDefault(f => Int(f, "months") > Int(form, "months"));
			return string.Join("|", new[]
			{
				Text(p, "name"), Dob(p).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), months.ToString(CultureInfo.InvariantCulture),
				Text(p, "hrn"), Text(p, "mother"), Text(p, "relationship"), Text(p, "phone"),
				Text(p, "street"), Text(p, "city"), Text(p, "state"), Text(p, "zip"),
				QuestionnaireName(form), Text(form, "months"), "1",
				next == null ? "" : Dob(p).AddMonths(Int(next, "months")).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
				Text(p, "gestationalWeeks"), Text(p, "sex"),
			});
		}

		/// <summary>"patientIen|weeks": stores the weeks on the patient.</summary>
		private string AsqUpdateGestationalAge(RpcCall call)
		{
			string[] pieces = call.Args.Split('|');
			XElement p = Patient(pieces[0].Trim());
			int weeks;
			if (p == null || pieces.Length < 2 || !int.TryParse(pieces[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out weeks))
				return "-1^Invalid patient or gestational age: " + call.Args;
			p.SetAttributeValue("gestationalWeeks", weeks.ToString(CultureInfo.InvariantCulture));
			Save();
			return "OK";
		}

		/// <summary>The activities form of the patient's current questionnaire; "" out of range.</summary>
		private string AsqInterventionForm(RpcCall call)
		{
			XElement p = Patient(call.Args.Trim());
			XElement form = p == null ? null : AsqFormFor(AgeInMonths(p, DateTime.Today));
			return form == null ? "" : Text(form, "months") + " Month Activities.pdf";
		}

		/// <summary>Visits before today, newest first, each "visitIen^FileMan date^date text\".</summary>
		private string AsqVisits(RpcCall call)
		{
			return string.Concat(Visits(call.Args.Trim(), int.MaxValue)
				.Where(v => !v.IsStub && v.DateTime < DateTime.Today)
				.Select(v => v.Ien + "^" + FileManDate(v.DateTime) + "^" + v.DateTime.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture) + "\\"));
		}

		private DataRow AsqRow(DataTable table, string ien, string visitIen, DateTime date, string months, XElement record)
		{
			XElement form = AsqForms.FirstOrDefault(f => Text(f, "months") == months);
			DataRow row = table.NewRow();
			row["BMXIEN"] = ien;
			row["VISIT IEN"] = visitIen;
			row["ASQ TEST DATE"] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			row["ASQ FORM (MOS)"] = months;
			foreach (string[] d in AsqDomains)
			{
				row[d[0]] = record == null ? "" : Text(record, d[1]);
				string cutoff = record != null && record.Attribute(d[1] + "Cutoff") != null ? Text(record, d[1] + "Cutoff") : form == null ? "" : Text(form, d[1]);
				row[d[0] + " CUTOFF"] = "(" + cutoff + ")";
			}
			table.Rows.Add(row);
			return row;
		}

		/// <summary>
		/// "patientIen|visitIen|1|FileMan date": the patient's ASQ records, plus a new row for the
		/// visit (VISIT IEN 0 for a visit not yet made, dated today when no date is sent) when it
		/// has none and the child was 1-66 months old then. The reply text is
		/// "rows^patient^visit^token^status", the token "visit~record~active row~row type":
		/// 1004 the visit's record is active, 1003/1002 a new row with/without earlier records,
		/// 1001/0 no active row with/without records; status 4 update, 3/2 new, 1/0 none.
		/// </summary>
		private DataTable AsqStartTx(RpcCall call)
		{
			string[] pieces = (call.Args + "|||").Split('|');
			XElement p = Patient(pieces[0].Trim());
			if (p == null)
			{
				call.Result = "-1^Patient " + pieces[0] + " not found";
				return null;
			}
			string visitIen = pieces[1].Trim();
			XElement visit = p.Elements("visit").FirstOrDefault(v => visitIen.Length > 0 && Text(v, "ien") == visitIen);
			DateTime date = visit != null ? When(visit) : (ParseFileManDate(pieces[3]) ?? DateTime.Today);

			DataTable table = NewTable(AsqTable, "BMXIEN", "VISIT IEN", "ASQ TEST DATE", "ASQ FORM (MOS)",
				"COMMUNICATION", "COMMUNICATION CUTOFF", "GROSS MOTOR", "GROSS MOTOR CUTOFF", "PROBLEM SOLVING", "PROBLEM SOLVING CUTOFF",
				"FINE MOTOR", "FINE MOTOR CUTOFF", "SOCIAL", "SOCIAL CUTOFF");
			List<XElement> records = p.Elements("asq").ToList();
			foreach (XElement r in records)
				AsqRow(table, Text(r, "ien"), Text(r, "visit"), When(r), Text(r, "form"), r);

			XElement current = records.FirstOrDefault(r => visitIen.Length > 0 && Text(r, "visit") == visitIen);
			XElement form = AsqFormFor(AgeInMonths(p, date));
			string record = "", active = "", type, status;
			if (current != null)
			{
				record = active = Text(current, "ien");
				type = "1004";
				status = "4";
			}
			else if (form != null)
			{
				active = NextIen(AsqRecords);
				AsqRow(table, active, visitIen.Length > 0 ? visitIen : "0", date, Text(form, "months"), null);
				type = records.Count > 0 ? "1003" : "1002";
				status = records.Count > 0 ? "3" : "2";
			}
			else
			{
				type = records.Count > 0 ? "1001" : "0";
				status = records.Count > 0 ? "1" : "0";
			}
			table.AcceptChanges();
			call.Result = table.Rows.Count + "^" + pieces[0].Trim() + "^" + visitIen + "^" + visitIen + "~" + record + "~" + active + "~" + type + "^" + status;
			return table;
		}

		/// <summary>
		/// Writes the changed score rows into the patient's <asq> records (made for a new BMXIEN,
		/// under the patient of its VISIT IEN); "@" clears a value.
		/// </summary>
		private bool AsqSave(DataTable table, RpmsUser user)
		{
			foreach (DataRow row in table.GetChanges().Rows)
			{
				if (row.RowState == DataRowState.Deleted)
					continue;
				string ien = row["BMXIEN"].ToString().Trim();
				string visitIen = row["VISIT IEN"].ToString().Trim();
				XElement record = AsqRecords.FirstOrDefault(r => Text(r, "ien") == ien);
				if (record == null)
				{
					XElement patient = Patients.FirstOrDefault(p => p.Elements("visit").Any(v => Text(v, "ien") == visitIen));
					if (patient == null || ien.Length == 0)
						return false;
					record = new XElement("asq", new XAttribute("ien", ien));
					patient.Add(record);
				}
				record.SetAttributeValue("visit", visitIen);
				string date = row["ASQ TEST DATE"].ToString().Trim();
				DateTime when;
				if (DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out when) || DateTime.TryParse(date, out when))
					SetWhen(record, when.Date);
				string[][] columns = AsqDomains.Concat(AsqDomains.Select(d => new[] { d[0] + " CUTOFF", d[1] + "Cutoff" })).Concat(new[] { new[] { "ASQ FORM (MOS)", "form" } }).ToArray();
				foreach (string[] c in columns)
				{
					string value = row[c[0]].ToString().Trim().Replace("(", "").Replace(")", "");
					record.SetAttributeValue(c[1], value == "@" || value.Length == 0 ? null : value);
				}
			}
			return true;
		}

		/// <summary>
		/// "token~DUZ": files the active row's record (token piece 2) for the user; a record left
		/// without any score is removed. "OK", or an error when the record was never saved.
		/// </summary>
		private string AsqFlush(RpcCall call)
		{
			string[] pieces = call.Args.Split('~');
			string ien = pieces.Length > 2 ? pieces[2].Trim() : "";
			XElement record = AsqRecords.FirstOrDefault(r => ien.Length > 0 && Text(r, "ien") == ien);
			if (record == null)
				return "-1^No ASQ record " + ien;
			if (AsqDomains.All(d => record.Attribute(d[1]) == null))
				record.Remove();
			else
				record.SetAttributeValue("duz", pieces[pieces.Length - 1].Trim());
			Save();
			return "OK";
		}
	}
}
