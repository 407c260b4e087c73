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
    // Jobs 3 and 6: the link to a unit whose server went away and came back.
    public class ReconnectTests
    {
        private static CDN9340 Connect(CKT_Socket socket, short address)
        {
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            unit.Address = address;
            IKT_DevicePortConfiguration2 config = new CKT_DevicePortConfiguration2();
            config.CommsDevice = socket;
            unit.DevicePortConfiguration = config;
            unit.Online = eDeviceStatus.Online;
            Assert.Equal(eDeviceStatus.Online, unit.Online);
            return unit;
        }

        private static CKT_Socket Socket(int port)
        {
            CKT_Socket socket = new CKT_Socket();
            socket.Address = new byte[] { 127, 0, 0, 1 };
            socket.Port = port;
            return socket;
        }

        [Fact]
        public void StoppedUnitComesBackOnlineWhenItAnswersAgain()
        {
            UnitServer server = new UnitServer(IPAddress.Loopback, 0, new[] { new UnitState(1, 0, "Rack") });
            server.Start();
            int port = server.Port;
            CDN9340 unit = Connect(Socket(port), 1);
            try
            {
                AutoResetEvent unavailable = new AutoResetEvent(false), online = new AutoResetEvent(false);
                unit.OnOnlineChanged += status => (status == eDeviceStatus.Online ? online : unavailable).Set();
                unit.Metering = true;
                server.Stop();
                Assert.True(unavailable.WaitOne(5000));

                server = new UnitServer(IPAddress.Loopback, port, new[] { new UnitState(1, 0, "Rack") });
                server.Start();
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
            CKT_Socket socket = Socket(server.Port);
            CDN9340 one = Connect(socket, 1), two = Connect(socket, 2);
            try
            {
                one.Dispose();
                Assert.True(two.Memory.GetAllValues());
            }
            finally { two.Dispose(); server.Stop(); }
        }
    }
}
