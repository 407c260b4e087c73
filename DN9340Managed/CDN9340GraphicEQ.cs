/*
 * Holds the state of one channel's graphic equaliser (31 bands, per the constructor's comment) and
 * mirrors changes to the unit. Most setters follow one path: update the GraphicData block, encode
 * the value into a small byte packet, send it through the messaging object with the zero-based
 * channel (Number minus one), raise the matching event and set DirtyFlag.g_bIsDirty. While
 * MultiMasterChange holds certain bits, the level, type/Q, auto-gain and bypass setters leave the
 * data alone and set a pending-resync flag, which callers read through Resync. In group mode,
 * single-band edits stay local until SetGroupValues sends every band in one message. When auto
 * gain is on, level and in/out changes shift the auto-gain level against the change in average
 * band level since a stored baseline.
 */
using System;
using KTMidas;
using PelneVio;

#pragma warning disable CS0067, CS0649, CS0169, CS1591

namespace DN9340Managed
{
    /// <summary>
    /// Also implements IPersistStream, so a host can save the whole GraphicData block to a COM
    /// stream and restore it; Dispose only detaches from the messaging object and drops references.
    /// </summary>
    public class CDN9340GraphicEQ : System.IDisposable, IPersistStream
    {
        // File format version exchange.
        private const byte FILE_VERSION = 1;

        const int TouchTimeOut = 200;

        /// <summary>
        /// The single data block for this channel: per-band levels and in/out flags plus type, Q,
        /// display, auto-gain and bypass. Setters write here before sending, and events, GetData
        /// and Clone hand it on.
        /// </summary>
        private GraphicData m_Data;
        /// <summary>
        /// Taken only by the stream load and save methods; the setters read and write m_Data
        /// without it.
        /// </summary>
        private readonly object m_DataLock = new object();
        /// <summary>
        /// One-based channel number. Packets and most events carry m_Number - 1, which the packet
        /// comments call channel 0 or 1.
        /// </summary>
        private short m_Number;
        /// <summary>
        /// When true, set_Level and set_Active only change local data, with no send, event or
        /// auto-gain step, until SetGroupValues pushes all bands at once.
        /// </summary>
        private bool m_GroupMode;
        /// <summary>
        /// Average band level at the last auto-gain baseline. CalcAutoGain applies the change from
        /// this value, then stores the new average here.
        /// </summary>
        private float m_fPrevGainOffset;
        /// <summary>
        /// One entry per band, zeroed by InitLevels, ClearHistory and FlatSelection.
        /// </summary>
        private float[] m_LevelDiff;
        /// <summary>
        /// Bit mask of controls frozen by the multimaster. Bit 1 blocks set_Level, 4 blocks Type
        /// and Q, and 8 blocks Bypass; AutoGainActive is blocked when either bit 1 or bit 4 is set
        /// (mask 5).
        /// </summary>
        private byte m_RapideChange;
        private readonly object m_RapideChangeLock = new object();
        private object m_ResyncObj;
        /// <summary>
        /// Set by any blocked setter so the owner can resync after release; touched only while
        /// holding m_ResyncObj.
        /// </summary>
        private bool m_Resync;
        private CDN9340Channel m_Channel;
        private COBRINOMessagingObject m_MsgObj;

        #region Events

        public delegate void ActiveChanged(short Address, short ChannelNumber, short Index, byte ByPass);
        public delegate void AllFlatEvent(short Address, short Channel, GraphicData DataBlock);
        public delegate void AutoGainActiveChanged(short Address, short ChannelIndex, bool State);
        public delegate void AutoGainChanged(short Address, short ChannelNumber, float AutoGainValue);
        public delegate void ByPassChanged(short Address, short ChannelIndex, bool State);
        public delegate void DisplayChanged(DN9340_GraphicEQ_Display newValue);
        public delegate void FaderGroupChanged(short Address, short ChannelIndex, GraphicData DataBlock);
        public delegate void InitEvent(short Address, short ChannelIndex, GraphicData DataBlock);
        public delegate void LevelChanged(short Address, short ChannelNumber, short Index, float Level);
        public delegate void QTypeChanged(short Address, short ChannelIndex, float QVal, DN9340_GraphicEQ_Type Type);
        public delegate void RapideChangedEvent(short ChannelIndex, GraphicData DataBlock);
        public delegate void UnitAddressChanged(short oldAddress, short newAddress, short ChannelID, CDN9340GraphicEQ thisGraphic);

        /// <summary>
        /// Raised by MsgObj_OnUnitAddressChanged with the one-based channel number and this
        /// instance, so a listener can tell which EQ moved.
        /// </summary>
        public event UnitAddressChanged OnUnitAddressChanged;
        public event LevelChanged OnLevelChanged;
        public event LevelChanged OnGlobalLevelChanged;
        /// <summary>
        /// Raised by the Type setter; OnQChanged, with the same signature, is raised by the Q
        /// setter.
        /// </summary>
        public event QTypeChanged OnQTypeChanged;
        public event QTypeChanged OnQChanged;
        public event ActiveChanged OnActiveChanged;
        public event DisplayChanged OnDisplayChanged;
        public event AutoGainChanged OnAutoGainChanged;
        public event AutoGainActiveChanged OnAutoGainActiveChanged;
        public event ByPassChanged OnByPassChanged;
        public event AllFlatEvent OnAllFlat;
        public event FaderGroupChanged OnFaderGroupChanged;
        public event InitEvent OnInitEvent;
        public event RapideChangedEvent OnRapideChange;

        #endregion

        /// <summary>
        /// Starts with 31 flat bands and follows the unit's address changes.
        /// </summary>
        public CDN9340GraphicEQ(COBRINOMessagingObject MsgObj)
        {
            m_MsgObj = MsgObj;
            m_Data = new GraphicData(COBRINORanges.MAX_GRAPHICS);
            m_LevelDiff = new float[COBRINORanges.MAX_GRAPHICS];
            m_ResyncObj = new object();
            // Without a messaging object nothing is subscribed, and the send calls below are
            // skipped by their null checks.
            if (m_MsgObj != null)
                m_MsgObj.OnUnitAddressChanged +=
                    new COBRINOMessagingObject.UnitAddressChanged(MsgObj_OnUnitAddressChanged);
            // Must follow the array allocations above, because InitLevels writes into m_Data and
            // m_LevelDiff.
            Init();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_MsgObj != null)
            {
                // Removing a freshly built delegate detaches the handler added in the constructor,
                // because delegate equality compares target and method.
                m_MsgObj.OnUnitAddressChanged -=
                    new COBRINOMessagingObject.UnitAddressChanged(MsgObj_OnUnitAddressChanged);
                m_MsgObj = null;
            }
            if (m_LevelDiff != null)
                m_LevelDiff = null;

            if (m_Channel != null)
                m_Channel = null;

            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Factory defaults: DN360 type, Q 7.8, fader display, auto gain, auto EQ and bypass off,
        /// and every band in at 0 dB.
        /// </summary>
        private void Init()
        {
            m_Data.m_Type = DN9340_GraphicEQ_Type.DN360_Graphic;
            // Encodes on the wire as (7.8 * 10) - 4 = 74 in the Type and Q packets.
            m_Data.m_Q = 7.8f;
            m_Data.m_Display = DN9340_GraphicEQ_Display.Fader;
            m_Data.m_AutoGainLevel = 0.0f;
            m_Data.m_AutoGainActive = false;
            m_Data.m_AutoEQActive = false;
            m_Data.m_Bypass = false;
            InitLevels();
        }

        /// <summary>
        /// Resets only the bands and sends nothing. AllFlat sends the result itself, and the
        /// constructor relies on this running before any unit is involved.
        /// </summary>
        private void InitLevels()
        {
            for (int index = 0; index < COBRINORanges.MAX_GRAPHICS; index++)
            {
                m_Data.m_Active[index] = true;
                m_Data.m_Level[index] = 0.0F;
                m_LevelDiff[index] = 0.0F;
            }
            DirtyFlag.g_bIsDirty = true;
        }

        #region Attributes

        public CDN9340Channel Channel
        {
            get { return m_Channel; }
            set { m_Channel = value; }
        }

        public byte MultiMasterChange
        {
            get
            {
                byte val = 0;
                System.Threading.Monitor.Enter(this.m_RapideChangeLock);
                val = this.m_RapideChange;
                System.Threading.Monitor.Exit(this.m_RapideChangeLock);
                return val;
            }
            set
            {
                // The comparison reads the field before the lock is taken; only the write happens
                // under m_RapideChangeLock.
                if (value != this.m_RapideChange)
                {
                    System.Threading.Monitor.Enter(this.m_RapideChangeLock);
                    m_RapideChange = value;
                    System.Threading.Monitor.Exit(this.m_RapideChangeLock);
                }
            }
        }

        /// <summary>
        /// Zeroes only m_LevelDiff; levels, flags and the auto-gain baseline are left as they are.
        /// </summary>
        public void ClearHistory()
        {
            for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
            {
                m_LevelDiff[i] = 0.0F;
            }
        }

        /// <summary>
        /// The target's Initialise copies levels and flags element by element into its own arrays,
        /// then sends nothing but raises the target's OnInitEvent.
        /// </summary>
        public void Clone(CDN9340GraphicEQ pTarget)
        {
            pTarget.Initialise(m_Data);
        }

        public float get_Level(short Index)
        {
            float Value = 0.0F;
            // Index is one-based (1..MAX_GRAPHICS); any other index returns 0 rather than
            // throwing.
            if (Index >= 1 && Index <= COBRINORanges.MAX_GRAPHICS)
            {
                Value = m_Data.m_Level[Index - 1];
            }
            return Value;
        }

        public void set_Level(short Index, float newVal)
        {
            byte lev = 0;
           
            // With bit 1 of the multimaster mask set, the value is dropped and only the resync
            // flag is raised in the else branch.
            if ((m_RapideChange & 1) == 0)
            {
                // An out-of-range index or level is ignored silently: no store, no send, and the
                // dirty flag stays untouched.
                if (Index >= 1 && Index <= COBRINORanges.MAX_GRAPHICS && newVal >= COBRINORanges.GRAPHIC_EQ_LEVEL_SIMIN && newVal <= COBRINORanges.GRAPHIC_EQ_LEVEL_SIMAX)
                {
                    m_Data.m_Level[Index - 1] = newVal;
                    // In group mode the level is stored and the dirty flag set, but SetGroupValues
                    // is left to send it.
                    if (!m_GroupMode)
                    {
                        // Level in dB becomes a byte in tenths from -12: 0 dB gives 120, -12 gives
                        // 0, +12 gives 240, and +1.5 gives 135. The cast truncates.
                        lev = (byte)((newVal + 12.0d) * 10.0d);

                        // Wire layout: zero-based channel, zero-based band, encoded level.
                        byte[] packet = new byte[3]
                            {(byte) (m_Number - 1), (byte) (Index - 1), lev};

                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetGraphicLevel, (short)(m_Number - 1), (short)(Index - 1),
                                                    packet, true, true);
                        }
                        // The event carries zero-based channel and band numbers and the level in
                        // dB, not the encoded byte.
                        if (OnLevelChanged != null)
                            OnLevelChanged(m_MsgObj.Address, (short) (m_Number - 1), (short) (Index - 1),
                                            m_Data.m_Level[Index - 1]);

                        // Auto gain is recalculated after the send, so the unit gets the band
                        // level first and the compensating SetAutoGainLevel second.
                        if (m_Data.m_AutoGainActive)
                        {
                            CalcAutoGain();
                        }
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
            }
            else
            {
                // If the Multimaster is held down while a function key is pressed, then Resync after release
                System.Threading.Monitor.Enter(this.m_ResyncObj);
                m_Resync = true;
                System.Threading.Monitor.Exit(this.m_ResyncObj);
            }
        }

        public bool get_Active(short Index)
        {
            bool state = false;
            if (Index >= 1 && Index <= COBRINORanges.MAX_GRAPHICS)
            {
                state = m_Data.m_Active[Index - 1];
            }
            return state;
        }

        /// <summary>
        /// Not gated by the multimaster mask, and it does not set the dirty flag.
        /// </summary>
        public void set_Active(short Index, bool newVal)
        {
            if (Index >= 1 && Index <= COBRINORanges.MAX_GRAPHICS)
            {
                m_Data.m_Active[Index - 1] = newVal;
                if (!m_GroupMode)
                {
                    // The wire flag is inverted relative to newVal: 0 means the band is in, 1
                    // means it is out.
                    byte state = 1;
                    if (newVal)
                        state = 0;

                    byte[] packet = new byte[3] {(byte) (m_Number - 1), (byte) (Index - 1), state};
                    {
                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetGraphicInOut, (short)(m_Number - 1), (short)(Index - 1),
                                                    packet, true, true);
                        }
                        if (m_Data.m_AutoGainActive)
                        {
                            CalcAutoGain();
                        }
                        // Unlike OnLevelChanged, this passes the one-based Index and the wire
                        // state byte (0 = in), not the bool.
                        if (OnActiveChanged != null)
                            OnActiveChanged(m_MsgObj.Address, (short)(m_Number - 1), Index, state);
                    }
                }
            }
        }

        public DN9340_GraphicEQ_Type Type
        {
            get { return m_Data.m_Type; }

            set
            {
                // Bit 4 of the multimaster mask freezes both Type and Q, since they travel in the
                // same SetGraphicTypeAndEQ packet.
                if ((m_RapideChange & 4) == 0)
                {
                    m_Data.m_Type = value;
                    // Q is re-sent alongside the type, encoded as Q * 10 - 4; for example, Q 7.8
                    // gives 74.
                    byte QB = (byte)((m_Data.m_Q * 10) - 4);
                    byte[] packet = new byte[3] {(byte) (m_Number - 1), (byte) m_Data.m_Type, QB};
                    {
                        // Send New Value. 
                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetGraphicTypeAndEQ, (short) (m_Number - 1), packet, false, true);
                            if (OnQTypeChanged != null)
                                OnQTypeChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data.m_Q, m_Data.m_Type);
                        }
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
                else
                {
                    // If the Multimaster is held down while a function key is pressed, then Resync after release
                    System.Threading.Monitor.Enter(this.m_ResyncObj);
                    m_Resync = true;
                    System.Threading.Monitor.Exit(this.m_ResyncObj);
                }
            }
        }

        public float Q
        {
            get { return m_Data.m_Q; }

            set
            {
                if ((m_RapideChange & 4) == 0)
                {
                    // Out-of-range Q values are dropped without a send, event or dirty flag.
                    if (value >= COBRINORanges.GRAPHIC_EQ_Q_SIMIN && value <= COBRINORanges.GRAPHIC_EQ_Q_SIMAX)
                    {
                        m_Data.m_Q = value;
                        // The same encoding as in Type, so the unit always receives the current
                        // type and Q together.
                        byte QB = (byte)(float)((m_Data.m_Q * 10.0) - 4);

                        byte[] packet = new byte[3] {(byte) (m_Number - 1), (byte) m_Data.m_Type, QB};
                        {
                            if (m_MsgObj != null)
                            {
                                m_MsgObj.SendMessage(DN9340Message.SetGraphicTypeAndEQ, (short)(m_Number - 1), packet, false, true);
                            }
                            if (OnQChanged != null)
                                OnQChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data.m_Q, m_Data.m_Type);
                        }
                        DirtyFlag.g_bIsDirty = true;
                    }
                }
                else
                {
                    // If the Multimaster is held down while a function key is pressed, then Resync after release
                    System.Threading.Monitor.Enter(this.m_ResyncObj);
                    m_Resync = true;
                    System.Threading.Monitor.Exit(this.m_ResyncObj);
                }
            }
        }

        public DN9340_GraphicEQ_Display Display
        {
            get { return m_Data.m_Display; }
            set
            {
                // Never gated by the multimaster mask; the event carries only the new display
                // value, with no address or channel.
                m_Data.m_Display = value;
                byte[] packet = new byte[2] {(byte) (m_Number - 1), (byte) m_Data.m_Display};
                {
                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetGraphicDisplay, (short) (m_Number - 1), packet, false, true);
                    }
                    if (OnDisplayChanged != null)
                        OnDisplayChanged(m_Data.m_Display);
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }

        public float AutoGainLevel
        {
            get { return m_Data.m_AutoGainLevel; }
            set
            {
                // Equal values are skipped entirely. This includes CalcAutoGain assigning an
                // unchanged, clipped value, in which case nothing is sent.
                if (m_Data.m_AutoGainLevel != value)
                {
                    m_Data.m_AutoGainLevel = value;
                    // The extra 0.05 rounds to the nearest tenth before the truncating cast. For
                    // -0.1f, (−0.1 + 12.05) * 10 = 119.5 gives 119, where 12.0 alone would give
                    // 118.99… and so 118.
                    byte level = (byte)((m_Data.m_AutoGainLevel + 12.05) * 10.0);
                    byte[] packet = new byte[2] { (byte)(m_Number - 1), level };
                    if (m_MsgObj != null)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetAutoGainLevel, (short)(m_Number - 1), packet, false, true);
                        if (OnAutoGainChanged != null)
                            OnAutoGainChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data.m_AutoGainLevel);
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
            }
        }

        public bool AutoGainActive
        {
            get { return m_Data.m_AutoGainActive; }

            set
            {
                // Mask 5 tests bits 1 and 4, so holding either the level or the type/Q multimaster
                // function blocks this too.
                if ((m_RapideChange & 5) == 0)
                {
                    if (m_Data.m_AutoGainActive != value)
                    {
                        m_Data.m_AutoGainActive = value;
                        if (m_Data.m_AutoGainActive)
                        {
                            // Turning auto gain on snapshots the current average as the baseline,
                            // so only later level changes move the auto-gain level.
                            m_fPrevGainOffset = CalcAverageGain();
                        }

                        byte state = 0;
                        if (m_Data.m_AutoGainActive)
                            state = 1;

                        byte[] packet = new byte[2] {(byte) (m_Number - 1), state};
                        {
                            if (m_MsgObj != null)
                            {
                                m_MsgObj.SendMessage(DN9340Message.SetAutoGainInOut, (short) (m_Number - 1), packet, false, true);
                                if (OnAutoGainActiveChanged != null)
                                    OnAutoGainActiveChanged(m_MsgObj.Address, (short) (m_Number - 1),
                                                      m_Data.m_AutoGainActive);
                            }
                            DirtyFlag.g_bIsDirty = true;
                        }
                    }
                }
                else
                {
                    // If the Multimaster is held down while a function key is pressed, then Resync after release
                    System.Threading.Monitor.Enter(this.m_ResyncObj);
                    m_Resync = true;
                    System.Threading.Monitor.Exit(this.m_ResyncObj);
                }
            }
        }

        /// <summary>
        /// The setter only marks the data dirty and never stores the value. m_AutoEQActive changes
        /// through Initialise and RapideUpdate.
        /// </summary>
        public bool AutoEQActive
        {
            get
            {
                return m_Data.m_AutoEQActive;
            }

            // Don't need a setter because this bit cannot be changed. 
            set { DirtyFlag.g_bIsDirty = true;}
        }

        /// <summary>
        /// Returns the shared DirtyFlag.g_bIsDirty that most mutators here set; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool IsDirty()
        {
            return DirtyFlag.g_bIsDirty;
        }

        public short Number
        {
            get { return m_Number; }

            set
            {
                // Values outside CHANNEL_NUMBER_MIN..CHANNEL_NUMBER_MAX are ignored and the old
                // number is kept.
                if (value >= COBRINORanges.CHANNEL_NUMBER_MIN && value <= COBRINORanges.CHANNEL_NUMBER_MAX)
                {
                    m_Number = value;
                }
            }
        }

        // Sets all the eq parameters, including in/out, level, q & Display.
        public void Initialise(GraphicData RHS)
        {
            // Copies every field from RHS into this object's own arrays, without sending anything
            // to the unit. Afterwards the auto-gain baseline is reset from the copied levels, so a
            // later CalcAutoGain counts only changes made after this load.
            for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
            {
                m_Data.m_Level[i] = RHS.m_Level[i];
            }
            for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
            {
                m_Data.m_Active[i] = RHS.m_Active[i];
            }
            m_Data.m_Type = RHS.m_Type;
            m_Data.m_Q = RHS.m_Q;
            m_Data.m_Display = RHS.m_Display;
            m_Data.m_AutoGainLevel = RHS.m_AutoGainLevel;
            m_Data.m_AutoGainActive = RHS.m_AutoGainActive;
            m_Data.m_AutoEQActive = RHS.m_AutoEQActive;
            m_Data.m_Bypass = RHS.m_Bypass;

            // Get PrevAverage
            m_fPrevGainOffset = CalcAverageGain();

            // Listeners receive m_Data itself, so they see the freshly copied values.
            if (OnInitEvent != null)
            {
                if (m_Channel != null)
                    OnInitEvent(m_MsgObj.Address, (short)(m_Number - 1), m_Data);
                else
                    OnInitEvent(m_MsgObj.Address, (short)(m_Number - 1), m_Data);
            }

            DirtyFlag.g_bIsDirty = true;
        }

        /// <summary>
        /// Applies a block from another source and pushes it to the unit in one SetGraphicChannel
        /// packet. Band in/out flags and the auto-gain level are not taken from RHS, so the packet
        /// carries this object's own values for those.
        /// </summary>
        public void RapideUpdate(GraphicData RHS)
        {
            // The baseline is taken from the levels before the copy, so CalcAutoGain below
            // measures exactly the shift this update brings.
            m_fPrevGainOffset = CalcAverageGain();

            for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
            {
                m_Data.m_Level[i] = RHS.m_Level[i];
            }

            // If RHS flips auto gain on or off, the recalculation below is skipped, because the
            // baseline would span the switch.
            bool bAutoGainMatch = true;
            if (m_Data.m_AutoGainActive != RHS.m_AutoGainActive)
            {
                bAutoGainMatch = false;
            }

            m_Data.m_Type = RHS.m_Type;
            m_Data.m_Q = RHS.m_Q;
            m_Data.m_Display = RHS.m_Display;
            m_Data.m_AutoGainActive = RHS.m_AutoGainActive;
            m_Data.m_AutoEQActive = RHS.m_AutoEQActive;
            m_Data.m_Bypass = RHS.m_Bypass;

            // Sends before recalculating auto gain, so the unit gets the whole block first and
            // then any SetAutoGainLevel correction.
            SetWholeGraphic();
            if (m_Data.m_AutoGainActive)
            {
                if (bAutoGainMatch)
                {
                    CalcAutoGain();
                }
            }
            // Passes the one-based m_Number, while the other events pass m_Number - 1.
            if (OnRapideChange != null)
                OnRapideChange(m_Number, m_Data);
            DirtyFlag.g_bIsDirty = true;
        }

        private void SetWholeGraphic()
        {
            // Layout with 31 bands: 0 channel, 1 bypass, 2–32 levels, 33–63 in/out flags (0 = in),
            // 64 type, 65 Q code, 66 display, 67 auto gain on, 68 auto EQ on, 69 auto-gain level
            // code.
            byte[] packet = new byte[70];

            // Any exception while filling or sending is swallowed, so the update is dropped with
            // no error or event.
            try
            {
                packet[0] = (byte)(m_Number - 1);				// Channel 0 or 1
                if (m_Data.m_Bypass)
                    packet[1] = 1;
                else
                    packet[1] = 0;

                // Set Levels
                for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                {
                    // Same tenths-from-minus-12 encoding as set_Level; 0 dB becomes 120.
                    packet[i + 2] = (byte)((m_Data.m_Level[i] + 12f) * 10);
                    if (m_Data.m_Active[i])
                        packet[i + 33] = 0;
                    else
                        packet[i + 33] = 1;
                }

                // Set Type, Q and Display
                packet[64] = (byte)m_Data.m_Type;
                packet[65] = (byte)((m_Data.m_Q * 10f) - 4);
                packet[66] = (byte)m_Data.m_Display;

                if (m_Data.m_AutoGainActive)
                {
                    packet[67] = 1;
                }
                else
                {
                    packet[67] = 0;
                }

                if (m_Data.m_AutoEQActive)
                {
                    packet[68] = 1;
                }
                else
                {
                    packet[68] = 0;
                }

                // Same rounding encoding as the AutoGainLevel setter.
                packet[69] = (byte)((m_Data.m_AutoGainLevel + 12.05) * 10.0);
                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetGraphicChannel, (short) (m_Number - 1), packet, false, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors the Bypass setter but ignores the multimaster mask and leaves the dirty flag
        /// alone.
        /// </summary>
        public void SetBypassFromRapide(bool newState)
        {
            m_Data.m_Bypass = newState;
            byte state = 0;
            if (m_Data.m_Bypass)
                state = 1;

            byte[] packet = new byte[2] {(byte) (m_Number - 1), state};
            {
                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetGraphicBypass, (short) (m_Number - 1), packet, false, true);
                    if (OnByPassChanged != null)
                        OnByPassChanged(m_MsgObj.Address, (short) (m_Number - 1), m_Data.m_Bypass);
                }
            }
        }

        public bool Bypass
        {
            get { return m_Data.m_Bypass; }
            set
            {
                // Bit 8 of the multimaster mask freezes bypass; otherwise the value is stored,
                // sent and announced.
                if ((m_RapideChange & 8) == 0)
                {
                    m_Data.m_Bypass = value;
                    byte state = 0;
                    if (m_Data.m_Bypass)
                        state = 1;

                    byte[] packet = new byte[2] {(byte) (m_Number - 1), state};
                    {
                        if (m_MsgObj != null)
                        {
                            m_MsgObj.SendMessage(DN9340Message.SetGraphicBypass, (short) (m_Number - 1), packet, false, true);
                            if (OnByPassChanged != null)
                                OnByPassChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data.m_Bypass);
                        }
                    }
                    DirtyFlag.g_bIsDirty = true;
                }
                else
                {
                    // If the Multimaster is held down while a function key is pressed, then Resync after release
                    System.Threading.Monitor.Enter(this.m_ResyncObj);
                    m_Resync = true;
                    System.Threading.Monitor.Exit(this.m_ResyncObj);
                }
            }
        }

        /// <summary>
        /// Resets a range of bands to in at 0 dB, then sends all bands in one SetAllGraphic packet.
        /// </summary>
        public void FlatSelection(short sStart, short sFinish)
        {
            byte[] packet = new byte[63];

            // Runs from sFinish up to sStart inclusive, using raw zero-based indexes with no
            // bounds check; if sFinish is greater than sStart, no band is reset but the packet is
            // still sent.
            for (int i = sFinish; i <= sStart; i++)
            {
                m_Data.m_Active[i] = true;
                m_Data.m_Level[i] = 0.0f;
                m_LevelDiff[i] = 0.0f;
            }
            // SetAllGraphic layout: 0 channel, 1–31 levels, 32–62 in/out flags (0 = in).
            packet[0] = (byte)(m_Number - 1);				// Channel 0 or 1

            // If filling the packet throws, the catch does nothing and the partly filled packet is
            // still sent below.
            try
            {
                for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                {
                    packet[i + 1] = (byte)((m_Data.m_Level[i] + 12f) * 10);
                    if (m_Data.m_Active[i])
                        packet[i + 32] = 0;
                    else
                        packet[i + 32] = 1;
                }
            }
            catch (System.Exception)
            {
                int iWxcept = 0; ;
                iWxcept++; iWxcept--;
            }

            {
                // OnAllFlat is raised only when there is a messaging object; AllFlat raises it
                // regardless.
                if (m_MsgObj != null)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetAllGraphic, (short)(m_Number - 1), packet, false, true);
                    if (OnAllFlat != null)
                        OnAllFlat(m_MsgObj.Address, (short)(m_Number - 1), m_Data);
                }
                if (m_Data.m_AutoGainActive)
                {
                    CalcAutoGain();
                }
            }
            DirtyFlag.g_bIsDirty = true;
        }

        public void AllFlat()
        {
            byte[] packet = new byte[63];

            // InitLevels resets every band to in at 0 dB and sets the dirty flag before the packet
            // is built.
            InitLevels();
            packet[0] = (byte)(m_Number - 1);				// Channel 0 or 1

            try
            {
                for (int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
                {
                    // After the reset, every level byte is (0 + 12) * 10 = 120 and every flag byte
                    // is 0.
                    packet[i + 1] = (byte)((m_Data.m_Level[i] + 12f) * 10);
                    if (m_Data.m_Active[i])
                        packet[i + 32] = 0;
                    else
                        packet[i + 32] = 1;
                }
            }
            catch (System.Exception)
            {
                int iWxcept = 0; ;
                iWxcept++; iWxcept--;
            }

            if (m_MsgObj != null)
            {
                m_MsgObj.SendMessage(DN9340Message.SetAllGraphic, (short)(m_Number - 1), packet, false, true);
            }

            if (OnAllFlat != null)
                OnAllFlat(m_MsgObj.Address, (short)(m_Number - 1), m_Data);

            if (m_Data.m_AutoGainActive)
            {
                CalcAutoGain();
            }
            DirtyFlag.g_bIsDirty = true;
        }

        public void GetData(ref GraphicData pData)
        {
            pData = m_Data;
        }

        // When working with fader groups this function is used to send all 
        // the levels at one time - instead of individual messages.
        public void SetGroupValues()
        {
            // Uses the SetAllGraphic layout with the band count fixed at 31 (bytes 1–31 levels,
            // 32–62 flags), whatever MAX_GRAPHICS is.
            byte[] packet = new byte[63];

            packet[0] = (byte)(m_Number - 1);				// Channel 0 or 1

            // n walks the flag half of the packet in step with i, starting at byte 32.
            int n = 32;
            for (int i = 1; i < 32; i++)
            {
                packet[i] = (byte)((m_Data.m_Level[i - 1] + 12.0) * 10.0);
                if (m_Data.m_Active[i - 1])
                    packet[n] = 0;
                else
                    packet[n] = 1;
                n++;
            }

            if (m_MsgObj != null)
            {
                m_MsgObj.SendMessage(DN9340Message.SetAllGraphic, (short)(m_Number - 1), packet, false, true);
                if (OnFaderGroupChanged != null)
                    OnFaderGroupChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data);
            }

            if (m_Data.m_AutoGainActive)
            {
                CalcAutoGain();
            }
            DirtyFlag.g_bIsDirty = true;
        }

        /// <summary>
        /// Sums only active bands but divides by the full band count, so an out band counts as 0
        /// dB. For example, with 31 bands and only band 1 in at +6.2, the average is 0.2.
        /// </summary>
        private float CalcAverageGain()
        {
            float runningSum = 0.0F;
            for (short index = 0; index < COBRINORanges.MAX_GRAPHICS; index++)
            {
                if (m_Data.m_Active[index])
                {
                    runningSum += m_Data.m_Level[index];
                }
            }
            runningSum /= COBRINORanges.MAX_GRAPHICS;
            return runningSum;
        }

        // Calculates the automatic gain level by subtracting the change in the 
        // average gain since the last calculation from the current auto gain level.
        private void CalcAutoGain()
        {
            // The trace runs like this: with the baseline at 0, auto gain at 0 and 31 bands,
            // raising one active band to +3.1 gives an average of 0.1, so fTotal is 0.1, fLevel is
            // -0.1, and that is sent as code 119.
            float fAverage = CalcAverageGain();
            float fLevel = 0;

            float fTotal = fAverage - m_fPrevGainOffset;
            fLevel = m_Data.m_AutoGainLevel - fTotal;
            // Need to clip to get back into bounds 
            if (fLevel > 12.0)
            {
                // Clips to ±12, matching the span the level encodings cover (codes 0 to 240).
                fLevel = 12.0f;
            }
            else if (fLevel < -12.0f)
            {
                fLevel = -12.0f;
            }

            // Goes through the property, so a send and OnAutoGainChanged happen only if the
            // clipped value differs from the current one.
            AutoGainLevel = fLevel;

            // The new average becomes the baseline even when clipping limited the correction, so
            // any excess beyond ±12 is not carried into the next call.
            m_fPrevGainOffset = fAverage;

            // Raised here whether or not the property setter above raised it.
            if (OnAutoGainChanged != null)
                OnAutoGainChanged(m_MsgObj.Address, (short)(m_Number - 1), m_Data.m_AutoGainLevel);
        }


        public bool GroupMode
        {
            get { return m_GroupMode; }
            // Switching this back off sends nothing; SetGroupValues must be called to push the
            // buffered levels.
            set { m_GroupMode = value; }
        }

        public void SetAll()
        {
            // Re-raises OnInitEvent with the current data, but only when a channel is attached; no
            // packet is sent.
            if (m_Channel != null && OnInitEvent != null)
                OnInitEvent(m_MsgObj.Address, (short)(m_Number - 1), m_Data);
        }

        /// <summary>
        /// The owner polls this after the multimaster is released and sets it back to false once it
        /// has resynced.
        /// </summary>
        public bool Resync
        {
            get
            {
                bool val = false;
                System.Threading.Monitor.Enter(this.m_ResyncObj);
                val = this.m_Resync;
                System.Threading.Monitor.Exit(this.m_ResyncObj);
                return val;
            }
            set
            {
                System.Threading.Monitor.Enter(this.m_ResyncObj);
                m_Resync = value;
                System.Threading.Monitor.Exit(this.m_ResyncObj);
            }
        }

        #endregion
        #region IPersistStream Members

        public void GetSizeMax(long pcbSize)
        {

        }

        public void GetClassID(ref Guid pClassID)
        {
        }

        void IPersistStream.Load(System.Runtime.InteropServices.UCOMIStream pstm)
        {
            lock (m_DataLock)
            {
                try
                {
                    // A zero pointer is passed for the byte count, so the number of bytes actually
                    // read is never checked.
                    IntPtr readBytes = new System.IntPtr(0);
                    byte[] formatReadBytes = new byte[1];
                    // Consumes the version byte written by Save; its value is not examined.
                    pstm.Read(formatReadBytes, formatReadBytes.Length, readBytes);
                    int itfOfs = 0;
                    byte[] itfPacketBuffer = new byte[COBRINOConstants.GRAPHIC_m_Data];

                    pstm.Read(itfPacketBuffer, itfPacketBuffer.Length, readBytes);
                    // Parses from offset 0 of a buffer sized COBRINOConstants.GRAPHIC_m_Data. It
                    // only fills m_Data, without sending to the unit, raising events or resetting
                    // the auto-gain baseline.
                    m_Data.Load(ref itfOfs, itfPacketBuffer);
                }
                catch (Exception ex)
                {
                    // Load failed to deserialize the Graphic EQ... Ignoring.
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, ex.Message,
                                         "Error Loading Helix EQ Graphic EQ");
                }
            }
        }

        /// <summary>
        /// Reads the same version byte and block size as IPersistStream.Load, but parses through
        /// GraphicData.LoadCOMData. Failures are logged as warnings and otherwise ignored.
        /// </summary>
        public void LoadCOMData(System.Runtime.InteropServices.UCOMIStream pstm)
        {
            lock (m_DataLock)
            {
                try
                {
                    IntPtr readBytes = new System.IntPtr(0);
                    byte[] formatReadBytes = new byte[1];
                    pstm.Read(formatReadBytes, formatReadBytes.Length, readBytes);
                    int itfOfs = 0;
                    byte[] itfPacketBuffer = new byte[COBRINOConstants.GRAPHIC_m_Data];

                    pstm.Read(itfPacketBuffer, itfPacketBuffer.Length, readBytes);
                    m_Data.LoadCOMData(ref itfOfs, itfPacketBuffer);
                }
                catch (Exception ex)
                {
                    // Load failed to deserialize the Graphic EQ... Ignoring.
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, ex.Message,
                                         "Error Loading Helix EQ Graphic EQ");
                }
            }
        }

        /// <summary>
        /// Reports 0 to COM callers whatever DirtyFlag holds; the public IsDirty returns the real
        /// flag.
        /// </summary>
        int IPersistStream.IsDirty()
        {
            // Not Implemented. 
            return 0;
        }

        void IPersistStream.Save(System.Runtime.InteropServices.UCOMIStream pstm, int fClearDirty)
        
        {
            lock (m_DataLock)
            {
                try
                {
                    // The zero pointer means the count of bytes written is not returned or
                    // checked.
                    IntPtr pcbWritten = new System.IntPtr(0);
                    byte[] formatBuffer = new byte[1];
                    formatBuffer[0] = FILE_VERSION;
                    // Marshal.SizeOf of a byte is 1, so exactly the version byte is written,
                    // matching the 1-byte read in Load.
                    int formatSize = System.Runtime.InteropServices.Marshal.SizeOf(FILE_VERSION);
                    pstm.Write(formatBuffer, formatSize, pcbWritten);
                    // The block size matches the one both load methods read, so the version byte
                    // and this buffer make up the whole stream record.
                    byte[] itfPacketBuffer = new byte[COBRINOConstants.GRAPHIC_m_Data];
                    int itfOfs = 0;
                    m_Data.Save(ref itfOfs, itfPacketBuffer);

                    pstm.Write(itfPacketBuffer, itfPacketBuffer.Length, pcbWritten);
                }
                catch (Exception ex)
                {
                    // Save failed.  Ignoring.
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Warning, ex.Message,
                                         "Error Saving Helix EQ Graphic EQ");
                }
            }
        }
        #endregion

        /// <summary>
        /// Relays the messaging object's address change, adding this EQ's one-based channel number
        /// and the instance itself.
        /// </summary>
        void MsgObj_OnUnitAddressChanged(short oldAddress, short newAddress)
        {
            if (OnUnitAddressChanged != null)
                OnUnitAddressChanged(oldAddress, newAddress, m_Number, this);
        }
    }
}
