/*
 * Receives callbacks from the COM connection point as a sink for the six graph events and forwards
 * each one to the delegate stored for it, skipping the call when that delegate is null. The event
 * provider creates one helper per added handler, sets exactly one delegate field and stores the
 * Advise cookie in m_dwCookie. Its remove methods later pass that cookie to Unadvise.
 */
namespace SolmeTo
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None makes COM see only the implemented event interface, not a generated
    /// class interface.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class _IOBRINO_GraphObjectEvents_SinkHelper: _IOBRINO_GraphObjectEvents
    {
        
        public SolmeTo._IOBRINO_GraphObjectEvents_MouseUpEventHandler m_MouseUpDelegate;
        
        public SolmeTo._IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler m_MultiBandGraphicEQChangeDelegate;
        
        public SolmeTo._IOBRINO_GraphObjectEvents_DynamicsBandGainChangedEventHandler m_DynamicsBandGainChangedDelegate;
        
        public SolmeTo._IOBRINO_GraphObjectEvents_FilterQChangedEventHandler m_FilterQChangedDelegate;
        
        public SolmeTo._IOBRINO_GraphObjectEvents_FilterFrequencyChangedEventHandler m_FilterFrequencyChangedDelegate;
        
        public SolmeTo._IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler m_FilterGainChangedDelegate;
        
        /// <summary>
        /// Stays zero until the provider stores the cookie returned by Advise.
        /// </summary>
        public int m_dwCookie;

        public void MouseUp()
        {
            // The provider fills only one delegate per helper, so calls for the other five events
            // reach a null delegate here and return.
            if ((this.m_MouseUpDelegate != null))
            {
                this.m_MouseUpDelegate();
            }
        }
        
        public void MultiBandGraphicEQChange(short sChannel, object avnBands, object avfGains)
        {
            if ((this.m_MultiBandGraphicEQChangeDelegate != null))
            {
                this.m_MultiBandGraphicEQChangeDelegate(sChannel, avnBands, avfGains);
            }
        }
        
        /// <summary>
        /// The arguments pass through unchanged and in the same order. An exception thrown by the
        /// handler propagates out of this method to its caller.
        /// </summary>
        public void DynamicsBandGainChanged(short cChannel, short snDx, float fGain, bool bHighBand)
        {
            if ((this.m_DynamicsBandGainChangedDelegate != null))
            {
                this.m_DynamicsBandGainChangedDelegate(cChannel, snDx, fGain, bHighBand);
            }
        }
        
        public void FilterQChanged(short sChannel, int lType, short snDx, float fQ)
        {
            if ((this.m_FilterQChangedDelegate != null))
            {
                this.m_FilterQChangedDelegate(sChannel, lType, snDx, fQ);
            }
        }
        
        public void FilterFrequencyChanged(short sChannel, int lType, short snDx, float fFrequency)
        {
            if ((this.m_FilterFrequencyChangedDelegate != null))
            {
                this.m_FilterFrequencyChangedDelegate(sChannel, lType, snDx, fFrequency);
            }
        }
        
        public void FilterGainChanged(short sChannel, int lType, short snDx, float fGain)
        {
            if ((this.m_FilterGainChangedDelegate != null))
            {
                this.m_FilterGainChangedDelegate(sChannel, lType, snDx, fGain);
            }
        }

        /// <summary>
        /// Being internal, helpers can only be created inside this assembly, such as by the event
        /// provider; these assignments repeat the field defaults.
        /// </summary>
        internal _IOBRINO_GraphObjectEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_MouseUpDelegate = null;
            m_MultiBandGraphicEQChangeDelegate = null;
            m_DynamicsBandGainChangedDelegate = null;
            m_FilterQChangedDelegate = null;
            m_FilterFrequencyChangedDelegate = null;
            m_FilterGainChangedDelegate = null;
        }
    }
}
