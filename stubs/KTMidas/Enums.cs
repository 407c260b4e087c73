// Stand-in for the host framework's (KTMidas) shared enums: the error severities and the
// port status that the callers use.
namespace KTMidas
{
    public enum KT_ErrorSeverity
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        SevereError = 3
    }

    public enum enPortStatus
    {
        PORT_OPEN = 0,
        PORT_CLOSED = 1
    }
}
