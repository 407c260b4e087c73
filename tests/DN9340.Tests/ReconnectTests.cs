/*
 * Checks the link to a simulated unit over loopback when its server stops and restarts on the same
 * port, and when two units share one socket and one of them is disposed.
 */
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
    // The link to a unit whose server went away and came back.
    public class ReconnectTests
    {
        [Fact]
        public void StoppedUnitComesBackOnlineWhenItAnswersAgain()
        {
            UnitServer server = new UnitServer(IPAddress.Loopback, 0, new[] { new UnitState(1, 0, "Rack") });
            server.Start();
            // Kept so the new server can listen on the port the unit is connected to.
            int port = server.Port;
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(port), 1);
            try
            {
                AutoResetEvent unavailable = new AutoResetEvent(false), online = new AutoResetEvent(false);
                // Subscribed before metering starts and before the stop, so no status change is
                // missed.
                unit.OnOnlineChanged += status => (status == eDeviceStatus.Online ? online : unavailable).Set();
                unit.Metering = true;
                server.Stop();
                Assert.True(unavailable.WaitOne(5000));

                // A fresh server with the same unit, on the same port.
                server = new UnitServer(IPAddress.Loopback, port, new[] { new UnitState(1, 0, "Rack") });
                server.Start();
                // Allows up to 10 s for the unit to be seen again.
                Assert.True(online.WaitOne(10000));
                Assert.Equal(eDeviceStatus.Online, unit.Online);
            }
            finally { unit.Dispose(); server.Stop(); }
        }

        // Units on one port share its socket and protocol (as the host gives them): closing one
        // leaves the other's link working.
        [Fact]
        public void DisposingOneUnitKeepsTheSharedLinkOfAnother()
        {
            UnitServer server = new UnitServer(IPAddress.Loopback, 0, new[] { new UnitState(1, 0, "One"), new UnitState(2, 0, "Two") });
            server.Start();
            CKT_Socket socket = TestUnits.Socket(server.Port);
            // Both units are built on the same socket object.
            CDN9340 one = TestUnits.Connect(socket, 1), two = TestUnits.Connect(socket, 2);
            try
            {
                one.Dispose();
                // Unit two still reads its whole memory after unit one is gone.
                Assert.True(two.Memory.GetAllValues());
            }
            finally { two.Dispose(); server.Stop(); }
        }
    }
}
