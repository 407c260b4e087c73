// Stand-in for the host framework's KTMidas.CKT_Timer: a timer thread that starts
// on construction and raises Elapsed every Interval milliseconds (200 by default)
// until it is closed, as DN9340Managed.CKT_MeterTimer does.
using System.Threading;

namespace KTMidas
{
    public class CKT_Timer : System.IDisposable
    {
        public delegate void TimerDelagate();

        public event TimerDelagate Elapsed;

        private Thread m_TimerThread;
        private volatile bool m_bExit = false;
        private int m_SleepTime = 200;

        public CKT_Timer()
        {
            m_TimerThread = new Thread(new ThreadStart(TimerLoop));
            m_TimerThread.IsBackground = true;
            m_TimerThread.Name = "KTTimerThread";
            m_TimerThread.Start();
        }

        public int Interval
        {
            get { return m_SleepTime; }
            set { m_SleepTime = value; }
        }

        private void TimerLoop()
        {
            while (!m_bExit)
            {
                Thread.Sleep(m_SleepTime);
                TimerDelagate handler = Elapsed;
                if (!m_bExit && handler != null)
                    handler();
            }
        }

        public void Close()
        {
            m_bExit = true;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
