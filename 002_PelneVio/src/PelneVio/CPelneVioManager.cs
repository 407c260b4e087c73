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
