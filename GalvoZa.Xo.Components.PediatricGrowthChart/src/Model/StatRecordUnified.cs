/*
 * Holds one row of reference values for a sex and an age in days, giving a mu, sigma and lambda
 * for each measure.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart.Model;

using System.Diagnostics;

/// <summary>
/// The debugger shows rows as [M] or [F] followed by the age in days.
/// </summary>
[DebuggerDisplay("[{(Sex == Sex.Male ? \"M\" : \"F\")}] {AgeDays}")]
public class StatRecordUnified {
	public int AgeDays;
	public double Weight_Mu;
	public double Weight_Sigma;
	public double Weight_Lambda;
	public double Length_Mu;
	public double Length_Sigma;
	public double Length_Lambda = 1.0;
	public double Head_Mu;
	public double Head_Sigma;
	public double Head_Lambda = 1.0;
	public double Bmi_Mu;
	public double Bmi_Sigma;
	public double Bmi_Lambda;
	public Sex Sex;
}
