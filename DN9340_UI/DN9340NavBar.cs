/*
 * Provides the strip shown above a DN9340 channel page: a label with the unit address and channel
 * letter, the channel's long name, buttons that ask the parent form to switch tabs, a status LED
 * for the unit's online state, a mute toggle and a link marker. The owner builds it with the fast
 * nav, then assigns TargetForm, TargetUnit and TargetChannel, each of which is accepted only once.
 * Load reads the parent form and the channel, so both must be assigned before the bar is first
 * shown. Unit and channel events may arrive on another thread and are re-posted to the bar's
 * thread with BeginInvoke before any control is touched. Dispose unhooks those event handlers and
 * releases the bitmaps the constructor loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

using DN9340Managed;
using PelneVio;

namespace DN9340_UI
{
    public class DN9340NavBar : UserControl
    {
        /// <summary>
        /// The signature matches the parent form's ActivateTab, and TargetForm binds
        /// m_ActivateTabDelegate to that method.
        /// </summary>
        public delegate void ActivateDelegate(short ChannelID, tagTabName TargetTab);
        public ActivateDelegate m_ActivateTabDelegate;

	//Creates a new DN9340 nav bar
        public DN9340NavBar(DN9340FastNav fm)
        {
            // Must run first, because the designer code creates btnMute and the tooltips that the
            // rest of the constructor and the property setters use.
            InitializeComponent();

            //Used to populate the unit-wide menu drop-down
            m_myfastNav = fm;

            //Default the channel ID to 0, linked
            m_ChannelNumber = 0;

            //The CDN9340Channel is going to be set by the parent page so set to null
            m_ParentForm = null;

            //Load the status images. Each is copied into its own bitmap, so the stream and the
            //image read from it are disposed straight after.
            Stream image = Assembly.GetExecutingAssembly().GetManifestResourceStream("DN9340_UI.status online.bmp");
            // The three status streams are used without a null check, so each resource name must
            // match an embedded resource exactly or loading fails here.
            using (image)
            using (System.Drawing.Image temp = System.Drawing.Image.FromStream(image))
                m_OnlineImage = new System.Drawing.Bitmap(temp);

            image = Assembly.GetExecutingAssembly().GetManifestResourceStream("DN9340_UI.status offline.bmp");
            using (image)
            using (System.Drawing.Image temp = System.Drawing.Image.FromStream(image))
                m_OfflineImage = new System.Drawing.Bitmap(temp);

            image = Assembly.GetExecutingAssembly().GetManifestResourceStream("DN9340_UI.status unavailable.bmp");
            using (image)
            using (System.Drawing.Image temp = System.Drawing.Image.FromStream(image))
                m_UnavailableImage = new System.Drawing.Bitmap(temp);

            //I load these images as data streams instead of through resources
            //because I need to set a specific resolution to mkae them scale properly
            image = Assembly.GetExecutingAssembly().GetManifestResourceStream("DN9340_UI.Images.MuteOn.png");
            // The mute images are optional: when a resource is absent its field stays null, and
            // any later assignment from that field leaves the mute button with no background
            // image.
            if (image != null)
            {
                using (image)
                using (System.Drawing.Image temp = System.Drawing.Image.FromStream(image))
                    m_MuteOnImage = new System.Drawing.Bitmap(temp);
                // Setting the resolution to 96 dpi makes the image draw at its pixel size on a 96
                // dpi screen; for example, a 72 dpi file would otherwise be scaled by 96/72.
                m_MuteOnImage.SetResolution(96, 96);
            }

            image = Assembly.GetExecutingAssembly().GetManifestResourceStream("DN9340_UI.Images.MuteOff.png");
            if (image != null)
            {
                using (image)
                using (System.Drawing.Image temp = System.Drawing.Image.FromStream(image))
                    m_MuteOffImage = new System.Drawing.Bitmap(temp);
                m_MuteOffImage.SetResolution(96, 96);
            }
            // Clears the button text so only the mute image shows.
            btnMute.Text = "";
        }

        // On disposal remove the use of the unit members
        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only on an explicit Dispose; on the finalizer path only
            // the base class runs.
            if(disposing)
            {
                 if(m_OnlineImage != null)
                {
                    m_OnlineImage.Dispose();
                    m_OnlineImage = null;
                }

                 if(m_OfflineImage != null)
                {
                    m_OfflineImage.Dispose();
                    m_OfflineImage = null;
                }

                if(m_UnavailableImage != null)
                {
                    m_UnavailableImage.Dispose();
                    m_UnavailableImage = null;
                }

                if(m_MuteOnImage != null)
                {
                    m_MuteOnImage.Dispose();
                    m_MuteOnImage = null;
                }

                if(m_MuteOffImage != null)
                {
                    m_MuteOffImage.Dispose();
                    m_MuteOffImage = null;
                }

                // Handlers are removed before the references are dropped so the unit and channel
                // stop calling into a disposed control. A new delegate with the same target and
                // method removes the one that was added.
                if (m_Channel != null)
                {
                    m_Channel.OnNamesChanged -= new CDN9340Channel.NamesChanged(this.NamesChanged);
                }

                if (m_Unit != null)
                {
                    m_Unit.OnOnlineChanged -= new CDN9340.OnlineChanged(m_Unit_OnlineChanged);
                    m_Unit.OnUnitAddressChanged -= new CDN9340.UnitAddressChanged(m_Unit_UnitAddressChanged);
                }

                if (m_Channel != null)
                {
                    m_Channel = null;
                }

                if (m_Unit != null)
                {
                    m_Unit = null;
                }

                //Where we cached the object that was used to populate the unit-wide menu drop-down
                m_myfastNav = null;

                if (m_ToolTips != null)
                {
                    m_ToolTips.Dispose();
                    m_ToolTips = null;
                }

                if (m_ParentForm != null)
                {
                    m_ParentForm = null;
                }

                //Finally dispose of all the components
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base class disposes the child controls added in InitializeComponent.
            base.Dispose(disposing);
        }

        #region Instance Members
        #region Properties

        /// <summary>
        /// Sets the channel number (ID) - All = 0
        /// </summary>
        public  short  ChannelNumber 
        {
            // Every ActivateTab call from this bar's click handlers passes this value as the
            // channel ID.
            get { return m_ChannelNumber; }
            set { m_ChannelNumber = value; }
        }

        /// <summary>
        /// Gets and sets a the channel name
        /// </summary>
        public string ChannelName
        {
            // Reads and writes the label directly, so a later NamesChanged event replaces any
            // value set here.
            get { return txtChanName.Text; }
            set { txtChanName.Text = value; }
        }

        /// <summary>
        /// Gets and sets the target class descended from DN9340Parent.
        /// </summary>
        public DN9340Parent TargetForm
        {
            get { return m_ParentForm;            }
            set 
            {
                //Can only be set if undefined.
                if (m_ParentForm == null && value != null)
                {
                    m_ParentForm    = value;

                    m_ActivateTabDelegate  = new ActivateDelegate(m_ParentForm.ActivateTab);
                }
            }
        }

        public short NavBarNumber
        {
            set
            {
                m_NavBarNumber = value;
            }
        }

        /// <summary>
        /// Gets and sets the managed channel associated with this bar
        /// </summary>
        public CDN9340Channel TargetChannel
        {
            get { return m_Channel; }
            set 
            {
                if (m_Channel != null)
                {
                    m_Channel.OnNamesChanged -= new CDN9340Channel.NamesChanged(this.NamesChanged);
                }

                // Takes effect only on the first non-null assignment: it subscribes to name
                // changes and sets the mute image from the channel's current Mute state.
                if (m_Channel == null && value != null)
                {
                    m_Channel = value;
                    m_Channel.OnNamesChanged += new CDN9340Channel.NamesChanged(this.NamesChanged);

                    if (m_Channel.Mute == true)
                    {
                        btnMute.BackgroundImage = m_MuteOnImage;
                    }
                    else
                    {
                        btnMute.BackgroundImage = m_MuteOffImage;
                    }
                    // Forces a repaint so the new background image shows at once.
                    this.btnMute.Invalidate();
                }
            }
        }

        /// <summary>
        /// Returns whether the unit's channels are linked
        /// </summary>
        public bool   LinkedChannel
        {
            // Reads the link flag from the unit's memory, so TargetUnit must be assigned before
            // this is read.
            get { return m_Unit.Memory.LinkChannels; }
        }

        /// <summary>
        /// Gets and sets the managed unit associated with this bar
        /// </summary>
        public CDN9340 TargetUnit
        {
            get { return m_Unit; }
            set 
            {
                // Like TargetForm, this accepts only the first non-null unit. The address handler
                // it hooks reads m_Channel, so TargetChannel must be assigned before the unit
                // raises an address change.
                if (m_Unit == null && value != null)
                {
                    m_Unit      = value;
                    m_Unit.OnOnlineChanged += new CDN9340.OnlineChanged(m_Unit_OnlineChanged);
                    m_Unit.OnUnitAddressChanged += new CDN9340.UnitAddressChanged(m_Unit_UnitAddressChanged);                
               }
            }
        }
        #endregion   /* Properties */

        #region Event Handlers

        /// <summary>
        /// Handler for when the names change
        /// </summary>
        private void NamesChanged(short Address, short Index, string ShortName, string LongName)
        {
            // When called off the UI thread, the same call is queued on the bar's thread with the
            // same arguments, and this call returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new CDN9340Channel.NamesChanged(NamesChanged), new object[] { Address, Index, ShortName, LongName });
                return;
            }
            txtChanName.Text = LongName;
            // The tooltip is rebuilt from m_Channel.ShortName, not from the ShortName argument.
            UpdateLongNameToolTip(0,m_Channel.Number,m_Channel.ShortName);
        }

        private void 
        UpdateLongNameToolTip(short Address, short Index, string shortName)
        {
            // For example, a short name of "KICK" gives the tooltip text "Short Name:KICK", with
            // no space after the colon.
            StringBuilder sb = new StringBuilder("Short Name:");
            sb.Append(shortName);
           
            m_ToolTips.SetToolTip(txtChanName, sb.ToString());
        }

        #endregion /* Event Handlers */

	#region "Private Members"

        /// <summary>
        /// This flag is only read and written through OnlineHost.
        /// </summary>
        private bool m_bHostingOnline  = false;            /* Flag indicates place holding for unit-level online change */
        private short m_NavBarNumber = 1;                  /* This number is 1 for Channel 1 */

        //Used to populate the unit-wide drop down menu when the address is clicked
        private DN9340FastNav m_myfastNav = null;

	#endregion

        #endregion   /* Instance Members */

        #region Member Data

        //Designer defined items
        private Button  btnHome;
        private Button  btnFilters;
        private Button  btnParametrics;
        private Button  btnGraphic;
        private Button  btnDynamic;
        private System.ComponentModel.IContainer components;
        
        //User Defined Private Members
        private DN9340Parent m_ParentForm;     /* This is the target (parent) form */
        private CDN9340      m_Unit;           /* The managed unit the parent is using */
        private CDN9340Channel m_Channel;      /* The managed Channel this nav bar controls */
        private short        m_ChannelNumber;  /* The channel number associated with teh parent form, 0 for linked */
        private Label txtChanName;
        /// <summary>
        /// The LED whose background image m_Unit_OnlineChanged swaps between the online, offline
        /// and unavailable bitmaps.
        /// </summary>
        private KTMeter.KTStatusLED Status;


        private Bitmap m_OnlineImage = null;
        private Bitmap m_OfflineImage = null;
        private Bitmap m_UnavailableImage = null;
        private Label m_lblAddress;
        private ToolTip m_ToolTips;
        private Bitmap m_MuteOnImage = null;
        private Bitmap m_MuteOffImage = null;
        private Button btnMute;
        private Label lblLink;

        #endregion /* Member Data */

        #region Windows Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DN9340NavBar));
            this.btnHome = new System.Windows.Forms.Button();
            this.btnFilters = new System.Windows.Forms.Button();
            this.btnParametrics = new System.Windows.Forms.Button();
            this.btnGraphic = new System.Windows.Forms.Button();
            this.btnDynamic = new System.Windows.Forms.Button();
            this.txtChanName = new System.Windows.Forms.Label();
            this.Status = new KTMeter.KTStatusLED();
            this.m_lblAddress = new System.Windows.Forms.Label();
            this.m_ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.btnMute = new System.Windows.Forms.Button();
            this.lblLink = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnHome
            // 
            this.btnHome.ForeColor = System.Drawing.Color.Black;
            this.btnHome.Location = new System.Drawing.Point(148, 2);
            this.btnHome.Name = "btnHome";
            this.btnHome.Size = new System.Drawing.Size(41, 23);
            this.btnHome.TabIndex = 1;
            this.btnHome.Text = "Home";
            this.m_ToolTips.SetToolTip(this.btnHome, "Go to the channel\'s Home page");
            this.btnHome.Click += new System.EventHandler(this.btnHome_Click);
            // 
            // btnFilters
            // 
            this.btnFilters.ForeColor = System.Drawing.Color.Black;
            this.btnFilters.Location = new System.Drawing.Point(190, 2);
            this.btnFilters.Name = "btnFilters";
            this.btnFilters.Size = new System.Drawing.Size(43, 23);
            this.btnFilters.TabIndex = 2;
            this.btnFilters.Text = "Filters";
            this.m_ToolTips.SetToolTip(this.btnFilters, "Go to the channel\'s Filter page");
            this.btnFilters.Click += new System.EventHandler(this.btnFilters_Click);
            // 
            // btnParametrics
            // 
            this.btnParametrics.ForeColor = System.Drawing.Color.Black;
            this.btnParametrics.Location = new System.Drawing.Point(290, 2);
            this.btnParametrics.Name = "btnParametrics";
            this.btnParametrics.Size = new System.Drawing.Size(71, 23);
            this.btnParametrics.TabIndex = 3;
            this.btnParametrics.Text = "Parametrics";
            this.m_ToolTips.SetToolTip(this.btnParametrics, "Go to the channel\'s Parametric EQ page");
            this.btnParametrics.Click += new System.EventHandler(this.btnParametrics_Click);
            // 
            // btnGraphic
            // 
            this.btnGraphic.ForeColor = System.Drawing.Color.Black;
            this.btnGraphic.Location = new System.Drawing.Point(362, 2);
            this.btnGraphic.Name = "btnGraphic";
            this.btnGraphic.Size = new System.Drawing.Size(51, 23);
            this.btnGraphic.TabIndex = 4;
            this.btnGraphic.Text = "Graphic";
            this.m_ToolTips.SetToolTip(this.btnGraphic, "Go to the channel\'s Graphic EQ page");
            this.btnGraphic.Click += new System.EventHandler(this.btnGraphic_Click);
            // 
            // btnDynamic
            // 
            this.btnDynamic.ForeColor = System.Drawing.Color.Black;
            this.btnDynamic.Location = new System.Drawing.Point(233, 2);
            this.btnDynamic.Name = "btnDynamic";
            this.btnDynamic.Size = new System.Drawing.Size(56, 23);
            this.btnDynamic.TabIndex = 5;
            this.btnDynamic.Text = "Dynamic";
            this.m_ToolTips.SetToolTip(this.btnDynamic, "Go to the channel\'s Dynamics page");
            this.btnDynamic.Click += new System.EventHandler(this.btnDynamic_Click);
            // 
            // txtChanName
            // 
            this.txtChanName.BackColor = System.Drawing.SystemColors.Control;
            this.txtChanName.ForeColor = System.Drawing.Color.Black;
            this.txtChanName.Location = new System.Drawing.Point(25, 2);
            this.txtChanName.Name = "txtChanName";
            this.txtChanName.Size = new System.Drawing.Size(120, 23);
            this.txtChanName.TabIndex = 6;
            this.txtChanName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtChanName.Click += new System.EventHandler(this.txtChanName_Click);
            // 
            // Status
            // 
            this.Status.BackColor = System.Drawing.Color.Red;
            this.Status.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Status.BackgroundImage")));
            this.Status.Location = new System.Drawing.Point(467, 6);
            this.Status.Name = "Status";
            this.Status.Size = new System.Drawing.Size(16, 16);
            this.Status.TabIndex = 0;
            this.m_ToolTips.SetToolTip(this.Status, "The Unit\'s Online Status.  Online (green), Offline (red) or Unavailable (yellow)"+
                   "");
            // 
            // m_lblAddress
            // 
            this.m_lblAddress.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblAddress.ForeColor = System.Drawing.Color.Black;
            this.m_lblAddress.Location = new System.Drawing.Point(0, 2);
            this.m_lblAddress.Name = "m_lblAddress";
            this.m_lblAddress.Size = new System.Drawing.Size(25, 23);
            this.m_lblAddress.TabIndex = 7;
            this.m_lblAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ToolTips.SetToolTip(this.m_lblAddress, "Unit Address and Channel ID");
            this.m_lblAddress.Click += new System.EventHandler(this.m_lblAddress_Click);
            this.m_ToolTips.ShowAlways = true;
            // 
            // btnMute
            // 
            this.btnMute.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnMute.BackgroundImage")));
            this.btnMute.ForeColor = System.Drawing.Color.Black;
            this.btnMute.Location = new System.Drawing.Point(420, 2);
            this.btnMute.Name = "btnMute";
            this.btnMute.Size = new System.Drawing.Size(30, 23);
            this.btnMute.TabIndex = 8;
            this.btnMute.Click += new System.EventHandler(this.btnMute_Click);
            // 
            // lblLink
            // 
            this.lblLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLink.Location = new System.Drawing.Point(452, 8);
            this.lblLink.Name = "lblLink";
            this.lblLink.Size = new System.Drawing.Size(10, 22);
            this.lblLink.TabIndex = 9;
            this.lblLink.Text = "L";
            this.lblLink.Visible = false;
            // 
            // DN9340NavBar
            // 
            this.Controls.Add(this.lblLink);
            this.Controls.Add(this.btnMute);
            this.Controls.Add(this.m_lblAddress);
            this.Controls.Add(this.Status);
            this.Controls.Add(this.txtChanName);
            this.Controls.Add(this.btnDynamic);
            this.Controls.Add(this.btnGraphic);
            this.Controls.Add(this.btnParametrics);
            this.Controls.Add(this.btnFilters);
            this.Controls.Add(this.btnHome);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.Name = "DN9340NavBar";
            this.Size = new System.Drawing.Size(486, 27);
            this.Load += new System.EventHandler(this.DN9340NavBar_Load);
            this.BackColorChanged += new System.EventHandler(this.DN9340NavBar_BackColorChanged);
            this.ResumeLayout(false);
        }

        #endregion /* Windows Generated Code */

        #region Internal Event Handlers

        //Tells parent form to activate the Level/Delay page
        private void btnHome_Click(object sender, EventArgs e)
        {
            // Each click handler calls the parent form directly, so TargetForm must be assigned
            // before the user can click.
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enLevelDelay);
        }

        //Tells parent form to activate the filters page
        private void btnFilters_Click(object sender, EventArgs e)
        {
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enFilters);
       }

        //Tells parent form to activate the Parametrics page
        private void btnParametrics_Click(object sender, EventArgs e)
        {
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enParametrics);
        }

        //Tells parent form to activate the Graphic page
        private void btnGraphic_Click(object sender, EventArgs e)
        {
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enGraphic);
        }

        //Tells parent form to activate the Dynamics page
        private void btnDynamic_Click(object sender, EventArgs e)
        {
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enDynamic);
        }

        /// <summary>
        /// Handler for background change, change color of title bar to match page
        /// </summary>
        private void DN9340NavBar_BackColorChanged(object sender, EventArgs e)
        {
            // Keeps both labels matching the bar's back colour whenever the owner recolours it.
            txtChanName.BackColor = BackColor;                  // Change the color of the text box to match the new back color
            this.m_lblAddress.BackColor = this.BackColor;
        }
        #endregion /* Internal Event Handlers */
        #region Public Online/Offline Methods

        /// <summary>
        /// Gets the PARENT address
        /// </summary>
        public short UnitAddress
        {
            // Comes from the parent form, not from the unit, and needs TargetForm assigned.
            get { return this.m_ParentForm.Address; }
        }

         /// <summary>
        /// Causes the parent form (all tabs) to go online
        /// </summary>
        public void SetParentOnline(KT_SynchroniseOption Option)
        {
           // Passes the synchronise option through unchanged; how all tabs go online is decided by
           // the parent form.
           m_ParentForm.GoOnline(Option);
        }
        /// <summary>
        /// Causes the parent form (all tabs) to go offline
        /// </summary>
        public void SetParentOffline()
        {
            // The parent's GoOffline is called with a null argument.
            m_ParentForm.GoOffline(null);
        }

        // This property indicates when the management of the "All" tabs will be
        // online or offline is being hosted by this nav bar.  Used to quench dup commands.
        /// <summary>
        /// Indicates when online state management is being hosted by this nav bar (used to quench duplicate commands).
        /// </summary>
        public bool OnlineHost
        {
            get { return this.m_bHostingOnline; }
            set { this.m_bHostingOnline = value; }
        }

        private void m_Unit_UnitAddressChanged(short Add)
        {
            // Address changes are marshalled to the UI thread in the same way as name changes.
            if (InvokeRequired)
            {
                BeginInvoke(new CDN9340.UnitAddressChanged(m_Unit_UnitAddressChanged), new object[] { Add });
                return;
            }
            // Channel number 1 gets the suffix "A" and any other number gets "B"; for example,
            // address 12 on channel 2 shows "12B".
            string channel = "B";
            if (m_Channel.Number == 1)
            {
                channel = "A";
            }
            m_lblAddress.Text = Add.ToString() + channel;
            // The fast nav re-sorts its bar list after every address change, and this field must
            // still be set, which it is until Dispose.
            this.m_myfastNav.SortNavBarList();
        }

        private void m_Unit_OnlineChanged(eDeviceStatus State)
        {
            // Raised on the unit's comms thread: the LED and button change on the bar's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new CDN9340.OnlineChanged(m_Unit_OnlineChanged), new object[] { State });
                return;
            }
            // Online shows the online image and enables mute. Unavailable shows its own image and
            // disables mute. Every other state, Offline included, shows the offline image and
            // leaves mute enabled.
            if (eDeviceStatus.Online == State)
            {
                Status.BackgroundImage = m_OnlineImage;
                btnMute.Enabled = true;
            }
            else if (eDeviceStatus.Unavailable == State)
            {
                Status.BackgroundImage = m_UnavailableImage;
                btnMute.Enabled = false;
            }
            else
            {
                Status.BackgroundImage = m_OfflineImage;
                btnMute.Enabled = true;
            }
        }

        /// <summary>
        /// Builds the same address-plus-letter text as the address handler, but takes the address
        /// from the parent form; both TargetForm and TargetChannel must be set before the first
        /// Load.
        /// </summary>
        private void DN9340NavBar_Load(object sender, EventArgs e)
        {
            string channel = "B";
            if (m_Channel.Number == 1)
            {
                channel = "A";
            }
            m_lblAddress.Text = this.m_ParentForm.Address.ToString() + channel;
            UpdateLongNameToolTip(0, m_Channel.Number, m_Channel.ShortName);

        }

        /// <summary>
        /// Switches the parent to the Level/Delay tab for the given channel, then pumps pending
        /// messages with DoEvents so the switch can repaint, and restores the cursor that was
        /// current beforehand.
        /// </summary>
        public void UpdateParentForm(short Channel)
        {
            m_ParentForm.ActivateTab(Channel, tagTabName.enLevelDelay);
            
            Cursor BeforeBusy = Cursor.Current;
            Application.DoEvents();
            Cursor.Show();
            Cursor.Current = BeforeBusy;
            BeforeBusy = null;

        }

        /// <summary>
        /// Updates only the button image and sends nothing; the call is ignored unless ChanIndex
        /// equals this bar's channel number.
        /// </summary>
        public void SetMute(short ChanIndex, bool MuteState) 
        {
            if (m_Channel.Number == ChanIndex)
            {
                if (MuteState)
                {
                    btnMute.BackgroundImage = m_MuteOnImage;
                }
                else
                {
                    btnMute.BackgroundImage = m_MuteOffImage;
                }
            }
        }


        /// <summary>
        /// Channel 1 uses the bar's own channel object, while any other number is looked up in the
        /// unit's memory. The current Mute value is read, the opposite state is requested through
        /// the parent form, and the image is updated straight away.
        /// </summary>
        private void btnMute_Click(object sender, EventArgs e)
        {
            CDN9340Channel target = null;

            if (m_Channel.Number == 1)
            {
                target = m_Channel;
            }
            else
            {
                target = m_Unit.Memory.Channel(m_Channel.Number);
            }


             if (target.Mute)
             {
                 btnMute.BackgroundImage = m_MuteOffImage;
                 m_ParentForm.SetMute(target.Number,false);
             }
             else
             {
                 btnMute.BackgroundImage = m_MuteOnImage;
                 m_ParentForm.SetMute(target.Number, true);
             }
        }

        /// <summary>
        /// Resolves the target channel in the same way as the click handler, but applies the given
        /// state instead of toggling, updating the image and asking the parent form to set that
        /// mute.
        /// </summary>
        public void SetMute(bool State)
        {

            CDN9340Channel target = null;

            if (m_Channel.Number == 1)
            {
                target = m_Channel;
            }
            else
            {
                target = m_Unit.Memory.Channel(m_Channel.Number);
            }


            if (State == false)
            {
                btnMute.BackgroundImage = m_MuteOffImage;
                m_ParentForm.SetMute(target.Number, false);
            }
            else
            {
                btnMute.BackgroundImage = m_MuteOnImage;
                m_ParentForm.SetMute(target.Number, true);
            }

        }

        /// <summary>
        /// Resynchronises the mute image from the channel's own Mute flag, then shows or hides the
        /// "L" link marker and repaints the bar.
        /// </summary>
        public void SetLinked(bool LinkState)
        {
            if (m_Channel.Mute)
            {
                btnMute.BackgroundImage = m_MuteOnImage;
            }
            else
            {
                btnMute.BackgroundImage = m_MuteOffImage;
            }

            this.lblLink.Visible = LinkState;
            this.Invalidate();


        }


        #endregion /* Public Online/Offline Methods */

        //Tells parent form to activate the Level/Delay page
        private void txtChanName_Click(object sender, EventArgs e)
        {
            // Clicking the channel name goes to the same Level/Delay tab as the Home button.
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enLevelDelay);

        }

        private void m_lblAddress_Click(object sender, EventArgs e)
        {
            // Clicking the address label also goes to the Level/Delay tab for this bar's channel
            // number.
            m_ParentForm.ActivateTab(
                /* short       ChannelID           */ m_ChannelNumber,
                /* tagTabName  TargetTab           */ tagTabName.enLevelDelay);
        }

    }
}
