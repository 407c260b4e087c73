// Stand-in for the host framework's add-in interfaces (KTMidas.IKT_AddIn, IKT_CommsAddIn):
// what the host program calls on an add-in it loads.
namespace KTMidas
{
    public interface IKT_AddIn
    {
        IKT_Application theApplication { get; set; }
        void Connect();
        void Disconnect();
        System.Diagnostics.FileVersionInfo fviFileInfo { get; }
    }

    public interface IKT_CommsAddIn : IKT_AddIn
    {
    }
}
