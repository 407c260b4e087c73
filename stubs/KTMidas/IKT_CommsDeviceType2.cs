// Stand-in for the host framework's comms device type interface (KTMidas.IKT_CommsDeviceType2)
// and the port type enum and class version it goes with.
namespace KTMidas
{
    public interface IKT_CommsDeviceType2
    {
        string CommsDeviceTypeName { get; }
        string CommsSettings { get; }
    }

    public enum KT_COMMS_PORT_TYPE
    {
        KT_COMMS_IP_PORT
    }

    public class KT_CommsDeviceType
    {
        public const int ClassVersion = 0;
    }
}
