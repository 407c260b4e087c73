// Stand-in for the host framework's messaging object base (KTMidas.Comms.CKT_MessagingObjectBase):
// a unit's messaging object, registered with a protocol for one address. The protocol calls
// m_MessageReceived with each reply (unit address, function code, data) and m_MessageError
// with the function code of a message that failed.
namespace KTMidas.Comms
{
    public class CKT_MessagingObjectBase : KTMidas.IKT_ManagedProtocol
    {
        public delegate void MessageReceivedCallBack(short UnitAddress, short FuncCode, byte[] Data);
        public delegate void MessageErrorCallBack(short FuncCode);

        public MessageReceivedCallBack m_MessageReceived;
        public MessageErrorCallBack m_MessageError;
    }
}
