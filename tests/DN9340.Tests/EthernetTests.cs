/*
 * Exercises the Ethernet comms add-in the way the host uses it. The add-in is connected to a host
 * comms manager, which hands back the registered "Ethernet Port" device type, and tests reach that
 * type's dialog parts by control name. Settings round-trip through XmlWriter and XmlReader. The
 * socket tests use a loopback TcpListener on a free port, so a real TCP peer accepts, echoes and
 * replies. Message boxes raised by the port box are closed by a WinForms timer that records their
 * caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EthernetCommsAddIn;
using KTMidas;
using Xunit;

namespace DN9340.Tests
{
    public class EthernetTests
    {
        // The "Ethernet Port" type as the host gets it: the add-in registers it with the host's comms manager.
        private static CKT_EthernetDeviceType Registered(Host.CommsManager comms)
        {
            // theCommsManager must be set before Connect, since Connect registers the device type
            // with that manager; the manager is then where the instance is fetched from.
            CKT_EthernetCommsAddIn addIn = new CKT_EthernetCommsAddIn();
            addIn.theCommsManager = comms;
            addIn.Connect();
            return (CKT_EthernetDeviceType)comms.FindDeviceType("Ethernet Port");
        }

        private static T Part<T>(Control control, string name) where T : Control
        {
            // Finds a child control by its Name; an unknown name gives null from Controls.
            return (T)control.Controls[name];
        }

        [Fact]
        public void AddInRegistersEthernetPortWithTheHostAndRemovesIt()
        {
            using (Host.MainForm host = new Host.MainForm())
            {
                int before = host.Comms.DeviceTypes.Count;
                CKT_EthernetCommsAddIn addIn = new CKT_EthernetCommsAddIn();
                // LoadAddIn alone appends the entry, so the new type sits at index before.
                host.LoadAddIn(addIn);
                Assert.Equal(before + 1, host.Comms.DeviceTypes.Count);
                Assert.Equal("Ethernet Port", ((IKT_CommsDeviceType2)host.Comms.DeviceTypes[before]).CommsDeviceTypeName);
                // A second Connect after loading leaves the count unchanged, and Disconnect takes
                // the entry back out.
                addIn.Connect();
                Assert.Equal(before + 1, host.Comms.DeviceTypes.Count);
                addIn.Disconnect();
                Assert.Equal(before, host.Comms.DeviceTypes.Count);
            }
        }

        [Theory]
        [InlineData("", "Text Box Leave", 10001)]
        [InlineData("7a", "Port Number Changed", 10001)]
        [InlineData("5000", null, 5000)]
        public void PortBoxRefusesBlankAndNonNumericText(string text, string caption, long port)
        {
            Host.CommsManager comms = new Host.CommsManager();
            CKT_EthernetDeviceType type = Registered(comms);
            using (Host.CommsDialog dialog = new Host.CommsDialog(comms))
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer())
            {
                dialog.Show();
                string shown = null;
                // Closes the message box, noting its caption.
                closer.Interval = 100;
                closer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Modal) { shown = f.Text; f.Close(); break; }
                };
                closer.Start();
                TextBox box = Part<TextBox>(type, "txtPortNumber");
                box.Text = text;
                // For "" and "7a" a box with the listed caption is expected and the port stays at
                // 10001; "5000" shows no box and becomes the port.
                typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
                Assert.Equal(caption, shown);
                Assert.Equal(port, type.PortNumber);
                dialog.Close();
            }
        }

        [Fact]
        public void SummaryLineShowsTheAddressPickedFromTheHostListPortAndEcho()
        {
            Host.CommsManager comms = new Host.CommsManager();
            CKT_EthernetDeviceType type = Registered(comms);
            using (Host.CommsDialog dialog = new Host.CommsDialog(comms))
            {
                dialog.Show();
                // Before anything is chosen, the summary reads "Not Assigned Off".
                Assert.Equal("Not Assigned Off", type.CommsSettings);
                ComboBox list = Part<ComboBox>(type, "m_cbEthernetPorts");
                list.SelectedItem = "127.0.0.1";
                Part<TextBox>(type, "txtPortNumber").Text = "5000";
                Part<RadioButton>(type, "rbEchoOn").Checked = true;
                // The summary follows the list, the port text and the echo buttons without Leave
                // being raised, and the chosen address also becomes the four bytes of Address.
                Assert.Equal("Add: 127.0.0.1. Port: 5000 On", type.CommsSettings);
                Assert.Equal(new byte[] { 127, 0, 0, 1 }, type.Address);
                dialog.Close();
            }
        }

        // An address stored in the settings that is part of a listed one (27.0.0.1 in 127.0.0.1)
        // is not taken for it when the dialog opens.
        [Fact]
        public void StoredAddressInsideAListedOneIsKeptAndShownMissing()
        {
            Host.CommsManager comms = new Host.CommsManager();
            CKT_EthernetDeviceType type = Registered(comms);
            // The address is stored before the dialog opens, so it is the value the dialog matches
            // against the listed addresses.
            type.Address = new byte[] { 27, 0, 0, 1 };
            using (Host.CommsDialog dialog = new Host.CommsDialog(comms))
            {
                dialog.Show();
                Assert.Equal(new byte[] { 27, 0, 0, 1 }, type.Address);
                Assert.Equal("Resource Missing (27.0.0.1) Off", type.CommsSettings);
                dialog.Close();
            }
        }

        /// <summary>
        /// Runs a writer delegate into an in-memory string. Disposing the writer at the end of the
        /// using block flushes it before the text is read.
        /// </summary>
        private static string Xml(Func<XmlWriter, bool> write)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
                Assert.True(write(writer));
            return text.ToString();
        }

        [Fact]
        public void SettingsSavedAsXmlReadBackWithAddressBytesAbove127()
        {
            // Bytes 200 and 255 are above 127, so they would change if read back as signed values;
            // the test expects them back unchanged.
            byte[] address = { 127, 200, 1, 255 };
            CKT_EthernetDeviceType saved = Registered(new Host.CommsManager());
            saved.Address = address;
            saved.PortNumber = 5000;
            saved.Echo = true;

            // The host reads a device type from its CommsDeviceCLSID attribute on.
            XmlReader reader = XmlReader.Create(new StringReader(Xml(saved.WriteXML)));
            reader.MoveToContent();
            // ReadXML is handed a reader that sits on the CommsDeviceCLSID attribute, as the host
            // leaves it.
            reader.MoveToAttribute("CommsDeviceCLSID");
            CKT_EthernetDeviceType read = Registered(new Host.CommsManager());
            Assert.True(read.ReadXML(reader));
            Assert.Equal(address, read.Address);
            // The fresh manager's list does not hold this address, so it reads as missing, while
            // echo still reads On.
            Assert.Equal("Resource Missing (127.200.1.255) On", read.CommsSettings);

            // The port settings object writes its own XML, which a new settings instance reads
            // back with the address as text.
            reader = XmlReader.Create(new StringReader(Xml(((CKT_EthernetDevicePortSettings)saved.PortConfigurationSettings).WriteXML)));
            reader.MoveToContent();
            CKT_EthernetDevicePortSettings settings = new CKT_EthernetDevicePortSettings();
            Assert.True(settings.ReadXML(reader));
            Assert.Equal("127.200.1.255", settings.Addr);
            Assert.Equal(5000, settings.PortNumber);
            Assert.True(settings.Echo);
        }

        /// <summary>
        /// Builds a loopback socket whose OnConnect signals the given event. The refused-connect
        /// test waits on it after a refused attempt too, so OnConnect fires on the attempt, not
        /// only on success.
        /// </summary>
        private static CKT_Socket Socket(int port, AutoResetEvent connected)
        {
            CKT_Socket socket = new CKT_Socket();
            socket.Address = new byte[] { 127, 0, 0, 1 };
            socket.Port = port;
            socket.OnConnect += () => connected.Set();
            return socket;
        }

        // The protocol talks through a clone of the host's socket; with echo on, the unit echoes each message before its reply.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SocketCloneOpensSendsAndReceivesWithItsEchoSetting(bool echo)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            CKT_EthernetDevicePortSettings settings = new CKT_EthernetDevicePortSettings();
            settings.Address = new byte[] { 127, 0, 0, 1 };
            settings.PortNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            settings.Echo = echo;
            CKT_Socket socket = new CKT_Socket();
            socket.Initialise(settings);
            // The test talks through the clone, not the initialised socket, so the clone must
            // carry the address, port and echo given to Initialise.
            IKT_ManagedCommsDevice link = ((IKT_ManagedCommsDevice)socket).Clone();
            AutoResetEvent connected = new AutoResetEvent(false);
            ((CKT_Socket)link).OnConnect += () => connected.Set();

            Assert.True(link.Open());
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                // AcceptTcpClient returns once the TCP connect is done, but OnConnect may come
                // later, hence the wait.
                Assert.True(connected.WaitOne(3000));
                Assert.Equal(enPortStatus.PORT_OPEN, link.Status);
                byte[] message = { 1, 2, 3, 4 };
                // Plays the unit. It reads exactly the four sent bytes, looping because Read may
                // return fewer. It echoes them when echo is on, then sends a three-byte reply.
                Thread unit = new Thread(() =>
                {
                    NetworkStream stream = peer.GetStream();
                    byte[] got = new byte[4];
                    for (int n = 0; n < 4; ) n += stream.Read(got, n, 4 - n);
                    if (echo) stream.Write(got, 0, 4);
                    stream.Write(new byte[] { 9, 8, 7 }, 0, 3);
                });
                unit.Start();
                Assert.True(link.SendMsg(message, 3));
                unit.Join(3000);
                byte[] reply = new byte[16];
                // With echo on, the link must pass over the four echoed bytes, so in both cases
                // the buffer starts with 9, 8, 7.
                Assert.True(link.ReceiveMsg(ref reply, 1000));
                Assert.Equal(new byte[] { 9, 8, 7 }, reply.Take(3));
            }
            link.Close();
            Assert.Equal(enPortStatus.PORT_CLOSED, link.Status);
            listener.Stop();
        }

        [Fact]
        public void RefusedConnectIsReportedAndTheNextOpenConnects()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port with nobody listening, so the first Open is
            // refused.
            listener.Stop();
            AutoResetEvent attempt = new AutoResetEvent(false);
            CKT_Socket socket = Socket(port, attempt);
            // Errors is a shared log; only entries added after this count are searched.
            int logged = CKT_ErrorObject.Errors.Count;

            socket.Open();
            Assert.True(attempt.WaitOne(3000));
            Assert.Equal(enPortStatus.PORT_CLOSED, socket.Status);
            Assert.Contains(CKT_ErrorObject.Errors.Cast<string>().Skip(logged), e => e.Contains("connection has been refused. 127.0.0.1"));

            // Listening again on the same port lets the same socket object connect on its next
            // Open.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            socket.Open();
            Assert.True(attempt.WaitOne(3000));
            Assert.Equal(enPortStatus.PORT_OPEN, socket.Status);
            socket.Close();
            listener.Stop();
        }
    }
}
