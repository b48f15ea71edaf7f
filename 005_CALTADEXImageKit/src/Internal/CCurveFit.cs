using System;
using System.Collections.Generic;
using System.Linq;

namespace CALTADEX.ImageKit.Internal
{
    internal class CCurveFit
    {
        private const double INCREMENT = 0.001;
        private const int ITBOUND = 10;
        private const double MAX_DAMPING = 1000000.0;
        private const int MAX_ITERATIONS = 256;
        private readonly double m_dEpsAngle;
        private readonly double m_dEpsConvergence;
        private int m_iNofParams;
        private CCurvePt[] m_pcptPoints;
        private double[] m_pdFitParams;
        private double[] m_pdLowerParams;
        private double[] m_pdOptimalParams;
        private double[] m_pdUpperParams;
        private double[] m_ppdBas;
        private FITSTATUS m_sFitStatus;
        private LabScanCalibration.FitType m_usFitType;
        private int m_wPtCount;

        private readonly List<double> m_ParamList = new List<double>();

        public CCurveFit()
        {
            m_dEpsConvergence = 1.0E-5;
            m_dEpsAngle = 1.0E-10;
        }

        public double[] GetOptimalParameters()
        {
            return m_pdOptimalParams;
        }

        public void ClearSamplePairs()
        {
            m_sFitStatus.bFitIsValid = false;
            m_pcptPoints = null;
            m_wPtCount = 0;
        }

        public void SetSamplePairs(CCurvePt[] pcptPoints, int wPtCount)
        {
            m_sFitStatus.bFitIsValid = false;
            m_pcptPoints = new CCurvePt[wPtCount];
            m_wPtCount = wPtCount;
            FakeMemCopy(m_pcptPoints, pcptPoints, wPtCount);
        }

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
        public void SetUpCubicFit()
        {
            SortPairs();
            m_usFitType = LabScanCalibration.FitType.CFIT_CUBICSPLINE;
            for (var i = 0; i < m_wPtCount; i++)
                m_pcptPoints[i].SetOutlier(false);
            m_sFitStatus.bFitIsValid = true;
        }
        public void AddOrigin()
        {
            AddSamplePair(0.0, 0.0);
        }

        private void AddSamplePair(double dInput, double dOutput)
        {
            m_sFitStatus.bFitIsValid = false;
            for (var i = 0; i < m_wPtCount; i++)
                if (FLOATS_EQUAL(m_pcptPoints[i].GetInput(), dInput))
                    throw new NotSupportedException("This point has already been added");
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

        private static bool FLOATS_EQUAL(double a, double b)
        {
            return Math.Abs(a - b) < 1.0E-5;
        }
        public void Fit(LabScanCalibration.FitType usFitType, ref double pdFinalErr, double[] pdLookup,
            int sizeof_lookup, bool bMsg)
        {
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
            SortPairs();
            for (var i = 0; i < m_wPtCount; i++)
                m_pcptPoints[i].SetOutlier(false);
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

            CalculateCurve(ref pdFinalErr);
        }

        private void CalculateCurve(ref double pdFinalErr)
        {
            m_sFitStatus.bFitIsValid = false;
            double[] ptr;
            if ((m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN) ||
                (m_usFitType == LabScanCalibration.FitType.CFIT_MULTI_CAUCHY))
            {
                ptr = new double[m_ParamList.Count];
            }
            else
            {
                ptr = new double[3];
            }
            double num;
            double num2;
            var zeroOutputs = m_pcptPoints.Take(m_wPtCount).Select(point => FLOATS_EQUAL(point.GetOutput(), 0.0)).ToArray();
            switch (m_usFitType)
            {
                default:
                    return;
                case LabScanCalibration.FitType.CFIT_MIN:
                    ptr[1] = -Math.Log(Math.Abs(m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput())) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    ptr[0] = 500.0;
                    ptr[2] = 20.0;
                    SetFunctionParameters(ptr, 3);
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    ptr[0] = 0.25;
                    ptr[1] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()) / 10.0;
                    ptr[2] = m_pcptPoints[m_wPtCount - 2].GetOutput();
                    SetFunctionParameters(ptr, 3);
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    ptr[0] = 0.25;
                    ptr[1] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()) / 10.0;
                    SetFunctionParameters(ptr, 2);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    ptr[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    ptr[1] = m_pcptPoints[0].GetOutput();
                    SetFunctionParameters(ptr, 2);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                    ptr[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                        (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                    SetFunctionParameters(ptr, 1);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                    {
                        for (var i = 0; i < m_wPtCount; i++)
                        {
                            double output;
                            if (FLOATS_EQUAL(m_pcptPoints[i].GetOutput(), 0.0))
                            {
                                output = 0.0;
                            }
                            else
                            {
                                output = Math.Log(m_pcptPoints[i].GetOutput());
                            }
                            m_pcptPoints[i].SetOutput(output);
                        }
                        ptr[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                            (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                        ptr[1] = m_pcptPoints[0].GetOutput();
                        SetFunctionParameters(ptr, 2);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    {
                        for (var i = 0; i < m_wPtCount; i++)
                        {
                            double output;
                            if (FLOATS_EQUAL(m_pcptPoints[i].GetOutput(), 0.0))
                            {
                                output = 0.0;
                            }
                            else
                            {
                                output = Math.Log(m_pcptPoints[i].GetOutput());
                            }
                            m_pcptPoints[i].SetOutput(output);
                        }
                        ptr[0] = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[0].GetOutput()) /
                            (m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[0].GetInput());
                        SetFunctionParameters(ptr, 1);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    {
                        double d;
                        if (m_pcptPoints[0].GetOutput() > m_pcptPoints[m_wPtCount - 1].GetOutput())
                        {
                            d = (m_pcptPoints[m_wPtCount - 1].GetOutput() - m_pcptPoints[m_wPtCount - 2].GetOutput()) / Math.Log(Math.Abs(m_pcptPoints[m_wPtCount - 1].GetInput() - m_pcptPoints[m_wPtCount - 2].GetInput()));
                        }
                        else
                        {
                            d = (m_pcptPoints[0].GetOutput() - m_pcptPoints[1].GetOutput()) / Math.Log(Math.Abs(m_pcptPoints[0].GetInput() - m_pcptPoints[1].GetInput()));
                        }
                        ptr[0] = d;
                        ptr[1] = 100.0 * (m_pcptPoints[1].GetInput() - m_pcptPoints[0].GetInput()) / (m_pcptPoints[1].GetOutput() - m_pcptPoints[0].GetOutput());
                        ptr[2] = Math.Max(m_pcptPoints[0].GetOutput(), m_pcptPoints[m_wPtCount - 1].GetOutput());
                        SetFunctionParameters(ptr, 3);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_GAUSSIAN:
                    {
                        ptr[0] = m_pcptPoints[(m_wPtCount - 1) / 2].GetOutput();
                        ptr[1] = (m_wPtCount - 1) / 2;
                        var sidePoint = Math.Max(0, (m_wPtCount - 1) / 2 - 5);
                        var num4 = Math.Log(ptr[0] / m_pcptPoints[sidePoint].GetOutput());
                        var num5 = Math.Sqrt(num4);
                        ptr[2] = Math.Abs((sidePoint
                                           - ptr[1]) / num5);
                        SetFunctionParameters(ptr, 3);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN:
                case LabScanCalibration.FitType.CFIT_MULTI_CAUCHY:
                    {
                        for (var i = 0; i < m_ParamList.Count; i++)
                        {
                            ptr[i] = m_ParamList[i];
                        }
                        SetFunctionParameters(ptr, m_ParamList.Count);
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE:
                case LabScanCalibration.FitType.CFIT_CUBICSPLINE_ZERO:
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER:
                case LabScanCalibration.FitType.CFIT_LAGRANGE_FIRST_ORDER_ZERO:
                    return;
            }
            SetLowerParameters(-100000.0);
            SetUpperParameters(100000.0);
            var fitType = m_usFitType;
            if ((fitType == LabScanCalibration.FitType.CFIT_MICHAELIS) ||
                (fitType == LabScanCalibration.FitType.CFIT_GAUSSIAN) ||
                (fitType == LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN) ||
                (fitType == LabScanCalibration.FitType.CFIT_MULTI_CAUCHY))
            {
                num2 = 1.0;
                num = 1.0;
            }
            else
            {
                if (Math.Abs(m_pcptPoints[m_wPtCount - 1].GetInput()) > Math.Abs(m_pcptPoints[0].GetInput()))
                {
                    num2 = 100.0 / m_pcptPoints[m_wPtCount - 1].GetInput();
                }
                else if (m_pcptPoints[0].GetInput() > 0.0)
                {
                    num2 = 100.0 / m_pcptPoints[0].GetInput();
                }
                else
                {
                    num2 = 1.0;
                }
                if (Math.Abs(m_pcptPoints[0].GetOutput()) > Math.Abs(m_pcptPoints[m_wPtCount - 1].GetOutput()))
                {
                    num = 100.0 / m_pcptPoints[0].GetOutput();
                }
                else if (m_pcptPoints[m_wPtCount - 1].GetOutput() > 0.0)
                {
                    num = 100.0 / m_pcptPoints[m_wPtCount - 1].GetOutput();
                }
                else
                {
                    num = 1.0;
                }
                for (var i = 0; i < m_wPtCount; i++)
                {
                    m_pcptPoints[i].ScaleInput(num2);
                    m_pcptPoints[i].ScaleOutput(num);
                }
            }
            m_sFitStatus.bFitIsValid = Search();
            FinalOutput(num2, num, ref pdFinalErr);
            num2 = 1.0 / num2;
            num = 1.0 / num;
            for (var i = 0; i < m_wPtCount; i++)
            {
                m_pcptPoints[i].ScaleInput(num2);
                m_pcptPoints[i].ScaleOutput(num);
            }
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

        private void FinalOutput(double dXscale, double dYscale, ref double pdFinalErr)
        {
            var ptr = new double[m_wPtCount];
            var ptr2 = new double[m_wPtCount];
            for (var i = 0; i < m_wPtCount; i++)
            {
                ptr[i] = Predict(i, m_pdOptimalParams);
                ptr2[i] = ptr[i] - m_pcptPoints[i].GetOutput();
            }
            var num = 0.0;
            var num2 = 0.0;
            var d = 0.0;
            var num3 = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
                num3 += m_pcptPoints[i].GetOutput();
            num3 /= m_wPtCount;

            for (var i = 0; i < m_wPtCount; i++)
            {
                d = Predict(i, m_pdOptimalParams);
                num += Math.Pow(m_pcptPoints[i].GetOutput() - d, 2.0);
                num2 += Math.Pow(m_pcptPoints[i].GetOutput() - num3, 2.0);
            }
            if (FLOATS_EQUAL(num2, 0.0))
            {
                pdFinalErr = 1.0;
            }
            else
            {
                pdFinalErr = 1.0 - (num / num2);
            }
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

        private bool Search()
        {
            bool flag;
            bool flag3;
            var num = 0;
            var num2 = INCREMENT;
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
            var num3 = CalcSquareSum(dCurrentParams);
            var dSquare = num3;
            do
            {
                flag = false;
                flag3 = Explore(dCurrentParams, dScale, dEig, pdBuf);
                num++;
                if (flag3)
                {
                    for (; (num2 <= MAX_DAMPING) && !flag; num2 *= 10.0)
                    {
                        Find(dCurrentParams, pdNewParams, num2, dScale, dEig, pdBuf);
                        if (!Inside(pdNewParams)) continue;

                        var num5 = CalcSquareSum(pdNewParams);
                        if (num5 >= num3) continue;

                        FakeMemCopy(dPrevParams, dCurrentParams, m_iNofParams);
                        FakeMemCopy(dCurrentParams, pdNewParams, m_iNofParams);
                        dSquare = num3;
                        num3 = num5;
                        num2 /= 100.0;
                        flag = true;
                    }
                }
            } while (((num < MAX_ITERATIONS) && flag) && Significant(dSquare, num3));
            if (flag)
            {
                flag3 = Explore(dCurrentParams, dScale, dEig, pdBuf);
            }
            if (flag3)
            {
                Find(dCurrentParams, pdNewParams, num2, dScale, dEig, pdBuf);
                Significant(num3, num3);
            }
            FakeMemCopy(m_pdOptimalParams, dCurrentParams, m_iNofParams);
            if (num3 < INCREMENT)
            {
                return true;
            }
            return flag;
        }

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

        private void Find(double[] pdCurrentParams, double[] pdNewParams, double dDampFactor, double[] pdDScale,
            double[] pdEig, double[] pdGrad)
        {
            double num;
            var ptrArray = new double[m_iNofParams][];
            for (var i = 0; i < m_iNofParams; i++)
            {
                ptrArray[i] = new double[m_iNofParams];
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                for (var j = 0; j < m_iNofParams; j++)
                {
                    num = 0.0;
                    for (var k = 0; k < m_iNofParams; k++)
                    {
                        if ((dDampFactor > 0.0) || (FLOATS_EQUAL(dDampFactor, 0.0) && (pdEig[k] > 1E-6)))
                        {
                            num += (((m_ppdBas[i * m_iNofParams + k] * m_ppdBas[j * m_iNofParams + k])
                                     / pdDScale[i]) / pdDScale[j]) / (pdEig[k] + dDampFactor);
                        }
                    }
                    ptrArray[i][j] = ptrArray[j][i] = num;
                }
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                num = 0.0;
                for (var j = 0; j < m_iNofParams; j++)
                {
                    num -= ptrArray[i][j] * pdGrad[j];
                }
                pdNewParams[i] = pdCurrentParams[i] + num;
            }
        }

        private bool Explore(double[] pdCurrentParams, double[] pdDScale, double[] pdEig, double[] pdGrad)
        {
            var pdDx = new double[m_iNofParams];
            var ptrArray = new double[m_iNofParams][];
            var ptrArray2 = new double[m_iNofParams][];
            var flag = true;
            for (var i = 0; i < m_iNofParams; i++)
            {
                ptrArray[i] = new double[m_iNofParams];
                ptrArray2[i] = new double[m_iNofParams];
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                for (var j = i; j < m_iNofParams; j++)
                {
                    ptrArray[i][j] = 0.0;
                }
                pdGrad[i] = 0.0;
            }
            for (var i = 0; i < m_wPtCount; i++)
            {
                Derivative(i, pdCurrentParams, pdDx);
                for (var j = 0; j < m_iNofParams; j++)
                {
                    for (var k = j; k < m_iNofParams; k++)
                    {
                        ptrArray[j][k] += pdDx[j] * pdDx[k];
                    }
                    pdGrad[j] += pdDx[j] * (Predict(i, pdCurrentParams) - m_pcptPoints[i].GetOutput());
                }
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                pdDScale[i] = Math.Sqrt(ptrArray[i][i]);
                if (FLOATS_EQUAL(pdDScale[i], 0.0)) flag = false;
                for (var j = 0; j < i; j++)
                {
                    ptrArray[i][j] = ptrArray[j][i];
                }
            }
            if (flag)
            {
                for (var i = 0; i < m_iNofParams; i++)
                {
                    for (var j = i; j < m_iNofParams; j++)
                    {
                        ptrArray2[i][j] = ptrArray[i][j] / pdDScale[i] / pdDScale[j];
                        ptrArray2[j][i] = ptrArray2[i][j];
                    }
                }
                for (var i = 0; i < m_iNofParams; i++)
                {
                    for (var j = 0; j < m_iNofParams; j++)
                    {
                        m_ppdBas[i * m_iNofParams + j] = ptrArray2[i][j];
                    }
                }
                Decompose(pdEig);
            }

            return flag;
        }

        private void Decompose(double[] pdEig)
        {
            double num2, num3, num4, num5, num6, num7, num8, num15;
            var num = 0;
            var num9 = m_iNofParams * (m_iNofParams - 1) / 2;
            var num10 = num9;
            do
            {
                num++;
                for (var i = 0; i < (m_iNofParams - 1); i++)
                {
                    for (var j = i + 1; j < m_iNofParams; j++)
                    {
                        var num11 = 0.0;
                        num5 = num11;
                        num6 = num11;
                        num7 = num11;
                        for (var k = 0; k < m_iNofParams; k++)
                        {
                            num4 = m_ppdBas[k * m_iNofParams + i];
                            num3 = m_ppdBas[k * m_iNofParams + j];
                            num7 += num4 * num3;
                            num6 += num4 * num4;
                            num5 += num3 * num3;
                        }
                        var num12 = Math.Sqrt(num6 * num5);
                        if (num12 > 0.0)
                        {
                            num15 = Math.Abs(num7 / num12);
                        }
                        else
                        {
                            num15 = 0.0;
                        }
                        var num13 = num7 + num7;
                        var num14 = num6 - num5;
                        if ((num15 > m_dEpsAngle) || (num14 < 0.0))
                        {
                            double num16;
                            if (Math.Abs(num14) >= Math.Abs(num13))
                            {
                                num8 = Math.Abs(num13 / num14);
                                num2 = 1.0 / Math.Sqrt(1.0 + (num8 * num8));
                                num16 = num8 * num2;
                            }
                            else
                            {
                                num8 = Math.Abs(num14 / num13);
                                num16 = 1.0 / Math.Sqrt(1.0 + (num8 * num8));
                                num2 = num16 * num8;
                            }
                            num2 = Math.Sqrt((1.0 + num2) / 2.0);
                            num16 /= 2.0 * num2;
                            if (num14 < 0.0)
                            {
                                num12 = num2;
                                num2 = num16;
                                num16 = num12;
                            }
                            if (num13 < 0.0)
                            {
                                num16 = -num16;
                            }
                            for (var l = 0; l < m_iNofParams; l++)
                            {
                                num12 = m_ppdBas[l * m_iNofParams + i];
                                m_ppdBas[l * m_iNofParams + i] = (m_ppdBas[l * m_iNofParams + j] * num16)
                                                                 + (num12 * num2);
                                m_ppdBas[l * m_iNofParams + j] = (m_ppdBas[l * m_iNofParams + j] * num2)
                                                                 - (num12 * num16);
                            }
                            num10 = num9;
                        }
                        else
                        {
                            num10--;
                        }
                    }
                }
            } while ((num10 > 0L) && (num < ITBOUND));
            for (var i = 0; i < m_iNofParams; i++)
            {
                pdEig[i] = 0.0;
                for (var j = 0; j < m_iNofParams; j++)
                {
                    pdEig[i] += m_ppdBas[j * m_iNofParams + i] * m_ppdBas[j * m_iNofParams + i];
                }
                pdEig[i] = Math.Sqrt(pdEig[i]);
            }
            for (var i = 0; i < m_iNofParams; i++)
            {
                if (FLOATS_EQUAL(pdEig[i], 0.0)) continue;

                for (var j = 0; j < m_iNofParams; j++)
                {
                    m_ppdBas[j * m_iNofParams + i] /= pdEig[i];
                }
            }
        }

        private void Derivative(int iPos, double[] pdCurrentParams, double[] pdDiff)
        {
            var pdPar = new double[m_iNofParams];
            var pdMpar = new double[m_iNofParams];
            FakeMemCopy(pdPar, pdCurrentParams, m_iNofParams);
            FakeMemCopy(pdMpar, pdCurrentParams, m_iNofParams);
            double num;
            double num2;
            for (var i = 0; i < m_iNofParams; i++)
            {
                num2 = pdCurrentParams[i];
                num = FLOATS_EQUAL(num2, 0.0) ? INCREMENT : (INCREMENT * num2);
                pdPar[i] = num2 + num;
                pdMpar[i] = num2 - num;
                var num3 = Predict(iPos, pdPar);
                var num4 = Predict(iPos, pdMpar);
                pdDiff[i] = ((num3 - num4) / 2.0) / num;
                pdPar[i] = pdMpar[i] = num2;
            }
        }

        private double CalcSquareSum(double[] pdCurrentParams)
        {
            double num;
            var num2 = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                num = Predict(i, pdCurrentParams) - m_pcptPoints[i].GetOutput();
                if (FLOATS_EQUAL(num, 0.0)) continue;

                num2 += num * num;
            }
            return num2;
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

        private void SetFunctionParameters(double[] pdParams, int iNofParams)
        {
            if (pdParams == null)
            {
                return;
            }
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
                double[] noParams = null;
                m_pdOptimalParams = null;
                m_pdFitParams = m_pdLowerParams = m_pdUpperParams = noParams;
                return;
            }
            m_iNofParams = iNofParams;
            FakeMemCopy(m_pdFitParams, pdParams, iNofParams);
        }

        private void CalculateLagrangeFirstOrder(double[] pdLookup, int sizeof_lookup)
        {
            m_sFitStatus.bFitIsValid = false;
            var pdInput = new double[m_wPtCount];
            var pdOutput = new double[m_wPtCount];
            int num;
            double num2, num3, num5;
            for (num = 0; num < m_wPtCount; num++)
            {
                pdInput[num] = m_pcptPoints[num].GetInput();
                pdOutput[num] = m_pcptPoints[num].GetOutput();
            }
            int pos = 0;
            long num4 = (long)pdInput[0];
            while (num4 < pdInput[m_wPtCount - 1])
            {
                while (num4 > pdInput[pos + 1]) pos++;
                num5 = (pdOutput[pos] - pdOutput[pos + 1]) / (pdInput[pos] - pdInput[pos + 1]);
                pdLookup[num4] = ((num4 - pdInput[pos]) * num5) + pdOutput[pos];
                pos = 0;
                num4++;
            }
            num3 = (pdOutput[0] - pdOutput[1]) / (pdInput[0] - pdInput[1]);
            num2 = pdOutput[0] - (num3 * pdInput[0]);
            for (long i = 0L; i < pdInput[0]; i++)
                pdLookup[i] = (i * num3) + num2;
            num3 = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2])
                / (pdInput[m_wPtCount - 1] - pdInput[m_wPtCount - 2]);
            num2 = pdOutput[m_wPtCount - 1] - (num3 * pdInput[m_wPtCount - 1]);
            for (var i = (long)pdInput[m_wPtCount - 1]; i < sizeof_lookup; i++)
                pdLookup[i] = (i * num3) + num2;
            for (var i = 0L; i < sizeof_lookup; i++)
            {
                if (pdLookup[i] < 0.0)
                {
                    pdLookup[i] = 0.0;
                }
            }
            m_sFitStatus.bFitIsValid = true;
        }

        private void CalculateSpline(double[] m_pdSplineLookup, int sizeof_lookup)
        {
            m_sFitStatus.bFitIsValid = false;
            var dInput = new double[m_wPtCount];
            var ptr2 = new double[m_wPtCount];
            var ptr3 = new double[m_wPtCount];
            var ptr4 = new double[m_wPtCount];
            var ptr5 = new double[m_wPtCount];
            var ptr6 = new double[m_wPtCount];
            for (var i = 0; i < m_wPtCount; i++)
                ptr3[i] = ptr4[i] = ptr5[i] = ptr6[i] = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                dInput[i] = m_pcptPoints[i].GetInput();
                ptr2[i] = m_pcptPoints[i].GetOutput();
            }
            for (var i = 1; i < (m_wPtCount - 1); i++)
                ptr3[i] = 2.0 * (dInput[i + 1] - dInput[i - 1]);
            for (var i = 0; i < (m_wPtCount - 1); i++)
                ptr4[i] = dInput[i + 1] - dInput[i];
            for (var i = 1; i < (m_wPtCount - 1); i++)
                ptr6[i] = 6.0 * (((ptr2[i + 1] - ptr2[i]) / ptr4[i])
                                 - ((ptr2[i] - ptr2[i - 1]) / ptr4[i - 1]));
            for (var i = 1; i < (m_wPtCount - 2); i++)
            {
                ptr6[(i + 1)] = ptr6[i + 1] - ((ptr6[i] * ptr4[i]) / ptr3[i]);
                ptr3[(i + 1)] = ptr3[i + 1] - ((ptr4[i] * ptr4[i]) / ptr3[i]);
            }
            for (var i = m_wPtCount - 2; i > 0; i--)
                ptr5[i] = (ptr6[i] - (ptr4[i] * ptr5[i + 1])) / ptr3[i];
            int pos = 0;
            long curr = (long)dInput[0];
            while (curr < dInput[m_wPtCount - 1])
            {
                while (curr > dInput[pos + 1]) pos++;

                var num3 = (curr - dInput[pos]) / ptr4[pos];
                num3 = (num3 * ptr2[pos + 1]) + ((1.0 - num3) * ptr2[pos])
                       + (((ptr4[pos] * ptr4[pos]) * ((CubeMinusX(num3) * ptr5[pos + 1])
                                                      + CubeMinusX(1.0 - num3) * ptr5[pos])) / 6.0);
                m_pdSplineLookup[curr] = num3;
                pos = 0;
                curr++;
            }
            var num4 = (ptr2[0] - ptr2[1]) / (dInput[0] - dInput[1]);
            var num5 = ptr2[0] - (num4 * dInput[0]);
            for (long i = 0; i < dInput[0]; i++)
            {
                m_pdSplineLookup[i] = (i * num4) + num5;
            }
            num4 = (ptr2[m_wPtCount - 1] - ptr2[m_wPtCount - 2])
                   / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
            num5 = ptr2[m_wPtCount - 1] - (num4 * dInput[m_wPtCount - 1]);
            for (var i = (long)dInput[m_wPtCount - 1]; i < sizeof_lookup; i++)
                m_pdSplineLookup[i] = (i * num4) + num5;
            for (var i = 0L; i < sizeof_lookup; i++)
            {
                if (m_pdSplineLookup[i] < 0.0)
                {
                    m_pdSplineLookup[i] = 0.0;
                }
            }
            m_sFitStatus.bFitIsValid = true;
        }

        public void RemoveOrigin()
        {
            DeleteSamplePair(0.0);
            m_sFitStatus.bFitIsValid = true;
        }

        private void DeleteSamplePair(double dInputValue)
        {
            var wPos = ExistsSamplePair(dInputValue);
            if (wPos >= 0)
                DeleteSamplePair(wPos);
        }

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

        private static void FakeMemCopy(CCurvePt[] dest, CCurvePt[] source, int count)
        {
            for (var i = 0; i < count; i++)
            {
                dest[i] = source[i].Clone();
            }
        }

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

        public void GetOutputPrediction(double dInputValue, out double pdOutputValue)
        {
            pdOutputValue = dInputValue;
            if (!m_sFitStatus.bFitIsValid)
                return;
            if (!Predict(ref pdOutputValue, dInputValue)) return;
            if (pdOutputValue < 0.0)
            {
                pdOutputValue = 0.0;
            }
        }

        private double Predict(int wPos, double[] pdCurrentParams)
        {
            double num = 0.0;
            var num2 = m_pcptPoints[wPos].GetInput();
            int num3 = 0;
            switch (m_usFitType)
            {
                case LabScanCalibration.FitType.CFIT_MIN:
                    num = (pdCurrentParams[0] * Math.Exp(num2 * pdCurrentParams[1])) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
                    num = ((num2 * num2) * pdCurrentParams[0]) + (num2 * pdCurrentParams[1]) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
                    num = ((num2 * num2) * pdCurrentParams[0]) + (num2 * pdCurrentParams[1]);
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR:
                case LabScanCalibration.FitType.CFIT_LINEARLOG:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
                    num = (num2 * pdCurrentParams[0]) + pdCurrentParams[1];
                    break;
                case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
                case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
                case LabScanCalibration.FitType.CFIT_LINEARLOG_ZERO:
                    num = num2 * pdCurrentParams[0];
                    break;
                case LabScanCalibration.FitType.CFIT_MICHAELIS:
                    num = ((pdCurrentParams[0] * num2) / (num2 + pdCurrentParams[1])) + pdCurrentParams[2];
                    break;
                case LabScanCalibration.FitType.CFIT_GAUSSIAN:
                    num = pdCurrentParams[0] * Math.Exp(-Math.Pow(num2 - pdCurrentParams[1], 2.0) / Math.Pow(pdCurrentParams[2], 2.0));
                    break;
                case LabScanCalibration.FitType.CFIT_MULTI_GAUSSIAN:
                    {
                        num = 0.0;
                        num3 = 0;
                        while (num3 < m_iNofParams)
                        {
                            var power = -Math.Pow(num2 - pdCurrentParams[num3 + 1], 2.0) / Math.Pow(pdCurrentParams[num3 + 2], 2.0);
                            var num5 = 0.0;
                            if (power > -300.0)
                                num5 = Math.Exp(power);
                            num += pdCurrentParams[num3] * num5;
                            num3 += 3;
                        }
                        break;
                    }
                case LabScanCalibration.FitType.CFIT_MULTI_CAUCHY:
                    {
                        num = 0.0;
                        num3 = 0;
                        while (num3 < m_iNofParams)
                        {
                            num += pdCurrentParams[num3] / (pdCurrentParams[num3 + 1] + Math.Pow((num2 - pdCurrentParams[num3 + 2]) / pdCurrentParams[num3 + 3], 2.0));
                            num3 += 4;
                        }
                        break;
                    }
            }
            return num;
        }

        private bool Predict(ref double pdOutValue, double dInValue)
        {
            var num = 0;
            var usFitType = m_usFitType;
            switch (usFitType)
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
                        pdOutValue += m_pdOptimalParams[num] * Math.Exp(-Math.Pow(dInValue - m_pdOptimalParams[num + 1], 2.0) / Math.Pow(m_pdOptimalParams[num + 2], 2.0));
                        num += 3;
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
                        pdOutValue += m_pdOptimalParams[num] / (m_pdOptimalParams[num + 1]
                                                                + Math.Pow((dInValue - m_pdOptimalParams[num + 2]) / m_pdOptimalParams[num + 3], 2.0));
                        num += 4;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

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
            double num, num2, num3;
            if (dInValue >= dInput[0] && dInValue <= dInput[m_wPtCount - 1])
            {
                var index = 0;
                while (dInValue > dInput[index + 1])
                {
                    index++;
                }
                num2 = (pdOutput[index] - pdOutput[index + 1]) / (dInput[index] - dInput[index + 1]);
                num = ((dInValue - dInput[index]) * num2) + pdOutput[index];
            }
            else if (dInValue < dInput[0])
            {
                num2 = (pdOutput[0] - pdOutput[1]) / (dInput[0] - dInput[1]);
                num3 = pdOutput[0] - (num2 * dInput[0]);
                num = (dInValue * num2) + num3;
            }
            else
            {
                num2 = (pdOutput[m_wPtCount - 1] - pdOutput[m_wPtCount - 2]) / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
                num3 = pdOutput[m_wPtCount - 1] - (num2 * dInput[m_wPtCount - 1]);
                num = (dInValue * num2) + num3;
            }
            if (num < 0.0)
                num = 0.0;
            m_sFitStatus.bFitIsValid = true;
            return num;
        }

        private double CalculateIndivSplinePoint(double dInValue)
        {
            m_sFitStatus.bFitIsValid = false;
            var dInput = new double[m_wPtCount];
            var ptr3 = new double[m_wPtCount];
            var ptr4 = new double[m_wPtCount];
            var ptr5 = new double[m_wPtCount];
            var ptr6 = new double[m_wPtCount];
            var ptr7 = new double[m_wPtCount];
            double num;
            double num2;
            double num3;
            double num4;
            for (var i = 0; i < m_wPtCount; i++)
                ptr4[i] = ptr5[i] = ptr6[i] = ptr7[i] = 0.0;
            for (var i = 0; i < m_wPtCount; i++)
            {
                dInput[i] = m_pcptPoints[i].GetInput();
                ptr3[i] = m_pcptPoints[i].GetOutput();
            }
            for (var i = 1; i < (m_wPtCount - 1); i++)
                ptr4[i] = 2.0 * (dInput[i + 1] - dInput[i - 1]);
            for (var i = 0; i < (m_wPtCount - 1); i++)
                ptr5[i] = dInput[i + 1] - dInput[i];
            for (var i = 1; i < (m_wPtCount - 1); i++)
                ptr7[i] = 6.0 * (((ptr3[i + 1] - ptr3[i]) / ptr5[i])
                                 - ((ptr3[i] - ptr3[i - 1]) / ptr5[i - 1]));
            for (var i = 1; i < (m_wPtCount - 2); i++)
            {
                ptr7[(i + 1)] = ptr7[i + 1] - ((ptr7[i] * ptr5[i]) / ptr4[i]);
                ptr4[(i + 1)] = ptr4[i + 1] - ((ptr5[i] * ptr5[i]) / ptr4[i]);
            }
            for (var i = m_wPtCount - 2; i > 0; i--)
                ptr6[i] = (ptr7[i] - (ptr5[i] * ptr6[i + 1])) / ptr4[i];
            if (dInValue >= dInput[0] && dInValue <= dInput[m_wPtCount - 1])
            {
                var pos = 0;
                while (dInValue > dInput[pos + 1]) pos++;

                num2 = (dInValue - dInput[pos]) / ptr5[pos];
                num2 = (num2 * ptr3[pos + 1]) + ((1.0 - num2) * ptr3[pos])
                       + (((ptr5[pos] * ptr5[pos]) * ((CubeMinusX(num2) * ptr6[pos + 1])
                                                      + CubeMinusX(1.0 - num2) * ptr6[pos])) / 6.0);
                num = num2;
            }
            else if (dInValue < dInput[0])
            {
                num4 = (ptr3[0] - ptr3[1]) / (dInput[0] - dInput[1]);
                num3 = ptr3[0] - (num4 * dInput[0]);
                num = (dInValue * num4) + num3;
            }
            else
            {
                num4 = (ptr3[m_wPtCount - 1] - ptr3[m_wPtCount - 2])
                       / (dInput[m_wPtCount - 1] - dInput[m_wPtCount - 2]);
                num3 = ptr3[m_wPtCount - 1] - (num4 * dInput[m_wPtCount - 1]);
                num = (dInValue * num4) + num3;
            }
            if (num < 0.0)
            {
                num = 0.0;
            }
            m_sFitStatus.bFitIsValid = true;
            return num;
        }

        private static double CubeMinusX(double x)
        {
            return (x * x * x) - x;
        }

        public void GetPairValue(int wPos, ref double pdXvalue, ref double pdYvalue)
        {
            if (m_pcptPoints == null)
                return;
            if (wPos >= m_wPtCount)
                return;
            pdXvalue = m_pcptPoints[wPos].GetInput();
            pdYvalue = m_pcptPoints[wPos].GetOutput();
        }

        public void SortPairs()
        {
            if (m_pcptPoints == null || m_wPtCount == 0)
            {
                return;
            }
            for (var i = 1; i < m_wPtCount; i++)
            {
                var datum = m_pcptPoints[i];
                var num2 = m_pcptPoints[i].GetInput();
                var num3 = i - 1;
                while (num3 >= 0 && m_pcptPoints[num3].GetInput() > num2)
                {
                    m_pcptPoints[num3 + 1] = m_pcptPoints[num3];
                    num3--;
                }
                m_pcptPoints[num3 + 1] = datum;
            }
        }

        private struct FITSTATUS
        {
            public bool bFitIsValid;
        }
    }
}
