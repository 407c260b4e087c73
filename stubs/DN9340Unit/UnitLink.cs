// Stand-in for the units' end of the link (the hardware's framing): reads request frames and
// writes reply frames in the wire format that PelneVio.CPelneVio defines, through its own
// BuildMessage and UnpackMessage, so both ends share one format.
using PelneVio;

namespace DN9340Unit
{
    public class UnitLink : CPelneVio
    {
        /// <summary>
        /// The next request frame with a good CRC at or after pos (see CPelneVio.UnpackMessage).
        /// </summary>
        public StackHeaderBlock Unpack(byte[] buffer, ref int pos, int length)
        {
            return UnpackMessage(buffer, ref pos, length);
        }

        /// <summary>
        /// A whole frame from source to dest with this function code, channel, item and data.
        /// </summary>
        public byte[] Frame(byte functionCode, byte channel, byte item, byte[] data, byte deviceType, byte source, byte dest)
        {
            StackHeaderBlock header = new StackHeaderBlock();
            if (data == null)
                data = new byte[0];
            BuildMessage(functionCode, (short)channel, (short)item, 0, data, (ushort)data.Length, (eDeviceType)deviceType, (short)source, (short)dest, header, 0);
            return header.pMessage;
        }
    }
}
