/*
 * Maps chart values to image pixels for one sub-chart. The constructor turns the value range and
 * the two pixel corners into pixels per unit on each axis. CoordinateForValues applies those
 * factors, and the clamp methods pin a value to the range.
 */
using System.Drawing;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Charts
{
    internal class ChartScale
    {
        private readonly double _pixelsPerIntervalX;
        private readonly double _pixelsPerIntervalY;

        public ChartScale(double minX, double minY, double maxX, double maxY, int originX, int originY, int terminusX, int terminusY, double intervalX = 1.0, double intervalY = 1.0)
        {
            _pixelsPerIntervalX = (terminusX - originX) / (maxX - minX);
            // Y pixels grow downward, so the span is origin minus terminus and CoordinateForValues
            // subtracts from Origin.Y. With the BMI scale (24..240, 11..37, origin 41,615,
            // terminus 500,0), this gives 2.125 pixels per month and about 23.65 pixels per BMI
            // unit.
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

        public double ClampX(double value)
        {
            if (value < MinX) return MinX;
            if (value > MaxX) return MaxX;

            return value;
        }

        public double ClampY(double value)
        {
            if (value < MinY) return MinY;
            if (value > MaxY) return MaxY;

            return value;
        }

        public PointF CoordinateForValues(double xValue, double yValue)
        {
            var xOffset = (xValue - MinX) / IntervalX;
            var yOffset = (yValue - MinY) / IntervalY;

            // Example on the BMI scale: age 120 and BMI 18 give X = 41 + 96 * 2.125 = 245 and Y =
            // 615 - 7 * 23.65 ≈ 449.4.
            return new PointF(Origin.X + (float) (xOffset * _pixelsPerIntervalX), Origin.Y - (float) (yOffset * _pixelsPerIntervalY));
        }
    }
}
