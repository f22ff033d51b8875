using System.Drawing;


namespace GalvoZa.Xo.Components.PediatricGrowthChart.Charts
{
    /// <summary>
    ///     Each time a graph is built, one or more axes need to be defined per data instance.
    /// </summary>
    public class ChartScale
    {
        /// <summary>
        ///     The X interval is the amount of pixels this scale is based on.
        /// </summary>
        private readonly double _pixelsPerIntervalX;

        /// <summary>
        ///     The Y interval is the amount of pixels this scale is based on.
        /// </summary>
        private readonly double _pixelsPerIntervalY;

        /// <summary>
        ///     Constructor just builds all of the scales for visualization.
        /// </summary>
        public ChartScale(double minX, double minY, double maxX, double maxY, int originX,
            int originY, int terminusX, int terminusY, double intervalX = 1, double intervalY = 1)
        {
            // set the pixels per interval scale
            _pixelsPerIntervalX = (terminusX - originX) / (maxX - minX);
            // Screen Y grows downward, so originY is the larger value and originY - terminusY is
            // positive. Min and max must differ on each axis, or the ratio becomes infinite or
            // NaN.
            _pixelsPerIntervalY = (originY - terminusY) / (maxY - minY);
            IntervalX = intervalX;
            IntervalY = intervalY;
            MaxX = maxX;
            MaxY = maxY;
            MinX = minX;
            MinY = minY;
            Origin = new PointF(originX, originY);
            Terminus = new PointF(terminusX, terminusY);
        }

        public double IntervalX { get; }
        public double IntervalY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        public MinMaxRangeCalculator MinMaxYRanges { get; set; }
        public double MinX { get; }
        public double MinY { get; }
        public PointF Origin { get; }
        public PointF Terminus { get; }

        /// <summary>
        ///     Clamps an X value to the minimum and maximum X values defined in the scale.
        /// </summary>
        public double ClampX(double value)
        {
            if (value < MinX) return MinX;
            if (value > MaxX) return MaxX;
            return value;
        }

        /// <summary>
        ///     Clamps a Y value to the minimum and maximum Y values defined in the scale.
        /// </summary>
        public double ClampY(double value)
        {
            if (value < MinY) return MinY;
            if (value > MaxY) return MaxY;
            return value;
        }

        /// <summary>
        ///     Calculate the graph coordinates based on the input and output values.
        /// </summary>
        public PointF CoordinateForValues(double xValue, double yValue)
        {
            // Values are not clamped here; call ClampX/ClampY first to keep a point inside the
            // plot area. Example on the BMI scale, where X is 459 / 216 = 2.125 px per month:
            // (132, 24) gives X = 41 + 108 × 2.125 = 270.5.
            var xIntvlPos = (xValue - MinX) / IntervalX;
            var yIntvlPos = (yValue - MinY) / IntervalY;

            // Y is subtracted because values grow upward on screen. On the BMI scale, Y is 615 /
            // 26 ≈ 23.65 px per unit, so BMI 24 sits 13 units above the minimum and lands at 615 −
            // 13 × 23.65 ≈ 307.5.
            return new PointF(Origin.X + (float)(xIntvlPos * _pixelsPerIntervalX),
                Origin.Y - (float)(yIntvlPos * _pixelsPerIntervalY));
        }
    }
}
