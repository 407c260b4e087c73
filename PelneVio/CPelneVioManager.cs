using System;
using System.Collections;
using System.Runtime.InteropServices;
using KTMidas;

namespace PelneVio {
    /// <summary>
    /// Keeps one shared protocol object per comms port, with a reference count on each.
    /// </summary>
    public class CPelneVioManager : IDisposable
    {

        static CPelneVioManager ()
        {
            m_InstanceSync = new System.Threading.Mutex ();
        }

        /// <summary>
        /// The constructor is private, so instances come only from inside this class.
        /// </summary>
        private CPelneVioManager ()
        {
            m_Instance = null;
            m_ReferenceCount = 0;
            m_ProtocolObjs = new ArrayList ();
        }

        #region Public Methods

        /// <summary>
        /// The one shared manager; each call counts as a user until Dispose.
        /// </summary>
        public static CPelneVioManager GetInstance ()
        {
            m_InstanceSync.WaitOne ();
            if (null == m_Instance)
            {
                m_Instance = new CPelneVioManager ();
            }
            m_ReferenceCount++;
            CPelneVioManager Instance = m_Instance;
            m_InstanceSync.ReleaseMutex ();
            return Instance;
        }

        /// <summary>
        /// Gives the protocol object for this port and type, shared with earlier users of the
        /// same port, or a new one. Each call counts as a user until UnRegister.
        /// </summary>
        public CPelneVio Register (enProtocolType Type, IKT_ManagedCommsDevice Port)
        {
            m_InstanceSync.WaitOne ();
            try
            {
                for (int n = 0; n < m_ProtocolObjs.Count; n++)
                {
                    CPelneVio Proto = (CPelneVio)m_ProtocolObjs [n];
                    if (Port == Proto.CommsDevice && Type == Proto.get_ProtocolType ())
                    {
                        Proto.AddRef ();
                        return Proto;
                    }
                }

                CPelneVio NewProto = (enProtocolType.ptMMRapide == Type) ? new CKT_MultiMasterProtocol () : new CPelneVio ();
                NewProto.put_ProtocolType (Type);
                NewProto.CommsDevice = Port;
                NewProto.AddRef ();
                m_ProtocolObjs.Add (NewProto);
                return NewProto;
            }
            finally
            {
                m_InstanceSync.ReleaseMutex ();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UnRegister (IKT_ManagedCommsDevice Port)
        {
            // A null port matches nothing and returns false.
            if (null != Port)
            {
                for (int n = 0; n < m_ProtocolObjs.Count; n++)
                {
                    CPelneVio Proto = (CPelneVio)m_ProtocolObjs [n];

                    if (null != Proto)
                    {
                        // we have found the communication port we want to detach
                        // from the list of protocol objects that we need to 
                        // process
                        if (Port == Proto.CommsDevice)
                        {
                            // detach protocol object from port
                            Proto.Release ();
                            // The object is removed and disposed only when no users remain. For
                            // example, a count of 2 drops to 1 and the object stays in the list.
                            if (1 > Proto.GetReferenceCount ())
                            {
                                // remove protocol object
                                m_ProtocolObjs.RemoveAt (n);
                                // instance no longer needed so free it
                                Proto.Dispose ();
                            }

                            // Stops at the first match. Returning right after RemoveAt also keeps
                            // the loop index from skipping an entry.
                            return true;
                        }
                    }
                }
            }

            // Returns false when the port was not registered.
            return false;
        }

        #endregion

        #region Destructor

        public void Dispose ()
        {
            // Releases one user of the shared instance; the last one disposes what is still
            // registered and lets the instance go.
            m_InstanceSync.WaitOne ();
            if (this == m_Instance && 0 == --m_ReferenceCount)
            {
                foreach (CPelneVio Proto in m_ProtocolObjs)
                {
                    Proto.Dispose ();
                }
                m_ProtocolObjs.Clear ();
                m_Instance = null;
            }
            m_InstanceSync.ReleaseMutex ();
            GC.SuppressFinalize (this);
        }

        #endregion

        #region Private Members
        private static CPelneVioManager m_Instance;
        private static int m_ReferenceCount;
        private ArrayList m_ProtocolObjs;
        private static System.Threading.Mutex m_InstanceSync;
        #endregion
    }
}
