// Stand-in for the host framework's KTMidas.UtilityClasses.CKT_Byte: splits
// 16-bit values into bytes and tests bits.
namespace KTMidas.UtilityClasses
{
    public class CKT_Byte
    {
        public static byte HIBYTE(short Value)
        {
            return (byte)((Value >> 8) & 0xFF);
        }

        public static byte LOBYTE(short Value)
        {
            return (byte)(Value & 0xFF);
        }

        // Bit is the bit's mask (1 graphics, 2 parametrics, ...), as the callers pass it.
        public static bool IsBitSet(byte Value, int Bit)
        {
            return (Value & Bit) != 0;
        }
    }
}
