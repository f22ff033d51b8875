/*
 * Turns visit records into plotted points for four growth charts, each with a female and a male
 * factory that set a background image resource name and a title. Each GeneratePoints splits every
 * visit string with RpmsString.TildaPeices, reads the age in months from field 1, and maps each
 * measurement to canvas pixels with a fixed linear formula for that chart. Pound and inch values
 * are first converted to kilograms and centimetres through the base class helpers. Each point's
 * caption pair is built from the base label helpers and MonthYearString. An exception records the
 * failure on the base class and leaves the chart with no points.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
	using System;
	using System.Drawing;
	using System.Globalization;

	/// <summary>
	/// Weight and height from the same visit share one x position, so each parsed visit can add up
	/// to two points.
	/// </summary>
	internal class ChildHeightWeightChart : InteractiveChart
	{
		public static ChildHeightWeightChart NewFemale()
		{
			ChildHeightWeightChart aChart = new ChildHeightWeightChart();
			aChart.BackgroundImageFileName = "GirlsWL2to20Final.gif";
			aChart.Title = "Girls Height and Weight";
			return aChart;
		}

		public static ChildHeightWeightChart NewMale()
		{
			ChildHeightWeightChart aChart = new ChildHeightWeightChart();
			aChart.BackgroundImageFileName = "BoysWL2to20Final.gif";
			aChart.Title = "Boys Height and Weight";
			return aChart;
		}

		/// <summary>
		/// Points is replaced before parsing, so each call starts fresh. Records with fewer than
		/// six tilde fields are skipped. Weight is field 2 and height is field 4, and a value that
		/// does not parse as an invariant-culture number just adds no point for that measurement.
		/// An age that does not parse throws instead.
		/// </summary>
		public override void GeneratePoints(string[] rawVisitsData, string rawData)
		{
			this.Points = new System.Collections.Generic.List<ChartPoint>();
			try
			{
				foreach (string visitPeices in rawVisitsData)
				{
					string[] peices = RpmsString.TildaPeices(visitPeices);
					if (peices.Length < 6)
						continue;
					float visitAge = float.Parse(peices[1], CultureInfo.InvariantCulture);
					string visitWeightInLB = peices[2];
					string visitHeightInInches = peices[4];
					string visitHeadCircumferenceInInches = peices.Length > 6 ? peices[6] : "";

					// Example: a visit at 24 months gives x = 7 + 24 * 18.1 / 12 = 43.2.
					float canvasX = 7 + visitAge * 18.1f / 12f;

					{
						double visitWeightInKG;
						double visitWeightInLBValue = 0;
						if (double.TryParse(visitWeightInLB, NumberStyles.Float, CultureInfo.InvariantCulture, out visitWeightInLBValue))
						{
							visitWeightInKG = this.LbsToKgs(visitWeightInLBValue);

							// Example: 44.1 lbs is about 20.0 kg, so y = 554 - 20.0 * 3.43 ≈
							// 485.4; a larger weight gives a smaller y, which is higher on the
							// image.
							double canvasY = 554 - visitWeightInKG * 3.43f;

							ChartPoint aPoint = new ChartPoint();
							aPoint.Coordinate = new PointF(canvasX, (float) canvasY);
							aPoint.Label = "Weight";
							// The caption shows metric first, then imperial, e.g. "20.0 kg, 44.1
							// lbs".
							aPoint.RawX = KgLabel(visitWeightInKG) + ", " + LbsLabel(visitWeightInLBValue);
							aPoint.RawY = MonthYearString(visitAge);
							// Points at 22 months or younger stay in Points, but Paint does not
							// draw them and HitTest does not return them.
							aPoint.DisplayOnGraph = visitAge > 22;
							this.Points.Add(aPoint);
						}
					}

					{
						double visitHeightInCM;
						double visitHeightInInchesValue = 0;
						if (double.TryParse(visitHeightInInches, NumberStyles.Float, CultureInfo.InvariantCulture, out visitHeightInInchesValue))
						{
							visitHeightInCM = this.InchesToCms(visitHeightInInchesValue);

							// Example: 40 in is 101.6 cm, so y = 674 - 101.6 * 3.41 ≈ 327.5.
							double canvasY = 674 - visitHeightInCM * 3.41f;

							ChartPoint aPoint = new ChartPoint();
							aPoint.Coordinate = new PointF(canvasX, (float) canvasY);
							aPoint.Label = "Height";
							aPoint.RawX = CmLabel(visitHeightInCM) + ", " +
								InchLabel(visitHeightInInchesValue);
							aPoint.RawY = MonthYearString(visitAge);
							aPoint.DisplayOnGraph = visitAge > 22;

							this.Points.Add(aPoint);
						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure on any visit discards every point already added in this call, not just
				// the bad visit's.
				this.Failed(e);

				//Don't want to show points if they are bad
				this.Points = new System.Collections.Generic.List<ChartPoint>();
			}
		}
	}

	/// <summary>
	/// Unlike the other three charts, this GeneratePoints does not replace Points first, so
	/// repeated calls append to the existing list.
	/// </summary>
	internal class ChildBodyMassIndexChart : InteractiveChart
	{
		public static ChildBodyMassIndexChart NewFemale()
		{
			ChildBodyMassIndexChart aChart = new ChildBodyMassIndexChart();
			aChart.BackgroundImageFileName = "GirlsBMIfinal.gif";
			aChart.Title = "Body Mass Index (BMI) Girls";
			return aChart;
		}

		public static ChildBodyMassIndexChart NewMale()
		{
			ChildBodyMassIndexChart aChart = new ChildBodyMassIndexChart();
			aChart.BackgroundImageFileName = "BoysBMIfinal.gif";
			aChart.Title = "Body Mass Index (BMI) Boys";
			return aChart;
		}

		public override void GeneratePoints(string[] visitsInfo, string rawData)
		{
			try
			{
				foreach (string visitPeices in visitsInfo)
				{
					// Empty entries are skipped, but there is no field count check, so an entry
					// without an age throws and ends in the catch; a missing BMI field reads blank.
					if (visitPeices.Length == 0)
						continue;
					string[] peices = RpmsString.TildaPeices(visitPeices);
					float visitAge = float.Parse(peices[1], CultureInfo.InvariantCulture);
					string visitBMI = peices.Length > 6 ? peices[6] : "";

					// Example: 60 months gives x = -4.8 + 60 * 15.73 / 12 = 73.85.
					float canvasX = -4.8f + visitAge * 15.73f / 12f;

					float bmi = 0;
					if (float.TryParse(visitBMI, NumberStyles.Float, CultureInfo.InvariantCulture, out bmi))
					{
						// Example: a BMI of 16 gives y = 538 - 16 * 14.54 = 305.36.
						float canvasY = 538f - bmi * 14.54f;

						ChartPoint aPoint = new ChartPoint();
						aPoint.Coordinate = new PointF(canvasX, canvasY);
						aPoint.Label = "BMI";
						// The caption uses the field text as given, not the parsed value, so its
						// formatting follows the source record.
						aPoint.RawX = visitBMI + " kg/m^2";
						aPoint.RawY = MonthYearString(visitAge);
						this.Points.Add(aPoint);
					}
				}
			}
			catch (Exception e)
			{
				// Recording the failure makes WasSuccessful false; all points, including those
				// from earlier calls, are dropped.
				this.Failed(e);
				this.Points.Clear();
			}
		}
	}

	/// <summary>
	/// Head circumference is read from field 6, and x scales with the age in months directly rather
	/// than in years.
	/// </summary>
	internal class InfantHeadCircumferenceChart : InteractiveChart
	{
		public static InfantHeadCircumferenceChart NewFemale()
		{
			InfantHeadCircumferenceChart aChart = new InfantHeadCircumferenceChart();
			aChart.BackgroundImageFileName = "GirlsFOCfinal.gif";
			aChart.Title = "Head Circumference (FOC) Girls";
			return aChart;
		}

		public static InfantHeadCircumferenceChart NewMale()
		{
			InfantHeadCircumferenceChart aChart = new InfantHeadCircumferenceChart();
			aChart.BackgroundImageFileName = "BoysFOCfinal.gif";
			aChart.Title = "Head Circumference (FOC) Boys";
			return aChart;
		}

		public override void GeneratePoints(string[] visitsInfo, string rawData)
		{
			try
			{
				foreach (string visitPeices in visitsInfo)
				{
					string[] peices = RpmsString.TildaPeices(visitPeices);
					if (peices.Length < 6)
						continue;
					float visitAge = float.Parse(peices[1], CultureInfo.InvariantCulture);
					// Records with exactly six fields have no field 6, so the empty string fails
					// to parse and no point is made.
					string visitHeadCircumferenceInInches = (peices.Length > 6 ? peices[6] : "").Trim();

					double headCircumferenceInCM;
					double headCircumferenceInInchesValue = 0;
					double headCircumferenceInCMValueHolder = 0;
					if (double.TryParse(visitHeadCircumferenceInInches, NumberStyles.Float, CultureInfo.InvariantCulture, out headCircumferenceInInchesValue))
					{
						headCircumferenceInCMValueHolder = this.InchesToCms(headCircumferenceInInchesValue);
						// Example: 6 months gives x = 41 + 6 * 7.75 = 87.5.
						double canvasX = 41 + visitAge * 7.75f;

						headCircumferenceInCM = headCircumferenceInCMValueHolder;
						// Example: 17 in is 43.18 cm, so y = 825 - 43.18 * 14.79 ≈ 186.4.
						double canvasY = 825 - headCircumferenceInCM * 14.79f;

						ChartPoint aPoint = new ChartPoint();
						aPoint.Coordinate = new PointF((float) canvasX, (float) canvasY);
						aPoint.Label = "FOC";
						aPoint.RawX = CmLabel(headCircumferenceInCM) + ", " +
							InchLabel(headCircumferenceInInchesValue);
						aPoint.RawY = MonthYearString(visitAge);
						this.Points.Add(aPoint);
					}
				}
			}
			catch (Exception e)
			{
				this.Failed(e);
				this.Points.Clear();
			}
		}
	}

	/// <summary>
	/// Uses the same field layout and weight-and-height pair per visit as ChildHeightWeightChart,
	/// but with its own scale, and it leaves every point displayed.
	/// </summary>
	internal class ToddlerInfantHeightWeightChart : InteractiveChart
	{
		public static ToddlerInfantHeightWeightChart NewFemale()
		{
			ToddlerInfantHeightWeightChart aChart = new ToddlerInfantHeightWeightChart();
			aChart.BackgroundImageFileName = "GirlsWHfinal.gif";
			aChart.Title = "Girls Height and Weight";
			return aChart;
		}

		public static ToddlerInfantHeightWeightChart NewMale()
		{
			ToddlerInfantHeightWeightChart aChart = new ToddlerInfantHeightWeightChart();
			aChart.BackgroundImageFileName = "BoysWHfinal.gif";
			aChart.Title = "Boys Height and Weight";
			return aChart;
		}

		public override void GeneratePoints(string[] rawVisitsData, string rawData)
		{
			this.Points = new System.Collections.Generic.List<ChartPoint>();
			try
			{
				foreach (string visitPeices in rawVisitsData)
				{
					string[] peices = RpmsString.TildaPeices(visitPeices);
					if (peices.Length < 6)
						continue;
					float visitAge = float.Parse(peices[1], CultureInfo.InvariantCulture);
					string visitWeightInLB = peices[2];
					string visitHeightInInches = peices[4];
					string visitHeadCircumferenceInInches = peices.Length > 6 ? peices[6] : "";

					// Example: 12 months gives x = 44 + 12 * 8.95 = 151.4.
					float canvasX = 44 + visitAge * 8.95f;

					{
						double visitWeightInKG;
						double visitWeightInLBValue = 0;
						if (double.TryParse(visitWeightInLB, NumberStyles.Float, CultureInfo.InvariantCulture, out visitWeightInLBValue))
						{
							visitWeightInKG = this.LbsToKgs(visitWeightInLBValue);

							// Example: 22.05 lbs is about 10.0 kg, so y = 569 - 10.0 * 25.3725 ≈
							// 315.2.
							double canvasY = 569 - visitWeightInKG * (25.3725f);

							ChartPoint aPoint = new ChartPoint();
							aPoint.Coordinate = new PointF(canvasX, (float) canvasY);
							aPoint.Label = "Weight";
							aPoint.RawX = KgLabel(visitWeightInKG) + ", " + LbsLabel(visitWeightInLBValue);
							aPoint.RawY = MonthYearString(visitAge);
							this.Points.Add(aPoint);
						}
					}

					{
						double visitHeightInCM;
						double visitHeightInInchesValue = 0;
						if (double.TryParse(visitHeightInInches, NumberStyles.Float, CultureInfo.InvariantCulture, out visitHeightInInchesValue))
						{
							visitHeightInCM = this.InchesToCms(visitHeightInInchesValue);

							// Example: 30 in is 76.2 cm, so y = 544 - 76.2 * 5.06 ≈ 158.4.
							double canvasY = 544 - visitHeightInCM * (5.06f);

							ChartPoint aPoint = new ChartPoint();
							aPoint.Coordinate = new PointF(canvasX, (float) canvasY);
							aPoint.Label = "Height";
							aPoint.RawX = CmLabel(visitHeightInCM) + ", " + InchLabel(visitHeightInInchesValue);
							aPoint.RawY = MonthYearString(visitAge);

							this.Points.Add(aPoint);
						}
					}
				}
			}
			catch (Exception e)
			{
				// As in ChildHeightWeightChart, a failure drops all points made in this call and
				// sets WasSuccessful to false.
				this.Failed(e);

				//Don't want to show points if they are bad
				this.Points = new System.Collections.Generic.List<ChartPoint>();
			}
		}
	}
}
