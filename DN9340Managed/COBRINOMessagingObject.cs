/*
 * Links one addressed device on a shared PelneVio protocol to the rest of the program. It
 * registers itself with a protocol obtained from the CPelneVioManager instance under its unit
 * address, sends DN9340 messages through that protocol and turns the protocol's reply and error
 * callbacks into typed events. Replies for this address pass through MessageReceived, which brings
 * an Unavailable device back to Online (resynchronising its memory object first when needed) and
 * then hands the payload to Notify to dispatch by function code. Failures go to MessageError,
 * which moves the status to Unavailable. The CommsDevice setter must run first, because sending,
 * opening and closing do nothing while no protocol is held.
 */
using System;
using KTMidas;
using KTMidas.Comms;
using EthernetCommsAddIn;
using PelneVio;

namespace DN9340Managed
{
    public class COBRINOMessagingObject : CKT_MessagingObjectBase
    {		
        public delegate void DeviceStatusDelegate(eDeviceStatus Status);
	    /// <summary>
	    /// Raised for replies that carry data, with the function code and the raw reply bytes.
	    /// </summary>
	    public delegate void MessageReceivedDelegate(DN9340Message FuncCode, byte[] Message);
	    /// <summary>
	    /// Raised for replies that only confirm a set or write; no payload is passed on.
	    /// </summary>
	    public delegate void MessagAcknowledgedDelegate(DN9340Message FuncCode);
        public delegate void MessageErrorDelegate(DN9340Message FunctionCode);
        public delegate void UnitAddressChanged(short oldAddress, short newAddress);

        /// <summary>
        /// Raised before the address changes, with the old and new values, and only when the value
        /// really differs.
        /// </summary>
        public event UnitAddressChanged OnUnitAddressChanged;
        public event DeviceStatusDelegate OnDeviceStatusChanged; 
        public event MessageReceivedDelegate OnMeterPacketReceived;
        public event MessageReceivedDelegate OnChannelReceived;
        public event MessageReceivedDelegate OnChannelLinkReceived;
        public event MessageReceivedDelegate OnMemoryNameReceived;
        public event MessageReceivedDelegate OnUnitNameReceived;
        public event MessageReceivedDelegate OnChannelTextReceived;
        public event MessageReceivedDelegate OnNumPresetsReceived;

        public event MessagAcknowledgedDelegate OnSetChannelLinkAck;
	    public event MessagAcknowledgedDelegate OnSetActiveChannelAck;
	    public event MessagAcknowledgedDelegate OnSetUnitNameAck;
	    public event MessagAcknowledgedDelegate OnSetMemoryNameAck;
	    public event MessagAcknowledgedDelegate OnMsgNumPresetsAck;
	    public event MessagAcknowledgedDelegate OnSetMemoryAck;
        public event MessagAcknowledgedDelegate OnReadMemoryAck;
        public event MessagAcknowledgedDelegate OnSetChannelTextAck;
        public event MessagAcknowledgedDelegate OnSetChannelAck;
        public event MessagAcknowledgedDelegate OnRemoveParametricAck;
        public event MessagAcknowledgedDelegate OnEraseFlashAck;

	    /// <summary>
	    /// Builds the reply and error callback delegates and the resync mutex, so this constructor
	    /// is needed for the resynchronise path in MessageReceived.
	    /// </summary>
	    public COBRINOMessagingObject(eDeviceType DeviceID, short Address)
	    {
		    Initialise(DeviceID, Address);
            m_MessageReceived = new MessageReceivedCallBack(MessageReceived);
            m_MessageError = new MessageErrorCallBack(MessageError);
            m_ProtocolMgr = CPelneVioManager.GetInstance();
            m_ResyncMutex = new System.Threading.Mutex();
        }

	    /// <summary>
	    /// Unlike the other constructor, this one builds no callbacks and no resync mutex, and the
	    /// address stays 0.
	    /// </summary>
	    public COBRINOMessagingObject()
	    {
		    m_DeviceID = DeviceID;
		    m_Status = eDeviceStatus.Offline;
		    m_ProtocolMgr = CPelneVioManager.GetInstance();
	    }

        /// <summary>
        /// Every object starts Offline, and SendMessage sends nothing until the Status setter moves
        /// it away from Offline.
        /// </summary>
        protected void Initialise(eDeviceType DeviceID, short Address)
        {
            m_DeviceID = DeviceID;
            m_Status = eDeviceStatus.Offline;
            m_Address = Address;
        }

	    public void Dispose()
	    {
            // Unregisters this address from the protocol and releases the protocol's registration
            // with the manager before the protocol itself is disposed.
            if (m_Protocol != null)
		    {
                m_Protocol.UnRegisterMessageCallBack(Address);
                m_ProtocolMgr.UnRegister(m_Protocol.CommsDevice);
                m_Protocol.Dispose();
		    }
		    if ( m_ProtocolMgr != null )
			    m_ProtocolMgr.Dispose();
		    if ( m_Memory != null )
			    m_Memory = null;
            if (m_ResyncMutex != null)
            {
                m_ResyncMutex.Close();
                m_ResyncMutex = null;
            }
		    GC.SuppressFinalize(this);
	    }

	    /// <summary>
	    /// Write-only; without a memory object, MessageReceived restores Online status but never
	    /// resynchronises.
	    /// </summary>
	    public CDN9340Memory ResyncObject
	    {
		    set 
		    {
			    m_Memory = value;
		    }
	    }

	    public short Address
	    {
		    get
		    {
			    return m_Address;
		    }
		    set
		    {
			    // Subscribers see the old address still in place, because the event fires before
			    // the field is updated.
			    if (m_Address != value && OnUnitAddressChanged != null)
				    OnUnitAddressChanged(m_Address, value);

                // The protocol routes replies by address, so the callback is taken off the old
                // address and registered again under the new one; otherwise replies would still be
                // matched against the old unit.
                if (m_Protocol != null)
                {
                    m_Protocol.UnRegisterMessageCallBack(m_Address);
                    m_Address = value;
                    m_Protocol.RegisterMessageCallBack(m_Address, this);
                }
                else
                    m_Address = value;
		    }
	    }

	    public eDeviceType DeviceID
	    {
		    get
		    {
			    return m_DeviceID;
		    }
		    set
		    {
			    // Uses the same lock as Status and PortConfiguration, so these values change one
			    // at a time.
			    System.Threading.Monitor.Enter(m_StatusLock);
			    this.m_DeviceID = value;
			    System.Threading.Monitor.Exit(m_StatusLock);
		    }
	    }

	    public virtual eDeviceStatus Status
	    {
		    get
		    {
			    return m_Status;
		    }
		    set
		    {
			    try
			    {
				    System.Threading.Monitor.Enter(m_StatusLock);
                    // A new value is ignored unless it differs and a protocol with a comms device
                    // is attached, so setting Status before CommsDevice has no effect and raises
                    // no event.
                    if (value != m_Status && m_Protocol != null && m_Protocol.CommsDevice != null)
				    {
					    m_Status = value;
					    // The event is raised while the status lock is still held, so a handler
					    // that sets Status on another thread will wait until it returns.
					    if (OnDeviceStatusChanged != null)
						    OnDeviceStatusChanged(m_Status);
				    }
			    }
			    catch (Exception e)
			    {
				    // Errors, including ones thrown by event handlers, are logged as warnings and
				    // not rethrown, and the lock is still released in finally.
				    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, 
					    e.Message, "Message Object Set Device Status");
			    }
			    finally
			    {
				    System.Threading.Monitor.Exit(m_StatusLock);
			    }
		    }
	    }

	    public IKT_EthernetPortConfiguration PortConfiguration
	    {
		    get { return this.m_PortConfiguration; }
		    set 
		    {
			    System.Threading.Monitor.Enter(m_StatusLock);
			    m_PortConfiguration = value;
			    System.Threading.Monitor.Exit(m_StatusLock);
		    }
	    }

	    protected void MessageReceived(short UnitAddress, short FuncCode, byte[] Message)
	    {
		    // The protocol may deliver replies for other units; only those whose address matches
		    // this object are handled.
		    if (m_Address == UnitAddress)
		    {
			    // Any matching reply resets the count of failed meter requests that MessageError
			    // uses to decide when the device is Unavailable.
			    m_NumFailedMsgs = 0;
			    try
			    {
				    if (m_Status == eDeviceStatus.Unavailable)
				    {
					    // A reply that comes in while another thread resynchronises goes straight on,
					    // since the resync waits for it.
					    bool bSyncLock = System.Threading.Monitor.TryEnter(m_SyncLock);
					    // Resync runs only when this thread got the lock, a memory object is set
					    // and MessageError has marked the device unsynchronised; failed meter
					    // requests alone leave m_bSynchronised unchanged, so the device just goes
					    // back Online.
					    if (bSyncLock && false == m_bSynchronised && m_Memory != null)
					    {
						    // Waits up to 2000 ms for the mutex; on timeout the resync is skipped
						    // but the device is still set Online below.
						    bool bGotSyncMutex = m_ResyncMutex.WaitOne(2000, false);
						    // The flag is checked again after the wait, since another thread may
						    // have finished a resync while this one was blocked.
						    if (true == bGotSyncMutex && false == m_bSynchronised)
						    {
							    // Metering is turned off for the resync and on again afterwards;
							    // if ReSynchronise returns false the flag stays false and the next
							    // recovery tries again.
							    m_Memory.Unit.Metering = false;
							    m_bSynchronised = m_Memory.ReSynchronise(true);
							    m_Memory.Unit.Metering = true;
						    }
						    if (true == bGotSyncMutex)
							    m_ResyncMutex.ReleaseMutex();
					    }
					    if (bSyncLock)
						    System.Threading.Monitor.Exit(m_SyncLock);

					    // The device becomes Online whether or not the resync ran or succeeded,
					    // and the status event fires outside the status lock.
					    m_Status = eDeviceStatus.Online;
					    if (OnDeviceStatusChanged != null)
						    OnDeviceStatusChanged(eDeviceStatus.Online);
				    }
				    // Runs for every matching reply, including the one that just restored the
				    // device, after any status change.
				    Notify(FuncCode, Message);
			    }
			    catch (Exception e)
			    {
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Message Received");
			    }
		    }
	    }
 
	    /// <summary>
	    /// Maps a function code to its event; codes with no case here are dropped without any
	    /// error.
	    /// </summary>
	    void Notify(short FuncCode, byte[] Message)
	    {
		    try
		    {			
			    switch ((DN9340Message)FuncCode)
			    {
			    case DN9340Message.GetMeters:
				    // Meter packets are forwarded only while Online, so meter replies that arrive
				    // while Unavailable or Offline are not passed on.
				    if (m_Status == eDeviceStatus.Online && OnMeterPacketReceived != null)
					    OnMeterPacketReceived(DN9340Message.GetMeters, Message);
				    break;
			    case DN9340Message.GetChannel:
				    if (OnChannelReceived != null)
					    OnChannelReceived(DN9340Message.GetChannel, Message);
				    break;
			    case DN9340Message.GetChannelLink:	
				    if (OnChannelLinkReceived != null)
					    OnChannelLinkReceived(DN9340Message.GetChannelLink, Message);
				    break;
			    case DN9340Message.GetMemoryNameMsg:
				    if (OnMemoryNameReceived != null)
					    OnMemoryNameReceived(DN9340Message.GetMemoryNameMsg, Message);
				    break;
			    case DN9340Message.GetUnitName:
				    if (OnUnitNameReceived != null)
					    OnUnitNameReceived(DN9340Message.GetUnitName, Message);
				    break; 
			    case DN9340Message.MsgNumPresets:
				    if (OnNumPresetsReceived != null)
					    OnNumPresetsReceived(DN9340Message.MsgNumPresets, Message);
				    break;
			    case DN9340Message.MsgReadUserMemory:
			    // Both read codes raise OnReadMemoryAck, and both pass MsgReadPresetMemory as the
			    // code.
			    case DN9340Message.MsgReadPresetMemory:
				    if (OnReadMemoryAck != null)
					    OnReadMemoryAck(DN9340Message.MsgReadPresetMemory);
				    break;
			    case DN9340Message.GetChannelText:
				    if (OnChannelTextReceived != null)
					    OnChannelTextReceived(DN9340Message.GetChannelText, Message);
				    break;

			    // Begin Acknowledgements
			    case DN9340Message.SetChannelLink:
				    if (OnSetChannelLinkAck != null)
					    OnSetChannelLinkAck(DN9340Message.SetChannelLink);
				    break;
			    case DN9340Message.SetChannel:
				    if (OnSetChannelAck != null)
					    OnSetChannelAck(DN9340Message.SetChannel);
				    break;
			    case DN9340Message.SetUnitName:
				    if (OnSetUnitNameAck != null)
					    OnSetUnitNameAck(DN9340Message.SetUnitName);
				    break;
			    case DN9340Message.SetMemoryName:
				    if (OnSetMemoryNameAck != null)
					    OnSetMemoryNameAck(DN9340Message.SetMemoryName);
				    break;
			    case DN9340Message.SetActiveChannel:
				    if (OnSetActiveChannelAck != null)
					    OnSetActiveChannelAck(DN9340Message.SetActiveChannel);
				    break;
			    case DN9340Message.MsgWriteUserMemory:
			    // Both write codes raise OnSetMemoryAck, and both pass MsgWritePresetMemory as the
			    // code.
			    case DN9340Message.MsgWritePresetMemory:
				    if (OnSetMemoryAck != null)
					    OnSetMemoryAck(DN9340Message.MsgWritePresetMemory);
				    break;
			    case DN9340Message.SetChannelText:
				    if (OnSetChannelTextAck != null)
					    OnSetChannelTextAck(DN9340Message.SetChannelText);
				    break;
			    case DN9340Message.MsgRemoveParametric:
				    if (OnRemoveParametricAck != null)
					    OnRemoveParametricAck(DN9340Message.MsgRemoveParametric);
				    break;
			    case DN9340Message.MsgEraseFlash:
				    if (OnEraseFlashAck != null)
					    this.OnEraseFlashAck(DN9340Message.MsgEraseFlash);
				    break;
			    }
		    }
		    catch (Exception e)
		    {
                // Handler exceptions are logged with the numeric function code as the source text.
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, FuncCode.ToString());
		    }
	    }

	    /// <summary>
	    /// Only failed meter requests are tolerated once; any other failure marks the device
	    /// Unavailable at once.
	    /// </summary>
	    void MessageError(short FunctionCode)
	    {
		    bool bStatusChanged = false;
   
		    try
		    {
			    if ((DN9340Message)FunctionCode == DN9340Message.GetMeters)
			    {
				    m_NumFailedMsgs++;
				    // Needs two failures in a row: the first GetMeters failure makes the count 1
				    // and changes nothing, the second makes it 2 and moves an Online device to
				    // Unavailable. MessageReceived resets the count to 0.
				    if (m_NumFailedMsgs > 1 && m_Status == eDeviceStatus.Online)
				    {
					    m_Status = eDeviceStatus.Unavailable;
					    bStatusChanged = true;
				    }
			    }
			    else if (m_Status != eDeviceStatus.Offline)
			    {
				    // Any non-meter failure on an Online or Unavailable device also clears
				    // m_bSynchronised, so the next reply triggers a memory resync.
				    m_Status = eDeviceStatus.Unavailable;
				    m_bSynchronised = false;
				    bStatusChanged = true;
			    }

			    if (bStatusChanged)
				    if (OnDeviceStatusChanged != null)
					OnDeviceStatusChanged(m_Status);
		    }
		    catch (Exception e)
		    {
			    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Message Error");
		    }
	    }

	    /// <summary>
	    /// Passing NULL_ITEM for the channel or item means "not used" in the calls to the full overloads.
	    /// </summary>
	    public bool SendMessage(DN9340Message FuncCode, short ChannelID, byte[] Data, bool AckRequired, bool Retry)
	    {
		    // Forwards to the full overload with NULL_ITEM as the item index.
		    return (SendMessage(FuncCode, ChannelID, DN9340MessageConstant.NULL_ITEM, Data, AckRequired, Retry));
	    }

	    public bool SendMessage(DN9340Message FuncCode, bool AckRequired, bool Retry)
	    {
		    // Forwards to the full overload without data, with NULL_ITEM as both channel and item.
		    return (SendMessage(FuncCode, DN9340MessageConstant.NULL_ITEM, DN9340MessageConstant.NULL_ITEM, AckRequired, Retry));
	    }

	    public bool SendMessage(DN9340Message FuncCode, byte[] Data, bool AckRequired, bool Retry)
	    {
		    return (SendMessage(FuncCode, DN9340MessageConstant.NULL_ITEM, DN9340MessageConstant.NULL_ITEM, Data, AckRequired, Retry));
	    }

	    /// <summary>
	    /// Returns true without sending when the device is Offline or no protocol is attached, and
	    /// true after an exception that was logged; only the protocol's own result can be false.
	    /// </summary>
	    public bool SendMessage(DN9340Message FuncCode, short ChannelNumber, short ItemIndex, bool AckRequired, bool Retry)
	    {
		    bool retVal = true;
		    try
		    {
			    System.Threading.Monitor.Enter(m_StatusLock);
			    // The status is read under the lock and copied, and the lock is released before
			    // the send so a slow send does not hold up status changes.
			    eDeviceStatus deviceStatus = m_Status;
			    System.Threading.Monitor.Exit(m_StatusLock);

			    if (deviceStatus != eDeviceStatus.Offline && m_Protocol != null)
			    {
				    short timeOut = 0;
				    short msgLength = 0;

				    // The expected reply length and the timeout both come from the function code;
				    // for example GetMeters expects 25 bytes and uses MSG_METER_TIMEOUT.
				    msgLength = GetMessageRecievedLength(FuncCode);
				    SetMessageTimeOut(FuncCode, ref timeOut);
				    retVal = m_Protocol.Send((ushort)FuncCode, ChannelNumber, ItemIndex,
					    (ushort)msgLength, m_Address, (short)m_DeviceID, timeOut, AckRequired, Retry);
			    }
		    }
		    catch (Exception e)
		    {
			    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Message Error");
		    }
		    return retVal;
	    }

	    public bool SendMessage(DN9340Message FuncCode, short ChannelNumber, short ItemIndex, byte[] Data, bool AckRequired, bool Retry)
	    {
		    bool retVal = true;
		    try
		    {
			    // This overload reads the status without taking the status lock.
			    eDeviceStatus deviceStatus = m_Status;

			    if (deviceStatus != eDeviceStatus.Offline && m_Protocol != null)
			    {
				    short timeOut = 0;
				    short msgLength = 0;

				    msgLength = GetMessageRecievedLength(FuncCode);
				    SetMessageTimeOut(FuncCode, ref timeOut);
				    // The length of Data is passed with the data, so a null Data throws here, is
				    // logged as a warning and the method returns true.
				    retVal = m_Protocol.Send((ushort)FuncCode, ChannelNumber, ItemIndex,
					    (ushort)msgLength, Data, m_Address, (ushort)Data.Length, (short)m_DeviceID, timeOut, AckRequired, Retry);
			    }
		    }
		    catch (Exception e)
		    {
			    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Send Message");
		    }
		    return retVal;
	    }

	    /// <summary>
	    /// Returns the reply length in bytes that the protocol is told to expect for each function
	    /// code.
	    /// </summary>
	    protected short GetMessageRecievedLength(DN9340Message FuncCode)
	    {
		    short retVal = 0;

		    switch (FuncCode)
		    {
		    // For example, GetChannel expects 222 bytes and GetChannelText 38, while every set,
		    // write and erase message expects a 12-byte reply.
		    case DN9340Message.GetMeters:				retVal = 25; break;
		    case DN9340Message.GetName:					retVal = 32; break;
		    case DN9340Message.GetGlobalMode:
		    case DN9340Message.GetChannelLink:
		    case DN9340Message.GetRapideState:
		    case DN9340Message.GetGraphicBypass:		retVal = 13; break;
		    case DN9340Message.GetChannelText:			retVal = 38; break;
		    case DN9340Message.GetChannel:				retVal = 222; break;
		    case DN9340Message.GetGraphicChannel:		retVal = 81; break;
		    case DN9340Message.GetMemoryNameMsg:		
		    case DN9340Message.GetUnitName:				retVal = 32; break;
		    case DN9340Message.MsgNumPresets:			retVal = 20; break;
		    case DN9340Message.MsgReadUserMemory:
		    case DN9340Message.MsgReadPresetMemory:
		    case DN9340Message.SetMeters:
		    case DN9340Message.SetChannelLongName:
		    case DN9340Message.SetChannelLink:
		    case DN9340Message.SetChannelBypass:
		    case DN9340Message.SetGraphicBypass:
		    case DN9340Message.SetParametricBypass:
		    case DN9340Message.SetDynamicBypass:
		    case DN9340Message.SetFilterBypass:
		    case DN9340Message.SetActiveChannel:
		    case DN9340Message.SetChannelText:
		    case DN9340Message.SetAllChannels:
		    case DN9340Message.SetFrequencyMarkers:
		    case DN9340Message.SetChannel:
		    case DN9340Message.SetSetupHeritageChannel:
		    case DN9340Message.SetConsoleSelection:
		    case DN9340Message.SetRapideActiveChannel:
		    case DN9340Message.SetChannelGain:
		    case DN9340Message.SetChannelDelay:
		    case DN9340Message.SetChannelGainAndDelay:
		    case DN9340Message.SetGraphicChannel:
		    case DN9340Message.SetGraphicInOut:
		    case DN9340Message.SetGraphicLevel:
		    case DN9340Message.SetGraphicTypeAndEQ:
		    case DN9340Message.SetGraphicDisplay:
		    case DN9340Message.SetAutoGainInOut:
		    case DN9340Message.SetAutoGainLevel:
		    case DN9340Message.SetAutoEQInOut:
		    case DN9340Message.SetAllGraphic:
		    case DN9340Message.SetGlobalMode:
		    case DN9340Message.SetParametricChannel:
		    case DN9340Message.SetParametricInOut:
		    case DN9340Message.SetParametricFrequency:
		    case DN9340Message.SetParametricLevel:
		    case DN9340Message.SetParametricQ:
		    case DN9340Message.SetParametricType:
		    case DN9340Message.SetParametricDisplay:
		    case DN9340Message.MsgAddParametric:
		    case DN9340Message.MsgRemoveParametric:
		    case DN9340Message.SetDynamicChannel:
		    case DN9340Message.SetDynamicInOut:
		    case DN9340Message.SetDynamicFreq:
		    case DN9340Message.SetDynamicLevel:
		    case DN9340Message.SetDynamicThreshold:
		    case DN9340Message.SetDynamicQ:
		    case DN9340Message.SetDynamicAttackRelease:
		    case DN9340Message.SetDynamicType:
		    case DN9340Message.SetDynamicDisplay:
		    case DN9340Message.SetDynamicAttackFlat:
		    case DN9340Message.SetAllFilters:
		    case DN9340Message.SetFilter:
		    case DN9340Message.SetFilterDisplay:
		    case DN9340Message.SetMemoryName:
		    case DN9340Message.SetUnitName:
		    case DN9340Message.MsgWriteUserMemory:
		    case DN9340Message.MsgWritePresetMemory:
		    case DN9340Message.MsgEraseFlash:
		    case DN9340Message.MsgRecallMemoryName:
		    case DN9340Message.MsgSetFunctionLocks:      
		    case DN9340Message.MsgInvalidMessage:	
			    retVal = 12; 
			    break;
		    default:
			    // Unknown codes are logged as a severe error but still get 12, so the send goes
			    // ahead.
			    CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, "An unknown Function Code has been detected.", "DN9340 Messaging Object Get Message Length");
			    retVal = 12;
			    break;
		    }
		    return retVal;
	    }

	    /// <summary>
	    /// Sets the reply timeout from the DN9340Timeouts constants by function code; channel,
	    /// flash-erase and memory transfers get the longer classes.
	    /// </summary>
	    protected void SetMessageTimeOut(DN9340Message FuncCode, ref short TimeOut)
	    {
		    switch (FuncCode)
		    {
		    case DN9340Message.GetMeters:
		    case DN9340Message.SetMeters:
			    TimeOut = (short)DN9340Timeouts.MSG_METER_TIMEOUT;
			    break;
		    case DN9340Message.GetChannelLink:
			    TimeOut = (short)DN9340Timeouts.MSG_SPECIAL_TIMEOUT;
			    break;
		    case DN9340Message.GetChannel:
		    case DN9340Message.SetChannel:
		    case DN9340Message.SetChannelLink:
		    case DN9340Message.MsgEraseFlash:
			    TimeOut = (short)DN9340Timeouts.MSG_VERY_LONG_TIMEOUT;
			    break;
		    case DN9340Message.MsgReadUserMemory:
		    case DN9340Message.MsgReadPresetMemory:
		    case DN9340Message.MsgWritePresetMemory:
		    case DN9340Message.MsgWriteUserMemory:
			    TimeOut = (short)DN9340Timeouts.MSG_EXTRA_SPECIAL_TIMEOUT;
			    break;
		    case DN9340Message.GetChannelText:
		    case DN9340Message.GetGraphicChannel:
		    case DN9340Message.SetGraphicLevel:
		    case DN9340Message.SetChannelText:
		    case DN9340Message.SetParametricFrequency:
		    case DN9340Message.SetParametricLevel:
		    case DN9340Message.SetParametricQ:
		    case DN9340Message.MsgAddParametric:
			    TimeOut = (short)DN9340Timeouts.MSG_LONG_TIMEOUT; 
			    break;
		    // These three codes get the same normal timeout as the default case.
		    case DN9340Message.SetParametricType:
		    case DN9340Message.SetParametricDisplay:
		    case DN9340Message.SetChannelLongName:
		    default:
			    TimeOut = (short)DN9340Timeouts.MSG_NORMAL_TIMEOUT;
			    break;
		    }
	    }

	    /// <summary>
	    /// Writes into the first slot only, so the caller must pass an array with at least one
	    /// element.
	    /// </summary>
	    public void RequiredCommsPortTypes(ref string[] Types)
	    {
		    Types[0] = "CKT_EthernetCommsAddIn";
	    }

	    private IKT_EthernetPortConfiguration m_PortConfiguration;
	    private CPelneVioManager m_ProtocolMgr;

        /// <summary>
        /// Returns null when no protocol is attached.
        /// </summary>
        public IKT_ManagedCommsDevice CommsDevice
        {
            get
            {
                IKT_ManagedCommsDevice commsDevice = null;

                if (m_Protocol != null)
                    commsDevice = m_Protocol.CommsDevice;

                return commsDevice;
            }
            set
            {
                try
                {
                    // The old port status is kept so an open port stays open after the device is
                    // swapped.
                    enPortStatus status = enPortStatus.PORT_CLOSED;
                    
                    if (m_ProtocolMgr != null)
                    {
                        // Locks on this object, so two swaps cannot run at the same time.
                        System.Threading.Monitor.Enter(this);
                        // Every registration asks the manager for the MIDI protocol type.
                        enProtocolType protocl = enProtocolType.MIDI;

                        if (m_Protocol != null)
                        {
                            status = m_Protocol.PortStatus;
                            // The callback and the manager registration of the current protocol
                            // are always removed first, so one object is never registered on two
                            // devices.
                            m_Protocol.UnRegisterMessageCallBack(Address);
                            m_ProtocolMgr.UnRegister(m_Protocol.CommsDevice);
                        }

                        // Assigning null only unregisters and drops the protocol, so Dispose does
                        // not release a shared protocol a second time.
                        if (value != null)
                        {
                            m_Protocol = m_ProtocolMgr.Register(protocl, value);
                            // Registers this object under the current address, which is why
                            // changing Address later must register it again.
                            m_Protocol.RegisterMessageCallBack(Address, this);
                            // Reopens the new protocol only if the old one was open and the new
                            // one is not already open.
                            if (status == enPortStatus.PORT_OPEN && m_Protocol.PortStatus != enPortStatus.PORT_OPEN)
                                m_Protocol.Open();
                        }
                        else
                            m_Protocol = null;
                    }
                }
                catch (Exception e)
                {
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Set CommsDevice");
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        /// <summary>
        /// Ignores DeviceTypeName and returns the current protocol cast to the configuration
        /// interface, or null when none is attached.
        /// </summary>
        public IKT_ManagedPortConfiguration CommsPortConfiguration(string DeviceTypeName)
        {
            return (IKT_ManagedPortConfiguration)m_Protocol;
        }

        public bool Open()
        {
            bool retVal = false;
            try
            {
                if (m_Protocol != null)
                {
                    // Locks on the protocol object itself, so Open and Close calls on the same
                    // protocol run one at a time.
                    System.Threading.Monitor.Enter(m_Protocol);
                    retVal = m_Protocol.Open();
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Open");
            }
            finally
            {
                if (m_Protocol != null)
                    System.Threading.Monitor.Exit(m_Protocol);
            }

            // Returns false when no protocol is attached or Open threw.
            return retVal;
        }

        public bool Close()
        {
            bool retVal = true;

            try
            {
                if (m_Protocol != null)
                {
                    System.Threading.Monitor.Enter(m_Protocol);
                    retVal = m_Protocol.Close();
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, e.Message, "Message Object Close");
            }
            finally
            {
                if (m_Protocol != null)
                    System.Threading.Monitor.Exit(m_Protocol);
            }

            // Unlike Open, returns true when no protocol is attached.
            return retVal;
        }

        public enPortStatus PortStatus
        {
            get
            {
                // Reported as closed when no protocol is attached.
                enPortStatus retVal = enPortStatus.PORT_CLOSED;
                if (m_Protocol != null)
                {
                    retVal = m_Protocol.PortStatus;
                }

                return retVal;
            }
        }

        private short m_Address = 0;
        /// <summary>
        /// Counts GetMeters failures in a row since the last matching reply.
        /// </summary>
        protected short m_NumFailedMsgs = 0;
	    protected CPelneVio m_Protocol;
	    protected eDeviceType m_DeviceID;
	    protected eDeviceStatus m_Status;
	    /// <summary>
	    /// Starts true, so a device that only missed meter replies comes back Online without a
	    /// resync; only a non-meter failure clears it.
	    /// </summary>
	    private bool m_bSynchronised = true;
	    /// <summary>
	    /// Guards the device ID, port configuration and status writes.
	    /// </summary>
	    private readonly object m_StatusLock = new object();
	    /// <summary>
	    /// Taken without waiting in MessageReceived, so only one thread at a time tries a resync
	    /// and the others go straight on.
	    /// </summary>
	    private readonly object m_SyncLock = new object();
	    private CDN9340Memory m_Memory;
	    private System.Threading.Mutex m_ResyncMutex;
    }
}
