namespace GalvoZa.Xo.Components.PediatricGrowthChart
{
	/// <summary>
	/// The symbol a point is drawn with; Circle is the default.
	/// </summary>
	public enum ChartPointShape
	{
		Circle = 0,
		Triangle
	}
}
