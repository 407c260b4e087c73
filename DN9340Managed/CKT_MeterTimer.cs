using System;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

namespace DN9340Managed
{
    /***** Meter Timer Class *****/


    public class CKT_MeterTimer : IDisposable
    {
        /// <summary>
        /// Signature every Elapsed handler must match; it takes no arguments and returns nothing.
        /// </summary>
        public delegate void TimerDelagate();

        /// <summary>
        /// Counts GetInstance calls not yet matched by Dispose; the thread is stopped only when
        /// this falls back to zero.
        /// </summary>
        private static int RefCount = 0;
        private static CKT_MeterTimer m_Instance = null;
        private Thread m_TimerThread;
        private bool bExit = false;
        private int m_SleepTime = 200;
 
        /// <summary>
        /// Private so the only way in is GetInstance; the thread starts at once and raises Elapsed
        /// every Interval milliseconds.
        /// </summary>
        private CKT_MeterTimer( )
        {
            ThreadStart Start = new ThreadStart(TimerLoop);
            m_TimerThread = new Thread(Start);
            m_TimerThread.Priority = ThreadPriority.Normal;
            m_TimerThread.ApartmentState = ApartmentState.MTA;
            m_TimerThread.Name = "MeterTimerThread";
            m_TimerThread.Start( );
            
        }

        private TimerDelagate m_Elapsed;
        public event TimerDelagate Elapsed
        {
            // Synchronized add and remove lock on this instance, so handlers attached from several
            // devices don't lose each other.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            { 
                m_Elapsed += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_Elapsed -= value;
            }
        }

        /// <summary>
        /// Gets the static instance of the CKT_MeterTimer class so that any number of
        /// devices may attach to it.
        /// </summary>
        public static CKT_MeterTimer GetInstance()
        {
            if (m_Instance == null || m_Instance.bExit)
            {
                m_Instance = new CKT_MeterTimer();
            }
            // Every call counts, including the one that created the instance, so each caller must
            // call Dispose exactly once.
            RefCount++;
            return m_Instance;

        }
    
        private void TimerLoop()
        {
            while (bExit == false)
            {
                // Sleeps before the first tick, so the first Elapsed comes one full interval after
                // start. A new Interval is read on the next pass.
                Thread.Sleep(m_SleepTime);
                // Handlers run on the timer thread, not the UI thread. A handler that throws ends
                // the loop and the thread.
                // Read once: another thread may remove the last handler after the check.
                TimerDelagate Handlers = m_Elapsed;
                if (Handlers != null)
                    Handlers();
            }
            // A timer that is stopping is replaced by GetInstance, so only this timer's own
            // instance is cleared.
            if (m_Instance == this)
                m_Instance = null;
 
        }

        /// <summary>
        /// When the Ref count is zero calling Close will stop the MeterTimer Thread.
        /// Handlers attached to Elapsed should be removed beforehand.
        /// </summary>
        public void Close()
        {
            // While other holders remain this does nothing. At zero the loop ends after its
            // current sleep, up to one Interval later.
            if (RefCount == 0)
            {
                bExit = true;
            }

        }

        public int Interval
        {
            get { return m_SleepTime; }
            // Value in milliseconds, taken as the sleep between ticks.
            set { m_SleepTime = value; }
        }

       
        #region IDisposable Members
        
        public void Dispose()
        {
            // Dispose is the release step; Close on its own never lowers the count.
            RefCount--;
            Close();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
