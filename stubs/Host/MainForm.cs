// Stands in for the host program: its main window is the IKT_Application. It loads the add-ins
// (sets theApplication, calls Connect), lists the comms ports with their settings, opens the
// comms dialog and the show file from its menu, and disconnects the add-ins when it closes.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using KTMidas;

namespace Host
{
    public class MainForm : Form, IKT_Application
    {
        readonly CommsManager m_CommsManager = new CommsManager();
        readonly DeviceList m_DeviceList = new DeviceList();
        readonly Document m_Document = new Document();
        readonly ArrayList m_AddIns = new ArrayList();
        readonly DN9340Units m_DN9340Units;
        readonly MenuStrip m_Menu = new MenuStrip();
        // One line per comms device type: its name and its settings summary.
        readonly ListBox m_PortList = new ListBox();

        public MainForm()
        {
            Text = "Host";
            Size = new Size(640, 400);
            m_PortList.Dock = DockStyle.Fill;
            Controls.Add(m_PortList);
            Controls.Add(m_Menu);
            MainMenuStrip = m_Menu;
            AddMenuItem("&File", "&Open Show File...", OpenShowFile);
            AddMenuItem("&File", "&Save Show File...", SaveShowFile);
            AddMenuItem("&File", "E&xit", delegate { Close(); });
            AddMenuItem("&Comms", "Comms &Settings...", ShowCommsDialog);
            AddMenuItem("&Comms", "&Device Ports...", delegate { using (DevicePortsDialog dialog = new DevicePortsDialog(this)) dialog.ShowDialog(this); });

            LoadAddIn(new EthernetCommsAddIn.CKT_EthernetCommsAddIn());
            m_DN9340Units = new DN9340Units(this);
            RefreshPortList();
        }

        public IKT_CommsManager CommsManager { get { return m_CommsManager; } }

        public IKT_GlobalDeviceList GlobalDeviceList { get { return m_DeviceList; } }

        public object ActiveDocument { get { return m_Document; } }

        public CommsManager Comms { get { return m_CommsManager; } }

        public DN9340Units Units { get { return m_DN9340Units; } }

        public ArrayList AddIns { get { return m_AddIns; } }

        public void LoadAddIn(IKT_AddIn AddIn)
        {
            AddIn.theApplication = this;
            AddIn.Connect();
            m_AddIns.Add(AddIn);
        }

        public ToolStripMenuItem AddMenuItem(string Menu, string Item, EventHandler Click)
        {
            ToolStripMenuItem top = null;
            foreach (ToolStripMenuItem m in m_Menu.Items)
                if (m.Text == Menu) top = m;
            if (top == null)
            {
                top = new ToolStripMenuItem(Menu);
                m_Menu.Items.Add(top);
            }
            ToolStripMenuItem item = new ToolStripMenuItem(Item, null, Click);
            top.DropDownItems.Add(item);
            return item;
        }

        public void RefreshPortList()
        {
            m_PortList.Items.Clear();
            foreach (IKT_CommsDeviceType2 type in m_CommsManager.DeviceTypes)
                m_PortList.Items.Add(type.CommsDeviceTypeName + ": " + type.CommsSettings);
            // The units detected on the ports: "address type name".
            foreach (string unit in m_CommsManager.PortNames.Values)
                m_PortList.Items.Add(unit);
        }

        void ShowCommsDialog(object sender, EventArgs e)
        {
            using (CommsDialog dialog = new CommsDialog(m_CommsManager))
                dialog.ShowDialog(this);
            RefreshPortList();
        }

        void SaveShowFile(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Show files (*.xml)|*.xml";
                if (dialog.ShowDialog(this) == DialogResult.OK && !ShowFile.Save(dialog.FileName, this))
                    MessageBox.Show(this, "The show file could not be saved.", Text);
            }
        }

        void OpenShowFile(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Show files (*.xml)|*.xml";
                if (dialog.ShowDialog(this) == DialogResult.OK && !ShowFile.Open(dialog.FileName, this))
                    MessageBox.Show(this, "The show file could not be read.", Text);
            }
            RefreshPortList();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (IKT_AddIn addIn in m_AddIns)
                addIn.Disconnect();
            m_AddIns.Clear();
            base.OnFormClosed(e);
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
