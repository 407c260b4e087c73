/*
 * Keeps a table of 64 solo-tracking channel entries, indexed by (address-1)*2 + (channel-1), and
 * lists the entries whose channels the unit nav bars supply. The selected entry is edited through
 * three combo boxes (console, source and value). Each edit goes to the entry, then RefreshSelected
 * rewrites its row and reloads the combos. While code fills the controls, m_bLoading is set so the
 * change handlers ignore those changes. FindSTSChannel looks up an incoming 3-byte console code
 * among the entries, and WriteXML and ReadXML save and restore the mode and the entries.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using KTMidas;
using DN9340Managed;

namespace DN9340_UI.AutoSoloPage
{
    /// <summary>
    /// The solo tracking page: the STS mode (console direct, Helix EQ or Rapide) and, for each
    /// unit channel, the console type and the console's solo source and value that select it.
    /// A channel's logical index is (address-1)*2 + (channel-1), the solo code FastNav decodes.
    /// </summary>
    public class CKT_AutoSoloPage : Form, IKT_XMLPersist
    {
        /// <summary>
        /// Written as the Ver attribute; ReadXML rejects a file whose Ver is higher than this and
        /// accepts equal or lower ones.
        /// </summary>
        private const int m_ClassVersion = 1;
        /// <summary>
        /// Covers addresses 1 to 32 with two channels each: address 32, channel 2 gives (31*2)+1 =
        /// 63, the last slot.
        /// </summary>
        private const int MAX_CHANNELS = 64;

        private KT_STSModeOption m_STSMode = KT_STSModeOption.ID_CONSOLE_DIRECT;
        /// <summary>
        /// Entries stay null until a nav bar or a saved file supplies them; FindSTSChannel and
        /// WriteXML skip null slots.
        /// </summary>
        private CKT_AutoSoloChannel[] m_Channels = new CKT_AutoSoloChannel[MAX_CHANNELS];
        private bool m_bLoading = false;

        private GroupBox m_gbMode;
        private RadioButton m_rbConsoleDirect;
        private RadioButton m_rbHelixEQ;
        private RadioButton m_rbRapide;
        private Label m_lblPort;
        private Label m_lblPortName;
        private ListView m_lvChannels;
        private Label m_lblConsole;
        private Label m_lblSource;
        private Label m_lblValue;
        private ComboBox m_cbConsole;
        private ComboBox m_cbSource;
        private ComboBox m_cbValue;
        private Button m_btOK;

        public CKT_AutoSoloPage()
        {
            InitializeComponent();

            // Names are added in enum order, so the combo index equals
            // (int)CKT_AUTOSOLOCONSOLETYPES, which the console handler casts back.
            m_cbConsole.Items.AddRange(CKT_AutoSolo_Common.ConsoleNames);
            SetModeButtons();
        }

        #region Properties

        /// <summary>
        /// The nav bars of all units, two per unit. Each bar's channel gets its entry, created on
        /// first sight, and the list shows these channels.
        /// </summary>
        public ArrayList NavBars
        {
            set
            {
                m_lvChannels.Items.Clear();

                foreach (object ctrl in value)
                {
                    if (ctrl is DN9340NavBar)
                    {
                        DN9340NavBar bar = (DN9340NavBar)ctrl;
                        int index = ChannelIndex(bar.UnitAddress, bar.ChannelNumber);

                        // Out-of-range addresses are skipped; for example, address 0 with channel
                        // 1 gives (−1*2)+0 = −2.
                        if ((0 <= index) && (index < MAX_CHANNELS))
                        {
                            // An existing entry is kept, so its console, source and value survive
                            // the list being rebuilt; only its NavBar is replaced.
                            if (null == m_Channels[index])
                            {
                                m_Channels[index] = new CKT_AutoSoloChannel(bar.UnitAddress, bar.ChannelNumber);
                            }
                            m_Channels[index].NavBar = bar;

                            // Six empty cells let UpdateRow set SubItems[0] to [5] by index.
                            ListViewItem item = new ListViewItem(new string[6]);
                            item.Tag = m_Channels[index];
                            m_lvChannels.Items.Add(item);
                            UpdateRow(item);
                        }
                    }
                }

                // Selecting the first row raises SelectedIndexChanged, which loads the combos;
                // with no rows, ShowChannel(null) disables them instead.
                if (0 < m_lvChannels.Items.Count)
                {
                    m_lvChannels.Items[0].Selected = true;
                }
                else
                {
                    ShowChannel(null);
                }
            }
        }

        public string PortName
        {
            set { m_lblPortName.Text = value; }
        }

        /// <summary>
        /// Console direct needs the STS to have a port; without one the port name shows red.
        /// </summary>
        public bool ConsoleDirectCommsDeviceExist
        {
            set { m_lblPortName.ForeColor = value ? Color.Black : Color.Red; }
        }

        public KT_STSModeOption STSMode
        {
            get { return m_STSMode; }
        }

        #endregion

        /// <summary>
        /// Returns the logical channel whose console code is the 3-byte packet, or -1 when no
        /// valid channel has that code.
        /// </summary>
        public short FindSTSChannel(byte[] ConsoleCode)
        {
            // The scan runs in index order, so if two entries share a code, the lower logical
            // channel wins.
            for (short i = 0; i < MAX_CHANNELS; ++i)
            {
                CKT_AutoSoloChannel channel = m_Channels[i];

                if ((null != channel) && channel.Valid &&
                    (channel.ConsoleCode[0] == ConsoleCode[0]) &&
                    (channel.ConsoleCode[1] == ConsoleCode[1]) &&
                    (channel.ConsoleCode[2] == ConsoleCode[2]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Example: address 3, channel 2 gives (2*2)+1 = 5; WriteXML inverts this as 5/2+1 = 3 and
        /// 5%2+1 = 2.
        /// </summary>
        private static int ChannelIndex(short Address, short Channel)
        {
            return ((Address - 1) * 2) + (Channel - 1);
        }

        private void SetModeButtons()
        {
            // Setting Checked raises CheckedChanged; with the flag set, the handler leaves
            // m_STSMode alone.
            m_bLoading = true;
            m_rbConsoleDirect.Checked = (KT_STSModeOption.ID_CONSOLE_DIRECT == m_STSMode);
            m_rbHelixEQ.Checked = (KT_STSModeOption.ID_HELIX_EQ == m_STSMode);
            m_rbRapide.Checked = (KT_STSModeOption.ID_RAPIDE == m_STSMode);
            m_bLoading = false;
        }

        private CKT_AutoSoloChannel SelectedChannel
        {
            get
            {
                if (0 < m_lvChannels.SelectedItems.Count)
                {
                    // MultiSelect is off, so there is at most one selected item.
                    return (CKT_AutoSoloChannel)m_lvChannels.SelectedItems[0].Tag;
                }
                return null;
            }
        }

        private void UpdateRow(ListViewItem item)
        {
            CKT_AutoSoloChannel channel = (CKT_AutoSoloChannel)item.Tag;

            item.SubItems[0].Text = channel.Address;
            item.SubItems[1].Text = channel.LongName;
            // ConsoleType is used directly as an index into ConsoleNames, so it has to be one of
            // the enum's defined values.
            item.SubItems[2].Text = CKT_AutoSolo_Common.ConsoleNames[(int)channel.ConsoleType];
            item.SubItems[3].Text = channel.SoloSource;
            item.SubItems[4].Text = channel.Value;
            item.SubItems[5].Text = channel.ValidEntry;
        }

        /// <summary>
        /// Loads the channel's console, source and value into the combo boxes.
        /// </summary>
        private void ShowChannel(CKT_AutoSoloChannel channel)
        {
            // Without the flag, the SelectedIndex assignments below would run the combo handlers
            // and write back into the entry being shown.
            m_bLoading = true;

            m_cbSource.Items.Clear();
            m_cbValue.Items.Clear();

            m_cbConsole.Enabled = (null != channel);
            m_cbSource.Enabled = (null != channel);
            // The value combo stays disabled unless the source found below is index 2 or higher.
            m_cbValue.Enabled = false;

            if (null != channel)
            {
                int console = (int)channel.ConsoleType;
                m_cbConsole.SelectedIndex = console;

                string[] sources = (string[])CKT_AutoSolo_Common.SoloSourceStrings[console];
                m_cbSource.Items.AddRange(sources);
                // The entry's source code is matched against the shifted source bytes. For
                // example, on the H1000, input byte 1 << 8 = 256 gives index 2. An unknown code
                // gives −1, which leaves the source combo with no selection.
                int source = CKT_AutoSolo_Common.ExistsInTheIntArray((int[])CKT_AutoSolo_Common.SoloSourceNumbers[console], channel.SoloSourceCode);
                m_cbSource.SelectedIndex = source;

                // Index 0 (None) and 1 (Master) take no value, and −1 is also skipped here.
                if (2 <= source)
                {
                    string[] values = (string[])((object[])CKT_AutoSolo_Common.ValueList[console])[source];
                    m_cbValue.Items.AddRange(values);
                    // The value is found by its text; for example, "12" gives index 11, and a
                    // missing value gives −1.
                    m_cbValue.SelectedIndex = CKT_AutoSolo_Common.ExistsInTheStringArray(values, channel.Value);
                    m_cbValue.Enabled = true;
                }
            }
            else
            {
                m_cbConsole.SelectedIndex = -1;
            }

            m_bLoading = false;
        }

        private void RefreshSelected()
        {
            // The row is rewritten and the combos reloaded, because a new console or source
            // changes the lists below it.
            if (0 < m_lvChannels.SelectedItems.Count)
            {
                UpdateRow(m_lvChannels.SelectedItems[0]);
                ShowChannel(SelectedChannel);
            }
        }

        #region Event handlers

        private void m_rbMode_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the button losing the check as well as the one gaining it;
            // acting only on the checked one sets the mode once.
            if (!m_bLoading && ((RadioButton)sender).Checked)
            {
                if (sender == m_rbConsoleDirect)
                {
                    m_STSMode = KT_STSModeOption.ID_CONSOLE_DIRECT;
                }
                else if (sender == m_rbHelixEQ)
                {
                    m_STSMode = KT_STSModeOption.ID_HELIX_EQ;
                }
                else
                {
                    m_STSMode = KT_STSModeOption.ID_RAPIDE;
                }
            }
        }

        private void m_lvChannels_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowChannel(SelectedChannel);
        }

        private void m_cbConsole_SelectedIndexChanged(object sender, EventArgs e)
        {
            CKT_AutoSoloChannel channel = SelectedChannel;

            // SelectedIndex is −1 while the combo is being cleared, so that state is ignored.
            if (!m_bLoading && (null != channel) && (-1 != m_cbConsole.SelectedIndex))
            {
                channel.ConsoleType = (CKT_AUTOSOLOCONSOLETYPES)m_cbConsole.SelectedIndex;
                RefreshSelected();
            }
        }

        private void m_cbSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            CKT_AutoSoloChannel channel = SelectedChannel;

            if (!m_bLoading && (null != channel) && (-1 != m_cbSource.SelectedIndex))
            {
                channel.UpdateSoloSource(m_cbSource.SelectedIndex);
                RefreshSelected();
            }
        }

        private void m_cbValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            CKT_AutoSoloChannel channel = SelectedChannel;

            if (!m_bLoading && (null != channel) && (-1 != m_cbValue.SelectedIndex))
            {
                // Both the index and the shown text are handed over.
                channel.UpdateValue(m_cbValue.SelectedIndex, (string)m_cbValue.SelectedItem);
                RefreshSelected();
            }
        }

        #endregion

        #region IKT_XMLPersist Members

        /// <summary>
        /// Writes &lt;AutoSolo Ver Mode&gt; holding a &lt;Channel Addr Chan Console&gt; element,
        /// with the channel's own &lt;AS/&gt; inside, for each channel set up so far.
        /// </summary>
        public bool WriteXML(XmlWriter xmlFileWriter)
        {
            bool bRetVal = true;
            try
            {
                xmlFileWriter.WriteStartElement("AutoSolo");
                xmlFileWriter.WriteAttributeString("Ver", m_ClassVersion.ToString());
                xmlFileWriter.WriteAttributeString("Mode", ((int)m_STSMode).ToString());

                // Only entries that exist are written; slots never filled by a nav bar or a file
                // leave no element.
                for (int i = 0; i < MAX_CHANNELS; ++i)
                {
                    if (null != m_Channels[i])
                    {
                        xmlFileWriter.WriteStartElement("Channel");
                        // These two attributes invert ChannelIndex, so ReadXML can rebuild the
                        // same slot.
                        xmlFileWriter.WriteAttributeString("Addr", ((i / 2) + 1).ToString());
                        xmlFileWriter.WriteAttributeString("Chan", ((i % 2) + 1).ToString());
                        xmlFileWriter.WriteAttributeString("Console", ((int)m_Channels[i].ConsoleType).ToString());
                        // The &= keeps a failure reported while the remaining channels are still
                        // written.
                        bRetVal &= m_Channels[i].WriteXML(xmlFileWriter);
                        xmlFileWriter.WriteEndElement();
                    }
                }

                xmlFileWriter.WriteEndElement();
            }
            catch
            {
                // Any exception ends writing with false; elements already started may be left open
                // in the writer.
                bRetVal = false;
            }
            return bRetVal;
        }

        public bool ReadXML(XmlReader xmlFileReader)
        {
            bool bRetVal = true;
            try
            {
                // The reader must already be on the AutoSolo element; otherwise nothing changes
                // and true is returned.
                if (("AutoSolo" == xmlFileReader.LocalName) && xmlFileReader.HasAttributes)
                {
                    int Ver = int.Parse(xmlFileReader.GetAttribute("Ver"));
                    if (Ver > m_ClassVersion)
                    {
                        CKT_ErrorObject.AddError(0, (ushort)KT_ErrorCode.INVALID_APPFILE, "Invalid Class Version.  Download a more recent version of software please.", "AutoSoloPage.ReadXML", "DN9340 UI");
                        return false;
                    }

                    // The mode is cast from the number without a range check, and the radio
                    // buttons are then synced to it.
                    m_STSMode = (KT_STSModeOption)int.Parse(xmlFileReader.GetAttribute("Mode"));
                    SetModeButtons();

                    // A self-closing <AutoSolo/> has no end element, so the loop would read past
                    // it; bEmpty skips the loop.
                    bool bEmpty = xmlFileReader.IsEmptyElement;
                    while (!bEmpty && xmlFileReader.Read() &&
                        !((XmlNodeType.EndElement == xmlFileReader.NodeType) && ("AutoSolo" == xmlFileReader.LocalName)))
                    {
                        if ((XmlNodeType.Element == xmlFileReader.NodeType) && ("Channel" == xmlFileReader.LocalName))
                        {
                            short Address = short.Parse(xmlFileReader.GetAttribute("Addr"));
                            short Channel = short.Parse(xmlFileReader.GetAttribute("Chan"));
                            int index = ChannelIndex(Address, Channel);

                            // A fresh entry replaces whatever is in the slot, including one the
                            // NavBars setter had linked to a bar.
                            CKT_AutoSoloChannel channel = new CKT_AutoSoloChannel(Address, Channel);
                            channel.ConsoleType = (CKT_AUTOSOLOCONSOLETYPES)int.Parse(xmlFileReader.GetAttribute("Console"));

                            // These calls step past the Channel start tag and any whitespace, so
                            // channel.ReadXML starts on the channel's own content.
                            xmlFileReader.Read();
                            xmlFileReader.MoveToContent();
                            bRetVal &= channel.ReadXML(xmlFileReader);

                            // An out-of-range entry is still read, keeping the reader in step, but
                            // is then dropped.
                            if ((0 <= index) && (index < MAX_CHANNELS))
                            {
                                m_Channels[index] = channel;
                            }
                        }
                    }
                }
            }
            catch
            {
                // A missing or non-numeric attribute throws here and gives false; entries already
                // read stay in the table.
                bRetVal = false;
            }
            return bRetVal;
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Routes all three mode buttons to one handler, makes the list single-select with full-row
        /// selection, and makes OK, also the accept button, close the form with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_gbMode = new GroupBox();
            this.m_rbConsoleDirect = new RadioButton();
            this.m_rbHelixEQ = new RadioButton();
            this.m_rbRapide = new RadioButton();
            this.m_lblPort = new Label();
            this.m_lblPortName = new Label();
            this.m_lvChannels = new ListView();
            this.m_lblConsole = new Label();
            this.m_lblSource = new Label();
            this.m_lblValue = new Label();
            this.m_cbConsole = new ComboBox();
            this.m_cbSource = new ComboBox();
            this.m_cbValue = new ComboBox();
            this.m_btOK = new Button();
            this.m_gbMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_gbMode
            // 
            this.m_gbMode.Controls.Add(this.m_rbConsoleDirect);
            this.m_gbMode.Controls.Add(this.m_rbHelixEQ);
            this.m_gbMode.Controls.Add(this.m_rbRapide);
            this.m_gbMode.Location = new Point(8, 8);
            this.m_gbMode.Size = new Size(440, 48);
            this.m_gbMode.Text = "Solo Tracking Mode";
            // 
            // m_rbConsoleDirect
            // 
            this.m_rbConsoleDirect.Location = new Point(12, 18);
            this.m_rbConsoleDirect.Size = new Size(130, 24);
            this.m_rbConsoleDirect.Text = "Console Direct";
            this.m_rbConsoleDirect.CheckedChanged += new EventHandler(this.m_rbMode_CheckedChanged);
            // 
            // m_rbHelixEQ
            // 
            this.m_rbHelixEQ.Location = new Point(160, 18);
            this.m_rbHelixEQ.Size = new Size(120, 24);
            this.m_rbHelixEQ.Text = "Helix EQ";
            this.m_rbHelixEQ.CheckedChanged += new EventHandler(this.m_rbMode_CheckedChanged);
            // 
            // m_rbRapide
            // 
            this.m_rbRapide.Location = new Point(300, 18);
            this.m_rbRapide.Size = new Size(120, 24);
            this.m_rbRapide.Text = "Rapide";
            this.m_rbRapide.CheckedChanged += new EventHandler(this.m_rbMode_CheckedChanged);
            // 
            // m_lblPort
            // 
            this.m_lblPort.Location = new Point(8, 64);
            this.m_lblPort.Size = new Size(130, 20);
            this.m_lblPort.Text = "Console Direct Port:";
            // 
            // m_lblPortName
            // 
            this.m_lblPortName.Location = new Point(140, 64);
            this.m_lblPortName.Size = new Size(300, 20);
            // 
            // m_lvChannels
            // 
            this.m_lvChannels.Columns.Add("Chan", 50, HorizontalAlignment.Left);
            this.m_lvChannels.Columns.Add("Name", 130, HorizontalAlignment.Left);
            this.m_lvChannels.Columns.Add("Console", 80, HorizontalAlignment.Left);
            this.m_lvChannels.Columns.Add("Source", 80, HorizontalAlignment.Left);
            this.m_lvChannels.Columns.Add("Value", 60, HorizontalAlignment.Left);
            this.m_lvChannels.Columns.Add("", 20, HorizontalAlignment.Left);
            this.m_lvChannels.FullRowSelect = true;
            this.m_lvChannels.HideSelection = false;
            this.m_lvChannels.MultiSelect = false;
            this.m_lvChannels.View = View.Details;
            this.m_lvChannels.Location = new Point(8, 88);
            this.m_lvChannels.Size = new Size(440, 220);
            this.m_lvChannels.SelectedIndexChanged += new EventHandler(this.m_lvChannels_SelectedIndexChanged);
            // 
            // m_lblConsole
            // 
            this.m_lblConsole.Location = new Point(8, 318);
            this.m_lblConsole.Size = new Size(140, 16);
            this.m_lblConsole.Text = "Console";
            // 
            // m_lblSource
            // 
            this.m_lblSource.Location = new Point(156, 318);
            this.m_lblSource.Size = new Size(140, 16);
            this.m_lblSource.Text = "Solo Source";
            // 
            // m_lblValue
            // 
            this.m_lblValue.Location = new Point(304, 318);
            this.m_lblValue.Size = new Size(140, 16);
            this.m_lblValue.Text = "Value";
            // 
            // m_cbConsole
            // 
            this.m_cbConsole.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbConsole.Location = new Point(8, 336);
            this.m_cbConsole.Size = new Size(140, 21);
            this.m_cbConsole.SelectedIndexChanged += new EventHandler(this.m_cbConsole_SelectedIndexChanged);
            // 
            // m_cbSource
            // 
            this.m_cbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbSource.Location = new Point(156, 336);
            this.m_cbSource.Size = new Size(140, 21);
            this.m_cbSource.SelectedIndexChanged += new EventHandler(this.m_cbSource_SelectedIndexChanged);
            // 
            // m_cbValue
            // 
            this.m_cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbValue.Location = new Point(304, 336);
            this.m_cbValue.Size = new Size(140, 21);
            this.m_cbValue.SelectedIndexChanged += new EventHandler(this.m_cbValue_SelectedIndexChanged);
            // 
            // m_btOK
            // 
            this.m_btOK.DialogResult = DialogResult.OK;
            this.m_btOK.Location = new Point(372, 370);
            this.m_btOK.Size = new Size(76, 24);
            this.m_btOK.Text = "OK";
            // 
            // CKT_AutoSoloPage
            // 
            this.AcceptButton = this.m_btOK;
            this.ClientSize = new Size(456, 402);
            this.Controls.Add(this.m_gbMode);
            this.Controls.Add(this.m_lblPort);
            this.Controls.Add(this.m_lblPortName);
            this.Controls.Add(this.m_lvChannels);
            this.Controls.Add(this.m_lblConsole);
            this.Controls.Add(this.m_lblSource);
            this.Controls.Add(this.m_lblValue);
            this.Controls.Add(this.m_cbConsole);
            this.Controls.Add(this.m_cbSource);
            this.Controls.Add(this.m_cbValue);
            this.Controls.Add(this.m_btOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Solo Tracking";
            this.m_gbMode.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
