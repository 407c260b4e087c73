// Stand-in for the host framework's managed comms interfaces (KTMidas.IKT_ManagedCommsDevice,
// IKT_ManagedCommsDeviceSetup, IKT_ManagedPortConfiguration): a comms device (a port) as the
// protocol layer drives it, and its port settings.
namespace KTMidas
{
    public interface IKT_ManagedCommsDevice
    {
        bool Open();
        bool Close();
        enPortStatus Status { get; }
        IKT_ManagedCommsDevice Clone();
        bool SendMsg(byte[] Msg, int RecievedDataSize);
        bool ReceiveMsg(ref byte[] pBuffer, short Timeout);
    }

    public interface IKT_ManagedCommsDeviceSetup
    {
        bool Initialise(IKT_ManagedPortConfiguration PortConfiguration);
    }

    public interface IKT_ManagedPortConfiguration
    {
        IKT_ManagedPortConfiguration Clone();
    }
}
