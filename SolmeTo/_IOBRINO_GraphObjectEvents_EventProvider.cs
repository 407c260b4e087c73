/*
 * Connects a COM connection point to .NET event handlers for six graph events. The constructor
 * stores the connection point container. The first add of any handler calls Init, which looks up
 * the connection point and creates the helper list. Every add creates a new sink helper holding
 * that one delegate, advises it on the connection point and keeps it with its cookie. The matching
 * remove finds the first helper whose delegate for that event equals the handler, unadvises it by
 * cookie and, when it was the only helper left, releases the connection point. All add and remove
 * methods lock the provider instance, so the three fields are only changed under that one lock.
 */
namespace SolmeTo
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    internal sealed partial class _IOBRINO_GraphObjectEvents_EventProvider : _IOBRINO_GraphObjectEvents_Event, IDisposable
    {
        
        /// <summary>
        /// Set once by the constructor and read only by Init, which asks it for the connection
        /// point.
        /// </summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per successful add, across all six events, in add order. It is
        /// null before the first add and again after the last helper is removed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null until the first add and again after the last helper is removed; each add checks it
        /// to decide whether to run Init.
        /// </summary>
        private UCOMIConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Called only from the add methods while they hold the lock. If FindConnectionPoint
        /// throws, m_ConnectionPoint stays null and no list is created, so the next add retries the
        /// whole lookup.
        /// </summary>
        private void Init()
        {
            UCOMIConnectionPoint pPoint = null;
            // Interface ID passed to the container to select which connection point to return.
            System.Guid iid = new System.Guid(new byte[] { 15, 76, 114, 70, 149, 104, 113, 76, 143, 102, 73, 226, 108, 49, 91, 55 });
            m_ConnectionPointContainer.FindConnectionPoint(ref iid, out pPoint);
            m_ConnectionPoint = pPoint;
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        /// Each call advises a separate sink, so adding the same handler twice makes it run twice
        /// per event and needs two removes.
        /// </summary>
        public void add_MouseUp(_IOBRINO_GraphObjectEvents_MouseUpEventHandler handler)
        {
            // Locking the provider makes Init, Advise and the list append one step relative to
            // other adds and removes on this instance.
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                // If Advise throws, the helper is never added to the list, so nothing is left
                // behind to unadvise.
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                // The delegate is set after Advise returns, so an event arriving in between
                // reaches a helper whose delegate is still null and is skipped by the helper's
                // null check.
                helper.m_MouseUpDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Removes only the first helper whose MouseUp delegate equals the handler. Delegate
        /// equality compares target and method, so a newly created delegate for the same method and
        /// object still matches. A handler that was never added leaves everything unchanged.
        /// </summary>
        public void remove_MouseUp(_IOBRINO_GraphObjectEvents_MouseUpEventHandler handler)
        {
            lock (this)
            {
                // count is the number of helpers for all events, not only MouseUp, and is read
                // before RemoveAt. The loop breaks right after a removal, so shifted indices are
                // never read.
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_MouseUpDelegate != null) 
                                && helper.m_MouseUpDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // Example: with one MouseUp helper and one FilterQChanged helper, count is
                        // 2, so removing the MouseUp one breaks here and keeps the connection
                        // point for the other. The release below runs only when count was 1.
                        if ((count > 1))
                        {
                            break;
                        }
                        // Releasing the connection point and nulling the list makes the next add
                        // go through Init again. Until then, a remove finds no sink and does nothing.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same sequence as add_MouseUp, but the handler goes into the MultiBandGraphicEQChange
        /// slot, so this helper does nothing for the other five events.
        /// </summary>
        public void add_MultiBandGraphicEQChange(_IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler handler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_MultiBandGraphicEQChangeDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Only helpers with a MultiBandGraphicEQChange delegate can match; helpers added for other
        /// events have that field null and are passed over.
        /// </summary>
        public void remove_MultiBandGraphicEQChange(_IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler handler)
        {
            lock (this)
            {
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_MultiBandGraphicEQChangeDelegate != null) 
                                && helper.m_MultiBandGraphicEQChangeDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if ((count > 1))
                        {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// The lazy Init here means the first subscriber to any of the six events opens the
        /// connection, whichever event it is.
        /// </summary>
        public void add_DynamicsBandGainChanged(_IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler handler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_DynamicsBandGainChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Because count covers every helper, removing the last DynamicsBandGainChanged handler
        /// keeps the connection open while handlers for other events remain.
        /// </summary>
        public void remove_DynamicsBandGainChanged(_IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler handler)
        {
            lock (this)
            {
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_DynamicsBandGainChangedDelegate != null) 
                                && helper.m_DynamicsBandGainChangedDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if ((count > 1))
                        {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as the other adds, with the cookie stored before the delegate so the helper
        /// can later be unadvised by its own cookie.
        /// </summary>
        public void add_FilterQChanged(_IOBRINO_GraphObjectEvents_FilterQChangedEventHandler handler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_FilterQChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Matching uses the helper's FilterQChanged delegate only; a handler added under another
        /// event never matches here even if it is the same delegate object.
        /// </summary>
        public void remove_FilterQChanged(_IOBRINO_GraphObjectEvents_FilterQChangedEventHandler handler)
        {
            lock (this)
            {
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_FilterQChangedDelegate != null) 
                                && helper.m_FilterQChangedDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if ((count > 1))
                        {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as the other adds; each helper carries the cookie of its own Advise call.
        /// </summary>
        public void add_FilterFrequencyChanged(_IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler handler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_FilterFrequencyChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Unadvise uses the cookie of the removed helper, so only that sink stops receiving
        /// FilterFrequencyChanged calls.
        /// </summary>
        public void remove_FilterFrequencyChanged(_IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler handler)
        {
            lock (this)
            {
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_FilterFrequencyChangedDelegate != null) 
                                && helper.m_FilterFrequencyChangedDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if ((count > 1))
                        {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as the other adds, with the handler stored in the FilterGainChanged slot.
        /// </summary>
        public void add_FilterGainChanged(_IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler handler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                _IOBRINO_GraphObjectEvents_SinkHelper helper = new _IOBRINO_GraphObjectEvents_SinkHelper();
                int pdwCookie = 0;
                m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_FilterGainChangedDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// The last remove of any kind releases the connection point; the next add of any event
        /// then runs Init again.
        /// </summary>
        public void remove_FilterGainChanged(_IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler handler)
        {
            lock (this)
            {
                int count = ((m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count);
                for (int i = 0; (i < count); i = (i + 1))
                {
                    _IOBRINO_GraphObjectEvents_SinkHelper helper = ((_IOBRINO_GraphObjectEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                    if (((helper.m_FilterGainChangedDelegate != null) 
                                && helper.m_FilterGainChangedDelegate.Equals(handler)))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if ((count > 1))
                        {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Only stores the container; no connection point is looked up until the first add. The
        /// cast throws InvalidCastException if pContainer does not support
        /// UCOMIConnectionPointContainer.
        /// </summary>
        public _IOBRINO_GraphObjectEvents_EventProvider(object pContainer)
        {
            m_ConnectionPointContainer = ((UCOMIConnectionPointContainer)(pContainer));
        }

        /// <summary>
        /// SuppressFinalize runs only if Teardown returns without throwing.
        /// </summary>
        public void Dispose()
        {
            Teardown();
            System.GC.SuppressFinalize(this);
        }
    }
}
