/*
 * Wraps one IPv4 TCP client socket to a device at a four-byte address and port. Initialise or the
 * setters fill in the endpoint. Open starts an asynchronous connect, and its callback sets Status
 * and raises OnConnect. SendMsg writes bytes; while the socket is down it calls Open again and
 * eventually replaces the socket. With Echo on, the sent bytes are read back into an internal
 * buffer, and ReceiveMsg hands any bytes left after the echo to the caller before reading the
 * socket again. Socket errors pass through SocketExceptionHandler. Close and failed connects
 * install a new socket, because a closed Socket cannot connect again.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.Text;
using KTMidas;

namespace EthernetCommsAddIn
{
	/// <summary>
	/// Wrapper class to .Net Socket Implementtion
	/// </summary>
	public class CKT_Socket : KTMidas.IKT_ManagedCommsDevice, KTMidas.IKT_ManagedCommsDeviceSetup, IDisposable
	{
		#region Constructors/Initialisers/Destructors


        public delegate void ConnectDelegate();

        /// <summary>
        /// Raised at the end of every ConnectCallback, whether or not the connect succeeded, so
        /// handlers should read Status to see the outcome.
        /// </summary>
        public event ConnectDelegate OnConnect;

		/// <summary>
		/// Constructor
		/// </summary>
		public CKT_Socket()
		{
            // Close and the reset in SendMsg(byte[]) build the same kind of socket with the same
            // timeouts, so the three places should stay in step.
            m_Socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

            // Both timeouts are in milliseconds: 50 ms for receive and 30 ms for send.
            // ReceiveSizedMsg and ReceiveUnSizedMsg overwrite the receive timeout on each call,
            // and it stays changed afterwards.
            m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 50 );
            m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 30 );

            // Holds one byte per dotted part of the IPv4 address, all zero until Initialise or the
            // setters fill them in.
            m_Address = new byte[ ADDRESS_MAX ];
            // This is the scratch buffer for ReceiveMsg(Int16), so one call there delivers at most
            // 500 bytes.
            m_Buffer = new byte[ 500 ];
            m_PortNumber = 10001;
            // Open only starts a connect while Status is PORT_CLOSED, so a new socket must begin
            // in that state.
            m_Status = KTMidas.enPortStatus.PORT_CLOSED;
            // Receives the echo read by RemoveEcho together with any reply bytes that follow it.
            // ReceiveMsg(ref byte[], Int16) copies those reply bytes out from offset m_MsgStart.
            m_InternalBuffer = new byte[ 1010 ];
        }

        /// <summary>
        /// Destructor for CKT_Socket Class
        /// </summary>
        public void Dispose()
        {
            #region Socket 
            if ( m_Socket != null )
            {
                try
                {
                    // Shutdown applies only to a connected socket; an unconnected one is just
                    // closed.
                    if ( m_Socket.Connected )
                    {
                        m_Socket.Shutdown( SocketShutdown.Both );
                    }
                    if ( m_InternalBuffer != null )
                    {
                        m_InternalBuffer = null;
                    }
                    m_Socket.Close();
                    m_Socket = null;
                }
                catch ( Exception )
                {
                }
                // Status ends up closed even if shutting down or closing threw.
                m_Status = KTMidas.enPortStatus.PORT_CLOSED;
            }
            #endregion
            #region "Memory management"
            m_Status = KTMidas.enPortStatus.PORT_CLOSED;
            // After Dispose, Address returns null, GetAddressByte returns 0 and SetAddressByte
            // returns false.
            m_Address = null;
            m_Buffer = null;
            System.GC.SuppressFinalize( this );
            #endregion
        }
        #endregion

        #region mutators

        public byte[] Address
        {
            get
            {
                if ( m_Address != null )
                {
                    // The getter returns a copy, so changing the returned bytes leaves the
                    // socket's address alone. The setter keeps the caller's array itself, so later
                    // changes to that array do reach the socket.
                    return ( byte[] )m_Address.Clone();
                }
                return null;
            }
            set
            {
                m_Address = value;
            }
        }

        /// <summary>
        /// Returns the address byte at the given position (1 to 4)
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public byte GetAddressByte( int Index )
        {
            if ( m_Address != null )
            {
                // The index is one-based: 1 reads m_Address[0] and 4 reads m_Address[3]. An index
                // out of range or a null address gives 0, which looks the same as a real zero
                // byte.
                if ( Index >= 1 && Index <= ADDRESS_MAX )
                {
                    return ( m_Address[ Index - 1 ] );
                }
                return ( 0 );
            }
            return ( 0 );
        }

        /// <summary>
        /// Uses the same one-based index as GetAddressByte. It returns false and changes nothing
        /// when the index is outside 1 to 4 or the address is null.
        /// </summary>
        public bool SetAddressByte( int Index, byte Val )
        {
            bool ret = true;

            if ( m_Address != null )
            {
                if ( Index >= 1 && Index <= ADDRESS_MAX )
                {
                    m_Address[ Index - 1 ] = Val;
                }
                else
                {
                    ret = false;
                }

            }
            else
            {
                ret = false;
            }
            return ( ret );
        }

        public long Port
        {
            get
            {
                return ( m_PortNumber );
            }
            set
            {
                m_PortNumber = value;
            }
        }

        /// <summary>
        /// Only ConnectCallback sets PORT_OPEN. Close, Dispose, ConnectCallback and the
        /// disconnected branch of SendMsg(byte[]) set PORT_CLOSED.
        /// </summary>
        public enPortStatus Status
        {
            get
            {
                return ( m_Status );
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when the socket is connected and every byte was sent. Unlike the byte
        /// overload, it neither reads an echo nor tries to reconnect, and any exception is logged
        /// as a warning and gives false.
        /// </summary>
        public bool SendMsg( string Msg )
        {
            bool ret = false;
            try
            {
                if ( m_Socket != null )
                {
                    if ( m_Socket.Connected )
                    {
                        Encoding AsciiEncoding = Encoding.ASCII;
                        // ASCII encodes one byte per character, so the byte count from Send can be
                        // compared with Msg.Length.
                        byte[] output = AsciiEncoding.GetBytes( Msg );

                        int numbytes = m_Socket.Send( output, 0, output.Length, SocketFlags.None );
                        if ( numbytes == Msg.Length )
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, "Error in CKT_Socket::Send(string)", "Send Error" );
            }
            finally
            {
                Msg = null;
            }

            return ( ret );
        }

        /// <summary>
        /// Returns true when all bytes were sent, or, with Echo on, when some echo bytes came back.
        /// A null message is logged and gives false, and a null socket throws
        /// SocketDisconnectException to the caller.
        /// </summary>
        public bool SendMsg( byte[] Msg, int RecievedDataSize )
        {
            bool ret = false;
            int numbytes;

            try
            {
                if ( Msg == null )
                {
                    CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, "NULL Message string.", "Send Error" );
                    return ( ret );
                }
                else if ( m_Socket != null )
                {
                    if ( m_Socket.Connected )
                    {
                        numbytes = m_Socket.Send( Msg, 0, Msg.Length, SocketFlags.None );
                        if ( numbytes == Msg.Length )
                        {
                            ret = true;
                        }
                        if ( m_EchoExpected )
                        {
                            // With Echo on, RemoveEcho's result replaces the send result, so the
                            // return value then depends on the read-back alone.
                            ret = RemoveEcho( Msg );
                        }
                    }
                    else
                    {
                        // Nothing is sent while the link is down. The port is marked closed so
                        // that Open will start a new connect, and the attempt is counted toward
                        // the reset below.
                        m_Status = KTMidas.enPortStatus.PORT_CLOSED;
                        Open();
                        m_ConnectCounter++;
                    }
                }

                else
                {
                    throw ( new SocketDisconnectException() );
                }
            }
            catch ( SocketDisconnectException e )
            {
                // The disconnect is passed on to the caller instead of being logged.
                throw ( e );
            }
            catch ( SocketException se )
            {
                // The handler can itself throw SocketDisconnectException for a reset by the peer,
                // and that exception leaves this method.
                SocketExceptionHandler( se );
            }
            catch ( Exception e )
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, e.Message, "CKT_Socket::Send(byte[])" );
            }
            finally
            {
                // Setting the parameter to null only clears this method's reference; the caller's
                // array is unaffected.
                Msg = null;

                // This runs in finally, so it also runs after an early return or an exception.
                // Once five calls have found the socket disconnected since the last reset, the
                // counter is 5 and the socket is replaced with a fresh one that has the
                // constructor's timeouts, after which Open starts a connect on it.
                if ( m_ConnectCounter > 4 )
                {
                    Socket resetSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
                    m_Socket.Close();
                    m_Socket = resetSocket;
                    m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 50 );
                    m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 30 );

                    // DO A RE-OPEN HERE
                    Open();
                    // After the reset it takes five more disconnected calls before the socket is
                    // replaced again.
                    m_ConnectCounter = 0;
                }
            }
            return ( ret );

        }

        /// <summary>
        /// Remove the echo from the msg if the active projectr has its comm manager setup for echoing
        /// </summary>
        /// <param name="SentMsg"></param>
        /// <returns></returns>
        private bool RemoveEcho( byte[] SentMsg )
        {
            // Returns false only when the first read gets no bytes within 200 ms. Otherwise it
            // returns true, even if the echo differs from what was sent.
            bool ret = true;

            // Reads at most SentMsg.Length bytes into m_InternalBuffer, waiting up to 200 ms. For
            // example, a 6-byte message reads up to 6 bytes.
            int readlen = ReceiveSizedMsg( ref m_InternalBuffer, SentMsg.Length, 200 );
            if ( readlen > 0 )
            {
                if ( readlen == SentMsg.Length )
                {
                    // With a complete echo, m_MsgStart 0 tells ReceiveMsg that nothing is buffered
                    // past the echo, so the reply will be read from the socket.
                    m_MsgStart = 0;
                }

                // we might have more bytes in our read than the echo byte array. If so save our extra bytes upto the echo.
                // and then remove the extra for the next read
                else if ( readlen >= SentMsg.Length )
                {
                    m_MsgStart = SentMsg.Length;
                }

                // we might not have read in all the data if we only read in the lenght of the echo
                // pad out the rest of the data in our read
                else
                {
                    m_MsgStart = 0;
                    // For a partial echo, a second read waiting up to 100 ms asks only for the
                    // missing byte count, and readlen adds whatever it gets.
                    readlen += ReceiveSizedMsg( ref m_InternalBuffer, SentMsg.Length - readlen, 100 );
                }

                // save the data we read from our buffer not including the echo
                m_ReceivedMsgLen = readlen - m_MsgStart;


                // Compares the echo byte by byte with what was sent and stops at the first
                // difference.
                for ( int i = 0; i < SentMsg.Length; i++ )
                {
                    if ( SentMsg[ i ] != m_InternalBuffer[ i ] )
                    {
                        // processing goes on because the echo is sometimes incorrect
                        break;
                    }
                }
            }
            else
            {
                // No echo arrived at all.
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// Each call starts a single BeginReceive into a new 256-byte state buffer. ReceiveCallback
        /// does not start another, so the caller must call again for each further message. Failures
        /// to start the receive are logged as warnings.
        /// </summary>
        public void AsyncRecieve()
        {
            try
            {
                CKT_StateObject state = new CKT_StateObject();
                // The state carries the socket the receive was started on, so the callback ends
                // the receive on that socket even if m_Socket has been replaced in the meantime.
                state.workSocket = m_Socket;
                if ( m_Socket != null )
                {
                    m_Socket.BeginReceive( state.buffer, 0, CKT_StateObject.BufferSize, 0,
                                           new AsyncCallback( ReceiveCallback ), state );
                }
            }
            catch ( Exception ex )
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, ex.ToString(), "Receive Message" );
            }
        }

        /// <summary>
        /// Calback function for Asynchronous receive
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback( IAsyncResult ar )
        {
            try
            {
                CKT_StateObject state = ( CKT_StateObject )ar.AsyncState;
                Socket socket = state.workSocket;
                int numbytes = socket.EndReceive( ar );
                // A zero count means the peer closed the link, and no event is raised.
                if ( numbytes > 0 )
                {
                    if ( OnMessageReceived != null && m_Socket.Connected )
                    {
                        // Handlers get a new array exactly numbytes long, so they can keep it
                        // after the state buffer is gone. The handler's bool result is not used.
                        byte[] receivedMsg = new byte[ numbytes ];
                        Buffer.BlockCopy( state.buffer, 0, receivedMsg, 0, numbytes );

                        OnMessageReceived( receivedMsg );
                    }
                }
            }
            catch ( Exception ex )
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, ex.ToString(), "Receive Callback" );

            }
            finally
            {
                ar = null;
            }
        }

        /// <summary>
        /// Receives the data from the specified socket
        /// </summary>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        public bool ReceiveMsg( ref byte[] pBuffer, Int16 Timeout )
        {
            // Returns false only when a socket read was needed and it returned 0 bytes, whether
            // from a timeout, an error or a closed link.
            bool ret = true;

            if ( m_EchoExpected )
            {
                if ( m_MsgStart > 0 )
                {
                    // Reply bytes left after the echo are copied to the start of pBuffer with no
                    // socket read, so pBuffer must hold at least m_ReceivedMsgLen bytes.
                    Buffer.BlockCopy( m_InternalBuffer, m_MsgStart, pBuffer, 0, m_ReceivedMsgLen );
                }
                else
                {
                    // Without buffered reply bytes, this reads whatever arrives within Timeout
                    // milliseconds.
                    if ( ReceiveUnSizedMsg( ref pBuffer, Timeout ) == 0 )
                    {
                        ret = false;
                    }
                }
            }
            else if ( ReceiveUnSizedMsg( ref pBuffer, Timeout ) == 0 )
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Reads at most DataSize bytes into pBuffer, waiting up to Timeout milliseconds, and
        /// returns the count, or 0 after any exception. The new receive timeout stays set on the
        /// socket afterwards.
        /// </summary>
        private int ReceiveSizedMsg( ref byte[] pBuffer, int DataSize, Int16 Timeout )
        {
            int ret = 0;
            try
            {
                if ( m_Socket != null )
                {
                    m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Timeout );
                    ret = m_Socket.Receive( pBuffer, DataSize, SocketFlags.None );
                }
            }
            catch ( SocketException se )
            {
                SocketExceptionHandler( se );
            }
            catch ( Exception ex )
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, ex.ToString(), "CKT_Socket::ReceiveMsg" );
            }
            return ret;
        }

        /// <summary>
        /// Like ReceiveSizedMsg, but fills as much of pBuffer as one Receive returns. Exceptions
        /// other than SocketException are swallowed, and any exception gives 0.
        /// </summary>
        private int ReceiveUnSizedMsg( ref byte[] pBuffer, Int16 Timeout )
        {
            int ret = 0;
            try
            {
                if ( m_Socket != null )
                {
                    m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Timeout );
                    ret = m_Socket.Receive( pBuffer, SocketFlags.None );
                    // A timeout throws, so no bytes means the peer has closed the link. Mono then
                    // still reports Connected, so the socket is closed here for SendMsg to reconnect.
                    if ( ret == 0 )
                    {
                        Close();
                    }
                }
            }
            catch ( SocketException se )
            {
                // A receive timeout arrives here as a SocketException with code 10060, which
                // SocketExceptionHandler ignores.
                SocketExceptionHandler( se );
            }
            catch ( Exception )
            {
            }
            return ret;
        }
        #region default protocol

        /// <summary>
        /// Completes an asynchronous send whose state is a CKT_StateObject, and raises
        /// OnMessageSent only if EndSend succeeded. A failed send is logged as an error.
        /// </summary>
        private void SendCallback( IAsyncResult ar )
        {
            try
            {
                CKT_StateObject state = ( CKT_StateObject )ar.AsyncState;
                Socket socket = state.workSocket;
                socket.EndSend( ar );
                if ( OnMessageSent != null )
                {
                    OnMessageSent();
                }
            }
            catch ( Exception ex )
            {

                CKT_ErrorObject.AddError( KT_ErrorSeverity.Error,
                                          ex.ToString(),
                                          "Send Message" );

            }
        }



        #endregion

        /// <summary>
        /// Shuts down and closes a connected socket, then installs a new unconnected socket with
        /// the constructor's timeouts and sets Status to PORT_CLOSED, so Open can connect again. It
        /// returns true in every path, and exceptions are swallowed.
        /// </summary>
        public bool Close()
        {
            try
            {
                if ( m_Socket != null )
                {
                    if ( m_Socket.Connected )
                    {
                        try
                        {
                            m_Socket.Shutdown( SocketShutdown.Both );
                        }
                        catch ( SocketException )
                        {
                        }
                        finally
                        {
                            // Close runs even if Shutdown threw.
                            m_Socket.Close();
                        }
                    }
                }

                m_Socket = null;

                m_Socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
                m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 50 );
                m_Socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 30 );
                m_Status = KTMidas.enPortStatus.PORT_CLOSED;

                return ( true );
            }
            catch ( Exception )
            {
            }
            return ( true );
        }


        /// <summary>
        /// Acts only while Status is PORT_CLOSED and an address is set. The connect finishes later
        /// in ConnectCallback, so true means the attempt started or nothing was needed, not that
        /// the link is up. Exceptions other than SocketException give false, and a
        /// SocketDisconnectException from the handler passes up to the caller.
        /// </summary>
        public bool Open()
        {
            bool ret = true;
            try
            {
                if ( m_Status == KTMidas.enPortStatus.PORT_CLOSED )
                {
                    StringBuilder strfullAddress = new StringBuilder();
                    if ( m_Address != null )
                    {
                        int ind;

                        for ( ind = 0; ind < ADDRESS_MAX - 1; ind++ )
                        {
                            strfullAddress.Append( m_Address[ ind ].ToString() );
                            strfullAddress.Append( "." );
                        }
                        strfullAddress.Append( m_Address[ ind ].ToString() );

                        string FullAddress = strfullAddress.ToString();
                        IPHostEntry ipHostEntry = Dns.GetHostByName( FullAddress );
                        IPAddress[] addressList = ipHostEntry.AddressList;
                        // For a dotted IPv4 string, the first entry is that address itself.
                        IPAddress ipAddress = addressList[ 0 ];
                        IPEndPoint ipEndPoint = new IPEndPoint( ipAddress, (Int32)m_PortNumber );

                        if ( m_Socket != null )
                        {
                            if ( !m_Socket.Connected )
                            {
                                // The state carries the socket being connected, so ConnectCallback
                                // can tell whether m_Socket was replaced in the meantime.
                                CKT_StateObject state = new CKT_StateObject();
                                state.workSocket = m_Socket;
                                m_Socket.BeginConnect( ipEndPoint, new AsyncCallback( ConnectCallback ), state );
                            }
                        }
                    }
                }
            }
            catch ( SocketException se )
            {
                SocketExceptionHandler( se );
            }
            catch ( Exception )
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Ends the connect on the socket it was started on. The finally block sets Status from the
        /// current socket's Connected flag and raises OnConnect, so both happen on success and on
        /// failure.
        /// </summary>
        private void ConnectCallback( IAsyncResult ar )
        {
            try
            {
                CKT_StateObject state = ( CKT_StateObject )ar.AsyncState;
                Socket socket = state.workSocket;
                if ( socket != null )
                {
                    socket.EndConnect( ar );
                }
            }
            catch ( SocketException se )
            {
                // A failed connect leaves its socket unusable, so Close gives the next Open a new one.
                if ( ( ( CKT_StateObject )ar.AsyncState ).workSocket == m_Socket )
                {
                    Close();
                }
                SocketExceptionHandler( se );
            }
            catch ( Exception )
            {
            }
            finally
            {
                // Status follows m_Socket, which may be a newer socket than the one this callback
                // ended.
                if ( m_Socket != null )
                {
                    if ( m_Socket.Connected )
                    {
                        m_Status = KTMidas.enPortStatus.PORT_OPEN;
                    }
                    else
                    {
                        m_Status = KTMidas.enPortStatus.PORT_CLOSED;
                    }
                }
                else
                {
                    m_Status = KTMidas.enPortStatus.PORT_CLOSED;
                }

                if ( OnConnect != null )
                {
                    OnConnect();
                }
            }
        }

        /// <summary>
        /// Reads ErrorCode as a Winsock error number and names it through SocketErrorCodes.
        /// Warnings are added only for AlreadyConnected (every tenth time), an address of four zero
        /// bytes under AddressNotAvailable, and ConnectionRefused when an address is set.
        /// ConnectionResetByPeer throws, and every other code is ignored.
        /// </summary>
        private void SocketExceptionHandler( SocketException se )
        {
            string address;
            SocketErrorCodes SocketErr = ( SocketErrorCodes )se.ErrorCode;

            switch ( SocketErr )
            {
                case SocketErrorCodes.AlreadyConnected:
                    // For example, the first nine occurrences are silent, and the tenth posts one
                    // warning and resets the count to 0.
                    m_AlreadyConnectedCounter ++;
                    if ( m_AlreadyConnectedCounter > 9 )
                    {
                        m_AlreadyConnectedCounter = 0;
                        address = DisplayAddress();

                        StringBuilder str = new StringBuilder( "The device " );
                        str.Append( address );
                        str.Append
                            ( ( " has refused a connection because it already has an active connection. Cycle to power to the device to clear the old connection." ) );
                        CKT_ErrorObject.AddError
                            ( KT_ErrorSeverity.Warning, str.ToString(), "Ethernet Socket" );
                    }
                    break;

                case SocketErrorCodes.AddressNotAvailable:
                    Encoding AsciiEncoding = Encoding.ASCII;
                    // ASCII decoding turns each zero byte into a '\0' character, so the comparison
                    // holds only when all four address bytes are zero.
                    String sAddress = AsciiEncoding.GetString( m_Address );
                    if ( sAddress == "\0\0\0\0" )
                    {
                        CKT_ErrorObject.AddError
                            ( KT_ErrorSeverity.Warning, "An Ethernet Socket has not been assigned an IP addrerss in the Comms. Manager.", "Ethernet Socket" );
                        return;
                    }
                    address = DisplayAddress();
                    StringBuilder address1 = new StringBuilder();
                    address1.Append( "The address " );
                    address1.Append( address );
                    address1.Append( "is not available." );
                    break;

                case SocketErrorCodes.ConnectionRefused:

                    if ( m_Address != null )
                    {
                        address = DisplayAddress();

                        CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, "An Ethernet Socket connection has been refused. " + address.ToString() + ".\nCycle to power to the device to clear the old connection.", "Ethernet Socket" );
                    }
                    break;

                // These codes add no message and are not rethrown.
                case SocketErrorCodes.InterruptedFunctionCall:
                case SocketErrorCodes.OperationAlreadyInProgress:
                case SocketErrorCodes.SocketOperationOnNonSocket:
                case SocketErrorCodes.NetworkIsDown:
                case SocketErrorCodes.NetworkIsUnreachable:
                case SocketErrorCodes.NetworkReset:
                case SocketErrorCodes.ConnectionAborted:
                case SocketErrorCodes.NoBufferSpaceAvailable:
                case SocketErrorCodes.NotConnected:
                case SocketErrorCodes.CannotSendAfterShutdown:
                case SocketErrorCodes.ConnectionTimedOut:
                    break;

                case SocketErrorCodes.ConnectionResetByPeer:
                    // The exception leaves this handler and then the method whose catch block
                    // called it, because a sibling catch clause does not catch it.
                    throw ( new SocketDisconnectException() );
                default:
                    return;
            }

        }

        private string DisplayAddress()
        {
            StringBuilder Details = new StringBuilder();
            Details.Append( m_Address[ 0 ].ToString() );
            Details.Append( "." );
            Details.Append( m_Address[ 1 ].ToString() );
            Details.Append( "." );
            Details.Append( m_Address[ 2 ].ToString() );
            Details.Append( "." );
            Details.Append( m_Address[ 3 ].ToString() );

            return ( Details.ToString() );
        }

        /// <summary>
        /// The values are the Winsock error numbers that SocketException.ErrorCode reports, so the
        /// cast in SocketExceptionHandler gives each code its name. A code not listed here falls to
        /// the default case there.
        /// </summary>
        public enum SocketErrorCodes
        {
            InterruptedFunctionCall = 10004,
            PermissionDenied = 10013,
            BadAddress = 10014,
            InvalidArgument = 10022,
            TooManyOpenFiles = 10024,
            ResourceTemporarilyUnavailable = 10035,
            OperationNowInProgress = 10036,
            OperationAlreadyInProgress = 10037,
            SocketOperationOnNonSocket = 10038,
            DestinationAddressRequired = 10039,
            MessgeTooLong = 10040,
            WrongProtocolType = 10041,
            BadProtocolOption = 10042,
            ProtocolNotSupported = 10043,
            SocketTypeNotSupported = 10044,
            OperationNotSupported = 10045,
            ProtocolFamilyNotSupported = 10046,
            AddressFamilyNotSupported = 10047,
            AddressInUse = 10048,
            AddressNotAvailable = 10049,
            NetworkIsDown = 10050,
            NetworkIsUnreachable = 10051,
            NetworkReset = 10052,
            ConnectionAborted = 10053,
            ConnectionResetByPeer = 10054,
            NoBufferSpaceAvailable = 10055,
            AlreadyConnected = 10056,
            NotConnected = 10057,
            CannotSendAfterShutdown = 10058,
            ConnectionTimedOut = 10060,
            ConnectionRefused = 10061,
            HostIsDown = 10064,
            HostUnreachable = 10065,
            TooManyProcesses = 10067,
            NetworkSubsystemIsUnavailable = 10091,
            UnsupportedVersion = 10092,
            NotInitialized = 10093,
            ShutdownInProgress = 10101,
            ClassTypeNotFound = 10109,
            HostNotFound = 11001,
            HostNotFoundTryAgain = 11002,
            NonRecoverableError = 11003,
            NoDataOfRequestedType = 11004,
        };

        #region IKT_ManagedCommsDevice Members

        /// <summary>
        /// Raised by ReceiveMsg(Int16) and ReceiveCallback with a new array holding only the bytes
        /// received.
        /// </summary>
        public event MessageReceivedDelegate OnMessageReceived;

        public delegate bool MessageReceivedDelegate( byte[] Message );

        public event MessageSentDelegate OnMessageSent;

        public delegate void MessageSentDelegate();

        /// <summary>
        /// Blocks on one Receive into m_Buffer using whatever receive timeout the socket currently
        /// has. It returns true when any bytes arrived, even with no handler attached. Errors,
        /// including a timeout, are logged as warnings and give false.
        /// </summary>
        public bool ReceiveMsg( Int16 Timeout )
        {
            bool ret = false;
            try
            {
                if ( m_Socket != null )
                {
                    int numbytes = m_Socket.Receive( m_Buffer, SocketFlags.None );
                    if ( numbytes > 0 )
                    {
                        ret = true;
                        if ( OnMessageReceived != null && m_Socket.Connected )
                        {
                            byte[] receivedMsg = new byte[ numbytes ];
                            // The copy gives the handler exactly the bytes received, so m_Buffer
                            // can be reused on the next call.
                            Buffer.BlockCopy( m_Buffer, 0, receivedMsg, 0, numbytes );
                            OnMessageReceived( receivedMsg );
                            receivedMsg = null;
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, ex.ToString(), "Receive Message" );
            }
            return ret;
        }
        #endregion

        #region IKT_ManagedCommsDeviceSetup Members

        /// <summary>
        /// The configuration must implement IKT_EthernetPortConfiguration, or the cast throws
        /// InvalidCastException. The address array is stored as ps.Address returns it, with no copy
        /// made here. This does not connect; Open must be called afterwards.
        /// </summary>
        public bool Initialise( KTMidas.IKT_ManagedPortConfiguration PortConfiguration )
        {
            IKT_EthernetPortConfiguration ps = ( IKT_EthernetPortConfiguration )PortConfiguration;
            m_Address = ps.Address;
            m_PortNumber = ps.PortNumber;
            m_EchoExpected = ps.Echo;

            return ( true );
        }

        KTMidas.IKT_ManagedCommsDevice KTMidas.IKT_ManagedCommsDevice.Clone()
        {
            // The clone starts unconnected, with the same address, port and echo setting.
            CKT_Socket theClonedDevice = new CKT_Socket();
            // The clone refers to the same address array as this socket, so SetAddressByte on
            // either one changes both.
            theClonedDevice.m_Address = m_Address;
            theClonedDevice.m_PortNumber = m_PortNumber;
            theClonedDevice.m_EchoExpected = m_EchoExpected;

            return ( theClonedDevice );
        }

        #endregion

        #region Private Members
        /// <summary>
        /// This is the length of an IPv4 address. It bounds the one-based index in GetAddressByte
        /// and SetAddressByte and the dotted string built in Open.
        /// </summary>
        private const Int32 ADDRESS_MAX = 4;
        private Socket m_Socket = null;

        /// <summary>
        /// Port addresses
        /// </summary>
        private long m_PortNumber;
        private byte[] m_Address = null;
        private byte[] m_Buffer;
        private bool m_EchoExpected = false;
        private KTMidas.enPortStatus m_Status;
        /// <summary>
        /// Set by RemoveEcho and read by ReceiveMsg(ref byte[], Int16). A value above 0 means reply
        /// bytes are waiting in m_InternalBuffer from that offset, and m_ReceivedMsgLen gives their
        /// count.
        /// </summary>
        private int m_MsgStart = 0;
        private int m_ReceivedMsgLen = 0;
        private byte[] m_InternalBuffer;
        // var to stop massive expansion of error messages
        private int m_AlreadyConnectedCounter;
        /// <summary>
        /// Counts SendMsg(byte[]) calls that found the socket disconnected. At 5, the socket is
        /// replaced and the count returns to 0.
        /// </summary>
        private int m_ConnectCounter = 0;

        // once we have the basic ethernet stuff working for a new port for the first time the paradyne socket stuff starts getting bumped off. It eventually connects again.
        // to overcome this we will stay shutdown until we have exeeded a set amount of connect attempts and then create a new socket
        #endregion

        public bool Echo
        {
            // When true, SendMsg(byte[]) reads back the sent bytes before returning, and
            // ReceiveMsg(ref byte[], Int16) serves reply bytes left after the echo.
            get { return m_EchoExpected; }
            set { m_EchoExpected = value; }
        }

        /// <summary>
        /// Binds the current socket on every local interface with a backlog of 32 and starts a
        /// single asynchronous accept. Socket errors go through SocketExceptionHandler, and other
        /// exceptions are swallowed.
        /// </summary>
        public bool Listen()
        {
            bool res = false;
            StringBuilder Details = new StringBuilder();
            try
            {
                IPAddress ipAddress = new IPAddress( m_Address );
                // The listening port is always 10001, whatever Port holds.
                IPEndPoint ipEndPoint = new IPEndPoint( System.Net.IPAddress.Any, 10001 );
                m_Socket.Bind( ipEndPoint );

                m_Socket.Listen( 32 );
                m_Socket.BeginAccept( new AsyncCallback( OnClientConnect ), null );
            }
            catch ( SocketException se )
            {
                SocketExceptionHandler( se );
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Ends the accept started by Listen. If the socket was closed first, EndAccept throws
        /// ObjectDisposedException and only a debugger log line is written.
        /// </summary>
        private void OnClientConnect( IAsyncResult asyn )
        {
            try
            {
                m_Socket.EndAccept( asyn );
            }
            catch ( ObjectDisposedException )
            {
                Debugger.Log( 0, "1", "\n OnClientConnection: Socket has been closed\n" );
            }
            catch ( SocketException se )
            {
                SocketExceptionHandler( se );
            }
        }
    }
}
