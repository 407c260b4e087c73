using DN9340Managed;
using EthernetCommsAddIn;
using KTMidas;
using KTMidas.Comms;
using Xunit;

namespace DN9340.Tests
{
    // The link to the simulated units, as the host gives it to a unit.
    internal static class TestUnits
    {
        public static CKT_Socket Socket(int port)
        {
            CKT_Socket socket = new CKT_Socket();
            socket.Address = new byte[] { 127, 0, 0, 1 };
            socket.Port = port;
            return socket;
        }

        public static IKT_DevicePortConfiguration2 Port(IKT_ManagedCommsDevice device)
        {
            IKT_DevicePortConfiguration2 config = new CKT_DevicePortConfiguration2();
            config.CommsDevice = device;
            return config;
        }

        // A unit at the address put online over the socket.
        public static CDN9340 Connect(CKT_Socket socket, short address)
        {
            CDN9340 unit = new CDN9340();
            unit.Initialise();
            unit.Address = address;
            unit.DevicePortConfiguration = Port(socket);
            unit.Online = eDeviceStatus.Online;
            Assert.Equal(eDeviceStatus.Online, unit.Online);
            return unit;
        }
    }
}
