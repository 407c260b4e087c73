// Stand-in for the host framework's protocol client interface (KTMidas.IKT_ManagedProtocol):
// what a protocol object holds for each unit address it delivers replies to. Nothing is
// called through it; the protocol casts it to CKT_MessagingObjectBase.
namespace KTMidas
{
    public interface IKT_ManagedProtocol
    {
    }
}
