namespace GalvoZa.Xo.Components.PediatricGrowthChart.Model;

/// <summary>
/// Patient sex as the percentile tables code it: 1 is male and 2 is female.
/// </summary>
public enum Sex {
	Male = 1,
	Female = 2
}
