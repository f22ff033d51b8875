// Stand-in for the RPMS server's growth-chart RPCs (VEN WCM INIT GROWTH DATA and VEN WCM GET
// GROWTH DATA), answered from the patient's <measurement> elements in the site data file
// (height and head circumference in cm, weight in kg), in the units the charts read (lb, in).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GalvoZa.BMXNet.Server
{
	public partial class RpmsServer
	{
		partial void AddGrowthRpcs()
		{
			Rpcs["VEN WCM INIT GROWTH DATA"] = InitGrowthData;
			Rpcs["VEN WCM GET GROWTH DATA"] = GetGrowthData;
		}

		/// <summary>Whole calendar months plus the remaining days over the average month length, cut (not rounded) to one decimal.</summary>
		private static string MonthsBetween(DateTime from, DateTime to)
		{
			int whole = (to.Year - from.Year) * 12 + to.Month - from.Month;
			if (from.AddMonths(whole) > to)
				whole--;
			double months = Math.Floor((whole + (to - from.AddMonths(whole)).TotalDays / 30.4375) * 10) / 10;
			return months.ToString("0.0", CultureInfo.InvariantCulture);
		}

		private static string Format(double value, string format)
		{
			return double.IsNaN(value) ? "" : value.ToString(format, CultureInfo.InvariantCulture);
		}

		/// <summary>"patientIen|age in months today"; the age picks the charts.</summary>
		private string InitGrowthData(RpcCall call)
		{
			XElement patient = Patient(call.Args.Trim());
			if (patient == null)
				return "-1|Patient " + call.Args + " not found";
			return Text(patient, "ien") + "|" + MonthsBetween(Dob(patient), DateTime.Today);
		}

		/// <summary>
		/// One '|'-separated record per measurement, oldest first:
		/// date~age in months~weight lb~weight kg~height in~height cm~piece 6, where piece 6 is the
		/// head circumference in inches while the patient is under 24 months old (the head chart)
		/// and the BMI in kg/m^2 from then on (the BMI chart). "" when there are none.
		/// </summary>
		private string GetGrowthData(RpcCall call)
		{
			XElement patient = Patient(call.Args.Trim());
			if (patient == null)
				return "";
			DateTime dob = Dob(patient);
			bool headChart = DateTime.Today < dob.AddMonths(24);
			return string.Join("|", patient.Elements("measurement").OrderBy(When).Select(m =>
			{
				double kg = Number(m, "weight"), cm = Number(m, "height");
				double piece6 = headChart ? Number(m, "head") / 2.54 : kg / Math.Pow(cm / 100, 2);
				return string.Join("~", When(m).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					MonthsBetween(dob, When(m)), Format(kg / 0.45359237, "0.##"), Format(kg, "0.##"),
					Format(cm / 2.54, "0.##"), Format(cm, "0.#"), Format(piece6, headChart ? "0.##" : "0.0"));
			}));
		}
	}
}
