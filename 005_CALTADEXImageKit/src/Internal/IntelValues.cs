/*
 * Reads and writes little-endian integers whatever the host's byte order, and narrows a 32-bit
 * value to its low 8 or 16 bits. Reads build the value from the highest-addressed byte down.
 * Writes emit the least significant byte first.
 */
using System;

namespace CALTADEX.ImageKit.Internal
{
	/// <summary>
	/// ByteConversion class to convert byte chunks to complex types. Byte order is the Intel <see cref="IByteConversion"/> is 
    /// converting - not the local system (so you don't need an intel machine to read intel format TIFF 
    /// files).
	/// </summary>
	public class IntelValues:IByteConversion
	{
		#region IByteConversion Members

		/// <summary>
		/// Walks from offset+3 down to offset and shifts left before each add, so the byte at
		/// offset ends up least significant: bytes 01 02 03 04 yield 0x04030201.
		/// </summary>
		public uint ToUInt32(byte[] chunk, int offset)
		{
			uint r = 0;
			for (int i = 3; i>=0;--i)
			{
				r<<=8;
				r+=chunk[offset+i];
			}
			return r;
		}

		/// <summary>
		/// Builds the value the same way as ToUInt32; a top byte of 0x80 or more lands in the sign
		/// bit and gives a negative result.
		/// </summary>
		public int ToInt32(byte[] chunk,int offset)
		{
			int r = 0;
			for (int i = 3; i >=0; --i)
			{
				r <<= 8;
				r += chunk[offset + i];
			}
			return r;
		}

		public Int16 ToInt16(byte[] chunk, int offset)
		{
			UInt16 r = 0;
			for (int i = 1; i >= 0; --i)
			{
				r <<= 8;
				r += chunk[offset + i];
			}
			return (Int16)r;
		}
		public UInt16 ToUInt16(byte[] chunk, int offset)
		{
			UInt16 r = 0;
			for (int i = 1; i >= 0; --i)
			{
				r <<= 8;
				r += chunk[offset + i];
			}
			return r;
		}

		public char ToChar(byte[] chunk, int offset)
		{
			return (char) (chunk[offset]);
		}

		public byte ToByte(byte[] chunk, int offset)
		{
			return chunk[offset];
		}

    public sbyte ToSByte(byte[] chunk, int offset)
    {
      return (sbyte) (chunk[offset]);
    }

		/// <summary>
		/// Always fills result[0] to result[3] and takes no offset, so result needs at least four
		/// elements; 0x01020304 is written as 04 03 02 01.
		/// </summary>
		public void ToBytes(int value, byte[] result)
		{
			for (int i = 0; i < 4; ++i)
			{
				result[i] = (byte)(value & 255);
				value >>= 8;
			}
		}

		public void ToBytes(uint value, byte[] result)
		{
			for (int i = 0; i < 4; ++i)
			{
				result[i] = (byte)(value & 255);
				value >>= 8;
			}
		}

		public void ToBytes(Int16 value, byte[] result)
		{
			for (int i=0;i<2;++i)
			{
				result[i]=(byte)(value &255);
				value>>=8;
			}
		}

		public void ToBytes(UInt16 value, byte[] result)
		{
			for (int i = 0; i < 2; ++i)
			{
				result[i] = (byte)(value & 255);
				value >>= 8;
			}
		}
    

		public Byte LeadingBytesToByte(uint value)
		{
			return (byte) (value & 0xff);
		}
    public sbyte LeadingBytesToSByte(uint value)
    {
      return (sbyte) (value & 0xff);
    }
		public Int16 LeadingBytesToInt16(uint value)
		{
      return (short) (value & 0xffff);
		}
    public UInt16 LeadingBytesToUInt16(uint value)
    {
      return (ushort) (value & 0xffff);
    }

    public Int32 LeadingBytesToInt32(uint value)
    {
      return (Int32)value;
    }
    public UInt32 LeadingBytesToUInt32(uint value)
    {
      return (UInt32)value;
    }

    #endregion
  }
}
