/*
 * Fits a curve to a set of (input, output) sample points and predicts outputs from the result.
 * Callers load points with SetSamplePairs or the pair helpers, then call Fit with a fit type.
 * Spline and piecewise-linear types fill a caller-supplied lookup table straight from the sorted
 * points. Every other listed type gets a starting guess and is refined by a damped least-squares
 * search (Search, Explore, Decompose, Find) over coordinates rescaled to about 100, and the
 * parameters are then scaled back. GetOutputPrediction later evaluates the fitted model, but only
 * while the shared validity flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// State is kept between calls: the point array, the active fit type, the parameter arrays and
    /// the validity flag. Fit must run, or SetUpCubicFit for the spline case, before
    /// GetOutputPrediction returns anything other than its input.
    /// </summary>
    internal class CCurveFit
    {
        /// <summary>
        /// Serves three roles: the relative step for numeric derivatives, the starting damping
        /// factor in Search, and the square-sum level below which Search reports success.
        /// </summary>
        private const double INCREMENT = 0.001;
        /// <summary>
        /// Upper limit on full sweeps over all column pairs in Decompose.
        /// </summary>
        private const int ITBOUND = 10;
        /// <summary>
        /// Search stops raising the damping for one step past this value. Starting from 0.001 and
        /// multiplying by ten, that allows at most ten attempts.
        /// </summary>
        private const double MAX_DAMPING = 1000000.0;
        /// <summary>
        /// Limit on outer iterations of Search, counted once per Explore call in the loop.
        /// </summary>
        private const int MAX_ITERATIONS = 256;
        /// <summary>
        /// Decompose rotates a column pair only while the absolute cosine of the angle between them
        /// exceeds this value, unless the pair is out of norm order.
        /// </summary>
        private readonly double m_dEpsAngle;
        /// <summary>
        /// Search continues while the relative change in the square sum between accepted steps
        /// exceeds this value.
        /// </summary>
        private readonly double m_dEpsConvergence;
        private int m_iNofParams;
        /// <summary>
        /// Sample points. Fit, SetUpCubicFit and the spline and linear-interpolation code all
        /// assume they are in ascending input order.
        /// </summary>
        private CCurvePt[] m_pcptPoints;
        private double[] m_pdFitParams;
        private double[] m_pdLowerParams;
        private double[] m_pdOptimalParams;
        private double[] m_pdUpperParams;
        /// <summary>
        /// Flat row-major n-by-n matrix, indexed [row * m_iNofParams + column]. Explore loads the
        /// scaled normal matrix into it, and Decompose turns its columns into unit eigenvectors.
        /// </summary>
        private double[] m_ppdBas;
        private FITSTATUS m_sFitStatus;
        private LabScanCalibration.FitType m_usFitType;
        private int m_wPtCount;

        /// <summary>
        /// Starting parameter values for the multi-peak types. CalculateCurve copies all of them as
        /// the initial guess.
        /// </summary>
        private readonly List<double> m_ParamList = new List<double>();

        /// <summary>
        /// The thresholds are fixed per instance. Nothing is fitted until points are supplied and
        /// Fit is called.
        /// </summary>
        public CCurveFit()
        {
            m_dEpsConvergence = 1.0E-5;
            m_dEpsAngle = 1.0E-10;
        }

        public double[] GetOptimalParameters()
        {
            return m_pdOptimalParams;
        }

        /// <summary>
        /// Drops the points and clears the validity flag. Parameter arrays from an earlier fit stay
        /// allocated but are no longer marked valid.
        /// </summary>
        public void ClearSamplePairs()
        {
            m_sFitStatus.bFitIsValid = false;
            m_pcptPoints = null;
            m_wPtCount = 0;
        }

        /// <summary>
        /// Each element is stored through Clone instead of keeping the caller's references.
        /// wPtCount must not exceed pcptPoints.Length, or the copy loop indexes past the source.
        /// </summary>
        public void SetSamplePairs(CCurvePt[] pcptPoints, int wPtCount)
        {
            m_sFitStatus.bFitIsValid = false;
            m_pcptPoints = new CCurvePt[wPtCount];
            m_wPtCount = wPtCount;
            FakeMemCopy(m_pcptPoints, pcptPoints, wPtCount);
        }

        /// <summary>
        /// Out-of-range positions and an empty point set are silently ignored. Negative positions
        /// are not checked here.
        /// </summary>
        public void SetPairValue(int wPos, double dXvalue, double dYvalue)
        {
            if (m_pcptPoints == null)
                return;
            if (wPos >= m_wPtCount)
                return;
            m_pcptPoints[wPos].SetInput(dXvalue);
            m_pcptPoints[wPos].SetOutput(dYvalue);
        }

        public int GetPairCount()
        {
            return m_wPtCount;
        }
        /// <summary>
        /// Marks a spline fit valid without filling any lookup table. A later prediction for the
        /// spline type recomputes the curve on demand in CalculateIndivSplinePoint, so sorted
        /// points are all it needs.
        /// </summary>
        public void SetUpCubicFit()
        {
            SortPairs();
            m_usFitType = LabScanCalibration.FitType.CFIT_CUBICSPLINE;
            for (var i = 0; i < m_wPtCount; i++)
                m_pcptPoints[i].SetOutlier(false);
            m_sFitStatus.bFitIsValid = true;
        }
        /// <summary>
        /// Throws NotSupportedException if a point with input within 1e-5 of zero already exists.
        /// </summary>
        public void AddOrigin()
        {
            AddSamplePair(0.0, 0.0);
        }

        /// <summary>
        /// Appends without sorting. Fit and SetUpCubicFit sort before use, so the new point takes
        /// its ordered place then.
        /// </summary>
        private void AddSamplePair(double dInput, double dOutput)
        {
            m_sFitStatus.bFitIsValid = false;
            // A duplicate input, judged with the 1e-5 tolerance of FLOATS_EQUAL, is rejected with
            // an exception rather than merged.
            for (var i = 0; i < m_wPtCount; i++)
                if (FLOATS_EQUAL(m_pcptPoints[i].GetInput(), dInput))
                    throw new NotSupportedException("This point has already been added");
            // Builds a new array one longer, copies the existing points through Clone and places
            // the new point last. This also works when m_pcptPoints is null and the count is zero.
            var pcptPoints = new CCurvePt[m_wPtCount + 1];
            var curvePt = new CCurvePt();
            curvePt.SetInput(dInput);
            curvePt.SetOutput(dOutput);
            curvePt.SetOutlier(false);
            if (m_pcptPoints != null)
            {
                for (var i = 0; i < m_wPtCount; i++)
                {
                    pcptPoints[i] = m_pcptPoints[i].Clone();
                }
            }
            pcptPoints[m_wPtCount] = curvePt;
            m_pcptPoints = pcptPoints;
            m_wPtCount++;
        }

        /// <summary>
        /// Absolute tolerance of 1e-5, independent of magnitude: 1000.000001 and 1000.000009
        /// compare equal, and 1e-6 counts as zero.
        /// </summary>
        private static bool FLOATS_EQUAL(double a, double b)
        {
            return Math.Abs(a - b) < 1.0E-5;
        }
        /// <summary>
        /// Chooses a fitting path by type. Spline and linear-interpolation types write into
        /// pdLookup (sizeof_lookup entries) and set pdFinalErr to 0. Model types run
        /// CalculateCurve, which sets pdFinalErr to R squared. When bMsg is false, too few points
        /// makes the call return silently with no change to the fit.
        /// </summary>
        public void Fit(LabScanCalibration.FitType usFitType, ref double pdFinalErr, double[] pdLookup,
            int sizeof_lookup, bool bMsg)
        {
            // A zero count and a null array are each repaired to match the other before returning,
            // so both fields agree afterwards.
            if (m_wPtCount == 0)
            {
                m_pcptPoints = null;
                return;
            }

            if (m_pcptPoints == null)
            {
                m_wPtCount = 0;
                return;
            }

            // Types other than the four straight-line types need three points. With bMsg set, too
            // few points raises NotSupportedException instead of returning.
            if ((m_wPtCount < 3) && (usFitType != LabScanCalibration.FitType.CFIT_LINEAR) &&
                (usFitType != LabScanCalibration.FitType.CFIT_LINEAR_ZERO) &&
                (usFitType != LabScanCalibration.FitType.CFIT_TRANS_LOGLIN) &&
                (usFitType != LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO))
            {
                if (bMsg)
                {
                    throw new NotSupportedException("The curve fitting algorithm requires at least\nthree points to start");
                }
                return;
            }

            // Straight-line types need two points, because their starting guess takes a slope from
            // the first and last points.
            if ((m_wPtCount < 2) &&
                ((usFitType == LabScanCalibration.FitType.CFIT_LINEAR) ||
                 (usFitType == LabScanCalibration.FitType.CFIT_LINEAR_ZERO) ||
                 (usFitType == LabScanCalibration.FitType.CFIT_TRANS_LOGLIN) ||
                 (usFitType == LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO)))
            {
                if (bMsg)
                {
                    throw new NotSupportedException("The linear curve fitting algorithm requires at least\ntwo points to start");
                }
                return;
            }

            m_usFitType = usFitType;
            // Sorting must come before everything below. Starting guesses, scaling and
            // interpolation all read the first and last points as the smallest and largest inputs.
            SortPairs();
            for (var i = 0; i < m_wPtCount; i++)
                m_pcptPoints[i].SetOutlier(false);
            // Interpolating types skip the parameter search and fill the lookup table directly.
            if ((usFitType == LabScanCalibration.FitType.CFIT_CUBICSPLINE) ||
                (usFitType == LabScanCalibration.FitType.CFIT_CUBICSPLINE_ZERO))
            {
                pdFinalErr = 0.0;
                CalculateSpline(pdLookup, sizeof_lookup);
                return;
            }

            if ((usFitType == LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER) ||
                (usFitType == LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER_ZERO))
            {
                pdFinalErr = 0.0;
                CalculateLagrangeFirstOrder(pdLookup, sizeof_lookup);
                return;
            }

            // Any remaining type, including ones CalculateCurve does not handle, goes here.
            // Unhandled types return with the fit left invalid.
            CalculateCurve(ref pdFinalErr);
        }

        /// <summary>
        /// Builds a starting guess for the active type, rescales the points, runs Search, converts
        /// the parameters back to original units and restores the points. Point outputs are changed
        /// in place during the fit and restored at the end, so m_pcptPoints is shared working state
        /// for Search and Predict.
        /// </summary>
        private void CalculateCurve(ref double pdFinalErr)
        {
            m_sFitStatus.bFitIsValid = false;
            double[] pdInitialParams;
            // Multi-peak types take one initial value per m_ParamList entry. Every other type uses
            // at most three.
            if ((m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_CAUCHY))
            {
                pdInitialParams = new double[m_ParamList.Count];
            }
            else
            {
                pdInitialParams = new double[3];
            }
            double dYscale;
            double dXscale;
            // Records which original outputs are within 1e-5 of zero before any transformation.
            // The log types use it to store 0 instead of log(0), and to put 0 back rather than
            // exp(0) = 1 when restoring.
            var zeroOutputs = m_pcptPoints.Take(m_wPtCount).Select(point => FLOATS_EQUAL(point.GetOutput(), 0.0)).ToArray();
            switch (m_usFitType)
            {
                default:
                    return;
                case LabScanCalibration.FitType.CFIT_MIN:
                    // The rate guess is -ln(|last output - first output|) divided by the input
                    // span, with fixed starting values for the other two parameters.
                    pdInitialParams[1] = -Math.Log(Math.Abs(m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput())) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    pdInitialParams[0] = 500.0;
                    pdInitialParams[2] = 20.0;
                    SetFunctionParameters(pdInitialParams, 3);
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    pdInitialParams[0] = 0.25;
                    // Linear coefficient guess: the slope of the last two points divided by ten.
                    // Offset guess: the second-to-last output.
                    pdInitialParams[1] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()) / 10.0;
                    pdInitialParams[2] = m_pcptPoints[m_wPtCount - 2].GetOutput();
                    SetFunctionParameters(pdInitialParams, 3);
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    pdInitialParams[0] = 0.25;
                    pdInitialParams[1] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()) / 10.0;
                    SetFunctionParameters(pdInitialParams, 2);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    // Endpoint slope and first output. For example, points (0,5) and (10,25) give
                    // slope 2 and offset 5.
                    pdInitialParams[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    pdInitialParams[1] = m_pcptPoints[0].GetOutput();
                    SetFunctionParameters(pdInitialParams, 2);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                    pdInitialParams[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    SetFunctionParameters(pdInitialParams, 1);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                    {
                        // The fit runs in log space. Each nonzero output is replaced by its
                        // natural log, so a straight line through the logged values models an
                        // exponential.
                        for (var i = 0; i < m_wPtCount; i++)
                        {
                            var output = zeroOutputs[i] ? 0.0 : Math.Log(m_pcptPoints[i].GetOutput());
                            m_pcptPoints[i].SetOutput(output);
                        }
                        pdInitialParams[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                            (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                        pdInitialParams[1] = m_pcptPoints[0].GetOutput();
                        SetFunctionParameters(pdInitialParams, 2);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    {
                        for (var i = 0; i < m_wPtCount; i++)
                        {
                            var output = zeroOutputs[i] ? 0.0 : Math.Log(m_pcptPoints[i].GetOutput());
                            m_pcptPoints[i].SetOutput(output);
                        }
                        pdInitialParams[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                            (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                        SetFunctionParameters(pdInitialParams, 1);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    {
                        double d;
                        // The first parameter comes from an output difference over the log of an
                        // input gap. It uses the last two points when outputs fall across the
                        // range, and the first two otherwise.
                        if (m_pcptPoints[0].GetOutput() > m_pcptPoints[m_wPtCount - 1].GetOutput())
                        {
                            d = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) / Math.Log(Math.Abs(m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()));
                        }
                        else
                        {
                            d = (m_pcptPoints[0].GetOutput() - m_pcptPoints[1].GetOutput()) / Math.Log(Math.Abs(m_pcptPoints[0].GetInput() - m_pcptPoints[1].GetInput()));
                        }
                        pdInitialParams[0] = d;
                        // Needs the first two inputs and outputs to differ. Equal outputs make
                        // this a division by zero.
                        pdInitialParams[1] = 100.0 * (m_pcptPoints[1].GetInput() - m_pcptPoints[0].GetInput()) / (m_pcptPoints[1].GetOutput() - m_pcptPoints[0].GetOutput());
                        pdInitialParams[2] = Math.Max(m_pcptPoints[0].GetOutput(), m_pcptPoints[m_wPtCount - 1].GetOutput());
                        SetFunctionParameters(pdInitialParams, 3);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_GAUSSIAN:
                    {
                        // Amplitude comes from the middle point, centre from the middle index
                        // ((m_wPtCount - 1) / 2 in integer arithmetic), and width from the point
                        // up to five indices to its left.
                        pdInitialParams[0] = m_pcptPoints[(m_wPtCount - 1) / 2].GetOutput();
                        pdInitialParams[1] = (m_wPtCount - 1) / 2;
                        // Width = |side - centre| / sqrt(ln(peak / side)). With 11 points the
                        // centre is 5 and the side is 0. A peak of 100 and a side of 100/e give ln
                        // = 1, so the width is 5.
                        var sidePoint = Math.Max(0, (m_wPtCount - 1) / 2 - 5);
                        var dLogPeakRatio = Math.Log(pdInitialParams[0] / m_pcptPoints[sidePoint].GetOutput());
                        var dRootLogPeakRatio = Math.Sqrt(dLogPeakRatio);
                        pdInitialParams[2] = Math.Abs((sidePoint
                                           - pdInitialParams[1]) / dRootLogPeakRatio);
                        SetFunctionParameters(pdInitialParams, 3);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN:
                case LabScanCalibration.FitType.CFIT_MULTI_CAUCHY:
                    {
                        // Multi-peak starting values are taken verbatim from m_ParamList, with no
                        // derivation from the points.
                        for (var i = 0; i < m_ParamList.Count; i++)
                        {
                            pdInitialParams[i] = m_ParamList[i];
                        }
                        SetFunctionParameters(pdInitialParams, m_ParamList.Count);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE:
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE_ZERO:
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER:
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER_ZERO:
                    return;
            }
            // Search rejects any step where a parameter reaches these bounds. The bounds are
            // exclusive and apply in scaled units.
            SetLowerParameters(-100000.0);
            SetUpperParameters(100000.0);
            // These types fit in original units. All other types are scaled so the
            // larger-magnitude endpoint maps to 100.
            if ((m_usFitType == LabScanCalibration.FitType.CFIT_MICHAELIS) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_GAUSSIAN) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_CAUCHY))
            {
                dXscale = 1.0;
                dYscale = 1.0;
            }
            else
            {
                // For example, inputs from 0 to 250 give dXscale = 0.4, so 250 maps to 100. A
                // negative, larger-magnitude last input yields a negative scale, which still maps
                // its magnitude to 100.
                if (Math.Abs(m_pcptPoints[m_wPtCount - 1].GetInput()) > Math.Abs(m_pcptPoints[0].GetInput()))
                {
                    dXscale = 100.0 / m_pcptPoints[m_wPtCount - 1].GetInput();
                }
                else if (m_pcptPoints[0].GetInput() > 0.0)
                {
                    dXscale = 100.0 / m_pcptPoints[0].GetInput();
                }
                else
                {
                    dXscale = 1.0;
                }
                // Output scale follows the same rule, but prefers the first output when it is
                // larger in magnitude. A zero or negative last output with a smaller first falls
                // back to 1.
                if (Math.Abs(m_pcptPoints[0].GetOutput()) > Math.Abs(m_pcptPoints[m_wPtCount - 1].GetOutput()))
                {
                    dYscale = 100.0 / m_pcptPoints[0].GetOutput();
                }
                else if (m_pcptPoints[m_wPtCount - 1].GetOutput() > 0.0)
                {
                    dYscale = 100.0 / m_pcptPoints[m_wPtCount - 1].GetOutput();
                }
                else
                {
                    dYscale = 1.0;
                }
                for (var i = 0; i < m_wPtCount; i++)
                {
                    m_pcptPoints[i].ScaleInput(dXscale);
                    m_pcptPoints[i].ScaleOutput(dYscale);
                }
            }
            // The flag is set from Search's verdict. FinalOutput then measures R squared while the
            // points and parameters are still in scaled units; this is unaffected by scaling,
            // because both sums change by the same factor.
            m_sFitStatus.bFitIsValid = Search();
            FinalOutput(dXscale, dYscale, ref pdFinalErr);
            // The scales are inverted so the same ScaleInput and ScaleOutput calls return the
            // points to their original values.
            dXscale = 1.0 / dXscale;
            dYscale = 1.0 / dYscale;
            for (var i = 0; i < m_wPtCount; i++)
            {
                m_pcptPoints[i].ScaleInput(dXscale);
                m_pcptPoints[i].ScaleOutput(dYscale);
            }
            // Restores the original outputs of the log types. Points flagged as zero at the start
            // get exactly 0 back.
            if ((m_usFitType == LabScanCalibration.FitType.CFIT_LINEARLOG) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO))
            {
                for (var i = 0; i < m_wPtCount; i++)
                {
                    var output = zeroOutputs[i] ? 0.0 : Math.Exp(m_pcptPoints[i].GetOutput());
                    m_pcptPoints[i].SetOutput(output);
                }
            }
        }

        /// <summary>
        /// Sets pdFinalErr to the coefficient of determination, 1 - residual sum / total sum, and
        /// converts the optimal parameters out of scaled units. It must run before the points are
        /// unscaled.
        /// </summary>
        private void FinalOutput(double dXscale, double dYscale, ref double pdFinalErr)
        {
            var pdPredicted = new double[m_wPtCount];
            var pdResiduals = new double[m_wPtCount];
            for (var i = 0; i < m_wPtCount; i++)
            {
                pdPredicted[i] = Predict(i, m_pdOptimalParams);
                pdResiduals[i] = pdPredicted[i] - m_pcptPoints[i].GetOutput();
            }
            // The predictions stored in pdPredicted and pdResiduals are not read again. The sums
            // below call Predict once more per point.
            var dResidualSquareSum = 0.0;
            var dTotalSquareSum = 0.0;
            var dPrediction = 0.0;
            var dMeanOutput = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
                dMeanOutput += m_pcptPoints[i].GetOutput();
            dMeanOutput /= m_wPtCount;

            for (var i = 0; i < m_wPtCount; i++)
            {
                dPrediction = Predict(i, m_pdOptimalParams);
                dResidualSquareSum += Math.Pow(m_pcptPoints[i].GetOutput() - dPrediction, 2.0);
                dTotalSquareSum += Math.Pow(m_pcptPoints[i].GetOutput() - dMeanOutput, 2.0);
            }
            // When all outputs are essentially equal, the total sum is near zero, and the error is
            // reported as 1 instead of dividing.
            if (FLOATS_EQUAL(dTotalSquareSum, 0.0))
            {
                pdFinalErr = 1.0;
            }
            else
            {
                pdFinalErr = 1.0 - (dResidualSquareSum / dTotalSquareSum);
            }
            // Undoes the scaling algebraically. With Y = sy * y and X = sx * x, a fit Y = A*X + B
            // gives y = (A*sx/sy)*x + B/sy. A quadratic term picks up sx squared. For the
            // exponential type, the rate multiplies by sx.
            switch (m_usFitType)
            {
                default:
                    return;
                case LabScanCalibration.FitType.CFIT_MIN:
                    m_pdOptimalParams[0] /= dYscale;
                    m_pdOptimalParams[1] *= dXscale;
                    m_pdOptimalParams[2] /= dYscale;
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    // For example, with sx = 0.4 and sy = 0.05, a scaled quadratic coefficient of
                    // 1 becomes 1 * 0.16 / 0.05 = 3.2 in original units.
                    m_pdOptimalParams[0] *= dXscale * dXscale / dYscale;
                    m_pdOptimalParams[1] *= dXscale / dYscale;
                    m_pdOptimalParams[2] /= dYscale;
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    m_pdOptimalParams[0] *= dXscale * dXscale / dYscale;
                    m_pdOptimalParams[1] *= dXscale / dYscale;
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    m_pdOptimalParams[0] *= dXscale / dYscale;
                    m_pdOptimalParams[1] /= dYscale;
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    m_pdOptimalParams[0] *= dXscale / dYscale;
                    break;
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    break;
            }
        }

        /// <summary>
        /// Damped least-squares minimisation of CalcSquareSum, starting from m_pdFitParams. Each
        /// outer pass rebuilds the scaled normal matrix and its eigen-decomposition (Explore), then
        /// tries steps of increasing damping (Find) until one stays within bounds and lowers the
        /// square sum. The final parameters always go to m_pdOptimalParams.
        /// </summary>
        private bool Search()
        {
            bool bImproved;
            bool bExplored;
            var iIterations = 0;
            // The damping factor persists across outer passes, so a successful pass lets the next
            // one start with less damping.
            var dDampFactor = INCREMENT;
            // Without parameters there is nothing to fit. m_pdOptimalParams is left as
            // SetFunctionParameters set it.
            if (m_iNofParams == 0)
            {
                return false;
            }
            var dCurrentParams = new double[m_iNofParams];
            var dPrevParams = new double[m_iNofParams];
            var pdNewParams = new double[m_iNofParams];
            var dEig = new double[m_iNofParams];
            var pdBuf = new double[m_iNofParams];
            var dScale = new double[m_iNofParams];
            for (var i = 0; i < m_iNofParams; i++)
                dCurrentParams[i] = m_pdFitParams[i];
            var dCurrentSquare = CalcSquareSum(dCurrentParams);
            var dSquare = dCurrentSquare;
            // dSquare holds the square sum before the latest accepted step, so Significant
            // compares consecutive accepted results.
            do
            {
                bImproved = false;
                bExplored = Explore(dCurrentParams, dScale, dEig, pdBuf);
                iIterations++;
                if (bExplored)
                {
                    // After an accepted step the damping is divided by 100, then the loop
                    // increment multiplies by 10, for a net factor of 1/10. Starting at 0.001: one
                    // failure gives 0.01, then success gives 0.0001, then ×10 gives 0.001.
                    for (; (dDampFactor <= MAX_DAMPING) && !bImproved; dDampFactor *= 10.0)
                    {
                        Find(dCurrentParams, pdNewParams, dDampFactor, dScale, dEig, pdBuf);
                        // Out-of-bounds candidates count as failed attempts, and the damping keeps
                        // rising.
                        if (!Inside(pdNewParams)) continue;

                        var dNewSquare = CalcSquareSum(pdNewParams);
                        // Only a strict decrease is accepted. An equal square sum counts as
                        // failure.
                        if (dNewSquare >= dCurrentSquare) continue;

                        FakeMemCopy(dPrevParams, dCurrentParams, m_iNofParams);
                        FakeMemCopy(dCurrentParams, pdNewParams, m_iNofParams);
                        dSquare = dCurrentSquare;
                        dCurrentSquare = dNewSquare;
                        dDampFactor /= 100.0;
                        bImproved = true;
                    }
                }
            } while (((iIterations < MAX_ITERATIONS) && bImproved) && Significant(dSquare, dCurrentSquare));
            if (bImproved)
            {
                bExplored = Explore(dCurrentParams, dScale, dEig, pdBuf);
            }
            if (bExplored)
            {
                Find(dCurrentParams, pdNewParams, dDampFactor, dScale, dEig, pdBuf);
                Significant(dCurrentSquare, dCurrentSquare);
            }
            FakeMemCopy(m_pdOptimalParams, dCurrentParams, m_iNofParams);
            // A residual square sum below 0.001, in scaled units for scaled types, counts as
            // success even when the last pass failed to improve.
            if (dCurrentSquare < INCREMENT)
            {
                return true;
            }
            // Otherwise success means the loop ended by the iteration cap or by convergence after
            // an accepted step. Failing to find any improving step returns false.
            return bImproved;
        }

        /// <summary>
        /// True when dSquare2 differs from dSquare1 by more than 1e-5 in relative terms. A
        /// near-zero dSquare1 returns false, which ends Search once the fit is essentially exact.
        /// </summary>
        private bool Significant(double dSquare1, double dSquare2)
        {
            if (FLOATS_EQUAL(dSquare1, 0.0))
                return false;
            if (Math.Abs(1.0 - (dSquare2 / dSquare1)) > m_dEpsConvergence)
                return true;
            return false;
        }

        private static void FakeMemCopy(double[] dest, double[] source, int count)
        {
            for (var i = 0; i < count; i++)
            {
                dest[i] = source[i];
            }
        }

        /// <summary>
        /// Each parameter must lie strictly between its lower and upper bound. A value equal to a
        /// bound is outside.
        /// </summary>
        private bool Inside(double[] pdNewParams)
        {
            for (var i = 0; i < m_iNofParams; i++)
            {
                if ((pdNewParams[i] >= m_pdUpperParams[i]) || (pdNewParams[i] <= m_pdLowerParams[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Computes one damped step: new = current - D^-1 V (Λ + μ)^-1 V^T D^-1 g, where V and Λ
        /// are the eigenvectors and eigenvalues from Decompose, D holds the diagonal scales and g
        /// is the gradient. For one parameter the scaled matrix is [1], so the step is -g / (d
        /// squared × (1 + μ)). This is a Gauss-Newton step shrunk by the damping.
        /// </summary>
        private void Find(double[] pdCurrentParams, double[] pdNewParams, double dDampFactor, double[] pdDScale,
            double[] pdEig, double[] pdGrad)
        {
            double dSum;
            var ppdDampedInverse = new double[m_iNofParams][];
            for (var i = 0; i < m_iNofParams; i++)
            {
                ppdDampedInverse[i] = new double[m_iNofParams];
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                for (var j = 0; j < m_iNofParams; j++)
                {
                    dSum = 0.0;
                    for (var k = 0; k < m_iNofParams; k++)
                    {
                        // With positive damping every eigen-direction is included. With zero
                        // damping, directions whose eigenvalue is 1e-6 or below are dropped to
                        // avoid dividing by near-zero.
                        if ((dDampFactor > 0.0) || (FLOATS_EQUAL(dDampFactor, 0.0) && (pdEig[k] > 1E-6)))
                        {
                            dSum += (((m_ppdBas[i * m_iNofParams + k] * m_ppdBas[j * m_iNofParams + k])
                                     / pdDScale[i]) / pdDScale[j]) / (pdEig[k] + dDampFactor);
                        }
                    }
                    ppdDampedInverse[i][j] = ppdDampedInverse[j][i] = dSum;
                }
            }
            // Since the gradient is defined with residual = prediction - observed, subtracting
            // moves downhill on the square sum.
            for (var i = 0; i < m_iNofParams; i++)
            {
                dSum = 0.0;
                for (var j = 0; j < m_iNofParams; j++)
                {
                    dSum -= ppdDampedInverse[i][j] * pdGrad[j];
                }
                pdNewParams[i] = pdCurrentParams[i] + dSum;
            }
        }

        /// <summary>
        /// Forms the normal matrix JᵀJ and gradient Jᵀr from numeric derivatives at every point. It
        /// scales the matrix to unit diagonal and eigen-decomposes it into m_ppdBas and pdEig.
        /// Returns false without decomposing when any parameter's diagonal scale is near zero,
        /// meaning that parameter does not change any prediction.
        /// </summary>
        private bool Explore(double[] pdCurrentParams, double[] pdDScale, double[] pdEig, double[] pdGrad)
        {
            var pdDx = new double[m_iNofParams];
            var ppdNormal = new double[m_iNofParams][];
            var ppdScaledNormal = new double[m_iNofParams][];
            var bScalesNonZero = true;
            for (var i = 0; i < m_iNofParams; i++)
            {
                ppdNormal[i] = new double[m_iNofParams];
                ppdScaledNormal[i] = new double[m_iNofParams];
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                for (var j = i; j < m_iNofParams; j++)
                {
                    ppdNormal[i][j] = 0.0;
                }
                pdGrad[i] = 0.0;
            }
            // Only the upper triangle is accumulated here. It is mirrored below once the diagonal
            // scales are known.
            for (var i = 0; i < m_wPtCount; i++)
            {
                Derivative(i, pdCurrentParams, pdDx);
                for (var j = 0; j < m_iNofParams; j++)
                {
                    for (var k = j; k < m_iNofParams; k++)
                    {
                        ppdNormal[j][k] += pdDx[j] * pdDx[k];
                    }
                    // The residual is prediction - observed. Find relies on this sign to step
                    // downhill.
                    pdGrad[j] += pdDx[j] * (Predict(i, pdCurrentParams) - m_pcptPoints[i].GetOutput());
                }
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                // Each scale is the root of a diagonal entry, so dividing rows and columns by
                // these scales puts 1 on every diagonal of the scaled matrix.
                pdDScale[i] = Math.Sqrt(ppdNormal[i][i]);
                if (FLOATS_EQUAL(pdDScale[i], 0.0)) bScalesNonZero = false;
                for (var j = 0; j < i; j++)
                {
                    ppdNormal[i][j] = ppdNormal[j][i];
                }
            }
            // m_ppdBas and pdEig keep their previous contents when this is false. Search then
            // makes no step in that pass and ends.
            if (bScalesNonZero)
            {
                for (var i = 0; i < m_iNofParams; i++)
                {
                    for (var j = i; j < m_iNofParams; j++)
                    {
                        ppdScaledNormal[i][j] = ppdNormal[i][j] / pdDScale[i] / pdDScale[j];
                        ppdScaledNormal[j][i] = ppdScaledNormal[i][j];
                    }
                }
                for (var i = 0; i < m_iNofParams; i++)
                {
                    for (var j = 0; j < m_iNofParams; j++)
                    {
                        m_ppdBas[i * m_iNofParams + j] = ppdScaledNormal[i][j];
                    }
                }
                // Each Explore call overwrites m_ppdBas with the new scaled normal matrix, so the
                // decomposition always starts fresh.
                Decompose(pdEig);
            }

            return bScalesNonZero;
        }

        /// <summary>
        /// Orthogonalises the columns of the symmetric matrix in m_ppdBas with Jacobi plane
        /// rotations. For this symmetric positive semidefinite matrix, the resulting column norms
        /// are its eigenvalues, and the normalised columns are the matching eigenvectors. The
        /// rotations also order each pair so the larger norm sits in the lower-index column.
        /// </summary>
        private void Decompose(double[] pdEig)
        {
            double dCos, dColJ, dColI, dNormJ, dNormI, dDot, dRatio, dCosAngle;
            var iSweeps = 0;
            // iPairsLeft counts column pairs that needed no rotation since the last rotation. The
            // loop ends when a sweep finishes with that count at or below zero, or after ITBOUND
            // sweeps. With one parameter there are no pairs, so one empty sweep ends it.
            var iPairCount = m_iNofParams * (m_iNofParams - 1) / 2;
            var iPairsLeft = iPairCount;
            do
            {
                iSweeps++;
                for (var i = 0; i < (m_iNofParams - 1); i++)
                {
                    for (var j = i + 1; j < m_iNofParams; j++)
                    {
                        dNormJ = 0.0;
                        dNormI = 0.0;
                        dDot = 0.0;
                        for (var k = 0; k < m_iNofParams; k++)
                        {
                            dColI = m_ppdBas[k * m_iNofParams + i];
                            dColJ = m_ppdBas[k * m_iNofParams + j];
                            dDot += dColI * dColJ;
                            dNormI += dColI * dColI;
                            dNormJ += dColJ * dColJ;
                        }
                        var dTemp = Math.Sqrt(dNormI * dNormJ);
                        if (dTemp > 0.0)
                        {
                            dCosAngle = Math.Abs(dDot / dTemp);
                        }
                        else
                        {
                            dCosAngle = 0.0;
                        }
                        var dTwiceDot = dDot + dDot;
                        var dNormDiff = dNormI - dNormJ;
                        // A pair is rotated if its columns are not yet orthogonal within
                        // m_dEpsAngle, or if column j has the larger norm and must be swapped
                        // ahead.
                        if ((dCosAngle > m_dEpsAngle) || (dNormDiff < 0.0))
                        {
                            double dSin;
                            // The rotation angle θ satisfies tan 2θ = 2·dot / (normI - normJ). The
                            // larger of the two magnitudes is used as the divisor, so the ratio
                            // never exceeds 1, and cos 2θ and sin 2θ are obtained without
                            // overflow.
                            if (Math.Abs(dNormDiff) >= Math.Abs(dTwiceDot))
                            {
                                dRatio = Math.Abs(dTwiceDot / dNormDiff);
                                dCos = 1.0 / Math.Sqrt(1.0 + (dRatio * dRatio));
                                dSin = dRatio * dCos;
                            }
                            else
                            {
                                dRatio = Math.Abs(dNormDiff / dTwiceDot);
                                dSin = 1.0 / Math.Sqrt(1.0 + (dRatio * dRatio));
                                dCos = dSin * dRatio;
                            }
                            // Half-angle step: cos θ = sqrt((1 + cos 2θ) / 2) and sin θ = sin 2θ /
                            // (2 cos θ).
                            dCos = Math.Sqrt((1.0 + dCos) / 2.0);
                            dSin /= 2.0 * dCos;
                            // When column j has the larger norm, swapping sine and cosine rotates
                            // by the complementary angle, which moves the larger norm into column
                            // i.
                            if (dNormDiff < 0.0)
                            {
                                dTemp = dCos;
                                dCos = dSin;
                                dSin = dTemp;
                            }
                            if (dTwiceDot < 0.0)
                            {
                                dSin = -dSin;
                            }
                            for (var l = 0; l < m_iNofParams; l++)
                            {
                                dTemp = m_ppdBas[l * m_iNofParams + i];
                                m_ppdBas[l * m_iNofParams + i] = (m_ppdBas[l * m_iNofParams + j] * dSin)
                                                                 + (dTemp * dCos);
                                m_ppdBas[l * m_iNofParams + j] = (m_ppdBas[l * m_iNofParams + j] * dCos)
                                                                 - (dTemp * dSin);
                            }
                            // Any rotation can disturb pairs already checked, so the run of quiet
                            // pairs starts over.
                            iPairsLeft = iPairCount;
                        }
                        else
                        {
                            iPairsLeft--;
                        }
                    }
                }
            } while ((iPairsLeft > 0L) && (iSweeps < ITBOUND));
            // Each eigenvalue is the Euclidean norm of its column after rotation.
            for (var i = 0; i < m_iNofParams; i++)
            {
                pdEig[i] = 0.0;
                for (var j = 0; j < m_iNofParams; j++)
                {
                    pdEig[i] += m_ppdBas[j * m_iNofParams + i] * m_ppdBas[j * m_iNofParams + i];
                }
                pdEig[i] = Math.Sqrt(pdEig[i]);
            }
            // Columns with a near-zero norm are left unnormalised, avoiding division by zero.
            // Their eigenvalue is near zero.
            for (var i = 0; i < m_iNofParams; i++)
            {
                if (FLOATS_EQUAL(pdEig[i], 0.0)) continue;

                for (var j = 0; j < m_iNofParams; j++)
                {
                    m_ppdBas[j * m_iNofParams + i] /= pdEig[i];
                }
            }
        }

        /// <summary>
        /// Central-difference derivative of the prediction at one point with respect to each
        /// parameter. Only one parameter is perturbed at a time, and it is reset before the next.
        /// </summary>
        private void Derivative(int iPos, double[] pdCurrentParams, double[] pdDiff)
        {
            var pdPlusPar = new double[m_iNofParams];
            var pdMinusPar = new double[m_iNofParams];
            FakeMemCopy(pdPlusPar, pdCurrentParams, m_iNofParams);
            FakeMemCopy(pdMinusPar, pdCurrentParams, m_iNofParams);
            double dStep;
            double dParam;
            for (var i = 0; i < m_iNofParams; i++)
            {
                dParam = pdCurrentParams[i];
                // Relative step 0.001 × value, or 0.001 absolute near zero. A parameter of 50 is
                // evaluated at 50.05 and 49.95. A negative value gives a negative step, which the
                // division below cancels.
                dStep = FLOATS_EQUAL(dParam, 0.0) ? INCREMENT : (INCREMENT * dParam);
                pdPlusPar[i] = dParam + dStep;
                pdMinusPar[i] = dParam - dStep;
                var dPlus = Predict(iPos, pdPlusPar);
                var dMinus = Predict(iPos, pdMinusPar);
                // (f(p + h) - f(p - h)) / (2h). Dividing by 2 then by the step gives the same
                // result.
                pdDiff[i] = ((dPlus - dMinus) / 2.0) / dStep;
                pdPlusPar[i] = pdMinusPar[i] = dParam;
            }
        }

        /// <summary>
        /// Sum of squared residuals of the fitting-space prediction against the current point
        /// outputs. For the log types these outputs are log values while fitting.
        /// </summary>
        private double CalcSquareSum(double[] pdCurrentParams)
        {
            double dResidual;
            var dSquareSum = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                dResidual = Predict(i, pdCurrentParams) - m_pcptPoints[i].GetOutput();
                // Residuals within 1e-5 of zero add nothing, which has no effect beyond rounding.
                if (FLOATS_EQUAL(dResidual, 0.0)) continue;

                dSquareSum += dResidual * dResidual;
            }
            return dSquareSum;
        }

        private void SetUpperParameters(double dParamValue)
        {
            if (m_iNofParams == 0)
                return;
            for (var i = 0; i < m_iNofParams; i++)
                m_pdUpperParams[i] = dParamValue;
        }

        private void SetLowerParameters(double dParamValue)
        {
            if (m_iNofParams == 0)
                return;
            for (var i = 0; i < m_iNofParams; i++)
                m_pdLowerParams[i] = dParamValue;
        }

        /// <summary>
        /// Allocates fresh parameter, bound and optimum arrays sized to iNofParams, and a fresh n×n
        /// basis matrix. Only the first iNofParams values of pdParams are copied. A count of zero
        /// nulls all arrays and leaves m_iNofParams at 0, which Search treats as failure.
        /// </summary>
        private void SetFunctionParameters(double[] pdParams, int iNofParams)
        {
            if (pdParams == null)
            {
                return;
            }
            // m_iNofParams is zeroed before allocation, so an early return leaves a consistent
            // zero count.
            m_ppdBas = new double[iNofParams * iNofParams];
            m_iNofParams = 0;
            if (iNofParams != 0)
            {
                m_pdFitParams = new double[iNofParams];
                m_pdLowerParams = new double[iNofParams];
                m_pdUpperParams = new double[iNofParams];
                m_pdOptimalParams = new double[iNofParams];
            }
            else
            {
                m_pdOptimalParams = null;
                m_pdFitParams = m_pdLowerParams = m_pdUpperParams = null;
                return;
            }
            m_iNofParams = iNofParams;
            FakeMemCopy(m_pdFitParams, pdParams, iNofParams);
        }

        /// <summary>
        /// Fills pdLookup by straight-line interpolation between neighbouring points, using the
        /// truncated input values as indices. Entries below the first input and from the last input
        /// onward are extrapolated along the first and last segments. Negative results are then
        /// clamped to zero. Inputs must be non-negative, and the last input must be below
        /// sizeof_lookup.
        /// </summary>
        private void CalculateLagrangeFirstOrder(double[] pdLookup, int sizeof_lookup)
        {
            m_sFitStatus.bFitIsValid = false;
            var pdInput = new double[m_wPtCount];
            var pdOutput = new double[m_wPtCount];
            int iPoint;
            double dEdgeIntercept, dEdgeSlope, dSegmentSlope;
            for (iPoint = 0; iPoint < m_wPtCount; iPoint++)
            {
                pdInput[iPoint] = m_pcptPoints[iPoint].GetInput();
                pdOutput[iPoint] = m_pcptPoints[iPoint].GetOutput();
            }
            int pos = 0;
            // Starts at the first input truncated to an integer. For a fractional first input, the
            // index just below is computed here and later overwritten by the edge extrapolation,
            // which runs along the same first segment.
            long curr = (long)pdInput[0];
            while (curr < pdInput[m_wPtCount - 1])
            {
                while (curr > pdInput[pos + 1]) pos++;
                // pos is the first segment whose right end is at or beyond curr. Because pos
                // resets to 0 each step, the search restarts from the first segment for every
                // index.
                dSegmentSlope = (pdOutput[pos] - pdOutput[pos + 1]) / (pdInput[pos] - pdInput[pos + 1]);
                pdLookup[curr] = ((curr - pdInput[pos]) * dSegmentSlope) + pdOutput[pos];
                pos = 0;
                curr++;
            }
            // Below-range entries run from index 0 up to but not including the first input. For
            // example, a first input of 2.5 rewrites indices 0, 1 and 2.
            dEdgeSlope = (pdOutput[0] - pdOutput[1]) / (pdInput[0] - pdInput[1]);
            dEdgeIntercept = pdOutput[0] - (dEdgeSlope * pdInput[0]);
            for (long i = 0L; i < pdInput[0]; i++)
                pdLookup[i] = (i * dEdgeSlope) + dEdgeIntercept;
            dEdgeSlope = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2])
                / (pdInput[m_wPtCount - 1] - pdInput[m_wPtCount - 2]);
            dEdgeIntercept = pdOutput[m_wPtCount - 1] - (dEdgeSlope * pdInput[m_wPtCount - 1]);
            // Starts at the truncated last input, so the index equal to that input is written by
            // the edge line, which for this type coincides with the last segment.
            for (var i = (long)pdInput[m_wPtCount - 1]; i < sizeof_lookup; i++)
                pdLookup[i] = (i * dEdgeSlope) + dEdgeIntercept;
            // Clamping applies to the whole table, including entries filled by the interpolation
            // loop.
            for (var i = 0L; i < sizeof_lookup; i++)
            {
                if (pdLookup[i] < 0.0)
                {
                    pdLookup[i] = 0.0;
                }
            }
            m_sFitStatus.bFitIsValid = true;
        }

        /// <summary>
        /// Builds a natural cubic spline through the sorted points and samples it at integer
        /// indices into the lookup table. Outside the points it uses the same linear edge
        /// extrapolation and zero clamp as CalculateLagrangeFirstOrder. The second derivatives at
        /// both ends stay 0, which is what makes the spline natural.
        /// </summary>
        private void CalculateSpline(double[] m_pdSplineLookup, int sizeof_lookup)
        {
            m_sFitStatus.bFitIsValid = false;
            var dInput = new double[m_wPtCount];
            var pdOutput = new double[m_wPtCount];
            var pdDiag = new double[m_wPtCount];
            var pdStep = new double[m_wPtCount];
            var pdSecondDeriv = new double[m_wPtCount];
            var pdRhs = new double[m_wPtCount];
            for (var i = 0; i < m_wPtCount; i++)
                pdDiag[i] = pdStep[i] = pdSecondDeriv[i] = pdRhs[i] = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                dInput[i] = m_pcptPoints[i].GetInput();
                pdOutput[i] = m_pcptPoints[i].GetOutput();
            }
            // Interior points form a tridiagonal system: diagonal 2(x[i+1] - x[i-1]),
            // off-diagonals equal to the step h[i], and right side 6 × (difference of neighbouring
            // segment slopes). Equal neighbouring inputs give a zero step, and the divisions below
            // then produce infinities or NaN.
            for (var i = 1; i < (m_wPtCount - 1); i++)
                pdDiag[i] = 2.0 * (dInput[i + 1] - dInput[i - 1]);
            for (var i = 0; i < (m_wPtCount - 1); i++)
                pdStep[i] = dInput[i + 1] - dInput[i];
            for (var i = 1; i < (m_wPtCount - 1); i++)
                pdRhs[i] = 6.0 * (((pdOutput[i + 1] - pdOutput[i]) / pdStep[i])
                                 - ((pdOutput[i] - pdOutput[i - 1]) / pdStep[i - 1]));
            // Forward elimination of the tridiagonal system. With three points there is one
            // unknown and this loop does nothing.
            for (var i = 1; i < (m_wPtCount - 2); i++)
            {
                pdRhs[(i + 1)] = pdRhs[i + 1] - ((pdRhs[i] * pdStep[i]) / pdDiag[i]);
                pdDiag[(i + 1)] = pdDiag[i + 1] - ((pdStep[i] * pdStep[i]) / pdDiag[i]);
            }
            // Back substitution, from the last interior point down to index 1. Example with points
            // (0,0), (1,1), (2,0): diagonal 4 and right side 6 × (-1 - 1) = -12 give a second
            // derivative of -3 at the middle point.
            for (var i = m_wPtCount - 2; i > 0; i--)
                pdSecondDeriv[i] = (pdRhs[i] - (pdStep[i] * pdSecondDeriv[i + 1])) / pdDiag[i];
            int pos = 0;
            long curr = (long)dInput[0];
            while (curr < dInput[m_wPtCount - 1])
            {
                while (curr > dInput[pos + 1]) pos++;

                // t is the fraction of the way across the segment. The value is the linear blend
                // plus h squared × [(t cubed - t) M(i+1) + ((1-t) cubed - (1-t)) M(i)] / 6. In the
                // three-point example at x = 0.5: 0.5 + (-0.375 × -3) / 6 = 0.6875.
                var dValue = (curr - dInput[pos]) / pdStep[pos];
                dValue = (dValue * pdOutput[pos + 1]) + ((1.0 - dValue) * pdOutput[pos])
                       + (((pdStep[pos] * pdStep[pos]) * ((CubeMinusX(dValue) * pdSecondDeriv[pos + 1])
                                                      + CubeMinusX(1.0 - dValue) * pdSecondDeriv[pos])) / 6.0);
                m_pdSplineLookup[curr] = dValue;
                pos = 0;
                curr++;
            }
            // Edge extrapolation uses the straight line through the two outermost points on each
            // side, not the spline's end slope.
            var dEdgeSlope = (pdOutput[0] - pdOutput[1]) / (dInput[0] - dInput[1]);
            var dEdgeIntercept = pdOutput[0] - (dEdgeSlope * dInput[0]);
            for (long i = 0; i < dInput[0]; i++)
            {
                m_pdSplineLookup[i] = (i * dEdgeSlope) + dEdgeIntercept;
            }
            dEdgeSlope = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2])
                   / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
            dEdgeIntercept = pdOutput[m_wPtCount - 1] - (dEdgeSlope * dInput[m_wPtCount - 1]);
            for (var i = (long)dInput[m_wPtCount - 1]; i < sizeof_lookup; i++)
                m_pdSplineLookup[i] = (i * dEdgeSlope) + dEdgeIntercept;
            for (var i = 0L; i < sizeof_lookup; i++)
            {
                if (m_pdSplineLookup[i] < 0.0)
                {
                    m_pdSplineLookup[i] = 0.0;
                }
            }
            m_sFitStatus.bFitIsValid = true;
        }

        /// <summary>
        /// Marks the fit valid directly after the deletion, without running a fit. Predictions use
        /// whatever fit type, parameters or points are then stored.
        /// </summary>
        public void RemoveOrigin()
        {
            DeleteSamplePair(0.0);
            m_sFitStatus.bFitIsValid = true;
        }

        /// <summary>
        /// Removes only the first point whose input is within 1e-5 of the given value. Nothing
        /// happens if none matches.
        /// </summary>
        private void DeleteSamplePair(double dInputValue)
        {
            var wPos = ExistsSamplePair(dInputValue);
            if (wPos >= 0)
                DeleteSamplePair(wPos);
        }

        /// <summary>
        /// Rebuilds the array without the given position, copying survivors through Clone. Removing
        /// the last remaining point sets the array to null. Negative positions are not checked
        /// here; the value-based caller filters them.
        /// </summary>
        private void DeleteSamplePair(int wPos)
        {
            m_sFitStatus.bFitIsValid = false;
            if (m_pcptPoints == null)
                return;
            if (wPos >= m_wPtCount)
                return;
            if (m_wPtCount > 1)
            {
                var values = new List<CCurvePt>();
                for (var i = 0; i < m_wPtCount; i++)
                {
                    if (i != wPos)
                    {
                        values.Add(m_pcptPoints[i].Clone());
                    }
                }
                m_pcptPoints = values.ToArray();
            }
            else
            {
                m_pcptPoints = null;
            }
            m_wPtCount--;
        }

        /// <summary>
        /// Copies count elements, storing Clone() of each source element rather than the source
        /// reference.
        /// </summary>
        private static void FakeMemCopy(CCurvePt[] dest, CCurvePt[] source, int count)
        {
            for (var i = 0; i < count; i++)
            {
                dest[i] = source[i].Clone();
            }
        }

        /// <summary>
        /// Linear scan returning the index of the first input within 1e-5 of the value, or -1 when
        /// none matches or there are no points.
        /// </summary>
        private int ExistsSamplePair(double dInputValue)
        {
            if (m_pcptPoints == null)
                return -1;
            if (m_wPtCount == 0)
                return -1;
            for (var i = 0; i < m_wPtCount; i++)
            {
                if (FLOATS_EQUAL(m_pcptPoints[i].GetInput(), dInputValue))
                {
                    return i;
                }
            }
            return -1;
        }

        public LabScanCalibration.FitType GetFitType()
        {
            return m_usFitType;
        }

        public bool IsFitValid()
        {
            return m_sFitStatus.bFitIsValid;
        }

        /// <summary>
        /// Evaluates the current fit at one input, clamping negative results to zero. When the fit
        /// is not valid, or the type or parameter count is not usable, the output is simply the
        /// input unchanged.
        /// </summary>
        public void GetOutputPrediction(double dInputValue, out double pdOutputValue)
        {
            // The output is pre-set to the input, so every early return leaves this fallback
            // value.
            pdOutputValue = dInputValue;
            if (!m_sFitStatus.bFitIsValid)
                return;
            if (!Predict(ref pdOutputValue, dInputValue)) return;
            if (pdOutputValue < 0.0)
            {
                pdOutputValue = 0.0;
            }
        }

        /// <summary>
        /// Prediction used during fitting, evaluated at a stored point's input with candidate
        /// parameters. For the log types it gives the straight line in log space, matching the
        /// logged outputs. Types with no case here return 0.
        /// </summary>
        private double Predict(int wPos, double[] pdCurrentParams)
        {
            double dPrediction = 0.0;
            var dInput = m_pcptPoints[wPos].GetInput();
            int iParam = 0;
            switch (m_usFitType)
            {
                case LabScanCalibration.FitType.CFIT_MIN:
                    dPrediction = (pdCurrentParams[0] * Math.Exp(dInput * pdCurrentParams[1])) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    dPrediction = ((dInput * dInput) * pdCurrentParams[0]) + (dInput * pdCurrentParams[1]) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    dPrediction = ((dInput * dInput) * pdCurrentParams[0]) + (dInput * pdCurrentParams[1]);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    dPrediction = (dInput * pdCurrentParams[0]) + pdCurrentParams[1];
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    dPrediction = dInput * pdCurrentParams[0];
                    break;
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    dPrediction = ((pdCurrentParams[0] * dInput) / (dInput + pdCurrentParams[1])) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_GAUSSIAN:
                    dPrediction = pdCurrentParams[0] * Math.Exp(-Math.Pow(dInput - pdCurrentParams[1], 2.0) / Math.Pow(pdCurrentParams[2], 2.0));
                    break;
                case LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN:
                    {
                        dPrediction = 0.0;
                        iParam = 0;
                        while (iParam < m_iNofParams)
                        {
                            // Each peak uses three parameters: amplitude, centre and width.
                            // Exponents at or below -300 contribute exactly 0 instead of calling
                            // Exp.
                            var power = -Math.Pow(dInput - pdCurrentParams[iParam + 1], 2.0) / Math.Pow(pdCurrentParams[iParam + 2], 2.0);
                            var dExp = 0.0;
                            if (power > -300.0)
                                dExp = Math.Exp(power);
                            dPrediction += pdCurrentParams[iParam] * dExp;
                            iParam += 3;
                        }
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MULTI_CAUCHY:
                    {
                        dPrediction = 0.0;
                        iParam = 0;
                        while (iParam < m_iNofParams)
                        {
                            // Each peak uses four parameters, adding a[0] / (a[1] + ((x - a[2]) /
                            // a[3]) squared) to the sum.
                            dPrediction += pdCurrentParams[iParam] / (pdCurrentParams[iParam + 1] + Math.Pow((dInput - pdCurrentParams[iParam + 2]) / pdCurrentParams[iParam + 3], 2.0));
                            iParam += 4;
                        }
                        break;
                    }
            }
            return dPrediction;
        }

        /// <summary>
        /// Evaluates the stored optimal parameters at an arbitrary input in original units. Returns
        /// false when fewer parameters are stored than the type needs, or when the type is unknown,
        /// so the caller can keep its fallback.
        /// </summary>
        private bool Predict(ref double pdOutValue, double dInValue)
        {
            var iParam = 0;
            switch (m_usFitType)
            {
                case LabScanCalibration.FitType.CFIT_MIN:
                    if (m_iNofParams < 3)
                    {
                        return false;
                    }
                    pdOutValue = (m_pdOptimalParams[0] * Math.Exp(dInValue * m_pdOptimalParams[1])) + m_pdOptimalParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    if (m_iNofParams < 3)
                    {
                        return false;
                    }
                    pdOutValue = ((dInValue * dInValue) * m_pdOptimalParams[0])
                                 + (dInValue * m_pdOptimalParams[1]) + m_pdOptimalParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    if (m_iNofParams < 2)
                    {
                        return false;
                    }
                    pdOutValue = ((dInValue * dInValue) * m_pdOptimalParams[0])
                                 + (dInValue * m_pdOptimalParams[1]);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    if (m_iNofParams < 2)
                    {
                        return false;
                    }
                    pdOutValue = (dInValue * m_pdOptimalParams[0]) + m_pdOptimalParams[1];
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                    if (m_iNofParams < 1)
                    {
                        return false;
                    }
                    pdOutValue = dInValue * m_pdOptimalParams[0];
                    break;
                // Log types are fitted as straight lines on log outputs, so here the line is
                // exponentiated to give the value in original units.
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                    if (m_iNofParams < 2)
                    {
                        return false;
                    }
                    pdOutValue = Math.Exp((dInValue * m_pdOptimalParams[0]) + m_pdOptimalParams[1]);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    if (m_iNofParams < 1)
                    {
                        return false;
                    }
                    pdOutValue = Math.Exp(dInValue * m_pdOptimalParams[0]);
                    break;
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    if (m_iNofParams < 3)
                    {
                        return false;
                    }
                    pdOutValue = ((m_pdOptimalParams[0] * dInValue) / (dInValue + m_pdOptimalParams[1]))
                                 + m_pdOptimalParams[2];
                    break;
                // Interpolating types are recomputed from the stored points on each call, rather
                // than from a lookup table or from parameters.
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE:
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE_ZERO:
                    pdOutValue = CalculateIndivSplinePoint(dInValue);
                    break;
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER:
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER_ZERO:
                    pdOutValue = CalculateIndivLagrangeFirstOrder(dInValue);
                    break;
                case LabScanCalibration.FitType.CFIT_GAUSSIAN:
                    if (m_iNofParams < 3)
                    {
                        return false;
                    }
                    pdOutValue = m_pdOptimalParams[0]
                                 * Math.Exp(-Math.Pow(dInValue - m_pdOptimalParams[1], 2.0) / Math.Pow(m_pdOptimalParams[2], 2.0));
                    break;
                case LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN:
                    if (m_iNofParams < 3)
                    {
                        return false;
                    }
                    pdOutValue = 0.0;
                    for (var i = 0; i < m_ParamList.Count; i++)
                    {
                        pdOutValue += m_pdOptimalParams[iParam] * Math.Exp(-Math.Pow(dInValue - m_pdOptimalParams[iParam + 1], 2.0) / Math.Pow(m_pdOptimalParams[iParam + 2], 2.0));
                        iParam += 3;
                    }
                    break;
                case LabScanCalibration.FitType.CFIT_MULTI_CAUCHY:
                    if (m_iNofParams < 4)
                    {
                        return false;
                    }
                    pdOutValue = 0.0;
                    for (var i = 0; i < m_ParamList.Count; i++)
                    {
                        pdOutValue += m_pdOptimalParams[iParam] / (m_pdOptimalParams[iParam + 1]
                                                                + Math.Pow((dInValue - m_pdOptimalParams[iParam + 2]) / m_pdOptimalParams[iParam + 3], 2.0));
                        iParam += 4;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Straight-line interpolation for a single input, with the same edge extrapolation and
        /// zero clamp as the lookup-table version. It needs at least two sorted points. The
        /// validity flag is cleared during the computation and set again at the end.
        /// </summary>
        private double CalculateIndivLagrangeFirstOrder(double dInValue)
        {
            m_sFitStatus.bFitIsValid = false;
            var dInput = new double[m_wPtCount];
            var pdOutput = new double[m_wPtCount];
            int i;
            for (i = 0; i < m_wPtCount; i++)
            {
                dInput[i] = m_pcptPoints[i].GetInput();
                pdOutput[i] = m_pcptPoints[i].GetOutput();
            }
            double dResult, dSlope, dIntercept;
            // Inside the range, index is the first segment whose right end is at or beyond the
            // input. An input equal to the first point uses segment 0.
            if (dInValue >= dInput[0] && dInValue <= dInput[m_wPtCount - 1])
            {
                var index = 0;
                while (dInValue > dInput[index + 1])
                {
                    index++;
                }
                dSlope = (pdOutput[index] - pdOutput[index + 1]) / (dInput[index] - dInput[index + 1]);
                dResult = ((dInValue - dInput[index]) * dSlope) + pdOutput[index];
            }
            else if (dInValue < dInput[0])
            {
                dSlope = (pdOutput[0] - pdOutput[1]) / (dInput[0] - dInput[1]);
                dIntercept = pdOutput[0] - (dSlope * dInput[0]);
                dResult = (dInValue * dSlope) + dIntercept;
            }
            else
            {
                dSlope = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2]) / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
                dIntercept = pdOutput[m_wPtCount - 1] - (dSlope * dInput[m_wPtCount - 1]);
                dResult = (dInValue * dSlope) + dIntercept;
            }
            if (dResult < 0.0)
                dResult = 0.0;
            m_sFitStatus.bFitIsValid = true;
            return dResult;
        }

        /// <summary>
        /// Single-value form of CalculateSpline. It re-solves the whole natural-spline system on
        /// every call, so each prediction costs time linear in the number of points.
        /// </summary>
        private double CalculateIndivSplinePoint(double dInValue)
        {
            m_sFitStatus.bFitIsValid = false;
            var dInput = new double[m_wPtCount];
            var pdOutput = new double[m_wPtCount];
            var pdDiag = new double[m_wPtCount];
            var pdStep = new double[m_wPtCount];
            var pdSecondDeriv = new double[m_wPtCount];
            var pdRhs = new double[m_wPtCount];
            double dResult;
            double dValue;
            double dEdgeIntercept;
            double dEdgeSlope;
            for (var i = 0; i < m_wPtCount; i++)
                pdDiag[i] = pdStep[i] = pdSecondDeriv[i] = pdRhs[i] = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                dInput[i] = m_pcptPoints[i].GetInput();
                pdOutput[i] = m_pcptPoints[i].GetOutput();
            }
            for (var i = 1; i < (m_wPtCount - 1); i++)
                pdDiag[i] = 2.0 * (dInput[i + 1] - dInput[i - 1]);
            for (var i = 0; i < (m_wPtCount - 1); i++)
                pdStep[i] = dInput[i + 1] - dInput[i];
            for (var i = 1; i < (m_wPtCount - 1); i++)
                pdRhs[i] = 6.0 * (((pdOutput[i + 1] - pdOutput[i]) / pdStep[i])
                                 - ((pdOutput[i] - pdOutput[i - 1]) / pdStep[i - 1]));
            for (var i = 1; i < (m_wPtCount - 2); i++)
            {
                pdRhs[(i + 1)] = pdRhs[i + 1] - ((pdRhs[i] * pdStep[i]) / pdDiag[i]);
                pdDiag[(i + 1)] = pdDiag[i + 1] - ((pdStep[i] * pdStep[i]) / pdDiag[i]);
            }
            for (var i = m_wPtCount - 2; i > 0; i--)
                pdSecondDeriv[i] = (pdRhs[i] - (pdStep[i] * pdSecondDeriv[i + 1])) / pdDiag[i];
            // Same interior evaluation as the table version, but at the exact input instead of an
            // integer index.
            if (dInValue >= dInput[0] && dInValue <= dInput[m_wPtCount - 1])
            {
                var pos = 0;
                while (dInValue > dInput[pos + 1]) pos++;

                dValue = (dInValue - dInput[pos]) / pdStep[pos];
                dValue = (dValue * pdOutput[pos + 1]) + ((1.0 - dValue) * pdOutput[pos])
                       + (((pdStep[pos] * pdStep[pos]) * ((CubeMinusX(dValue) * pdSecondDeriv[pos + 1])
                                                      + CubeMinusX(1.0 - dValue) * pdSecondDeriv[pos])) / 6.0);
                dResult = dValue;
            }
            else if (dInValue < dInput[0])
            {
                dEdgeSlope = (pdOutput[0] - pdOutput[1]) / (dInput[0] - dInput[1]);
                dEdgeIntercept = pdOutput[0] - (dEdgeSlope * dInput[0]);
                dResult = (dInValue * dEdgeSlope) + dEdgeIntercept;
            }
            else
            {
                dEdgeSlope = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2])
                       / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
                dEdgeIntercept = pdOutput[m_wPtCount - 1] - (dEdgeSlope * dInput[m_wPtCount - 1]);
                dResult = (dInValue * dEdgeSlope) + dEdgeIntercept;
            }
            if (dResult < 0.0)
            {
                dResult = 0.0;
            }
            m_sFitStatus.bFitIsValid = true;
            return dResult;
        }

        /// <summary>
        /// x cubed minus x. It is zero at both segment ends (t = 0 and t = 1), so the curvature
        /// terms vanish at the points and the spline passes through them. At t = 0.5 it is -0.375.
        /// </summary>
        private static double CubeMinusX(double x)
        {
            return (x * x * x) - x;
        }

        /// <summary>
        /// Leaves both outputs unchanged when there are no points or the position is past the end.
        /// </summary>
        public void GetPairValue(int wPos, ref double pdXvalue, ref double pdYvalue)
        {
            if (m_pcptPoints == null)
                return;
            if (wPos >= m_wPtCount)
                return;
            pdXvalue = m_pcptPoints[wPos].GetInput();
            pdYvalue = m_pcptPoints[wPos].GetOutput();
        }

        /// <summary>
        /// Stable insertion sort of the point references by ascending input. Points with equal
        /// inputs keep their relative order.
        /// </summary>
        public void SortPairs()
        {
            if (m_pcptPoints == null || m_wPtCount == 0)
            {
                return;
            }
            for (var i = 1; i < m_wPtCount; i++)
            {
                var datum = m_pcptPoints[i];
                var dInput = m_pcptPoints[i].GetInput();
                var j = i - 1;
                // Shifts larger inputs one slot to the right until the insertion place for the
                // current point is found.
                while (j >= 0 && m_pcptPoints[j].GetInput() > dInput)
                {
                    m_pcptPoints[j + 1] = m_pcptPoints[j];
                    j--;
                }
                m_pcptPoints[j + 1] = datum;
            }
        }

        /// <summary>
        /// Holds whether the stored parameters or points may be used for prediction.
        /// </summary>
        private struct FITSTATUS
        {
            public bool bFitIsValid;
        }
    }
}
