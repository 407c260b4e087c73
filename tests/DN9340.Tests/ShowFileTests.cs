/*
 * Round-trips a host show file through save and open, checking that units, port assignments,
 * auto-solo channels and unit settings come back. It also checks two properties of the memory's
 * stream persistence. The helpers find host devices by type, the unit windows, and the auto-solo
 * page reached through the STS device's form. HostWithTwoUnits builds a fresh host with two units,
 * and Close tears it down and deletes the temp file. The memory tests use a unit initialised
 * without any host.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DN9340_UI;
using DN9340_UI.AutoSoloPage;
using DN9340_UI.Rapide;
using DN9340Managed;
using KTMidas;
using Xunit;

namespace DN9340.Tests
{
    /// <summary>
    /// The host's show file: units through IPersistStream, the STS, the Rapide, the auto-solo page
    /// and the comms settings through IKT_XMLPersist.
    /// </summary>
    public class ShowFileTests
    {
        private static T Device<T>(Host.MainForm host) where T : class
        {
            // Returns the first non-removable device of the active document that is a T, or null
            // when there is none.
            foreach (object device in ((Host.Document)host.ActiveDocument).NonUserRemovableDevices)
                if (device is T) return (T)device;
            return null;
        }

        private static DN9340Parent Window(Host.MainForm host, int i)
        {
            return (DN9340Parent)host.Units.Windows[i];
        }

        private static CKT_AutoSoloPage AutoSolo(Host.MainForm host)
        {
            // The auto-solo page is reached through the form that holds the STS device.
            return ((DN9340FastNav)Device<CKT_HelixSTS>(host).FindForm()).AutoSolo;
        }

        // A host of its own: the navigation form, a singleton that other tests keep referenced,
        // is made again for it, so that its document gets the STS and the Rapide.
        private static Host.MainForm HostWithTwoUnits()
        {
            // Reads the private static instance field by reflection and disposes any existing form
            // before the host is built.
            DN9340FastNav old = (DN9340FastNav)typeof(DN9340FastNav).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (old != null) old.Dispose();
            Host.MainForm host = new Host.MainForm();
            IKT_DeviceType type = (IKT_DeviceType)((Host.DeviceList)host.GlobalDeviceList).DeviceTypes[0];
            // Two units are opened on the loopback address; the test later reads address 2 from
            // the second window.
            host.Units.OpenUnit(type, "127.0.0.1");
            host.Units.OpenUnit(type, "127.0.0.1");
            // Processes pending window messages so the unit windows are set up before use.
            Application.DoEvents();
            return host;
        }

        private static void Close(Host.MainForm host, string path)
        {
            // Iterates a copy of the window list, since closing windows can change the list during
            // the loop.
            foreach (Form window in (System.Collections.ArrayList)host.Units.Windows.Clone())
                window.Close();
            host.Dispose();
            File.Delete(path);
        }

        [Fact]
        public void ShowFileBringsBackUnitsDevicesAutoSoloAndSettings()
        {
            string path = Path.GetTempFileName();
            Host.MainForm host = HostWithTwoUnits();
            try
            {
                CDN9340 unit = Window(host, 1).Unit;
                unit.UnitName = "Stage Right";
                unit.Memory.Channel(1).Gain = -4.5f;
                unit.Memory.Channel(2).GraphicEQ.set_Level(3, 6.0f);
                unit.Memory.Channel(1).LongName = "Bass";
                unit.FunctionLocks = 4;
                // STS and Rapide get opposite assignments before save and the reverse before open,
                // so the asserts show which state the file restored.
                host.Units.AssignPort(Device<CKT_HelixSTS>(host), "Not Assigned");
                host.Units.AssignPort(Device<CKT_Rapide>(host), "127.0.0.1");
                // The channel's XML is wrapped in AutoSolo and Channel elements and fed to the
                // page, as an opened file would give it.
                CKT_AutoSoloChannel channel = new CKT_AutoSoloChannel(2, 2);
                channel.UpdateSoloSource(2);
                channel.UpdateValue(4, "5");
                StringWriter xml = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    channel.WriteXML(writer);
                XmlReader reader = XmlReader.Create(new StringReader("<AutoSolo Ver=\"1\" Mode=\"2\"><Channel Addr=\"2\" Chan=\"2\" Console=\"0\">" + xml + "</Channel></AutoSolo>"));
                reader.MoveToContent();
                Assert.True(AutoSolo(host).ReadXML(reader));
                // Save and open both report success as a bool.
                Assert.True(Host.ShowFile.Save(path, host));

                // Changed after saving, so reading "Stage Right" back proves the file was used.
                unit.UnitName = "Changed";
                host.Units.AssignPort(Device<CKT_HelixSTS>(host), "127.0.0.1");
                host.Units.AssignPort(Device<CKT_Rapide>(host), "Not Assigned");
                Assert.True(Host.ShowFile.Open(path, host));
                Application.DoEvents();

                Assert.Equal(2, host.Units.Windows.Count);
                CDN9340 loaded = Window(host, 1).Unit;
                // Opening replaces the unit windows, so the loaded unit is a new object.
                Assert.NotSame(unit, loaded);
                Assert.Equal("Stage Right", loaded.UnitName);
                Assert.Equal(2, loaded.Address);
                Assert.Equal(-4.5f, loaded.Memory.Channel(1).Gain);
                Assert.Equal(6.0f, loaded.Memory.Channel(2).GraphicEQ.get_Level(3));
                Assert.Equal("Bass", loaded.Memory.Channel(1).LongName);
                Assert.Equal(4, loaded.FunctionLocks);
                // The loaded unit gets a comms device, while the STS, left unassigned, gets none.
                Assert.NotNull(loaded.DevicePortConfiguration.CommsDevice);
                Assert.Equal("Not Assigned", Device<CKT_HelixSTS>(host).PortName);
                Assert.Null(Device<CKT_HelixSTS>(host).DevicePortConfiguration.CommsDevice);
                Assert.Equal("127.0.0.1", Device<CKT_Rapide>(host).PortName);
                Assert.NotNull(Device<CKT_Rapide>(host).DevicePortConfiguration.CommsDevice);
                // Unit 2 channel B is logical channel 3.
                Assert.Equal(3, AutoSolo(host).FindSTSChannel(new byte[] { 1, 5, 249 }));
            }
            finally { Close(host, path); }
        }

        // A memory block of a version that the memory does not read (below 2, or other than 1 in
        // the old format) is skipped, and the memory keeps its values.
        [Fact]
        public void MemoryOfAnUnreadVersionIsSkipped()
        {
            // A unit initialised with no host or connection.
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            try
            {
                unit.Memory.Channel(1).Gain = -2.5f;
                CKT_UCOMISTREAMImpl stream = new CKT_UCOMISTREAMImpl();
                // Five zero bytes, whose version is one the memory skips.
                stream.Write(new byte[] { 0, 0, 0, 0, 0 }, 5, IntPtr.Zero);
                // Rewind before each load, since the write left the position at the end.
                stream.MS_Seek(0, SeekOrigin.Begin);
                ((IPersistStream)unit.Memory).Load(stream);
                stream.MS_Seek(0, SeekOrigin.Begin);
                unit.Memory.LoadCOMVersion(stream);
                // Neither load path changed the gain set beforehand.
                Assert.Equal(-2.5f, unit.Memory.Channel(1).Gain);
            }
            finally { unit.Dispose(); }
        }

        // The channel block holds ChannelData at its 60-byte size on disk whatever the platform:
        // 1 + 60 + 21 + 4 + 4 filters (21) + 12 parametrics (17) + 2 dynamics (41) + graphic (213).
        [Fact]
        public void ChannelBlockHasTheSameSizeOnEveryPlatform()
        {
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            try
            {
                CKT_UCOMISTREAMImpl stream = new CKT_UCOMISTREAMImpl();
                ((IPersistStream)unit.Memory.Channel(1)).Save(stream, 1);
                // Seeking to the end returns the stream length; the terms in the comment above sum
                // to 669: 1 + 60 + 21 + 4 + 84 + 204 + 82 + 213.
                Assert.Equal(669, stream.MS_Seek(0, SeekOrigin.End));
            }
            finally { unit.Dispose(); }
        }
    }
}
