// Stand-in for the host framework's (KTMidas) shared enums. Not the host's code:
// the callers spell these members in several ways, so each enum holds the names
// that they use, mapped to the few values they mean.
namespace KTMidas
{
    public enum KT_ErrorSeverity
    {
        Information = 0, KT_SEVERITY_INFORMATIONAL = 0, enInformation = 0, esMessage = 0, enAdvisory = 0,
        Warning = 1, KTWarning = 1, KT_Warning = 1, TWARNING = 1, WWARNING = 1,
        Error = 2, ERROR = 2, EERROR = 2, e_Error = 2, C_ERROR_ERROR = 2, ERROR_SEVERITY_ERROR = 2,
        KT_Error = 2, KT_SEVERITY_ERROR = 2, ESMajor = 2,
        SevereError = 3, KTFatal = 3
    }

    // Status == 0 means the port is open (CKT_HelixSTS tests it so).
    public enum enPortStatus
    {
        PORT_OPEN = 0, OPEN = 0, Open = 0, connected = 0, PortAssigned = 0,
        PORT_CLOSED = 1, Closed = 1, disconnected = 1
    }
}
