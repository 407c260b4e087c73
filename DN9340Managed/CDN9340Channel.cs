/*
 * Models one channel of a DN9340 unit: its ChannelData settings plus its filter, parametric,
 * dynamic and graphic EQ section objects, kept in step with the device through a
 * COBRINOMessagingObject. Most setters take m_DataLock, ignore an unchanged value, store the new
 * one and send a short payload whose first byte is the channel index m_Number - 1; most mutators
 * also raise the shared DirtyFlag. SetNames sends both names and may block on an event released by
 * an acknowledge, while UpdateChannelText takes names back from the unit. SetChannel packs
 * everything into one message, and Save, Load and LoadCOMData stream the data block, names and
 * sections in a fixed order.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using KTMidas;
using KTMidas.UtilityClasses;

namespace DN9340Managed
{
    /// <summary>
    /// Summary description for CDN9340Channel.
    /// </summary>
    public class CDN9340Channel : CKT_Frequency, IDN9340Channel, IDisposable, IPersistStream
    {
        /// <summary>
        /// Written as the first byte by Save. Load reads a CHANNEL_DATA_SIZE data block for this
        /// value and for 1, raising OnMuteChanged only for this value, and treats any other first
        /// byte as the version-0 layout.
        /// </summary>
        private const byte FILE_VERSION = 2;
        // The ChannelData block on disk: its marshalled size on the 32-bit platform that wrote the files,
        // whatever Marshal.SizeOf gives here (its marker array is a pointer in the struct).
        private const int CHANNEL_DATA_SIZE = 60;
        /// <summary>
        /// Raised with the unit address, channel number, short name and long name, in that order,
        /// by the name setters, UpdateChannelText, both stream loaders and FireNamesChanged; each
        /// raise reads m_MsgObj.Address, so the messaging object must be set whenever a handler is
        /// attached.
        /// </summary>
        public delegate void NamesChanged(short Address, short ChanIndex, string ShortName, string LongName);
        public event NamesChanged OnNamesChanged;
        /// <summary>
        /// Raised by the Mute setter after the gain message is sent, and by Initialise and a
        /// version-2 Load with the state from the data block whether or not it changed.
        /// </summary>
        public delegate void MuteChanged(short ChanIndex, bool MuteState);
        public event MuteChanged OnMuteChanged;
        /// <summary>
        /// Raised on every LinkedState assignment, even when the value is the same; the link state
        /// is never sent to the unit or kept in ChannelData.
        /// </summary>
        public delegate void LinkedChanged(short Address, short ChanIndex, bool LinkState);
        public event LinkedChanged OnLinkedChanged;

        /// <summary>
        /// Auto-reset handshake events: the set-text and remove-parametric events are released by
        /// the acknowledge handlers at the end of the class and waited on through WaitForAck, and
        /// the get-text event is set by UpdateChannelText. The set-text and remove-parametric
        /// events are Reset just before their messages go out, so a late signal from an earlier
        /// exchange can't satisfy the next wait.
        /// </summary>
        private AutoResetEvent m_hWaitReplyEventGetChanTxt = null;
        private AutoResetEvent m_hWaitReplyEventSetChanTxt = null;
        private AutoResetEvent m_hWaitReplyEventRemovePara = null;
        /// <summary>
        /// Sends are skipped when this is null; an Offline status makes WaitForAck return at once
        /// and stops Clone and RemoveParametric from sending their online-only messages.
        /// </summary>
        private COBRINOMessagingObject m_MsgObj = null;
        /// <summary>
        /// One-based channel number; m_Number - 1 is the first payload byte and the message index
        /// of every send, and SetNames labels number 1 as A and any other number as B. At its
        /// default of 0 the byte cast gives 255, so Number should be assigned before the channel
        /// sends anything.
        /// </summary>
        private short m_Number;
        /// <summary>
        /// Section arrays sized from COBRINORanges; slot k holds section number k + 1, so the get_
        /// accessors subtract one from their one-based index. Add and remove move settings between
        /// slots and reset slots but keep the same objects.
        /// </summary>
        private CDN9340FilterEQ[] m_pFilterEQ;
        private CDN9340ParametricEQ[] m_pParametricEQ;
        private CDN9340DynamicEQ[] m_pDynamicEQ;
        private CDN9340GraphicEQ m_pGraphicEQ;
        /// <summary>
        /// Which section of each kind is selected; 0 for filters or parametrics means none is
        /// selected. Add and remove operations move the selection directly, while the public
        /// setters only accept values inside the COBRINORanges limits.
        /// </summary>
        private short m_ActiveDynamicNumber, m_ActiveParametricNumber, m_ActiveFilterNumber, m_ActiveGraphicNumber;
        private string m_LongName;
        private string m_ShortName;
        /// <summary>
        /// The channel's settings, guarded by m_DataLock for most reads and writes; Initialise
        /// copies into it, GetData hands it out, and Save, Load and SetChannel serialise it.
        /// </summary>
        private ChannelData m_Data;
        /// <summary>
        /// Monitor is re-entrant, so setters that hold this lock can call SetFilterMsg, which takes
        /// it again, and Load and Save hold it across the whole stream.
        /// </summary>
        private readonly object m_DataLock = new object();
        private CDN9340 m_pUnit;
        /// <summary>
        /// Held only by UpdateChannelText while it rebuilds both names from a reply, so two replies
        /// don't interleave their writes.
        /// </summary>
        private Object m_ChannelUpdateObj = new Object();
        /// <summary>
        /// Written only through SavingToFile; while true, the stream loaders skip their
        /// OnNamesChanged raises.
        /// </summary>
        private bool m_SavingToFile;
        private bool m_bLinkedState = false;

        /// <summary>
        /// Set once a stream Load has taken a non-default name; after that, later Loads keep the
        /// existing name rather than the one in the stream. Nothing in this class clears these
        /// flags.
        /// </summary>
        private bool m_LongNameInit = false;
        private bool m_ShortNameInit = false;

        /// <summary>
        /// Creates the channel's EQ sections on the unit's messaging object: 4 filters, 12
        /// parametrics, 2 dynamics and the graphic, numbered from 1, and the reply events.
        /// </summary>
        public CDN9340Channel(COBRINOMessagingObject MsgObj)
        {
            m_MsgObj = MsgObj;
            m_hWaitReplyEventGetChanTxt = new AutoResetEvent(false);
            m_hWaitReplyEventSetChanTxt = new AutoResetEvent(false);
            m_hWaitReplyEventRemovePara = new AutoResetEvent(false);
            // Eight marker slots, matching the 1 to 8 range that put_MarkerFrequency and Clone
            // use.
            m_Data = new ChannelData(8);

            m_pFilterEQ = new CDN9340FilterEQ[COBRINORanges.MAX_FILTERS];
            for (short Index = 0; Index < COBRINORanges.MAX_FILTERS; Index++)
            {
                m_pFilterEQ[Index] = new CDN9340FilterEQ();
                // Section numbers start at 1, mirroring the one-based index the get_ accessors
                // take.
                m_pFilterEQ[Index].Number = (short)(Index + 1);
            }
            m_pParametricEQ = new CDN9340ParametricEQ[COBRINORanges.MAX_PARAMETRICS];
            for (short Index = 0; Index < COBRINORanges.MAX_PARAMETRICS; Index++)
            {
                // Parametric, dynamic and graphic sections get the messaging object; filters are
                // built without it, and their settings reach the unit inside this channel's
                // SetFilterMsg and SetChannel payloads.
                m_pParametricEQ[Index] = new CDN9340ParametricEQ(m_MsgObj);
                m_pParametricEQ[Index].Number = (short)(Index + 1);
            }
            m_pDynamicEQ = new CDN9340DynamicEQ[COBRINORanges.MAX_DYNAMICS];
            for (short Index = 0; Index < COBRINORanges.MAX_DYNAMICS; Index++)
            {
                m_pDynamicEQ[Index] = new CDN9340DynamicEQ(m_MsgObj);
                m_pDynamicEQ[Index].Number = (short)(Index + 1);
            }
            m_pGraphicEQ = new CDN9340GraphicEQ(m_MsgObj);
            // The graphic section gets its back reference here; filters receive theirs when Number
            // is set.
            m_pGraphicEQ.Channel = this;

            // Init only writes fields, so nothing is sent during construction.
            Init();
            if (m_MsgObj != null)
            {
                // Both handlers only release the matching wait event; Dispose detaches them again
                // so the messaging object no longer references this channel.
                this.m_MsgObj.OnSetChannelTextAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetChannelTextAck);
                this.m_MsgObj.OnRemoveParametricAck += new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnRemoveParametricAck);
            }
        }



        /// <summary>
        /// Restores default names and settings in memory only: no message is sent, m_DataLock is
        /// not taken, the marker bytes, m_ActiveGraphicNumber and the EQ sections are left as they
        /// are, and DirtyFlag is not raised (Reset adds that).
        /// </summary>
        public void Init()
        {
            m_LongName = COBRINOConstants.DEFAULT_LONG_NAME;
            m_ShortName = COBRINOConstants.DEFAULT_SHORT_NAME;

            m_Data.m_Gain = 0.0f;
            m_Data.m_Delay = 0.0f;

            m_Data.m_FilterDisplay = DN9340_FilterDisplay.Individual;
            // With no filters or parametrics in use their active numbers are 0, while the dynamic
            // selection starts at section 1.
            m_Data.m_NumberFiltersUsed = 0;
            m_ActiveFilterNumber = 0;
            m_Data.m_ByPassParametric = false;
            m_Data.m_ByPassDynamic = false;
            m_Data.m_ByPassFilter = false;
            m_Data.m_ByPassChannel = false;
            m_Data.m_DynamicDisplay = DN9340_FilterDisplay.Active;
            m_Data.m_DynamicType = DN9340_GraphicEQ_Type.Proportional_Graphic;
            m_Data.m_ParametricDisplay = DN9340_FilterDisplay.Curve;
            m_Data.m_ParametricType = DN9340_ParametricType.Proportional;
            m_Data.m_NumberParametricsUsed = 0;

            m_Data.m_Mute = false;
            m_ActiveParametricNumber = 0;
            m_ActiveDynamicNumber = 1;
        }
        /// <summary>
        /// Copies every ChannelData field, including the 8 marker frequencies. The mute event is
        /// raised while m_DataLock is held, so a handler runs under that lock.
        /// </summary>
        public void Initialise(ChannelData RHS)
        {
            Monitor.Enter(m_DataLock);
            m_Data.m_Gain = RHS.m_Gain;
            m_Data.m_Delay = RHS.m_Delay;

            m_Data.m_FilterDisplay = RHS.m_FilterDisplay;
            m_Data.m_NumberFiltersUsed = RHS.m_NumberFiltersUsed;
            m_Data.m_ByPassParametric = RHS.m_ByPassParametric;
            m_Data.m_ByPassDynamic = RHS.m_ByPassDynamic;
            m_Data.m_ByPassFilter = RHS.m_ByPassFilter;
            m_Data.m_ByPassChannel = RHS.m_ByPassChannel;
            m_Data.m_DynamicDisplay = RHS.m_DynamicDisplay;
            m_Data.m_DynamicType = RHS.m_DynamicType;
            m_Data.m_ParametricDisplay = RHS.m_ParametricDisplay;
            m_Data.m_ParametricType = RHS.m_ParametricType;
            m_Data.m_NumberParametricsUsed = RHS.m_NumberParametricsUsed;
            m_Data.m_Mute = RHS.m_Mute;
            if (OnMuteChanged != null)
            {
                OnMuteChanged(m_Number, m_Data.m_Mute);
            }

            // The loop runs over this channel's eight marker slots, so RHS.m_MarkerFrequency must
            // have at least as many entries; copying element by element keeps this channel's own
            // array rather than sharing the one in RHS.
            for (int Index = 0; Index < m_Data.m_MarkerFrequency.Length; Index++)
            {
                m_Data.m_MarkerFrequency[Index] = RHS.m_MarkerFrequency[Index];
            }
            Monitor.Exit(m_DataLock);
            // Nothing is sent to the unit here; Clone follows with the property setters and
            // SetChannel to push the values out.
            DirtyFlag.g_bIsDirty = true;
        }
        /// <summary>
        /// Disposes every section, clears the arrays and detaches the acknowledge handlers;
        /// afterwards the accessors and setters that index the arrays fail, so the channel must not
        /// be used again. Each step checks for null, so a second call does nothing further.
        /// </summary>
        public void Dispose()
        {
            if (m_pFilterEQ != null)
            {
                for (int Index = 0; Index < COBRINORanges.MAX_FILTERS; Index++)
                {
                    if (m_pFilterEQ[Index] != null)
                    {
                        m_pFilterEQ[Index].Dispose();
                        m_pFilterEQ[Index] = null;
                    }

                }
                m_pFilterEQ = null;
            }
            if (m_pParametricEQ != null)
            {
                for (int Index = 0; Index < COBRINORanges.MAX_PARAMETRICS; Index++)
                {
                    if (m_pParametricEQ[Index] != null)
                    {
                        m_pParametricEQ[Index].Dispose();
                        m_pParametricEQ[Index] = null;
                    }

                }
                m_pParametricEQ = null;
            }
            if (m_pDynamicEQ != null)
            {
                for (int Index = 0; Index < COBRINORanges.MAX_DYNAMICS; Index++)
                {
                    if (m_pDynamicEQ[Index] != null)
                    {
                        m_pDynamicEQ[Index].Dispose();
                        m_pDynamicEQ[Index] = null;
                    }

                }
                m_pDynamicEQ = null;
            }
            if (m_pGraphicEQ != null)
            {
                m_pGraphicEQ.Dispose();
                m_pGraphicEQ = null;
            }
            if (m_MsgObj != null)
            {
                // Removing with a new delegate instance works because delegates compare equal when
                // target and method match.
                this.m_MsgObj.OnSetChannelTextAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnSetChannelTextAck);
                this.m_MsgObj.OnRemoveParametricAck -= new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnRemoveParametricAck);
                m_MsgObj = null;
            }
            if (m_pUnit != null)
            {
                m_pUnit = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Copies this channel into pTarget: each section's Clone writes into the target's matching
        /// section, the active numbers go through the target's range-checked setters, Initialise
        /// copies the data block, and the display and bypass setters follow. Because Initialise has
        /// already copied those values, the target's FilterDisplay and three bypass setters see no
        /// change and send nothing, while ByPassChannel always sends; SetChannel then pushes the
        /// full state when this channel's messaging object is online.
        /// </summary>
        public void Clone(CDN9340Channel pTarget)
        {
            short Index = 0;
            // Section loops are one-based to match the get_ accessors; a null slot on either side
            // is skipped for dynamics and parametrics.
            for (Index = 1; Index <= COBRINORanges.MAX_DYNAMICS; Index++)
            {
                CDN9340DynamicEQ pDynamicEQ = pTarget.get_DynamicEQ(Index);
                if (m_pDynamicEQ[Index - 1] != null && pDynamicEQ != null)
                    m_pDynamicEQ[Index - 1].Clone(pDynamicEQ);

            }

            for (Index = 1; Index <= COBRINORanges.MAX_FILTERS; Index++)
            {
                CDN9340FilterEQ pFilterEQ = pTarget.get_FilterEQ(Index);
                if (m_pFilterEQ[Index - 1] != null)
                    m_pFilterEQ[Index - 1].Clone(pFilterEQ);
            }

            if (m_pGraphicEQ != null)
            {
                m_pGraphicEQ.Clone(pTarget.GraphicEQ);
            }

            for (Index = 1; Index <= COBRINORanges.MAX_PARAMETRICS; Index++)
            {
                CDN9340ParametricEQ pParametricEQ = pTarget.get_ParametricEQ(Index);
                if (pParametricEQ != null && m_pParametricEQ[Index - 1] != null)
                    m_pParametricEQ[Index - 1].Clone(pParametricEQ);
            }
            // The target's setters ignore a value equal to its own or outside the COBRINORanges
            // limits, in which case the target keeps its current selection.
            pTarget.ActiveDynamicNumber = m_ActiveDynamicNumber;
            pTarget.ActiveParametricNumber = m_ActiveParametricNumber;
            pTarget.ActiveFilterNumber = m_ActiveFilterNumber;
            pTarget.ActiveGraphicNumber = m_ActiveGraphicNumber;
            Monitor.Enter(m_DataLock);
            // Initialise takes pTarget's own m_DataLock, and also raises its mute event, while
            // this lock is held.
            pTarget.Initialise(m_Data);
            Monitor.Exit(m_DataLock);
            // Markers were already copied by Initialise; put_MarkerFrequency writes the same bytes
            // again and raises DirtyFlag for each.
            for (Index = 1; Index <= 8; Index++)
            {
                byte Val;
                Monitor.Enter(m_DataLock);
                Val = m_Data.m_MarkerFrequency[Index - 1];
                Monitor.Exit(m_DataLock);
                pTarget.put_MarkerFrequency(Index, Val);
            }

            // Each field is read under this lock and written through the target's setter after
            // releasing it, so the target's setter never runs while this lock is held.
            Monitor.Enter(m_DataLock);
            DN9340_FilterDisplay val = m_Data.m_FilterDisplay;
            Monitor.Exit(m_DataLock);
            pTarget.FilterDisplay = val;

            Monitor.Enter(m_DataLock);
            bool bVal = m_Data.m_ByPassParametric;
            Monitor.Exit(m_DataLock);
            pTarget.ByPassParametric = bVal;

            Monitor.Enter(m_DataLock);
            bVal = m_Data.m_ByPassDynamic;
            Monitor.Exit(m_DataLock);
            pTarget.ByPassDynamic = bVal;

            Monitor.Enter(m_DataLock);
            bVal = m_Data.m_ByPassFilter;
            Monitor.Exit(m_DataLock);
            pTarget.ByPassFilter = bVal;

            Monitor.Enter(m_DataLock);
            bVal = m_Data.m_ByPassChannel;
            Monitor.Exit(m_DataLock);
            pTarget.ByPassChannel = bVal;
            // The online test uses this channel's messaging object, not the target's; SetChannel
            // sends through the target's own.
            if (m_MsgObj != null)
            {
                if (m_MsgObj.Status != eDeviceStatus.Offline)
                {
                    pTarget.SetChannel();
                }
            }
            DirtyFlag.g_bIsDirty = true;
        }
        /// <summary>
        /// Returns the section for a one-based Index, or null when Index is outside 1 to
        /// MAX_DYNAMICS or the slot is empty. The lock is on the whole array here, while the filter
        /// and parametric accessors lock the element itself; either way it only covers reading the
        /// reference.
        /// </summary>
        public CDN9340DynamicEQ get_DynamicEQ(short Index)
        {
            CDN9340DynamicEQ pEQ = null;
            if ((Index >= 1) && (Index <= COBRINORanges.MAX_DYNAMICS))
            {
                if (m_pDynamicEQ[Index - 1] != null)
                {
                    Monitor.Enter(m_pDynamicEQ);
                    pEQ = m_pDynamicEQ[Index - 1];
                    Monitor.Exit(m_pDynamicEQ);
                }
            }
            return pEQ;

        }
        /// <summary>
        /// Same contract as get_DynamicEQ: one-based Index, null outside 1 to MAX_FILTERS or for an
        /// empty slot.
        /// </summary>
        public CDN9340FilterEQ get_FilterEQ(short Index)
        {
            CDN9340FilterEQ pFilterEQ = null;
            if ((Index >= 1) && (Index <= COBRINORanges.MAX_FILTERS))
            {
                if (m_pFilterEQ[Index - 1] != null)
                {
                    Monitor.Enter(m_pFilterEQ[Index - 1]);
                    pFilterEQ = m_pFilterEQ[Index - 1];
                    Monitor.Exit(m_pFilterEQ[Index - 1]);
                }
            }
            return pFilterEQ;
        }
        /// <summary>
        /// Returns the graphic section, or null after Dispose; the lock on the section object only
        /// spans reading the reference.
        /// </summary>
        public CDN9340GraphicEQ GraphicEQ
        {
            get
            {
                CDN9340GraphicEQ pGraphicEQ = null;
                if (m_pGraphicEQ != null)
                {
                    Monitor.Enter(m_pGraphicEQ);
                    pGraphicEQ = m_pGraphicEQ;
                    Monitor.Exit(m_pGraphicEQ);
                }
                return pGraphicEQ;
            }
        }
        /// <summary>
        /// One-based Index, null outside 1 to MAX_PARAMETRICS. RemoveParametric moves settings
        /// between these fixed objects, so a reference a caller keeps can show another section's
        /// settings afterwards.
        /// </summary>
        public CDN9340ParametricEQ get_ParametricEQ(short Index)
        {
            CDN9340ParametricEQ pEQ = null;
            if ((Index >= 1) && (Index <= COBRINORanges.MAX_PARAMETRICS))
            {
                if (m_pParametricEQ[Index - 1] != null)
                {
                    Monitor.Enter(m_pParametricEQ[Index - 1]);
                    pEQ = m_pParametricEQ[Index - 1];
                    Monitor.Exit(m_pParametricEQ[Index - 1]);
                }
            }
            return pEQ;
        }
        public string LongName
        {
            get
            {
                return this.m_LongName;
            }
            set
            {
                bool bChanged = false;
                string szTemp = value;
                int nLen = szTemp.Length;
                // The whole change is skipped while bit value 2 of the graphic section's
                // MultiMasterChange is set; DirtyFlag is raised either way. A null value throws at
                // Length before this test.
                if ((m_pGraphicEQ.MultiMasterChange & 2) == 0)
                {
                    // A name equal to the current one or longer than CHANNEL_LONGNAME_LENGTH is
                    // dropped with no message and no event.
                    if ((szTemp != m_LongName) && (nLen <= COBRINOConstants.CHANNEL_LONGNAME_LENGTH))
                    {
                        //Copy the buffer			
                        m_LongName = szTemp;
                        bChanged = true;
                        // Sends both names and blocks until the set-text acknowledge or the
                        // special timeout; the result is not checked, so the new name stays in
                        // memory even if no acknowledge arrives.
                        SetNames(false, true);
                    }
                    if (bChanged)
                    {
                        if (OnNamesChanged != null)
                        {
                            OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, szTemp);
                        }
                    }
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }
        /// <summary>
        /// Builds the 26-byte SetChannelText payload from the current names and sends it; with
        /// bAckWait it then waits for the acknowledge and returns whether it came, otherwise it
        /// returns true. Byte 0 is the channel index, or 2 when bDeactivate is set; bytes 1 to 20
        /// hold a label plus the long name, bytes 21 and 25 are zero, and bytes 22 to 24 hold the
        /// short name. Any exception is swallowed and leaves the result true.
        /// </summary>
        private bool SetNames(bool bDeactivate, bool bAckWait)
        {
            bool bOK = true;
            try
            {
                int nLongLen = m_LongName.Length;
                int nShortLen = m_ShortName.Length;
                int i = 0;

                short address = m_MsgObj.Address;
                // The label is "Chan ", the address and A: or B:, nine characters for addresses 0
                // to 99 because one-digit addresses get an extra space. For address 3 on channel 1
                // with long name Vox, tbuf is "Chan  3A:Vox", so the name starts at payload byte
                // 10.
                string tbuf = "Chan ";
                //add a space for single digit addr
                if (address <= 9)
                {
                    tbuf = tbuf + " ";
                }
                tbuf = tbuf + address;

                if (m_Number == 1)
                {
                    tbuf = tbuf + "A:";
                }
                else
                {
                    tbuf = tbuf + "B:";
                }
                byte[] aDummyLongName = new byte[26];
                aDummyLongName[0] = (byte)(m_Number - 1);

                tbuf = tbuf + m_LongName;
                if (bDeactivate)
                    aDummyLongName[0] = 2;

                System.Text.Encoding ae = System.Text.Encoding.ASCII;
                // Encoding.ASCII gives one byte per character, turning anything outside ASCII into
                // '?'.
                byte[] b = ae.GetBytes(tbuf);
                // At most 20 bytes are copied, so only 11 name characters fit after the
                // nine-character label; UpdateChannelText reads them back from bytes 10 to 20.
                Buffer.BlockCopy(b, 0, aDummyLongName, 1, Math.Min(b.Length, 20));

                // Pads from just after the long name up to byte 22 with spaces; for Vox that is
                // bytes 13 to 22. Byte 21 is then forced to zero and byte 22 is overwritten by the
                // short name.
                if (nLongLen < COBRINOConstants.CHANNEL_LONGNAME_LENGTH)
                {
                    for (i = nLongLen + 10; i < 23; i++)
                        aDummyLongName[i] = 32;
                }

                aDummyLongName[21] = 0;

                byte[] b2 = ae.GetBytes(m_ShortName);
                // The copy length is the character count, which equals the ASCII byte count; the
                // ShortName setter limits it to CHANNEL_SHORTNAME_LENGTH.
                Buffer.BlockCopy(b2, 0, aDummyLongName, 22, nShortLen);
                // Spaces fill from the end of the short name up to byte 24, for example only byte
                // 24 for a two-letter name, and byte 25 stays zero.
                if (nShortLen < COBRINOConstants.CHANNEL_SHORTNAME_LENGTH)
                {
                    for (i = 22 + nShortLen; i < 25; i++)
                        aDummyLongName[i] = 32;
                }

                aDummyLongName[25] = 0;
                if (m_MsgObj != null)
                {
                    // Reset before sending so an acknowledge left from an earlier exchange can't
                    // release the wait below.
                    m_hWaitReplyEventSetChanTxt.Reset();
                    m_MsgObj.SendMessage(DN9340Message.SetChannelText, (short)(m_Number - 1), aDummyLongName, true, true);
                }
                if (bAckWait)
                {
                    // WaitForAck returns false at once when the device is Offline, and false when
                    // the timeout runs out.
                    bOK = WaitForAck(m_hWaitReplyEventSetChanTxt, COBRINOConstants.MSG_ACK_SPECIAL_TIMEOUT);
                }
                DirtyFlag.g_bIsDirty = true;
            }
            catch (Exception)
            {
            }
            return bOK;
        }
        public float Gain
        {
            get
            {
                Monitor.Enter(m_DataLock);
                float Val = m_Data.m_Gain;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Unchanged values and values outside CHANNEL_GAIN_SI_MIN to CHANNEL_GAIN_SI_MAX
                // are ignored, though DirtyFlag is still raised.
                if (value != m_Data.m_Gain)
                {
                    if ((value >= COBRINORanges.CHANNEL_GAIN_SI_MIN) && (value <= COBRINORanges.CHANNEL_GAIN_SI_MAX))
                    {
                        m_Data.m_Gain = value;
                        // While muted only the stored gain changes; the Mute setter sends it when
                        // the channel is unmuted.
                        if (!m_Data.m_Mute)
                        {
                            // The device value is gain × 10 plus 401.05, truncated to short: 0.0
                            // gives 401, -6.0 gives 341 and 3.5 gives 436. The extra .05 keeps a
                            // product such as 0.99999 from truncating one step low.
                            short Val = (short)(m_Data.m_Gain * 10.0f + 401.05);
                            SetGain(Val);
                        }
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        /// <summary>
        /// Sends the channel index followed by the HIBYTE and LOBYTE of the device gain value;
        /// returns SendMessage's result, or true when there is no messaging object. Mute passes 0
        /// to silence the channel through this same message.
        /// </summary>
        private bool SetGain(short sGain)
        {
            bool bOK = true;
            byte[] aDummyVerify = new byte[3];
            aDummyVerify[0] = (byte)(m_Number - 1);
            aDummyVerify[1] = CKT_Byte.HIBYTE(sGain);
            aDummyVerify[2] = CKT_Byte.LOBYTE(sGain);

            if (m_MsgObj != null)
            {
                bOK = m_MsgObj.SendMessage(DN9340Message.SetChannelGain, (short)(m_Number - 1), aDummyVerify, false, true);
            }
            DirtyFlag.g_bIsDirty = true;
            return bOK;
        }
        public float Delay
        {
            get
            {
                Monitor.Enter(m_DataLock);
                float Val = m_Data.m_Delay;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                if (value != m_Data.m_Delay)
                {
                    // Only values inside CHANNEL_DELAY_SI_MIN to CHANNEL_DELAY_SI_MAX that differ
                    // from the stored one are stored and sent.
                    if ((value >= COBRINORanges.CHANNEL_DELAY_SI_MIN) && (value <= COBRINORanges.CHANNEL_DELAY_SI_MAX))
                    {
                        m_Data.m_Delay = value;
                        // The device value is delay divided by 0.0208333… plus .05, truncated: 1.0
                        // gives 48, 0.5 gives 24 and 0.1 gives 4 (4.85 truncated).
                        short Val = (short)(m_Data.m_Delay / .020833333333333332 + .05);
                        byte[] aDummyVerify = new byte[3];
                        aDummyVerify[0] = (byte)(m_Number - 1);
                        aDummyVerify[1] = CKT_Byte.HIBYTE(Val);
                        aDummyVerify[2] = CKT_Byte.LOBYTE(Val);

                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetChannelDelay, (short)(m_Number - 1), aDummyVerify, false, true);
                        }
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        public bool ByPassParametric
        {
            get
            {
                bool Val = false;
                Monitor.Enter(m_DataLock);
                Val = m_Data.m_ByPassParametric;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Only a change is stored and sent, as the channel index and then 1 or 0, in
                // SetParametricBypass; DirtyFlag is raised either way.
                if (m_Data.m_ByPassParametric != value)
                {
                    m_Data.m_ByPassParametric = value;
                    byte sBypass = 0;
                    if (m_Data.m_ByPassParametric)
                        sBypass = 1;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = sBypass;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetParametricBypass, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        public bool ByPassDynamic
        {
            get
            {
                Monitor.Enter(m_DataLock);
                bool Val = m_Data.m_ByPassDynamic;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Same pattern as ByPassParametric, sent as SetDynamicBypass.
                if (value != m_Data.m_ByPassDynamic)
                {
                    m_Data.m_ByPassDynamic = value;
                    byte sBypass = 0;
                    if (m_Data.m_ByPassDynamic)
                        sBypass = 1;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = sBypass;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetDynamicBypass, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        public bool ByPassFilter
        {
            get
            {
                Monitor.Enter(m_DataLock);
                bool Val = m_Data.m_ByPassFilter;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Same pattern, sent as SetFilterBypass; the stored flag is also the second byte
                // of every SetFilterMsg payload.
                if (value != m_Data.m_ByPassFilter)
                {
                    m_Data.m_ByPassFilter = value;
                    byte sBypass = 0;
                    if (m_Data.m_ByPassFilter)
                        sBypass = 1;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = sBypass;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetFilterBypass, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        public bool ByPassChannel
        {
            get
            {
                Monitor.Enter(m_DataLock);
                bool Val = m_Data.m_ByPassChannel;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Unlike the other bypass setters there is no change test: every assignment stores
                // the value and sends SetChannelBypass, which is why Clone always sends this one.
                m_Data.m_ByPassChannel = value;
                byte sBypass = 0;
                if (m_Data.m_ByPassChannel)
                    sBypass = 1;
                byte[] aDummyVerify = new byte[2];
                aDummyVerify[0] = (byte)(m_Number - 1);
                aDummyVerify[1] = sBypass;

                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetChannelBypass, (short)(m_Number - 1), aDummyVerify, false, true);
                }
                Monitor.Exit(m_DataLock);
                DirtyFlag.g_bIsDirty = true;
            }
        }
        public DN9340_FilterDisplay FilterDisplay
        {
            get
            {
                Monitor.Enter(m_DataLock);
                DN9340_FilterDisplay Val = m_Data.m_FilterDisplay;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // The enum value is sent as one byte after the channel index, only on a change.
                if (value != m_Data.m_FilterDisplay)
                {
                    m_Data.m_FilterDisplay = value;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = (byte)m_Data.m_FilterDisplay;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetFilterDisplay, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                Monitor.Exit(m_DataLock);
                DirtyFlag.g_bIsDirty = true;
            }
        }
        public short Number
        {
            get
            {
                return this.m_Number;
            }
            set
            {
                short Index = 0;
                if ((value >= COBRINORanges.CHANNEL_NUMBER_MIN) || (value <= COBRINORanges.CHANNEL_NUMBER_MAX))
                {
                    // The new number is pushed into the graphic section's Number and each non-null
                    // parametric, dynamic and filter section's ChannelNumber, so all of them
                    // address the same channel; filters also get this channel as their parent
                    // here.
                    this.m_Number = value;

                    if (m_pGraphicEQ != null)
                    {
                        this.m_pGraphicEQ.Number = value;
                    }
                    for (Index = 0; Index < COBRINORanges.MAX_PARAMETRICS; Index++)
                    {
                        if (m_pParametricEQ[Index] != null)
                        {
                            this.m_pParametricEQ[Index].ChannelNumber = value;
                        }
                    }
                    for (Index = 0; Index < COBRINORanges.MAX_DYNAMICS; Index++)
                    {
                        if (m_pDynamicEQ[Index] != null)
                        {
                            this.m_pDynamicEQ[Index].ChannelNumber = value;
                        }
                    }
                    for (Index = 0; Index < COBRINORanges.MAX_FILTERS; Index++)
                    {
                        if (m_pFilterEQ[Index] != null)
                        {
                            this.m_pFilterEQ[Index].ChannelNumber = value;
                            this.m_pFilterEQ[Index].Channel = this;
                        }
                    }
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }
        /// <summary>
        /// Init plus DirtyFlag; nothing is sent, so the unit keeps its settings until SetChannel or
        /// the setters run.
        /// </summary>
        public void Reset()
        {
            Init();
            DirtyFlag.g_bIsDirty = true;
        }

        /// <summary>
        /// Reads the static DirtyFlag field, so it reports a change made by any object that sets
        /// it, not just this channel.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return DirtyFlag.g_bIsDirty;
            }
        }
        /// <summary>
        /// pName gets the long name and pData receives m_Data by assignment; the marker array is a
        /// reference, so the caller's m_MarkerFrequency is this channel's array and writing to it
        /// changes this channel. DirtyFlag is raised here as well.
        /// </summary>
        public void GetData(ref string pName, ref ChannelData pData)
        {
            Monitor.Enter(m_DataLock);
            pName = m_LongName;
            pData = m_Data;
            DirtyFlag.g_bIsDirty = true;
            Monitor.Exit(m_DataLock);
        }
        public DN9340_FilterDisplay ParametricDisplay
        {
            get
            {
                Monitor.Enter(m_DataLock);
                DN9340_FilterDisplay Val = m_Data.m_ParametricDisplay;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Same pattern as FilterDisplay, sent as SetParametricDisplay.
                if (value != m_Data.m_ParametricDisplay)
                {
                    m_Data.m_ParametricDisplay = value;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = (byte)m_Data.m_ParametricDisplay;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetParametricDisplay, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                Monitor.Exit(m_DataLock);
                DirtyFlag.g_bIsDirty = true;
            }
        }

        public DN9340_FilterDisplay DynamicDisplay
        {
            get
            {
                Monitor.Enter(m_DataLock);
                DN9340_FilterDisplay Val = m_Data.m_DynamicDisplay;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Same pattern, sent as SetDynamicDisplay; here DirtyFlag is raised only when the
                // value changes.
                if (value != m_Data.m_DynamicDisplay)
                {
                    m_Data.m_DynamicDisplay = value;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = (byte)m_Data.m_DynamicDisplay;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetDynamicDisplay, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
                Monitor.Exit(m_DataLock);
            }
        }

        public DN9340_ParametricType ParametricType
        {
            get
            {
                Monitor.Enter(m_DataLock);
                DN9340_ParametricType Val = m_Data.m_ParametricType;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // No change test: every assignment is stored and sent, and the payload reads
                // m_Data after the lock is released.
                m_Data.m_ParametricType = value;
                Monitor.Exit(m_DataLock);
                byte[] aDummyVerify = new byte[2];
                aDummyVerify[0] = (byte)(m_Number - 1);
                aDummyVerify[1] = (byte)m_Data.m_ParametricType;

                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetParametricType, (short)(m_Number - 1), aDummyVerify, false, true);
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }
        public short ParametricsUsed
        {
            get
            {
                Monitor.Enter(m_DataLock);
                short Val = m_Data.m_NumberParametricsUsed;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                // Accepts 1 to MAX_PARAMETRICS only, so it can't set the count to 0; it stores the
                // count without telling the unit, unlike AddParametric.
                if ((value > 0) && (value <= COBRINORanges.MAX_PARAMETRICS))
                {
                    Monitor.Enter(m_DataLock);
                    m_Data.m_NumberParametricsUsed = value;
                    DirtyFlag.g_bIsDirty = true;
                    Monitor.Exit(m_DataLock);
                }
            }
        }
        /// <summary>
        /// Asks the unit for one more parametric and counts it only if SendMessage reports success,
        /// or when there is no messaging object. With 3 in use it sends the channel index and 4,
        /// then the count and the active parametric both become 4. At MAX_PARAMETRICS it sends
        /// nothing and returns false.
        /// </summary>
        public bool AddParametric()
        {
            bool retVal = true;
            Monitor.Enter(m_DataLock);
            if (m_Data.m_NumberParametricsUsed < COBRINORanges.MAX_PARAMETRICS)
            {
                byte[] aData = new byte[2];
                aData[0] = (byte)(m_Number - 1);
                aData[1] = (byte)(m_Data.m_NumberParametricsUsed + 1);
                if (m_MsgObj != null)
                {
                    retVal = m_MsgObj.SendMessage(DN9340Message.MsgAddParametric, (short)(m_Number - 1), aData, false, true);
                }
                if (retVal)
                {
                    m_Data.m_NumberParametricsUsed++;
                    m_ActiveParametricNumber = m_Data.m_NumberParametricsUsed;
                    DirtyFlag.g_bIsDirty = true;
                }
            }
            else
            {
                retVal = false;
            }
            Monitor.Exit(m_DataLock);
            return retVal;
        }
        /// <summary>
        /// Removes the one-based Index by copying later sections' settings down one slot and
        /// resetting the old last slot, tells the unit when online and waits for its acknowledge,
        /// then lowers the count and picks the new active parametric. With 5 in use and Index 2,
        /// slots 2, 3 and 4 are copied into 1, 2 and 3, slot 4 is reset, the count becomes 4 and
        /// the active number 2; removing 5 of 5 selects 4.
        /// </summary>
        public void RemoveParametric(short Index)
        {
            short MaxParam = (short)(m_Data.m_NumberParametricsUsed - 1);
            Monitor.Enter(m_DataLock);
            short noOfParametrics = m_Data.m_NumberParametricsUsed;
            Monitor.Exit(m_DataLock);
            if (noOfParametrics > 0)
            {
                for (short j = (short)(Index - 1); j < MaxParam; j++)
                {
                    if (m_pParametricEQ[j + 1] != null)
                    {
                        // Clone copies the later section's settings into the earlier one, so the
                        // objects stay in place and only their settings move.
                        m_pParametricEQ[j + 1].Clone(m_pParametricEQ[j]);
                    }
                }
                if (m_pParametricEQ[MaxParam] != null)
                {
                    m_pParametricEQ[MaxParam].Reset();
                }
                eDeviceStatus DeviceStatus = eDeviceStatus.Offline;
                if (m_MsgObj != null)
                {
                    DeviceStatus = m_MsgObj.Status;
                }
                if (DeviceStatus != eDeviceStatus.Offline)
                {
                    Monitor.Enter(m_DataLock);
                    short ChannelNumber = m_Number;
                    Monitor.Exit(m_DataLock);
                    byte[] aVerify = new byte[2];
                    aVerify[0] = (byte)(ChannelNumber - 1);
                    // The unit gets the zero-based index of the removed parametric.
                    aVerify[1] = (byte)(Index - 1);
                    if (m_MsgObj != null)
                    {
                        m_hWaitReplyEventRemovePara.Reset();
                        m_MsgObj.SendMessage(DN9340Message.MsgRemoveParametric, (short)(m_Number - 1), aVerify, true, true);
                    }
                    // Waits up to MSG_ACK_TIMEOUT for OnRemoveParametricAck; the result is
                    // ignored, so the local count is lowered either way.
                    WaitForAck(m_hWaitReplyEventRemovePara, COBRINOConstants.MSG_ACK_TIMEOUT);
                }
            }
            Monitor.Enter(m_DataLock);
            m_Data.m_NumberParametricsUsed--;
            // A middle removal keeps the same number selected, which now holds the next section's
            // settings; removing the last selects the new last.
            if (Index < m_Data.m_NumberParametricsUsed)
            {
                m_ActiveParametricNumber = Index;
            }
            else
            {
                m_ActiveParametricNumber = m_Data.m_NumberParametricsUsed;
            }
            DirtyFlag.g_bIsDirty = true;
            Monitor.Exit(m_DataLock);
        }

        /// <summary>
        /// Takes byte 0 of a reply as the parametric count; a null message is ignored.
        /// </summary>
        private void UpdateNoOfParametricsUsed(byte[] pbtMessage)
        {
            if (pbtMessage != null)
            {
                Monitor.Enter(m_DataLock);
                m_Data.m_NumberParametricsUsed = pbtMessage[0];
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        public string ShortName
        {
            get
            {
                return this.m_ShortName;
            }
            set
            {
                // Exceptions, including a null value failing at Length, are swallowed, so such an
                // assignment changes nothing.
                try
                {
                    string szTemp = value;
                    int nLen = value.Length;
                    int nLongLen = m_LongName.Length;
                    // Longer names are ignored; a non-empty name is upper-cased before the
                    // comparison, so assigning vox when the name is VOX changes nothing.
                    if (nLen <= COBRINOConstants.CHANNEL_SHORTNAME_LENGTH)
                    {
                        if (nLen != 0)
                        {
                            szTemp = szTemp.ToUpper();
                        }
                        if (szTemp != m_ShortName)
                        {
                            m_ShortName = szTemp;
                            // Sends both names without waiting for the acknowledge, unlike
                            // LongName.
                            SetNames(false, false);
                            if (OnNamesChanged != null)
                            {
                                OnNamesChanged(m_MsgObj.Address, m_Number, szTemp, m_LongName);
                            }
                            DirtyFlag.g_bIsDirty = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public short FiltersUsed
        {
            get
            {
                short Val = 0;
                Monitor.Enter(m_DataLock);
                Val = m_Data.m_NumberFiltersUsed;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                if (value != m_Data.m_NumberFiltersUsed)
                {
                    // Out-of-range values are not stored but still raise DirtyFlag; an accepted
                    // count is sent at once with every filter's settings through SetFilterMsg,
                    // which re-enters m_DataLock.
                    if ((value >= COBRINORanges.MIN_FILTERS) && (value <= COBRINORanges.MAX_FILTERS))
                    {
                        m_Data.m_NumberFiltersUsed = value;
                        SetFilterMsg();
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
                Monitor.Exit(m_DataLock);
            }
        }
        /// <summary>
        /// Sends SetAllFilters with the whole filter block: channel index, filter bypass flag,
        /// filters used, then six bytes per filter (type, bypass, Filter1 to Filter4). With 4
        /// filters that is 3 + 4 × 6 = 27 bytes. Returns false only when there is no messaging
        /// object; the SendMessage result is not used.
        /// </summary>
        public bool SetFilterMsg()
        {
            byte sBypass = 0;
            Monitor.Enter(m_DataLock);
            if (m_Data.m_ByPassFilter)
                sBypass = 1;
            short ToSend = m_Number;
            short noOfFilters = m_Data.m_NumberFiltersUsed;
            Monitor.Exit(m_DataLock);
            byte[] aDummyVerify = new byte[27];
            aDummyVerify[0] = (byte)(ToSend - 1);
            aDummyVerify[1] = sBypass;
            aDummyVerify[2] = (byte)noOfFilters;
            int j = 3;
            for (int i = 1; i <= COBRINORanges.MAX_FILTERS; i++)
            {
                // An empty slot contributes the default FilterData values, so later filters keep
                // their offsets.
                FilterData pData = new FilterData();
                if (m_pFilterEQ[i - 1] != null)
                {
                    m_pFilterEQ[i - 1].GetData(ref pData);
                }
                Monitor.Enter(m_DataLock);
                aDummyVerify[j++] = (byte)(pData.m_Type);
                if (pData.m_Bypass)
                {
                    aDummyVerify[j++] = 1;
                }
                else
                {
                    aDummyVerify[j++] = 0;
                }
                aDummyVerify[j++] = (byte)(pData.m_Filter1);
                aDummyVerify[j++] = (byte)(pData.m_Filter2);
                aDummyVerify[j++] = (byte)(pData.m_Filter3);
                aDummyVerify[j++] = (byte)(pData.m_Filter4);
                Monitor.Exit(m_DataLock);
            }
            bool retVal = true;
            if (m_MsgObj != null)
            {
                m_MsgObj.SendMessage(DN9340Message.SetAllFilters, (short)(m_Number - 1), aDummyVerify, false, true);
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Raises the filter count by one, selects the new filter and sends the full block; with 2
        /// in use the count and ActiveFilterNumber become 3. At MAX_FILTERS nothing happens and it
        /// returns false; otherwise it returns SetFilterMsg's result.
        /// </summary>
        public bool AddFilterEQ()
        {
            bool retVal = false;
            if (m_Data.m_NumberFiltersUsed < COBRINORanges.MAX_FILTERS)
            {
                Monitor.Enter(m_DataLock);
                m_Data.m_NumberFiltersUsed++;
                Monitor.Exit(m_DataLock);
                m_ActiveFilterNumber = m_Data.m_NumberFiltersUsed;

                retVal = SetFilterMsg();
                DirtyFlag.g_bIsDirty = true;
            }
            return retVal;
        }
        /// <summary>
        /// Same shifting scheme as RemoveParametric for the one-based Index, but the unit learns of
        /// it through a full SetFilterMsg rather than a remove message. With 3 filters and Index 1,
        /// slots 1 and 2 are copied into 0 and 1, slot 2 is reset, the count becomes 2, filter 1
        /// stays selected and the block is sent. With none in use it changes nothing and returns
        /// true.
        /// </summary>
        public bool RemoveFilterEQ(short Index)
        {
            bool retVal = true;
            short noOfFilters = (short)(m_Data.m_NumberFiltersUsed - 1);
            Monitor.Enter(m_DataLock);
            if (m_Data.m_NumberFiltersUsed > 0)
            {
                // A single filter needs no shift; its slot is just reset.
                if (m_Data.m_NumberFiltersUsed > 1)
                {
                    for (short j = (short)(Index - 1); j < noOfFilters; j++)
                    {
                        if (m_pFilterEQ[j + 1] != null)
                        {
                            m_pFilterEQ[j + 1].Clone(m_pFilterEQ[j]);
                        }
                    }
                }
                if (m_pFilterEQ[m_Data.m_NumberFiltersUsed - 1] != null)
                {
                    m_pFilterEQ[m_Data.m_NumberFiltersUsed - 1].Reset();
                }
                if (m_Data.m_NumberFiltersUsed > 0)
                {
                    m_Data.m_NumberFiltersUsed--;
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
                // Keeps Index selected when it is still below the new count, otherwise selects the
                // new last filter.
                if (Index < m_Data.m_NumberFiltersUsed)
                {
                    m_ActiveFilterNumber = Index;
                }
                else
                {
                    m_ActiveFilterNumber = m_Data.m_NumberFiltersUsed;
                }
                retVal = SetFilterMsg();
            }
            else
            {
                Monitor.Exit(m_DataLock);
            }
            return retVal;
        }
        public DN9340_GraphicEQ_Type DynamicType
        {
            get
            {
                Monitor.Enter(m_DataLock);
                DN9340_GraphicEQ_Type Val = m_Data.m_DynamicType;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Sent as SetDynamicType, only on a change.
                if (value != m_Data.m_DynamicType)
                {
                    m_Data.m_DynamicType = value;
                    byte[] aDummyVerify = new byte[2];
                    aDummyVerify[0] = (byte)(m_Number - 1);
                    aDummyVerify[1] = (byte)m_Data.m_DynamicType;

                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetDynamicType, (short)(m_Number - 1), aDummyVerify, false, true);
                    }
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }

        /// <summary>
        /// Resends the current names and waits for the acknowledge; returns false when offline or
        /// when the special timeout passes.
        /// </summary>
        public bool SetNamesText()
        {
            return SetNames(false, true);
        }

        /// <summary>
        /// Requests the channel text from the unit and returns without waiting for any reply; it
        /// also raises DirtyFlag.
        /// </summary>
        public void GetNamesText()
        {
            Monitor.Enter(m_DataLock);
            byte[] aDummyVerify = new byte[1];
            aDummyVerify[0] = (byte)(m_Number - 1);
            Monitor.Exit(m_DataLock);

            if (m_MsgObj != null)
            {
                m_MsgObj.SendMessage(DN9340Message.GetChannelText, (short)(m_Number - 1), aDummyVerify, true, true);
            }
            DirtyFlag.g_bIsDirty = true;
        }

        /// <summary>
        /// Updates Channel Text from a Message from the DSP
        /// </summary>
        public void UpdateChannelText(DN9340Message FuncCode, byte[] pbtMessage)
        {
            try
            {
                Monitor.Enter(m_ChannelUpdateObj);
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                if (pbtMessage != null)
                {
                    // Bytes 10 to 20 carry the long name and bytes 22 onward the short name, the
                    // same positions SetNames fills, and trailing spaces from that padding are
                    // trimmed.
                    for (int Index = 10; Index < 21; Index++)
                    {
                        // Each byte becomes one char directly, so values above 127 map to the
                        // matching Unicode code points rather than to '?'.
                        str.Append((char)pbtMessage[Index]);
                    }
                }
                m_LongName = str.ToString().TrimEnd(' ');

                byte[] tempCharArray = new byte[COBRINOConstants.CHANNEL_SHORTNAME_LENGTH];
                for (int Index = 0; Index < tempCharArray.Length; Index++)
                {
                    tempCharArray[Index] = pbtMessage[Index + 22];
                }

                System.Text.Encoding ae = System.Text.Encoding.ASCII;
                // ASCII decoding turns bytes above 127 into '?', unlike the long-name loop.
                m_ShortName = ae.GetString(tempCharArray).TrimEnd(' ');
                // The lock is released before raising the event, so handlers never run under
                // m_ChannelUpdateObj.
                Monitor.Exit(m_ChannelUpdateObj);
                if (OnNamesChanged != null)
                {
                    if (OnNamesChanged != null)
                    {
                        OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
                    }
                    m_hWaitReplyEventGetChanTxt.Set();
                    DirtyFlag.g_bIsDirty = true;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // IsEntered is true only for the thread holding the lock, so this releases it only
                // when an exception skipped the Exit above.
                if (Monitor.IsEntered(m_ChannelUpdateObj))
                {
                    Monitor.Exit(m_ChannelUpdateObj);
                }
            }
        }
        /// <summary>
        /// Returns false at once when the messaging object reports Offline; otherwise blocks for up
        /// to dwTimeout milliseconds and returns true only if the event was signalled. m_MsgObj
        /// must not be null here.
        /// </summary>
        private bool WaitForAck(AutoResetEvent hAckToWaitFor, int dwTimeout)
        {
            eDeviceStatus DeviceStatus;
            bool res = false;
            DeviceStatus = m_MsgObj.Status;
            if (DeviceStatus != eDeviceStatus.Offline)
            {
                if (hAckToWaitFor != null)
                {
                    res = (hAckToWaitFor.WaitOne((dwTimeout), false));
                }
            }
            return res;
        }
        /// <summary>
        /// Sends the current names with 2 in place of the channel index and waits for the
        /// acknowledge; failures are swallowed.
        /// </summary>
        public void Deactivate()
        {
            try
            {
                SetNames(true, true);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets both names without length checks, without sending and without raising
        /// OnNamesChanged; FireNamesChanged and SetNamesText do those separately.
        /// </summary>
        public void InitialiseNames(string LongName, string ShortName)
        {
            m_LongName = LongName;
            m_ShortName = ShortName;
            DirtyFlag.g_bIsDirty = true;
        }
        public short ActiveDynamicNumber
        {
            get
            {
                return this.m_ActiveDynamicNumber;
            }
            set
            {
                // A value equal to the current one or outside MIN_DYNAMICS to MAX_DYNAMICS is
                // ignored; nothing is sent and DirtyFlag is left alone.
                if ((value != m_ActiveDynamicNumber) &&
                    (value >= COBRINORanges.MIN_DYNAMICS) && (value <= COBRINORanges.MAX_DYNAMICS))
                {
                    this.m_ActiveDynamicNumber = value;
                }
            }
        }
        public short ActiveParametricNumber
        {
            get
            {
                return this.m_ActiveParametricNumber;
            }
            set
            {
                // Same rule with the parametric limits; the add and remove methods write the field
                // directly, including 0.
                if ((value != m_ActiveParametricNumber) &&
                    (value >= COBRINORanges.MIN_PARAMETRICS) && (value <= COBRINORanges.MAX_PARAMETRICS))
                {
                    this.m_ActiveParametricNumber = value;
                }
            }
        }
        public short ActiveFilterNumber
        {
            get
            {
                return this.m_ActiveFilterNumber;
            }
            set
            {
                // Same rule with the filter limits.
                if ((value != m_ActiveFilterNumber) &&
                    (value >= COBRINORanges.MIN_FILTERS) && (value <= COBRINORanges.MAX_FILTERS))
                {
                    this.m_ActiveFilterNumber = value;
                }
            }
        }
        /// <summary>
        /// Selects the first dynamic, the first filter and parametric when any are in use (0
        /// otherwise), and MAX_GRAPHICS as the graphic number. The stream loaders apply the same
        /// rule but leave the graphic selection alone.
        /// </summary>
        public void ResetActiveFilterNumbers()
        {
            m_ActiveDynamicNumber = 1;
            if (m_Data.m_NumberFiltersUsed > 0)
            {
                m_ActiveFilterNumber = 1;
            }
            else
            {
                m_ActiveFilterNumber = 0;
            }
            if (m_Data.m_NumberParametricsUsed > 0)
            {
                m_ActiveParametricNumber = 1;
            }
            else
            {
                m_ActiveParametricNumber = 0;
            }
            m_ActiveGraphicNumber = COBRINORanges.MAX_GRAPHICS;
        }

        public short ActiveGraphicNumber
        {
            get
            {
                return this.m_ActiveGraphicNumber;
            }
            set
            {
                // Same rule with the graphic limits.
                if ((value != m_ActiveGraphicNumber) &&
                    (value >= COBRINORanges.MIN_GRAPHICS) && (value <= COBRINORanges.MAX_GRAPHICS))
                {
                    this.m_ActiveGraphicNumber = value;
                }
            }
        }
        public bool Mute
        {
            get
            {
                Monitor.Enter(m_DataLock);
                bool Val = m_Data.m_Mute;
                Monitor.Exit(m_DataLock);
                return Val;
            }
            set
            {
                // Muting sends a device gain of 0 and unmuting resends the stored gain, for
                // example 401 for 0.0, so the gain survives a mute; the event follows the send.
                if (value != m_Data.m_Mute)
                {
                    Monitor.Enter(m_DataLock);
                    m_Data.m_Mute = value;
                    Monitor.Exit(m_DataLock);
                    short sVal = 0;
                    if (m_Data.m_Mute)
                    {
                        sVal = 0;
                    }
                    else
                    {
                        sVal = (short)(m_Data.m_Gain * 10.0f + 401.05);
                    }
                    SetGain(sVal);
                    //Notify changed
                    if (OnMuteChanged != null)
                    {
                        OnMuteChanged(m_Number, value);
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Stores marker Val for a one-based Index from 1 to 8 and ignores other indexes; it takes
        /// no lock and sends nothing, so the marker reaches the unit only through SetChannel.
        /// </summary>
        public void put_MarkerFrequency(short Index, byte Val)
        {
            if ((Index >= 1) && (Index <= 8))
            {
                m_Data.m_MarkerFrequency[Index - 1] = Val;
                DirtyFlag.g_bIsDirty = true;
            }
        }

        public CDN9340 Unit
        {
            get
            {
                CDN9340 TempVal = null;
                if (m_pUnit != null)
                {
                    TempVal = m_pUnit;
                }
                return TempVal;
            }
            set
            {
                // Replacing an existing unit happens under m_DataLock; when no unit is held yet
                // the lock is not taken.
                if (m_pUnit != null)
                {
                    Monitor.Enter(m_DataLock);
                    m_pUnit = value;
                    Monitor.Exit(m_DataLock);
                }
                else
                {
                    m_pUnit = value;
                }
            }
        }


        /// <summary>
        /// Releases a SetNames wait; FuncCode is not used.
        /// </summary>
        private void m_MsgObj_OnSetChannelTextAck(DN9340Message FuncCode)
        {
            m_hWaitReplyEventSetChanTxt.Set();
        }

        /// <summary>
        /// Releases the RemoveParametric wait.
        /// </summary>
        private void m_MsgObj_OnRemoveParametricAck(DN9340Message FuncCode)
        {
            m_hWaitReplyEventRemovePara.Set();
        }

        /// <summary>
        /// Packs the entire channel into one 211-byte SetChannel message: channel index, gain and
        /// delay, markers, the graphic block, parametrics from offset 101, dynamics from 153,
        /// filters from 179, then counts, display modes and bypass flags. Offsets are fixed, so an
        /// empty section slot leaves its bytes at 0 instead of moving later fields. A send that
        /// throws is reported to CKT_ErrorObject rather than passed to the caller.
        /// </summary>
        private void SetChannel()
        {
            byte[] aMessage = new byte[211];
            aMessage[0] = (byte)(this.m_Number - 1);
            short sTemp = 0;
            // A muted channel sends device gain 0, as SetGain does during mute; otherwise gain ×
            // 10 + 401.05, so 0.0 gives 401.
            if (m_Data.m_Mute)
            {
                sTemp = 0;
            }
            else
            {
                sTemp = (short)(m_Data.m_Gain * 10.0f + 401.05);
            }
            aMessage[1] = CKT_Byte.HIBYTE(sTemp);
            aMessage[2] = CKT_Byte.LOBYTE(sTemp);

            // Delay uses the same conversion as the Delay setter, so 1.0 gives 48.
            short sTemp1 = (short)(m_Data.m_Delay / .020833333333333332 + .05);
            aMessage[3] = CKT_Byte.HIBYTE(sTemp1);
            aMessage[4] = CKT_Byte.LOBYTE(sTemp1);

            // Markers 0 to 4 fill bytes 5 to 9 and markers 5 to 7 fill 11 to 13; byte 10 and bytes
            // 14 to 32 stay 0.
            aMessage[5] = this.m_Data.m_MarkerFrequency[0];
            aMessage[6] = this.m_Data.m_MarkerFrequency[1];
            aMessage[7] = this.m_Data.m_MarkerFrequency[2];
            aMessage[8] = this.m_Data.m_MarkerFrequency[3];
            aMessage[9] = this.m_Data.m_MarkerFrequency[4];

            //Spare
            aMessage[11] = this.m_Data.m_MarkerFrequency[5];
            aMessage[12] = this.m_Data.m_MarkerFrequency[6];
            aMessage[13] = this.m_Data.m_MarkerFrequency[7];

            // If the graphic section is gone, a fresh GraphicData is encoded instead.
            GraphicData GrpEQData = new GraphicData(COBRINORanges.MAX_GRAPHICS);
            if (m_pGraphicEQ != null)
            {
                this.m_pGraphicEQ.GetData(ref GrpEQData);
            }
            byte sTmp = 0;
            if (GrpEQData.m_Bypass)
            {
                sTmp = 1;
            }
            // Graphic block: bypass at 33, levels from 34, inactive flags from 65, then type, Q,
            // display and the two auto flags at 96 to 100; the level and flag ranges leave room
            // for 31 bands each.
            aMessage[33] = sTmp;

            for (int Index = 0; Index < COBRINORanges.MAX_GRAPHICS; Index++)
            {
                // Level is (level + 12) × 10 truncated: 0.0 gives 120, -12.0 gives 0 and 3.5 gives
                // 155.
                aMessage[34 + Index] = (byte)((GrpEQData.m_Level[Index] + 12.0) * 10.0);

            }

            sTmp = 0;
            for (int Index = 0; Index < COBRINORanges.MAX_GRAPHICS; Index++)
            {
                // The byte is inverted: 0 for an active band, 1 for an inactive one.
                if (GrpEQData.m_Active[Index] == true)
                {
                    sTmp = 0;
                }
                else
                {
                    sTmp = 1;
                }
                aMessage[65 + Index] = sTmp;
            }

            aMessage[96] = (byte)GrpEQData.m_Type;
            // Q is sent as Q × 10 - 4, so 1.0 gives 6.
            aMessage[97] = (byte)(GrpEQData.m_Q * 10 - 4);
            aMessage[98] = (byte)GrpEQData.m_Display;

            aMessage[99] = Convert.ToByte(GrpEQData.m_AutoGainActive);
            aMessage[100] = Convert.ToByte(GrpEQData.m_AutoEQActive);

            //Parametric EQ's		
            int j = 0;
            // Each parametric takes 4 bytes from offset 101: ConvertFrequencyToValue of the
            // frequency, level as (level + 12.005) × 10, Q as (Q - .3999) × 10, and the out flag.
            // Level 3.0 gives 150 and Q 1.0 gives 6.
            ParametricData cData;
            for (short Index = 0; Index < COBRINORanges.MAX_PARAMETRICS; Index++)
            {
                cData = new ParametricData();
                CDN9340ParametricEQ pParametricEQ = null;

                pParametricEQ = m_pParametricEQ[Index];
                if (pParametricEQ != null)
                {
                    pParametricEQ.GetData(ref cData);
                }
                if (pParametricEQ != null)
                {
                    aMessage[101 + j] = (byte)ConvertFrequencyToValue(cData.m_Frequency);
                    aMessage[102 + j] = (byte)((cData.m_Level + 12.005) * 10);
                    aMessage[103 + j] = (byte)((cData.m_Q - .3999) * 10);
                    if (cData.m_Out)
                        aMessage[104 + j] = 1;
                    else
                        aMessage[104 + j] = 0;
                }
                // The offset advances even for an empty slot, so every parametric keeps its place.
                j = j + 4;
            }
            // After the parametric bytes, which end at 148, come type, display, parametrics used
            // and a zero byte.
            aMessage[149] = (byte)m_Data.m_ParametricType;
            aMessage[150] = (byte)m_Data.m_ParametricDisplay;
            aMessage[151] = (byte)m_Data.m_NumberParametricsUsed;
            aMessage[152] = 0;
            //Dynamic EQ's
            short b = 0;
            // Each dynamic takes 12 bytes from offset 153: low and high thresholds as two-byte
            // values, frequency, low and high level, Q, release, attack, bypass and a zero byte.
            DynamicData fData;
            for (short Index = 0; Index < COBRINORanges.MAX_DYNAMICS; Index++)
            {
                CDN9340DynamicEQ pDynamicEQ = null;
                fData = new DynamicData();

                pDynamicEQ = m_pDynamicEQ[Index];
                if (pDynamicEQ != null)
                {
                    pDynamicEQ.GetData(ref fData);
                    // Thresholds are (threshold + 20.05) × 10 truncated: -10.0 gives 100 and 0.0
                    // gives 200.
                    short sHiTmp = (short)((fData.m_HiThreshold + 20.05) * 10.0);
                    short sLoTmp = (short)((fData.m_LoThreshold + 20.05) * 10.0);

                    aMessage[153 + b] = CKT_Byte.HIBYTE(sLoTmp);
                    aMessage[154 + b] = CKT_Byte.LOBYTE(sLoTmp);
                    aMessage[155 + b] = CKT_Byte.HIBYTE(sHiTmp);
                    aMessage[156 + b] = CKT_Byte.LOBYTE(sHiTmp);

                    aMessage[157 + b] = (byte)ConvertFrequencyToValue(fData.m_Frequency);
                    byte lo = (byte)((fData.m_LoLevel + 12.05) * 10);
                    byte hi = (byte)((fData.m_HiLevel + 12.05) * 10);
                    aMessage[158 + b] = lo;
                    aMessage[159 + b] = hi;

                    // Q up to 20 is sent as (Q - .395) × 10, so 2.0 gives 16; above 20 the value
                    // is cast directly, so 30 gives 30.
                    if (fData.m_Q <= 20.0)
                    {
                        aMessage[160 + b] = (byte)((fData.m_Q - .395) * 10.0);
                    }
                    else
                    {
                        aMessage[160 + b] = (byte)fData.m_Q;
                    }

                    byte release = 0;
                    // Release is divided by 10 and reduced by one: 100 gives 9.
                    release = (byte)(fData.m_Release / 10 - 1);
                    aMessage[161 + b] = release;

                    byte attack = 0;
                    // Attacks below 1.0 become ((attack + .005) × 1000 - 40) / 20, so 0.1 gives 3;
                    // from 1.0 up the value is attack + 47, so 2.0 gives 49.
                    if (fData.m_Attack < 1.0)
                    {
                        attack = (byte)((((fData.m_Attack + .005) * 1000) - 40) / 20);
                    }
                    else
                    {
                        attack = (byte)(fData.m_Attack + 47.0);
                    }
                    aMessage[162 + b] = attack;
                    if (fData.m_Bypass)
                        aMessage[163 + b] = 1;
                    else
                        aMessage[163 + b] = 0;
                }

                aMessage[164 + b] = 0;
                // Both dynamics together end at byte 176; dynamic type and display follow at 177
                // and 178.
                b += 12;
            }

            aMessage[177] = (byte)m_Data.m_DynamicType;
            aMessage[178] = (byte)m_Data.m_DynamicDisplay;
            //Filters
            short k = 0;
            // Each filter takes 6 bytes from 179 in the same order as SetFilterMsg, ending at 202.
            for (short Index = 0; Index < COBRINORanges.MAX_FILTERS; Index++)
            {
                CDN9340FilterEQ pFilterEQ = null;
                FilterData hData = new FilterData();
                pFilterEQ = m_pFilterEQ[Index];
                if (pFilterEQ != null)
                {
                    pFilterEQ.GetData(ref hData);
                    aMessage[179 + k] = (byte)hData.m_Type;
                    if (hData.m_Bypass)
                        aMessage[180 + k] = 1;
                    else
                        aMessage[180 + k] = 0;
                    aMessage[181 + k] = (byte)hData.m_Filter1;
                    aMessage[182 + k] = (byte)hData.m_Filter2;
                    aMessage[183 + k] = (byte)hData.m_Filter3;
                    aMessage[184 + k] = (byte)hData.m_Filter4;
                }
                k += 6;
            }
            aMessage[203] = (byte)m_Data.m_NumberFiltersUsed;
            aMessage[204] = (byte)m_Data.m_FilterDisplay;
            aMessage[205] = Convert.ToByte(m_Data.m_ByPassParametric);
            aMessage[206] = Convert.ToByte(m_Data.m_ByPassDynamic);
            aMessage[207] = Convert.ToByte(m_Data.m_ByPassFilter);
            aMessage[208] = Convert.ToByte(m_Data.m_ByPassChannel);
            // Last comes the graphic auto-gain level as (level + 12.05) × 10, so 0.0 gives 120,
            // then a zero byte at 210.
            aMessage[209] = (byte)((GrpEQData.m_AutoGainLevel + 12.05) * 10);
            aMessage[210] = 0;
            try
            {
                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetChannel, (short)(m_Number - 1), aMessage, true, true);
                }
            }
            catch (Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Set Channel");
            }
        }
        public bool SavingToFile
        {
            set
            {
                m_SavingToFile = value;
            }
        }


        #region IPersistFile Members

        /// <summary>
        /// Both members in this region are empty; GetSizeMax takes pcbSize by value and GetClassID
        /// leaves pClassID as the caller passed it.
        /// </summary>
        public void GetSizeMax(long pcbSize)
        {
        }
        public void GetClassID(ref Guid pClassID)
        {
        }

        #endregion

        #region IPersistStream Members
        /// <summary>
        /// Restores the channel from a stream written by Save: version byte, data block, 21-byte
        /// long name, 4-byte short name, then every filter, parametric, dynamic and graphic section
        /// in that order. The whole read runs under m_DataLock, with events raised while it is
        /// held; an exception is logged through CKT_ErrorObject, whatever was read before it stays
        /// in place, and the lock is released in finally. Nothing is sent to the unit.
        /// </summary>
        void IPersistStream.Load(UCOMIStream pstm)
        {
            Monitor.Enter(m_DataLock);
            try
            {
                // A zero pointer for the count means no read count comes back; each Read is taken
                // to fill its buffer.
                IntPtr cbRead = new IntPtr(0);
                byte[] Buffer = new byte[1];
                pstm.Read(Buffer, Buffer.Length, cbRead);
                // Versions 2 and 1 share the CHANNEL_DATA_SIZE layout and only version 2 raises
                // OnMuteChanged; any other byte, including 0, takes the CHANNEL_VERSION_0_m_Data
                // length.
                if (Buffer[0] == FILE_VERSION)
                {
                    int i = 0;
                    byte[] aByte = new byte[CHANNEL_DATA_SIZE];
                    pstm.Read(aByte, aByte.Length, cbRead);
                    m_Data.Load(ref i, aByte);
                    if (OnMuteChanged != null)
                    {
                        OnMuteChanged(m_Number, m_Data.m_Mute);
                    }
                }
                else if (Buffer[0] == 1)
                {
                    int i = 0;
                    byte[] aByte = new byte[CHANNEL_DATA_SIZE];
                    pstm.Read(aByte, aByte.Length, cbRead);
                    m_Data.Load(ref i, aByte);
                }
                else
                {
                    int i = 0;
                    byte[] aByte = new byte[COBRINOConstants.CHANNEL_VERSION_0_m_Data];
                    pstm.Read(aByte, aByte.Length, cbRead);
                    m_Data.Load(ref i, aByte);
                }


                int j = 0;
                // 21 bytes as written by Save; the first CHANNEL_LONGNAME_LENGTH are decoded, zero
                // bytes dropped and trailing spaces trimmed, so a saved Vox padded with spaces
                // comes back as Vox.
                byte[] byArray = new byte[21];
                pstm.Read(byArray, byArray.Length, cbRead);

                System.Text.StringBuilder md = new System.Text.StringBuilder();
                byte bval;
                for (int i = 0; i < COBRINOConstants.CHANNEL_LONGNAME_LENGTH; i++)
                {
                    bval = byArray[j++];
                    if (bval != 0)
                    {
                        md.Append((char)bval);
                    }
                }
                string temporaryLongName = md.ToString().TrimEnd(' ');
                // A name equal to the default, or any name once m_LongNameInit is set, is ignored,
                // so a later Load into the same channel keeps the first loaded name.
                if (temporaryLongName != COBRINOConstants.DEFAULT_LONG_NAME && !m_LongNameInit)
                {
                    m_LongName = temporaryLongName;
                    m_LongNameInit = true;
                    if (!m_SavingToFile)
                    {
                        if (OnNamesChanged != null)
                        {
                            OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
                        }
                    }
                }
                byArray = null;
                j = 0;
                // The 4-byte short name is decoded the same way.
                byArray = new byte[4];
                pstm.Read(byArray, byArray.Length, cbRead);

                md = new System.Text.StringBuilder();

                //Remove last Hex '00' byte
                for (int i = 0; i < COBRINOConstants.CHANNEL_SHORTNAME_LENGTH; i++)
                {
                    bval = byArray[j++];
                    if (bval != 0)
                    {
                        md.Append((char)bval);
                    }
                }
                string temporaryShortName = md.ToString().TrimEnd(' ');
                // Adoption follows the same once-only rule as the long name, tracked by
                // m_ShortNameInit.
                if ((md.ToString() != COBRINOConstants.DEFAULT_SHORT_NAME) && !(m_ShortNameInit))
                {
                    m_ShortName = temporaryShortName;
                    m_ShortNameInit = true;
                    if (OnNamesChanged != null && !m_SavingToFile)
                    {
                        OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
                    }
                }
                // Selections are reset from the loaded counts, the same rule as
                // ResetActiveFilterNumbers without the graphic.
                m_ActiveDynamicNumber = 1;
                if (m_Data.m_NumberFiltersUsed > 0)
                {
                    m_ActiveFilterNumber = 1;
                }
                else
                {
                    m_ActiveFilterNumber = 0;
                }
                if (m_Data.m_NumberParametricsUsed > 0)
                {
                    m_ActiveParametricNumber = 1;
                }
                else
                {
                    m_ActiveParametricNumber = 0;
                }

                IPersistStream ipePersist;
                short n;
                // Sections read their own bytes in the order Save writes them, so both orders must
                // stay the same for files to load.
                for (n = 0; n < COBRINORanges.MAX_FILTERS; n++)
                {
                    if (m_pFilterEQ[n] != null)
                    {
                        ipePersist = m_pFilterEQ[n];
                        ipePersist.Load(pstm);
                    }
                }

                for (n = 0; n < COBRINORanges.MAX_PARAMETRICS; n++)
                {
                    if (m_pParametricEQ[n] != null)
                    {
                        ipePersist = m_pParametricEQ[n];
                        ipePersist.Load(pstm);
                    }
                }

                for (n = 0; n < COBRINORanges.MAX_DYNAMICS; n++)
                {
                    if (m_pDynamicEQ[n] != null)
                    {
                        ipePersist = m_pDynamicEQ[n];
                        ipePersist.Load(pstm);
                    }
                }

                if (m_pGraphicEQ != null)
                {
                    ipePersist = m_pGraphicEQ;
                    ipePersist.Load(pstm);
                }
            }
            catch (System.Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Loading Helix EQ Channel");
            }
            finally
            {
                Monitor.Exit(m_DataLock);
            }
        }
        /// <summary>
        /// Re-raises OnNamesChanged with the current names.
        /// </summary>
        public void FireNamesChanged()
        {
            if (OnNamesChanged != null)
            {
                OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
            }
        }
        /// <summary>
        /// Reads the older stream layout: a version byte (1 selects LoadVersion1, anything else
        /// LoadVersion0), the data block, then for each name 4 discarded bytes and a run ended by
        /// two zero bytes, then the sections through their own LoadCOMData in the same order as
        /// Load. Like Load it holds m_DataLock throughout and logs any exception.
        /// </summary>
        public void LoadCOMData(UCOMIStream pstm)
        {
            Monitor.Enter(m_DataLock);
            try
            {
                IntPtr cbRead = new IntPtr(0);
                byte[] Buffer = new byte[1];
                pstm.Read(Buffer, Buffer.Length, cbRead);
                if (Buffer[0] == 1)
                {
                    int i = 0;
                    byte[] aByte = new byte[COBRINOConstants.CHANNEL_VERSION_1_m_Data];
                    pstm.Read(aByte, aByte.Length, cbRead);
                    m_Data.LoadVersion1(ref i, aByte);
                }
                else
                {
                    int i = 0;
                    byte[] aByte = new byte[COBRINOConstants.CHANNEL_VERSION_0_m_Data];
                    pstm.Read(aByte, aByte.Length, cbRead);
                    m_Data.LoadVersion0(ref i, aByte);
                }
                m_ActiveDynamicNumber = 1;
                if (m_Data.m_NumberFiltersUsed > 0)
                {
                    m_ActiveFilterNumber = 1;
                }
                else
                {
                    m_ActiveFilterNumber = 0;
                }
                if (m_Data.m_NumberParametricsUsed > 0)
                {
                    m_ActiveParametricNumber = 1;
                }
                else
                {
                    m_ActiveParametricNumber = 0;
                }
                // These 4 bytes are read and not used.
                byte[] aByte2 = new byte[4];
                pstm.Read(aByte2, aByte2.Length, cbRead);
                byte[] aByte3 = new byte[1];
                byte bVal = 0;
                m_LongName = "";
                pstm.Read(aByte3, aByte3.Length, cbRead);
                // Characters are collected until two zero bytes in a row; a non-zero byte resets
                // the count, so A, 0, B, 0, 0 reads as AB. The loop reads one more byte after the
                // second zero before it stops.
                short NullsFound = 0;

                //If How many times does the long name terminated?
                while (2 != NullsFound)
                {
                    if (bVal == aByte3[0])
                    {
                        NullsFound++;
                    }
                    else
                    {
                        m_LongName = m_LongName + Convert.ToChar(aByte3[0]);
                        NullsFound = 0;
                    }
                    pstm.Read(aByte3, aByte3.Length, cbRead);
                }
                // This raise still carries the previous short name, which is replaced below.
                if (!m_SavingToFile)
                {
                    if (OnNamesChanged != null)
                    {
                        OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
                    }
                }
                aByte2 = new byte[4];
                pstm.Read(aByte2, aByte2.Length, cbRead);
                aByte3 = new byte[1];
                m_ShortName = "";
                pstm.Read(aByte3, aByte3.Length, cbRead);
                NullsFound = 0;
                // Same scan for the short name, except that bytes below 32 are skipped without
                // being appended.
                while (2 != NullsFound)
                {
                    if (bVal == aByte3[0])
                    {
                        NullsFound++;
                    }
                    else if (aByte3[0] < 32)
                    {
                        NullsFound = 0;
                    }
                    else
                    {
                        m_ShortName = m_ShortName + Convert.ToChar(aByte3[0]);
                        NullsFound = 0;
                    }
                    pstm.Read(aByte3, aByte3.Length, cbRead);
                }

                if (!m_SavingToFile)
                {
                    if (OnNamesChanged != null)
                    {
                        OnNamesChanged(m_MsgObj.Address, m_Number, m_ShortName, m_LongName);
                    }
                }

                for (short l = 0; l < COBRINORanges.MAX_FILTERS; l++)
                {
                    if (m_pFilterEQ[l] != null)
                    {
                        m_pFilterEQ[l].LoadCOMData(pstm);
                    }
                }

                for (int l = 0; l < COBRINORanges.MAX_PARAMETRICS; l++)
                {
                    if (m_pParametricEQ[l] != null)
                    {
                        m_pParametricEQ[l].LoadCOMData(pstm);
                    }
                }

                for (int j = 0; j < COBRINORanges.MAX_DYNAMICS; j++)
                {
                    if (m_pDynamicEQ[j] != null)
                    {
                        m_pDynamicEQ[j].LoadCOMData(pstm);
                    }
                }

                if (m_pGraphicEQ != null)
                {
                    m_pGraphicEQ.LoadCOMData(pstm);
                }
            }
            catch (System.Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Loading Helix EQ Channel");
            }
            finally
            {
                Monitor.Exit(m_DataLock);
            }
        }
        /// <summary>
        /// Always reports 0 to COM callers; the public IsDirty property reads DirtyFlag.
        /// </summary>
        int IPersistStream.IsDirty()
        {
            return (0);
        }

        /// <summary>
        /// Writes the layout Load reads: one version byte, the CHANNEL_DATA_SIZE data block, 21
        /// bytes of long name, 4 bytes of short name, then each section's own Save in filter,
        /// parametric, dynamic, graphic order. It runs under m_DataLock and logs rather than
        /// rethrows any failure, which can leave a partly written stream.
        /// </summary>
        void IPersistStream.Save(UCOMIStream pstm, int fClearDirty)
        {
            Monitor.Enter(m_DataLock);
            try
            {
                IntPtr cbRead = new IntPtr(0);
                byte[] Buffer = new byte[1];
                Buffer[0] = FILE_VERSION;
                // Marshal.SizeOf of a byte is 1, so exactly the version byte is written.
                int size = Marshal.SizeOf(FILE_VERSION);
                pstm.Write(Buffer, size, cbRead);

                byte[] aByte = new byte[CHANNEL_DATA_SIZE];
                int i = 0;
                m_Data.Save(ref i, aByte);
                pstm.Write(aByte, aByte.Length, cbRead);


                int j = 0;
                // The first CHANNEL_LONGNAME_LENGTH bytes hold the name padded with spaces and
                // longer names are cut; any bytes past that stay 0. Each char is cast to byte,
                // keeping only its low 8 bits.
                byte[] byArray = new byte[21];
                int nLen = m_LongName.Length;

                for (int i1 = 0; i1 < COBRINOConstants.CHANNEL_LONGNAME_LENGTH; i1++)
                {
                    if (i1 < nLen)
                    {
                        byArray[j++] = (byte)m_LongName[i1];
                    }
                    else
                    {
                        byArray[j++] = 32;
                    }
                }
                j++;
                pstm.Write(byArray, byArray.Length, cbRead);
                j = 0;
                // Short name field of 4 bytes, filled the same way up to CHANNEL_SHORTNAME_LENGTH.
                byArray = new byte[4];
                nLen = m_ShortName.Length;
                for (int i2 = 0; i2 < COBRINOConstants.CHANNEL_SHORTNAME_LENGTH; i2++)
                {
                    if (i2 < nLen)
                    {
                        byArray[j++] = (byte)m_ShortName[i2];
                    }
                    else
                    {
                        byArray[j++] = 32;
                    }
                }
                j++;
                pstm.Write(byArray, byArray.Length, cbRead);

                IPersistStream ipePersist = null;
                // fClearDirty is passed as 1 to every section.
                for (short l = 0; l < COBRINORanges.MAX_FILTERS; l++)
                {
                    if (m_pFilterEQ[l] != null)
                    {
                        ipePersist = m_pFilterEQ[l];
                        ipePersist.Save(pstm, 1);
                    }
                }

                for (int n = 0; n < COBRINORanges.MAX_PARAMETRICS; n++)
                {
                    if (m_pParametricEQ[n] != null)
                    {
                        ipePersist = m_pParametricEQ[n];
                        ipePersist.Save(pstm, 1);
                    }
                }

                for (int k = 0; k < COBRINORanges.MAX_DYNAMICS; k++)
                {
                    if (m_pDynamicEQ[k] != null)
                    {
                        ipePersist = m_pDynamicEQ[k];
                        ipePersist.Save(pstm, 1);
                    }
                }
                if (m_pGraphicEQ != null)
                {
                    ipePersist = m_pGraphicEQ;
                    ipePersist.Save(pstm, 1);
                }
            }
            catch (System.Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Saving Helix EQ Channel");
            }
            finally
            {
                Monitor.Exit(m_DataLock);
            }
        }
        #endregion
        public bool LinkedState
        {
            get { return m_bLinkedState; }
            // Stores the value and raises OnLinkedChanged on every assignment; nothing is sent and
            // DirtyFlag is not raised.
            set
            {
                m_bLinkedState = value;
                if (OnLinkedChanged != null)
                {
                    OnLinkedChanged(m_MsgObj.Address, m_Number, value);
                }
            }
        }
    }
}
