/*
 * Keeps a local model of one memory of a two-channel unit and keeps it in step with the unit
 * through COBRINOMessagingObject. The model holds the memory name, the channel link flag, the
 * active channel, the preset count and two channel objects. Most requests reset an AutoResetEvent,
 * send a message and then block in WaitForAck until the matching reply or acknowledgement handler
 * sets that event, the timeout passes or the adapter is offline. ReSynchronise pulls state from
 * the unit, with UpdateChannel decoding each channel reply, and SetAllValues encodes the same byte
 * layout to push it back. While the channels are linked, both channel slots refer to one channel
 * object and the second channel is parked in m_pChannelCache, so every path that touches the
 * second channel checks the link flag first. The IPersistStream methods write and read a version
 * byte, a fixed-width name, the memory data and then each channel's own stream, and LoadCOMVersion
 * reads the older version 1 layout.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using KTMidas;
using KTMidas.UtilityClasses;
using EthernetCommsAddIn;
using PelneVio;



namespace DN9340Managed
{
    /// <summary>
    /// Inherits from CKT_Frequency, which supplies the ConvertValueToFrequency and
    /// ConvertFrequencyToValue helpers used to code the parametric and dynamic EQ frequency bytes,
    /// and implements IPersistStream so a memory can be written to and read from a stream.
    /// </summary>
    public class CDN9340Memory : CKT_Frequency, IPersistStream
    {
        #region InternalVariables

        /// <summary>
        /// Written as the first byte by Save; Load reads only streams whose first byte is this
        /// value or higher.
        /// </summary>
        private const byte FILE_VERSION = 0x02;
        /// <summary>
        /// Bytes with this value are dropped when Load rebuilds the memory name from its fixed
        /// 20-byte field.
        /// </summary>
        private const byte NULLChar = 0x00;

        #region For_Handling_Name_Changes_And_Active_Channel_Changes
        public delegate void MemoryNameChanged(string MemName);
        private event MemoryNameChanged m_MemoryNameChanged;
        /// <summary>
        /// The add and remove accessors lock on this instance, so subscribing from several threads
        /// cannot lose a handler; the handler receives the new memory name.
        /// </summary>
        public event MemoryNameChanged OnMemoryNameChanged
        {
            add { lock (this) { this.m_MemoryNameChanged += value; } }
            remove { lock (this) { if (this.m_MemoryNameChanged != null) this.m_MemoryNameChanged -= value; } }
        }

        /// <summary>
        /// Raised by UpdateActiveChannel with the one-based channel number after a reply from the
        /// unit.
        /// </summary>
        public delegate void ActiveChannelChanged(Int16 ActiveChan);
        private event ActiveChannelChanged m_ActiveChannelChanged;
        public event ActiveChannelChanged OnActiveChannelChanged
        {
            add { lock (this) { this.m_ActiveChannelChanged += value; } }
            remove { lock (this) { if (this.m_ActiveChannelChanged != null) this.m_ActiveChannelChanged -= value; } }
        }

        public delegate void LinkStatusChanged(bool LinkState);
        private event LinkStatusChanged m_LinkStatusChanged;
        /// <summary>
        /// Raised with the new link flag both when the unit reports a link state and when
        /// LinkChannels changes it locally.
        /// </summary>
        public event LinkStatusChanged OnLinkStatusChanged
        {
            add { lock (this) { this.m_LinkStatusChanged += value; } }
            remove { lock (this) { if (this.m_LinkStatusChanged != null) this.m_LinkStatusChanged -= value; } }
        }

        #endregion //For_Handling_Name_Changes_And_Active_Channel_Changes

        /// <summary>
        /// The Internal Memory Name
        /// </summary>
        private string m_MemoryName = null;

        /// <summary>
        /// Lock object guarding the memory name
        /// </summary>
        private object m_MemoryNameLock = new object();

        /// <summary>
        /// The internal Data
        /// </summary>
        private MemoryData m_Data;
        /// <summary>
        /// Guards the link flag and active channel in m_Data; where both are needed, this lock is
        /// taken before the m_pChannels array monitor.
        /// </summary>
        private readonly object m_DataLock = new object();
        /// <summary>
        /// Guards only m_Data.m_sNumberOfPresets, so the preset count can be read or written
        /// without taking m_DataLock.
        /// </summary>
        private readonly object m_PresetsLock = new object();
        
        /// <summary>
        /// Internal Messaging Object to handle communication with units
        /// </summary>
        private COBRINOMessagingObject m_MsgObj = null;
        /// <summary>
        /// Routes the next channel reply in UpdateChannel: 1 sends it to array index 1, 0 to index
        /// 0, and each decode flips the value; any other value, such as the 3 set after a failed
        /// wait, makes UpdateChannel ignore replies.
        /// </summary>
        private int m_RequestedChannel = 1;
        /// <summary>
        /// Zero-based array index that the next channel text reply is stored into; when it is 1 and
        /// the channels are linked, the text goes to the cached second channel instead.
        /// </summary>
        private int m_RequestedChannelText = 1;
        /// <summary>
        /// Monitor held for the whole of UpdateChannel so two channel replies are never decoded at
        /// once and the routing toggle in m_RequestedChannel stays consistent.
        /// </summary>
        object m_ChannelUpdateObj = new object();

        #endregion

        #region InternalWaitForReplyEvents
        //Wait for reply events.
        private AutoResetEvent m_hWaitReplyEventGetChanLink = null;
        /// <summary>
        /// Each event is paired with one reply or acknowledgement handler that sets it; callers
        /// reset it before sending so a stale signal from an earlier reply cannot satisfy the new
        /// wait.
        /// </summary>
        private AutoResetEvent m_hWaitReplyEventGetChan = null;
        private AutoResetEvent m_hWaitReplyEventGetMemName = null;
        private AutoResetEvent m_hWaitReplyEventReadMem = null;
        private AutoResetEvent m_hWaitReplyEventNumPresets = null;
        private AutoResetEvent m_hWaitReplyEventSetChanLink = null;
        private AutoResetEvent m_hWaitReplyEventSetActiveChan = null;
        private AutoResetEvent m_hWaitReplyEventSetChan = null;
        private AutoResetEvent m_hWaitReplyEventSetMemName = null;
        private AutoResetEvent m_hWaitReplyEventSetUnitName = null;
        private AutoResetEvent m_hWaitReplyEventWriteMem = null;
        #endregion //InternalWaitForReplyEvents

        /// <summary>
        /// Stored by the SavingToFile setter, which also forwards the value to the channel objects.
        /// </summary>
        private bool m_SavingToFile = false;
        /// <summary>
        /// One-shot flag set by ReSynchronise when gain values are wanted; if the next decoded
        /// channel reply reports a raw gain of 0, the previous gain is kept, the channel is marked
        /// muted and the flag is cleared.
        /// </summary>
        private bool m_RetainLevel;
        /// <summary>
        /// Pointer to the units this memory is for, used to give access to the Metering object/thread
        /// </summary>
        private CDN9340 m_pUnit = null;

        /// <summary>
        /// Pointer to the two channels this memory contains
        /// </summary>
        private CDN9340Channel[] m_pChannels;

        /// <summary>
        /// Cache channel - used for the link channels function
        /// </summary>
        private CDN9340Channel m_pChannelCache = null;

        ///////////////////////////////////////
        /// Construction/Destruction
        ///////////////////////////////////////
        
        #region ConstructionDestruction

        /// <summary>
        /// Constructor for this class
        /// </summary>
        /// <param name="MsgObj">The message object to interface to the unit</param>
        public CDN9340Memory(COBRINOMessagingObject MsgObj)
        {
            // The constructor hooks every reply and acknowledgement handler onto the messaging
            // object, sets default state, creates the wait events and builds one channel per slot.
            m_MsgObj = MsgObj;
            m_MsgObj.OnChannelReceived += new COBRINOMessagingObject.MessageReceivedDelegate(UpdateChannel);
            m_MsgObj.OnChannelTextReceived += new COBRINOMessagingObject.MessageReceivedDelegate(m_MsgObj_OnChannelTextReceived);
            m_MsgObj.OnChannelLinkReceived += new COBRINOMessagingObject.MessageReceivedDelegate(UpdateChannelLinkStatus);
            m_MsgObj.OnMemoryNameReceived += new COBRINOMessagingObject.MessageReceivedDelegate(UpdateMemoryName);
            m_MsgObj.OnSetActiveChannelAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetActiveChannelAck);
            m_MsgObj.OnReadMemoryAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnReadMemoryAck);
            // OnNumPresetsReceived is subscribed to two handlers, UpdateNumberOfPresets and
            // m_MsgObj_OnNumPresetsReceived, and both set the same preset wait event.
            m_MsgObj.OnNumPresetsReceived += new COBRINOMessagingObject.MessageReceivedDelegate(UpdateNumberOfPresets);
            m_MsgObj.OnSetChannelLinkAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetChannelLinkAck);
            m_MsgObj.OnSetChannelAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetChannelAck);

            m_MsgObj.OnSetMemoryNameAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetMemoryNameAck);
            m_MsgObj.OnSetUnitNameAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetUnitNameAck);
            m_MsgObj.OnNumPresetsReceived += new COBRINOMessagingObject.MessageReceivedDelegate(m_MsgObj_OnNumPresetsReceived);
            m_MsgObj.OnSetMemoryAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetMemoryAck);

            // Default state: a placeholder name, unlinked channels, channel 1 active and no
            // presets known until the unit replies.
            m_MemoryName = "DEFAULT";
            m_Data.m_ChannelsLinked = false;
            m_Data.m_ActiveChannelNumber = 1;
            m_Data.m_sNumberOfPresets = 0;

            //allocate reply events
            m_hWaitReplyEventGetChanLink = new AutoResetEvent(false);
            m_hWaitReplyEventGetChan = new AutoResetEvent(false);
            m_hWaitReplyEventGetMemName = new AutoResetEvent(false);
            m_hWaitReplyEventReadMem = new AutoResetEvent(false);
            m_hWaitReplyEventNumPresets = new AutoResetEvent(false);
            m_hWaitReplyEventSetChanLink = new AutoResetEvent(false);
            m_hWaitReplyEventSetActiveChan = new AutoResetEvent(false);
            m_hWaitReplyEventSetChan = new AutoResetEvent(false);
            m_hWaitReplyEventSetMemName = new AutoResetEvent(false);
            m_hWaitReplyEventSetUnitName = new AutoResetEvent(false);
            m_hWaitReplyEventWriteMem = new AutoResetEvent(false);
            m_RetainLevel = false;

            // One slot per channel; slot i holds the channel numbered i + 1, so the public API
            // works with one-based numbers and the array with zero-based indices.
            m_pChannels = new CDN9340Channel[COBRINORanges.MAX_CHANNELS];

            for (int i = 0; i < COBRINORanges.MAX_CHANNELS; i++)
            {
                m_pChannels[i] = new CDN9340Channel(m_MsgObj);
                if (m_pChannels[i] != null)
                {
                    m_pChannels[i].Number = (short)(i + 1);
                }
            }
        }

        /// <summary>
        /// Dispose of this class and all classes that we own
        /// </summary>
        public void Dispose()
        {
            // When linked, slot 1 refers to the same object as slot 0, so only an unlinked slot 1
            // is disposed here; otherwise the same channel would be disposed twice.
            bool linked = LinkChannels;
            if (!linked)
            {
                if (m_pChannels[1] != null)
                {
                    m_pChannels[1].Dispose();
                    m_pChannels[1] = null;
                }
            }

            if (m_pChannels[0] != null)
            {
                m_pChannels[0].Dispose();
                m_pChannels[0] = null;
            }

            if (m_pChannels != null)
            {
                m_pChannels = null;
            }

            // The cache holds the real second channel while linked, so it is disposed separately
            // from the array slots.
            if (m_pChannelCache != null)
            {
                m_pChannelCache.Dispose();
                m_pChannelCache = null;
            }

            if (m_MsgObj != null)
            {
                // Detaches the handlers that were attached in the constructor so the messaging
                // object no longer calls into this instance once m_MsgObj is cleared.
                m_MsgObj.OnChannelReceived -= new COBRINOMessagingObject.MessageReceivedDelegate(UpdateChannel);
                m_MsgObj.OnChannelTextReceived -= new COBRINOMessagingObject.MessageReceivedDelegate(m_MsgObj_OnChannelTextReceived);
                m_MsgObj.OnChannelLinkReceived -= new COBRINOMessagingObject.MessageReceivedDelegate(UpdateChannelLinkStatus);
                m_MsgObj.OnMemoryNameReceived -= new COBRINOMessagingObject.MessageReceivedDelegate(UpdateMemoryName);
                m_MsgObj.OnSetActiveChannelAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetActiveChannelAck);
                m_MsgObj.OnReadMemoryAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnReadMemoryAck);
                m_MsgObj.OnNumPresetsReceived -= new COBRINOMessagingObject.MessageReceivedDelegate(UpdateNumberOfPresets);
                m_MsgObj.OnSetChannelLinkAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetChannelLinkAck);

                m_MsgObj.OnSetMemoryNameAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetMemoryNameAck);

                m_MsgObj = null;
            }
        }

        #endregion//ConstructionDestruction

        /// <summary>
        /// Reports the flag held on DirtyFlag, which is shared rather than kept per memory; the
        /// reply handlers and setters in this class set it whenever data changes.
        /// </summary>
        public bool IsDirty()
        {
            return DirtyFlag.g_bIsDirty;
        }

        ///////////////////////////////////////
        /// Live Unit Functions
        ///////////////////////////////////////

        #region LiveUnitFunctions

        #region OnMessageReceiption

        void m_MsgObj_OnSetActiveChannelAck(DN9340Message FuncCode)
        {
            // Each acknowledgement handler only sets the event its request waits on; the function
            // code argument is not inspected.
            this.m_hWaitReplyEventSetActiveChan.Set();
        }

        void m_MsgObj_OnReadMemoryAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventReadMem.Set();
        }

        void m_MsgObj_OnChannelTextReceived(DN9340Message FuncCode, byte[] Message)
        {
            // Text replies are routed with m_RequestedChannelText, which ReSynchronise sets just
            // before asking a channel for its names; index 1 under a link means the hidden second
            // channel in the cache.
            if ((m_RequestedChannelText == 1) && (m_Data.m_ChannelsLinked))
            {
                if (m_pChannelCache != null)
                {
                    m_pChannelCache.UpdateChannelText(FuncCode, Message);
                }
            }
            else
            {
                if (m_pChannels[m_RequestedChannelText] != null)
                {
                    m_pChannels[m_RequestedChannelText].UpdateChannelText(FuncCode, Message);
                }
            }

            // Marks data as changed even when no channel was found to take the text.
            DirtyFlag.g_bIsDirty = true;
        }

        void m_MsgObj_OnSetChannelLinkAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventSetChanLink.Set();
        }

        void m_MsgObj_OnSetChannelAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventSetChan.Set();
        }

        void m_MsgObj_OnSetMemoryNameAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventSetMemName.Set();
        }

        void m_MsgObj_OnSetUnitNameAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventSetUnitName.Set();
        }

        void m_MsgObj_OnNumPresetsReceived(DN9340Message FuncCode, byte[] Message)
        {
            this.m_hWaitReplyEventNumPresets.Set();
            DirtyFlag.g_bIsDirty = true;
        }

        void m_MsgObj_OnSetMemoryAck(DN9340Message FuncCode)
        {
            this.m_hWaitReplyEventWriteMem.Set();
        }


        #endregion //OnMessageReceiption


        public short NumberOfPresets    
        { 
            // Each read makes a round trip to the unit: it asks for the preset count, waits on the
            // preset event, then returns the cached value stored by UpdateNumberOfPresets.
            get
            {
                Int16 numPresets=0;
                if (m_MsgObj != null)
                {
                    //Send Message and wait for reply
                    m_hWaitReplyEventNumPresets.Reset();
                    m_MsgObj.SendMessage(DN9340Message.MsgNumPresets, true, true);
                    // The wait result is not checked, so after a timeout or while offline the
                    // getter returns the last stored count, which starts at 0.
                    this.WaitForAck(m_hWaitReplyEventNumPresets, COBRINOConstants.MSG_ACK_LONG_TIMEOUT);
                }

                Monitor.Enter(m_PresetsLock);
                numPresets =  m_Data.m_sNumberOfPresets;
                Monitor.Exit(m_PresetsLock);

                return numPresets;
            }

            //no setter - value is fixed by unit
        }

        /// <summary>
        /// Reply handler for the preset count; the count arrives as two big-endian bytes, so a
        /// message of 0x01, 0x2C gives 256 + 44 = 300.
        /// </summary>
        public void UpdateNumberOfPresets(DN9340Message FuncCode, byte[] Message)
        {
            // Messages shorter than two bytes leave the stored count unchanged.
            if ((Message != null) && (Message.Length >= 2))
            {
                Int16 numPresets = Message[1];
                numPresets += (short)(Message[0] << 8);

                Monitor.Enter(m_PresetsLock);
                m_Data.m_sNumberOfPresets = numPresets;
                Monitor.Exit(m_PresetsLock);

                DirtyFlag.g_bIsDirty = true;
            }

            // The event is set even for a short or null message so a waiting NumberOfPresets read
            // does not wait out its timeout.
            this.m_hWaitReplyEventNumPresets.Set();
        }


        public string MemoryName
        {
            //Return the value that the internal name is set to
            get 
            {
                string name;
                Monitor.Enter(m_MemoryNameLock);
                name = m_MemoryName;
                Monitor.Exit(m_MemoryNameLock);
                return name; 
            }

            // Set the memory name.
            set
            {
                // The unit stores names in a fixed 20-byte field, so the new name is ASCII-encoded
                // into a 20-byte buffer and the unused tail is filled with spaces, for example
                // "Stage" becomes five letters followed by fifteen spaces.
                byte[] b = new byte[20];
                int SourceArrayLength = value.Length;
                Monitor.Enter(m_MemoryNameLock);
                // Setting the same name again sends nothing and does not raise the event.
                if (value != m_MemoryName)
                {
                    // A name longer than 20 characters is ignored without error, leaving the
                    // current name in place.
                    if (SourceArrayLength <= 20)
                    {
                        m_MemoryName = value;

                        ASCIIEncoding enc = new ASCIIEncoding();
                        byte[] bSource = enc.GetBytes(m_MemoryName);
                        // The name lock is released before building and sending the message, so
                        // the send does not run while holding it.
                        Monitor.Exit(m_MemoryNameLock);

                        System.Buffer.BlockCopy(bSource, 0, b, 0, bSource.Length);

                        //if we have less than 20 characters in our name we need to pad it with spaces.
                        if (SourceArrayLength < 20)
                        {
                            for (int i = SourceArrayLength; i < 20; i++)
                            {
                                b[i] = 0x20;//space
                            }
                        }

                        //Send the value to the unit to store it
                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetMemoryName, m_MsgObj.Address, b, false, true);
                        }

                        //Post a message to say we have succesfully changed the memory name.
                        if (m_MemoryNameChanged != null)
                        {
                            // Subscribers are told of the new name as soon as it is sent; this
                            // setter does not wait for the unit's acknowledgement.
                            m_MemoryNameChanged(m_MemoryName);
                        }

                        DirtyFlag.g_bIsDirty = true;

                        return;
                        
                    }

                    //Our memory name is too long
                    Monitor.Exit(m_MemoryNameLock);
                    return;
                }//Name hasn't changed so no need to set

                Monitor.Exit(m_MemoryNameLock);
            }//End of set prop
        }


        /// <summary>
        /// Active channel number, one-based, read under m_DataLock.
        /// </summary>
        public Int16 ActiveChannelNumber
        {
            get
            {
                Int16 activeChannel;
                Monitor.Enter(m_DataLock);
                activeChannel = m_Data.m_ActiveChannelNumber;
                Monitor.Exit(m_DataLock);
                return activeChannel;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // While linked there is only one effective channel, so setting the active channel
                // is ignored; SetActiveChannelNumber re-enters m_DataLock, which Monitor allows on
                // the same thread.
                if (!m_Data.m_ChannelsLinked)
                {
                    if (value != m_Data.m_ActiveChannelNumber)
                    {
                        SetActiveChannelNumber(value);
                    }
                }
                Monitor.Exit(m_DataLock);
            }
        }

        public void SetActiveChannelNumber(Int16 newVal)
        {
            // Values outside the channel number range are ignored without changing state or
            // sending a message.
            if ((newVal >= COBRINORanges.CHANNEL_NUMBER_MIN) && (newVal <= COBRINORanges.CHANNEL_NUMBER_MAX))
            {
                Monitor.Enter(m_DataLock);
                m_Data.m_ActiveChannelNumber = newVal;
                Monitor.Exit(m_DataLock);

                //Make the change to the unit
                byte[] b = new byte[1];
                // The unit takes a zero-based channel index, so active channel 2 is sent as byte
                // 1.
                b[0] = ((Byte)(newVal - 1));
                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetActiveChannel, (Int16)(newVal - 1), b, false, true);
                }
            }


        }

        /// <summary>
        /// Get the specified channel of this memory
        /// </summary>
        /// <param name="Index">The index of the channel required</param>
        /// <returns>CDN9340Channel. The specified channel</returns>
        public CDN9340Channel Channel(Int16 Index)
        {
            // Index is one-based; an index outside the channel number range yields null rather
            // than throwing.
            CDN9340Channel retChan = null;

            // The channel array object itself is used as the monitor for changes to which channel
            // object sits in each slot.
            Monitor.Enter(m_pChannels);
            if ((Index >= COBRINORanges.CHANNEL_NUMBER_MIN) && (Index <= COBRINORanges.CHANNEL_NUMBER_MAX))
            {
                if (m_pChannels[Index - 1] != null)
                {
                    retChan = m_pChannels[Index - 1];
                }
            }
            Monitor.Exit(m_pChannels);
            return retChan;
        }


        public bool WriteToMemory(DN9340_MemoryType Type, Int16 MemoryNumber)
        {
            bool retVal = false;
            DN9340Message FuncCode;

            // Preset and user memories use different write messages but the same one-byte payload.
            if (Type == DN9340_MemoryType.Preset)
            {
                FuncCode = DN9340Message.MsgWritePresetMemory;
            }
            else
            {
                FuncCode = DN9340Message.MsgWriteUserMemory;
            }

            byte[] b = new byte[1];
            // The unit numbers memories from zero, so memory 1 is sent as byte 0; memory 0 wraps
            // to 255 in the unchecked cast.
            b[0] = (byte)(MemoryNumber - 1);

            //Send Message and wait for reply
            if (m_MsgObj != null)
            {
                
                m_hWaitReplyEventWriteMem.Reset();
                m_MsgObj.SendMessage(FuncCode, b, true, true);
                // Returns whether the write was acknowledged within the super timeout; with no
                // messaging object it returns false.
                retVal = WaitForAck(m_hWaitReplyEventWriteMem, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
            }

            return retVal;
        }


        /// <summary>
        /// Asks the unit to load a preset or user memory; the unit then reports the resulting state
        /// through the usual reply handlers.
        /// </summary>
        public bool ReadFromMemory(DN9340_MemoryType Type, Int16 MemoryNumber)
        {
            bool retVal = false;

            if (Type == DN9340_MemoryType.Preset)
            {
                // NumberOfPresets makes its own round trip first; with 5 presets, memory 5 passes
                // because 5 > 4, while memory 6 is rejected.
                if (NumberOfPresets > (MemoryNumber - 1))
                {
                    byte[] b = new byte[1];
                    b[0] = (byte)(MemoryNumber - 1);

                    if (m_MsgObj != null)
                    {
                        m_hWaitReplyEventReadMem.Reset();
                        m_MsgObj.SendMessage(DN9340Message.MsgReadPresetMemory, b, true, true);

                    }

                    retVal = WaitForAck(m_hWaitReplyEventReadMem, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
                }
                else
                {
                    // A missing preset is reported as information and counted as success, so
                    // callers do not treat it as a communication failure.
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, "This Preset Memory does not exist in the Unit", "Read Memory");
                    retVal = true;
                }    
            }
            else
            {
                byte[] b = new byte[1];
                b[0] = (byte)(MemoryNumber - 1);

                if (m_MsgObj != null)
                {
                    m_hWaitReplyEventReadMem.Reset();
                    m_MsgObj.SendMessage(DN9340Message.MsgReadUserMemory, b, true, true);
                    retVal = WaitForAck(m_hWaitReplyEventReadMem, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Same as ReSynchronise without the gain-retaining behaviour.
        /// </summary>
        public bool GetAllValues()
        {
            return ReSynchronise(false);
        }

        /// <summary>
        /// Pulls the whole memory from the unit in a fixed order: link state, the second then the
        /// first channel, the preset count, the memory name twice, the unit name, and finally sets
        /// the active channel back to 1. Each step after the first runs only while every earlier
        /// acknowledged step has succeeded.
        /// </summary>
        public bool ReSynchronise(bool bGainValues)
        {
            bool retVal = true;

            // The channel loop below requests index 1 before index 0, so routing must start at 1
            // for UpdateChannel to store each reply in the right slot.
            m_RequestedChannel = 1;

            //----------------------------------------------------------
            //Get the channel link

            if (m_MsgObj != null)
            {

                m_hWaitReplyEventGetChanLink.Reset();
                m_MsgObj.SendMessage(DN9340Message.GetChannelLink, true, true);
                // UpdateChannelLinkStatus stores the reported link flag and sets this event; the
                // slot aliasing is repaired below only once that reply has arrived.
                retVal = this.WaitForAck(m_hWaitReplyEventGetChanLink, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
            }

            if (retVal)
            {
                // Makes the slot layout match the link flag the unit just reported, since the unit
                // may have been linked or unlinked while this object had the opposite layout.
                Monitor.Enter(m_pChannels);

                // Newly linked: the real second channel is moved into the cache and slot 1 is
                // pointed at the slot 0 object.
                if (m_Data.m_ChannelsLinked && m_pChannelCache==null)
                {
                    if (m_pChannels[1] != null)
                    {
                        m_pChannels[1].LinkedState = true ;
                        m_pChannelCache = m_pChannels[1]; 
                    }

                    if (m_pChannels[0] != null)
                    {
                        m_pChannels[0].LinkedState = true;
                        m_pChannels[1] = m_pChannels[0];
                    }
                }
                else if (!m_Data.m_ChannelsLinked && m_pChannelCache != null)
                {
                    // Newly unlinked: the cached second channel goes back into slot 1 and both
                    // channels are marked unlinked.
                    m_pChannels[1] = m_pChannelCache;
                    m_pChannelCache = null;

                    m_pChannels[0].LinkedState = false;
                    m_pChannels[1].LinkedState = false;
                }
                else if (!m_Data.m_ChannelsLinked && m_pChannelCache == null)
                {
                    // Already unlinked with no cache: only the LinkedState flags need refreshing.
                    if (m_pChannels[0] != null)
                    {
                        m_pChannels[0].LinkedState = false;
                    }

                    if (m_pChannels[1] != null)
                    {
                        m_pChannels[1].LinkedState = false;
                    }
                   
                }
                else
                {
                    //either link and cache existing - somethign has gone quite wrong.
                    if (m_pChannels[0] != null)
                    {
                        m_pChannels[0].LinkedState = true;
                    }

                    if (m_pChannelCache != null)
                    {
                        m_pChannelCache.LinkedState = true;
                    }
                    
                }

                Monitor.Exit(m_pChannels);

                //----------------------------------------------------------
                //Get the channels

                for (int i = 1; i >= 0; i--)
                {
                    // The loop runs index 1 then index 0, matching the order UpdateChannel
                    // expects; once a request fails, later iterations send nothing.
                    if ((retVal == true))
                    {
                        // While linked, slot 1 is only an alias of slot 0, so the names for index
                        // 1 are fetched into the cached second channel instead.
                        if ((m_pChannelCache != null) && (i == 1))
                        {
                            if (m_pChannelCache != null)
                            {
                                m_RequestedChannelText = 1;
                                m_pChannelCache.GetNamesText();
                            }

                        }
                        else
                        {
                            if (m_pChannels[i] != null)
                            {
                                m_RequestedChannelText = i;
                                m_pChannels[i].GetNamesText();
                            }
                        }

                        byte[] b = new byte[1];
                        // The request payload is the zero-based channel index, which also goes in
                        // the message's address argument.
                        b[0] = (byte)i;

                        if (bGainValues)
                        {
                            // Armed before each channel request so a muted channel keeps its
                            // earlier gain when the reply is decoded.
                            m_RetainLevel = true;
                        }

                        if (m_MsgObj != null)
                        {
                            m_hWaitReplyEventGetChan.Reset();
                            m_MsgObj.SendMessage(DN9340Message.GetChannel, (Int16)i, b, true, true);
                            retVal = this.WaitForAck(m_hWaitReplyEventGetChan, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);

                            if (retVal == false)
                            {
                                // Setting routing to 3 makes UpdateChannel ignore any late reply
                                // for this failed request instead of storing it in the wrong slot.
                                m_RequestedChannel = 3;
                            }
                        }
                    }
                }
            }

            //----------------------------------------------------------
            //Get the memory name
            if (retVal)
            {
                // Refreshes the preset count with a round trip before the name is requested.
                short Presets = this.NumberOfPresets;

                if (bGainValues)
                {
                    m_RetainLevel = true;
                }

                if (m_MsgObj != null)
                {
                    m_hWaitReplyEventGetMemName.Reset();
                    m_MsgObj.SendMessage(DN9340Message.GetMemoryNameMsg, true, true);
                    // UpdateMemoryName sets this event when the name reply arrives, so a timeout
                    // here clears retVal.
                    retVal = this.WaitForAck(m_hWaitReplyEventGetMemName, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
                }
            }

            // It is also necessary to call the number of preset memories twice
            // as the unit occasionally waits for approx 2 seconds before responding
            // if it has just come out of standby.

            short presetsRecheck = this.NumberOfPresets;
            if (retVal)
            {
                if (m_MsgObj != null)
                {
                    m_hWaitReplyEventGetMemName.Reset();
                    m_MsgObj.SendMessage(DN9340Message.GetMemoryNameMsg, true, true);
                    retVal = this.WaitForAck(m_hWaitReplyEventGetMemName, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
                }
                else
                {
                    retVal = false;
                }
            }

            // The unit name is requested without waiting; its reply is handled outside this
            // method.
            if (retVal && (m_MsgObj != null))
            {
                m_MsgObj.SendMessage(DN9340Message.GetUnitName, false, true);
            }

            //Reset the Active Channel
            Monitor.Enter(m_DataLock);
            // The active channel is reset to 1 even when an earlier step failed.
            m_Data.m_ActiveChannelNumber = 1;
            Monitor.Exit(m_DataLock);

            //----------------------------------------------------------
            //Set the active channel on the unit
            if (retVal)
            {
                Monitor.Enter(m_DataLock);
                m_Data.m_ActiveChannelNumber = 1;
                Monitor.Exit(m_DataLock);

                byte[] b = new byte[1];
                b[0] = ((Byte)(m_Data.m_ActiveChannelNumber - 1));
                if (m_MsgObj != null)
                {
                    m_hWaitReplyEventSetActiveChan.Reset();
                    m_MsgObj.SendMessage(DN9340Message.SetActiveChannel, b, true, true);
                    // The unit is told channel index 0 is active, matching the local reset, and
                    // the result of that acknowledgement becomes the return value.
                    retVal = this.WaitForAck(m_hWaitReplyEventSetActiveChan, COBRINOConstants.MSG_ACK_SUPER_TIMEOUT);
                }

                if (m_pUnit != null)
                {
                    // After a successful sync the owning unit refreshes its function locks and
                    // saves the memory.
                    m_pUnit.SetFunctionLocks();
                    m_pUnit.SaveMemory();
                }
            }

            return retVal;
        }

        /**************************************/
        // Received when 9340 updates DSP channel functions
        // Stores them into the channels within teh data array
        /**************************************/
        public void UpdateChannel(DN9340Message FuncCode, byte[] Message)
        {
            // Decodes one channel reply into channel, graphic, parametric, dynamic and filter data
            // and loads it into the channel chosen by m_RequestedChannel; the whole decode runs
            // under m_ChannelUpdateObj.
            Monitor.Enter(m_ChannelUpdateObj);

            int ChannelID = 0;
            // Routing alternates: routing value 1 stores this reply into index 1 and sets the
            // value to 0 so the next reply goes to index 0, then back to 1.
            if (m_RequestedChannel == 1)
            {
                ChannelID = 1;
                m_RequestedChannel = 0;
            }
            else if (m_RequestedChannel == 0)
            {
                ChannelID = 0;

                m_RequestedChannel = 1;
            }

            // After the toggle only 0 or 1 are valid; any other routing value skips decoding and
            // leaves the wait event unset, so the waiter times out.
            if ((m_RequestedChannel == 0) || (m_RequestedChannel == 1))
            {
                ChannelData cdata = new ChannelData(COBRINORanges.MARKER_FRQUENCY_MAX);
                GraphicData gdata = new GraphicData(COBRINORanges.MAX_GRAPHICS);

                // The decode reads offsets up to 208, so shorter messages are skipped without
                // updating the channel.
                if ((Message != null) && (Message.Length > 208))
                {
                    float fTest = 0;
                    // Gain is a big-endian 16-bit value offset by 401 in tenths: raw 301 (bytes 1,
                    // 45) gives (301 - 401) / 10 = -10.0, and raw 401 gives 0.0.
                    fTest = ((float)(Message[0]) * 256);
                    fTest += ((float)Message[1]);
                    if (fTest > 0)
                    {
                        cdata.m_Gain = (float)((fTest - 401) / 10.0);
                        cdata.m_Mute = false;

                    }
                    else if ((fTest < 1) && m_RetainLevel)
                    {
                        // Raw gain 0 means muted; with m_RetainLevel set, the channel keeps the
                        // gain it already had so unmuting restores the level.
                        cdata.m_Mute = true;
                        cdata.m_Gain = m_pChannels[ChannelID].Gain;
                        m_RetainLevel = false;
                    }
                    else
                    {
                        // Without the retain flag a muted channel is shown at the -40 floor.
                        cdata.m_Gain = -40;
                        cdata.m_Mute = true;
                    }

                    fTest = 0;
                    fTest = ((float)(Message[2]) * 256);
                    fTest += (float)Message[3];
                    // Delay is a big-endian 16-bit count divided by 48, so raw 480 gives 10.0.
                    cdata.m_Delay = (float)(fTest * (1000.0 / (1000.0 * 48.0)));

                    //MarkerFreq
                    cdata.m_MarkerFrequency[0] = Message[4];
                    cdata.m_MarkerFrequency[1] = Message[5];
                    cdata.m_MarkerFrequency[2] = Message[6];
                    cdata.m_MarkerFrequency[3] = Message[7];
                    cdata.m_MarkerFrequency[4] = Message[8];
                    cdata.m_MarkerFrequency[5] = Message[9];
                    cdata.m_MarkerFrequency[6] = Message[10];
                    cdata.m_MarkerFrequency[7] = Message[11];

                    // Set Internal GraphicData Structure
                    if (Message[32] != 0)
                    {
                        // Any nonzero byte at offset 32 sets the graphic EQ bypass.
                        gdata.m_Bypass = true;
                    }
                    else
                    {
                        gdata.m_Bypass = false;
                    }

                    for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                    {
                        // Graphic band levels are one byte each from offset 33, in tenths offset
                        // by 12: byte 120 gives 0.0 and byte 0 gives -12.0.
                        gdata.m_Level[i] = (float)((Message[i + 33] / 10.0) - 12.0);
                    }

                    for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                    {
                        // The per-band flag at offset 64 plus the band number is inverted: nonzero
                        // means the band is inactive.
                        if (Message[i + 64] != 0)
                        {
                            gdata.m_Active[i] = false;
                        }
                        else
                        {
                            gdata.m_Active[i] = true;
                        }
                    }

                    gdata.m_Type = (DN9340_GraphicEQ_Type)(Message[95]);

                    // Graphic Q is coded in tenths above 0.4, so byte 6 gives 1.0.
                    gdata.m_Q = (float)((Message[96] / 10.0) + 0.4);

                    gdata.m_Display = (DN9340_GraphicEQ_Display)Message[97];

                    if (Message[98] != 0)
                    {
                        gdata.m_AutoGainActive = true;
                    }
                    else
                    {
                        gdata.m_AutoGainActive = false;
                    }

                    // Convert.ToBoolean treats any nonzero byte as true.
                    gdata.m_AutoEQActive = Convert.ToBoolean(Message[99]);

                    // Auto gain level uses the same tenths-minus-12 coding as the band levels,
                    // taken from the last decoded offset, 208.
                    gdata.m_AutoGainLevel = (float)((Message[208] / 10.0) - 12.0);

                    CDN9340GraphicEQ pGraphicEQ = null;

                    if (m_pChannels[ChannelID] != null)
                    {
                        pGraphicEQ = m_pChannels[ChannelID].GraphicEQ;
                    }

                    if (pGraphicEQ != null)
                    {
                        // The graphic EQ is loaded before the parametric, dynamic and filter
                        // sections.
                        pGraphicEQ.Initialise(gdata);
                    }

                    int index = 0;
                    ParametricData PData;

                    //Parametric EQ
                    for (short i = 1; i <= COBRINORanges.MAX_PARAMETRICS; i++)
                    {
                        CDN9340ParametricEQ pParametricEQ = null;

                        if (m_pChannels[ChannelID] != null)
                        {
                            pParametricEQ = m_pChannels[ChannelID].get_ParametricEQ(i);
                        }

                        // Each parametric band takes four bytes from offset 100: frequency code,
                        // level, Q and an out flag, using the same level and Q coding as the
                        // graphic EQ.
                        PData.m_Frequency = CKT_Frequency.ConvertValueToFrequency(Message[100 + index]);
                        PData.m_Level = (float)((Message[101 + index] / 10.0) - 12.0);
                        PData.m_Q = (float)((Message[102 + index] / 10.0) + 0.4);

                        if (Message[103 + index] != 0)
                        {
                            PData.m_Out = true;
                        }
                        else
                        {
                            PData.m_Out = false;
                        }
                        pParametricEQ.Initialise(PData);
                        index += 4;
                    }

                    // The parametric type, display mode and count of bands in use follow the
                    // parametric bands at offsets 148 to 150.
                    cdata.m_ParametricType = (DN9340_ParametricType)(Message[148]);
                    cdata.m_ParametricDisplay = (DN9340_FilterDisplay)(Message[149]);
                    cdata.m_NumberParametricsUsed = Message[150];


                    //Dynamic EQ
                    UInt16 IndexData = 0;

                    // Each dynamic band takes twelve bytes from offset 152, read as two
                    // thresholds, frequency, two levels, Q, release, attack and bypass; the last
                    // byte of each band is not read.
                    for (short i = 1; i <= COBRINORanges.MAX_DYNAMICS; i++)
                    {
                        CDN9340DynamicEQ pDynamicEQ = null;

                        if (m_pChannels[ChannelID] != null)
                        {
                            pDynamicEQ = m_pChannels[ChannelID].get_DynamicEQ(i);
                        }

                        DynamicData dData;
                        int tData;//more than 255

                        // LO Threshold
                        tData = 0;
                        // Thresholds are big-endian 16-bit values in tenths offset by 20, so raw
                        // 200 gives 0.0 and raw 0 gives -20.0.
                        tData = (Message[152 + IndexData] * 256);
                        tData += Message[153 + IndexData];
                        dData.m_LoThreshold = (float)((tData / 10.0) - 20);

                        // HI Threshold
                        tData = 0;
                        tData = (Message[154 + IndexData] * 256);
                        tData += Message[155 + IndexData];
                        dData.m_HiThreshold = (float)((tData / 10.0) - 20);


                        dData.m_Frequency = ConvertValueToFrequency(Message[156 + IndexData]);

                        dData.m_LoLevel = (float)((Message[157 + IndexData] / 10.0) - 12.0);

                        dData.m_HiLevel = (float)((Message[158 + IndexData] / 10.0) - 12.0);

                        // Q bytes up to 196 are tenths above 0.4, so 196 gives 20.0; higher bytes
                        // are stored as the raw value.
                        if (Message[159 + IndexData] > 196)
                        {
                            dData.m_Q = Message[159 + IndexData];
                        }
                        else
                        {
                            dData.m_Q = (float)((Message[159 + IndexData] / 10.0) + 0.4);
                        }


                        // Release is stored in steps of 10 starting at 10, so byte 0 gives 10 and
                        // byte 9 gives 100.
                        dData.m_Release = (short)((Message[160 + IndexData] + 1) * 10);

                        //Attack
                        byte atack = Message[161 + IndexData];
                        // Attack has two ranges: bytes up to 47 give (byte * 20 + 40) / 1000, so 0
                        // gives 0.04 and 47 gives 0.98, while bytes above 47 give whole numbers,
                        // so 48 gives 1.
                        if (atack <= 47)
                        {
                            dData.m_Attack = (float)(((atack * 20.0) + 40.0) / 1000.0);
                        }
                        else
                        {
                            dData.m_Attack = (float)(atack - 47);
                        }

                        //Compressor
                        if (Message[162 + IndexData] != 0)
                        {
                            dData.m_Bypass = true;
                        }
                        else
                        {
                            dData.m_Bypass = false;
                        }

                        if (pDynamicEQ != null)
                        {
                            pDynamicEQ.Initialise(dData);
                        }

                        // Steps to the next twelve-byte dynamic band.
                        IndexData += 12;

                    }

                    // The dynamic type and display mode sit after the dynamic bands at offsets 176
                    // and 177.
                    cdata.m_DynamicType = (DN9340_GraphicEQ_Type)(Message[176]);
                    cdata.m_DynamicDisplay = (DN9340_FilterDisplay)(Message[177]);


                    int Findex = 0;
                    // Each filter takes six bytes from offset 178: type, bypass flag and four raw
                    // filter bytes passed through unchanged.
                    for (short i = 1; i <= COBRINORanges.MAX_FILTERS; i++)
                    {
                        CDN9340FilterEQ pFilterEQ = null;

                        if (m_pChannels[ChannelID] != null)
                        {
                            pFilterEQ = m_pChannels[ChannelID].get_FilterEQ(i);
                        }

                        if (pFilterEQ != null)
                        {
                            //Filter x
                            FilterData fData;
                            fData.m_Type = (DN9340_FilterType)(Message[178 + Findex]);
                            if (Message[179 + Findex] != 0)
                            {
                                fData.m_Bypass = true;
                            }
                            else
                            {
                                fData.m_Bypass = false;
                            }

                            fData.m_Filter1 = Message[180 + Findex];
                            fData.m_Filter2 = Message[181 + Findex];
                            fData.m_Filter3 = Message[182 + Findex];
                            fData.m_Filter4 = Message[183 + Findex];
                            Findex += 6;
                            pFilterEQ.Initialise(fData);
                        }
                    }

                    // The channel-wide fields follow the filters: filter count, display mode and
                    // four section bypass flags at offsets 202 to 207.
                    cdata.m_NumberFiltersUsed = Message[202];
                    cdata.m_FilterDisplay = (DN9340_FilterDisplay)(Message[203]);
                    cdata.m_ByPassParametric = Convert.ToBoolean(Message[204]);
                    cdata.m_ByPassDynamic = Convert.ToBoolean(Message[205]);
                    cdata.m_ByPassFilter = Convert.ToBoolean(Message[206]);
                    cdata.m_ByPassChannel = Convert.ToBoolean(Message[207]);

                    if (m_pChannels[ChannelID] != null)
                    {
                        // The channel's existing names are passed back into InitialiseNames, so
                        // the names stay as they are while the channel data is replaced.
                        string LongName = m_pChannels[ChannelID].LongName;
                        string ShortName = m_pChannels[ChannelID].ShortName;
                        m_pChannels[ChannelID].InitialiseNames(LongName, ShortName);
                        m_pChannels[ChannelID].Initialise(cdata);
                        // Active filter numbers are reset after Initialise loads the new channel
                        // data.
                        m_pChannels[ChannelID].ResetActiveFilterNumbers();
                    }

                }
           
                // The event is set once routing was valid, even if the message was too short to
                // decode, so ReSynchronise moves on to the next channel.
                m_hWaitReplyEventGetChan.Set();
                DirtyFlag.g_bIsDirty = true;
            }

            Monitor.Exit(m_ChannelUpdateObj);
        }



        /**************************************/
        // Received when 9340 updates memory name
        // Stores it within the internal variable.
        /**************************************/
        private void UpdateMemoryName(DN9340Message FuncCode, byte[] Message)
        {
            if (Message != null)
            {
                ASCIIEncoding enc = new ASCIIEncoding();
                string name = enc.GetString(Message);
                name = name.TrimEnd(new char[] { ' ' }); //remove the padding that may and probably will be there
                Monitor.Enter(m_MemoryNameLock);
                m_MemoryName = name;
                Monitor.Exit(m_MemoryNameLock);
                // The event is set only after the new name is stored, so a woken ReSynchronise
                // reads the new value.
                m_hWaitReplyEventGetMemName.Set();
                DirtyFlag.g_bIsDirty = true;

                //Post a message to say we have succesfully changed the memory name.
                if (m_MemoryNameChanged != null)
                {
                    // Raised for every name reply, including when the name has not changed.
                    m_MemoryNameChanged(m_MemoryName);
                }
            }
        }

        /**************************************/
        // Received when 9340 updates Active Channel
        // Stores it within the internal variable.
        /**************************************/
        private void UpdateActiveChannel(DN9340Message FuncCode, byte[] Message)
        {
            if ((Message != null) && (Message.Length > 0))
            {
                Monitor.Enter(m_DataLock);
                // The unit reports a zero-based index, so byte 1 becomes active channel 2.
                m_Data.m_ActiveChannelNumber = ((Int16)(Message[0] + 1));
                Monitor.Exit(m_DataLock);

                //Post a message to say we have succesfully changed the active channel.
                if (m_ActiveChannelChanged != null)
                {
                    m_ActiveChannelChanged(m_Data.m_ActiveChannelNumber);
                }
            }

            // Data is marked changed even when the message was empty.
            DirtyFlag.g_bIsDirty = true;
        }


        /**************************************/
        // Received when 9340 updates the channel link status.
        // Stores it within the internal variable.
        /**************************************/
        private void UpdateChannelLinkStatus(DN9340Message FuncCode, byte[] Message)
        {
            if ((Message != null) && (Message.Length > 0))
            {
                Monitor.Enter(m_DataLock);
                m_Data.m_ChannelsLinked = Convert.ToBoolean(Message[0]);
                // The wait event is set while still holding m_DataLock, so the waiting request resumes
                // only after the new link state is stored.
                this.m_hWaitReplyEventGetChanLink.Set();
                Monitor.Exit(m_DataLock);

                if (m_LinkStatusChanged != null)
                {
                    m_LinkStatusChanged(m_Data.m_ChannelsLinked);
                }

                if (m_pChannels != null)
                {
                    // While linked both slots refer to one object, so this sets the same channel
                    // twice and leaves the cached second channel unchanged.
                    m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                    m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;
                }
            }

            DirtyFlag.g_bIsDirty = true;
        }


        /**************************************/
        // Send channel 1 and 2 (and link status) to 9340's
        // Returns false if one or more fail
        /**************************************/
        public bool SetAllValues()
        {
            bool retVal = true;
            String Text = "";
            ChannelData cdata = new ChannelData(COBRINORanges.MARKER_FRQUENCY_MAX);
            Monitor.Enter(m_DataLock);
            // m_DataLock is always taken before m_pChannels, matching the order in the stream Load and
            // Save methods.
            Monitor.Enter(m_pChannels);

            //link channels
            byte[] ba;
            try
            {
                // The link message carries the zero-based active channel and a 0 or 1 link flag,
                // so channel 2 active and linked sends 1, 1.
                ba = new byte[2];
                ba[0] = ((byte)(m_Data.m_ActiveChannelNumber - 1));

                if (m_Data.m_ChannelsLinked)
                {
                    ba[1] = 0x01;
                }
                else
                {
                    ba[1] = 0x00;
                }

                if (m_MsgObj != null)
                {
                    this.m_hWaitReplyEventSetChanLink.Reset();
                    m_MsgObj.SendMessage(DN9340Message.SetChannelLink, ba, true, true);
                    // Each acknowledgement result is ANDed into retVal, so one failure makes the
                    // method return false while the later sends still go out.
                    retVal &= this.WaitForAck(m_hWaitReplyEventSetChanLink, COBRINOConstants.MSG_ACK_LONG_TIMEOUT);
                }
            }
            catch (Exception e)
            {
                // A failure is logged and the upload continues with the channel data.
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "SetAllValues");
            }

            UInt16 Count = 0;
            int ChannelIndex = 0;
            // The upload starts with the non-active channel so the active one is sent last: with
            // channel 1 active it sends index 1 and then index 0.
            if (m_Data.m_ActiveChannelNumber == 1)
            {
                ChannelIndex = 1;
            }
            else
            {
                ChannelIndex = 0;
            }

            // Byte 0 holds the channel index, so every field sits one byte after its offset in a
            // channel reply; gain decoded from reply offsets 0 and 1 is sent at 1 and 2.
            byte[] bb = new byte[211];
            //Send both channels, one after the other.

            while (Count < 2)
            {
                bb[0] = (byte)ChannelIndex;

                if (m_pChannels[ChannelIndex] != null)
                {
                    // Fills cdata and the channel text from the channel in this slot; while
                    // linked, slot 1 returns the same data as slot 0.
                    m_pChannels[ChannelIndex].GetData(ref Text, ref cdata);
                }

                //Gain
                short Gain;

                if (cdata.m_Mute)
                {
                    // Muted channels are sent with raw gain 0, which UpdateChannel reads back as
                    // muted.
                    Gain = 0;
                }
                else
                {
                    // The inverse of the decode, with 0.05 added so truncation rounds: -10.0 dB
                    // gives -100 + 401.05 = 301.05, sent as 301.
                    Gain = (short)((cdata.m_Gain * 10.0) + 401.05);
                }

                bb[1] = CKT_Byte.HIBYTE(Gain);
                bb[2] = CKT_Byte.LOBYTE(Gain);

                //Delay
                short Delay = ((short)((cdata.m_Delay / (1000.0 / (1000.0 * 48.0))) + 0.05));
                bb[3] = CKT_Byte.HIBYTE(Delay);
                bb[4] = CKT_Byte.LOBYTE(Delay);

                //MarkerFreq
                bb[5] = cdata.m_MarkerFrequency[0];
                bb[6] = cdata.m_MarkerFrequency[1];
                bb[7] = cdata.m_MarkerFrequency[2];
                bb[8] = cdata.m_MarkerFrequency[3];
                bb[9] = cdata.m_MarkerFrequency[4];
                bb[11] = cdata.m_MarkerFrequency[5];
                bb[12] = cdata.m_MarkerFrequency[6];
                bb[13] = cdata.m_MarkerFrequency[7];


                //Graphic EQ
                GraphicData gdata = new GraphicData(COBRINORanges.MAX_GRAPHICS);

                if (m_pChannels[ChannelIndex] != null)
                {
                    CDN9340GraphicEQ pGraphicEQ = m_pChannels[ChannelIndex].GraphicEQ;
                    if (pGraphicEQ != null)
                    {
                        pGraphicEQ.GetData(ref gdata);
                        // Besides reading the graphic data, SetAll is called on the graphic EQ and
                        // the channel's names-changed notification is raised during the upload.
                        pGraphicEQ.SetAll();
                        m_pChannels[ChannelIndex].FireNamesChanged();
                    }

                    byte btemp = 0;

                    if (gdata.m_Bypass)
                    {
                        btemp = 1;
                    }

                    bb[33] = btemp;

                    for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                    {
                        // Levels are coded as tenths above -12, so 0.0 becomes 120.
                        bb[34 + i] = (byte)((gdata.m_Level[i] + (12.0)) * 10);
                    }

                    byte temp = 0;
                    for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                    {
                        if (gdata.m_Active[i])
                        {
                            temp = 0;
                        }
                        else
                        {
                            temp = 1;
                        }
                        // Active flags are sent inverted, 0 for active, at 65 plus the band
                        // number, one byte after where UpdateChannel reads them.
                        bb[64 + 1 + i] = temp;

                    }

                    bb[96] = (byte)(gdata.m_Type);

                    // Q is coded as tenths minus 4, so 1.0 becomes 6.
                    bb[97] = (byte)(((gdata.m_Q) * 10) - 4);

                    bb[98] = (byte)(gdata.m_Display);

                    if (gdata.m_AutoGainActive)
                    {
                        bb[99] = 0x01;
                    }
                    else
                    {
                        bb[99] = 0x00;
                    }

                    bb[100] = Convert.ToByte(gdata.m_AutoEQActive);

                }

                //Parametric EQ
                int index = 0;

                for (short i = 1; i <= COBRINORanges.MAX_PARAMETRICS; i++)
                {
                    ParametricData PData = new ParametricData();
                    CDN9340ParametricEQ pParametricEQ = null;

                    if (m_pChannels[ChannelIndex] != null)
                    {
                        pParametricEQ = m_pChannels[ChannelIndex].get_ParametricEQ(i);
                    }

                    if (pParametricEQ != null)
                    {
                        pParametricEQ.GetData(ref PData);
                    }

                    // Parametric bands use the same four-byte stride as the decode, starting at
                    // 101; the small offsets 12.005 and 0.3999 make truncation land on the
                    // intended step, so Q 1.0 gives 6.001, which truncates to 6.
                    bb[101 + index] = (byte)ConvertFrequencyToValue((PData.m_Frequency));
                    bb[102 + index] = (byte)((PData.m_Level + 12.005) * 10.0);
                    bb[103 + index] = (byte)(((PData.m_Q - 0.3999) * 10));

                    if (PData.m_Out)
                    {
                        bb[104 + index] = 0x01;
                    }
                    else
                    {
                        bb[104 + index] = 0x00;
                    }
                    index += 4;
                }

                // The parametric type, display and band count are sent at 149 to 151, one byte
                // after their reply offsets.
                bb[149] = (byte)(cdata.m_ParametricType);

                bb[150] = (byte)(cdata.m_ParametricDisplay);

                bb[151] = (byte)(cdata.m_NumberParametricsUsed);

                //Dynamic EQ
                short IndexData;
                IndexData = 0;
                // The byte before the first dynamic band corresponds to reply offset 151, which
                // UpdateChannel does not read, and is sent as 0.
                bb[152] = 0;
                for (short i = 1; i <= COBRINORanges.MAX_DYNAMICS; i++)
                {
                    CDN9340DynamicEQ pDynamicEQ = null;
                    DynamicData dData;

                    dData = default(DynamicData);

                    if (m_pChannels[ChannelIndex] != null)
                    {
                        pDynamicEQ = m_pChannels[ChannelIndex].get_DynamicEQ(i);
                    }

                    if (pDynamicEQ != null)
                    {
                        pDynamicEQ.GetData(ref dData);

                        //Thresholds
                        short loT = (short)(((dData.m_LoThreshold) + 20.05) * 10.0);
                        short hiT = (short)(((dData.m_HiThreshold) + 20.05) * 10.0);
                        bb[153 + IndexData] = CKT_Byte.HIBYTE(loT);
                        bb[154 + IndexData] = CKT_Byte.LOBYTE(loT);
                        bb[155 + IndexData] = CKT_Byte.HIBYTE(hiT);
                        bb[156 + IndexData] = CKT_Byte.LOBYTE(hiT);

                        //Frequency
                        bb[157 + IndexData] = (byte)(ConvertFrequencyToValue(dData.m_Frequency));


                        //Levels
                        byte loL = (byte)(((dData.m_LoLevel) + 12.05) * 10.0);
                        byte hiL = (byte)(((dData.m_HiLevel) + 12.05) * 10.0);
                        bb[158 + IndexData] = loL;
                        bb[159 + IndexData] = hiL;


                        //Q - select the one relevant to the graphic eq.
                        if (dData.m_Q <= 20)
                        {
                            bb[160 + IndexData] = (byte)(((dData.m_Q) - 0.395) * 10.0);
                        }
                        else
                        {
                            bb[160 + IndexData] = (byte)(dData.m_Q);
                        }

                        //Release
                        byte rel = 0;

                        // m_Release is divided as whole numbers, so a release of 100 is sent as 9
                        // and 105 also becomes 9.
                        rel = (byte)(((dData.m_Release) / 10) - 1);

                        bb[161 + IndexData] = rel;

                        //Attack
                        byte atack = 0;

                        // Attacks below 1.0 use the millisecond-step coding, so 0.98 gives (985 -
                        // 40) / 20 = 47.25, sent as 47, while whole values are offset by 47.
                        if (dData.m_Attack < 1.0)
                        {
                            atack = (byte)(((((dData.m_Attack) + 0.005) * 1000.0) - 40.0) / 20.0);
                        }
                        else
                        {
                            atack = (byte)((dData.m_Attack) + 47.0);
                        }

                        bb[162 + IndexData] = atack;

                        if ((dData.m_Bypass))
                        {
                            bb[163 + IndexData] = 1;
                        }
                        else
                        {
                            bb[163 + IndexData] = 0;
                        }
                    }

                    // The last byte of each twelve-byte band is zeroed whether or not the band
                    // exists.
                    bb[164 + IndexData] = 0;
                    IndexData += 12;
                }


                bb[177] = (byte)(cdata.m_DynamicType);

                bb[178] = (byte)(cdata.m_DynamicDisplay);

                //FilterEQ
                int Findex;
                FilterData fdata;
                Findex = 0;
                for (short i = 1; i <= COBRINORanges.MAX_FILTERS; i++)
                {
                    CDN9340FilterEQ pFilterEQ = null;
                    fdata = default(FilterData);
                    if (m_pChannels[ChannelIndex] != null)
                    {
                        pFilterEQ = m_pChannels[ChannelIndex].get_FilterEQ(i);
                    }

                    if (pFilterEQ != null)
                    {
                        pFilterEQ.GetData(ref fdata);
                    }

                    // Filters use six-byte records from 179, with a bypass flag and the four raw
                    // filter bytes sent back unchanged.
                    bb[179 + Findex] = (byte)(fdata.m_Type);

                    if (fdata.m_Bypass)
                    {
                        bb[180 + Findex] = 1;
                    }
                    else
                    {
                        bb[180 + Findex] = 0;
                    }

                    bb[181 + Findex] = (byte)fdata.m_Filter1;
                    bb[182 + Findex] = (byte)fdata.m_Filter2;
                    bb[183 + Findex] = (byte)fdata.m_Filter3;
                    bb[184 + Findex] = (byte)fdata.m_Filter4;
                    Findex += 6;
                }

                bb[203] = (byte)(cdata.m_NumberFiltersUsed);
                bb[204] = (byte)(cdata.m_FilterDisplay);
                bb[205] = Convert.ToByte(cdata.m_ByPassParametric);
                bb[206] = Convert.ToByte(cdata.m_ByPassDynamic);
                bb[207] = Convert.ToByte(cdata.m_ByPassFilter);
                bb[208] = Convert.ToByte(cdata.m_ByPassChannel);

                // The auto gain level comes from the graphic data read earlier in this pass and
                // goes in byte 209; byte 210 is left as 0.
                bb[209] = (byte)(((gdata.m_AutoGainLevel + 12.05) * 10));
                bb[210] = 0x00;


                //Send to the unit
                try
                {
                    if (m_MsgObj != null)
                    {
                        this.m_hWaitReplyEventSetChan.Reset();
                        m_MsgObj.SendMessage(DN9340Message.SetChannel, bb, true, true);
                        // Each channel send waits with the special timeout and its result is ANDed
                        // into retVal.
                        retVal &= this.WaitForAck(m_hWaitReplyEventSetChan, COBRINOConstants.MSG_ACK_SPECIAL_TIMEOUT);

                    }
                }
                catch (Exception e)
                {
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Set All Values - Set Channel");
                }

                Count++;

                // Toggles to the other slot so the second pass sends the other channel.
                if (ChannelIndex == 0)
                {
                    ChannelIndex = 1;
                }
                else
                {
                    ChannelIndex = 0;
                }
            }//end of while


            try
            {
                Count = 0;
                // Names go out in the same order as the channel data, the non-active channel
                // first.
                if (m_Data.m_ActiveChannelNumber == 1)
                {
                    ChannelIndex = 1;
                }
                else
                {
                    ChannelIndex = 0;
                }

                while (Count < 2)
                {
                    // While linked, slot 1 aliases slot 0, so the second channel's names come from
                    // the cache.
                    if ((ChannelIndex == 1) && m_Data.m_ChannelsLinked)
                    {
                        if (m_pChannelCache != null)
                        {
                            m_pChannelCache.SetNamesText();
                        }
                    }
                    else
                    {
                        if (m_pChannels[ChannelIndex] != null)
                        {
                            m_pChannels[ChannelIndex].SetNamesText();
                        }
                    }


                    Count++;

                    if (ChannelIndex == 0)
                    {
                        ChannelIndex = 1;
                    }
                    else
                    {
                        ChannelIndex = 0;
                    }
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Set All: Set Channel Names");
            }

            // Refreshes the preset count with a round trip before the name is sent.
            short Presets = this.NumberOfPresets;

            //Send Memory Name
            try
            {
                // The memory name is packed as 20 ASCII bytes padded with spaces, in the same
                // layout the MemoryName setter uses.
                byte[] b = new byte[20];

                Monitor.Enter(m_MemoryNameLock);
                ASCIIEncoding enc = new ASCIIEncoding();
                byte[] bSource = enc.GetBytes(m_MemoryName);
                Monitor.Exit(m_MemoryNameLock);

                System.Buffer.BlockCopy(bSource, 0, b, 0, bSource.Length);

                //if we have less than 20 characters in our name we need to pad it with spaces.
                if (bSource.Length < 20)
                {
                    for (int i = bSource.Length; i < 20; i++)
                    {
                        b[i] = 0x20;//space
                    }
                }

                if (m_MsgObj != null)
                {
                    this.m_hWaitReplyEventSetMemName.Reset();
                    m_MsgObj.SendMessage(DN9340Message.SetMemoryName, b, true, true);
                    this.WaitForAck(m_hWaitReplyEventSetMemName, COBRINOConstants.MSG_ACK_LONG_TIMEOUT);
                }
                //Post a message to say we have succesfully changed the memory name.
                if (m_MemoryNameChanged != null)
                {
                    m_MemoryNameChanged(m_MemoryName);
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Set All Values - Memory name");
            }


            //Send Unit Name
            try
            {
                // The unit name is read under the unit's monitor and packed into a field of
                // UNIT_NAME_LENGTH bytes.
                int UnitNameArrayLength = 0;
                byte[] b = new byte[COBRINOConstants.UNIT_NAME_LENGTH];
                string UnitName = "";

                if (m_pUnit != null)
                {
                    Monitor.Enter((m_pUnit));
                    UnitName = m_pUnit.UnitName;
                    Monitor.Exit((m_pUnit));
                }

                ASCIIEncoding enc = new ASCIIEncoding();
                byte[] bSource = new byte[b.Length];
                bSource = enc.GetBytes(UnitName);
                UnitNameArrayLength = UnitName.Length;

                // Copies at most the field width, so a longer unit name is cut off, and a shorter
                // one is padded with spaces below.
                System.Buffer.BlockCopy(bSource, 0, b, 0, Math.Min(UnitNameArrayLength, b.Length));

                //if we have less than 20 characters in our name we need to pad it with spaces.
                if (UnitNameArrayLength < COBRINOConstants.UNIT_NAME_LENGTH)
                {
                    for (int i = UnitNameArrayLength; i < b.Length; i++)
                    {
                        b[i] = 0x20;//space
                    }
                }

                if (m_MsgObj != null)
                {
                    this.m_hWaitReplyEventSetUnitName.Reset();
                    m_MsgObj.SendMessage(DN9340Message.SetUnitName, b, true, true);
                    // Each acknowledged send clears retVal when it fails, so the value returned
                    // is false if any of them failed; the memory name ack result is not kept.
                    retVal &= this.WaitForAck(m_hWaitReplyEventSetUnitName, COBRINOConstants.MSG_ACK_LONG_TIMEOUT);
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Set All: Unit Name");
            }

            if (m_pUnit != null)
            {
                // The unit refreshes its function locks after the upload, whatever the result.
                m_pUnit.SetFunctionLocks();
            }
            // Locks are released in the reverse of the order they were taken.
            Monitor.Exit((m_pChannels));
            Monitor.Exit(m_DataLock);
            return retVal;
        }


        public bool LinkChannels
        {
            // Reads the link flag under m_DataLock.
            get
            {
                bool isLinked = false;

                Monitor.Enter(m_DataLock);
                isLinked = m_Data.m_ChannelsLinked;
                Monitor.Exit(m_DataLock);

                return isLinked;
            }

            set
            {
                // Byte 0 takes the active channel before the link change resets it to 1.
                byte[] b = new byte[2];
                b[0] = (byte)(m_Data.m_ActiveChannelNumber - 1);




                //Stop a conflict between two link events.
                Monitor.Enter(m_DataLock);

                //Stop metering
                m_pUnit.Metering = false;

                // Metering is stopped before this check, so it is paused and restarted even when
                // the value is unchanged.
                if (value != m_Data.m_ChannelsLinked)
                {
                    m_Data.m_ChannelsLinked = value;

                    if (m_Data.m_ChannelsLinked)
                    {
                        if (m_pChannels != null)
                        {
                            m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                            m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;
                        }

                        b[1] = 0x01;

                        //Copy the channel information across so that they are the same.
                        if (m_Data.m_ActiveChannelNumber == 1)
                        {
                            // Clone is called on the active channel with the other channel as its
                            // argument, so both channels hold the same settings before they are
                            // merged.
                            if (m_pChannels[0] != null)
                            {
                                m_pChannels[0].Clone(m_pChannels[1]);
                            }
                        }
                        else
                        {
                            if (m_pChannels[1] != null)
                            {
                                m_pChannels[1].Clone(m_pChannels[0]);
                            }
                        }

                        if (m_MsgObj != null)
                        {
                            // The link message is sent without waiting for an acknowledgement.
                            m_MsgObj.SendMessage(DN9340Message.SetChannelLink, b, false, true);
                        }

                        // Linking parks the real second channel in the cache and points slot 1 at
                        // slot 0, so all later access through either slot reaches one channel.
                        m_pChannelCache = m_pChannels[1];
                        m_pChannels[1] = m_pChannels[0];

                        // A linked memory has a single effective channel, numbered 1.
                        m_Data.m_ActiveChannelNumber = 1;
                    }//End of link if
                    else
                    {
                        b[1] = 0x00;

                        if (m_pChannelCache != null)
                        {
                            // Unlinking first restores the parked second channel to slot 1 so the
                            // two slots are separate objects again.
                            m_pChannels[1] = m_pChannelCache;
                            m_pChannelCache = null;
                        }

                        if (m_pChannels[0] != null)
                        {
                            // After unlinking, Clone is called on channel 1 with the restored
                            // second channel as argument, which starts both channels from the same
                            // settings.
                            m_pChannels[0].Clone(m_pChannels[1]);
                        }

                        m_Data.m_ActiveChannelNumber = 1;

                        if (m_pChannels != null)
                        {
                            m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                            m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;
                        }

                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetChannelLink, b, false, true);
                        }
                    }//End of link else

                    //Fire the link status changed event.
                    if (m_LinkStatusChanged != null)
                    {
                        // Raised only when the link state actually changed.
                        m_LinkStatusChanged(m_Data.m_ChannelsLinked);
                    }
                }

                // Metering restarts before m_DataLock is released.
                m_pUnit.Metering = true;

                Monitor.Exit(m_DataLock);
                                

                // Marks data as changed even when the value matched the current state.
                DirtyFlag.g_bIsDirty = true;
            }//End of Prop Set
        }


        public CDN9340 Unit
        {
            // This object does not own the unit; the setter swaps the reference and passes the
            // same unit, including null, on to each channel.
            set
            {
                CDN9340 pNewUnit = value;
                //This object does not own the specified unit, so just set the point to it.
                if (m_pUnit != null)
                {
                    CDN9340 pOldUnit = m_pUnit;
                    // The old unit's monitor is held while clearing the reference, the same
                    // monitor SetAllValues takes when reading the unit name.
                    Monitor.Enter(pOldUnit);
                    m_pUnit = null;
                    Monitor.Exit(pOldUnit);
                }

                if (value != null)
                {
                    m_pUnit = value;
                }

                for (int i = 0; i < COBRINORanges.MAX_CHANNELS; i++)
                {
                    if (m_pChannels[i] != null)
                    {
                        m_pChannels[i].Unit = pNewUnit;
                    }
                }
            }

            get
            {
                return m_pUnit;
            }
        }


        /// <summary>
        /// Returns true only when the event is signalled within dwTimeout milliseconds; an offline
        /// adapter or null event returns false at once without waiting.
        /// </summary>
        bool WaitForAck(AutoResetEvent hAckToWaitFor, Int16 dwTimeout)
        {
            bool retVal = false;
            eDeviceStatus AdapterIsOnline = eDeviceStatus.Offline;

            AdapterIsOnline = m_MsgObj.Status;


            if (AdapterIsOnline != eDeviceStatus.Offline)
            {
                if (hAckToWaitFor != null)
                {
                    // WaitOne returns true if the event was set and false on timeout; because the
                    // timeout is an Int16, the longest possible wait is 32767 ms.
                    retVal = hAckToWaitFor.WaitOne(dwTimeout, false);
                }
            }

            return retVal;
        }

        #endregion //LiveUnitFunctions

        #region HandleChannelDuplication

        /// <summary>
        /// ChannelIndex is one-based and only 1 or 2 is accepted; other values leave both ref
        /// arguments unchanged.
        /// </summary>
        public void GetChannelNames(Int16 ChannelIndex, ref string pLongName, ref string pShortName)
        {
            if ((ChannelIndex > 0) && (ChannelIndex <= 2))
            {
                // While linked, slot 2 is an alias of slot 1, so the second channel's own names
                // are read from the cache under that channel's monitor.
                if (m_Data.m_ChannelsLinked && (ChannelIndex == 2))
                {
                    if (m_pChannelCache != null)
                    {
                        Monitor.Enter(m_pChannelCache);
                        pLongName = m_pChannelCache.LongName;
                        pShortName = m_pChannelCache.ShortName;
                        Monitor.Exit(m_pChannelCache);
                       
                        if (m_pChannelCache != null)
                        {
                            Monitor.Enter(m_pChannelCache);
                            pShortName = m_pChannelCache.ShortName;
                            Monitor.Exit(m_pChannelCache);
                        }
                    }
                }
                else
                {
                    // Unlinked reads go through the array under its monitor.
                    Monitor.Enter(m_pChannels);

                    if (m_pChannels[ChannelIndex - 1] != null)
                    {
                        pLongName = m_pChannels[ChannelIndex - 1].LongName;
                        pShortName = m_pChannels[ChannelIndex - 1].ShortName;
                    }

                    Monitor.Exit(m_pChannels);
                }
            }
        }

        /// <summary>
        /// Mirrors GetChannelNames: names for channel 2 under a link go to the cached second
        /// channel, and other valid indices go to the array slot.
        /// </summary>
        public void SetChannelNames(Int16 ChannelIndex, string LongName, string ShortName)
        {
            if ((ChannelIndex > 0) && (ChannelIndex <= 2))
            {
                if (m_Data.m_ChannelsLinked && (ChannelIndex == 2))
                {
                    if (m_pChannelCache != null)
                    {
                        Monitor.Enter(m_pChannelCache);
                        m_pChannelCache.LongName = LongName;
                        Monitor.Exit(m_pChannelCache);

                        if (m_pChannelCache != null)
                        {
                            Monitor.Enter(m_pChannelCache);
                            m_pChannelCache.ShortName = ShortName;
                            Monitor.Exit(m_pChannelCache);
                        }
                    }
                }
                else
                {
                    Monitor.Enter(m_pChannels);

                    if (m_pChannels[ChannelIndex - 1] != null)
                    {
                        m_pChannels[ChannelIndex - 1].LongName = LongName;
                        m_pChannels[ChannelIndex - 1].ShortName = ShortName;

                    }

                    Monitor.Exit(m_pChannels);
                }
            }
            // Marks data as changed even when the index was out of range.
            DirtyFlag.g_bIsDirty = true;
        }


        #endregion //HandleChannelDuplication


        /// <summary>
        /// gets the suggested buffer size for our stream. We don't have one.
        /// </summary>
        /// <param name="pcbSize">the size of the storage required</param>
        public void GetSizeMax(Int64 pcbSize)
        {
            //we dont have a buffer size
        }


        /// <summary>
        /// Class id for this class (for identification when streaming to and from storage); not supplied.
        /// </summary>
        /// <param name="pClassID"></param>
        public void GetClassID(ref Guid pClassID)
        {
        }


        /// <summary>
        /// Reads a stream written by Save: a version byte, a 21-byte name field, the memory data,
        /// then channel 0 followed by the second channel. The order must match Save exactly,
        /// because each channel reads straight from the same stream.
        /// </summary>
        void IPersistStream.Load(UCOMIStream pstm)
        {
            Monitor.Enter(m_DataLock);

            try
            {
                IntPtr m_BytesRead = new IntPtr(0);

                byte[] pb = new byte[1];
                pstm.Read(pb, pb.Length, m_BytesRead);
                
                // Only streams at this file version or later are read; older streams leave every
                // field unchanged, and version 1 files are read by LoadCOMVersion instead.
                if (FILE_VERSION <= pb[0])
                {
                    Monitor.Enter(m_MemoryNameLock);
                    m_MemoryName = "";
                    int position = 0;

                    // Save writes 21 bytes, 20 name bytes and one spare, so all 21 are read and
                    // only the first 20 are used; NUL bytes are skipped and trailing space padding
                    // is trimmed.
                    byte[] name = new byte[21];
                    pstm.Read(name, name.Length, m_BytesRead);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < 20; i++)
                    {
                        byte namebyte = name[position++];
                        if (namebyte != NULLChar)
                            sb.Append((char)namebyte);
                    }
                    this.m_MemoryName = sb.ToString().TrimEnd(new char[]{' '});
                    Monitor.Exit(m_MemoryNameLock);


                    position = 0;
                    byte[] memData = null;

                    // The data block size is the marshalled size of m_Data, the same size Save
                    // writes, so the two stay in step.
                    memData = new byte[Marshal.SizeOf(m_Data)];

                    pstm.Read(memData, memData.Length, m_BytesRead);

                    m_Data.Load(ref position, memData);

                    Monitor.Enter(m_pChannels);

                    // Channel 0 is read first, as Save writes it first.
                    if (m_pChannels[0] != null)
                    {
                        ((IPersistStream)m_pChannels[0]).Load(pstm);
                    }


                    // A linked memory's second stream belongs to the real second channel, so it is
                    // read into the cache and slot 1 is then aliased to slot 0, matching the
                    // LinkChannels layout.
                    if (m_Data.m_ChannelsLinked)
                    {
                        if (m_pChannelCache == null)
                        {
                            m_pChannelCache = m_pChannels[1];
                        }
                        ((IPersistStream)m_pChannelCache).Load(pstm);
                        m_pChannels[1] = m_pChannels[0];
                        m_Data.m_ActiveChannelNumber = 1;
                    }
                    else
                    {
                        // For an unlinked memory any parked channel is returned to slot 1 before
                        // the second channel is read into it.
                        if (m_pChannelCache != null)
                        {
                            m_pChannels[1] = m_pChannelCache;
                            m_pChannelCache = null;
                        }

                        if (m_pChannels[1] != null)
                        {
                            ((IPersistStream)m_pChannels[1]).Load(pstm);
                        }
                    }

                    if (m_pChannels != null)
                    {
                        m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                        m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;

                        if (m_Data.m_ChannelsLinked)
                        {
                            // Toggling Mute twice leaves its value as it was while running the
                            // setter twice on a linked channel.
                            m_pChannels[0].Mute = !m_pChannels[0].Mute;
                            m_pChannels[0].Mute = !m_pChannels[0].Mute;
                        }
                    }
                } // Read of single byte
            }catch(Exception e)
            {
                // Load errors are logged rather than thrown, leaving whatever was read so far in
                // place.
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Error Loading Helix EQ Memory");
            }
            finally
            {
                // The channels are locked only in the branch that reads a known version.
                if (Monitor.IsEntered(m_pChannels))
                    Monitor.Exit(m_pChannels);
                Monitor.Exit(m_DataLock);
                
            }

        }

        /// <summary>
        /// Load the Memory and it's channels from a COM File (version 1)
        /// </summary>
        /// <param name="pstm">The stream to load the data from.</param>
        public void LoadCOMVersion(UCOMIStream pstm)
        {
            // Reads the version 1 layout: a version byte, four further bytes that are read and
            // discarded, a zero-terminated name, a fixed-size data block and then the two channels
            // in the same order as Load.
            Monitor.Enter(m_DataLock);

            try
            {
                IntPtr m_BytesRead = new IntPtr(0);

                byte[] pb = new byte[1];
                pstm.Read(pb, pb.Length, m_BytesRead);

                byte[] pbVerion = new byte[4];
                pstm.Read(pbVerion, pbVerion.Length, m_BytesRead);

                if (0x01 == pb[0])
                {
                    Monitor.Enter(m_MemoryNameLock);
                    byte[] name = new byte[1];
                    m_MemoryName = "";
                    pstm.Read(name, name.Length, m_BytesRead);
                    // The name is read byte by byte until two zero bytes come in a row; other
                    // bytes below 32 reset the count and are dropped, so 'A', 'B', 0, 0 gives
                    // "AB". The loop also reads one byte past the second zero before it stops.
                    short NullsFound = 0;
                    while (2 != NullsFound)
                    {
                        if (name[0] == 0)
                        {
                            NullsFound++;
                        }
                        else if (name[0] < 32)
                        {
                            NullsFound = 0;
                        }
                        else
                        {
                            m_MemoryName += Convert.ToChar(name[0]);
                            NullsFound = 0;
                        }

                        pstm.Read(name, name.Length, m_BytesRead);
                    }
                    
                    Monitor.Exit(m_MemoryNameLock);


                    int position = 0;
                    byte[] memData = null;

                    // The version 1 data block has the fixed size MEMORY_m_Data rather than the
                    // marshalled size used by Load.
                    memData = new byte[COBRINOConstants.MEMORY_m_Data];

                    pstm.Read(memData, memData.Length, m_BytesRead);

                    m_Data.LoadCOMData(ref position, memData);

                    Monitor.Enter(m_pChannels);

                    if (m_pChannels[0] != null)
                    {
                        m_pChannels[0].LoadCOMData(pstm);
                    }


                    // Linked memories put the second channel into the cache and alias slot 1 to
                    // slot 0, as in Load.
                    if (m_Data.m_ChannelsLinked)
                    {
                        if (m_pChannelCache == null)
                        {
                            m_pChannelCache = m_pChannels[1];
                        }
                        m_pChannelCache.LoadCOMData(pstm);
                        m_pChannels[1] = m_pChannels[0];
                        m_Data.m_ActiveChannelNumber = 1;
                    }
                    else
                    {
                        if (m_pChannelCache != null)
                        {
                            m_pChannels[1] = m_pChannelCache;
                            m_pChannelCache = null;
                        }

                        if (m_pChannels[1] != null)
                        {
                            m_pChannels[1].LoadCOMData(pstm);
                        }
                    }
                } // Read of single byte
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Error Loading Helix EQ Memory");
            }
            finally
            {
                // The channels are locked only in the branch that reads a known version.
                if (Monitor.IsEntered(m_pChannels))
                    Monitor.Exit(m_pChannels);
                Monitor.Exit(m_DataLock);

            }
        }


        /// <summary>
        /// In the IPersistStream contract a result of 0 (S_OK) reports the object as changed, so
        /// callers always treat it as needing a save.
        /// </summary>
        int IPersistStream.IsDirty()
        {
            return 0;
        }


        /// <summary>
        /// Writes in the order Load reads: a version byte, a 21-byte name field, the memory data,
        /// then channel 0 and the second channel.
        /// </summary>
        void IPersistStream.Save(UCOMIStream pstm, int fClearDirty)
        {
            try
            {
                IntPtr m_BytesWritten = new IntPtr(0);
                byte[] pb = new byte[1];

                //File Version;
                pb[0] = FILE_VERSION;
                // Marshal.SizeOf of a byte is 1, so exactly one version byte is written.
                int size = Marshal.SizeOf(FILE_VERSION);
                pstm.Write(pb, size, m_BytesWritten);

                Monitor.Enter(m_MemoryNameLock);

                int position = 0;
                // The name field is 21 bytes: the name padded with spaces to 20 bytes, then a
                // final byte left at 0; names longer than 20 characters are cut off.
                byte[] memoryname = new byte[21];
                
                int bytesnum = m_MemoryName.Length;
                Monitor.Exit(m_MemoryNameLock);
                for (int i = 0; i < 20; i++)
                {
                    //we need to pad the string
                    if (i < bytesnum)
                    {
                        // Each character is cast to a byte, keeping its low 8 bits.
                        memoryname[position++] = (byte)m_MemoryName[i];
                    }
                    else
                    {
                        memoryname[position++] = 0x20;//space
                    }
                }
                
                pstm.Write(memoryname, memoryname.Length, m_BytesWritten);
                                
                // The data block is the marshalled size of m_Data, filled by m_Data.Save.
                byte[] memData = new byte[Marshal.SizeOf(m_Data)];

                position = 0;
                m_Data.Save(ref position, memData);

                pstm.Write(memData, memData.Length, m_BytesWritten);

                IPersistStream pPS = null;

                Monitor.Enter(m_pChannels);

                if (m_pChannels[0] != null)
                {
                    pPS = m_pChannels[0];
                    pPS.Save(pstm, 1);
                }

                // Only save the 2nd and dump the first if unlinked (otherwise this will cause problems
                if (m_Data.m_ChannelsLinked)
                {
                    // While linked, slot 1 only aliases slot 0, so the second stream comes from
                    // the cached second channel; otherwise it comes from slot 1.
                    if (m_pChannelCache != null)
                    {
                        pPS = m_pChannelCache;
                        pPS.Save(pstm, 1);
                    }
                }
                else
                {
                    if (m_pChannels[1] != null)
                    {
                        pPS = m_pChannels[1];
                        pPS.Save(pstm, 1);
                    }
                }
            } // end of try
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.SevereError, e.Message, "Error Saving Helix EQ Memory");
            }
            finally
            {
                Monitor.Exit(m_pChannels);
            }
        }

        /// <summary>
        /// Stores whether the memory is currently being saved to a file
        /// </summary>
        public bool SavingToFile
        {
            // Stores the flag and forwards it to whatever object is in each of the two slots.
            set
            {
                m_SavingToFile = value;
                m_pChannels[0].SavingToFile = value;
                m_pChannels[1].SavingToFile = value;
            }
        }


        
        /// <summary>
        /// Reapplies each slot's LinkedState from the link flag and, when linked, toggles channel
        /// 0's Mute twice, which leaves its value unchanged while running the setter twice;
        /// LinkedState is then applied once more.
        /// </summary>
        public void FinishedAddingToNavbar()
        {
            if (m_pChannels != null)
            {
                m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;

                if (m_Data.m_ChannelsLinked)
                {
                    m_pChannels[0].Mute = !m_pChannels[0].Mute;
                    m_pChannels[0].Mute = !m_pChannels[0].Mute;
                }

                m_pChannels[0].LinkedState = m_Data.m_ChannelsLinked;
                m_pChannels[1].LinkedState = m_Data.m_ChannelsLinked;
            }

        }
    }//End of class
}//End of namespace
