namespace Pritelio.Mimelix.Views
{
    public struct AxisTick
    {
        public AxisTick(double value, AxisTickStyle style)
        {
            Value = value;
            Style = style;
        }

        public double Value { get; }
        public AxisTickStyle Style { get; }
    }

    public struct AxisTickIntervals
    {
        public AxisTickIntervals(double minor, double major)
        {
            Minor = minor;
            Major = major;
        }

        public double Minor { get; }
        public double Major { get; }
    }

    public struct AxisDataLimits
    {
        public AxisDataLimits(double minValue, double maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public double MinValue { get; }
        public double MaxValue { get; }
    }
}
