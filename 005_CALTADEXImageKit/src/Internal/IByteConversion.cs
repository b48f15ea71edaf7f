/*
 * Declares conversions between byte arrays and integer types. The To methods read a value from
 * chunk starting at offset, and ToBytes fills result with the bytes of a value. The LeadingBytesTo
 * methods derive byte, 16-bit and 32-bit values from a 32-bit input.
 */
namespace CALTADEX.ImageKit.Internal {
    internal interface IByteConversion {

        uint ToUInt32(byte[] chunk, int offset);
        int ToInt32(byte[] chunk, int offset);

        short ToInt16(byte[] chunk, int offset);
        ushort ToUInt16(byte[] chunk, int offset);

        byte ToByte(byte[] chunk, int offset);
        sbyte ToSByte(byte[] chunk, int offset);

        char ToChar(byte[] chunk, int offset);

        void ToBytes(int value, byte[] result);
        void ToBytes(uint value, byte[] result);
        void ToBytes(short value, byte[] result);
        void ToBytes(ushort value, byte[] result);

        byte LeadingBytesToByte(uint value);
        sbyte LeadingBytesToSByte(uint value);

        short LeadingBytesToInt16(uint value);
        ushort LeadingBytesToUInt16(uint value);

        int LeadingBytesToInt32(uint value);
        uint LeadingBytesToUInt32(uint value);
    }
}
