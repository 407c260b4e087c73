/*
 * Tests the auto-solo model and the Rapide link. Channels are built from a solo source and a value
 * index, then checked for their console code, name fields, XML round trip and console-type change.
 * A page reads channels from XML and finds them by console code, and the STS object forwards only
 * packets whose checksum holds. Against loopback unit servers, a long channel name reaches the
 * unit, and going online raises the tab activation for the watched channel.
 */
using System.IO;
using System.Net;
using System.Xml;
using DN9340_UI.AutoSoloPage;
using DN9340_UI.Rapide;
using DN9340Managed;
using DN9340Unit;
using EthernetCommsAddIn;
using KTMidas;
using KTMidas.Comms;
using Xunit;

namespace DN9340.Tests
{
    public class AutoSoloTests
    {
        /// <summary>
        /// Sets the source first. For sources 2 and up it looks up the value text in the string
        /// array stored at that source in ValueList[0], and passes both the index and the text.
        /// Sources 0 and 1 get no value, so ValueIndex is ignored for them.
        /// </summary>
        private static CKT_AutoSoloChannel Channel(short Address, short Chan, int Source, int ValueIndex)
        {
            CKT_AutoSoloChannel channel = new CKT_AutoSoloChannel(Address, Chan);
            channel.UpdateSoloSource(Source);
            if (2 <= Source)
            {
                string[] values = (string[])((object[])CKT_AutoSolo_Common.ValueList[0])[Source];
                channel.UpdateValue(ValueIndex, values[ValueIndex]);
            }
            return channel;
        }

        private static string Xml(System.Action<XmlWriter> write)
        {
            StringWriter text = new StringWriter();
            // The writer is disposed before ToString, so its buffered output is flushed into the
            // StringWriter first. Omitting the declaration keeps the text usable as a fragment, as
            // the page test splices it inside a Channel element.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                write(writer);
            }
            return text.ToString();
        }

        private static XmlReader Reader(string xml)
        {
            XmlReader reader = XmlReader.Create(new StringReader(xml));
            // MoveToContent skips to the root element, so ReadXML starts on the element it reads
            // rather than on the document start.
            reader.MoveToContent();
            return reader;
        }

        [Fact]
        public void ChannelXmlRoundTripRestoresConsoleCode()
        {
            CKT_AutoSoloChannel saved = Channel(3, 2, 2, 4);     // Input 5
            // Source 2 with index 4 gives the value "5" and this code. In every console code in
            // these tests the three bytes add up to 255, here 1 + 5 + 249.
            Assert.Equal(new byte[] { 1, 5, 249 }, saved.ConsoleCode);

            // loaded starts as a fresh channel with only the same address and channel, so the
            // equalities below can come only from the XML.
            CKT_AutoSoloChannel loaded = new CKT_AutoSoloChannel(3, 2);
            Assert.True(loaded.ReadXML(Reader(Xml(w => saved.WriteXML(w)))));

            Assert.Equal(saved.ConsoleCode, loaded.ConsoleCode);
            Assert.Equal(saved.AutoSoloData, loaded.AutoSoloData);
            Assert.Equal("5", loaded.Value);
        }

        [Fact]
        public void PageKeepsChannelsAndFindsThemByConsoleCode()
        {
            // Mode "2" is read back as ID_RAPIDE, and the channel's own XML sits inside the page's
            // Channel element.
            string xml = "<AutoSolo Ver=\"1\" Mode=\"2\"><Channel Addr=\"3\" Chan=\"2\" Console=\"0\">"
                + Xml(w => Channel(3, 2, 2, 4).WriteXML(w)) + "</Channel></AutoSolo>";

            using (CKT_AutoSoloPage page = new CKT_AutoSoloPage())
            {
                Assert.True(page.ReadXML(Reader(xml)));
                Assert.Equal(DN9340Managed.KT_STSModeOption.ID_RAPIDE, page.STSMode);
                // Unit 3 channel B is logical channel 5.
                Assert.Equal(5, page.FindSTSChannel(new byte[] { 1, 5, 249 }));
                // This code also sums to 255 (1 + 6 + 248) but matches no stored channel, so the
                // search gives -1, as it does for 0, 0, 255.
                Assert.Equal(-1, page.FindSTSChannel(new byte[] { 1, 6, 248 }));
                Assert.Equal(-1, page.FindSTSChannel(new byte[] { 0, 0, 255 }));

                using (CKT_AutoSoloPage copy = new CKT_AutoSoloPage())
                {
                    // Writing the page and reading it into a second page checks that the channel
                    // list survives the page's own XML.
                    Assert.True(copy.ReadXML(Reader(Xml(w => page.WriteXML(w)))));
                    Assert.Equal(5, copy.FindSTSChannel(new byte[] { 1, 5, 249 }));
                }
            }
        }

        [Fact]
        public void AutoSoloDataKeepsEachNameInItsField()
        {
            CKT_AutoSoloChannel channel = Channel(3, 2, 2, 4);     // Input 5
            channel.LongName = "Lead Vocal Mic Left";
            channel.ShortName = "VOCALS1";

            // Bytes 1 to 21 hold the 9-character prefix plus the first 12 characters of the long
            // name. Bytes 22 to 25 hold the first 4 of the short name, and bytes 26 and 27 the
            // first two console code bytes; byte 0 is not checked.
            byte[] data = channel.AutoSoloData;

            Assert.Equal("Chan  3B:Lead Vocal M", System.Text.Encoding.ASCII.GetString(data, 1, 21));
            Assert.Equal("VOCA", System.Text.Encoding.ASCII.GetString(data, 22, 4));
            Assert.Equal(new byte[] { 1, 5 }, new[] { data[26], data[27] });
        }

        [Theory]
        [InlineData(new byte[] { 0x10, 0x20, 207 }, true)]
        [InlineData(new byte[] { 200, 100, 211 }, true)]
        [InlineData(new byte[] { 0x10, 0x20, 208 }, false)]
        [InlineData(new byte[] { 0x10, 0x20 }, false)]
        public void StsPacketNeedsItsChecksum(byte[] packet, bool forwarded)
        {
            CKT_HelixSTS sts = new CKT_HelixSTS();
            bool received = false;
            sts.OnSTSDateReceived += delegate (byte[] data) { received = true; };

            // The receive delegate is called directly, so no port is involved. Forwarded packets
            // sum to 255 modulo 256: 16 + 32 + 207 = 255 and 200 + 100 + 211 = 511 pass, while 16
            // + 32 + 208 = 256 fails, and so does the two-byte packet.
            sts.m_DelegateSTSDataReceived(packet);

            Assert.Equal(forwarded, received);
        }

        [Theory]
        [InlineData(1, 0, 4, 1, 250)]      // Master forces value byte 1
        [InlineData(2, 47, 1, 48, 206)]    // Input 48
        [InlineData(4, 7, 3, 8, 244)]      // Group 8
        public void ConsoleCodeFromTables(int source, int valueIndex, byte b0, byte b1, byte b2)
        {
            // Address and channel are 1 in every row. For source 1 the helper never calls
            // UpdateValue, so valueIndex 0 there is unused. Inputs and groups put index + 1 in the
            // second byte: 47 gives 48 and 7 gives 8.
            Assert.Equal(new byte[] { b0, b1, b2 }, Channel(1, 1, source, valueIndex).ConsoleCode);
        }

        [Theory]
        [InlineData(4, "5", true, new byte[] { 1, 5, 249 })]
        [InlineData(39, "?", false, null)]                   // Input 40 is past the generic console's 32
        public void ConsoleChangeKeepsSourceAndValue(int valueIndex, string value, bool valid, byte[] code)
        {
            CKT_AutoSoloChannel channel = Channel(1, 1, 2, valueIndex);

            // Changing the console type keeps the source and checks the value against the new
            // console. Index 4 stays "5" with the same code, while index 39 becomes "?" and the
            // channel turns invalid, so no code is compared.
            channel.ConsoleType = CKT_AUTOSOLOCONSOLETYPES.ID_GENERIC;

            Assert.Equal("Input", channel.SoloSource);
            Assert.Equal(value, channel.Value);
            Assert.Equal(valid, channel.Valid);
            if (null != code)
                Assert.Equal(code, channel.ConsoleCode);
        }
    
        [Fact]
        public void LongChannelNameReachesTheUnitWithTheRapideWatching()
        {
            UnitState state = new UnitState(3, 0, "Unit 3");
            // Port 0 lets the system pick a free port, read back through units.Port. state records
            // what unit 3 receives.
            UnitServer units = new UnitServer(IPAddress.Loopback, 0, new[] { state });
            units.Start();
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(units.Port), 3);
            CKT_Rapide rapide = new CKT_Rapide();
            try
            {
                // The graphic for unit 3 channel 2 is added before the name is set, so the send
                // happens with the Rapide attached.
                rapide.AddGraphic(3, 2, unit.Memory.Channel(2).GraphicEQ);

                unit.Memory.Channel(2).LongName = "Lead Vocal Mic Left";

                // The frame holds the prefix and the first 11 characters of the name.
                Assert.Equal("Chan  3B:Lead Vocal ", System.Text.Encoding.ASCII.GetString(state.Working.Text[1], 1, 20));
            }
            finally
            {
                // Rapide and unit are disposed before the server is stopped.
                rapide.Dispose();
                unit.Dispose();
                units.Stop();
            }
        }

        [Fact]
        public void ResyncActivatesTheLowestChannelZeroBased()
        {
            UnitServer units = new UnitServer(IPAddress.Loopback, 0, new[] { new UnitState(3, 0, "Unit 3") });
            // The Rapide's port points at a RapideRemote on loopback that is given the unit
            // server. The CDN9340 itself is only initialised and addressed, not connected to a
            // socket.
            RapideRemote remote = new RapideRemote(IPAddress.Loopback, 0, units);
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            unit.Address = 3;
            CKT_Rapide rapide = new CKT_Rapide();
            try
            {
                rapide.AddGraphic(3, 2, unit.Memory.Channel(2).GraphicEQ);
                rapide.DevicePortConfiguration = TestUnits.Port(TestUnits.Socket(remote.Port));
                // channel starts at -1, so the assertions fail if OnActivateTab is never raised.
                short address = 0, channel = -1;
                rapide.OnActivateTab += delegate (short a, short c) { address = a; channel = c; };

                // The event has been raised by the time the setter returns. With only unit 3
                // channel 2 added, the lowest channel is 2, reported 0-based as 1.
                rapide.Online = eDeviceStatus.Online;

                Assert.Equal(eDeviceStatus.Online, rapide.Online);
                Assert.Equal(3, address);
                Assert.Equal(1, channel);       // channel B, 0-based, as FastNav reads it
            }
            finally
            {
                rapide.Dispose();
                unit.Dispose();
            }
        }
    }
}
