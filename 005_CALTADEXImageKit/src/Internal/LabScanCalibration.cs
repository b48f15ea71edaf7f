/*
 * Turns calibration sample points, each a raw pixel value paired with a standard's known value,
 * into a lookup table with one entry per pixel level. It also moves that calibration to and from
 * two binary tag arrays and an XML file. Tag data is parsed at construction, parameters first,
 * because point parsing depends on the flags they set; XML loading fills the same fields and goes
 * through AddSamplePoints. CreateCalibrationTable copies the points into the shared CCurveFit,
 * validates them, picks a fit type, fits, evaluates into m_pLookupTable and forces the table
 * non-decreasing; GetCalibrated then reads it. CreateTagCurveParams and CreateTagCurvePoints write
 * the state back into the arrays the two properties expose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CALTADEX.ImageKit.Internal
{
	public class LabScanCalibration : ICalibrateLikeLabScan
	{
		/// <summary>
		/// Fit identifiers stored in byte 0 of the parameters tag; CFIT_MIN and CFIT_MAX are
		/// aliases for 1 and 21 and mark the inclusive range.
		/// </summary>
		public enum FitType : int
		{
			CFIT_MIN = 1,

			CFIT_EXPONENTIAL = 1,
			CFIT_QUADRATIC = 2,
			CFIT_LINEAR = 3,
			CFIT_MICHAELIS = 4,
			CFIT_CUBICSPLINE = 5,
			CFIT_LINEARLOG = 6,
			CFIT_TRANS_LOGLIN = 7,
			CFIT_TRANS_LOGQUAD = 8,
			CFIT_QUADRATIC_ZERO = 9,
			CFIT_LINEAR_ZERO = 10,
			CFIT_TRANS_LOGLIN_ZERO = 11,
			CFIT_TRANS_LOGQUAD_ZERO = 12,
			CFIT_CUBICSPLINE_ZERO = 13,
			CFIT_LAGRANGE_FIRST_ORDER = 14,
			CFIT_LAGRANGE_FIRST_ORDER_ZERO = 15,
			CFIT_LINEARLOG_ZERO = 16,
			CFIT_GAUSSIAN = 17,
			CFIT_MULTI_GAUSSIAN = 18,
			CFIT_MULTI_CAUCHY = 19,
			CFIT_MULTI_SKEW_GAUSSIAN = 20,
			CFIT_MULTI_SKEW_CAUCHY = 21,

			CFIT_MAX = 21		/* All forma must be between MIN and MAX, inclusive. */
		}


		/// <summary>
		/// Written by name to XML and encoded in the parameters flags, either by the single units
		/// bit or by the extended units field.
		/// </summary>
		public enum CalibrationUnits : int
		{
			INTEN_CAL_UNITS_DIFFUSE_DENSITY = 0,
			INTEN_CAL_UNITS_OPTICAL_DENSITY = 1,
			Counts = 2,
		}
		public enum CurveTypeUsed : int
		{
			INTEN_CAL_CURVE_LINEAR = 0,
			INTEN_CAL_CURVE_QUADRATIC = 1,
			INTEN_CAL_CURVE_CUBIC_SPLINE = 2,
			INTEN_CAL_CURVE_LOG_LINEAR = 3,
			INTEN_CAL_CURVE_LOG_QUADRATIC = 4
		}
		public enum CalibrationMethod : int
		{
			INTEN_CAL_METHOD_CURVE = 0,
			INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS = 1,
			INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITH_POINTS = 2
		}

		// FLAGS OF INTENSITYCALIBPARAMS.
		const Int32 NLD_INTEN_CAL_FLAGS_FIT_VALID = 0x0001;
		const Int32 NLD_INTEN_CAL_CURVE_POINT_FLAGS_HAS_POS = 0x0002;
		const Int32 NLD_INTEN_CAL_FLAGS_FIT_NEW_VER = 0x0008;
		const Int32 NLD_INTEN_CAL_FLAGS_FIT_FROM_OTHER = 0x0200;
		const Int32 NLD_INTEN_CAL_FLAGS_POINTS_ARE_UNLOCKED = 0x0020;
		const Int32 NLD_INTEN_CAL_FLAGS_POINTS_PROPORTIONS_MATTER = 0x0040;
		const Int32 NLD_INTEN_CAL_FLAGS_FIT_UNITS = 0x0004;
		const Int32 NLD_INTEN_CAL_FLAGS_UNITS_EX_IN_USE = 0x8000;
		/// <summary>
		/// Bits 12 to 14 hold an extended units index of 0 to 7, recovered by masking and then
		/// dividing by 0x1000; it is read only when bit 15 is set.
		/// </summary>
		const Int32 NLD_INTEN_CAL_FLAGS_UNITS_EX_MASK = 0x7000;
		const Int32 NLD_INTEN_CAL_FLAGS_UNITS_EX_DIVISOR = 0x1000;

		const Int32 NLD_INTEN_CAL_FLAGS_FIT_FORCE_ORG = 0x0010;
		const Double INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT = -1.0;
		/// <summary>
		/// Bytes per point record: two doubles, a 16-bit flag word and four 16-bit rectangle edges.
		/// </summary>
		const Int32 NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH = 26;
		const Double OD_FUDGE_FACTOR = 1.4;
		/// <summary>
		/// Taken from the proportions-matter flag of the parameters tag; when true and every point
		/// has a position, adding points computes their proportions along the line.
		/// </summary>
		bool m_bTiffTagsProportionsMatter;
		string m_warningMessage = String.Empty;
		bool m_bForceThroughOrigin;
		LabScanCalibration.FitType fitType;
		CalibrationUnits m_calibrationUnits;
		CalibrationMethod m_calibrationMethod;
		CurveTypeUsed m_curveTypeUsed;
		bool m_bCalibrationPointsAreLocked;
		/// <summary>
		/// Kept equal to the point list's size by the methods that replace the list; every loop
		/// here indexes by this count rather than by the list's Count.
		/// </summary>
		int m_nCountSamplePoints;
		List<CIntensityCalibrationSamplePoint> m_pSamplePoints;
		readonly CCurveFit m_curveFitter;
		/// <summary>
		/// Holds 2^bitsPerPixel entries while m_nCountLookupPoints holds the highest index, so 8
		/// bits gives 256 entries and a count of 255.
		/// </summary>
		double[] m_pLookupTable;
		int m_nCountLookupPoints;
		/// <summary>
		/// Sets both the lookup table size and the maximum used when raw values are inverted.
		/// </summary>
		readonly int bitsPerPixel;

		byte[] parametersData;
		byte[] curvePointData;

		/// <summary>
		/// Defaults to the plain curve method, diffuse density, a linear curve and locked points;
		/// there are no sample points until some are added or parsed.
		/// </summary>
		public LabScanCalibration(int bitsPerPixel)
		{
			this.bitsPerPixel = bitsPerPixel;
			m_calibrationMethod = LabScanCalibration.CalibrationMethod.INTEN_CAL_METHOD_CURVE;
			m_calibrationUnits = CalibrationUnits.INTEN_CAL_UNITS_DIFFUSE_DENSITY;
			m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LINEAR;
			m_warningMessage = String.Empty;
			m_bCalibrationPointsAreLocked = true;
			m_curveFitter = new CCurveFit();
		}

		/// <summary>
		/// Parameters must be parsed before points, because point parsing reads the method and the
		/// proportions flag set from the parameters. paramsData must be non-null and at least 36
		/// bytes long; curvePointData may be null.
		/// </summary>
		public LabScanCalibration(byte[] paramsData, byte[] curvePointData, int bitsPerPixel) : this(bitsPerPixel)
        {
			parametersData = paramsData;
			this.curvePointData = curvePointData;
			m_curveFitter = new CCurveFit();

			ProcessTagNLDCurveParams(paramsData);
			ProcessTagNLDCurvePoints(curvePointData);
		}


		public LabScanCalibration.CalibrationMethod UpdateCalibrationMethod
		{
			get { return m_calibrationMethod; }
			set { m_calibrationMethod = value; }
		}

		public Boolean UpdateForceThroughOrigin
		{
			get { return m_bForceThroughOrigin; }
			set { m_bForceThroughOrigin = value; }
		}

		public LabScanCalibration.CalibrationUnits UpdateCalibrationUnits
		{
			get { return m_calibrationUnits; }
			set { m_calibrationUnits = value; }
		}

		public LabScanCalibration.CurveTypeUsed UpdateCurveTypeUsed
		{
			get { return m_curveTypeUsed; }
			set { m_curveTypeUsed = value; }
		}

		/// <summary>
		/// Writes units, curve type and origin by name, and each point's raw and calibrated values
		/// in invariant culture so they parse back on any locale. Rectangles and proportions are
		/// not saved, so a reloaded file gives points without positions. The point list must have
		/// been set.
		/// </summary>
		public void SaveXmlFile(string filename)
		{
			using (XmlTextWriter writer = new XmlTextWriter(filename, null))
			{
				writer.WriteStartElement("Curve");
				writer.WriteStartElement("Parameters");
				writer.WriteElementString("units", UpdateCalibrationUnits.ToString());
				writer.WriteElementString("curvetype", UpdateCurveTypeUsed.ToString());
				writer.WriteElementString("origin", UpdateForceThroughOrigin.ToString());
				writer.WriteEndElement(); //end parameters
				writer.WriteStartElement("Points");

				foreach (CIntensityCalibrationSamplePoint point in m_pSamplePoints)
				{
					writer.WriteStartElement("Point");
					writer.WriteAttributeString("raw", point.m_rawValue.ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("calib", point.m_calibValue.ToString(CultureInfo.InvariantCulture));
					writer.WriteEndElement(); //end point
				}
				writer.WriteEndElement(); //end points
				writer.WriteEndElement(); //end curve
				writer.Flush();
			}
		}


		/// <summary>
		/// Reads forward to the first text node of the current element; it returns null if the
		/// element ends first or the input runs out.
		/// </summary>
		private static string GetElementValue(XmlReader reader)
		{
			//move forward until we reach either a text node or the end of the current element.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Text)
				{
					string text = reader.Value;
					reader.Skip();
					return text; //we must move forward after reading the text or we'll get stuck.
				}
				if (reader.NodeType == XmlNodeType.EndElement)
					return null;
			}
			return null;
		}
		/// <summary>
		/// Reads every element by name wherever it sits in the file, so the order of elements does
		/// not matter. It then hands the collected points to AddSamplePoints, which replaces the
		/// current list.
		/// </summary>
		public void LoadXmlFile(String filename)
		{
			List<CIntensityCalibrationSamplePoint> points = new List<CIntensityCalibrationSamplePoint>();
			using (XmlTextReader reader = new XmlTextReader(filename))
			{
				reader.DtdProcessing = DtdProcessing.Prohibit;
				while (reader.Read())
				{
					//shortcut to start element types
					if (reader.NodeType == XmlNodeType.Element)
					{
						switch (reader.Name)
						{
							case "units":
								// Enum.Parse ignores case here; an element with no text yields
								// null, and the parse then throws.
								UpdateCalibrationUnits = (LabScanCalibration.CalibrationUnits)Enum.Parse(typeof(LabScanCalibration.CalibrationUnits), GetElementValue(reader), true);
								break;
							case "curvetype":
								UpdateCurveTypeUsed = (LabScanCalibration.CurveTypeUsed)Enum.Parse(typeof(LabScanCalibration.CurveTypeUsed), GetElementValue(reader), true);
								break;
							case "origin":
								UpdateForceThroughOrigin = Boolean.Parse(GetElementValue(reader));
								break;
							case "Point":
								// A missing raw or calib attribute makes double.Parse throw, which
								// aborts the whole load.
								var point = new CIntensityCalibrationSamplePoint { m_rawValue = double.Parse(reader.GetAttribute("raw"), CultureInfo.InvariantCulture), m_calibValue = double.Parse(reader.GetAttribute("calib"), CultureInfo.InvariantCulture) };
								// With Top at -1 no XML point is on the image, so AddSamplePoints
								// never computes proportions for these points.
								point.m_tifSampleArea.Top = -1;
								points.Add(point);
								break;
						}
					}
				}
			}
			// Set before AddSamplePoints, which can only downgrade the with-points method and
			// never sets this one.
			UpdateCalibrationMethod = LabScanCalibration.CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS;
			AddSamplePoints(points);
		}


		/// <summary>
		/// Builds the 44-byte parameters array: fit type as 16 bits at 0, flags as 16 bits at 2,
		/// zeros at 4 to 11, and fit coefficients as doubles from offset 12. The fit type and
		/// coefficients come from the curve fitter's current state, so this belongs after a fit.
		/// </summary>
		public void CreateTagCurveParams()
		{
			parametersData = new byte[44];

			byte[] bytesAsEnumType = BitConverter.GetBytes((UInt16)m_curveFitter.GetFitType());

			parametersData[0] = bytesAsEnumType[0];
			parametersData[1] = bytesAsEnumType[1];


			UInt16 curveParamFlags = 0;

			if (m_curveFitter.IsFitValid() == true)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_FIT_VALID;
			}

			if (m_calibrationUnits == CalibrationUnits.INTEN_CAL_UNITS_OPTICAL_DENSITY)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_FIT_UNITS;
			}

			curveParamFlags |= NLD_INTEN_CAL_FLAGS_FIT_NEW_VER;

			if (m_bForceThroughOrigin == true)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_FIT_FORCE_ORG;
			}

			if (m_calibrationMethod == CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_FIT_FROM_OTHER;
			}

			if (m_bCalibrationPointsAreLocked == false)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_POINTS_ARE_UNLOCKED;
			}

			// An empty or missing point list counts as fully known, so the flag is set then.
			if (IsProportionInformationKnownForAllPoints() == true)
			{
				curveParamFlags |= NLD_INTEN_CAL_FLAGS_POINTS_PROPORTIONS_MATTER;
			}

			byte[] bytesToAssigny = BitConverter.GetBytes(curveParamFlags);

			parametersData[2] = bytesToAssigny[0];
			parametersData[3] = bytesToAssigny[1];

			parametersData[4] = 0;
			parametersData[5] = 0;
			parametersData[6] = 0;
			parametersData[7] = 0;
			parametersData[8] = 0;
			parametersData[9] = 0;
			parametersData[10] = 0;
			parametersData[11] = 0;

			// now the formula for doing the calibration.
			double[] pdOutputParams = m_curveFitter.GetOptimalParameters();

			// Without coefficients, bytes 12 to 43 keep the zeros of the newly allocated array.
			if (pdOutputParams == null)
			{
				return;
			}

			// Coefficient i goes to offset 12 + 8i; the 32 bytes after offset 12 hold four values.
			for (int i = 0; i < pdOutputParams.GetLength(0); i++)
			{
				byte[] bytesTemp = BitConverter.GetBytes(pdOutputParams[i]);
				parametersData[12 + (i * 8)] = bytesTemp[0];
				parametersData[13 + (i * 8)] = bytesTemp[1];
				parametersData[14 + (i * 8)] = bytesTemp[2];
				parametersData[15 + (i * 8)] = bytesTemp[3];
				parametersData[16 + (i * 8)] = bytesTemp[4];
				parametersData[17 + (i * 8)] = bytesTemp[5];
				parametersData[18 + (i * 8)] = bytesTemp[6];
				parametersData[19 + (i * 8)] = bytesTemp[7];
			}
		}



		/// <summary>
		/// Returns false as soon as any of the first m_nCountSamplePoints points still has the -1
		/// default proportion.
		/// </summary>
		Boolean IsProportionInformationKnownForAllPoints()
		{
			Boolean pointProportionKnown = true;

			if (m_pSamplePoints == null || m_pSamplePoints.Count == 0)
			{
				return true;
			}

			for (int i = 0; i < m_nCountSamplePoints && pointProportionKnown == true; i++)
			{
				if (m_pSamplePoints[i].m_proportionAlongLine == INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT)
				{
					pointProportionKnown = false;
				}
			}

			return pointProportionKnown;
		}

		/// <summary>
		/// Writes one 26-byte record per point in the order the points are stored; with no points
		/// the previous array is left unchanged.
		/// </summary>
		public void CreateTagCurvePoints()
		{
			if (m_nCountSamplePoints == 0)
			{
				return;
			}

			Int32 nByteCountRequired = m_nCountSamplePoints * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH;
			curvePointData = new byte[nByteCountRequired];

			for (int i = 0; i < m_nCountSamplePoints; i++)
			{
				byte[] bytesTemp = BitConverter.GetBytes(m_pSamplePoints[i].m_rawValue);
				curvePointData[(i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[1 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];
				curvePointData[2 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[2];
				curvePointData[3 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[3];
				curvePointData[4 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[4];
				curvePointData[5 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[5];
				curvePointData[6 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[6];
				curvePointData[7 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[7];
				bytesTemp = BitConverter.GetBytes(m_pSamplePoints[i].m_calibValue);
				curvePointData[8 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[9 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];
				curvePointData[10 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[2];
				curvePointData[11 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[3];
				curvePointData[12 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[4];
				curvePointData[13 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[5];
				curvePointData[14 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[6];
				curvePointData[15 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[7];

				// The has-position bit is always written; points without a position store -1
				// edges, which read back as off-image anyway.
				bytesTemp = BitConverter.GetBytes((Int16)NLD_INTEN_CAL_CURVE_POINT_FLAGS_HAS_POS);
				curvePointData[16 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[17 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];


				bytesTemp = BitConverter.GetBytes((Int16)m_pSamplePoints[i].m_tifSampleArea.Top);
				curvePointData[18 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[19 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];

				bytesTemp = BitConverter.GetBytes((Int16)m_pSamplePoints[i].m_tifSampleArea.Left);
				curvePointData[20 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[21 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];

				bytesTemp = BitConverter.GetBytes((Int16)m_pSamplePoints[i].m_tifSampleArea.Right);
				curvePointData[22 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[23 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];

				bytesTemp = BitConverter.GetBytes((Int16)m_pSamplePoints[i].m_tifSampleArea.Bottom);
				curvePointData[24 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[0];
				curvePointData[25 + (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)] = bytesTemp[1];
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy; passing a different list to AddSamplePoints
		/// later clears this one.
		/// </summary>
		public List<CIntensityCalibrationSamplePoint> GetSamplePoints()
		{
			return m_pSamplePoints;
		}

		/// <summary>
		/// Takes the caller's list itself as the new point list. An empty list sets the count to
		/// zero and returns, leaving the previous list in place.
		/// </summary>
		public void AddSamplePoints(List<CIntensityCalibrationSamplePoint> points)
		{
			m_nCountSamplePoints = points.Count;
			if (m_nCountSamplePoints == 0)
			{
				return;
			}
			// The old list is cleared only when it is a different object; passing the current list
			// back in must not empty it.
			if (m_pSamplePoints != null && m_pSamplePoints != points)
			{
				m_pSamplePoints.Clear();
			}
			m_pSamplePoints = points;

			Boolean imageFullForAllSamples = true;
			for (int i = 0; i < m_nCountSamplePoints && imageFullForAllSamples == true; i++)
			{
				if (m_pSamplePoints[i].IsOnImage() == false)
				{
					imageFullForAllSamples = false;
				}
			}

			// Without positions for every point there is no line to measure, so the with-points
			// method is dropped to without-points. Proportions are worked out only when all points
			// are on the image and the tag asked for them.
			if (imageFullForAllSamples == false)
			{
				if (m_calibrationMethod == CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITH_POINTS)
				{
					m_calibrationMethod = CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS;
				}
			}
			else if (m_bTiffTagsProportionsMatter == true)
			{
				ProcessPointsToFindOutProportions();
			}
		}

		
		
		/// <summary>
		/// Decodes the parameters tag into curve type, origin setting, units, method and lock
		/// state.
		/// </summary>
		void ProcessTagNLDCurveParams(Byte[] tagData)
		{
			fitType = (FitType)(tagData[0] & 0x00ff);

			// The origin values set in this switch are overwritten further down from the
			// force-origin flag bit, so that bit alone decides the final setting. Fit types not
			// listed leave the curve type unchanged.
			switch (fitType)
			{
				case LabScanCalibration.FitType.CFIT_LINEAR:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LINEAR;
					m_bForceThroughOrigin = false;
					break;
				case LabScanCalibration.FitType.CFIT_QUADRATIC:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_QUADRATIC;
					m_bForceThroughOrigin = false;
					break;
				case LabScanCalibration.FitType.CFIT_CUBICSPLINE:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_CUBIC_SPLINE;
					m_bForceThroughOrigin = false;
					break;
				case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LOG_LINEAR;
					m_bForceThroughOrigin = false;
					break;
				case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LOG_QUADRATIC;
					m_bForceThroughOrigin = false;
					break;
				case LabScanCalibration.FitType.CFIT_LINEAR_ZERO:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LINEAR;
					m_bForceThroughOrigin = true;
					break;
				case LabScanCalibration.FitType.CFIT_QUADRATIC_ZERO:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_QUADRATIC;
					m_bForceThroughOrigin = true;
					break;
				case LabScanCalibration.FitType.CFIT_TRANS_LOGLIN_ZERO:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LOG_LINEAR;
					m_bForceThroughOrigin = true;
					break;
				case LabScanCalibration.FitType.CFIT_TRANS_LOGQUAD_ZERO:
					m_curveTypeUsed = LabScanCalibration.CurveTypeUsed.INTEN_CAL_CURVE_LOG_QUADRATIC;
					m_bForceThroughOrigin = true;
					break;
			}

			// The 16-bit read is sign-extended into a long, but every mask used is within the low
			// 16 bits, so a set bit 15 still tests correctly.
			long flags = BitConverter.ToInt16(tagData, 2);

			Boolean fitIsFromOther = (flags & NLD_INTEN_CAL_FLAGS_FIT_FROM_OTHER) != 0;
			Boolean pointsAreUnlocked = (flags & NLD_INTEN_CAL_FLAGS_POINTS_ARE_UNLOCKED) != 0;
			m_bTiffTagsProportionsMatter = (flags & NLD_INTEN_CAL_FLAGS_POINTS_PROPORTIONS_MATTER) != 0;

			// Reads three doubles at offsets 12, 20 and 28, which is why the tag must be at least
			// 36 bytes long.
			double[] pdOutputParams = new double[3];
			for (int i = 0; i < 3; i++)
			{
				pdOutputParams[i] = BitConverter.ToDouble(tagData, 12 + (i * 8));
			}

			if ((flags & NLD_INTEN_CAL_FLAGS_FIT_UNITS) != 0)
			{
				m_calibrationUnits = LabScanCalibration.CalibrationUnits.INTEN_CAL_UNITS_OPTICAL_DENSITY;
			}
			else
			{
				m_calibrationUnits = LabScanCalibration.CalibrationUnits.INTEN_CAL_UNITS_DIFFUSE_DENSITY;
			}

			// For example, flags 0xA000 have bit 15 set and (0xA000 & 0x7000) / 0x1000 = 2, giving
			// Counts; indexes 3 to 7 keep the units chosen by the single units bit.
			if ((flags & NLD_INTEN_CAL_FLAGS_UNITS_EX_IN_USE) != 0)
			{
				Int16 eCalibUnits = (Int16)((flags & NLD_INTEN_CAL_FLAGS_UNITS_EX_MASK) / NLD_INTEN_CAL_FLAGS_UNITS_EX_DIVISOR);
				switch (eCalibUnits)
				{
					case 0:
						m_calibrationUnits = LabScanCalibration.CalibrationUnits.INTEN_CAL_UNITS_DIFFUSE_DENSITY;
						break;
					case 1:
						m_calibrationUnits = LabScanCalibration.CalibrationUnits.INTEN_CAL_UNITS_OPTICAL_DENSITY;
						break;
					case 2:
						m_calibrationUnits = LabScanCalibration.CalibrationUnits.Counts;
						break;
				}
			}
			m_bForceThroughOrigin = (flags & NLD_INTEN_CAL_FLAGS_FIT_FORCE_ORG) != 0;

			// When the fit-from-other bit is clear, the method keeps its current value.
			if (fitIsFromOther == true)
			{
				m_calibrationMethod = CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS;
			}

			m_bCalibrationPointsAreLocked = !pointsAreUnlocked;

			return;
		}

		/// <summary>
		/// Parses consecutive 26-byte records into a new point list and then applies the same
		/// position and proportion rules as AddSamplePoints.
		/// </summary>
		void ProcessTagNLDCurvePoints(Byte[] tagData)
		{
			if (tagData == null)
			{
				return;
			}

			// Any trailing partial record is ignored; 60 bytes gives 2 points and 8 unused bytes.
			m_nCountSamplePoints = tagData.Length / NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH;
			if (m_nCountSamplePoints == 0)
			{
				return;
			}
			m_pSamplePoints = new List<CIntensityCalibrationSamplePoint>();
			for (int i = 0; i < m_nCountSamplePoints; i++)
			{
				m_pSamplePoints.Add(new CIntensityCalibrationSamplePoint(tagData, (i * NLD_INTEN_CAL_CURVE_POINTS_TAG_BYTE_LENGTH)));
			}
			Boolean imageFullForAllSamples = true;
			for (int i = 0; i < m_nCountSamplePoints && imageFullForAllSamples == true; i++)
			{
				if (m_pSamplePoints[i].IsOnImage() == false)
				{
					imageFullForAllSamples = false;
				}
			}

			if (imageFullForAllSamples == false)
			{
				if (m_calibrationMethod == CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITH_POINTS)
				{
					m_calibrationMethod = CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS;
				}
			}
			else if (m_bTiffTagsProportionsMatter == true)
			{
				ProcessPointsToFindOutProportions();
			}
		}
		/// <summary>
		/// Assigns each point its fraction of the distance from the first point's centre to the
		/// last one's, with the first at 0 and the last at 1. Every middle point must lie within
		/// one pixel of that line and the fractions must not decrease; otherwise all proportions
		/// are reset to unknown.
		/// </summary>
		void ProcessPointsToFindOutProportions()
		{
			if (m_nCountSamplePoints == 0)
			{
				return;
			}

			Boolean lineAnalysisWasSuccessful = true;

			m_pSamplePoints[0].m_proportionAlongLine = 0;

			if (m_nCountSamplePoints == 1)
			{
				return;
			}

			m_pSamplePoints[m_nCountSamplePoints - 1].m_proportionAlongLine = 1.0;
			
			if (m_nCountSamplePoints == 2)
			{
				return;
			}

			Point point1 = m_pSamplePoints[0].GetCentrePoint();
			Point point2 = m_pSamplePoints[m_nCountSamplePoints - 1].GetCentrePoint();

			Double distanceLine = PythagoreanDistance(point1, point2);
			Double theta = AngleBetweenPoints(point1, point2);

			// Coincident end points give no line to divide by, so the analysis fails.
			if (Math.Abs(distanceLine) < 1e-5)
			{
				lineAnalysisWasSuccessful = false;
			}

			for (int i = 1; i < m_nCountSamplePoints - 1 && lineAnalysisWasSuccessful == true; i++)
			{
				Point thisPoint = m_pSamplePoints[i].GetCentrePoint();
				Double distancePoint = PythagoreanDistance(thisPoint, point1);
				// Only the distance from the first point is used, so a point off the line can
				// still get a proportion; the test point below rejects it.
				Double proportion = distancePoint / distanceLine;
				if (proportion > 1.0)
				{
					lineAnalysisWasSuccessful = false;
				}
				else
				{
					// For example, ends at (0,0) and (0,100) with a middle point at (0,50) give
					// theta 0 and proportion 0.5, and the test point lands at (0,50), a difference
					// of zero.
					Point testPoint = GetPointAtAngleAndDistanceFromOther(point1, theta, distancePoint);
					testPoint -= (Size)thisPoint;

					if (Math.Abs(testPoint.X) > 1) { lineAnalysisWasSuccessful = false; }
					else if (Math.Abs(testPoint.Y) > 1) { lineAnalysisWasSuccessful = false; }
					else
					{
						m_pSamplePoints[i].m_proportionAlongLine = proportion;
					}
				}
			}

			if (lineAnalysisWasSuccessful == true)
			{
				Double previousProportion = 0.0;
				// Points must be stored in order along the line; a later point nearer the start
				// than an earlier one fails the analysis.
				for (int i = 1; i < m_nCountSamplePoints - 1 && lineAnalysisWasSuccessful == true; i++)
				{
					Double proportion = m_pSamplePoints[i].m_proportionAlongLine;
					if (proportion < previousProportion || proportion > 1.0)
					{
						lineAnalysisWasSuccessful = false;
					}
					previousProportion = proportion;
				}
			}

			// On any failure no partial results are kept, so
			// IsProportionInformationKnownForAllPoints then reports false.
			if (lineAnalysisWasSuccessful == false)
			{
				for (int i = 0; i < m_nCountSamplePoints; i++)
				{
					m_pSamplePoints[i].m_proportionAlongLine = INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT;
				}
			}
		}

		/// <summary>
		/// Moves along theta measured from the +Y axis, which is why cosine feeds Y and sine feeds
		/// X, matching AngleBetweenPoints.
		/// </summary>
		static Point GetPointAtAngleAndDistanceFromOther(Point origin, double theta, double distance)
		{
			Point point = origin;
			double cosTheta, sinTheta, yf, xf;

			cosTheta = Math.Cos(theta);
			sinTheta = Math.Sin(theta);

			yf = cosTheta * distance;
			xf = sinTheta * distance;

			// Offsets above 1.0 round to nearest; all others subtract 0.5 and then truncate toward
			// zero, so -2.7 becomes -3 and 0.8 becomes 0.
			if (xf > 1.0)
			{
				point.X += (int)(xf + 0.5);
			}
			else
			{
				point.X += (int)(xf - 0.5);
			}

			if (yf > 1.0)
			{
				point.Y += (int)(yf + 0.5);
			}
			else
			{
				point.Y += (int)(yf - 0.5);
			}

			return point;
		}

		static double AngleBetweenPoints(Point start, Point end)
		{
			int difY = end.Y - start.Y;
			// The X difference comes first, so the angle is measured from +Y toward +X: a line
			// straight down +Y gives 0.
			return Math.Atan2(end.X - start.X, difY);   //use Atan2 rather than Atan for this to give correct angle.
		}

		static double PythagoreanDistance(Point start, Point end)
		{
			// Casting before subtracting keeps large coordinates from overflowing int arithmetic.
			double xDist = ((double)end.X - start.X) * ((double)end.X - start.X);
			double yDist = ((double)end.Y - start.Y) * ((double)end.Y - start.Y);

			return Math.Sqrt(xDist + yDist);
		}

		/// <summary>
		/// With bClear true it rebuilds the fitter's pairs from the points; with false it
		/// overwrites pairs in place by index, which restores values that SetupCurveFitterCurveType
		/// rewrote into log space.
		/// </summary>
		void CopySampleDataToCurveFitter(Boolean bClear)
		{
			// Inputs may be inverted, while outputs are always taken from the points in their
			// stored order.
			double[] rawValuesInIncreasingOrder = RawValuesInIncreasingOrder();

			if (bClear == true)
			{
				m_curveFitter.ClearSamplePairs();
				if (m_nCountSamplePoints > 0)
				{
					CCurvePt[] pSamples = new CCurvePt[m_nCountSamplePoints];
					for (int i = 0; i < m_nCountSamplePoints; i++)
					{
						pSamples[i] = new CCurvePt();
						pSamples[i].SetInput(rawValuesInIncreasingOrder[i]);
						pSamples[i].SetOutput(m_pSamplePoints[i].m_calibValue);
					}
					if (m_nCountSamplePoints > 0)
					{
						m_curveFitter.SetSamplePairs(pSamples, m_nCountSamplePoints);
					}
				}
			}
			else if (m_nCountSamplePoints > 0)
			{
				for (int i = 0; i < m_nCountSamplePoints; i++)
				{
					m_curveFitter.SetPairValue(i, rawValuesInIncreasingOrder[i], m_pSamplePoints[i].m_calibValue);
				}
			}
		}
		/// <summary>
		/// If any raw value is lower than the one before it, every value is inverted against the
		/// maximum for the bit depth so the sequence rises. For example, at 8 bits the values 200
		/// and 100 become 55 and 155.
		/// </summary>
		double[] RawValuesInIncreasingOrder()
		{
			double previous = Double.MinValue;
			Boolean flipTheImage = false;
			double[] values = new double[m_nCountSamplePoints];

			for (int i = 0; i < m_nCountSamplePoints; i++)
			{
				values[i] = m_pSamplePoints[i].m_rawValue;
				if (values[i] < previous)
				{
					flipTheImage = true;
				}
				previous = values[i];
			}

			if (flipTheImage == true)
			{
				double maxValueForBits = Math.Pow(2, bitsPerPixel) - 1;

				for (int i = 0; i < m_nCountSamplePoints; i++)
				{
					values[i] = maxValueForBits - values[i];
				}
			}
			return values;
		}
		
		public byte[] IntensityCalCurvePointsArray { get { return curvePointData; } }
		public byte[] IntensityCalParametersArray { get { return parametersData; } }


		/// <summary>
		/// Builds the lookup table from the current points and returns a table wrapping
		/// GetCalibrated. It returns null when there are no points, when the outputs fall from the
		/// first sorted pair to the last, or when any two inputs are equal.
		/// </summary>
		public CalibrationTable CreateCalibrationTable(int levels)
        {
			// Must run before the checks, because they read the fitter's pairs rather than the
			// points.
			CopySampleDataToCurveFitter(true);

			if (m_nCountSamplePoints == 0)
			{
				return null;
			}

			if (IsDataIncreasing() == false)
			{
				return null;
			}

			if (AreThereAnyDuplicates() == true)
			{
				return null;
			}

			DeleteLookupArray();

			// For example, 12 bits gives UpperLimit 4095, a 4096-entry table and a count of 4095.
			int UpperLimit = (Int32)Math.Pow(2, bitsPerPixel) - 1;
			// lookup table without 'collar'
			m_pLookupTable = new double[UpperLimit + 1];
			m_nCountLookupPoints = UpperLimit;

			// For log curve types this call also rewrites the fitter's pairs into log space before
			// the fit.
			FitType FitTypeUsed = SetupCurveFitterCurveType();

			double fDummy = 0.0;

			if (FitTypeUsed == FitType.CFIT_CUBICSPLINE && m_pLookupTable == null)
			{
				if (m_curveFitter.GetPairCount() >= 3)
				{
					m_curveFitter.SetUpCubicFit();
				}
			}
			else
			{

				// For a spline through the origin, the origin is added only for the fit and then
				// removed so the pairs match the points again.
				if (FitTypeUsed == FitType.CFIT_CUBICSPLINE && m_bForceThroughOrigin == true)
				{
					m_curveFitter.AddOrigin();
				}
				m_curveFitter.Fit(FitTypeUsed, ref fDummy, m_pLookupTable, m_nCountLookupPoints + 1, false);
				if (FitTypeUsed == FitType.CFIT_CUBICSPLINE && m_bForceThroughOrigin == true)
				{
					m_curveFitter.RemoveOrigin();
				}
			}
			// Puts the original inputs back for log fits, which were transformed for fitting.
			CopySampleDataToCurveFitter(false);
			FitTypeUsed = m_curveFitter.GetFitType();

			if (m_curveFitter.IsFitValid())
			{
				// Log fits were made on log10((N - x) / N), so entry i is predicted at that
				// transformed input; N = 255 and i = 0 gives log10(1) = 0.
				if (FitTypeUsed == FitType.CFIT_TRANS_LOGLIN || FitTypeUsed == FitType.CFIT_TRANS_LOGQUAD || FitTypeUsed == FitType.CFIT_TRANS_LOGLIN_ZERO || FitTypeUsed == FitType.CFIT_TRANS_LOGQUAD_ZERO)
				{
					for (int i = 0; i <= m_nCountLookupPoints; i++)
					{
						if (i >= m_nCountLookupPoints)
						{
							// The last index would need log10(0), which is negative infinity, so
							// log10(1/N) is used instead.
							m_curveFitter.GetOutputPrediction(Math.Log10(1.0 / m_nCountLookupPoints), out m_pLookupTable[i]);
						}
						else
						{
							m_curveFitter.GetOutputPrediction(Math.Log10((double)(m_nCountLookupPoints - i) / (double)(m_nCountLookupPoints)), out m_pLookupTable[i]);
						}
					}
				}
				else
				{
					// Spline results are left as the Fit call wrote them into the table.
					if (FitTypeUsed != FitType.CFIT_CUBICSPLINE)
					{
						for (int i = 0; i <= m_nCountLookupPoints; i++)
						{
							m_curveFitter.GetOutputPrediction(i, out m_pLookupTable[i]);
						}
					}
				}
			}
			// Walks down from the last entry and lowers any entry above the smallest value seen at
			// higher indexes, so the table never decreases. For example, [5, 3, 4] becomes [3, 3,
			// 4].
			double DarkestPoint = m_pLookupTable[m_nCountLookupPoints];

			Boolean bResultAdjusted = false;
			for (int i = m_nCountLookupPoints - 1; i >= 0; i--)
			{
				if (m_pLookupTable[i] <= DarkestPoint)
				{
					DarkestPoint = m_pLookupTable[i];
				}
				else
				{
					m_pLookupTable[i] = DarkestPoint;
					bResultAdjusted = true;
				}
			}
			if (bResultAdjusted == true)
			{
				// The message is appended and never cleared, so repeated builds add it again.
				m_warningMessage += "IDS_INTENCAL_VALS_ADJUSTED";
			}

			// The delegate reads m_pLookupTable each time it is called, so a later build on this
			// object changes what earlier tables return.
			return new CalibrationTable(levels, new CalibrationFunction((int raw) => GetCalibrated(raw)));
        }

		/// <summary>
		/// Returns the raw value unchanged when the fit is invalid or raw is above the highest
		/// table index.
		/// </summary>
		public double GetCalibrated(int raw)
		{
			double value = raw;
			if (IsValid() && (raw <= m_nCountLookupPoints))
			{
				value = m_pLookupTable[raw];
			}

			return value;
		}

		/// <summary>
		/// Every known method depends only on the fitter's validity; any other method value is
		/// invalid.
		/// </summary>
		public bool IsValid()
		{
			switch (m_calibrationMethod)
			{
				case CalibrationMethod.INTEN_CAL_METHOD_CURVE:
				case CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITHOUT_POINTS:
				case CalibrationMethod.INTEN_CAL_METHOD_CURVE_FIT_DIRECT_WITH_POINTS:
					if (m_curveFitter.IsFitValid())
					{
						return true;
					}
					break;
				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// Maps curve type and origin setting to a fit type, defaulting to linear when nothing
		/// matches; a cubic spline ignores the origin setting here because origin handling happens
		/// around the fit.
		/// </summary>
		FitType SetupCurveFitterCurveType()
		{
			Int32 UpperLimit = (Int32)Math.Pow(2, bitsPerPixel) - 1;

			FitType FitTypeUsed = FitType.CFIT_LINEAR;


			if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LINEAR && m_bForceThroughOrigin == false)
			{
				FitTypeUsed = FitType.CFIT_LINEAR;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_QUADRATIC && m_bForceThroughOrigin == false)
			{
				FitTypeUsed = FitType.CFIT_QUADRATIC;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_CUBIC_SPLINE)
			{
				FitTypeUsed = FitType.CFIT_CUBICSPLINE;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_LINEAR && m_bForceThroughOrigin == false)
			{
				FitTypeUsed = FitType.CFIT_TRANS_LOGLIN;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_QUADRATIC && m_bForceThroughOrigin == false)
			{
				FitTypeUsed = FitType.CFIT_TRANS_LOGQUAD;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LINEAR && m_bForceThroughOrigin == true)
			{
				FitTypeUsed = FitType.CFIT_LINEAR_ZERO;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_QUADRATIC && m_bForceThroughOrigin == true)
			{
				FitTypeUsed = FitType.CFIT_QUADRATIC_ZERO;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_LINEAR && m_bForceThroughOrigin == true)
			{
				FitTypeUsed = FitType.CFIT_TRANS_LOGLIN_ZERO;
			}
			else if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_QUADRATIC && m_bForceThroughOrigin == true)
			{
				FitTypeUsed = FitType.CFIT_TRANS_LOGQUAD_ZERO;
			}

			// Each pair's input becomes log10((U - x) / U), with x clamped to U - 1 so the log
			// stays finite; at 8 bits x = 255 is clamped to 254 and becomes log10(1/255), about
			// -2.41.
			if (m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_LINEAR || m_curveTypeUsed == CurveTypeUsed.INTEN_CAL_CURVE_LOG_QUADRATIC)
			{
				double x = 0;
				double y = 0;
				double[] newX = new double[m_curveFitter.GetPairCount()];
				double[] newY = new double[m_curveFitter.GetPairCount()];
				for (int i = 0; i < m_curveFitter.GetPairCount(); i++)
				{
					m_curveFitter.GetPairValue(i, ref x, ref y);
					if (x >= UpperLimit)
					{
						newX[i] = UpperLimit - 1;
					}
					else
					{
						newX[i] = x;
					}
					newY[i] = y;
				}
				// The transform turns rising inputs into falling ones, so the pairs are written in
				// reverse to keep inputs ascending.
				for (int i = 0; i < m_curveFitter.GetPairCount(); i++)
				{
					y = newY[m_curveFitter.GetPairCount() - i - 1];
					x = Math.Log10((double)(UpperLimit - newX[m_curveFitter.GetPairCount() - i - 1]) / (double)UpperLimit);
					m_curveFitter.SetPairValue(i, x, y);
				}
			}
			return FitTypeUsed;
		}

		void DeleteLookupArray()
		{
			if (m_pLookupTable != null)
			{
				m_pLookupTable = null;
				m_nCountLookupPoints = 0;
			}
		}
		

		/// <summary>
		/// Compares every pair of inputs for exact equality, so two raw values that differ only
		/// slightly are not flagged.
		/// </summary>
		Boolean AreThereAnyDuplicates()
		{
			double valueX1 = 0;
			double valueY1 = 0;
			double valueX2 = 0;
			double valueY2 = 0;
			for (int i = 0; i < m_curveFitter.GetPairCount(); i++)
			{
				m_curveFitter.GetPairValue(i, ref valueX1, ref valueY1);
				for (int j = i + 1; j < m_curveFitter.GetPairCount(); j++)
				{
					m_curveFitter.GetPairValue(j, ref valueX2, ref valueY2);
					if (valueX1 == valueX2)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// After SortPairs only the first and last outputs are compared, so a dip in the middle
		/// still passes; at least one pair must exist.
		/// </summary>
		Boolean IsDataIncreasing()
		{
			double valueX1 = 0;
			double valueY1 = 0;
			double valueX2 = 0;
			double valueY2 = 0;
			m_curveFitter.SortPairs();
			m_curveFitter.GetPairValue(0, ref valueX1, ref valueY1);
			m_curveFitter.GetPairValue(m_curveFitter.GetPairCount() - 1, ref valueX2, ref valueY2);
			if (valueY2 < valueY1)
			{
				return false;
			}
			return true;
		}
	}
}
