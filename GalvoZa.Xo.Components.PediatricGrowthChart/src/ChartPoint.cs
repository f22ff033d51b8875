namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
	using System;
	using System.Drawing;
	using GalvoZa.Xo.Components.PediatricGrowthChart.Charts;

	/// <summary>
	/// One plotted measurement. LabelX holds the measurement caption and LabelY the age caption;
	/// both appear, with the percentile, in the active point's box.
	/// </summary>
	public class ChartPoint
	{
		/// <summary>
		/// Places the point on the scale, with x kept inside the scale and y inside the scale's
		/// range for that x.
		/// </summary>
		public ChartPoint(ChartScale scale, double x, double y)
		{
			x = scale.ClampX(x);
			var range = scale.MinMaxYRanges?.GetMinMaxFor(x);
			y = range == null ? scale.ClampY(y) : Math.Max(range.Item1, Math.Min(range.Item2, y));
			this._coordinate = scale.CoordinateForValues(x, y);
		}

		public string Age { get; set; }
		public string LabelX { get; set; }
		public string LabelY { get; set; }
		public string Percentile { get; set; }
		public ChartPointShape Shape { get; set; }

		/// <summary>
		/// The table cell; unless a chart sets it, LabelX with the percentile in parentheses.
		/// </summary>
		public string GridText
		{
			get { return this._gridText ?? (string.IsNullOrEmpty(this.Percentile) ? this.LabelX : this.LabelX + " (" + this.Percentile.Replace("Percentile: ", "") + ")"); }
			set { this._gridText = value; }
		}
		private string _gridText;

		public bool DisplayOnGraph
		{
			get { return this._displayOnGraph; }
			set { this._displayOnGraph = value; }
		}
		/// <summary>
		/// Defaults to true, so points are drawn unless a chart clears this.
		/// </summary>
		private bool _displayOnGraph = true;
		public string Label
		{
			get { return this._label; }
			set { this._label = value; }
		}
		private string _label;
		public PointF Coordinate
		{
			get { return this._coordinate; }
			set { this._coordinate = value; }
		}

		public string RawX
		{
			get { return this._rawX; }
			set { this._rawX = value; }
		}

		public string RawY
		{
			get { return this._rawY; }
			set { this._rawY = value; }
		}

		private PointF _coordinate;
		private string _rawX;
		private string _rawY;
	}
}
