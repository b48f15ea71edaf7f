namespace CALTADEX.ImageKit.Internal
{
    class CCurvePt
    {
        private double m_dOutput;                // The Calibrated value.

        private double m_dInput;                // The uncalibrated input value.

        private bool m_bOutlier;            // Set when this point is an outlier and didn't count.



        //----------------------------------------

        // Set the input value i.e. the uncalibrated value of this curve point.

        public void SetInput(double value)
        {
            m_dInput = value;
        }



        //----------------------------------------

        // Set the output value

        public void SetOutput(double value)
        {
            m_dOutput = value;
        }





        //----------------------------------------

        // Get the input value of this curve point.

        public double GetInput()
        {

            // Return the input ( uncalibrated ) value.

            return m_dInput;
        }



        //----------------------------------------

        // Get the output value of this curve point.

        public double GetOutput()
        {

            // Return the calibrated output value.

            return m_dOutput;

        }

        //----------------------------------------

        // Create a copy of this curve point.

        public CCurvePt Clone()
        {

            // Create a cloned curve point.


            CCurvePt pClone = new CCurvePt();

            pClone.m_bOutlier = m_bOutlier;

            pClone.m_dInput = m_dInput;

            pClone.m_dOutput = m_dOutput;

            // Return a copy of this curve point.

            return pClone;

        }

        //----------------------------------------

        // Set outlier flag for curve point.

        public void SetOutlier(bool new_outlier)
        {
            // Set the outlier flag.
            m_bOutlier = new_outlier;
        }
        //---------------------------------------

        // Scale the input value of this curve point.

        public void ScaleInput(double dScaleFactor)
        {

            // Scale the input ( uncalibrated ) value.

            m_dInput *= dScaleFactor;
        }



        //----------------------------------------

        // Scale the output value of this curve point.

        public void ScaleOutput(double dScaleFactor)
        {

            // Scale the output ( calibrated ) value.

            m_dOutput *= dScaleFactor;

        }


    }
}
