/*
 * Tests the growth charts component, its chart classes, the PDF generator and the percentile
 * lookup. GrowthChartsTests signs in as PROV1 in its constructor against a temporary copy of the
 * site data and hosts the component in a shown form. Its tests change patients through the
 * framework and read the component's non-public fields by reflection to check tabs, labels and
 * points. Pump runs the message loop several times so that patient-change handling, chart building
 * and repainting finish before the assertions. GrowthPercentileTests swaps the percentile data
 * file beside the program for a generated zip of CSV tables and resets PercentileService's cached
 * static state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GalvoZa.BMXNet.Model;
using GalvoZa.BMXNet.Server;
using GalvoZa.BMXNet.WinForm;
using GalvoZa.Xo.Components.PediatricGrowthChart;
using GalvoZa.Xo.Components.PediatricGrowthChart.Charts;
using GalvoZa.Xo.Components.PediatricGrowthChart.Forms;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using GalvoZa.Xo.Components.PediatricGrowthChart.Pdf;
using GalvoZa.Xo.Components.PediatricGrowthChart.Percentile;
using PdfSharp.Pdf.IO;
using Xunit;

namespace WellChild.Tests
{
	// The growth charts module (008) on the stand-in server, with a copy of the site data file,
	// signed in as PROV1. The component is hosted in a shown form, as the desktop hosts it.
	public class GrowthChartsTests : IDisposable
	{
		readonly SiteCopy _site = new SiteCopy(Path.Combine(Path.GetTempPath(), "growth-site-" + Path.GetRandomFileName() + ".xml"));
		readonly WinFramework _framework;
		Form _form;

		public GrowthChartsTests()
		{
			RpmsServer.AutoSignIn = "PROV1;PROV1!";
			_framework = WinFramework.CreateWithNetworkBroker(true);
			// The sign-in must succeed, because every test relies on the framework's sessions and
			// patient searches.
			Assert.True(_framework.CreateLoginProcess().AttemptUserInputLogin("Login", 3, false, null));
		}

		public void Dispose()
		{
			// The form goes before the site copy, so the hosted component is gone before the
			// server's settings are restored.
			_form?.Dispose();
			_site.Dispose();
		}

		static object Field(object o, string name)
		{
			// Reads a non-public instance field by name; if the field is absent, GetField returns
			// null and the call throws.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static void Pump()
		{
			// Several DoEvents passes, since messages posted while one pass runs are only handled
			// by a later pass.
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		Patient Find(string hrn)
		{
			return _framework.FindPatients(hrn, 1).Single();
		}

		GrowthChartsComponent Show()
		{
			_form = new Form { Width = 700, Height = 800 };
			// The sessions are assigned before the component joins the shown form, which triggers
			// its loading.
			var component = new GrowthChartsComponent { Dock = DockStyle.Fill, LocalSession = _framework.LocalSession, RemoteSession = _framework.PrimaryRemoteSession };
			_form.Controls.Add(component);
			_form.Show();
			Pump();
			return component;
		}

		TabControl Select(GrowthChartsComponent component, string hrn)
		{
			// The component follows the framework's patient change, and Pump lets it rebuild its
			// tabs before chartTabs is read.
			_framework.ChangePatient(Find(hrn));
			Pump();
			return (TabControl)Field(component, "chartTabs");
		}

		static List<ChartPoint> Points(TabPage page)
		{
			// Each chart tab keeps its InteractiveChart in Tag.
			return ((InteractiveChart)page.Tag).Points;
		}

		[Theory]
		[InlineData("100101", "Girls Height and Weight", "Head Circumference (FOC) & Weight-for-Length Girls")]
		[InlineData("100103", "Girls Height and Weight", "Body Mass Index (BMI) Girls")]
		[InlineData("100104", "Boys Height and Weight", "Body Mass Index (BMI) Boys")]
		public void ChartsFollowThePatientsAgeWithPointsAndPercentiles(string hrn, string first, string second)
		{
			// The patient's sex and age pick the pair of charts: the 100101 girl gets head
			// circumference with weight-for-length, while the other two get BMI charts. Each tab
			// must show at least one point, and every shown point carries "Percentile: N%".
			var tabs = Select(Show(), hrn);
			Assert.Equal(new[] { first, second }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
			foreach (TabPage page in tabs.TabPages)
			{
				Assert.Contains(Points(page), p => p.DisplayOnGraph);
				Assert.All(Points(page).Where(p => p.DisplayOnGraph), p => Assert.Matches(@"^Percentile: \d+%$", p.Percentile));
			}
		}

		[Fact]
		public void PatientsOverTwentyOneOrWithoutMeasurementsGetNoCharts()
		{
			var component = Show();
			// Chart 100106 is over 21, so a status message appears and there are no tabs. Chart
			// 100105 has no measurements, so an availability message appears and printing is
			// disabled.
			var tabs = Select(component, "100106");
			Assert.Equal("Patient must be 21 years old or younger", ((Label)Field(component, "statusLabel")).Text);
			Assert.Empty(tabs.TabPages);
			Select(component, "100105");
			Assert.Equal("No data available to generate growth charts", ((Label)Field(component, "availabilityLabel")).Text);
			Assert.False(((Button)Field(component, "printChartsButton")).Enabled);
		}

		[Fact]
		public void TableViewListsEveryPointWithItsValueAndPercentile()
		{
			var component = Show();
			var tabs = Select(component, "100101");
			((RadioButton)Field(component, "showTable")).Checked = true;
			Pump();
			foreach (TabPage page in tabs.TabPages)
			{
				// Each tab's ListView has one row per chart point. The one non-empty cell after
				// the first column holds a value in cm or kg with a percentile in parentheses.
				var view = page.Controls.OfType<ListView>().Single();
				Assert.Equal(Points(page).Count, view.Items.Count);
				Assert.All(view.Items.Cast<ListViewItem>(), item =>
					Assert.Matches(@"\d (cm|kg).*\(\d+%\)", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Single(s => s.Text != "").Text));
			}
		}

		[Fact]
		public void HoverHighlightsTheDisplayedPointAndShowsItsText()
		{
			var component = Show();
			var tabs = Select(component, "100104");
			// The chart draws into a PictureBox two levels inside the tab, whose Tag is the same
			// InteractiveChart.
			var box = (PictureBox)tabs.TabPages[0].Controls[0].Controls[0];
			var chart = (InteractiveChart)box.Tag;
			var shown = chart.Points.Last(p => p.DisplayOnGraph);
			// Moving the mouse, through the protected OnMouseMove, to the last shown point's
			// coordinates makes that point active. StatusText then reads label, x label, y label
			// and, on the next line, the percentile.
			typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(box, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)shown.Coordinate.X, (int)shown.Coordinate.Y, 0) });
			Assert.Same(shown, chart.ActivePoint);
			Assert.Equal(shown.Label + " " + shown.LabelX + ",  " + shown.LabelY + "\n" + shown.Percentile, component.StatusText);
			// The 24-month visit is hidden on the 2-20 chart and cannot be hovered.
			var hidden = chart.Points.First(p => !p.DisplayOnGraph);
			// HitTest at a hidden point's own location returns null, so hidden points never become
			// active.
			Assert.Null(chart.HitTest(System.Drawing.Point.Round(hidden.Coordinate)));
		}

		[Fact]
		public void VitalsEventRefreshesTheChartsOfTheSubscribedPatient()
		{
			var component = Show();
			var tabs = Select(component, "100104");
			int before = Points(tabs.TabPages[0]).Count;
			var server = RpmsServer.Open(_site.Path);
			// Adds a measurement dated today for patient 1004 straight to the server data, then
			// raises the PCC.1004.MSR event. One record with height and weight adds two points to
			// the first tab.
			server.Patient("1004").Add(new XElement("measurement", new XAttribute("daysAgo", "0"), new XAttribute("height", "111"), new XAttribute("weight", "19")));
			_framework.LocalSession.EventServices.TriggerEvent("PCC.1004.MSR", "");
			Pump();
			Assert.Equal(before + 2, Points(tabs.TabPages[0]).Count);
			Select(component, "100101");
			// Changing patient drops the old patient's event subscription and subscribes to the
			// new patient's event.
			Assert.False(_framework.LocalSession.EventServices.IsSubscribed("PCC.1004.MSR"));
			Assert.True(_framework.LocalSession.EventServices.IsSubscribed("PCC.1001.MSR"));
		}

		PatientInfo Info(string hrn, float ageInMonths)
		{
			// AgeInMonths is set explicitly, so each test fixes the age the charts are built for.
			return new PatientInfo(Find(hrn), _framework.PrimaryRemoteSession) { AgeInMonths = ageInMonths };
		}

		[Fact]
		public void GeneratePointsSkipsShortRecordsAndHidesTheFirstTwoYearsOnTheTwoToTwentyChart()
		{
			var info = Info("100104", 60);
			var chart = new LengthWeight(info);
			chart.LoadBackgroundImage();
			// A six-piece record (no seventh piece) still gives its points; a five-piece one is skipped.
			chart.BuildChart(new[] { "2022-01-05~24~27.3~~34.3~~16.4", "2023-01-05~36~31.5~~37.6~", "2024-01-05~48~35~~40", "2025-01-05~60~40.6~~43.3~~15.2" }, info);
			Assert.True(chart.WasSuccessful);
			Assert.Equal(new[] { "Weight", "Height", "Weight", "Height", "Weight", "Height" }, chart.Points.Select(p => p.Label));
			Assert.Equal(new[] { false, false, true, true, true, true }, chart.Points.Select(p => p.DisplayOnGraph));
			Assert.Equal(ChartPointShape.Triangle, chart.Points[4].Shape);
			Assert.Equal("18.4 kg, 40.6 lbs", chart.Points[4].LabelX);
			Assert.Equal("5 yrs - Weight", chart.Points[4].LabelY);
			// Without its head circumference piece a visit keeps its weight-for-length point.
			var infant = Info("100101", 6);
			var head = new HeadCircumferenceAndWFL(infant);
			head.LoadBackgroundImage();
			// This six-piece record has an empty head circumference piece, so the chart gets only
			// one point.
			head.BuildChart(new[] { "2025-01-05~2~11~~22.4~" }, infant);
			Assert.Equal(new[] { "Weight-for-Length" }, head.Points.Select(p => p.Label));
		}

		[Fact]
		public void BadAgeLeavesTheChartWithoutPoints()
		{
			var info = Info("100101", 6);
			var chart = new HeadCircumferenceAndWFL(info);
			chart.LoadBackgroundImage();
			// The second record's age "x" does not parse, and the whole chart fails with no
			// points, even those of the valid first record.
			chart.BuildChart(new[] { "2025-01-05~2~11~~22.4~~15.2", "2025-03-05~x~13.9~~24.4~~15.9" }, info);
			Assert.False(chart.WasSuccessful);
			Assert.Empty(chart.Points);
		}

		[Fact]
		public void PrintWritesOnePdfPagePerChart()
		{
			var info = Info("100101", 6);
			var charts = new List<InteractiveChart> { new LengthWeight(info), new HeadCircumferenceAndWFL(info) };
			foreach (var chart in charts)
			{
				chart.LoadBackgroundImage();
				chart.BuildChart(new[] { "2025-01-05~2~11~~22.4~~15.2" }, info);
			}
			// Each of the two charts has one record, so the PDF must have one page per chart.
			var pdf = new PediatricGrowthChartPdfGenerator { Charts = charts, Patient = PatientPPN.Get(Find("100101"), _framework.PrimaryRemoteSession), User = _framework.LocalSession.User, PrintHrn = true };
			try
			{
				Assert.True(pdf.Print());
				Assert.Equal(2, PdfReader.Open(pdf.Outfile, PdfDocumentOpenMode.Import).PageCount);
			}
			finally
			{
				File.Delete(pdf.Outfile);
			}
			// With nothing to print the partial file is removed.
			var empty = new PediatricGrowthChartPdfGenerator { Patient = pdf.Patient, User = pdf.User };
			// With no charts, Print returns false and deletes the file it had started.
			Assert.False(empty.Print());
			Assert.False(File.Exists(empty.Outfile));
		}
	}

	// PercentileService reads VEN_StatData.sd beside the program once per process: these tests put
	// their own file there (and restore the shipped one), resetting the service around each.
	public class GrowthPercentileTests : IDisposable
	{
		/// <summary>
		/// PercentileService reads this file from the program's own directory.
		/// </summary>
		readonly string _path = Path.Combine(AppContext.BaseDirectory, PercentileProviderWHO.DATA_FILE_NAME);
		readonly byte[] _shipped;

		public GrowthPercentileTests()
		{
			// The shipped bytes are kept, or null when there is no file, so Dispose can write them
			// back.
			_shipped = File.Exists(_path) ? File.ReadAllBytes(_path) : null;
			Reset();
		}

		public void Dispose()
		{
			if (_shipped != null)
				File.WriteAllBytes(_path, _shipped);
			Reset();
		}

		static void Reset()
		{
			var service = typeof(PercentileService);
			// Clearing _initialized and _errorText makes the next lookup load the file again, so a
			// newly written file or a new culture takes effect.
			service.GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			service.GetField("_errorText", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static string Csv(string header, IEnumerable<string> rows)
		{
			// Each line, the last included, ends in CRLF.
			return header + "\r\n" + string.Concat(rows.Select(r => r + "\r\n"));
		}

		// Every table has L = 1 and S = 0.1, so M is the 50th percentile and 1.1 M the 84th.
		void WriteData(bool withCdc)
		{
			// Each LMS triple is L = 1, M = 10, S = 0.1, so the value is 10(1 + 0.1z). At day 100,
			// weight 10 gives z = 0 (50%), length 11 gives z = 1 (84%) and head circumference 9
			// gives z = -1 (16%).
			var lms = ",1,10,0.1";
			// The daily WHO table has sexes 1 and 2 with days 0 to 199. The weight-for-length
			// table runs from 45.0 to 50.0 in 0.1 steps with M = 3, so length 47 and weight 3 give
			// 50%, and length 44 lies below its first row.
			var entries = new Dictionary<string, string>
			{
				["WHOref_d.csv"] = Csv("sex,_agedays,_wei_l,_wei_m,_wei_s,_len_l,_len_m,_len_s,_headc_l,_headc_m,_headc_s,_bmi_l,_bmi_m,_bmi_s",
					Enumerable.Range(0, 2 * 200).Select(i => (i / 200 + 1) + "," + i % 200 + lms + lms + lms + lms)),
				["WHOref_d_wfl.csv"] = Csv("sex,_len,_wfl_l,_wfl_m,_wfl_s", Enumerable.Range(0, 2 * 51).Select(i => (i / 51 + 1) + "," + (45 + i % 51 * 0.1).ToString("0.0") + ",1,3,0.1")),
			};
			// The CDC tables cover 0.0 to 99.0 months with M = 20. At 1200 days (about 39 months),
			// weight 22 is 1.1 M, giving 84%. At 5000 days (about 164 months), the age is past
			// every table, so no percentile is available.
			if (withCdc)
				foreach (var name in new[] { "bmiagerev.csv", "hcageinf.csv", "lenageinf.csv", "statage.csv", "wtage.csv", "wtageinf.csv" })
					entries[name] = Csv("Sex,Agemos,L,M,S", Enumerable.Range(0, 2 * 100).Select(i => (i / 100 + 1) + "," + i % 100 + ".0,1,20,0.1"));
			// File.Create overwrites any file already at the path, and the entries are written as
			// ASCII text.
			using (var zip = new ZipArchive(File.Create(_path), ZipArchiveMode.Create))
				foreach (var entry in entries)
					using (var writer = new StreamWriter(zip.CreateEntry(entry.Key).Open(), Encoding.ASCII))
						writer.Write(entry.Value);
		}

		[Fact]
		public void PercentilesComeFromTheDataFileByAgeAndMeasure()
		{
			WriteData(true);
			Assert.Equal("Percentile: 50%", PercentileService.GetWeightText(Sex.Male, 100, 10));
			Assert.Equal("Percentile: 84%", PercentileService.GetLengthText(Sex.Female, 100, 11));
			Assert.Equal("Percentile: 16%", PercentileService.GetHeadCircText(Sex.Male, 100, 9));
			// From two years on the CDC tables answer, BMI included.
			Assert.Equal("Percentile: 84%", PercentileService.GetWeightText(Sex.Male, 1200, 22));
			// 800 days is past two years, so BMI is looked up; 700 days is not, so the BMI text is
			// a message instead.
			Assert.Equal("Percentile: 50%", PercentileService.GetBmiText(Sex.Female, 800, 20));
			Assert.Equal("BMI charts do not exist for patients younger than two years old.", PercentileService.GetBmiText(Sex.Female, 700, 20));
			Assert.Equal("Percentile: 50%", PercentileService.GetWeightForLengthText(Sex.Female, 47, 3));
			Assert.Equal("Percentile: 0%", PercentileService.GetWeightForLengthText(Sex.Female, 44, 3));
			// Unknown birth date (age -1) and ages past the table's end.
			Assert.Equal("Percentile: Not available", PercentileService.GetWeightText(Sex.Male, -1, 10));
			Assert.Equal("Percentile: Not available", PercentileService.GetWeightText(Sex.Male, 5000, 10));
			// The file reads the same where the decimal separator is a comma.
			var culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// A culture that writes decimals with a comma must read the file to the same
				// percentiles; Reset forces a reload under that culture.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				Reset();
				Assert.Equal("Percentile: 84%", PercentileService.GetLengthText(Sex.Female, 100, 11));
				Assert.Equal("Percentile: 84%", PercentileService.GetWeightText(Sex.Male, 1200, 22));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void BrokenOrMissingDataFileIsReportedInPlaceOfEveryPercentile()
		{
			// Without the CDC files, loading fails as a whole, so even a WHO-range weight lookup
			// reports the first missing file. With the data file deleted, a different message
			// reports that the data could not be found.
			WriteData(false);
			Assert.Equal("Percentiles not available: Could not locate CSV file with name 'bmiagerev.csv'", PercentileService.GetWeightText(Sex.Male, 100, 10));
			Reset();
			File.Delete(_path);
			Assert.StartsWith("Percentiles not available: Could not locate Well Child population statistics data at", PercentileService.GetLengthText(Sex.Male, 100, 10));
		}
	}
}
