// Stand-in for the host framework's show document (KTMidas.IKT_Document4): it holds the
// devices that the user cannot remove (the STS and the Rapide), so the host can give them ports.
namespace KTMidas
{
    public interface IKT_Document4
    {
        void AddNonUserRemovableDevice(IKT_NonUserRemovableDevice Device);
        void RemoveNonUserRemovableDevice(IKT_NonUserRemovableDevice Device);
    }

    public interface IKT_NonUserRemovableDevice
    {
    }
}
