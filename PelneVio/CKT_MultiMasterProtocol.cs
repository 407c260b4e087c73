/*
 * Extends the CPelneVio protocol service so that each header passed to its sender, receiver and
 * error notifications is also raised as a managed event carrying a unit address, function code and
 * data. Errors go out through a separate event with no data. A manual-reset event gates the link:
 * WaitForLink succeeds only after Online(true) has set it, so Online(false) keeps the service
 * thread off the link. Dispose signals that event before base disposal so no waiter stays blocked,
 * then closes and drops it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using KTMidas;

namespace PelneVio {
    public class CKT_MultiMasterProtocol : CPelneVio
    {
        // ==============================================================

        #region Delegates

        // define the delegate
        public delegate void ReceivedDelegate ( short UnitAddress, short FunctionCode, byte[] Data );

        // define the event
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event ReceivedDelegate OnMultiMasterMsgReceived;

        // invoke the event
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void raise_OnMultiMasterMsgReceived ( short UnitAddress, short FunctionCode, byte [] Data ) {
            // Event add/remove and this raise all lock the instance, so the handler list cannot
            // change between the null test and the call; handlers run while that lock is held.
            if ( OnMultiMasterMsgReceived != null )
                OnMultiMasterMsgReceived ( UnitAddress, FunctionCode, Data );
        }

        // ==============================================================

        // define the delegate
        public delegate void MessageErrorDelegate ( short UnitAddress, short FunctionCode );

        // define the event
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event MessageErrorDelegate OnMultiMasterMsgError;

        // invoke the event
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void raise_OnMultiMasterMsgError ( short UnitAddress, short FunctionCode ) {
            if ( OnMultiMasterMsgError != null )
                OnMultiMasterMsgError ( UnitAddress, FunctionCode );
        }

        #endregion

        #region Constructor / Destructor

        // ======================================================================

        // CMultiMasterProtocol :-

        public CKT_MultiMasterProtocol () {
            OnMultiMasterMsgReceived = null;
            OnMultiMasterMsgError    = null;
            // Starts unsignalled, so the link counts as offline until Online(true) is called.
            OnlineEvent              = new ManualResetEvent ( false );
            }

        public override void Dispose () {
            try {
                // Setting the event before base.Dispose lets a thread blocked in WaitForLink
                // return at once instead of after its slice.
                if ( OnlineEvent != null )
                    OnlineEvent.Set ();
                base.Dispose ();
                // The service thread is done with the online event by now, so its handle is closed.
                if ( OnlineEvent != null )
                    OnlineEvent.Close ();
                // Nulled so any later WaitForLink returns false rather than waiting on a closed
                // handle.
                OnlineEvent = null;
                }
            catch ( Exception e ) {
                // Failures are only logged, and SuppressFinalize still runs afterwards.
                Debug.WriteLine ( e.Message );
                }
            GC.SuppressFinalize ( this );
            }

        #endregion

        #region Public member functions

        // ======================================================================

        // Online :-
        public void Online ( [MarshalAs ( UnmanagedType.U1 )] bool OnlineState ) {
            // A manual-reset event stays signalled until Reset, so every wait passes while online.
            if ( OnlineState )
                OnlineEvent.Set ();
            else
                OnlineEvent.Reset ();
            }

        // ==============================================================
        #endregion

        #region Protocol overrides

        // While offline the service thread waits here, and nothing is sent.
        protected override bool WaitForLink ( int Slice ) {
            // Returns false once disposed, or when Slice milliseconds pass while offline; for
            // example, Slice 100 while offline gives false after about 100 ms.
            return ( OnlineEvent != null ) && OnlineEvent.WaitOne ( Slice, false );
            }

        // Messages come from the other master on its own, so the link is read while idle.
        protected override bool ListenWhenIdle {
            get { return true; }
            }

        protected override void NotifySender ( StackHeaderBlock Header ) {
            base.NotifySender ( Header );
            // The base handling runs first, then the header's source address is reported as the
            // unit.
            raise_OnMultiMasterMsgReceived ( ( short )Header.wSourceAddress, ( short )Header.wFunctionCode, Header.pData );
            }

        protected override void NotifyReceiver ( StackHeaderBlock Header ) {
            base.NotifyReceiver ( Header );
            // Unlike NotifySender, the destination address is reported as the unit here.
            raise_OnMultiMasterMsgReceived ( ( short )Header.wDestAddress, ( short )Header.wFunctionCode, Header.pData );
            }

        // A message that answers no request is passed on like a reply.
        protected override void AcknowledgeMessage () {
            // Copied to a local so the null test and the raise see the same header.
            StackHeaderBlock Header = m_ReceivedHeader;
            // Source 33 with destination 5 reports unit 5; source 7 reports unit 7.
            if ( Header != null )
                raise_OnMultiMasterMsgReceived ( ( short )( ( 33 == Header.wSourceAddress ) ? Header.wDestAddress : Header.wSourceAddress ), ( short )Header.wFunctionCode, Header.pData );
            }

        protected override void NotifyError ( StackHeaderBlock Header ) {
            base.NotifyError ( Header );
            // Errors report the destination address and no data.
            raise_OnMultiMasterMsgError ( ( short )Header.wDestAddress, ( short )Header.wFunctionCode );
            }

        #endregion

        #region Member variables
        /// <summary>
        /// Set and reset by Online, waited on by WaitForLink, and closed and nulled by Dispose.
        /// </summary>
        private ManualResetEvent OnlineEvent;
        #endregion
        }
    }
