/*
 * Draws a horizontal ruler whose ticks come from an AxisTickCalculator run over Minimum and
 * Maximum after they pass through the value transformer. Major ticks carry labels, and an optional
 * cursor value is drawn as a major tick with a boxed label. Tick geometry is built in unit space,
 * with x and y from 0 to 1, and one shared ScaleTransform, updated in ArrangeOverride, stretches
 * it to the control's size. Changes to the limits, the transformer or the size rebuild the ticks
 * before redrawing. Cursor, cursor-brush and decimal-place changes only redraw.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pritelio.Mimelix.Views
{
    public class Ruler : DrawingFrameworkElement
    {
        private static readonly ITransformRulerValues IdentityRuler = new OneToOneRulerValueTransformer();
        /// <summary>
        /// Tick lengths are fractions of the control's height measured up from the bottom edge:
        /// major ticks span the full height and minor ticks the lowest 22.5%.
        /// </summary>
        private const double MajorTickWidth = 1;
        private const double MinorTickWidth = 0.225;
        /// <summary>
        /// Set only from the CursorValueDecimalPlaces change callback. If that property never moves
        /// from its default of 0, this stays null and double.ToString falls back to the general
        /// format.
        /// </summary>
        private string _cursorValueFormat;
        /// <summary>
        /// The region of the last label drawn in the current pass. It is used to skip labels that
        /// would overlap it.
        /// </summary>
        private Rect _lastLabelPosition;
        /// <summary>
        /// Null until RecalculateScale first runs. Draw paints only the background while it is
        /// null.
        /// </summary>
        private AxisTickCalculator _tickCalculator;
        private string _tickValueFormat;
        /// <summary>
        /// Starts with an X scale of 0 until the first arrange sets the real width and height.
        /// </summary>
        private readonly ScaleTransform _scaleToControl = new ScaleTransform(0, 1);

        public static readonly DependencyProperty ValueTransformerProperty =
            DependencyProperty.Register(
            "ValueTransformer", 
            typeof(ITransformRulerValues), 
            typeof(Ruler), 
            new UIPropertyMetadata(IdentityRuler, ValueTransformerChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
            "Minimum", 
            typeof(double), 
            typeof(Ruler), 
            new UIPropertyMetadata(0.0, RulerLimitsChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
            "Maximum", 
            typeof(double), 
            typeof(Ruler), 
            new UIPropertyMetadata(1.0, RulerLimitsChanged));

        /// <summary>
        /// Has no change callback. A null value falls back to the inherited text foreground when
        /// drawing.
        /// </summary>
        public static readonly DependencyProperty TickBrushProperty =
            DependencyProperty.Register(
            "TickBrush", 
            typeof(Brush), 
            typeof(Ruler), 
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty CursorBrushProperty =
            DependencyProperty.Register(
            "CursorBrush", 
            typeof(Brush), 
            typeof(Ruler), 
            new UIPropertyMetadata(null, CursorBrushChanged));

        /// <summary>
        /// Null means no cursor is drawn.
        /// </summary>
        public static readonly DependencyProperty CursorValueProperty =
            DependencyProperty.Register(
            "CursorValue", 
            typeof(double?), 
            typeof(Ruler), 
            new UIPropertyMetadata(null, CursorValueChanged));

        public static readonly DependencyProperty CursorValueDecimalPlacesProperty =
            DependencyProperty.Register(
            "CursorValueDecimalPlaces", 
            typeof(int), 
            typeof(Ruler), 
            new UIPropertyMetadata(0, CursorValueDecimalPlacesChanged));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register(
            "Background",
            typeof (Brush),
            typeof (Ruler),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The spacing values set here are placeholders that RecalculateScale replaces. Assigning a
        /// new transformer instance differs by reference from the IdentityRuler default, so the
        /// change callback fires and builds the tick calculator during construction.
        /// </summary>
        public Ruler()
        {
            MinorTickSpacing = 0.1;
            MajorTickSpacing = 0.5;
            ValueTransformer = new OneToOneRulerValueTransformer();
            SizeChanged += RulerSizeChanged;
            // Clipping hides tick labels that run past the edges, since only the cursor label is
            // moved back inside.
            ClipToBounds = true;
        }

        private double MinorTickSpacing { get; set; }

        private double MajorTickSpacing { get; set; }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public ITransformRulerValues ValueTransformer
        {
            get { return (ITransformRulerValues)GetValue(ValueTransformerProperty); }
            set { SetValue(ValueTransformerProperty, value); }
        }

        public Brush TickBrush
        {
            get { return (Brush)GetValue(TickBrushProperty); }
            set { SetValue(TickBrushProperty, value); }
        }

        public Brush CursorBrush
        {
            get { return (Brush)GetValue(CursorBrushProperty); }
            set { SetValue(CursorBrushProperty, value); }
        }

        public double? CursorValue
        {
            get { return (double?)GetValue(CursorValueProperty); }
            set { SetValue(CursorValueProperty, value); }
        }

        public int CursorValueDecimalPlaces
        {
            get { return (int)GetValue(CursorValueDecimalPlacesProperty); }
            set { SetValue(CursorValueDecimalPlacesProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush) GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        private static void ValueTransformerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ruler)d).ValueTransformerChanged();
        }

        private static void RulerLimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ruler)d).RulerLimitsChanged();
        }

        private static void CursorValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ruler)d).CursorValueChanged();
        }

        private void CursorValueChanged()
        {
            Redraw();
        }

        private static void CursorValueDecimalPlacesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ruler)d).CursorValueDecimalPlacesChanged((int)e.NewValue);
        }

        /// <summary>
        /// The format is always rebuilt, but a redraw happens only when a cursor is shown.
        /// </summary>
        private void CursorValueDecimalPlacesChanged(int decimalPlaces)
        {
            _cursorValueFormat = BuildValueFormatString(decimalPlaces);
            if (CursorValue.HasValue)
            {
                Redraw();
            }
        }

        private static void CursorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ruler)d).CursorBrushChanged();
        }

        private void CursorBrushChanged()
        {
            if (CursorValue.HasValue)
            {
                Redraw();
            }
        }

        /// <summary>
        /// Both tick geometries share _scaleToControl, so updating it here rescales them to the
        /// arranged size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size arrangeSize = base.ArrangeOverride(finalSize);
            _scaleToControl.ScaleX = arrangeSize.Width;
            _scaleToControl.ScaleY = arrangeSize.Height;
            return arrangeSize;
        }

        private void RulerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateScale();
            Redraw();
        }

        private void ValueTransformerChanged()
        {
            RulerLimitsChanged();
        }

        /// <summary>
        /// The scale is recalculated before Redraw so that drawing uses the new ticks and label
        /// format.
        /// </summary>
        private void RulerLimitsChanged()
        {
            RecalculateScale();
            InvalidateMeasure();
            Redraw();
        }

        /// <summary>
        /// Ticks are computed in display space, which is why CalculateRelativeValuePosition maps
        /// each tick back with DisplayToData. The label format follows the major spacing, so it has
        /// to be recalculated after the spacing is updated.
        /// </summary>
        private void RecalculateScale()
        {
            double displayMinimum = ValueTransformer.DataToDisplay(Minimum);
            double displayMaximum = ValueTransformer.DataToDisplay(Maximum);
            _tickCalculator = new AxisTickCalculator(new AxisDataLimits(displayMinimum, displayMaximum));
            _tickCalculator.CalculateLinearAxis();
            MinorTickSpacing = _tickCalculator.TickIntervals.Minor;
            MajorTickSpacing = _tickCalculator.TickIntervals.Major;
            CalculateValueFormatString();
        }

        /// <summary>
        /// Drawing order is: background, then major labels drawn directly while ticks are
        /// collected, then all tick strokes in one geometry, then the cursor tick and its label.
        /// Tick lines are therefore painted over any tick label they cross.
        /// </summary>
        protected override void Draw(DrawingContext dc)
        {
            if (Background != null)
            {
                dc.DrawRectangle(Background, null, new Rect(new Point(0, 0), new Size(ActualWidth, ActualHeight)));
            }

            if (MinorTickSpacing == 0) MinorTickSpacing = 0.1;
            if (MajorTickSpacing == 0) MajorTickSpacing = 0.5;
            // Without a tick calculator, only the background is drawn.
            if (_tickCalculator == null) return;

            var minorTickGeometry = new StreamGeometry { Transform = _scaleToControl };
            using (var context = minorTickGeometry.Open())
            {
                // Overlap checks start fresh on every draw.
                _lastLabelPosition = default(Rect);
                foreach (var tick in _tickCalculator.Ticks)
                {
                    switch (tick.Style)
                    {
                        case AxisTickStyle.Minor:
                            DrawMinorTick(context, tick.Value);
                            break;
                        case AxisTickStyle.Major:
                            DrawMajorTick(dc, context, tick.Value, isCursor: false);
                            break;
                        default:
                            // Any tick style other than Minor or Major throws.
                            throw new NotSupportedException();
                    }
                }
            }

            // A null TickBrush falls back to the inherited text foreground.
            var tickPen = new Pen(TickBrush ?? TextElement.GetForeground(this), 1);
            dc.DrawGeometry(null, tickPen, minorTickGeometry);

            if (!CursorValue.HasValue) return;

            // The cursor uses its own geometry so it can be stroked with CursorBrush on top of the
            // ticks.
            var cursorGeometry = new StreamGeometry { Transform = _scaleToControl };
            using (var context = cursorGeometry.Open())
            {
                // Reset so the cursor label is checked only against an empty region and never
                // skipped because of a tick label.
                _lastLabelPosition = default(Rect);
                DrawMajorTick(dc, context, CursorValue.Value, isCursor: true);
            }

            var cursorPen = new Pen(CursorBrush ?? TextElement.GetForeground(this), 1);
            dc.DrawGeometry(null, cursorPen, cursorGeometry);
        }

        /// <summary>
        /// Uses the inherited TextElement font settings and foreground, and formats the number with
        /// the current culture.
        /// </summary>
        private FormattedText FormatText(double value, string formatString)
        {
            var typeface = new Typeface(
                TextElement.GetFontFamily(this),
                TextElement.GetFontStyle(this),
                TextElement.GetFontWeight(this),
                TextElement.GetFontStretch(this));
            var fontSize = TextElement.GetFontSize(this);
            var foreground = TextElement.GetForeground(this);
            var text = new FormattedText(
                value.ToString(formatString, CultureInfo.CurrentCulture),
                CultureInfo.CurrentCulture,
                FlowDirection,
                typeface,
                fontSize,
                foreground);
            return text;
        }

        private void CalculateValueFormatString()
        {
            int decimalPlaces = AxisLabelDecimalPointCalculator.GetDecimalPlaces(MajorTickSpacing);
            _tickValueFormat = BuildValueFormatString(decimalPlaces);
        }

        /// <summary>
        /// Produces "0" for zero or negative decimal places, and "0.000" for 3.
        /// </summary>
        private static string BuildValueFormatString(int decimalPlaces)
        {
            var formatBuilder = new StringBuilder("0");
            if (decimalPlaces > 0)
            {
                formatBuilder.Append('.');
                formatBuilder.Append('0', repeatCount: decimalPlaces);
            }

            return formatBuilder.ToString();
        }

        private void DrawMinorTick(StreamGeometryContext context, double value)
        {
            var valuePosition = CalculateRelativeValuePosition(value);
            DrawTick(context, valuePosition, MinorTickWidth);
        }

        /// <summary>
        /// Returns 0 when the data range is narrower than double.Epsilon. Otherwise the display
        /// value is turned back into data and positioned by the transformer. For the identity
        /// transformer with Minimum 0 and Maximum 10, a value of 2.5 gives 0.25.
        /// </summary>
        private double CalculateRelativeValuePosition(double displayValue)
        {
            if (Maximum - Minimum < double.Epsilon)
            {
                return 0;
            }

            double unTransformedValue = ValueTransformer.DisplayToData(displayValue);
            double positionRelativeToRuler = ValueTransformer.PositionValue(
                                                 unTransformedValue,
                                                 Minimum,
                                                 Maximum);
            return positionRelativeToRuler;
        }

        /// <summary>
        /// A tick outside the ruler gets no label. A label that intersects the previous one is
        /// skipped, but its tick line is still drawn. The label region is recorded only when text
        /// is actually drawn.
        /// </summary>
        private void DrawMajorTick(
            DrawingContext dc, StreamGeometryContext context, double value, bool isCursor)
        {
            var valuePosition = CalculateRelativeValuePosition(value);
            if (!DrawTick(context, valuePosition, MajorTickWidth))
            {
                return;
            }

            var formattedText = FormatText(value, isCursor ? _cursorValueFormat : _tickValueFormat);
            // Converts the unit-space tick position to pixels, so the label sits relative to where
            // the tick is drawn.
            var tickPosition = _scaleToControl.Transform(new Point(valuePosition, 0)).X;
            var labelPosition = GetLabelPosition(tickPosition, formattedText, isCursor);
            var labelRegion = new Rect(labelPosition, new Size(formattedText.Width, formattedText.Height));
            if (labelRegion.IntersectsWith(_lastLabelPosition))
            {
                return;
            }

            if (isCursor)
            {
                // The cursor label gets a rounded box inflated 2 pixels on each side. With no
                // Background, the box is the system window colour at 80% opacity, so ticks behind
                // it stay faintly visible.
                var background = Background 
                    ?? new SolidColorBrush(SystemColors.WindowColor) { Opacity = 0.8 };
                var pen = new Pen(background, 1);
                Rect contentRegion = new Rect(labelRegion.Location, labelRegion.Size);
                contentRegion.Inflate(2, 2);
                dc.DrawRoundedRectangle(background, pen, contentRegion, 2, 2);
            }

            dc.DrawText(formattedText, labelPosition);
            _lastLabelPosition = labelRegion;
        }

        /// <summary>
        /// A label starts 3 pixels right of the tick, centred vertically and raised 1 pixel. A
        /// cursor label that would overflow the right edge flips to the left: with a width of 200,
        /// a tick at 190 and 30-pixel text, 193 + 30 exceeds 200, so x becomes 190 - 3 - 30 = 157.
        /// </summary>
        private Point GetLabelPosition(double valuePosition, FormattedText text, bool isCursor)
        {
            var position = new Point(
                valuePosition + 3,
                (ActualHeight - text.Height)/2.0 - 1);
            if (!isCursor)
            {
                return position;
            }
            if ((position.X + text.Width) > ActualWidth)
            {
                position.X = valuePosition - 3 - text.Width;
            }
            return position;
        }

        /// <summary>
        /// Returns false and adds nothing for positions outside the inclusive range 0 to 1.
        /// Otherwise it adds an unfilled vertical segment from 1 - tickWidth down to the bottom
        /// edge. A minor tick at 0.5 runs from (0.5, 0.775) to (0.5, 1) before scaling.
        /// </summary>
        private static bool DrawTick(
            StreamGeometryContext context, double valuePosition, double tickWidth)
        {
            if ((valuePosition < 0) || (valuePosition > 1))
            {
                return false;
            }

            context.BeginFigure(new Point(valuePosition, 1.0 - tickWidth), false, false);
            context.LineTo(new Point(valuePosition, 1), isStroked: true, isSmoothJoin: false);
            return true;
        }
    }
}
