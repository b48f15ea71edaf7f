using System;





namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// This class will convert the numbers extracted from the given JPEG or TIFF
    /// file into usable values.  Different TIFF files will present their numbers
    /// in a different order to Windows - we use this class to arrange the numbers
    /// into the correct format. Cameras from Nikon or Minolta will present their a 
    /// Motorola TIFF file, (which is the same as a Sun SPARC in their TIFF 
    /// construction).
    /// </summary>
    public class MotorolaValues : IByteConversion
    {
        /// <summary>
        /// This function expects four bytes starting at the specified offset as an
        /// unsigned int 32.  As it is unsigned, the value will always be positive.
        /// </summary>
        /// <param name="chunk">The raw 32 bits as an array.</param>
        /// <param name="offset">The array offset to look from.</param>
        /// <returns>The value of the 32 bits presented as a real number.</returns>
        public UInt32 ToUInt32(byte[] chunk, int offset)
        {

            UInt32 result = 0;



            for (int count = 0; count < 4; count++)
            {

                result <<= 8;

                result |= chunk[offset + count];

            }

            return result;

        }



        /// <summary>
        /// This function expects four bytes starting at the specified offset as a
        /// signed int 32.  As it is signed, the value will be negative if the bit 
        /// 31 is as one.
        /// </summary>
        /// <param name="chunk">The raw 32 bits as an array.</param>
        /// <param name="offset">The array offset to look from.</param>
        /// <returns>The value of the 32 bits presented as a real number.</returns>
        public Int32 ToInt32(byte[] chunk, int offset)
        {

            Int32 result = 0;



            for (int count = 0; count < 4; count++)
            {

                result <<= 8;

                result |= chunk[offset + count];

            }

            return result;

        }



        /// <summary>
        /// This function expects two bytes starting at the specified offset as a
        /// signed int 16.  As it is signed, the value will be negative if the bit 
        /// 15 is as one.
        /// </summary>
        /// <param name="chunk">The raw 16 bits as an array.</param>
        /// <param name="offset">The array offset to look from.</param>
        /// <returns>The value of the 16 bits presented as a real number.</returns>
        public Int16 ToInt16(byte[] chunk, int offset)
        {

            UInt16 result = 0;



            for (int count = 0; count < 2; count++)
            {

                result <<= 8;

                result |= chunk[offset + count];

            }

            return (Int16)result;

        }



        /// <summary>
        /// This function expects two bytes starting at the specified offset as an
        /// unsigned int 16.  As it is unsigned, the value will always be positive.
        /// </summary>
        /// <param name="chunk">The raw 16 bits as an array.</param>
        /// <param name="offset">The array offset to look from.</param>
        /// <returns>The value of the 16 bits presented as a real number.</returns>
        public UInt16 ToUInt16(byte[] chunk, int offset)
        {

            UInt16 result = 0;



            for (int count = 0; count < 2; count++)
            {

                result <<= 8;

                result |= chunk[offset + count];

            }

            return result;

        }



        /// <summary>
        /// This function will convert the byte specified at the offset into an
        /// ascii character.
        /// </summary>
        /// <param name="chunk">The raw bytes as an array.</param>
        /// <param name="offset">The offset to look from.</param>
        /// <returns>The character that represents the value.</returns>
        public Char ToChar(byte[] chunk, int offset)
        {

            Char result = (Char)(chunk[offset]);



            return result;

        }



        /// <summary>
        /// This function will convert the byte specified at the offset into an
        /// integer bounded 0-255.  A signed byte will not have a value beyond 
        /// 127.
        /// </summary>
        /// <param name="chunk">The raw bytes as an array.</param>
        /// <param name="offset">The offset to look from.</param>
        /// <returns>The integer value of the byte.</returns>
        public byte ToByte(byte[] chunk, int offset)
        {

            return (byte)(chunk[offset]);

        }



        /// <summary>
        /// This function will convert the byte specified at the offset into an
        /// integer bounded -128 - 127.  
        /// </summary>
        /// <param name="chunk">The raw bytes as an array.</param>
        /// <param name="offset">The offset to look from.</param>
        /// <returns>The integer value of the byte.</returns>
        public sbyte ToSByte(byte[] chunk, int offset)
        {

            return (sbyte)chunk[offset];

        }



        /// <summary>
        /// This function turns a signed integer value into the Motorola equivalent
        /// sequence of bytes.
        /// </summary>
        /// <param name="value">The integer value to examine.</param>
        /// <param name="result">The integer value expressed as an array of bytes.</param>
        public void ToBytes(Int32 value, byte[] result)
        {

            for (int count = 3; count >= 0; count--)
            {

                result[count] = (byte)(value & 0xFF);

                value >>= 8;

            }

            return;

        }



        /// <summary>
        /// This function turns an unsigned integer value into the Motorola equivalent
        /// sequence of bytes.
        /// </summary>
        /// <param name="value">The unsigned integer value to examine.</param>
        /// <param name="result">The unsigned integer value expressed as an array of bytes.</param>
        public void ToBytes(UInt32 value, byte[] result)
        {

            for (int count = 3; count >= 0; count--)
            {

                result[count] = (byte)(value & 0xFF);

                value >>= 8;

            }

            return;

        }



        /// <summary>
        /// This function turns a signed short integer value into the Motorola equivalent
        /// sequence of bytes.
        /// </summary>
        /// <param name="value">The short integer value to examine.</param>
        /// <param name="result">The short integer value expressed as an array of bytes.</param>
        public void ToBytes(Int16 value, byte[] result)
        {

            for (int count = 1; count >= 0; count--)
            {

                result[count] = (byte)(value & 0xFF);

                value >>= 8;

            }

            return;

        }



        /// <summary>
        /// This function turns an unsigned short integer value into the Motorola equivalent
        /// sequence of bytes.
        /// </summary>
        /// <param name="value">The short integer value to examine.</param>
        /// <param name="result">The short integer value expressed as an array of bytes.</param>
        public void ToBytes(UInt16 value, byte[] result)
        {

            for (int count = 1; count >= 0; count--)
            {

                result[count] = (byte)(value & 0xFF);

                value >>= 8;

            }

            return;

        }



        public byte LeadingBytesToByte(UInt32 value)
        {
            return (byte)(value >> 24);
        }

        public sbyte LeadingBytesToSByte(UInt32 value)
        {
            return (sbyte)(value >> 24);
        }

        public Int16 LeadingBytesToInt16(UInt32 value)
        {
            return (Int16)(value >> 16);
        }

        public UInt16 LeadingBytesToUInt16(UInt32 value)
        {
            return (UInt16)(value >> 16);
        }

        public Int32 LeadingBytesToInt32(UInt32 value)
        {
            return (Int32)value;
        }

        public UInt32 LeadingBytesToUInt32(UInt32 value)
        {
            return value;
        }
    }
}
