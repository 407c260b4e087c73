using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DN9340Managed;
using KTMidas;

namespace DN9340_UI
{
	/// <summary>
	/// The window of one unit, created by the host by class name for either device type. It owns
	/// the managed unit, registers its two channel bars with the one fast-nav window and shows a
	/// page per tagTabName for each channel.
	/// </summary>
	public class DN9340Parent : Form
	{
		/// <summary>
		/// Wrap GoOnline, DeactivateMeLights and SetChannelA for the memory dialogs, which post
		/// them to this window from their worker threads.
		/// </summary>
		public DelegateSetOnline			m_SetOnline;
		public DelegateDeactivateMeLights	m_DelegateDeactivateMeLights;
		public DelegateSetChannelA			m_DelegateSetChannelA;

		private CDN9340			m_Unit;
		private DN9340FastNav	m_FastNav;
		private DN9340NavBar	m_NavBar1;
		private DN9340NavBar	m_NavBar2;
		private IKT_Application	m_Application = null;
		private bool			m_bAdded = false;

		private tagTabName		m_ChannelALastTab = tagTabName.enLevelDelay;
		private tagTabName		m_ChannelBLastTab = tagTabName.enLevelDelay;

		private TabControl		m_ChannelTabs;
		private TabPage			m_ChannelAPage;
		private TabPage			m_ChannelBPage;
		private TabControl		m_ChannelATabs;
		private TabControl		m_ChannelBTabs;
		// One page per tagTabName, indexed by its value, for channel A and channel B.
		private TabPage[]		m_ChannelAPages;
		private TabPage[]		m_ChannelBPages;
		private KTMeter.KTStatusLED m_ActivityLight;
		// The pages (Pages/) of channel A, then of channel B, in tagTabName order.
		private ChannelPage[]	m_Pages;

		private static readonly string[] PAGE_TITLES = { "Level/Delay", "Filters", "Parametrics", "Graphic", "Dynamic" };
		// Lock bit of each page, indexed by tagTabName: 16 Gain/Delay, 8 Filters, 2 PEQ, 1 GEQ, 4 DEQ.
		private static readonly byte[] PAGE_LOCKS = { 16, 8, 2, 1, 4 };

		public DN9340Parent()
		{
			InitializeComponent();

			m_Unit = new CDN9340();
			m_Unit.Initialise();

			m_SetOnline = new DelegateSetOnline(GoOnline);
			m_DelegateDeactivateMeLights = new DelegateDeactivateMeLights(DeactivateMeLights);
			m_DelegateSetChannelA = new DelegateSetChannelA(SetChannelA);

			m_FastNav = DN9340FastNav.GetInstance();
			m_NavBar1 = new DN9340NavBar(m_FastNav);
			m_NavBar2 = new DN9340NavBar(m_FastNav);

			m_Unit.OnUnitAddressChanged += new CDN9340.UnitAddressChanged(m_Unit_OnUnitAddressChanged);
			m_Unit.OnUnitNameChanged += new CDN9340.UnitNameChanged(m_Unit_OnUnitNameChanged);
			m_Unit.OnOnlineChanged += new CDN9340.OnlineChanged(m_Unit_OnOnlineChanged);
			m_Unit.Memory.Channel(1).OnMuteChanged += new CDN9340Channel.MuteChanged(Channel_OnMuteChanged);
			m_Unit.Memory.Channel(2).OnMuteChanged += new CDN9340Channel.MuteChanged(Channel_OnMuteChanged);
			m_Unit.Memory.OnLinkStatusChanged += new CDN9340Memory.LinkStatusChanged(Memory_OnLinkStatusChanged);

			// The channel pages in their TabPages; the unit's meter packets feed their meters
			// while the window can be seen.
			m_Pages = new ChannelPage[2 * PAGE_TITLES.Length];
			ChannelPage.CreatePages(m_Unit.Memory, 1, m_ChannelAPages).CopyTo(m_Pages, 0);
			ChannelPage.CreatePages(m_Unit.Memory, 2, m_ChannelBPages).CopyTo(m_Pages, PAGE_TITLES.Length);
			m_Unit.OnMeterPacketReceived += new MeterPacket(m_Unit_OnMeterPacketReceived);
			this.VisibleChanged += new EventHandler(AreMetersVisible);
			this.Resize += new EventHandler(AreMetersVisible);

			this.Load += new EventHandler(DN9340Parent_Load);
		}

		#region Host

		public IKT_Application theApplication
		{
			get { return m_Application; }
			set
			{
				m_Application = value;
				// Only a new application moves the fast-nav window: re-owning a shown window
				// hides it under Mono.
				if(m_FastNav.ParentApplication != value)
				{
					m_FastNav.ParentApplication = value;
				}
			}
		}

		public IKT_DevicePortConfiguration2 DevicePortConfiguration
		{
			get { return m_Unit.DevicePortConfiguration; }
			set { m_Unit.DevicePortConfiguration = value; }
		}

		public IKT_UnitNumberGenerator UnitNumberGenerator
		{
			set { m_Unit.UnitNumberGenerator = value; }
		}

		#endregion

		#region Unit

		public CDN9340 Unit
		{
			get { return m_Unit; }
		}

		public CDN9340Memory Memory
		{
			get { return m_Unit.Memory; }
		}

		public short Address
		{
			get { return m_Unit.Address; }
		}

		public short UnitAddress
		{
			get { return m_Unit.Address; }
		}

		public bool MasterUnit
		{
			get { return m_Unit.MasterUnit; }
			set { m_Unit.MasterUnit = value; }
		}

		public CDN9340GraphicEQ GraphicEQ(short Channel)
		{
			return m_Unit.Memory.Channel(Channel).GraphicEQ;
		}

		/// <summary>
		/// Puts the unit online, then sends the computer's values to it (Set All) or reads the
		/// unit's values (Get All).
		/// </summary>
		public void GoOnline(KT_SynchroniseOption Option)
		{
			m_Unit.Online = eDeviceStatus.Online;
			if(eDeviceStatus.Online == m_Unit.Online)
			{
				if(KT_SynchroniseOption.ID_SETALL == Option)
				{
					m_Unit.Memory.SetAllValues();
				}
				else
				{
					m_Unit.Memory.GetAllValues();
					m_FastNav.CheckLockingFlag(m_Unit.FunctionLocks);
					ApplyLockFlags();
				}
				UpdateChannelNameTextBoxes();
			}
			AreMetersVisible(this, EventArgs.Empty);
		}

		public void GoOffline(object Sender)
		{
			m_Unit.Online = eDeviceStatus.Offline;
		}

		public void SetMute(short ChanIndex, bool State)
		{
			m_Unit.Memory.Channel(ChanIndex).Mute = State;
		}

		#endregion

		#region Pages

		public tagTabName ChannelALastTab
		{
			get { return m_ChannelALastTab; }
		}

		public tagTabName ChannelBLastTab
		{
			get { return m_ChannelBLastTab; }
		}

		/// <summary>
		/// Brings the window forward on channel 1 (A) or 2 (B) and the given page, and remembers
		/// that page as the channel's last one.
		/// </summary>
		public void ActivateTab(short ChannelID, tagTabName TargetTab)
		{
			if(WindowState == FormWindowState.Minimized)
			{
				WindowState = FormWindowState.Normal;
			}
			Show();
			Activate();
			BringToFront();

			if(2 == ChannelID)
			{
				m_ChannelTabs.SelectedTab = m_ChannelBPage;
				m_ChannelBTabs.SelectedTab = m_ChannelBPages[(int)TargetTab];
				m_ChannelBLastTab = TargetTab;
			}
			else
			{
				m_ChannelTabs.SelectedTab = m_ChannelAPage;
				m_ChannelATabs.SelectedTab = m_ChannelAPages[(int)TargetTab];
				m_ChannelALastTab = TargetTab;
			}
		}

		/// <summary>
		/// Shows channel A and refreshes it from the memory. Called from worker threads too.
		/// </summary>
		public void SetChannelA()
		{
			if(InvokeRequired)
			{
				Invoke(new DelegateSetChannelA(SetChannelA));
				return;
			}
			m_ChannelTabs.SelectedTab = m_ChannelAPage;
			UpdateChannelNameTextBoxes();
		}

		/// <summary>
		/// Shows each channel's names on its page.
		/// </summary>
		public void UpdateChannelNameTextBoxes()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateChannelNameTextBoxes));
				return;
			}
			m_ChannelAPage.Text = "A: " + m_Unit.Memory.Channel(1).LongName;
			m_ChannelBPage.Text = "B: " + m_Unit.Memory.Channel(2).LongName;
			m_NavBar1.ChannelName = m_Unit.Memory.Channel(1).LongName;
			m_NavBar2.ChannelName = m_Unit.Memory.Channel(2).LongName;
			foreach(ChannelPage page in m_Pages)
			{
				page.UpdateFromModel();
			}
		}

		/// <summary>
		/// Disables the pages whose function lock bit is set (1 GEQ, 2 PEQ, 4 DEQ, 8 Filters,
		/// 16 Gain/Delay).
		/// </summary>
		public void ApplyLockFlags()
		{
			byte locks = m_Unit.FunctionLocks;
			for(int i = 0; i < PAGE_LOCKS.Length; i++)
			{
				bool enabled = (0 == (locks & PAGE_LOCKS[i]));
				m_ChannelAPages[i].Enabled = enabled;
				m_ChannelBPages[i].Enabled = enabled;
			}
		}

		/// <summary>
		/// Meters run while the window can be seen.
		/// </summary>
		public void AreMetersVisible(object sender, EventArgs e)
		{
			m_Unit.Metering = Visible && (WindowState != FormWindowState.Minimized) &&
				(eDeviceStatus.Online == m_Unit.Online);
			if(!m_Unit.Metering)
			{
				ChannelPage.MetersOff(m_Pages);
			}
		}

		/// <summary>
		/// Shows the unit's status on the window's activity light.
		/// </summary>
		public void SetActivityLight(object sender, EventArgs e)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new EventHandler(SetActivityLight), new object[] { sender, e });
				return;
			}
			switch(m_Unit.Online)
			{
				case eDeviceStatus.Online:
					m_ActivityLight.BackColor = Color.Lime;
					break;
				case eDeviceStatus.Unavailable:
					m_ActivityLight.BackColor = Color.Yellow;
					break;
				default:
					m_ActivityLight.BackColor = Color.Red;
					break;
			}
		}

		/// <summary>
		/// Switches the meter lights off while the memory and copy dialogs work. Metering itself
		/// is left as it is, so the meters light again with the unit's next meter packet.
		/// </summary>
		private void DeactivateMeLights()
		{
			ChannelPage.MetersOff(m_Pages);
		}

		#endregion

		#region Events

		private void DN9340Parent_Load(object sender, EventArgs e)
		{
			UpdateTitle();
			if(!m_bAdded)
			{
				m_bAdded = true;
				m_FastNav.AddDevice(this, m_NavBar1, m_NavBar2);
				m_FastNav.CheckLockingFlag(m_Unit.FunctionLocks);
				ApplyLockFlags();
				UpdateChannelNameTextBoxes();
				m_FastNav.Show();
			}
			SetActivityLight(this, e);
		}

		private void Channel_OnMuteChanged(short ChanIndex, bool MuteState)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new CDN9340Channel.MuteChanged(Channel_OnMuteChanged), new object[] { ChanIndex, MuteState });
				return;
			}
			m_NavBar1.SetMute(ChanIndex, MuteState);
			m_NavBar2.SetMute(ChanIndex, MuteState);
		}

		private void Memory_OnLinkStatusChanged(bool LinkState)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new CDN9340Memory.LinkStatusChanged(Memory_OnLinkStatusChanged), new object[] { LinkState });
				return;
			}
			m_NavBar1.SetLinked(LinkState);
			m_NavBar2.SetLinked(LinkState);
		}

		private void m_Unit_OnMeterPacketReceived(short Address, byte[] Data)
		{
			if(m_Unit.Metering)
			{
				ChannelPage.ShowMeters(m_Pages, Data);
			}
		}

		private void m_Unit_OnOnlineChanged(eDeviceStatus State)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new CDN9340.OnlineChanged(m_Unit_OnOnlineChanged), new object[] { State });
				return;
			}
			SetActivityLight(this, EventArgs.Empty);
			AreMetersVisible(this, EventArgs.Empty);
		}

		private void m_Unit_OnUnitAddressChanged(short Address)
		{
			UpdateTitle();
		}

		private void m_Unit_OnUnitNameChanged(string UnitName)
		{
			UpdateTitle();
		}

		private void UpdateTitle()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateTitle));
				return;
			}
			Text = "Unit " + m_Unit.Address + " - " + m_Unit.UnitName;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if(m_bAdded)
			{
				m_bAdded = false;
				m_FastNav.RemoveDevice(this);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_bAdded)
				{
					m_bAdded = false;
					m_FastNav.RemoveDevice(this);
				}
				if(m_Unit != null)
				{
					m_Unit.OnUnitAddressChanged -= new CDN9340.UnitAddressChanged(m_Unit_OnUnitAddressChanged);
					m_Unit.OnUnitNameChanged -= new CDN9340.UnitNameChanged(m_Unit_OnUnitNameChanged);
					m_Unit.OnOnlineChanged -= new CDN9340.OnlineChanged(m_Unit_OnOnlineChanged);
					m_Unit.Memory.Channel(1).OnMuteChanged -= new CDN9340Channel.MuteChanged(Channel_OnMuteChanged);
					m_Unit.Memory.Channel(2).OnMuteChanged -= new CDN9340Channel.MuteChanged(Channel_OnMuteChanged);
					m_Unit.Memory.OnLinkStatusChanged -= new CDN9340Memory.LinkStatusChanged(Memory_OnLinkStatusChanged);
					m_Unit.OnMeterPacketReceived -= new MeterPacket(m_Unit_OnMeterPacketReceived);
					this.VisibleChanged -= new EventHandler(AreMetersVisible);
					this.Resize -= new EventHandler(AreMetersVisible);
					m_Unit.Dispose();
					m_Unit = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		private void InitializeComponent()
		{
			this.m_ChannelTabs = new TabControl();
			this.m_ChannelAPage = new TabPage();
			this.m_ChannelBPage = new TabPage();
			this.m_ChannelATabs = new TabControl();
			this.m_ChannelBTabs = new TabControl();
			this.m_ActivityLight = new KTMeter.KTStatusLED();
			this.SuspendLayout();

			m_ChannelAPages = new TabPage[PAGE_TITLES.Length];
			m_ChannelBPages = new TabPage[PAGE_TITLES.Length];
			for(int i = 0; i < PAGE_TITLES.Length; i++)
			{
				m_ChannelAPages[i] = new TabPage(PAGE_TITLES[i]);
				m_ChannelAPages[i].BackColor = Color.Ivory;
				m_ChannelATabs.TabPages.Add(m_ChannelAPages[i]);
				m_ChannelBPages[i] = new TabPage(PAGE_TITLES[i]);
				m_ChannelBPages[i].BackColor = Color.FromArgb(242, 231, 210);
				m_ChannelBTabs.TabPages.Add(m_ChannelBPages[i]);
			}

			this.m_ChannelATabs.Dock = DockStyle.Fill;
			this.m_ChannelATabs.Name = "m_ChannelATabs";
			this.m_ChannelBTabs.Dock = DockStyle.Fill;
			this.m_ChannelBTabs.Name = "m_ChannelBTabs";

			this.m_ChannelAPage.Name = "m_ChannelAPage";
			this.m_ChannelAPage.Text = "A";
			this.m_ChannelAPage.Controls.Add(this.m_ChannelATabs);
			this.m_ChannelBPage.Name = "m_ChannelBPage";
			this.m_ChannelBPage.Text = "B";
			this.m_ChannelBPage.Controls.Add(this.m_ChannelBTabs);

			this.m_ChannelTabs.Dock = DockStyle.Fill;
			this.m_ChannelTabs.Name = "m_ChannelTabs";
			this.m_ChannelTabs.TabPages.Add(this.m_ChannelAPage);
			this.m_ChannelTabs.TabPages.Add(this.m_ChannelBPage);

			this.m_ActivityLight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.m_ActivityLight.Location = new Point(574, 4);
			this.m_ActivityLight.Name = "m_ActivityLight";
			this.m_ActivityLight.BackColor = Color.Red;

			this.ClientSize = new Size(594, 400);
			this.Controls.Add(this.m_ActivityLight);
			this.Controls.Add(this.m_ChannelTabs);
			this.m_ActivityLight.BringToFront();
			this.Font = new Font("Microsoft Sans Serif", 8F);
			this.Name = "DN9340Parent";
			this.Text = "DN9340";
			this.ResumeLayout(false);
		}
	}
}
