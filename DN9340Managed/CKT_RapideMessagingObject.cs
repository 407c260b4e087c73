using System;
using KTMidas;
using PelneVio;



namespace DN9340Managed
{
    /// <summary>
    /// Messaging object for the Rapide; forwards its messages to registered clients.
    /// </summary>
    public class CKT_RapideMessagingObject : COBRINOMessagingObject
    {
        /// <summary>
        /// Message corresponding to a message sent form the rapide.
        /// </summary>
        public delegate void RapideMessageReceivedDelegate(short UnitAddress, Int16 Channel, Int16 Index, DN9340Message FuncCode, byte[] Message);

        /// <summary>
        /// Only message codes picked out in m_Protocol_OnMultiMasterMsgReceived reach handlers of
        /// this event.
        /// </summary>
        private RapideMessageReceivedDelegate m_RapideMessageReceived;
        public event RapideMessageReceivedDelegate OnRapideMessageReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
            add
            {
                m_RapideMessageReceived += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
            remove
            {
                m_RapideMessageReceived -= value;
            }
        }


        private DeviceStatusDelegate m_DeviceStatusChanged;
        public event DeviceStatusDelegate OnDeviceStatusChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
            add
            {
                m_DeviceStatusChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
            remove
            {
                m_DeviceStatusChanged -= value;
            }
        }

        #region _ProtocolMgr Data
        private CPelneVioManager m_ProtocolMgr = null;
        #endregion


        /// <summary>
        /// Default Constructor
        /// </summary>
        public CKT_RapideMessagingObject(eDeviceType DeviceID, Int16 Address)
        {
            Initialise(DeviceID, Address);
            // Callbacks the base class uses for generic message receipt and errors.
            m_MessageReceived = new MessageReceivedCallBack(MessageReceived);
            m_MessageError = new MessageErrorCallBack(MessageError);
            // Shared protocol manager; it is released in Dispose.
            m_ProtocolMgr = CPelneVioManager.GetInstance();
        
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            try
            {
                    // Unregisters from the manager and unhooks both multi-master events before
                    // disposing the protocol, so no callback reaches this object after it is gone.
                    if (m_Protocol != null)
                    {
                      
                        m_ProtocolMgr.UnRegister(m_Protocol.CommsDevice);
                        //Double check and make sure that we have unregstered our interest
                        ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgReceived -= new CKT_MultiMasterProtocol.ReceivedDelegate(m_Protocol_OnMultiMasterMsgReceived);
                        ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgError -= new CKT_MultiMasterProtocol.MessageErrorDelegate(CKT_RapideMessagingObject_OnMultiMasterMsgError);

                        m_Protocol.Dispose();
                        m_Protocol = null;
                    }
                
                if (m_ProtocolMgr != null)
                {
                    // Releases this object's hold on the shared protocol manager.
                    m_ProtocolMgr.Dispose();
                }
              
                base.Dispose();

            }
            catch (Exception)
            {
            }
            GC.SuppressFinalize(this);
        }

        #region Private Methods
        private void MessageError(Int16 FunctionCode)
        {

        }
        #endregion

        #region Public Methods 
        /// <summary>
        /// Get\Set the communications device to be used by the protocol or NULL to detach from comms. There may
        /// be a number of devices using one protocol or a number of protocols using a device.\n
        /// An example application would be a DigiLink unit and a 9340 unit using RS232 communications.
        /// </summary>
        public IKT_ManagedCommsDevice CommsDevice
        {
            get
            {
                if (m_Protocol == null) return null;
                return m_Protocol.CommsDevice;
            }
            set
            {
                try
                {
                    // Keeps the old port's open state so a new device can be reopened to match.
                    enPortStatus PortStatus = enPortStatus.PORT_CLOSED;
                    
                    if (m_ProtocolMgr != null)
                    {
                        // Lock on this instance. If Enter is never reached, the Exit in finally
                        // throws SynchronizationLockException.
                        System.Threading.Monitor.Enter(this);
                        enProtocolType _ProtocolType = enProtocolType.ptMMRapide;
                        if (m_Protocol != null)
                        {
                            // Read before unregistering, while the old protocol still reports its
                            // port.
                            PortStatus = m_Protocol.PortStatus;
                            ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgReceived -= new CKT_MultiMasterProtocol.ReceivedDelegate(m_Protocol_OnMultiMasterMsgReceived);
                            ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgError -= new CKT_MultiMasterProtocol.MessageErrorDelegate(CKT_RapideMessagingObject_OnMultiMasterMsgError);
                            
                            m_ProtocolMgr.UnRegister(m_Protocol.CommsDevice);
                        }
                        // A null value detaches and drops the protocol, so it is neither used
                        // nor unregistered again.
                        if (value != null)
                        {
                            // The manager may hand back a protocol already shared with other
                            // devices on the same comms device.
                            m_Protocol = (CKT_MultiMasterProtocol)m_ProtocolMgr.Register(_ProtocolType, value);
                            
                            if (m_Protocol != null)
                            {
                                ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgReceived += new CKT_MultiMasterProtocol.ReceivedDelegate(m_Protocol_OnMultiMasterMsgReceived);
                                ((CKT_MultiMasterProtocol)m_Protocol).OnMultiMasterMsgError += new CKT_MultiMasterProtocol.MessageErrorDelegate(CKT_RapideMessagingObject_OnMultiMasterMsgError);
                                m_Protocol.RegisterMessageCallBack(COBRINOConstants.RAPIDE_CALLBACK_ADDRESS, this);
                            }
                            // Reopens the port only if the old one was open; a device that was
                            // closed stays closed.
                            if (PortStatus == enPortStatus.PORT_OPEN && m_Protocol.PortStatus != enPortStatus.PORT_OPEN)
                            {
                                m_Protocol.Open();
                            }
                        }
                        else
                            m_Protocol = null;
                    }
                }
                
                catch (Exception ex)
                {
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, ex.Message, "Message Object Set CommsDevice");
                }
                finally
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        /// <summary>
        /// Send a message with data to the given address
        /// </summary>
        public bool SendMessage(Int16 Address, DN9340Message FuncCode, Int16 ChannelNumber, Int16 ItemIndex, byte[] Data,bool AckRequired,bool Retry)
        {
            // Starts as false, so a message skipped because the device is NotAvailable, or one
            // that throws, reports failure.
            bool Success = false;
            try
            {
                eDeviceStatus MessageStatus = m_Status;
                //Callback after the object is deleted can throw an exception on a null value
                //ignore as it is sensible to keep this and clean up on exit or device close.
                if (MessageStatus != eDeviceStatus.NotAvailable && m_Protocol!=null)
                {
                            /*** The call from this object to the Multimaster protocol should be made as a direct function call so that the
                                 compiler will catch any changes made rather than via a reflection call such as m_Protocol.Send(...)); **/
                            Int16 Length = 0;
                            Int16 LongTimeout = 0;
                            // Expected reply length for this function code, taken before the send.
                            Length = GetMessageRecievedLength(FuncCode);
                            // Some function codes need a longer ack wait; LongTimeout is filled in
                            // by reference.
                            SetMessageTimeOut(FuncCode, ref LongTimeout);

                            // Data must not be null; its length is sent as the payload size. A
                            // null throws, gets logged, and false is returned.
                            Success = m_Protocol.Send((ushort)FuncCode, ChannelNumber, ItemIndex, (ushort)Length, Data, Address, (ushort)Data.Length, (short)m_DeviceID, LongTimeout, AckRequired, Retry);
                    

                }

            }
            catch (Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, ex.Message, "Message Object Message Error");
            }
            return Success;
        }

        /// <summary>
        /// Send a message without data to the given address
        /// </summary>
        public bool SendMessage(Int16 Address, DN9340Message FuncCode, Int16 ChannelNumber, Int16 ItemIndex, bool AckRequired, bool Retry)
        {
            bool Success = false;
            try
            {
                eDeviceStatus MessageStatus = m_Status;
                //Callback after the object is deleted can throw an exception on a null value
                //ignore as it is sensible to keep this and clean up on exit or device close.
                if (MessageStatus != eDeviceStatus.NotAvailable && m_Protocol != null)
                {
                    /*** The call from this object to the Multimaster protocol should be made as a direct function call so that the
                         compiler will catch any changes made rather than via a reflection call such as m_Protocol.Send(...)); **/
                    Int16 Length = 0;
                    Int16 LongTimeout = 0;
                    Length = GetMessageRecievedLength(FuncCode);
                    SetMessageTimeOut(FuncCode, ref LongTimeout);

                    // Same as the overload above but with no payload.
                    Success = m_Protocol.Send((ushort)FuncCode, ChannelNumber, ItemIndex,(ushort)Length, Address, (short)m_DeviceID, LongTimeout, AckRequired, Retry);


                }

            }
            catch (Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, ex.Message, "Message Object Message Error");
            }
            return Success;
        }


        #endregion

        #region Public Properties

        public override eDeviceStatus Status
        {
            get {  return m_Status; }
            set 
            { 
                // With no protocol attached the set is ignored entirely; status is not stored and
                // no event is raised.
                if (m_Protocol != null)
                {
                    // Only Online and NotAvailable change the protocol's online flag. Unavailable
                    // keeps polling while showing the device as lost.
                    if(eDeviceStatus.Online ==value)
                        ((CKT_MultiMasterProtocol)m_Protocol).Online(true);
                    else if(eDeviceStatus.NotAvailable == value)
                        ((CKT_MultiMasterProtocol)m_Protocol).Online(false);

                    m_Status = value;
                    base.Status = value;
                    // Raised on every set, even when the value has not changed.
                    if (m_DeviceStatusChanged != null)
                        m_DeviceStatusChanged(m_Status);
                }
            }
        }

        #endregion

        #region Private event handlers/Delegates

       
        private void m_Protocol_OnMultiMasterMsgReceived(short UnitAddress, short FunctionCode, byte[] MessageData)
        {
            bool NotifyClients = false;
            try
            {
                // Any incoming message brings an Unavailable device back Online.
                if (m_Status == eDeviceStatus.Unavailable)
                {
                    Status = eDeviceStatus.Online;
                  }

                // Codes not listed here are not forwarded to clients.
                switch ((DN9340Message)FunctionCode)
                {
                    case DN9340Message.GetGlobalMode:
                    case DN9340Message.SetMeters:
                    case DN9340Message.SetChannelText:
                    case DN9340Message.SetGraphicLevel:
                    case DN9340Message.SetGraphicTypeAndEQ:
                    case DN9340Message.SetGraphicDisplay:
                    case DN9340Message.SetAutoGainInOut:
                    case DN9340Message.SetAutoGainLevel:
                    case DN9340Message.SetAutoEQInOut:
                    case DN9340Message.SetAllGraphic:
                    // These codes are ignored here so the Surface and Rapide clients don't keep
                    // overwriting each other's settings.
                    case DN9340Message.SetGlobalMode:
                       { NotifyClients = false; break;} // changed to stop duelling between Surface and Rapide clients.
                    
                    case DN9340Message.SetMotorFader:     
                    case DN9340Message.GetGraphicChannel:
                    case DN9340Message.SetGraphicBypass:
                    case DN9340Message.SetRapideActiveChannel:
                    case DN9340Message.GetRapideState:
                        {
                            NotifyClients = true;
                            break;
                        }
                }
                if (NotifyClients)
                {
                    if (m_RapideMessageReceived != null)
                        m_RapideMessageReceived(UnitAddress, MessageData[0], DN9340MessageConstant.NULL_ITEM, (DN9340Message)FunctionCode, MessageData);
                }

                // Pumps pending UI events after each message.
                CKT_StaticFunctions.DoOutstandingEvents();
                
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("OnMultiMasterMsgReceived Error in rapide.cs  " + ex.Message);
            }
        }

      
       

        private void CKT_RapideMessagingObject_OnMultiMasterMsgError(short UnitAddress, short FunctionCode)
        {
            m_NumFailedMsgs++;
            // Only the second failure in a row marks the device Unavailable. The counter is reset
            // in MessageReceived.
            if (m_NumFailedMsgs > 1 && Status == eDeviceStatus.Online)
                Status = eDeviceStatus.Unavailable;
        }


        /// <summary>
        /// Message Received handler
        /// </summary>
        protected void MessageReceived(Int16 UnitAddress, Int16 FuncCode, byte[] Message)
        {
            try
            {
                m_NumFailedMsgs = 0;

                if (m_Status == eDeviceStatus.Unavailable)
                {
                    // The Status setter already raises m_DeviceStatusChanged, so handlers get
                    // Online twice on this path.
                    Status = eDeviceStatus.Online;
                    if (m_DeviceStatusChanged != null)
                        m_DeviceStatusChanged(eDeviceStatus.Online);
                }
            }


            catch (Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, ex.Message, "Message Object Message Received");
            }


            CKT_StaticFunctions.DoOutstandingEvents();
        }
        #endregion




    }
}
