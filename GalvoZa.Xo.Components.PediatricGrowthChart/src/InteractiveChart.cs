/*
 * Provides the shared base for the growth charts: it holds the background image, the generated
 * points, the active point and the failure state, and it draws them. The calls are meant to run in
 * order: LoadBackgroundImage copies an embedded GIF resource into a drawable bitmap, BuildChart
 * has the subclass generate points and stamps a legend onto that bitmap, and Paint or DrawnImage
 * then draws the points over it. HitTest maps a mouse position to a displayed point. Whatever
 * point a caller stores in ActivePoint is drawn highlighted, with a caption box. Subclasses build
 * captions with the unit, label and MonthYearString helpers and call Failed to record errors.
 */
namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.IO;
  using System.Reflection;
  using System.Drawing;
  using System.Drawing.Imaging;
  using GalvoZa.Xo.Components.PediatricGrowthChart.Charts;
  using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

  internal abstract class InteractiveChart
  {
    /// <summary>
    /// Ages up to this many months are written as months, and older ages as years and months.
    /// </summary>
    private int _maximumMonthCountToDisplayAsMonths = 36;
    protected InteractiveChart()
    {

    }

    public int MaximumMonthCountToDisplayAsMonths
    {
      get { return this._maximumMonthCountToDisplayAsMonths; }
      set { this._maximumMonthCountToDisplayAsMonths = value; }
    }

    /// <summary>
    /// Where the legend is drawn on the background, in its pixels.
    /// </summary>
    protected abstract Rectangle LegendRegion { get; set; }

    /// <summary>
    /// The plot boxes (one scale each) that share the background.
    /// </summary>
    protected abstract ChartScale[] SubCharts { get; set; }

    protected abstract void GeneratePoints(string[] visitsInfo, PatientInfo ptInfo);

    /// <summary>
    /// Legend text for a shape, or null for a shape the chart does not use.
    /// </summary>
    protected abstract string LabelForShape(ChartPointShape shape);

    /// <summary>
    /// LoadBackgroundImage must run first: the points are generated and the legend is drawn onto
    /// the background, one entry per shape the chart labels.
    /// </summary>
    internal void BuildChart(string[] visitData, PatientInfo ptInfo)
    {
      // Points are generated before the legend is drawn, but the legend depends only on
      // LabelForShape, not on the points.
      this.GeneratePoints(visitData, ptInfo);
      // The legend is drawn straight onto BackgroundImage, so LoadBackgroundImage must have run
      // first, and a second BuildChart stamps the legend again.
      using (Graphics graphics = Graphics.FromImage(this.BackgroundImage))
      using (Font font = new Font("Arial", 9))
      using (Pen pen = new Pen(Brushes.Black, 2))
      {
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        graphics.FillRectangle(Brushes.White, this.LegendRegion);
        graphics.DrawRectangle(Pens.Black, this.LegendRegion);
        float x = this.LegendRegion.X + 12;
        // Entries run left to right along the legend's vertical middle, starting 12 pixels inside
        // its left edge, with each label 8 pixels right of its shape's centre.
        float y = this.LegendRegion.Y + this.LegendRegion.Height / 2f;
        foreach (ChartPointShape shape in Enum.GetValues(typeof(ChartPointShape)))
        {
          string label = this.LabelForShape(shape);
          if (label == null)
            continue;
          this.DrawShape(graphics, pen, shape, x, y, 4);
          graphics.DrawString(label, font, Brushes.Black, x + 8, y - 7);
          // Example: a label 50 pixels wide moves the next shape 70 pixels right, which leaves
          // room for the shape and a gap.
          x += 20 + graphics.MeasureString(label, font).Width;
        }
      }
    }

    public string MonthYearString(double monthCount)
    {
      return this.MonthYearString((float) monthCount);
    }

    /// <summary>
    /// Example with the default limit of 36: 1.5 gives "1 mth" because only the whole part is
    /// tested; 18 gives "18 mths"; 40 gives "3 yrs, 4 mths"; 48 gives "4 yrs". The months form
    /// keeps fractions and uses the current culture's formatting.
    /// </summary>
    public string MonthYearString(float monthCount)
    {
      if (monthCount < 1)
        System.Console.WriteLine("Stop");
      if (monthCount <= this.MaximumMonthCountToDisplayAsMonths)
      {
        if ((int) monthCount == 1)
          return "1 mth";
        else
          return monthCount.ToString() + " mths";
      }
      else
      {
        int years = (int) (monthCount / 12);
        // The remainder counts whole months only, so 40.7 becomes 3 years and 4 months.
        int months = ((int) monthCount) - 12 * years;
        if (months == 0)
        {
          return years == 1 ? "1 yr" : years.ToString() + " yrs";
        }
        else
        {
          if (months == 1)
            return years.ToString() + " yrs, 1 mth";
          else
            return years.ToString() + " yrs, " + months.ToString() + " mths";
        }
      }
    }
    #region Table
    public DataTable Table
    {
      get { return this._table; }
      set { this._table = value; }
    }
    private DataTable _table = new DataTable();
    #endregion Table
    public double LbsToKgs(double lbs)
    {
      return lbs * .45359237;
    }
    public double InchesToCms(double inches)
    {
      return inches * 2.54;
    }
    public string CmLabel(double cm)
    {
      // The ".0" format always shows one decimal and drops a leading zero, so 12.34 gives "12.3"
      // and 0.5 gives ".5"; the current culture's decimal separator is used.
      return cm.ToString(".0") + " cm";
    }

    public string InchLabel(double inches)
    {
      return inches.ToString(".0") + " in";
    }

    public string KgLabel(double kg)
    {
      return kg.ToString(".0") + " kg";
    }

    public string LbsLabel(double pounds)
    {
      return pounds.ToString(".0") + " lbs";
    }

    /// <summary>
    /// Returns the first displayed point in list order whose centre lies strictly within 3 pixels
    /// on both axes, or null if none does.
    /// </summary>
    public ChartPoint HitTest(Point aPoint)
    {
      // Each axis is tested separately, so the hit area is a square around the centre, not a
      // circle.
      float range = 3;
      foreach (ChartPoint eachPoint in this.Points)
      {
        // Hidden points are skipped, so a click can never return a point with DisplayOnGraph off.
        if (eachPoint.DisplayOnGraph && Math.Abs(eachPoint.Coordinate.X - aPoint.X) < range &&
          Math.Abs(eachPoint.Coordinate.Y - aPoint.Y) < range)
          return eachPoint;
      }
      return null;
    }
    #region FailureReason
    public Exception FailureReason
    {
      get { return this._failureReason; }
      set { this._failureReason = value; }
    }
    private Exception _failureReason = null;
    #endregion FailureReason
    #region WasSuccessful
    public bool WasSuccessful
    {
      get { return this._wasSuccessful; }
      set { this._wasSuccessful = value; }
    }
    private bool _wasSuccessful = true;
    #endregion WasSuccessful
    /// <summary>
    /// No method of this class sets WasSuccessful back to true, so after one failure it stays false
    /// unless a caller resets it.
    /// </summary>
    public void Failed(Exception problem)
    {
      this.FailureReason = problem;
      this.WasSuccessful = false;
    }

    protected float ConvertHoriztontalTwipsToPixels(Image anImage, float twips)
    {
      // A twip is 1/1440 inch, so at 96 dpi 1440 twips come to 96 pixels.
      return anImage.HorizontalResolution * twips / 1440f;
    }

    protected float ConvertVerticalTwipsToPixels(Image anImage, float twips)
    {
      return anImage.VerticalResolution * twips / 1440f;
    }
    #region Title
    public string Title
    {
      get { return this._title; }
      set { this._title = value; }
    }
    private string _title = null;
    #endregion Title
    #region PatientName
    public string PatientName
    {
      get { return this._patientName; }
      set { this._patientName = value; }
    }
    private string _patientName = null;
    #endregion PatientName
    #region PatientAgeInMonths
    public float PatientAgeInMonths
    {
      get { return this._patientAgeInMonths; }
      set { this._patientAgeInMonths = value; }
    }
    private float _patientAgeInMonths = -1;
    #endregion PatientAgeInMonths

    #region IsPatientMaleOrFemale
    public bool IsPatientMaleOrFemale
    {
      get { return this._isPatientMaleOrFemale; }
      set { this._isPatientMaleOrFemale = value; }
    }
    private bool _isPatientMaleOrFemale = false;
    #endregion IsPatientMaleOrFemale
    #region BackgroundImageFileName
    public string BackgroundImageFileName
    {
      get { return this._backgroundImageFileName; }
      set { this._backgroundImageFileName = value; }
    }
    private string _backgroundImageFileName = null;
    #endregion BackgroundImageFileName
    #region BackgroundImage
    public Image BackgroundImage
    {
      get { return this._backgroundImage; }
      set { this._backgroundImage = value; }
    }
    private Image _backgroundImage = null;
    #endregion BackgroundImage
    #region Points
    public List<ChartPoint> Points
    {
      get { return this._points; }
      set { this._points = value; }
    }
    private List<ChartPoint> _points = new List<ChartPoint>();
    #endregion Points
    #region ActivePoint
    public ChartPoint ActivePoint
    {
      get { return this._activePoint; }
      set { this._activePoint = value; }
    }
    private ChartPoint _activePoint = null;
    #endregion ActivePoint

    #region Paint Related Methods
    /// <summary>
    /// Displayed points other than the active one are drawn first with a 2-pixel outline. The
    /// active point comes last, so its ring and caption box sit on top of the others, and it is
    /// drawn whether or not DisplayOnGraph is set.
    /// </summary>
    internal void Paint(Graphics graphics)
    {
      Pen circlePen = new Pen(Brushes.Black, 2);
      foreach (ChartPoint eachPoint in this.Points)
      {
        if (eachPoint.DisplayOnGraph)
        {
          if (this.ActivePoint != eachPoint)
          {
            this.DrawShape(graphics, circlePen, eachPoint.Shape, eachPoint.Coordinate.X, eachPoint.Coordinate.Y, 3);
          }
        }
      }
      if (this.ActivePoint != null)
      {
        Font userPixelFont = new Font("Arial", 10);
        float oldPenWidth = circlePen.Width;
        // The 13-pixel blue outline around radius 3 forms a thick ring around the black dot of
        // radius 4.
        circlePen.Width = 13;
        circlePen.Color = Color.Blue;
        this.FillCircle(graphics, Brushes.Black, this.ActivePoint.Coordinate.X, this.ActivePoint.Coordinate.Y, 4);
        this.DrawShape(graphics, circlePen, this.ActivePoint.Shape, this.ActivePoint.Coordinate.X, this.ActivePoint.Coordinate.Y, 3);
        circlePen.Width = oldPenWidth;

        Pen tinyWhitePen = new Pen(Brushes.White, 1);

        circlePen.Width = 4;
        // The caption box is 183 by 62 pixels, placed 25 left of and 92 above the point, with the
        // age line above the measurement line and the percentile below.
        graphics.DrawRectangle(circlePen, this.ActivePoint.Coordinate.X - 25, this.ActivePoint.Coordinate.Y - 92, 183, 62);
        graphics.FillRectangle(Brushes.White, this.ActivePoint.Coordinate.X - 25, this.ActivePoint.Coordinate.Y - 92, 183, 62);
        graphics.DrawString(this.ActivePoint.LabelX, userPixelFont, Brushes.Blue, this.ActivePoint.Coordinate.X - 15, this.ActivePoint.Coordinate.Y - 69);
        graphics.DrawString(this.ActivePoint.LabelY, userPixelFont, Brushes.Blue, this.ActivePoint.Coordinate.X - 15, this.ActivePoint.Coordinate.Y - 87);
        graphics.DrawString(this.ActivePoint.Percentile, userPixelFont, Brushes.Blue, this.ActivePoint.Coordinate.X - 15, this.ActivePoint.Coordinate.Y - 51);
        tinyWhitePen.Dispose();
        userPixelFont.Dispose();
      }
      circlePen.Dispose();
    }

    protected void DrawCircle(Graphics aGraphics, Pen aPen, float xCenter, float yCenter, float radius)
    {
      aGraphics.DrawEllipse(aPen, xCenter - radius, yCenter - radius, radius * 2, radius * 2);
    }

    /// <summary>
    /// A circle, or a triangle of the same size pointing up.
    /// </summary>
    protected void DrawShape(Graphics aGraphics, Pen aPen, ChartPointShape shape, float xCenter, float yCenter, float radius)
    {
      // Example: centre (10,10) with radius 3 gives vertices (10,6), (14,13) and (6,13), which
      // reach one pixel past the circle of that radius at the top and sides.
      if (shape == ChartPointShape.Triangle)
        aGraphics.DrawPolygon(aPen, new[] { new PointF(xCenter, yCenter - radius - 1), new PointF(xCenter + radius + 1, yCenter + radius), new PointF(xCenter - radius - 1, yCenter + radius) });
      else
        this.DrawCircle(aGraphics, aPen, xCenter, yCenter, radius);
    }

    protected void FillCircle(Graphics aGraphics, Brush aBrush, float xCenter, float yCenter, float radius)
    {
      aGraphics.FillEllipse(aBrush, xCenter - radius, yCenter - radius, radius * 2, radius * 2);
    }

    internal void LoadBackgroundImage()
    {
      this.BackgroundImage = this.LoadGifImage(this.BackgroundImageFileName);
    }

    protected Image LoadGifImage(string aFileName)
    {
      // The resource name is a fixed namespace prefix plus the file name, looked up in the
      // assembly of the concrete chart type, so the GIF must be embedded there under that name.
      Stream imageStream = Assembly.GetAssembly(this.GetType())
                  .GetManifestResourceStream("GalvoZa.Xo.Components.PediatricGrowthChart.Images." + aFileName);

      Image anImage = Image.FromStream(imageStream);

      // The image is copied into a 32bpp bitmap so the result no longer depends on the stream,
      // which stays open until the copy is drawn, and so Graphics.FromImage can draw on it, which
      // GDI+ refuses for indexed GIF formats. (Mono's PictureBox leaves a 24bpp image blank on its
      // first paint.)
      Bitmap bitmap = new Bitmap(anImage.Width, anImage.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
      Graphics g = Graphics.FromImage(bitmap);
      g.DrawImage(anImage, 0, 0);
      g.Dispose();
      anImage.Dispose();
      imageStream.Close();

      return bitmap;
    }

    /// <summary>
    /// Returns a new 24bpp bitmap holding the background, with the legend if BuildChart has run,
    /// and the current points; BackgroundImage itself is left unchanged, and the caller owns the
    /// result.
    /// </summary>
    internal Image DrawnImage()
    {
      Bitmap b =
        new Bitmap(
        this.BackgroundImage.Width,
        this.BackgroundImage.Height,
        PixelFormat.Format24bppRgb);

      using (Graphics graphics = Graphics.FromImage(b))
      {
        graphics.DrawImage(this.BackgroundImage, 0, 0);
        // Paint draws on the copy, so a change of ActivePoint can be shown by calling this again
        // without reloading the background.
        this.Paint(graphics);
      }
      return b;
    }
    #endregion Paint Related Methods
  }
}
