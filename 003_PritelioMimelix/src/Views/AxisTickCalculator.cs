/*
 * Chooses round-numbered limits and tick marks for a linear chart axis. Callers pass the data
 * minimum and maximum, call CalculateLinearAxis, then read Ticks or TickIntervals.
 * CalculateRangeAndDivisors picks a span and division counts from a fixed table.
 * CalculateTickPositions anchors that span on the minor step and finds which ticks are major.
 * RecalcScaleIfTooSmall widens the limits and repeats the calculation when the axis misses part of
 * the data.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Pritelio.Mimelix.Views
{
    public class AxisTickCalculator
    {
        /// <summary>
        /// One table row; the constructor takes the minor count before the major count.
        /// </summary>
        class AxisDivisionStrategy
        {
            public AxisDivisionStrategy(double determinant, int minorTicks, int majorTicks)
            {
                Determinant = determinant;
                MinorDivisions = minorTicks;
                MajorDivisions = majorTicks;
            }

            public double Determinant { get; private set; }
            public int MajorDivisions { get; private set; }
            public int MinorDivisions { get; private set; }
        }

        private static IEnumerable<AxisDivisionStrategy> _niceAxisDivisions;
        /// <summary>
        /// Until CalculateLinearAxis sets them, these describe a 0 to 1 axis with one division,
        /// where both ticks come out Minor.
        /// </summary>
        private double _finalTickValue = 1d;
        private double _firstTickValue;
        private int _largeDivisions = 1;
        private int _majorTickOffset = 1;
        private double _maximumValue;
        private double _minimumValue;
        private int _smallDivisions = 1;

        public AxisTickCalculator(double minimumValue, double maximumValue)
        {
            _minimumValue = minimumValue;
            _maximumValue = maximumValue;
        }

        public AxisTickCalculator(AxisDataLimits dataLimits)
        {
            _minimumValue = dataLimits.MinValue;
            _maximumValue = dataLimits.MaxValue;
        }

        public AxisTickIntervals TickIntervals
        {
            get
            {
                return new AxisTickIntervals(
                    (_finalTickValue - _firstTickValue) / _smallDivisions,
                    (_finalTickValue - _firstTickValue) / _largeDivisions);
            }
        }

        public IEnumerable<AxisTick> Ticks
        {
            get
            {
                var tickIntervals = TickIntervals;
                // This division is exact in every table row, e.g. 40/8 = 5.
                var minorDivisionsPerMajorDivision = _smallDivisions / _largeDivisions;
                for (var tickIndex = 0; tickIndex <= _smallDivisions; ++tickIndex)
                {
                    var position = _firstTickValue + tickIndex*tickIntervals.Minor;
                    // With offset 2 and ratio 5, indices 2, 7, 12 and so on are major.
                    var tickStyle = (tickIndex%minorDivisionsPerMajorDivision == _majorTickOffset)
                        ? AxisTickStyle.Major
                        : AxisTickStyle.Minor;
                    yield return new AxisTick(position, tickStyle);
                }
            }
        }

        private static IEnumerable<AxisDivisionStrategy> NiceAxisDivisions
        {
            get
            {
                if (_niceAxisDivisions == null)
                {
                    // Ascending Determinant order lets FirstOrDefault pick the smallest span that
                    // holds the range; the 5* rows have a minor step of five scale units.
                    _niceAxisDivisions = new List<AxisDivisionStrategy>
                    {
                        new AxisDivisionStrategy(1*10, 10, 5),
                        new AxisDivisionStrategy(1*12, 12, 6),
                        new AxisDivisionStrategy(1*15, 15, 3),
                        new AxisDivisionStrategy(1*16, 16, 8),
                        new AxisDivisionStrategy(1*20, 20, 4),
                        new AxisDivisionStrategy(1*25, 25, 5),
                        new AxisDivisionStrategy(1*30, 30, 6),
                        new AxisDivisionStrategy(1*40, 40, 8),
                        new AxisDivisionStrategy(5*10, 10, 5),
                        new AxisDivisionStrategy(5*12, 12, 6),
                        new AxisDivisionStrategy(5*16, 16, 8),
                        new AxisDivisionStrategy(5*20, 20, 10),
                    };
                }
                return _niceAxisDivisions;
            }
        }

        public void CalculateLinearAxis()
        {
            // Log10 below needs a positive range; otherwise the default state stays.
            if (_maximumValue - _minimumValue <= 0)
                return;

            var scaleRange = CalculateRangeAndDivisors();
            var smallDivisionRange = CalculateTickPositions(scaleRange);
            // Rounding the first tick down can leave the span short of the maximum, and truncation
            // toward zero can leave the first tick above a negative fractional minimum.
            var axisRangeIsSmallerThanDataRange = (_firstTickValue > _minimumValue) ||
                                                  (_finalTickValue < _maximumValue);
            if (axisRangeIsSmallerThanDataRange)
            {
                RecalcScaleIfTooSmall(smallDivisionRange);
            }
        }

        /// <summary>
        /// Pushes each uncovered limit out past the next minor-step multiple, stores the results as
        /// the new data limits and recalculates, recursing until the axis covers them.
        /// </summary>
        private void RecalcScaleIfTooSmall(double smallDivisionRange)
        {
            double firstTickValue;
            var minimumIsTooSmall = _firstTickValue > _minimumValue;
            if (minimumIsTooSmall)
            {
                // E.g. minimum -3.5 with step 1 has fraction -0.5, so the new minimum is -3.5 - (1
                // - 0.5) = -4.
                var modResult = _minimumValue/smallDivisionRange;
                var remainder = modResult - (int) modResult;
                remainder *= smallDivisionRange;
                firstTickValue = _minimumValue - (smallDivisionRange - Math.Abs(remainder));
                if (_minimumValue >= 0)
                {
                    firstTickValue = Math.Max(0, firstTickValue);
                }
            }
            else
            {
                firstTickValue = _firstTickValue;
            }
            double finalTickValue;
            var maximumIsTooLarge = _finalTickValue < _maximumValue;
            if (maximumIsTooLarge)
            {
                var modResult = _maximumValue/smallDivisionRange;
                var remainder = modResult - (int) modResult;
                remainder *= smallDivisionRange;
                // E.g. 37.5 with step 1 becomes 38; a maximum already on a step moves a full step
                // up.
                finalTickValue = _maximumValue + (smallDivisionRange - remainder);
            }
            else
                finalTickValue = _finalTickValue;

            _minimumValue = firstTickValue;
            _maximumValue = finalTickValue;

            CalculateLinearAxis();
        }

        private double CalculateTickPositions(double scaleRange)
        {
            var smallDivisionRange = scaleRange/_smallDivisions;
            // Ranges at or below zero hang the span down from the maximum, and others start it at
            // the minimum; both casts truncate toward zero.
            var rangeIsNegative = _minimumValue < 0 && !(_maximumValue > 0);
            if (rangeIsNegative)
            {
                _finalTickValue = smallDivisionRange*((int) (_maximumValue/smallDivisionRange));
                _firstTickValue = _finalTickValue - scaleRange;
            }
            else
            {
                _firstTickValue = smallDivisionRange*((int) (_minimumValue/smallDivisionRange));
                _finalTickValue = _firstTickValue + scaleRange;
            }

            var divisionRatio = _smallDivisions / _largeDivisions;
            var majorDivisionRange = smallDivisionRange * divisionRatio;
            // A first tick of 3 with major step 5 sits 3 minor steps past 0, so the offset is (5 -
            // 3) % 5 = 2 and the tick at 5 is major.
            var integerMajorDivisionsOfFirstTick =  Convert.ToInt32(Math.Floor(_firstTickValue / majorDivisionRange));
            var firstTickValueRoundedToFullMajorDivision = majorDivisionRange * integerMajorDivisionsOfFirstTick;
            var remainderDueToRoundingToMajorIntervalInFirstTickValue =
                Convert.ToInt32(Math.Round((_firstTickValue - firstTickValueRoundedToFullMajorDivision) / smallDivisionRange));
            _majorTickOffset = (divisionRatio - remainderDueToRoundingToMajorIntervalInFirstTickValue) % divisionRatio;
            return smallDivisionRange;
        }

        /// <summary>
        /// Scales the range into 10 to 100 by a power of ten and takes the first row whose
        /// Determinant is at least that value. E.g. range 34 gives exponent 1, power 1 and row 40,
        /// with 40 minor and 8 major divisions and a span of 40.
        /// </summary>
        private double CalculateRangeAndDivisors()
        {
            var rawRange = _maximumValue - _minimumValue;
            var exponent = Convert.ToInt32(Math.Floor(Math.Log10(rawRange)));
            var scaleExponentPower = Math.Pow(10, exponent - 1);
            var determinant = rawRange/scaleExponentPower;
            var axisDivision = NiceAxisDivisions.FirstOrDefault(division => determinant <= division.Determinant) ?? NiceAxisDivisions.Last();
            _smallDivisions = axisDivision.MinorDivisions;
            _largeDivisions = axisDivision.MajorDivisions;
            return axisDivision.Determinant*scaleExponentPower;
        }
    }
}
