namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
	using System.Drawing;

	/// <summary>
	/// One plotted measurement. RawX holds the measurement caption and RawY the age caption; both
	/// appear only in the active point's box.
	/// </summary>
	public class ChartPoint
	{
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
