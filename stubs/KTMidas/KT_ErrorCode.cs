// Stand-in for the host framework's error codes (KTMidas.KT_ErrorCode), passed to
// CKT_ErrorObject.AddError as the code.
namespace KTMidas
{
    public enum KT_ErrorCode
    {
        INVALID_APPFILE = 1
    }
}
