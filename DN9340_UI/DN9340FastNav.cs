/*
 * A single shared navigation window that lists two nav bars per Helix device, one for each
 * channel, stacked 28 pixels apart inside a scrolling panel, and offers global actions across all
 * units: online, offline, mute, copy, memory management, function locking, solo tracking and
 * global graphic. Callers obtain the form through GetInstance, assign ParentApplication, then call
 * AddDevice for each device and RemoveDevice when it goes away. The form closes for real only once
 * the reference count drops to zero. A hidden Helix STS device and a Rapide device are created
 * with the form, and both feed channel-selection events into the same list. That list,
 * m_NavBarList, is kept sorted so that a unit's channel-2 bar directly follows its channel-1 bar,
 * and the channel lookups rely on that order.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DN9340_UI.AutoSoloPage;
using DN9340_UI.GlobalGraphic;
using DN9340_UI.Rapide;
using PelneVio;
using KTControls;
using DN9340Managed;
using KTMidas;
using KTMeter;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for DN9340FastNav.
	/// </summary>
	public class DN9340FastNav : Form
	{
        /// <summary>
        /// Height in pixels of one nav bar row. ReDrawNavBars steps each bar's Top by this value,
        /// and ResizeFormAndPanels multiplies it by two rows per reference.
        /// </summary>
        private const int NAVBARCONTROL_OFFSET = 28;

        //Form Information
        private const int MaxHeight = 9;
        /// <summary>
        /// Form width used once the nav bar panel exceeds MaxHeight references and the scrolling
        /// panel shows a vertical scroll bar.
        /// </summary>
        private const int WidthScrolling =510;
        /// <summary>
        /// Width of both the form and the scrolling panel while every nav bar fits without
        /// scrolling.
        /// </summary>
        private const int WidthNotScrolling = 493;
        /// <summary>
        /// Space above the scrolling panel taken by the global buttons and the STS and Rapide
        /// strips. It is added to the panel height when the form is sized.
        /// </summary>
        private const int TitleHeight = 105;

        private const string NO_MASTER_UNIT     = "No Master Unit";
        
        /// <summary>
        /// Used only as the initial capacity of m_NavBarList; it does not limit how many bars can
        /// be added.
        /// </summary>
        private const short MAX_CHANNEL_INDEX   = 64;

        private System.Windows.Forms.Button btnGlobalOnline;
        private System.Windows.Forms.Button btnGlobalOffline;
        private System.Windows.Forms.Button m_btCopyAndPaste;
        private System.Windows.Forms.Button m_btSystemMemories;
        private Panel m_NavBarPanel;
        private CKT_DerivedPanel m_ScrollingPanel;
        private ToolTip m_ToolTips;
        /// <summary>
        /// Created on the progress thread by StartProgressBar. The global-online handler reaches it
        /// only through its delegates.
        /// </summary>
        private CKT_KTProgressBar m_ProgressBar = null;
        /// <summary>
        /// Set by the progress thread once it has assigned m_ProgressBar.
        /// </summary>
        private AutoResetEvent m_ProgressBarCreated = new AutoResetEvent(false);
        /// <summary>
        /// The last raw channel ID accepted by Unit_AutoSoloReceived, stored before the 128 offset
        /// is removed. In Helix EQ mode, a repeat of this ID is dropped. It starts at 255, so the
        /// first message with any other ID is never treated as a repeat.
        /// </summary>
        private short g_LastAutoSolMsg = 255;

        private IContainer components;
        /// <summary>
        /// The one shared form. Dispose clears it so that the next GetInstance builds a new window.
        /// </summary>
        private static DN9340FastNav instance;
        /// <summary>
        /// Raised by each GetInstance call and lowered by each successful RemoveDevice. It drives
        /// form sizing, nav bar naming and whether closing is allowed.
        /// </summary>
        private static int numOfReference;        

        private IKT_Application m_Application = null;
        private Button m_btAutoSolo;
        /// <summary>
        /// Holds DN9340NavBar controls in pairs, channel 1 and channel 2 of each device.
        /// SortNavBarList keeps them in comparer order, and the channel lookups take the entry
        /// after a unit's first match as its channel-2 bar.
        /// </summary>
        private ArrayList m_NavBarList = null;
        private Button m_btFunctionLocking;
        /// <summary>
        /// When true, Memory Management is refused. CheckLockingFlag and the function locking
        /// dialog set it.
        /// </summary>
        private bool m_Locked = false;
        private Button btnGlobalGraphic;
        /// <summary>
        /// Grows by 56 (two 28-pixel rows) for each added device and shrinks by the same amount on
        /// removal.
        /// </summary>
        private int LastControl;
        
        private CKT_AutoSoloPage m_AutoSoloPage;
        private CKT_HelixSTS m_HelixSTS = null;
        private Button m_btMuteAll;
        private Button m_btUnMuteAll;

        private CKT_Rapide m_Rapide = null;

        private CKT_GlobalGraphic m_GlobalGraphic;

        /// <summary>
        /// Each of these three flags lets Unit_AutoSoloReceived show its mode-mismatch warning only
        /// once. m_btAutoSolo_Click clears a flag when the STS mode is switched into that flag's
        /// mode.
        /// </summary>
        private bool m_bFirstTimeConsoleDirectReceived = false;
        private bool m_bFirstTimeRapideReceived        = false;
        private bool m_bFirstTimeHelixReceived         = false;

		private DN9340FastNav()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The solo tracking page lives as long as the form. Its STSMode is what incoming solo
            // messages are checked against.
            m_AutoSoloPage = new CKT_AutoSoloPage();
            // Starts at zero; GetInstance adds one right after this constructor returns.
            numOfReference = 0;
            LastControl = NAVBARCONTROL_OFFSET;
            Left = 0;
            Top = 100;
            // Fixed nav bar width inside the 493-pixel form; ResizeFormAndPanels changes only the
            // heights.
            m_NavBarPanel.Width = 486;
            // Closing is intercepted so the window hides while devices still reference it (see
            // FormClosing).
            this.Closing +=new CancelEventHandler(FormClosing);

            m_NavBarList = new ArrayList(MAX_CHANNEL_INDEX);

            m_GlobalGraphic = new CKT_GlobalGraphic();

            //By default the STS's tab is set at (0,1) and already has the 
            //correct background colour.
            m_HelixSTS = new CKT_HelixSTS();
            // The STS control is shrunk to 1x1 and sent to the back, so it sits in the form's
            // control tree without taking visible space.
            m_HelixSTS.BackColor = Color.LimeGreen;
           
            m_HelixSTS.Location = new System.Drawing.Point(0,1);
            m_HelixSTS.SendToBack();
            m_HelixSTS.Size = new System.Drawing.Size(1,1);

            // Raw STS packets arrive here and are turned into solo channel selections by
            // m_HelixSTS_OnSTSDateReceived.
            m_HelixSTS.OnSTSDateReceived += new CKT_HelixSTS.DelegateSTSDataReceived(m_HelixSTS_OnSTSDateReceived);
    
            this.Controls.Add(m_HelixSTS);


            //By default the CKT_Rapide's tab is set at (0,78) and already has the 
            //correct background colour.

            //The rapide must be initialised here, as it will parse any packets
            //at device creation time.
            m_Rapide = new CKT_Rapide();
            // A Rapide channel change opens the Graphic tab of the matching channel. An
            // activate-tab request reopens that channel's last used tab.
            m_Rapide.OnRapideChannelChanged += new CKT_Rapide.ChannelChangeDelegate(m_Rapide_OnRapideChannelChanged); 
            m_Rapide.OnActivateTab          += new CKT_Rapide.ActivateTabDelegate(m_Rapide_OnActivateTab);
         
            // Same beige as the channel-2 nav bars set in AddDevice.
            m_Rapide.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(231)), ((System.Byte)(210)));
            m_Rapide.Location  = new System.Drawing.Point(0, 78); 
            this.Controls.Add(m_Rapide);
		}

        /// <summary>
        /// Creates the form on first use and counts every call, including the first. So the count
        /// equals the number of callers holding the form, and RemoveDevice takes one back per
        /// removed device.
        /// </summary>
        public static DN9340FastNav GetInstance()
        {
            if (instance == null)
            {
                instance = new DN9340FastNav();
            }

            numOfReference++;
            return instance;
		}

        /// <summary>
        /// Property that returns the current number of references to this form.
        /// </summary>
        public static int Reference
        {
            get{return numOfReference;}
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Only managed cleanup happens here. Static state is reset first, so a later
            // GetInstance never returns this disposed form.
            if( disposing )
			{
                numOfReference = 0;
                instance = null;

                if(m_AutoSoloPage != null)
                {
                    m_AutoSoloPage.Close();
                    m_AutoSoloPage.Dispose();
                    m_AutoSoloPage = null;
                }

                // Unhooks the handler added in the constructor before the child devices are torn
                // down.
                this.Closing -= new CancelEventHandler(FormClosing);

                if(m_HelixSTS != null)
                {
                    try
                    {
                        // Takes the STS out of the active document's device list. Any exception is
                        // swallowed so the rest of the disposal still runs.
                        if(m_Application.ActiveDocument is IKT_Document4)
                        {
                            ((IKT_Document4)m_Application.ActiveDocument).RemoveNonUserRemovableDevice(m_HelixSTS);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    m_HelixSTS.OnSTSDateReceived -= new CKT_HelixSTS.DelegateSTSDataReceived(m_HelixSTS_OnSTSDateReceived);
                    m_HelixSTS.Dispose();
                    m_HelixSTS = null;
                }

                if(m_Rapide != null)
                {
                    try
                    {
                        // Same detach as for the STS, with failures ignored for the same reason.
                        if(m_Application.ActiveDocument is IKT_Document4)
                        {
                            ((IKT_Document4)m_Application.ActiveDocument).RemoveNonUserRemovableDevice(m_Rapide);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if(m_Rapide != null)
                    {
                        m_Rapide.OnRapideChannelChanged -= new CKT_Rapide.ChannelChangeDelegate(m_Rapide_OnRapideChannelChanged);
                        m_Rapide.OnActivateTab          -= new CKT_Rapide.ActivateTabDelegate(m_Rapide_OnActivateTab);
                        m_Rapide.Dispose();
                        m_Rapide = null;
                    }
                }                

                // Releases the owner link made by the ParentApplication setter.
                if(m_Application != null)
                {
                    ((Form)m_Application).RemoveOwnedForm(this);
                    m_Application = null;
                }

                if(m_NavBarList != null)
                {
                    int count = m_NavBarList.Count;
                    // Disposes the bars from the end of the list toward the start, then empties
                    // the list.
                    for(int i = count - 1; i >= 0; i--)
                    {
                        DN9340NavBar nav = (DN9340NavBar)m_NavBarList[i];
                        nav.Dispose();
                        nav = null;
                    }
                    m_NavBarList.Clear();
                    m_NavBarList = null;
                }

                if(m_GlobalGraphic != null)
                {
                    m_GlobalGraphic.Dispose();
                    m_GlobalGraphic = null;
                }

                if(instance != null)
                {
                    instance.Dispose();
                    instance = null;
                }

                // The designer container owns the tooltip component.
                if(components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}
     
        /// <summary>
        /// This method is called by DN9340Application.cs AND KTMidas during the DeviceCreate (on file Open) sequence.
        /// </summary>
        public bool AddDevice(DN9340Parent newDevice, DN9340NavBar nav1, DN9340NavBar nav2)
        {
            // Layout stays suspended while both bars are configured and positioned.
            // ResumeLayout(true) at the end applies it in one pass.
            this.SuspendLayout();
        
            // The first device added to an empty list is marked as the master unit. Its password
            // and lock flags are copied to later devices below.
            if(m_NavBarList.Count == 0)
            {
                newDevice.MasterUnit = true;
            }
            
            ///Ensure the focus is set to the OnlineAll button.
            this.btnGlobalOnline.Focus();
            // Restores a minimised window so the new bars are seen.
            if(this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }

            nav1.Left = 0;
            nav2.Left = 0;

            nav1.BackColor = System.Drawing.Color.Ivory;
            nav2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(231)), ((System.Byte)(210)));

            nav1.TargetForm = newDevice;
            nav2.TargetForm = newDevice;

            // nav1 always stands for channel 1 and nav2 for channel 2 of the same device. The
            // shared TargetForm and TargetUnit tie the pair together.
            nav1.ChannelNumber       = 1;
            nav2.ChannelNumber       = 2;

            nav1.ChannelName         = newDevice.Memory.Channel(1).LongName;
            nav2.ChannelName         = newDevice.Memory.Channel(2).LongName;

            // Only the channel-1 bar is an online host, so global online and offline act once per
            // device rather than once per channel.
            nav1.OnlineHost          = true;
            nav1.TargetChannel       = newDevice.Memory.Channel(1);
            nav2.NavBarNumber        = 2;
            nav2.TargetChannel       = newDevice.Memory.Channel(2);

            nav1.TargetUnit          = newDevice.Unit;
            nav2.TargetUnit          = newDevice.Unit;

            // The name embeds the current reference count. For example, after the third
            // GetInstance call the bars are named NavBar3A and NavBar3B.
            nav1.Name                = "NavBar" + numOfReference + "A";
            nav2.Name                = "NavBar" + numOfReference + "B";

            //the parent of the navbars (nav1 and nav2) are set to this form
            nav1.Parent = this;
            nav2.Parent = this;

            nav1.Left = 0;
            nav2.Left = 0;

            // Two 28-pixel rows per device.
            LastControl += 56;

            m_NavBarList.Add(nav1);
            m_NavBarList.Add(nav2);

            //Set up to receive autosolo messages
            newDevice.Unit.OnAutoSoloReceived += new AutoSoloReceived(Unit_AutoSoloReceived);

            // Sizing uses numOfReference. Sorting then redraws every bar into m_NavBarPanel at its
            // sorted position.
            ResizeFormAndPanels();  
            SortNavBarList();

            // Both channel EQs join the global graphic dialog and the Rapide, keyed on unit
            // address and channel number.
            m_GlobalGraphic.AddGraphic(newDevice.GraphicEQ(1));
            m_GlobalGraphic.AddGraphic(newDevice.GraphicEQ(2));

            m_Rapide.AddGraphic(newDevice.UnitAddress, 1, newDevice.GraphicEQ(1));
            m_Rapide.AddGraphic(newDevice.UnitAddress, 2, newDevice.GraphicEQ(2));

            // Looks for the master unit's channel-1 bar and copies its password and function locks
            // into the new unit. It then re-applies the lock flags and refreshes m_Locked. When
            // the new device is itself the master, it copies from itself.
            foreach(DN9340NavBar customNav in m_NavBarList)
            {
                if(1 == customNav.TargetChannel.Number && customNav.TargetUnit.MasterUnit)
                {
                    CDN9340 masterUnit = customNav.TargetUnit;
                    nav1.TargetUnit.Password    = masterUnit.Password;
                    nav1.TargetUnit.FunctionLocks  = masterUnit.FunctionLocks;
                    nav1.TargetForm.ApplyLockFlags();
                    this.CheckLockingFlag(masterUnit.FunctionLocks);
                    break;
                }
            }

            nav1.Show();
            nav2.Show();

            this.ResumeLayout(true);
            
            // Returns true on every path that reaches this line.
            return true;
        }

        /// <summary>
        /// Determines if fast nav controls are enabled/disabled. Called when the
        /// function lock page is closed AND when the locking bits are parsed.
        /// </summary>
        public void CheckLockingFlag(byte FunctionLocks)
        {
            // A lock value of 0, or exactly LINK_LOCKED alone, counts as unlocked. Any other value
            // locks Memory Management. For example, 32 leaves it unlocked, while 33 (LINK_LOCKED
            // plus another bit) locks it.
            const int LINK_LOCKED = 32;
            //When any of the locked checkboxes on FMUnitLocks are checked
            //then the Global Locking flags do not have the same value,
            //setting the global lock flags to its individual flags first, 
            //prevents any potential confusion.
            if(0 == FunctionLocks || LINK_LOCKED == FunctionLocks)
            {
                m_Locked = false;
                return;
            }

            m_Locked = true;
        }

        /// <summary>
        /// Sizes the form from numOfReference, allowing two 28-pixel rows per reference, and
        /// switches to scrolling beyond MaxHeight references.
        /// </summary>
        private void ResizeFormAndPanels()
        {
            // For example, with 3 references the panels are 28*6 = 168 pixels high and the form is
            // 168 + 105 + 28 = 301 pixels high at width 493.
            if(numOfReference <= MaxHeight)
            {
                //When there are 4 reference the 'NAVBARCONTROL_OFFSET' is added
                //twice because 4 references equals 8 tabs plus one ($m_ScrollingPanel.Height must be taken into account).
                m_ScrollingPanel.Height      = NAVBARCONTROL_OFFSET * (2 * numOfReference);
                this.Height                  = m_ScrollingPanel.Height + TitleHeight + NAVBARCONTROL_OFFSET;
                m_NavBarPanel.Height         = m_ScrollingPanel.Height;
                this.Width                   = WidthNotScrolling;
                m_ScrollingPanel.Width       = WidthNotScrolling;
            }
            else
            {
                //'TitleHeight' should be subtracted from Height when calculating m_ScrollingPanel Height.
                m_NavBarPanel.Height  = NAVBARCONTROL_OFFSET * (2 * numOfReference);

                // Past nine references only the inner nav panel grows, for example to 560 pixels
                // for 10 references. The scrolling panel keeps its last height and scrolls. With a
                // 17-pixel scroll bar the panel width becomes 510 - 8 + 1 = 503, because the
                // division is integer.
                if(m_ScrollingPanel.VertScroll)
                {
                    m_ScrollingPanel.Width      = WidthScrolling - SystemInformation.VerticalScrollBarWidth / 2 + 1;
                    this.Width                  = WidthScrolling;
                }               
            }

            // Lets pending layout and paint messages run, putting back the cursor that was current
            // before DoEvents.
            Cursor cur = Cursor.Current;
            Application.DoEvents();
            Cursor.Current = cur;
            cur = null;
        }

		public void RemoveDevice(DN9340Parent Device)
		{
            // Any exception during removal is swallowed, leaving the form as it was at the point
            // of failure.
            try
            {
                if(numOfReference >0)
                {
                    DN9340NavBar nav;
                    int added = m_NavBarList.Count;

                    bool found = false;
                    // Starts at the last index and steps back two at a time, so each visited entry
                    // is the second bar of a pair. Its partner is the entry just before it.
                    for(int counter = added-1; counter >= 0; counter -= 2)
                    {
                        if(m_NavBarList[counter] is DN9340NavBar)
                        {
                            nav = (DN9340NavBar)m_NavBarList[counter];
                            if(nav.TargetForm == Device)
                            {
                                // Removing the later bar first leaves index counter-1 still
                                // pointing at its partner, which is taken out next.
                                m_NavBarList.Remove(nav);

                                //Remove from the navbar panel
                                m_NavBarPanel.Controls.Remove(nav);
                                nav.Dispose();

                                nav = (DN9340NavBar)m_NavBarList[counter-1];
                                m_NavBarList.Remove(nav);

                                //Remove from the navbar panel
                                m_NavBarPanel.Controls.Remove(nav);

                                nav.Dispose();

                                //Stop receiving autosolo messages
                                Device.Unit.OnAutoSoloReceived -= new AutoSoloReceived(Unit_AutoSoloReceived);

                                // Reverses the 56-pixel step made in AddDevice for this device.
                                LastControl -= 56;
                                added -=2;
                                found = true;
                                break;
                            }
                        }
                    }
                    if(found)
                    {                                                                           
                        m_GlobalGraphic.RemoveGraphic(Device.GraphicEQ(1));
                        m_GlobalGraphic.RemoveGraphic(Device.GraphicEQ(2));

                        m_Rapide.RemoveGraphic(Device.UnitAddress, 1, Device.GraphicEQ(1));
                        m_Rapide.RemoveGraphic(Device.UnitAddress, 2, Device.GraphicEQ(2));

                        // Re-sorting also redraws the remaining bars from the top, so the gap
                        // closes.
                        SortNavBarList();
                   
                        // The reference is released only when the device's bars were found.
                        numOfReference--;
                        try
                        {
                            if(numOfReference > 0)
                            {
                                ResizeFormAndPanels();
                            }
                           
                            // At zero, Close is let through by FormClosing and the form closes for
                            // real.
                            if(numOfReference == 0)
                            {
                                this.Close();
                            }
                        }
                        catch
                        {
                        }       
                    }//if
                }//if
                
            }
            catch
            {
            }//catch
		}//end member

     
        /// <summary>
        /// Called when the form is set to close via one of the device windows OR from the midas interface.
        /// </summary>
        public void FormClosing(object sender,System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the close and only hides the window while any device still holds a
            // reference. At zero references the close goes ahead.
            if(numOfReference == 0)
            {
                e.Cancel = false;
                return;
            }

            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Handler method called when Autosol message received. Determines if the Helix STS has been modified.
        /// </summary>
        private void Unit_AutoSoloReceived(short ChannelID, DN9340Managed.KT_STSModeOption Option)
        {
            // Raised on the unit's comms thread: handled on the window's own thread.
            if(InvokeRequired)
            {
                // Re-queues the same call with its arguments onto the form's thread and returns at
                // once.
                BeginInvoke(new AutoSoloReceived(Unit_AutoSoloReceived), new object[] { ChannelID, Option });
                return;
            }
            //Determine if the received autosolo is the STS.
            bool OK = true;
            // Each of the three checks drops a message whose source mode differs from the solo
            // page's STSMode. The informational warning for that source shows only the first time,
            // until the flag is cleared by a mode switch.
            if(m_HelixSTS != null)
            {
                if( (Option != this.m_AutoSoloPage.STSMode) &&
                    (Option == DN9340Managed.KT_STSModeOption.ID_CONSOLE_DIRECT) )
                {
                    if(!m_bFirstTimeConsoleDirectReceived)
                    {
                        m_bFirstTimeConsoleDirectReceived = true;
                        CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, "A STS message has come in via Ethernet and the STS is not in Console Direct Mode.\nPlease put the STS page into Console Direct Mode", "STS Data Received");
                    }
                    OK = false;
                }   
            }

            if(OK && (m_Rapide != null))
            {
                if( (Option != this.m_AutoSoloPage.STSMode) &&
                    (Option == DN9340Managed.KT_STSModeOption.ID_RAPIDE) )
                {
                    if(!m_bFirstTimeRapideReceived)
                    {
                        m_bFirstTimeRapideReceived = true;
                        CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, "A STS message has come in via the Rapide and the STS is not in Rapide Mode.\nPlease put the STS page into Rapide Mode", "STS Data Received");
                    }
                    OK = false;
                }
            }

            if(OK)
            {
                if( (Option != this.m_AutoSoloPage.STSMode) &&
                    (Option == DN9340Managed.KT_STSModeOption.ID_HELIX_EQ) )
                {
                    if(!m_bFirstTimeHelixReceived)
                    {
                        m_bFirstTimeHelixReceived = true;
                        CKT_ErrorObject.AddError(KT_ErrorSeverity.Information, "A STS message has come in via the a Helix Unit and the STS is not in Helix Mode.\nPlease put the STS page into Helix Mode", "STS Data Received");
                    }
                    OK = false;
                }
            }

            if(OK)
            {
                // In Helix EQ mode, a repeat of the last accepted channel ID is ignored, so the
                // same tab is not re-activated again and again.
                if((DN9340Managed.KT_STSModeOption.ID_HELIX_EQ == m_AutoSoloPage.STSMode) &&
                    g_LastAutoSolMsg == ChannelID)
                {
                    OK = false;
                }

                if(OK)
                {
                    tagTabName currentTab = tagTabName.enLevelDelay;

                    ///Remove any offset from this channel value, so it can be compared
                    ///against the actual unit address.
                    short unitaddress = 99;

                    // The raw ID is stored before the 128 offset is stripped, so the repeat check
                    // compares IDs as received.
                    g_LastAutoSolMsg = ChannelID;
                    if(ChannelID >= 128)
                    {
                        ChannelID -= 128;
                    }
                    
                    // Two channel IDs per unit. For example, ID 133 becomes 5, giving unit (5/2)+1
                    // = 3; 5 is odd, so it maps to channel 2. ID 4 gives unit 3, channel 1.
                    unitaddress = (short)((ChannelID/2)+1);
                
                    //Determine which window this message refers to.
                    foreach(object ctrl in m_NavBarList)
                    {
                        if(ctrl is DN9340NavBar)
                        {
                            if(unitaddress == ((DN9340NavBar)ctrl).UnitAddress)
	                        {
                                if(ChannelID%2 > 0)
                                {
		                            // The channel-2 bar is taken as the entry right after the
		                            // unit's first match in the sorted list.
		                            int indexOfctrl = m_NavBarList.IndexOf(ctrl) + 1; 
		                            DN9340NavBar nav = (DN9340NavBar)m_NavBarList[indexOfctrl];
		                            //Prior to bringing the form to the front save the last tab.
		                            currentTab = nav.TargetForm.ChannelBLastTab;

		                            nav.TargetForm.ActivateTab(nav.ChannelNumber, currentTab);	
                                    CKT_StaticFunctions.DoOutstandingEvents();
		                        
                                    // A message that came from the Rapide is not echoed back to
                                    // it. Other sources tell the Rapide which channel is now
                                    // active.
                                    if(Option == DN9340Managed.KT_STSModeOption.ID_RAPIDE)
						            {
						                break;
						            }

                                    m_Rapide.SetActiveChannel(unitaddress, nav.ChannelNumber);
		                            break;
                                }
                                else
	                            {
		                            DN9340NavBar nav = (DN9340NavBar)ctrl;
		                            //Prior to bringing the form to the front save the last tab.
		                            currentTab = nav.TargetForm.ChannelALastTab;
		                            nav.TargetForm.ActivateTab(nav.ChannelNumber, currentTab);	
                                    CKT_StaticFunctions.DoOutstandingEvents();

                                    if(Option == DN9340Managed.KT_STSModeOption.ID_RAPIDE)
						            {
						                break;
						            }

                                    m_Rapide.SetActiveChannel(unitaddress, nav.ChannelNumber);
		                            break;
	                            }	
		                    }	
                        }                    
                    }//foreach
                }//if
            }//if
        }

        /// <summary>
        /// Brings up TargetTab on the bar for unit Address. An odd ChannelID selects the channel-2
        /// bar and an even one the channel-1 bar. Unlike Unit_AutoSoloReceived, Address is used as
        /// given, with no ID conversion.
        /// </summary>
        private void ShowTargetChannel(short Address, short ChannelID, tagTabName TargetTab)
        {
            foreach(object navbar in m_NavBarList)
            {
                if(navbar is DN9340NavBar)
                {
                    if(Address == ((DN9340NavBar)navbar).UnitAddress)
                    {
                        if(ChannelID%2 > 0)
                        {
                            int indexOfctrl = m_NavBarList.IndexOf(navbar) + 1; 
                            DN9340NavBar nav = (DN9340NavBar)m_NavBarList[indexOfctrl];
                            // From another thread, the bar's own activate-tab delegate is invoked
                            // with channel 2 and the tab. When that delegate is null, nothing is
                            // activated.
                            if(nav.InvokeRequired)
                            {
                                if(nav.m_ActivateTabDelegate != null)
                                {
                                    object[] objArgs = new object[2];

                                    object arg1 = new object();
                                    // Boxed as a short so the argument type fits the delegate's
                                    // channel parameter.
                                    arg1 = (short)2;
                                    object arg2 = new object();
                                    arg2 = TargetTab;

                                    objArgs[0] = arg1;
                                    objArgs[1] = arg2;

                                    nav.Invoke(nav.m_ActivateTabDelegate, objArgs);
                                }
                            }
                            else
                            {                                
                                nav.TargetForm.ActivateTab( nav.ChannelNumber, TargetTab );		
                            }
                            // Only the first matching unit is handled.
                            break;
                        }
                        else
	                    {
                            DN9340NavBar nav = (DN9340NavBar)navbar;
                            // Same marshalling as the channel-2 case, with channel 1 passed
                            // instead.
                            if(nav.InvokeRequired)
                            {
                                if(nav.m_ActivateTabDelegate != null)
                                {
                                    object[] objArgs = new object[2];

                                    object arg1 = new object();
                                    arg1 = (short)1;
                                    object arg2 = new object();
                                    arg2 = TargetTab;

                                    objArgs[0] = arg1;
                                    objArgs[1] = arg2;
                                    nav.Invoke(nav.m_ActivateTabDelegate, objArgs);
                                }
                            }
                            else
                            {
                                nav.TargetForm.ActivateTab( nav.ChannelNumber, TargetTab );		
                            }
                            break;
	                    }
                    }
                }
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DN9340FastNav));
            this.btnGlobalOnline = new System.Windows.Forms.Button();
            this.btnGlobalOffline = new System.Windows.Forms.Button();
            this.m_btCopyAndPaste = new System.Windows.Forms.Button();
            this.m_btSystemMemories = new System.Windows.Forms.Button();
            this.m_NavBarPanel = new System.Windows.Forms.Panel();
            this.m_ScrollingPanel = new DN9340_UI.CKT_DerivedPanel();
            this.m_ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.btnGlobalGraphic = new System.Windows.Forms.Button();
            this.m_btMuteAll = new System.Windows.Forms.Button();
            this.m_btUnMuteAll = new System.Windows.Forms.Button();
            this.m_btAutoSolo = new System.Windows.Forms.Button();
            this.m_btFunctionLocking = new System.Windows.Forms.Button();
            this.m_ScrollingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnGlobalOnline
            // 
            this.btnGlobalOnline.BackColor = System.Drawing.Color.LimeGreen;
            this.btnGlobalOnline.ForeColor = System.Drawing.Color.Black;
            this.btnGlobalOnline.Location = new System.Drawing.Point(0, 1);
            this.btnGlobalOnline.Name = "btnGlobalOnline";
            this.btnGlobalOnline.Size = new System.Drawing.Size(88, 21);
            this.btnGlobalOnline.TabIndex = 0;
            this.btnGlobalOnline.Text = "All Units Online";
            this.m_ToolTips.SetToolTip(this.btnGlobalOnline, "Set All Helix Units Online");
            this.btnGlobalOnline.Click += new System.EventHandler(this.btnGlobalOnline_Click);
            // 
            // btnGlobalOffline
            // 
            this.btnGlobalOffline.BackColor = System.Drawing.Color.Red;
            this.btnGlobalOffline.ForeColor = System.Drawing.Color.Black;
            this.btnGlobalOffline.Location = new System.Drawing.Point(400, 0);
            this.btnGlobalOffline.Name = "btnGlobalOffline";
            this.btnGlobalOffline.Size = new System.Drawing.Size(88, 21);
            this.btnGlobalOffline.TabIndex = 1;
            this.btnGlobalOffline.Text = "All Units Offline";
            this.m_ToolTips.SetToolTip(this.btnGlobalOffline, "Set all Helix Units Offline");
            this.btnGlobalOffline.Click += new System.EventHandler(this.btnGlobalOffline_Click);
            // 
            // m_btCopyAndPaste
            // 
            this.m_btCopyAndPaste.BackColor = System.Drawing.Color.PowderBlue;
            this.m_btCopyAndPaste.ForeColor = System.Drawing.Color.Black;
            this.m_btCopyAndPaste.Location = new System.Drawing.Point(0, 24);
            this.m_btCopyAndPaste.Name = "m_btCopyAndPaste";
            this.m_btCopyAndPaste.Size = new System.Drawing.Size(88, 23);
            this.m_btCopyAndPaste.TabIndex = 2;
            this.m_btCopyAndPaste.Text = "Copy Channels";
            this.m_ToolTips.SetToolTip(this.m_btCopyAndPaste, "Copy Channel data across multiple units");
            this.m_btCopyAndPaste.Click += new System.EventHandler(this.m_btCopyAndPaste_Click);
            // 
            // m_btSystemMemories
            // 
            this.m_btSystemMemories.BackColor = System.Drawing.Color.Plum;
            this.m_btSystemMemories.ForeColor = System.Drawing.Color.Black;
            this.m_btSystemMemories.Location = new System.Drawing.Point(104, 24);
            this.m_btSystemMemories.Name = "m_btSystemMemories";
            this.m_btSystemMemories.Size = new System.Drawing.Size(128, 23);
            this.m_btSystemMemories.TabIndex = 3;
            this.m_btSystemMemories.Text = "Memory Management";
            this.m_ToolTips.SetToolTip(this.m_btSystemMemories, "Store or Recall a single Memory and Read or Write All memories to multiple units");
            this.m_btSystemMemories.Click += new System.EventHandler(this.m_btSystemMemories_Click);
            // 
            // m_NavBarPanel
            // 
            this.m_NavBarPanel.Location = new System.Drawing.Point(0, 0);
            this.m_NavBarPanel.Name = "m_NavBarPanel";
            this.m_NavBarPanel.Size = new System.Drawing.Size(480, 28);
            this.m_NavBarPanel.TabIndex = 4;
            // 
            // m_ScrollingPanel
            // 
            this.m_ScrollingPanel.AutoScroll = true;
            this.m_ScrollingPanel.Controls.Add(this.m_NavBarPanel);
            this.m_ScrollingPanel.Location = new System.Drawing.Point(0, 106);
            this.m_ScrollingPanel.Name = "m_ScrollingPanel";
            this.m_ScrollingPanel.Size = new System.Drawing.Size(480, 28);
            this.m_ScrollingPanel.TabIndex = 5;
            // 
            // m_ToolTips
            // 
            this.m_ToolTips.ShowAlways = true;
            // 
            // btnGlobalGraphic
            // 
            this.btnGlobalGraphic.BackColor = System.Drawing.Color.Gold;
            this.btnGlobalGraphic.ForeColor = System.Drawing.Color.Black;
            this.btnGlobalGraphic.Location = new System.Drawing.Point(104, 0);
            this.btnGlobalGraphic.Name = "btnGlobalGraphic";
            this.btnGlobalGraphic.Size = new System.Drawing.Size(128, 21);
            this.btnGlobalGraphic.TabIndex = 8;
            this.btnGlobalGraphic.Text = "Global Graphic";
            this.m_ToolTips.SetToolTip(this.btnGlobalGraphic, "Set All Helix Units Online");
            this.btnGlobalGraphic.Click += new System.EventHandler(this.btnGlobalGraphic_Click);
            // 
            // m_btMuteAll
            // 
            this.m_btMuteAll.BackColor = System.Drawing.Color.Black;
            this.m_btMuteAll.ForeColor = System.Drawing.Color.White;
            this.m_btMuteAll.Location = new System.Drawing.Point(296, 50);
            this.m_btMuteAll.Name = "m_btMuteAll";
            this.m_btMuteAll.Size = new System.Drawing.Size(88, 23);
            this.m_btMuteAll.TabIndex = 9;
            this.m_btMuteAll.Text = "Mute All";
            this.m_ToolTips.SetToolTip(this.m_btMuteAll, "Mute all Helix Channels");
            this.m_btMuteAll.Click += new System.EventHandler(this.m_btMute_Click);
            // 
            // m_btUnMuteAll
            // 
            this.m_btUnMuteAll.BackColor = System.Drawing.Color.Black;
            this.m_btUnMuteAll.ForeColor = System.Drawing.Color.White;
            this.m_btUnMuteAll.Location = new System.Drawing.Point(400, 50);
            this.m_btUnMuteAll.Name = "m_btUnMuteAll";
            this.m_btUnMuteAll.Size = new System.Drawing.Size(88, 23);
            this.m_btUnMuteAll.TabIndex = 10;
            this.m_btUnMuteAll.Text = "Un-Mute All";
            this.m_ToolTips.SetToolTip(this.m_btUnMuteAll, "Un-Mute all Helix Channels");
            this.m_btUnMuteAll.Click += new System.EventHandler(this.m_btUnMute_Click);
            // 
            // m_btAutoSolo
            // 
            this.m_btAutoSolo.BackColor = System.Drawing.Color.Orange;
            this.m_btAutoSolo.ForeColor = System.Drawing.Color.Black;
            this.m_btAutoSolo.Location = new System.Drawing.Point(400, 24);
            this.m_btAutoSolo.Name = "m_btAutoSolo";
            this.m_btAutoSolo.Size = new System.Drawing.Size(88, 23);
            this.m_btAutoSolo.TabIndex = 6;
            this.m_btAutoSolo.Text = "Solo Tracking";
            this.m_btAutoSolo.Click += new System.EventHandler(this.m_btAutoSolo_Click);
            // 
            // m_btFunctionLocking
            // 
            this.m_btFunctionLocking.BackColor = System.Drawing.Color.MediumAquamarine;
            this.m_btFunctionLocking.ForeColor = System.Drawing.Color.Black;
            this.m_btFunctionLocking.Location = new System.Drawing.Point(248, 24);
            this.m_btFunctionLocking.Name = "m_btFunctionLocking";
            this.m_btFunctionLocking.Size = new System.Drawing.Size(136, 23);
            this.m_btFunctionLocking.TabIndex = 7;
            this.m_btFunctionLocking.Text = "Function Locking";
            this.m_btFunctionLocking.Click += new System.EventHandler(this.m_btFunctionLocking_Click);
            // 
            // DN9340FastNav
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(490, 151);
            this.Controls.Add(this.m_btUnMuteAll);
            this.Controls.Add(this.m_btMuteAll);
            this.Controls.Add(this.btnGlobalGraphic);
            this.Controls.Add(this.m_btFunctionLocking);
            this.Controls.Add(this.m_btAutoSolo);
            this.Controls.Add(this.m_ScrollingPanel);
            this.Controls.Add(this.m_btSystemMemories);
            this.Controls.Add(this.m_btCopyAndPaste);
            this.Controls.Add(this.btnGlobalOffline);
            this.Controls.Add(this.btnGlobalOnline);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "DN9340FastNav";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "HelixEQ Navigation";
            this.m_ScrollingPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
        /// <summary>
        /// Brings every device online. The main application window is disabled throughout and
        /// re-enabled in finally. After the user picks a synchronisation option, a progress window
        /// runs on its own thread, each channel-1 bar is set online, and the user is asked after
        /// each unit whether to go on.
        /// </summary>
        private void btnGlobalOnline_Click(object sender, System.EventArgs e)
        {
            try
            {
                ((Form)m_Application).Enabled = false;

                // Created before the dialog but started only when the user does not cancel it.
                Thread progressBarThread = new Thread( new ThreadStart( this.StartProgressBar ) );

                //Prompt the user for synchronisation options.
                Synchronise synchroniseDialog = new Synchronise();

                //Used to determine whether any progress thread
                //should be created
                bool continueWithProcessing = true;
                // The continue flag handed to the progress form. It is reset to false before each
                // query, and the answer is read back from the argument array after Invoke.
                object localBool = false;

                //When cancel is checked continueWithProcessing is set to false;
                DialogResult result = synchroniseDialog.ShowDialog();
                // Processes pending messages left after the modal dialog closes.
                Application.DoEvents();

                //Determines if the user cancelled the operation.
                bool userCancelledOperation = false;
                if(DialogResult.Cancel != result)
                {
                    // A background thread does not keep the process alive if the application exits
                    // while the progress window is open.
                    progressBarThread.Priority = ThreadPriority.Highest;
                    progressBarThread.IsBackground = true;
                    progressBarThread.Start();
                    // m_ProgressBar is assigned inside the new thread. The wait lets it exist
                    // before the delegates below are used.
                    m_ProgressBarCreated.WaitOne();

                    ///Show message to cancel.
                    string message = "Cancel Setting All Units Online Yes \\No?\n";

                    // Asynchronous delegate call, so setting the cancel text does not hold up this
                    // loop.
                    m_ProgressBar.UpdateCancelMessageTextDelegate.BeginInvoke(message, null, null);
                    
                    
                    bool allGoOnline = true;

                    ///If the console direct device is running, then it needs to be set to online to allow helix device to come
                    ///online
                    if(m_Rapide != null)
                    {
                        // Rapide and STS are set online before any unit.
                        m_Rapide.Online = eDeviceStatus.Online;
                    }
                    ///If the console direct device is running, then it needs to be set to online to allow helix device to come
                    ///online
                    if(m_HelixSTS != null)
                    {
                        m_HelixSTS.Online = eDeviceStatus.Online;
                    }
                    ///Go through each navigation bar (this only has units in it that are set to enNotRunning!)
                    foreach(object navbar in m_NavBarList)
                    {
                        if(continueWithProcessing)
                        {
                            if(progressBarThread != null)
                            {
                                m_ProgressBar.IncrementProgressDelegate.BeginInvoke(null, null);
                            }
                            if(navbar is DN9340NavBar)
                            {
                                ///Tell this device to goonline, the parameter is used to synchronise data.
                                if(((DN9340NavBar)navbar).OnlineHost)
                                {
                                    ((DN9340NavBar)navbar).SetParentOnline(synchroniseDialog.SychroniseOption);
                                    // Any unit still not reporting Online after the attempt
                                    // changes the final report to the not-all-online message.
                                    if(eDeviceStatus.Online != ((DN9340NavBar)navbar).TargetUnit.Online)
                                    {
                                        allGoOnline = false;
                                    }
                                }
                            }//If navbar is DN9340NavBar

                            if(progressBarThread != null)
                            {
                                m_ProgressBar.IncrementProgressDelegate.BeginInvoke(null, null);
                                localBool = false;
                                object[] continueArgs = new Object[] { localBool };
                                //Must be done via Invoke because we wish the ShowDialog result to be returned to us.
                                this.Invoke(m_ProgressBar.ContinueWithProcessingDelegate, continueArgs);
                                continueWithProcessing = (bool)(continueArgs[0]);
                                if(!continueWithProcessing)
                                {
                                    userCancelledOperation = true;
                                }
                            }//If Thread
                        }///if continueWithProcessing
                        else
                        {
                            // Reached on the iteration after the user declined to continue: every
                            // unit is taken back offline and the loop ends.
                            btnGlobalOffline_Click(null, null);
                            break;
                        }
                    }//foreach

                    ///Determine if the meters should be visible based on the visibility
                    ///of the other windows
                    foreach(object navbar in m_NavBarList)
                    {
                        // Meter visibility is worked out again only for channel-1 bars, each
                        // covering its own device window.
                        if(navbar is DN9340NavBar)
                        {
                            if( ((DN9340NavBar)navbar).OnlineHost)
                            {
                                ((DN9340NavBar)navbar).TargetForm.AreMetersVisible(this, e);
                            }
                        }// if DN9340NavBar
                    }// foreach


                    ///Ensure the Activity Light is applied to the correct windows.
                    object bottomNavbar = m_NavBarPanel.Controls[(m_NavBarPanel.Controls.Count)-1];
                    // The last control in the nav panel, which ReDrawNavBars added in sorted
                    // order, gets the activity light.
                    if(bottomNavbar is DN9340NavBar)
                    {
                        ((DN9340NavBar)bottomNavbar).TargetForm.SetActivityLight(this, e);
                    }

                    ///Must be done via Invoke because we wish the ShowDialog result to be returned to us.
                    if(progressBarThread != null)
                    {
                        // Closes the progress form, then aborts its thread, which is still inside
                        // Application.Run.
                        m_ProgressBar.CloseFormDelegate.Invoke();
                        progressBarThread.Abort();
                        progressBarThread = null;
                    }

                    /////Check that all the units have gone "ONLINE"
                    if(userCancelledOperation)
                    {               
                        CKT_ZMessageBox dlgBoxZ = new CKT_ZMessageBox(KT_ErrorSeverity.Information, "Setting All Units Online Cancelled.", "Set All Units Online");
                        dlgBoxZ.ShowDialog();
                        dlgBoxZ.Dispose();
                        dlgBoxZ = null;
                    }
                    else if(!allGoOnline)
                    {
                        // The report title names the synchronisation option that was used: Set All
                        // Values or Get All Values.
                        if( (int)(synchroniseDialog.SychroniseOption) == (int)eSynchronisationType.enSetAllValues)
                        {
                           CKT_ZMessageBox dlgBoxZ = new CKT_ZMessageBox(KT_ErrorSeverity.Information, "Not All Units Have Gone Online.", "Set All Units Online (Set All Values)" );
                            dlgBoxZ.ShowDialog();
                            dlgBoxZ.Dispose();
                            dlgBoxZ = null;
                        }
                        else
                        {
                            CKT_ZMessageBox dlgBoxZ = new CKT_ZMessageBox(KT_ErrorSeverity.Information, "Not All Units Have Gone Online.", "Set All Units Online (Get All Values)" );
                            dlgBoxZ.ShowDialog();
                            dlgBoxZ.Dispose();
                            dlgBoxZ = null;
                        }                    
                    }
                    else
                    {
                        CKT_ZMessageBox dlgBoxZ = new CKT_ZMessageBox(KT_ErrorSeverity.Information, "Successfully Set All Units Online.", "Set All Units Online");
                        dlgBoxZ.ShowDialog();
                        dlgBoxZ.Dispose();
                        dlgBoxZ = null;
                    }
                }//if not cancelled

                // Disposed whether or not the user cancelled the synchronisation dialog.
                if(synchroniseDialog != null)
                {
                    synchroniseDialog.Dispose();
                }
            }
            catch
            {
                // Any exception in the sequence ends in this single generic message.
                CKT_ZMessageBox dlgBoxZ = new CKT_ZMessageBox(KT_ErrorSeverity.Information,
                                                                              "An error has occurred in the Global online function.",
                                                                              "Set All Units Online");
                dlgBoxZ.ShowDialog();
                dlgBoxZ.Dispose();
                dlgBoxZ = null;
            }
            finally
            {
                ((Form)m_Application).Enabled = true;
                ((Form)m_Application).BringToFront();
            }            

        }
        
#region KTMidas Interaction
        public IKT_Application ParentApplication
        {
            get
            {
                return m_Application;
            }
            // A null value is ignored. The first non-null assignment also registers the STS and
            // Rapide as devices the user cannot remove from the active document. Later assignments
            // only move form ownership to the new application window.
            set
            {
                if(null != value)
                {
                    bool AddNonUserRemovableDevice = false;

                    if(null == m_Application)
                    {
                        AddNonUserRemovableDevice = true;
                    }

                    if(null != m_Application)
                    {
                        ((Form)m_Application).RemoveOwnedForm(this);
                    }
        
                    m_Application = value;

                    if(null != m_Application)
                    {
                        ((Form)m_Application).AddOwnedForm(this);

                        if(AddNonUserRemovableDevice)
                        {
                            try
                            {
                                // Registration needs a document that supports IKT_Document4.
                                // Failures are ignored, and the application is still set.
                                if(m_Application.ActiveDocument is IKT_Document4)
                                {
                                    ((IKT_Document4)(m_Application.ActiveDocument)).AddNonUserRemovableDevice(m_HelixSTS);
                                    ((IKT_Document4)(m_Application.ActiveDocument)).AddNonUserRemovableDevice(m_Rapide);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }
#endregion
       
        /// <summary>
        /// Runs on the progress thread. The range runs from 0 to 20 per nav bar; for example, 3
        /// devices give 6 bars and a maximum of 120.
        /// </summary>
        protected void StartProgressBar()
        {
            /**
            Used when onlining all.
            Creates the progress bar for this form 
            **/
            m_ProgressBar = new CKT_KTProgressBar("Please Wait!", "Setting All units Online", 0, m_NavBarList.Count * 20, 10, true);
            m_ProgressBar.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

            m_ProgressBar.Top  = 250;
            m_ProgressBar.Left = 400;
            m_ProgressBar.TopMost = true;
            // Signals after the bar is assigned and before Application.Run blocks. This releases
            // the waiting click handler, which then calls the bar's delegates.
            m_ProgressBarCreated.Set();

            Application.Run(m_ProgressBar);
        }

        /// <summary>
        /// Takes the Rapide offline first, with a 50 ms pause, then calls SetParentOffline once per
        /// device through its channel-1 bar. The global-online handler also calls this on cancel,
        /// passing null arguments.
        /// </summary>
        private void btnGlobalOffline_Click(object sender, System.EventArgs e)
        {
            if(m_Rapide != null)
            {
                m_Rapide.Online = eDeviceStatus.Offline;
                Thread.Sleep(50);
            }

            foreach(object navbar in m_NavBarList)
            {
                if(navbar is DN9340NavBar)
                {
                    if( ((DN9340NavBar)navbar).OnlineHost)
                    {
                        ((DN9340NavBar)navbar).SetParentOffline();
                    }
                }// if DN9340NavBar
            }// foreach            
        }


        /// <summary>
        /// The function locking page is built only to read AllowChannelCopy; it is never shown
        /// here.
        /// </summary>
        private void m_btCopyAndPaste_Click(object sender, System.EventArgs e)
        {
            bool showCopyDialog = true;

            /// Check the function locking flags first
            CKT_FunctionLocking FLPage = new CKT_FunctionLocking(m_NavBarList);
            if(FLPage.AllowChannelCopy)
            {
                /// Make sure the user doesnt think he can copy one device in QuadEQ mode to another device in 
                /// 4band QuadEQ. Display message to this effect!... nice!
                if(m_NavBarList.Count == 2)
                {
                    if(((DN9340NavBar)m_NavBarList[0]).LinkedChannel)
                    {
                        MessageBox.Show("You only have one Helix unit available. This unit has linked channels.  There are no additional units to copy its data to.", "Copy Channels", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        showCopyDialog = false;
                    }
                }
        
                if(showCopyDialog)
                {
                    DN9340CopyAndPaste copyDlg = new DN9340CopyAndPaste();
                    // A new list of only the nav bars is passed, so the dialog cannot change
                    // m_NavBarList.
                    ArrayList localList = new ArrayList();
            
                    foreach(object ctrl in m_NavBarList)
                    {
                        if(ctrl is DN9340NavBar)
                        {
                            localList.Add(ctrl);
                        }
                    }
                    copyDlg.NavBarList = localList;
                    copyDlg.ShowDialog();
                    copyDlg.Dispose();
                    localList.Clear();
                    localList = null;
                    copyDlg = null;

                    // Returns focus to this window after the modal dialog.
                    this.Activate();
                }//if ShowCopyDialog
            }

            else
            {
                MessageBox.Show("Channel copy is not permitted when lock flags other than link locked are active.", "Copy Channels", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            
            FLPage.Dispose();
            FLPage = null;
        }

        /// <summary>
        /// Refused while m_Locked is set. Otherwise the memory manager gets one entry per device:
        /// the channel-1 bar.
        /// </summary>
        private void m_btSystemMemories_Click(object sender, System.EventArgs e)
        {
            if(m_Locked)
            {
                MessageBox.Show("Memory Management is not permitted when lock flags other than link locked are active.", "Memory Management", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            ArrayList localList = new ArrayList();

            foreach(object ctrl in m_NavBarList)
            {
                if(ctrl is DN9340NavBar)
                {
                   if(((DN9340NavBar)ctrl).TargetChannel.Number == 1)
                   {
                       localList.Add(ctrl);
                   }
                }
            }

            DN9340_UI.SystemMemories.CKT_SystemMemories MemManagerPage = new DN9340_UI.SystemMemories.CKT_SystemMemories(localList);
            MemManagerPage.ShowDialog();

            MemManagerPage.Dispose();
            localList.Clear();
            localList = null;
            MemManagerPage = null;
        }

        /// <summary>
        /// Called after every add and remove. The comparer's order sets both the redraw order and
        /// the pair layout that the channel lookups rely on.
        /// </summary>
        public void SortNavBarList()
        {
            /**
            Whenever a device is added or removed
            so too is the navbar then this method
            is called to sort the navbar list.
            **/
            m_NavBarList.Sort(new CKT_NavBarComparer());
            ReDrawNavBars();
        }

        /// <summary>
        /// Rebuilds the panel's controls in list order. Entry i is placed at Top 28*i, so the
        /// fourth bar sits at 84.
        /// </summary>
        private void ReDrawNavBars()
        {
            /// ReDraws the NavBar controls onto CKT_DerivedPanel. 
            m_ScrollingPanel.SuspendLayout();
            int top = 0;
            m_NavBarPanel.Controls.Clear();
            foreach(DN9340NavBar nav in m_NavBarList)
            {
                nav.Top = top;
                top += NAVBARCONTROL_OFFSET;
                m_NavBarPanel.Controls.Add(nav);
            }
            m_ScrollingPanel.ResumeLayout(true);
        }

        /// <summary>
        /// The page gets the live m_NavBarList object, not a copy. STS port details are passed only
        /// when the STS exists.
        /// </summary>
        private void m_btAutoSolo_Click(object sender, System.EventArgs e)
        {
            //Transfers the list of navbars that have been created to the autosolo page.
            m_AutoSoloPage.NavBars = m_NavBarList;
            if(m_HelixSTS != null)
            {
                m_AutoSoloPage.PortName               = m_HelixSTS.PortName;
                m_AutoSoloPage.ConsoleDirectCommsDeviceExist = m_HelixSTS.AssignedCommsDevice;
            }
            // The mode before the dialog is kept so a change can be detected afterwards.
            DN9340Managed.KT_STSModeOption currentSTSMode = m_AutoSoloPage.STSMode;
            m_AutoSoloPage.ShowDialog();
            if(m_HelixSTS != null)
            {
                // The chosen mode is pushed to both STS and Rapide, so they filter traffic the
                // same way as Unit_AutoSoloReceived.
                m_HelixSTS.STSMode = m_AutoSoloPage.STSMode;
            }

            if(m_Rapide != null)
            {
                m_Rapide.STSMode = m_AutoSoloPage.STSMode;
            }

            /// If we have changed the STS Mode since last visiting tune in page clear the first time
            /// receive flag for the previous mode. The second mode will be cleared when message received for this mode
            if(currentSTSMode != this.m_AutoSoloPage.STSMode)
            {
                if((currentSTSMode != DN9340Managed.KT_STSModeOption.ID_CONSOLE_DIRECT) && (m_AutoSoloPage.STSMode == DN9340Managed.KT_STSModeOption.ID_CONSOLE_DIRECT))
                {
                    m_bFirstTimeConsoleDirectReceived = false;
                }

                if((currentSTSMode != DN9340Managed.KT_STSModeOption.ID_RAPIDE) && (m_AutoSoloPage.STSMode == DN9340Managed.KT_STSModeOption.ID_RAPIDE))
                {
                    m_bFirstTimeRapideReceived = false;
                }

                if((currentSTSMode != DN9340Managed.KT_STSModeOption.ID_HELIX_EQ) && (m_AutoSoloPage.STSMode == DN9340Managed.KT_STSModeOption.ID_HELIX_EQ))
                {
                    m_bFirstTimeHelixReceived = false;
                }
            }
        }

        /// <summary>
        /// m_Locked follows the dialog's final state: locked whenever channel copy is no longer
        /// allowed.
        /// </summary>
        private void m_btFunctionLocking_Click(object sender, System.EventArgs e)
        {
            CKT_FunctionLocking dlg = new CKT_FunctionLocking(m_NavBarList);

            if(dlg != null)
            {
                dlg.ShowDialog();
                if(dlg.AllowChannelCopy)
                {
                    m_Locked = false;
                }
                else
                {
                    m_Locked = true;
                }

                dlg.Dispose();
		        dlg = null;
            }
        }

        private void btnGlobalGraphic_Click(object sender, System.EventArgs e)
        {
            CKT_FunctionLocking dlg = new CKT_FunctionLocking(m_NavBarList);
            
            // Global Rapide mode is on only while the modal global graphic dialog is open.
            if(dlg.AllowGraphicChange)
            {
                m_Rapide.GlobalMode = true;
                m_GlobalGraphic.Initialise();
                
                m_GlobalGraphic.ShowDialog();

                m_Rapide.GlobalMode = false;
            }
            else
            {
                MessageBox.Show("There are channels with locked Graphic sections.", "Global Graphic");
            }

            dlg.Dispose();
		    dlg = null;
        }

        /// <summary>
        /// Provides access to the auto solo tune in page
        /// </summary>
        public CKT_AutoSoloPage AutoSolo
        {
            get{return m_AutoSoloPage;}
        }

        /// <summary>
        /// Provides access to the Helix STS
        /// </summary>
        public CKT_HelixSTS STS
        {
            get{return m_HelixSTS;}
        }

        /// <summary>
        /// Provides access to the EtherC-rapide
        /// </summary>
        public CKT_Rapide Rapide
        {
            get{return m_Rapide;}
        }

        /// <summary>
        /// Runs for each raw STS packet. Only 3-byte packets are treated as solo messages. The solo
        /// page maps the packet to a channel ID, with -1 meaning no match.
        /// </summary>
        private void m_HelixSTS_OnSTSDateReceived(byte[] ReceivedData)
        {
            ///Check packet is a Auto Solo Message
            if(ReceivedData.Length == 3)
            {
                short channel = m_AutoSoloPage.FindSTSChannel(ReceivedData);
                if(channel != -1)
                {
                    // Passed on as a Console Direct message, so it goes through the same mode
                    // checks and thread marshalling as unit messages.
                    Unit_AutoSoloReceived(channel, DN9340Managed.KT_STSModeOption.ID_CONSOLE_DIRECT);
                }
                CKT_StaticFunctions.DoOutstandingEvents();
            }
        }

        /// <summary>
        /// A Rapide channel change opens the Graphic tab. Address is a unit address and Channel's
        /// parity picks the bar.
        /// </summary>
        private void m_Rapide_OnRapideChannelChanged(short Address, short Channel)
        {
            ///Check packet is a Auto Solo Message
            ShowTargetChannel(Address, Channel, tagTabName.enGraphic);
        }

        private void m_btMute_Click(object sender, System.EventArgs e)
        {
            // Every bar in the list, channel 1 and channel 2 alike, is muted.
            foreach(DN9340NavBar nav in m_NavBarList)
            {
                nav.SetMute(true);
            }
        }

        private void m_btUnMute_Click(object sender, System.EventArgs e)
        {
            foreach(DN9340NavBar nav in m_NavBarList)
            {
                nav.SetMute(false);
            }
        }

        /// <summary>
        /// Reopens the tab last used on the addressed channel, using the same odd-is-channel-2
        /// rule. The call is moved onto the form's thread, and any exception is swallowed.
        /// </summary>
        private void m_Rapide_OnActivateTab(short Address, short Channel)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new CKT_Rapide.ActivateTabDelegate(m_Rapide_OnActivateTab), new object[] { Address, Channel });
                return;
            }
            tagTabName currentTab = tagTabName.enLevelDelay;
            try
            {
                foreach(object navbar in m_NavBarList)
                {
                    if(navbar is DN9340NavBar)
                    {
                        if(Address == ((DN9340NavBar)navbar).UnitAddress)
                        {
                            if(Channel%2 > 0)
                            {
                                // The channel-2 bar is taken as the entry after the unit's first
                                // match in the sorted list.
                                int indexOfnavbar = m_NavBarList.IndexOf(navbar) + 1; 
		                        DN9340NavBar nav = (DN9340NavBar)m_NavBarList[indexOfnavbar];
                                currentTab = nav.TargetForm.ChannelBLastTab;
                                nav.TargetForm.ActivateTab(nav.ChannelNumber, currentTab);	
                                CKT_StaticFunctions.DoOutstandingEvents();
		                        break;
		                    }
                            else
	                        {
		                        DN9340NavBar nav = (DN9340NavBar)navbar;
		                        currentTab = nav.TargetForm.ChannelALastTab;
		                        nav.TargetForm.ActivateTab(nav.ChannelNumber, currentTab);	
                                CKT_StaticFunctions.DoOutstandingEvents();
		                        break;
	                        }	
                        }                    
                    }//if Navbar
                }//foreach
            }
            catch (Exception)
            {
                int gag = 0;
                gag++;
                gag--;
            }
        }        

    }//CLASS
}//NAMESPACE
