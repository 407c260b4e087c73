// Stand-in for the units' end of the link (the hardware's framing): reads request frames and
// writes reply frames in the wire format that PelneVio.CPelneVio defines, through its own
// BuildMessage and UnpackMessage, so both ends share one format.
using System;
using System.Net.Sockets;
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
            lock (this)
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

        /// <summary>
        /// Reads request frames from the stream until it closes, fails or running turns false, and
        /// writes back each reply that answer gives (null: none), one write per reply.
        /// </summary>
        public void Serve(NetworkStream stream, Func<StackHeaderBlock, byte[]> answer, Func<bool> running)
        {
            byte[] pending = new byte[4096];
            int count = 0;
            try
            {
                while (running())
                {
                    if (count == pending.Length)
                        count = 0;      // no frame fits: drop the bytes
                    int read = stream.Read(pending, count, pending.Length - count);
                    if (read <= 0)
                        break;
                    count += read;

                    int pos = 0;
                    StackHeaderBlock request;
                    while ((request = Unpack(pending, ref pos, count)) != null)
                    {
                        byte[] reply = answer(request);
                        if (reply != null)
                            lock (stream)
                                stream.Write(reply, 0, reply.Length);
                    }
                    Buffer.BlockCopy(pending, pos, pending, 0, count - pos);
                    count -= pos;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
