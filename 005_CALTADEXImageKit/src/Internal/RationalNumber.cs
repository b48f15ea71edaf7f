using System;

namespace CALTADEX.ImageKit.Internal
{
    public class RationalNumber
    {
        const int denominatorLimit = +1024 * 1024 * 1024;

        private readonly int numerator;

        private readonly int denominator;

        /// <summary>
        /// Create a rational number from a numerator and a denominator.
        /// </summary>
        public RationalNumber(int numerator, int denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        ///<summary>
        ///Initializes a new RationalNumber that is in its simplest form
        ///</summary>
        public RationalNumber(long inputNumerator, long inputDenominator)
        {
            long numerator = inputNumerator;
            long denominator = inputDenominator;

            while (denominator > Int32.MaxValue || denominator < Int32.MinValue || numerator > Int32.MaxValue || numerator < Int32.MinValue)
            {
                numerator = numerator / 10;
                denominator = denominator / 10;

                if (denominator == 0 || numerator == 0)
                {
                    //couldn't reduce numerator and denominator any further - take the rounded defaults
                    RationalNumber result = new RationalNumber((inputNumerator * 1.0) / (inputDenominator));
                    numerator = result.Numerator;
                    denominator = result.Denominator;
                    break;
                }

            }

            this.numerator = (int)numerator;
            this.denominator = (int)denominator;
        }
        
        public RationalNumber(double value)
        {
            if (value > Int32.MaxValue)
                throw new ArgumentOutOfRangeException("value");

            denominator = 1;
            while (denominator < denominatorLimit && Math.Abs(value) * denominator * 2 <= Int32.MaxValue)
                denominator *= 2;

            numerator = (int)(value * denominator);
        }

        /// <summary>
        /// Return the value of the rational number as a floating point number.
        /// </summary>
        public Double DecimalValue
        {
            get
            {
                return (1.0 * Numerator) / (1.0 * Denominator);
            }
        }

        /// <summary>
        /// Return the Numerator for this rational number.
        /// </summary>
        public int Numerator
        {
            get
            {
                return numerator;
            }
        }

        /// <summary>
        /// Return the Denominator for this rational number.
        /// </summary>
        public int Denominator
        {
            get
            {
                return denominator;
            }
        }
    }
}
