/*
 * Half of a COM event provider for the graph object's event interface. Each explicit interface
 * event passes a subscribe or unsubscribe to the matching add_ or remove_ method, and the
 * finalizer runs Teardown when the provider is collected. Teardown works on state those methods
 * keep, the connection point and the list of sink helpers. Under a lock on the instance, it
 * unadvises each helper by its cookie and then releases the connection point.
 */
namespace SolmeTo
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IOBRINO_GraphObjectEvents_EventProvider
    {
        // The interface events forward to the add_/remove_ methods beside them.
        event _IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler _IOBRINO_GraphObjectEvents_Event.FilterGainChanged { add { add_FilterGainChanged(value); } remove { remove_FilterGainChanged(value); } }
        event _IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler _IOBRINO_GraphObjectEvents_Event.FilterFrequencyChanged { add { add_FilterFrequencyChanged(value); } remove { remove_FilterFrequencyChanged(value); } }
        event _IOBRINO_GraphObjectEvents_FilterQChangedEventHandler _IOBRINO_GraphObjectEvents_Event.FilterQChanged { add { add_FilterQChanged(value); } remove { remove_FilterQChanged(value); } }
        event _IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler _IOBRINO_GraphObjectEvents_Event.DynamicsBandGainChanged { add { add_DynamicsBandGainChanged(value); } remove { remove_DynamicsBandGainChanged(value); } }
        event _IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler _IOBRINO_GraphObjectEvents_Event.MultiBandGraphicEQChange { add { add_MultiBandGraphicEQChange(value); } remove { remove_MultiBandGraphicEQChange(value); } }
        event _IOBRINO_GraphObjectEvents_MouseUpEventHandler _IOBRINO_GraphObjectEvents_Event.MouseUp { add { add_MouseUp(value); } remove { remove_MouseUp(value); } }

        /// <summary>
        /// Unadvises every sink still attached and releases the connection point.
        /// </summary>
        private void Teardown()
        {
            // The helper list and the connection point are read under the instance lock, so other
            // code that takes the same lock cannot change them during the loop.
            lock (this)
            {
                // Any exception ends the work at that point and is dropped, so nothing is thrown
                // out of the finalizer.
                try
                {
                    if ((m_ConnectionPoint != null))
                    {
                        int count = m_aEventSinkHelpers.Count;
                        for (int i = 0; (i < count); i = (i + 1))
                        {
                            _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        ~_IOBRINO_GraphObjectEvents_EventProvider()
        {
            Teardown();
        }
    }
}
