// Stands in for the host program's part with the DN9340 add-in: it loads the add-in, detects the
// units at the address in its setting (Address, default 127.0.0.1), opens a unit window for each
// unit on that port (Units, default 2; addresses from the unit number generator), creating it by
// the class name that the device type gives, and hands it a port configuration with a socket
// created from the Ethernet device type's ProgID. The STS and the Rapide, which the document
// holds, get sockets of their own on the same address.
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using EthernetCommsAddIn;
using KTMidas;

namespace Host
{
    public class DN9340Units
    {
        readonly MainForm m_Host;
        readonly DN9340_UI.CDN9340Addin m_AddIn = new DN9340_UI.CDN9340Addin();
        readonly UnitNumberGenerator m_Numbers = new UnitNumberGenerator();
        readonly ArrayList m_Windows = new ArrayList();

        public DN9340Units(MainForm Host)
        {
            m_Host = Host;
            m_Host.LoadAddIn(m_AddIn);
            m_Host.StartPosition = FormStartPosition.Manual;
            m_Host.Location = new Point(0, 560);
            m_Host.AddMenuItem("&Units", "&Detect Units...", DetectUnits);
            m_Host.Shown += delegate { Start(Setting("Address", "127.0.0.1"), Convert.ToInt32(Setting("Units", "2"))); };
            m_Host.FormClosing += delegate { CloseUnits(); };
        }

        public ArrayList Windows { get { return m_Windows; } }

        static string Setting(string Name, string Default)
        {
            string value = ConfigurationManager.AppSettings[Name];
            return string.IsNullOrEmpty(value) ? Default : value;
        }

        // Detects the units at Address and opens Count unit windows on that port.
        public void Start(string Address, int Count)
        {
            if (!Detect(Address))
            {
                MessageBox.Show(m_Host, "No unit detected at \"" + Address + "\".", "Detect Units");
                return;
            }
            IKT_DeviceType type = DefaultDeviceType();
            for (int i = 0; i < Count; i++)
                OpenUnit(type, Address);
            AssignPorts(Address);
        }

        // Adds "address type name" to the comms manager's port names; false when no unit answers
        // or the address is not one.
        public bool Detect(string Address)
        {
            Hashtable names = m_Host.Comms.PortNames;
            names.Remove(Address);
            Cursor.Current = Cursors.WaitCursor;
            bool found = m_AddIn.Detect(Address, ref names);
            Cursor.Current = Cursors.Default;
            m_Host.RefreshPortList();
            return found;
        }

        IKT_DeviceType DefaultDeviceType()
        {
            IKT_DeviceType found = null;
            foreach (IKT_DeviceType type in ((DeviceList)m_Host.GlobalDeviceList).DeviceTypes)
                if (found == null || type.IsDefault) found = type;
            return found;
        }

        static Type FindType(string ClassName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(ClassName);
                if (type != null) return type;
            }
            return null;
        }

        // A socket made from the Ethernet device type's ProgID, set up from its port settings with
        // the given address.
        IKT_ManagedCommsDevice CreateSocket(string Address)
        {
            CKT_EthernetDeviceType ethernet = null;
            foreach (object type in m_Host.Comms.DeviceTypes)
                if (type is CKT_EthernetDeviceType) ethernet = (CKT_EthernetDeviceType)type;
            ethernet.Address = IPAddress.Parse(Address).GetAddressBytes();
            Type socketType = FindType(ethernet.ProgID);
            IKT_ManagedCommsDevice socket = (IKT_ManagedCommsDevice)Activator.CreateInstance(socketType);
            ((IKT_ManagedCommsDeviceSetup)socket).Initialise(ethernet.PortConfigurationSettings);
            return socket;
        }

        static void SetProperty(object Target, string Name, object Value)
        {
            Target.GetType().GetProperty(Name).SetValue(Target, Value, null);
        }

        // The units' sockets by port name.
        readonly Hashtable m_UnitSockets = new Hashtable();

        // The comms device of the port named PortName (an address) for Device: all units on one
        // port share its socket, and so its protocol; the STS and the Rapide each get a socket of
        // their own on the address (see AssignPorts). None for another name ("Not Assigned").
        public IKT_ManagedCommsDevice PortDevice(string PortName, object Device)
        {
            IPAddress address;
            if (PortName == null || !IPAddress.TryParse(PortName, out address)) return null;
            if (Device is Form)
            {
                if (!m_UnitSockets.ContainsKey(PortName)) m_UnitSockets[PortName] = CreateSocket(PortName);
                return (IKT_ManagedCommsDevice)m_UnitSockets[PortName];
            }
            CKT_Socket socket = (CKT_Socket)CreateSocket(PortName);
            socket.Port += (Device is DN9340_UI.AutoSoloPage.CKT_HelixSTS) ? 1 : 2;
            return socket;
        }

        public Form OpenUnit(IKT_DeviceType Type, string Address)
        {
            Form window = (Form)Activator.CreateInstance(FindType(Type.ClassName));
            SetProperty(window, "theApplication", m_Host);
            SetProperty(window, "UnitNumberGenerator", m_Numbers);
            PropertyInfo config = window.GetType().GetProperty("DevicePortConfiguration");
            IKT_DevicePortConfiguration2 portConfig = (IKT_DevicePortConfiguration2)config.GetValue(window, null);
            portConfig.AssignedPort = Address;
            portConfig.CommsDevice = PortDevice(Address, window);
            config.SetValue(window, portConfig, null);
            window.FormClosed += delegate { m_Windows.Remove(window); };
            m_Windows.Add(window);
            window.StartPosition = FormStartPosition.Manual;
            window.Location = new Point(500 + 40 * m_Windows.Count, 40 * m_Windows.Count);
            window.Show();
            // The host's online and offline commands for the unit.
            string unit = "Unit " + window.GetType().GetProperty("Address").GetValue(window, null);
            ToolStripMenuItem[] items = {
                m_Host.AddMenuItem("&Units", unit + " Online (Get All)", delegate { GoOnline(window, DN9340Managed.KT_SynchroniseOption.ID_GETALL); }),
                m_Host.AddMenuItem("&Units", unit + " Online (Set All)", delegate { GoOnline(window, DN9340Managed.KT_SynchroniseOption.ID_SETALL); }),
                m_Host.AddMenuItem("&Units", unit + " Offline", delegate { window.GetType().GetMethod("GoOffline").Invoke(window, new object[] { null }); }) };
            window.FormClosed += delegate { foreach (ToolStripMenuItem item in items) item.Owner.Items.Remove(item); };
            return window;
        }

        static void GoOnline(Form Window, DN9340Managed.KT_SynchroniseOption Option)
        {
            Window.GetType().GetMethod("GoOnline").Invoke(Window, new object[] { Option });
        }

        // The STS and the Rapide each get a socket of their own on the address: the STS console
        // on the units' port + 1 and the Rapide's link on port + 2, where the simulated units'
        // program plays them.
        void AssignPorts(string Address)
        {
            foreach (object device in ((Document)m_Host.ActiveDocument).NonUserRemovableDevices)
            {
                IKT_NO_UI noUi = device as IKT_NO_UI;
                if (noUi == null) continue;
                AssignPort(noUi, Address);
            }
        }

        // Gives the device the port named PortName and that port's comms device.
        public void AssignPort(IKT_NO_UI Device, string PortName)
        {
            IKT_DevicePortConfiguration2 portConfig = Device.DevicePortConfiguration;
            portConfig.AssignedPort = PortName;
            portConfig.CommsDevice = PortDevice(PortName, Device);
            Device.DevicePortConfiguration = portConfig;
        }

        void CloseUnits()
        {
            foreach (Form window in (ArrayList)m_Windows.Clone())
                window.Close();
            ((IDisposable)m_AddIn).Dispose();
        }

        void DetectUnits(object sender, EventArgs e)
        {
            string address = Prompt("Detect Units", "IP address:", Setting("Address", "127.0.0.1"));
            if (address == null) return;
            if (!Detect(address))
                MessageBox.Show(m_Host, "No unit detected at \"" + address + "\".", "Detect Units");
        }

        string Prompt(string Title, string Label, string Value)
        {
            using (Form form = new Form())
            {
                Label label = new Label();
                TextBox text = new TextBox();
                Button ok = new Button();
                form.Text = Title;
                form.ClientSize = new Size(260, 80);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                label.SetBounds(8, 12, 80, 20);
                label.Text = Label;
                text.SetBounds(90, 10, 160, 20);
                text.Text = Value;
                text.Name = "m_Address";
                ok.SetBounds(176, 46, 75, 24);
                ok.Text = "Detect";
                ok.DialogResult = DialogResult.OK;
                form.Controls.AddRange(new Control[] { label, text, ok });
                form.AcceptButton = ok;
                return form.ShowDialog(m_Host) == DialogResult.OK ? text.Text : null;
            }
        }
    }
}
