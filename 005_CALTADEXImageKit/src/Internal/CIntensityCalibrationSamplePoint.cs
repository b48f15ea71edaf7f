using System;
using System.Drawing;

namespace CALTADEX.ImageKit.Internal
{
	public class CIntensityCalibrationSamplePoint : ICloneable
	{
		public double m_rawValue;
		public double m_calibValue;
		public double m_proportionAlongLine;
		public Rectangle m_tifSampleArea;
		public CIntensityCalibrationSamplePoint()
		{
			this.m_tifSampleArea.Y = -1;
			this.m_proportionAlongLine = -1.0;
		}
		public CIntensityCalibrationSamplePoint(byte[] pData, int offset)
		{
			this.m_rawValue = BitConverter.ToDouble(pData, offset);
			this.m_calibValue = BitConverter.ToDouble(pData, offset + 8);
			short tmpShort = BitConverter.ToInt16(pData, offset + 16);
			this.m_tifSampleArea.Y = (int)tmpShort;
			tmpShort = BitConverter.ToInt16(pData, offset + 18);
			this.m_tifSampleArea.X = (int)tmpShort;
			tmpShort = BitConverter.ToInt16(pData, offset + 20);
			this.m_tifSampleArea.Width = (int)tmpShort - this.m_tifSampleArea.X;
			tmpShort = BitConverter.ToInt16(pData, offset + 22);
			this.m_tifSampleArea.Height = (int)tmpShort - this.m_tifSampleArea.Y;
			this.m_proportionAlongLine = -1.0;
		}
		public object Clone()
		{
			return base.MemberwiseClone();
		}
		public bool IsOnImage()
		{
			return this.m_tifSampleArea.Top > -1;
		}
		public Point GetCentrePoint()
		{
			int halfWidth = this.m_tifSampleArea.Width / 2;
			int halfHeight = this.m_tifSampleArea.Height / 2;
			return new Point(this.m_tifSampleArea.Left + halfWidth, this.m_tifSampleArea.Top + halfHeight);
		}
	}
}
