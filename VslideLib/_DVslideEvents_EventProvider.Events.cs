/*
 * Other half of the COM event provider for the slider's event interface. Each of the eight
 * explicit interface events forwards a subscribe or unsubscribe to its add_ or remove_ method, and
 * the finalizer undoes every Advise still recorded in m_aEventSinkHelpers before it releases the
 * connection point.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace VslideLib
{
    internal sealed partial class _DVslideEvents_EventProvider
    {
        // The interface events forward to the add_/remove_ methods beside them.
        event _DVslideEvents_ChangeEventHandler _DVslideEvents_Event.Change { add { this.add_Change(value); } remove { this.remove_Change(value); } }
        event _DVslideEvents_ScrollEventHandler _DVslideEvents_Event.Scroll { add { this.add_Scroll(value); } remove { this.remove_Scroll(value); } }
        event _DVslideEvents_MouseDownEventHandler _DVslideEvents_Event.MouseDown { add { this.add_MouseDown(value); } remove { this.remove_MouseDown(value); } }
        event _DVslideEvents_MouseMoveEventHandler _DVslideEvents_Event.MouseMove { add { this.add_MouseMove(value); } remove { this.remove_MouseMove(value); } }
        event _DVslideEvents_MouseUpEventHandler _DVslideEvents_Event.MouseUp { add { this.add_MouseUp(value); } remove { this.remove_MouseUp(value); } }
        event _DVslideEvents_KeyDownEventHandler _DVslideEvents_Event.KeyDown { add { this.add_KeyDown(value); } remove { this.remove_KeyDown(value); } }
        event _DVslideEvents_KeyPressEventHandler _DVslideEvents_Event.KeyPress { add { this.add_KeyPress(value); } remove { this.remove_KeyPress(value); } }
        event _DVslideEvents_KeyUpEventHandler _DVslideEvents_Event.KeyUp { add { this.add_KeyUp(value); } remove { this.remove_KeyUp(value); } }

        /// <summary>
        /// Dispose reaches this through reflection: every sink still attached is unadvised and the
        /// connection point released.
        /// </summary>
        ~_DVslideEvents_EventProvider()
        {
            // Monitor.Enter sits before the try, so the finally only exits a monitor this thread
            // holds.
            Monitor.Enter(this);
            try
            {
                // A null connection point leaves nothing to unadvise or release.
                if (this.m_ConnectionPoint != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Each helper's stored cookie names its sink to the connection point; an
                        // exception here skips the remaining helpers and the release.
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // The runtime wrapper's reference count drops only after every recorded sink
                    // has been unadvised.
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
