/*
 * Drives the CDN9340 device model against the simulated unit server over a loopback socket. Tests
 * check what lands in the server's UnitState and what the model reads back. Values joins a fixed
 * set of fields into one string, so two models are compared in a single assertion. Each test that
 * starts a server disposes the unit and stops the server in finally. Other tests use models with
 * no link to check persistence, preset counts and reply lengths.
 */
using System;
using System.Net;
using System.Threading;
using DN9340Managed;
using DN9340Unit;
using EthernetCommsAddIn;
using KTMidas;
using KTMidas.Comms;
using Xunit;

namespace DN9340.Tests
{
    // The device model (006) against the simulated unit, as the host drives it.
    public class ModelTests
    {
        private static string Values(CDN9340 unit)
        {
            // Covers names, channel 1's gain, delay and parametric band 2, and channel 2's graphic
            // and marker data, so the edit test fails on any of them.
            CDN9340Channel a = unit.Memory.Channel(1), b = unit.Memory.Channel(2);
            CDN9340ParametricEQ band = a.get_ParametricEQ(2);
            string name = null;
            // Filled by GetData for channel 2, whose sixth marker frequency goes into the string.
            ChannelData data = new ChannelData(8);
            b.GetData(ref name, ref data);
            return string.Join("|", unit.UnitName, unit.Memory.MemoryName, a.LongName, a.ShortName, b.LongName,
                a.Gain, a.Delay, band.Frequency.ToString("F0"), band.Level, band.Q.ToString("F1"), band.Out,
                b.GraphicEQ.get_Level(5), b.GraphicEQ.get_Active(7), data.m_MarkerFrequency[5]);
        }

        private static UnitServer Start(UnitState state, int port = 0)
        {
            UnitServer server = new UnitServer(IPAddress.Loopback, port, new[] { state });
            server.Start();
            return server;
        }

        [Fact]
        public void GoingOnlineAndGetAllReadsTheUnit()
        {
            UnitState state = new UnitState(4, 0, "Stage Left");
            state.Working.Name = "Matinee";
            // Gain is a 16-bit word, high byte first: 0x016D is 365, which is 401 - 36, the same
            // rule that puts -6.5 dB at 401 - 65 below.
            state.Working.Channel[0][0] = 0x01; state.Working.Channel[0][1] = 0x6D;   // -3.6 dB
            UnitServer server = Start(state);
            // The address 4 given here matches the unit address in the state.
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 4);
            try
            {
                Assert.True(unit.Memory.GetAllValues());
                Assert.Equal("Stage Left", unit.UnitName);
                Assert.Equal("Matinee", unit.Memory.MemoryName);
                // Compared to 3 decimal places, since the float derived from the word may not be
                // exact.
                Assert.Equal(-3.6f, unit.Memory.Channel(1).Gain, 3);
                Assert.Equal("default", unit.Memory.Channel(2).LongName);
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        [Fact]
        public void EditsAndSetAllReachTheUnitAndReadBackElsewhere()
        {
            UnitState state = new UnitState(1, 0, "Rack");
            UnitServer server = Start(state);
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            CDN9340 other = null;
            try
            {
                CDN9340Channel a = unit.Memory.Channel(1), b = unit.Memory.Channel(2);
                a.Gain = -6.5f;
                a.Delay = 2.5f;
                CDN9340ParametricEQ band = a.get_ParametricEQ(2);
                band.Frequency = CKT_Frequency.ConvertValueToFrequency(77); band.Level = 4.5f; band.Q = 2.0f; band.Out = true;
                b.GraphicEQ.set_Level(5, -3.5f);
                a.LongName = "Vocals";
                a.ShortName = "VOX";
                // The online edits reach the server only after a delay, so the sleep lets them
                // arrive before its bytes are read.
                Thread.Sleep(300);
                Assert.Equal(401 - 65, (state.Working.Channel[0][0] << 8) | state.Working.Channel[0][1]);
                // Band n of a channel's graphic sits at byte 33 + n - 1 and is stored as (dB + 12)
                // * 10, so band 5 at -3.5 dB is byte 37 holding 85.
                Assert.Equal(85, state.Working.Channel[1][33 + 4]);      // (-3.5 + 12) * 10

                // Offline edits reach the unit only through Set All.
                unit.Online = eDeviceStatus.Offline;
                b.GraphicEQ.set_Active(7, false);
                b.put_MarkerFrequency(6, 42);
                b.LongName = "Drums";
                unit.UnitName = "FOH Rack";
                unit.Memory.MemoryName = "Show One";
                unit.Online = eDeviceStatus.Online;
                // The names and channel edits made offline reach the unit through this call, which
                // must return true.
                Assert.True(unit.Memory.SetAllValues());
                Assert.Equal("FOH Rack", state.Name);

                // A second model on the same server reads back the unit, so matching Values shows
                // that both the online edits and Set All landed.
                other = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
                Assert.True(other.Memory.GetAllValues());
                Assert.Equal(Values(unit), Values(other));
            }
            finally { if (other != null) other.Dispose(); unit.Dispose(); server.Stop(); }
        }

        [Fact]
        public void StoreAndRecallUserMemory()
        {
            UnitServer server = Start(new UnitState(1, 0, "Rack"));
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                unit.Memory.Channel(1).Gain = -2.0f;
                // Slot 3 holds -2 dB; the model then moves to 5 dB, and recalling slot 3 and
                // reading all back must bring -2 dB again.
                Assert.True(unit.Memory.WriteToMemory(DN9340_MemoryType.User, 3));
                unit.Memory.Channel(1).Gain = 5.0f;
                Assert.True(unit.Memory.ReadFromMemory(DN9340_MemoryType.User, 3));
                Assert.True(unit.Memory.GetAllValues());
                Assert.Equal(-2.0f, unit.Memory.Channel(1).Gain, 3);
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        [Fact]
        public void MetersArriveAndAStoppedUnitGoesUnavailable()
        {
            UnitState state = new UnitState(1, 0, "Rack");
            UnitServer server = Start(state);
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                byte[] packet = null;
                AutoResetEvent metered = new AutoResetEvent(false), unavailable = new AutoResetEvent(false);
                // The events come in from another thread, so their results pass through
                // AutoResetEvents.
                unit.OnMeterPacketReceived += (address, data) => { packet = data; metered.Set(); };
                unit.OnOnlineChanged += status => { if (status == eDeviceStatus.Unavailable) unavailable.Set(); };
                unit.Memory.Channel(1).Mute = true;
                unit.Metering = true;
                // Gives the mute and the metering request time to reach the server.
                Thread.Sleep(300);
                Assert.True(metered.WaitOne(2000));
                // 13 bytes of meter data, matching the 25-byte GetMeters reply less its 12-byte
                // frame.
                Assert.Equal(13, packet.Length);
                Assert.Equal(0xB0, packet[2]);          // channel A muted: output at the floor
                Assert.NotEqual(0xB0, packet[8]);       // channel B passes its input

                // Once the server stops, the unit must report Unavailable within 5 s.
                server.Stop();
                Assert.True(unavailable.WaitOne(5000));
                Assert.Equal(eDeviceStatus.Unavailable, unit.Online);
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        // A display set to the value it has leaves the channel free for other threads.
        [Fact]
        public void UnchangedDynamicDisplayFreesTheChannel()
        {
            UnitState state = new UnitState(1, 0, "Rack");
            UnitServer server = Start(state);
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                CDN9340Channel a = unit.Memory.Channel(1);
                // Assigning the current value must not keep the channel held; if it did, the Gain
                // set on the other thread would block and Join would time out.
                a.DynamicDisplay = a.DynamicDisplay;
                Thread other = new Thread(() => a.Gain = -1.0f);
                // A background thread, so one left blocked does not keep the process alive.
                other.IsBackground = true;
                other.Start();
                Assert.True(other.Join(2000));
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        // Set All fails when a step is not acknowledged in time, though the later steps are; the
        // unit name goes out cut to the 20 characters the unit holds.
        [Fact]
        public void SetAllReportsAStepTheUnitDidNotAcknowledge()
        {
            UnitState state = new UnitState(1, 0, "Rack");
            UnitServer server = Start(state);
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                // The unit answers nothing for 2 s: the link's 1 s wait runs out, the protocol's
                // retries do not, and the channels, names and unit name are acknowledged after.
                ManualResetEvent held = new ManualResetEvent(false);
                // Holding the lock on the state for 2 s is expected to stall the server's replies,
                // and held makes sure the lock is taken before Set All starts.
                Thread busy = new Thread(() => { lock (state) { held.Set(); Thread.Sleep(2000); } });
                busy.Start();
                held.WaitOne();
                Assert.False(unit.Memory.SetAllValues());
                // The unit-name step still lands, so the name changes even though Set All returned
                // false.
                Assert.Equal("Lornelix Ixtenex DN9", state.Name);
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        // The Rapide's link set to no port lets go of it, and a message it cannot send fails.
        [Fact]
        public void RapideLinkWithoutAPortSendsNothingAndSaysSo()
        {
            CKT_RapideMessagingObject rapide = new CKT_RapideMessagingObject(eDeviceType.DEVICE_DN9340, 33);
            try
            {
                rapide.CommsDevice = TestUnits.Socket(10003);
                // Assigning null after a socket must leave the link with no device, which the next
                // line reads back.
                rapide.CommsDevice = null;
                Assert.Null(rapide.CommsDevice);
                // With no device, both sends return false, whichever address and message they
                // carry.
                Assert.False(rapide.SendMessage(1, DN9340Message.RapideGEQRequest, 0, -1, new byte[] { 0 }, false, true));
                Assert.False(rapide.SendMessage(33, DN9340Message.RapideGetUnitAddress, 0, -1, false, false));
            }
            finally { rapide.Dispose(); }
        }

        [Fact]
        public void SavedUnitLoadsIntoANewUnit()
        {
            // Neither model is linked; both are initialised before use.
            CDN9340 unit = new CDN9340(), loaded = new CDN9340();
            unit.Initialise(); loaded.Initialise();
            try
            {
                unit.UnitName = "Saved";
                unit.Address = 7;
                unit.Memory.Channel(1).Gain = -4.5f;
                unit.Memory.Channel(2).GraphicEQ.set_Level(3, 6.0f);
                unit.Memory.Channel(1).LongName = "Bass";
                CKT_UCOMISTREAMImpl stream = new CKT_UCOMISTREAMImpl();
                ((IPersistStream)unit).Save(stream, 1);
                // Save leaves the position at the end of the stream, so it is rewound before Load
                // reads it.
                stream.MS_Seek(0, System.IO.SeekOrigin.Begin);
                ((IPersistStream)loaded).Load(stream);
                // Address is checked on its own, because Values does not include it.
                Assert.Equal(7, loaded.Address);
                Assert.Equal(Values(unit), Values(loaded));
            }
            finally { unit.Dispose(); loaded.Dispose(); }
        }

        [Theory]
        [InlineData(0x00, 0x2A, 42)]
        [InlineData(0x01, 0x02, 258)]
        public void PresetCountKeepsItsHighByte(byte high, byte low, short count)
        {
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            try
            {
                // The count is high byte first: 0x01 and 0x02 make 258, which is only reached if
                // the high byte is kept.
                unit.Memory.UpdateNumberOfPresets(DN9340Message.MsgNumPresets, new byte[] { high, low });
                Assert.Equal(count, unit.Memory.NumberOfPresets);
            }
            finally { unit.Dispose(); }
        }

        private sealed class Lengths : COBRINOMessagingObject
        {
            /// <summary>
            /// GetMessageRecievedLength is protected; this subclass exposes it.
            /// </summary>
            public short Of(DN9340Message code) { return GetMessageRecievedLength(code); }
        }

        // The reply each request expects: 12 bytes of frame and the data.
        [Theory]
        [InlineData(DN9340Message.GetMeters, 25)]
        [InlineData(DN9340Message.GetChannelLink, 13)]
        [InlineData(DN9340Message.GetChannelText, 38)]
        [InlineData(DN9340Message.GetChannel, 222)]
        [InlineData(DN9340Message.GetUnitName, 32)]
        [InlineData(DN9340Message.MsgNumPresets, 20)]
        [InlineData(DN9340Message.SetChannelGain, 12)]
        public void ReplyLengths(DN9340Message code, short length)
        {
            // Errors is a shared log. Only entries added during this lookup are checked, so a code
            // the table does not know fails here even when a length comes back.
            int fatal = CKT_ErrorObject.Errors.Count;
            Assert.Equal(length, new Lengths().Of(code));
            Assert.DoesNotContain(CKT_ErrorObject.Errors.GetRange(fatal, CKT_ErrorObject.Errors.Count - fatal).ToArray(),
                e => ((string)e).Contains("unknown Function Code"));
        }
    }
}
