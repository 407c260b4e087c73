using System.Net.Sockets;
// State object for receiving data from remote device.

namespace EthernetCommsAddIn
{
    /// <summary>
    /// Carries the socket and receive buffer through an asynchronous call; each call gets its own
    /// instance and buffer.
    /// </summary>
    public class CKT_StateObject
    {
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Client socket.
        public Socket workSocket = null;
        // Receive buffer.
        public byte[] buffer = new byte[ BufferSize ];

        /// <summary>
        /// The buffer is allocated by the field initialiser; an asynchronous receive returns at
        /// most BufferSize bytes.
        /// </summary>
        public CKT_StateObject()
        {
           
        }
    }
}
