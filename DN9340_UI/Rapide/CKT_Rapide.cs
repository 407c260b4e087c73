/*
 * Links DN9340 graphic EQ pages to a remote unit through a messaging object, and shows a small
 * status strip with an Online button. Graphic EQ objects register in a 64-slot table, with two
 * channels for each unit address from 1 to 32. Their change events are encoded as byte commands
 * and sent. Received messages are passed to the UI thread, found in the same table by address and
 * channel, and applied back to the graphic. Going online opens the link and pushes every
 * registered channel under a mutex, and a return from Unavailable cycles the link to repeat that
 * push.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using KTMidas;
using KTMidas.Comms;
using KTMidas.UtilityClasses;

using DN9340Managed;

namespace DN9340_UI.Rapide
{
	/// <summary>
	/// Keeps _pc, the port configuration, in step with _rapidemsg, the messaging object. Setting
	/// DevicePortConfiguration or Online passes the configuration's comms device to the messaging
	/// object. Status changes reported by the messaging object are written back to _pc.UnitOffLine
	/// and to the button colour.
	/// </summary>
	public class CKT_Rapide : UserControl, IKT_NO_UI, IKT_NonUserRemovableDevice, IDisposable, IKT_XMLPersist
	{
		/// <summary>
		/// Unit address given to the messaging object and used for the poll request; it lies just
		/// past the unit addresses 1 to 32 that AddGraphic accepts.
		/// </summary>
		private const short RAPIDE_ADDRESS = 33;

		public delegate void PortNameChange(string NewPort);
		/// <summary>
		/// Raised by the DevicePortConfiguration setter with the newly assigned port name.
		/// </summary>
		public event PortNameChange OnPortNameChange;

		public delegate void RapideMsgReceivedDelegate(Int16 Address, short Channel, Int16 ItemIndex, byte ChangedItems, Single Value);
		/// <summary>
		/// Raised after a received message of a handled kind has been applied to its graphic; the
		/// changed-items and value arguments are always 0 in this class.
		/// </summary>
		public event RapideMsgReceivedDelegate OnMsgReceived;

		public delegate void ChannelChangeDelegate(Int16 Address, Int16 Channel);
		/// <summary>
		/// Raised when the remote reports a bypass change or a channel selection.
		/// </summary>
		public event ChannelChangeDelegate OnRapideChannelChanged;

		public delegate void ActivateTabDelegate(Int16 Address, Int16 Channel);
		/// <summary>
		/// Raised at the end of Resync with the unit address and 0-based channel of the last
		/// channel pushed.
		/// </summary>
		public event ActivateTabDelegate OnActivateTab;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ToolTip m_toolTip1;
		private Label m_lblActualPortName;
		private Label m_lblTitle;
		private Label m_lblPortname;
		private CKT_Timer m_ResetTimer;
		private CKT_Timer m_PollTimer;
		private Label label1;
		private Button btnOnline;
		#region Properties


		#endregion


		public CKT_Rapide()
		{
			// This call is required by the Windows Forms Designer.
			InitializeComponent();
			_device_type = new CKT_DeviceType("Helix STS", "DN9340_UI.Rapide.CKT_Rapide", false);
			_pc.DeviceType = "RAPIDE";
			// InitializeComponent has already set Name to "CKT_Rapide" through this class's Name
			// property, so this line restores "RAPIDE" in both _name and _pc.UnitName.
			Name="RAPIDE";
			_pc.UnitName = _name;
			_pc.CommsDeviceTypes.Add("Ethernet Port");

			// The configuration starts with unit address -1 and marked offline; the Online setter
			// and the status handler change UnitOffLine later.
			_pc.UnitAddress = -1;
			
			_pc.UnitOffLine = true;
			
			m_lblActualPortName.Text = _pc.AssignedPort;
			
			// One slot per channel: 32 unit addresses times 2 channels, indexed as 2 * (address -
			// 1) + (channel - 1).
			m_GraphicObjects = new CDN9340GraphicEQ[64];
			
			_rapidemsg = new CKT_RapideMessagingObject(eDeviceType.DEVICE_DN9340, RAPIDE_ADDRESS);
			if(_rapidemsg != null)
			{
				// Both handlers may be called off the UI thread; each re-posts itself with
				// BeginInvoke before touching controls or graphics.
				_rapidemsg.OnRapideMessageReceived += new CKT_RapideMessagingObject.RapideMessageReceivedDelegate(_rapidemsg_OnRapideMessageReceived);
				_rapidemsg.OnDeviceStatusChanged += new COBRINOMessagingObject.DeviceStatusDelegate(_rapidemsg_OnDeviceStatusChanged);
			}

			m_ResetTimer = new CKT_Timer();
			if(m_ResetTimer != null)
			{
				// On each tick the handler clears the remote-change markers that received messages
				// set on the graphics.
				m_ResetTimer.Elapsed += new CKT_Timer.TimerDelagate(m_ResetTimer_Elapsed);
			}

			m_PollTimer = new CKT_Timer();
			if(m_PollTimer != null)
			{
				// While the link status is not NotAvailable, a unit-address request is sent to the remote
				// every 3 seconds.
				m_PollTimer.Interval = 3000;
				m_PollTimer.Elapsed += new CKT_Timer.TimerDelagate(m_PollTimer_Elapsed);
			}

			// Serialises Resync between callers of the Online setter, which waits on it for at
			// most 2 seconds.
			m_ResyncMutex = new System.Threading.Mutex();
		}

		public void Dispose()
		{
			try
			{

				// Goes through the Online setter so that _pc.UnitOffLine is updated along with the
				// messaging object's status.
				if(_rapidemsg.Status != eDeviceStatus.NotAvailable)
				{
					this.Online = eDeviceStatus.NotAvailable;
				}
				if(m_ResetTimer != null)
				{
					m_ResetTimer.Close();
					m_ResetTimer.Dispose();
					m_ResetTimer = null;
				}
				if(m_PollTimer != null)
				{
					m_PollTimer.Close();
					m_PollTimer.Dispose();
					m_PollTimer = null;
				}
				if(_rapidemsg != null)
				{
					this.Online = eDeviceStatus.NotAvailable;
					System.Threading.Thread.Sleep(100);
					_rapidemsg.OnRapideMessageReceived -= new CKT_RapideMessagingObject.RapideMessageReceivedDelegate(_rapidemsg_OnRapideMessageReceived);
					_rapidemsg.Dispose();
					_rapidemsg = null;
				}
				if(_pc != null)
				{
					_pc.Dispose();
					_pc = null;
				}
				if(_theApplication != null)
				{
					_theApplication = null;
				}
				if(_device_type != null)
				{
					_device_type = null;
				}
				if(m_GraphicObjects != null)
				{
					// Each stored graphic is unhooked from the graphic and channel-name handlers
					// before its slot is cleared, so those events no longer reach this control.
					for(int i = 0; i < m_GraphicObjects.Length; i++)
					{
						if(m_GraphicObjects[i] != null)
						{
							m_GraphicObjects[i].OnLevelChanged -= new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnLevelChanged);
							m_GraphicObjects[i].OnGlobalLevelChanged -= new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnGlobalLevelChanged);
							m_GraphicObjects[i].OnAllFlat -= new CDN9340GraphicEQ.AllFlatEvent(this.Graphic_OnAllFlat);
							m_GraphicObjects[i].OnQChanged -= new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
							m_GraphicObjects[i].OnAutoGainActiveChanged -= new CDN9340GraphicEQ.AutoGainActiveChanged(this.Graphic_OnAutoGainActiveChanged);
							m_GraphicObjects[i].OnByPassChanged -= new CDN9340GraphicEQ.ByPassChanged(this.Graphic_OnByPassChanged);
							m_GraphicObjects[i].OnFaderGroupChanged -= new CDN9340GraphicEQ.FaderGroupChanged(this.Graphic_OnFaderGroupChanged);
							m_GraphicObjects[i].OnInitEvent -= new CDN9340GraphicEQ.InitEvent(this.Graphic_OnInitEvent);
							m_GraphicObjects[i].OnUnitAddressChanged -= new CDN9340GraphicEQ.UnitAddressChanged(this.Graphic_OnUnitAddressChanged);
							m_GraphicObjects[i].OnQTypeChanged -= new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
							if(m_GraphicObjects[i].Channel != null)
							{
								m_GraphicObjects[i].Channel.OnNamesChanged -= new CDN9340Channel.NamesChanged(this.Channel_OnNamesChanged);
							}
							m_GraphicObjects[i] = null;
						}
					}

					m_GraphicObjects = null;
				}
				if(this.m_ResyncMutex != null)
				{
					this.m_ResyncMutex.Close();
					this.m_ResyncMutex = null;
				}
			}
			catch(Exception)
			{

			}

			// Runs even when the cleanup above threw, because the catch swallows every exception.
			if( components != null )
				components.Dispose();
			GC.SuppressFinalize(this);

		}

		/// <summary>
		/// Starts true, and the DevicePortConfiguration setter sets it true again; only outside
		/// callers clear it.
		/// </summary>
		bool _bIsDirty = true;
		#region Overrides of IKT_NO_UI

		public bool IsDirty
		{
			get
			{
				return _bIsDirty;
			}
			set 
			{
				_bIsDirty = value;
			}
		}

		public KTMidas.IKT_DevicePortConfiguration2 DevicePortConfiguration
		{
			get
			{
				return _pc;
			}
			// The value must not be null. Its comms device goes to the messaging object when it
			// differs from the current one, or when it is the same but the link is NotAvailable.
			// Assigning the same device on a live link leaves the messaging object as it is.
			set
			{
				_pc = value;
				if(_rapidemsg.CommsDevice != value.CommsDevice)
				{
					_rapidemsg.CommsDevice = value.CommsDevice;
				}
				else
				{
					if(_rapidemsg.Status == eDeviceStatus.NotAvailable)
					{
						_rapidemsg.CommsDevice = value.CommsDevice;
					}
				}
				_bIsDirty = true;
				m_lblActualPortName.Text = _pc.AssignedPort;
				if(OnPortNameChange != null)
				{
					OnPortNameChange(_pc.AssignedPort);
				}
			}
		}
		
		string _name = "RAPIDE";

		/// <summary>
		/// Hides the control's Name; a write updates both _name and the port configuration's
		/// UnitName.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				_pc.UnitName = value;
			}
		}

		IKT_Application _theApplication;

		public KTMidas.IKT_Application theApplication
		{
			get
			{
				return _theApplication; 
			}
			set
			{
				if(_theApplication != null)
				{
					_theApplication = null;
				}

				_theApplication = value;
			}
		}
		IKT_DeviceType _device_type;

		public KTMidas.IKT_DeviceType DeviceType
		{
			get
			{
				return _device_type;
			}
		}

		public string PortName
		{
			get
			{
				return _pc.AssignedPort;
			}
		}

		#endregion
		#region IKT_NonUserRemovableDevice Members

		#endregion
		/// <summary>
		/// Version written by WriteXML; ReadXML rejects files whose version is higher.
		/// </summary>
		int _classver = 1;
		/// <summary>
		/// Replaced as a whole by the DevicePortConfiguration setter and disposed by Dispose.
		/// </summary>
		IKT_DevicePortConfiguration2 _pc = new CKT_DevicePortConfiguration2();

		private KT_STSModeOption _STSMode = KT_STSModeOption.ID_CONSOLE_DIRECT;

		/// <summary>
		/// Stored only; nothing in this class reads it.
		/// </summary>
		public KT_STSModeOption STSMode
		{
			get
			{
				return _STSMode;
			}
			set
			{
				if(_STSMode != value)
				{
					_STSMode = value;
				}
			}
		}
		CKT_RapideMessagingObject _rapidemsg;
		CDN9340GraphicEQ[] m_GraphicObjects = null;

		/// <summary>
		/// True while a remote channel selection is being dispatched, so that SetActiveChannel does
		/// not send the selection straight back.
		/// </summary>
		bool m_fromRapide = false;
		/// <summary>
		/// True when the current port configuration has a comms device, which the Online setter
		/// needs before it can go online.
		/// </summary>
		public bool AssignedCommsDevice
		{
			get
			{
				return (_pc.CommsDevice != null);
			}
		}
		/// <summary>
		/// Takes a 1-based unit address (1 to 32) and channel (1 or 2); anything else returns false
		/// without hooking the graphic. For example, unit 5, channel 2 becomes 4 and 1, which gives
		/// slot 2 * 4 + 1 = 9. Graphic.Channel must be non-null. Adding the same graphic twice
		/// subscribes every handler twice, so each change would be sent twice.
		/// </summary>
		public bool AddGraphic(Int16 Address, Int16 ChanIndex, CDN9340GraphicEQ Graphic)
		{
			bool retval = false;
			Address--;
			ChanIndex--;
			if((Address >=0) & (Address < 32))
			{
				if((ChanIndex == 0) | (ChanIndex ==1))
				{
					Graphic.OnLevelChanged += new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnLevelChanged);
					Graphic.OnGlobalLevelChanged += new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnGlobalLevelChanged);
					Graphic.OnAllFlat += new CDN9340GraphicEQ.AllFlatEvent(this.Graphic_OnAllFlat);
					// OnQChanged and OnQTypeChanged share one handler, which always sends both Q
					// and type together.
					Graphic.OnQChanged += new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
					Graphic.OnQTypeChanged += new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
					Graphic.OnAutoGainActiveChanged += new CDN9340GraphicEQ.AutoGainActiveChanged(this.Graphic_OnAutoGainActiveChanged);
					Graphic.OnByPassChanged += new CDN9340GraphicEQ.ByPassChanged(this.Graphic_OnByPassChanged);
					Graphic.OnFaderGroupChanged += new CDN9340GraphicEQ.FaderGroupChanged(this.Graphic_OnFaderGroupChanged);
					Graphic.OnInitEvent += new CDN9340GraphicEQ.InitEvent(this.Graphic_OnInitEvent);
					Graphic.OnUnitAddressChanged += new CDN9340GraphicEQ.UnitAddressChanged(this.Graphic_OnUnitAddressChanged);
					Graphic.Channel.OnNamesChanged += new CDN9340Channel.NamesChanged(this.Channel_OnNamesChanged);
					Graphic.Channel.OnLinkedChanged += new CDN9340Channel.LinkedChanged(this.Channel_OnLinkedChanged);
					m_GraphicObjects[2 * Address + ChanIndex] = Graphic;
					retval = true;
				}
			}

			return retval;
		}

		/// <summary>
		/// Uses the same 1-based ranges and slot formula as AddGraphic. The slot is cleared
		/// whatever graphic it held, so the caller must pass the graphic that was added there.
		/// </summary>
		public bool RemoveGraphic(Int16 Address, Int16 ChanIndex, CDN9340GraphicEQ Graphic)
		{
			bool retval = false;
			Address--;
			ChanIndex--;
			if((Address >= 0) & (Address < 32))
			{
				if((ChanIndex == 0) | (ChanIndex == 1))
				{
					Graphic.OnLevelChanged -= new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnLevelChanged);
					Graphic.OnGlobalLevelChanged -= new CDN9340GraphicEQ.LevelChanged(this.Graphic_OnGlobalLevelChanged);
					Graphic.OnAllFlat -= new CDN9340GraphicEQ.AllFlatEvent(this.Graphic_OnAllFlat);
					Graphic.OnQChanged -= new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
					Graphic.OnQTypeChanged -= new CDN9340GraphicEQ.QTypeChanged(this.Graphic_OnQTypeChanged);
					Graphic.OnAutoGainActiveChanged -= new CDN9340GraphicEQ.AutoGainActiveChanged(this.Graphic_OnAutoGainActiveChanged);
					Graphic.OnByPassChanged -= new CDN9340GraphicEQ.ByPassChanged(this.Graphic_OnByPassChanged);
					Graphic.OnFaderGroupChanged -= new CDN9340GraphicEQ.FaderGroupChanged(this.Graphic_OnFaderGroupChanged);
					Graphic.OnInitEvent -= new CDN9340GraphicEQ.InitEvent(this.Graphic_OnInitEvent);
					Graphic.OnUnitAddressChanged -= new CDN9340GraphicEQ.UnitAddressChanged(this.Graphic_OnUnitAddressChanged);
					if(Graphic.Channel != null)
					{
						Graphic.Channel.OnNamesChanged -= new CDN9340Channel.NamesChanged(this.Channel_OnNamesChanged);
					}
					m_GraphicObjects[2 * Address + ChanIndex] = null;
					retval = true;
				}
			}

			return retval;
		}


		#region IKT_XMLPersist Members

		/// <summary>
		/// Writes one empty element, such as &lt;Rapide Ver="1" PortName="..."/&gt;; any exception
		/// from the writer gives false.
		/// </summary>
		public bool WriteXML(System.Xml.XmlWriter xmlFileWriter)
		{
			bool retval = true;
			try
			{
				xmlFileWriter.WriteStartElement("Rapide");
				xmlFileWriter.WriteAttributeString("Ver", this._classver.ToString());
				xmlFileWriter.WriteAttributeString("PortName", _pc.AssignedPort);
				xmlFileWriter.WriteEndElement();
			}
			catch
			{
				retval = false;
			}

			return retval;
		}


		/// <summary>
		/// Expects the reader to be positioned on the Rapide element. Attributes are read by
		/// position, so their order must stay Ver, then PortName, as WriteXML writes them. Any
		/// other element, or one without attributes, returns true with nothing changed; a
		/// non-numeric version throws and gives false.
		/// </summary>
		public bool ReadXML(System.Xml.XmlReader xmlFileReader)
		{
			bool retval = true;
			try
			{
				if(xmlFileReader.LocalName == "Rapide" && xmlFileReader.HasAttributes) 
				{
					xmlFileReader.MoveToNextAttribute();
					int classver = int.Parse(xmlFileReader.Value);

					xmlFileReader.MoveToNextAttribute();
					// The port is applied before the version check, so a file with a newer version
					// still sets it even though false is returned.
					_pc.AssignedPort = xmlFileReader.Value;
					m_lblActualPortName.Text = _pc.AssignedPort;
					// Moves the reader off the attributes to the next node, so the caller goes on
					// from there.
					xmlFileReader.Read();

					if( classver > _classver ) 
					{
						CKT_ErrorObject.AddError(0,
							(ushort)KT_ErrorCode.INVALID_APPFILE,
							"Invalid Class Version.  Download a more recent version of software please.",
							"AutoSoloPage.ReadXML",
							"DN9340 UI");
						retval = false;
					}
				}
			}
			catch
			{
				retval = false;
			}

			return retval;
		}

		#endregion

#region "DN9340 EQ callbacks"


private void Graphic_OnLevelChanged(Int16 Address, Int16 Channel, Int16 Index, Single Level)
{

	if(this._rapidemsg != null)
	{
		byte[] cmd = new byte[3];
		cmd[0] = (byte)Channel;
		cmd[1] = (byte)Index;
		// Level in dB is sent as (Level + 12) * 10 truncated to a byte, which gives 0.1 dB steps
		// from -12: -12 gives 0, 0 gives 120 and +6 gives 180. Received band levels are decoded
		// with the inverse, byte / 10 - 12.
		Byte value = (byte)((Level + 12.0) * 10.0);
        cmd[2] = value;

        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQLevelChange, Channel, Index, cmd, false, true);
	}

}

/// <summary>
/// Same encoding and same message as Graphic_OnLevelChanged; only the source event differs.
/// </summary>
private void Graphic_OnGlobalLevelChanged(Int16 Address, Int16 Channel, Int16 Index, Single Level)
{
    if (this._rapidemsg != null)
    {
        byte[] cmd = new byte[3];
        cmd[0] = (byte)Channel;
        cmd[1] = (byte)Index;
        Byte value = (byte)((Level + 12.0) * 10.0);
        cmd[2] = value;

        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQLevelChange, Channel, Index, cmd, false, true);
    }
}


private void Graphic_OnAllFlat(Int16 Address, Int16 Channel, GraphicData DataBlock)
{
    SetAllGraphic(Address, Channel, DataBlock);
}

/// <summary>
/// Builds a 63-byte block. Byte 0 holds the channel, bytes 1 to 31 the 31 band levels in the
/// single-level encoding, and bytes 32 to 62 one flag per band: 0 when the band is active, 1 when
/// it is not. If DataBlock's arrays are shorter than 31, the catch leaves the rest zero and the
/// block is still sent. Q and type, bypass and auto-gain then go out as three separate messages.
/// </summary>
private void SetAllGraphic(Int16 Address, Int16 Channel, GraphicData DataBlock)
{

    byte[] cmd = new byte[63];
    cmd[0] = (byte)Channel;
    try
        {

            for (Int32 i = 0; i <= 30; i++)
            {
                cmd[i + 1] = (byte)((DataBlock.m_Level[i] + 12) * 10);
                {
                    if (DataBlock.m_Active[i] == true)
                    {
                        cmd[i + 32] = 0;
                    }
                    else
                    {
                        cmd[i + 32] = 1;
                    }
                }
            }
        }
    catch (Exception)
    {
    }

    _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQSetAllFlat, Channel, -1, cmd, false, true);

	Graphic_OnQTypeChanged(Address, Channel, DataBlock.m_Q, DataBlock.m_Type);
	Graphic_OnByPassChanged(Address, Channel, DataBlock.m_Bypass);
	Graphic_OnAutoGainActiveChanged(Address, Channel, DataBlock.m_AutoGainActive);

}

public eDeviceStatus Online
{
	get
	{
		// Reports NotAvailable once the messaging object is gone.
		if(_rapidemsg != null)
		{
			return _rapidemsg.Status;
		}
		else
		{
			return eDeviceStatus.NotAvailable;
		}
	}

	set
	{

			// Any explicit change of state clears the pending reconnect marker set by an Unavailable
			// status.
			m_WasUnavailable = false;
			if(this._rapidemsg != null)
			{
				// Without a comms device the unit is marked offline, and the messaging object's
				// status is left as it was.
				if(this._pc.CommsDevice != null)
				{
					// Unavailable still counts as online for the configuration; NotAvailable or
					// any other status marks it offline.
					if(eDeviceStatus.Online == value)
					{
						this._pc.UnitOffLine = false;
					}
					else if (eDeviceStatus.Unavailable == value)
					{
						this._pc.UnitOffLine = false;
					}
					else
					{
						this._pc.UnitOffLine = true;
					}

					if(eDeviceStatus.Online == value)		// Going online?
					{
						// The comms device is copied over and the link opened before the status
						// changes, so the resync below goes out over the opened link.
						this._rapidemsg.CommsDevice = _pc.CommsDevice;
						
						this._rapidemsg.Open();
						this._rapidemsg.Status = value;

						// A Mutex is re-entrant for the thread that owns it. Resync sleeps 50 ms
						// for each of the 64 slots, so it lasts at least 3.2 seconds, longer than
						// this wait. A caller on another thread that arrives during a resync can
						// therefore time out and skip its own.
						bool gotMutex = m_ResyncMutex.WaitOne(2000, false);
						if (gotMutex)
						{
							Resync();
						}
						if (gotMutex)
						{
							m_ResyncMutex.ReleaseMutex();
						}
					}
					else
					{
						this._rapidemsg.Status = value;
					}
				}
				else
				{
					this._pc.UnitOffLine = true;
				}
			}

	}
}

/// <summary>
/// Q is sent as Q * 10 - 4 truncated to a byte, so Q 2.0 gives 16; received Q bytes are decoded as
/// byte / 10 + 0.4. An index of -1 marks a message that is not tied to one band, as in the other
/// whole-channel messages.
/// </summary>
private void Graphic_OnQTypeChanged(Int16 Address, Int16 ChannelIndex, Single QVal, DN9340_GraphicEQ_Type Type)
{
	if(this._rapidemsg != null)
	{
		Byte Qtype = (Byte)((QVal*10)-4);
		byte[] cmd = new byte[3];
		cmd[0] = (byte)ChannelIndex;
		cmd[1] = (byte)Type;
        cmd[2] = Qtype;
        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQQChange, ChannelIndex, -1, cmd, false, true);
	}
}

private void Graphic_OnAutoGainActiveChanged(Int16 Address, Int16 ChannelIndex, bool ActiveState)
{
	if(this._rapidemsg != null)
	{
		Byte AG = 0;
		if(ActiveState == true)
		{
			AG = 1;
		}
		byte[] cmd = new byte[2];
		cmd[0] = (byte)ChannelIndex;
		cmd[1] = AG;
        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQAutoGainEnChange, ChannelIndex, -1, cmd, false, true);
	}
}

private void Channel_OnNamesChanged(Int16 Address, Int16 ChanIndex, string ShortName, string LongName)
{
    SetNames(Address, ChanIndex, ShortName, LongName);
}

/// <summary>
/// Builds a 26-byte name block, with the channel 0-based in byte 0. For addresses below 100 the
/// long name gets a 9-character prefix: "Chan ", the address padded to two characters with a
/// leading space, A for channel 1 or B otherwise, and a colon. Address 3, channel 1 and long name
/// Main give "Chan  3A:Main". Bytes 1 to 20 take the first 20 ASCII bytes, which leaves room for 11
/// long-name characters.
/// </summary>
private void SetNames(Int16 Address, Int16 ChanIndex, string ShortName, string LongName)
{
	Int32 nLL = LongName.Length;
	Int32 nSL = ShortName.Length;
	Int32 index = 0;
	string LN = "Chan ";
	if(Address <= 9)
	{
		LN += " ";
	}
	LN += Address.ToString();
	if(ChanIndex == 1)
	{
		LN += "A:";
	}
	else
	{
		LN += "B:";
	}
    byte[] cmd = new byte[26];
    cmd[0] = (byte)(ChanIndex -1);
	LN += LongName;
	System.Text.Encoding encoder = System.Text.Encoding.ASCII;
	byte[] encodedBytes = encoder.GetBytes(LN);
    Buffer.BlockCopy(encodedBytes, 0, cmd, 1, Math.Min(encodedBytes.Length, 20));
	if(nLL < 20)
	{
		// Padding starts at nLL + 10, just after the long name that follows the prefix in bytes 1
		// to 9, and runs to byte 22. Bytes 21 and 22 are then overwritten by the terminator and
		// the short name.
		for(index = nLL + 10; index < 23; index ++)
		{
			cmd[index] = 32;
		}
	}
    cmd[21] = 0;
	byte[] encodedBytesSL = encoder.GetBytes(ShortName);
    // The short name goes in bytes 22 to 24, padded with spaces when shorter than three
    // characters, and byte 25 is a zero terminator; the copy writes nSL bytes from byte 22.
    Buffer.BlockCopy(encodedBytesSL, 0, cmd, 22, nSL);
	if(nSL < 3)
	{
		for(index = 22 + nSL; index < 25; index ++)
		{
			cmd[index] = 32;
		}
	}
    cmd[25] = 0;
    if (_rapidemsg != null)
    {
        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQLongName, (short)(ChanIndex - 1), -1, cmd, true, true);
    }
}



private bool m_WasUnavailable = false;

private bool m_bResyncing = false;

private void _rapidemsg_OnRapideMessageReceived(short UnitAddress, short ChanIndex, short ItemIndex, DN9340Message FuncCode, byte[] Message)
{
	// Messages arrive on the comms thread; they are handled on the UI thread, as they update the
	// unit pages.
	if(this.InvokeRequired)
	{
		this.BeginInvoke(new CKT_RapideMessagingObject.RapideMessageReceivedDelegate(_rapidemsg_OnRapideMessageReceived), new object[] { UnitAddress, ChanIndex, ItemIndex, FuncCode, Message });
		return;
	}
	bool retval = true;
	Single ChangedVal = 0.0f;		// Some messages receieve something other than single byte values, so they
	// will not update the status page.
	Byte ChangedItems = 0;			// This byte is a bit map representing change in DataBlock parameters (Q, Type etc.)
	// See CDN9340GraphicEQ.Masks for the bit position meanings.
	int ChanOffset = 2 * (UnitAddress - 1) + Message[0];

    // ChanOffset combines the 1-based unit address with the 0-based channel in Message[0],
    // matching AddGraphic's slot layout: unit 5 with Message[0] = 1 gives 9. An offset outside the
    // 64 slots throws, and the catch drops the message.
    try
    {
    if ((UnitAddress >= 0) && (UnitAddress <= 32))
    {
        CDN9340GraphicEQ graphic = m_GraphicObjects[ChanOffset];
        if (graphic != null)
        {
            switch (FuncCode)
            {
                case DN9340Message.RapideGEQNameGet:
                case DN9340Message.RapideGEQLongName:
                    // Name request or change
                    {
                        System.Text.Encoding encoder = System.Text.Encoding.ASCII;
                        // Names are read at fixed offsets: 11 long-name bytes from byte 41 and 3
                        // short-name bytes from byte 53, with trailing spaces trimmed.
                        string LongName = encoder.GetString(Message, 41, 11);
                        LongName = LongName.TrimEnd(new Char[] { ' ' });
                        string ShortName = encoder.GetString(Message, 53, 3);
                        ShortName = ShortName.TrimEnd(new Char[] { ' ' });
                        // MultiMasterChange bits are set before the new values are assigned to the
                        // graphic; m_ResetTimer_Elapsed clears them back to zero.
                        graphic.MultiMasterChange |= 0x2;
                        graphic.Channel.LongName = LongName;
                        graphic.Channel.ShortName = ShortName;
                    }
                    break;

                case DN9340Message.RapideBypassChange:
                    graphic.MultiMasterChange |= 0x8;
                    // A non-zero byte 1 means bypass is on.
                    graphic.SetBypassFromRapide(Convert.ToBoolean(Message[1]));
                    if (OnRapideChannelChanged != null)
                    {
                        OnRapideChannelChanged.Invoke(UnitAddress, ChanIndex);
                    }
                    break;

                case DN9340Message.RapideGEQAutoGainEnChange:
                    graphic.MultiMasterChange |= 0x5;
                    // The auto-gain state here, and the auto-gain level in the next case, both
                    // come from byte 11.
                    graphic.AutoGainActive = Convert.ToBoolean(Message[11]);
                    break;

                case DN9340Message.RapideGEQGainHPChange:
                    graphic.MultiMasterChange |= 0x6;
                    graphic.AutoGainLevel = Convert.ToSingle(Message[11]);
                    break;

                case DN9340Message.RapideChannelSet:
                    // Set around the event so that a SetActiveChannel call made by a handler,
                    // directly or from events pumped by DoOutstandingEvents, is not echoed back to
                    // the remote.
                    this.m_fromRapide = true;
                    if (this.OnRapideChannelChanged != null)
                    {
                        this.OnRapideChannelChanged(UnitAddress, ChanIndex);
                    }
                    CKT_StaticFunctions.DoOutstandingEvents();
                    m_fromRapide = false;
                    break;

                case DN9340Message.RapideGEQBandChange:
                    {
                    graphic.MultiMasterChange |= 0x7;
                    // Builds a new data block from the message. UDPIndex levels are read from byte
                    // 1 on and decoded as byte / 10 - 12, so 120 gives 0 dB. Bypass is kept from
                    // the graphic, and names come from the same offsets as a name message. Type,
                    // Q, auto-gain and auto-EQ flags follow at UDPIndex + 26 to + 29.
                    GraphicData newData = new GraphicData(DN9340_UI.GraphicView.UDPIndex);
                    newData.m_Bypass = graphic.Bypass;
                    for (int i = 0; i < DN9340_UI.GraphicView.UDPIndex; i++)
                    {
                        newData.m_Level[i] = (float)(((float)Message[i+1]) / 10.0 - 12.0);
                    }
                    System.Text.Encoding encoder = System.Text.Encoding.ASCII;
                    string LongName = encoder.GetString(Message, 41, 11);
                    LongName = LongName.TrimEnd(new Char[] { ' ' });
                    string ShortName = encoder.GetString(Message, 53, 3);
                    ShortName = ShortName.TrimEnd(new Char[] { ' ' });

                    graphic.Channel.LongName = LongName;
                    graphic.Channel.ShortName = ShortName;

                    newData.m_Type = (DN9340_GraphicEQ_Type)Message[DN9340_UI.GraphicView.UDPIndex + 26];
                    // Inverse of the send-side Q encoding: byte 16 gives 1.6 + 0.4 = 2.0.
                    newData.m_Q = (float)(((float)Message[DN9340_UI.GraphicView.UDPIndex + 27]) / 10.0 + 0.4);
                    newData.m_AutoGainActive = Convert.ToBoolean(Message[DN9340_UI.GraphicView.UDPIndex + 28]);
                    newData.m_AutoEQActive = Convert.ToBoolean(Message[DN9340_UI.GraphicView.UDPIndex + 29]);
                    graphic.RapideUpdate(newData);
                    }
                    break;

                default:
                    retval = false;         // Unrecognized  message
                    break;

            }
            // Only recognised messages for a registered graphic reach listeners.
            if (retval && OnMsgReceived != null)
            {
                OnMsgReceived.Invoke(UnitAddress, ChanIndex, ItemIndex, ChangedItems, ChangedVal);
            }
        }
    }
    }
    catch (Exception)
    {
    }
}

private void Graphic_OnByPassChanged(Int16 UnitAddress, Int16 ChannelIndex, Boolean Bypass)
{
	Byte ByPass = 0;
	if(Bypass == true)
	{
		ByPass = 1;
	}
	byte[] Cmd = new byte[2];
	Cmd[0] = (byte)ChannelIndex;
	Cmd[1] = ByPass;
	if(_rapidemsg != null)
	{
        this._rapidemsg.SendMessage(UnitAddress, DN9340Message.RapideBypassChange, ChannelIndex, -1, Cmd, false, true);
	}
}

/// <summary>
/// Takes a 1-based channel (1 or 2) and sends it 0-based with a select flag of 1. The whole call is
/// skipped while a remote channel selection is being handled.
/// </summary>
public void SetActiveChannel(short Address, short ChannelID)
{
	if (!m_fromRapide)
	{
		if(Address >=0 && Address <= 32)
		{
			if(ChannelID == 1 | ChannelID == 2)
			{
				byte[] cmd = new byte[2];
				cmd[0] = (byte)(ChannelID - 1);
				cmd[1] = 1;
				
				if(_rapidemsg != null)
				{
                    _rapidemsg.SendMessage(Address, DN9340Message.RapideChannelSet, (short)(ChannelID - 1), -1, cmd, false, true);
				}
			}
		}
	}
}

/// <summary>
/// This clears the remote-change markers on every registered graphic, but only while the link
/// status is not NotAvailable.
/// </summary>
private void m_ResetTimer_Elapsed()
{

    CDN9340GraphicEQ graphic = null;
    if ((this._rapidemsg != null) && (this._rapidemsg.Status != eDeviceStatus.NotAvailable))
    {
        if (m_GraphicObjects != null)
        {
            for (int i = 0; i < m_GraphicObjects.Length; i++ )
            {
                graphic = m_GraphicObjects[i];
                if (graphic != null)
                {
                    graphic.MultiMasterChange = 0;
                    graphic = null;
                }
               
            }
        }
    }
}

private void m_PollTimer_Elapsed()
{
	if(this._rapidemsg != null)
	{
		if(this._rapidemsg.Status != eDeviceStatus.NotAvailable)
		{
            // Addresses the Rapide itself rather than a unit, with channel 0 and no payload.
            this._rapidemsg.SendMessage(RAPIDE_ADDRESS, DN9340Message.RapideGetUnitAddress, 0, -1, false, false);
		}
	}
}

/// <summary>
/// A fader group change pushes the whole channel block, as the all-flat and init events do.
/// </summary>
private void Graphic_OnFaderGroupChanged(Int16 Address, Int16 ChannelIndex, GraphicData DataBlock)
{
    SetAllGraphic(Address, ChannelIndex, DataBlock);
}


    /// <summary> 
/// Required method for Designer support - do not modify 
/// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.m_toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.m_lblTitle = new System.Windows.Forms.Label();
        this.m_lblPortname = new System.Windows.Forms.Label();
        this.m_lblActualPortName = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.btnOnline = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // m_lblTitle
        // 
        this.m_lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_lblTitle.ForeColor = System.Drawing.Color.Black;
        this.m_lblTitle.Location = new System.Drawing.Point(0, 1);
        this.m_lblTitle.Name = "m_lblTitle";
        this.m_lblTitle.Size = new System.Drawing.Size(80, 24);
        this.m_lblTitle.TabIndex = 2;
        this.m_lblTitle.Text = "RAPID  :";
        this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // m_lblPortname
        // 
        this.m_lblPortname.ForeColor = System.Drawing.Color.Black;
        this.m_lblPortname.Location = new System.Drawing.Point(90, 0);
        this.m_lblPortname.Name = "m_lblPortname";
        this.m_lblPortname.Size = new System.Drawing.Size(94, 24);
        this.m_lblPortname.TabIndex = 3;
        this.m_lblPortname.Text = "Port Name:";
        this.m_lblPortname.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // m_lblActualPortName
        // 
        this.m_lblActualPortName.ForeColor = System.Drawing.Color.Black;
        this.m_lblActualPortName.Location = new System.Drawing.Point(194, 0);
        this.m_lblActualPortName.Name = "m_lblActualPortName";
        this.m_lblActualPortName.Size = new System.Drawing.Size(216, 23);
        this.m_lblActualPortName.TabIndex = 4;
        this.m_lblActualPortName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label1
        // 
        this.label1.BackColor = System.Drawing.SystemColors.ControlText;
        this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.ForeColor = System.Drawing.Color.White;
        this.label1.Location = new System.Drawing.Point(58, 2);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(20, 22);
        this.label1.TabIndex = 5;
        this.label1.Text = "E";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // btnOnline
        // 
        this.btnOnline.BackColor = System.Drawing.Color.Red;
        this.btnOnline.ForeColor = System.Drawing.Color.Black;
        this.btnOnline.Location = new System.Drawing.Point(418, 3);
        this.btnOnline.Name = "btnOnline";
        this.btnOnline.Size = new System.Drawing.Size(64, 22);
        this.btnOnline.TabIndex = 6;
        this.btnOnline.Text = "Online";
        this.btnOnline.Click += new System.EventHandler(this.btnOnline_Click);
        // 
        // CKT_Rapide
        // 
        this.Controls.Add(this.btnOnline);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.m_lblActualPortName);
        this.Controls.Add(this.m_lblPortname);
        this.Controls.Add(this.m_lblTitle);
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Name = "CKT_Rapide";
        this.Size = new System.Drawing.Size(486, 27);
        this.ResumeLayout(false);

    }
#endregion

#region "DN9340Unit callbacks"

private void Graphic_OnInitEvent(Int16 Address, Int16 ChannelIndex, GraphicData DataBlock)
{
    SetAllGraphic(Address, ChannelIndex, DataBlock);
}

/// <summary>
/// Asks the unit for one channel's full data; ChannelID is 1-based and goes out 0-based.
/// </summary>
public void GetAllGraphic(Int16 Address, Int16 ChannelID)
{
	if(_rapidemsg != null)
	{
		byte[] cmd = new byte[1];
		cmd[0] = (byte)(ChannelID - 1);
        _rapidemsg.SendMessage(Address, DN9340Message.RapideGEQRequest, (short)(ChannelID - 1), -1, cmd, false, true);
	}
}

#endregion "DN9340Unit callbacks"

private void _rapidemsg_OnDeviceStatusChanged(eDeviceStatus State)
{
	// A status raised on the comms thread is shown on the UI thread.
	if(this.InvokeRequired)
	{
		this.BeginInvoke(new COBRINOMessagingObject.DeviceStatusDelegate(_rapidemsg_OnDeviceStatusChanged), new object[] { State });
		return;
	}
	if(eDeviceStatus.Online == State)
	{
		this.btnOnline.BackColor = System.Drawing.Color.LimeGreen;
		this._pc.UnitOffLine = false;
		// After an Unavailable period the device is cycled offline then online. This forces the Online
		// setter to resync every channel.
		if(m_WasUnavailable == true)
		{
			// While the flag is set, the NotAvailable status raised by the cycle does not turn the
			// button red or mark the unit offline.
			m_bResyncing = true;
				this.Online = eDeviceStatus.NotAvailable;
				System.Threading.Thread.Sleep(50);

				this.Online = eDeviceStatus.Online;
			m_bResyncing = false;
		}
		// Cleared here as well as in the Online setter, which the cycle above has already called.
		m_WasUnavailable = false;
	}
	else if(eDeviceStatus.Unavailable == State)
	{
		this.btnOnline.BackColor = System.Drawing.Color.Yellow;
		this._pc.UnitOffLine = false;
		// Unavailable still counts as online, but it marks that a resync is needed once the device is
		// available again.
		this.m_WasUnavailable = true;
	}
	else
	{
		if(m_bResyncing == false)		//Don't change the UI during a resync.
		{
			this.btnOnline.BackColor = System.Drawing.Color.Red;
			this._pc.UnitOffLine = true;
			this.m_WasUnavailable = false;
		}
	}
}

/// <summary>
/// If the new address is outside 1 to 32, the graphic ends up unhooked and in no slot.
/// </summary>
private void Graphic_OnUnitAddressChanged(Int16 oldAddress, Int16 newAddress, Int16 ChannelID, CDN9340GraphicEQ thisGraphic)
{
	this.RemoveGraphic(oldAddress, ChannelID, thisGraphic);
	this.AddGraphic(newAddress, ChannelID, thisGraphic);

}

private void Channel_OnLinkedChanged(Int16 Address, Int16 ChannelID, Boolean LinkState)
{
	if(this._rapidemsg != null)
	{
		Byte Linkit = 0;
		if(LinkState == true)
		{
			Linkit = 1;
		}
		byte[] cmd = new byte[2];
		cmd[0] = (byte)(ChannelID - 1);
		cmd[1] = Linkit;
		_rapidemsg.SendMessage(Address, DN9340Message.RapideChannelLink, (short)(ChannelID - 1), -1, cmd, false, true);
		// On unlink, channel 1 becomes the unit's active channel, unless a remote channel
		// selection is being handled.
		if(LinkState == false)
		{
			this.SetActiveChannel(Address, 1);
		}
	}
}

/// <summary>
/// Write-only. Each assignment sends a one-byte flag, 1 for true and 0 for false, always to address
/// 1, channel 1, index 1.
/// </summary>
public bool GlobalMode
{
	set
	{
		if(_rapidemsg != null)
		{
			byte[] cmd = new byte[1];
			if(value == true)
			{
				cmd[0] = 1;
			}
			else
			{
				cmd[0] = 0;
			}
            _rapidemsg.SendMessage(1, DN9340Message.RapideGEQGlobalSet, 1, 1, cmd, true, true);
		}
	}
}

/// <summary>
/// Toggles the link: NotAvailable goes to Online, while Online or Unavailable goes to NotAvailable.
/// Without a comms device on the messaging object, only an error is reported.
/// </summary>
private void btnOnline_Click(object sender, System.EventArgs e)
{
	if(this._rapidemsg.CommsDevice == null)
	{
		CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, "The Rapide has not been assigned a Port.", "Online");
	}
	else
	{

		if(this._rapidemsg.Status == eDeviceStatus.NotAvailable)
		{
			this.Online = eDeviceStatus.Online;
		}
		else
		{
			this.Online = eDeviceStatus.NotAvailable;
		}
	}
}

	private System.Threading.Mutex m_ResyncMutex;

	/// <summary>
	/// This pushes the stored data for every registered channel to the remote. It does nothing
	/// unless the status is Online.
	/// </summary>
	public void Resync()
	{
		Cursor.Current = Cursors.WaitCursor;
		if(eDeviceStatus.Online == this.Online)
		{
			Int16 Unit = 0, Chan = 0;
			if(m_GraphicObjects != null)
			{
				GraphicData gData = new GraphicData(DN9340_UI.GraphicView.UDPIndex);
				// Walks the slots from highest to lowest, so the last channel pushed, which is
				// reported through OnActivateTab, is in the lowest registered slot; if no slot is
				// registered, Unit and Chan stay 0. GlobalMode true is sent before each push and
				// false once after the loop. gData is one buffer reused for every channel.
				for(int i = m_GraphicObjects.Length - 1; i >= 0; i--)
				{
					Cursor.Current = Cursors.WaitCursor;
					if(this.m_GraphicObjects[i] != null)
					{
						this.GlobalMode = true;
						Unit = this.m_GraphicObjects[i].Channel.Unit.Address;
						Chan = (Int16)(this.m_GraphicObjects[i].Number - 1);
						m_GraphicObjects[i].GetData(ref gData);
						SetAllGraphic(Unit, Chan, gData);

					}
					
					// The 50 ms pause also runs for empty slots, so a pass over all 64 slots takes
					// at least 3.2 seconds.
					System.Threading.Thread.Sleep(50);
					
					
				}
			}
			this.GlobalMode = false;
			if(this.OnActivateTab != null)
			{
				// Chan is already Number - 1, the 0-based channel that the handler takes.
				this.OnActivateTab(Unit, Chan);
			}
		}
		Cursor.Current = Cursors.Default;
		// Lets queued UI messages run before returning, including those posted by BeginInvoke from
		// the comms thread.
		Application.DoEvents();
	}

}

}
