// Stand-in for the host framework's character helper, which its callers reach
// both as KTDialogs.CKT_Character and as KTMidas.UtilityClasses.CKT_Character.
namespace KTMidas.UtilityClasses
{
    public class CKT_Character
    {
        public static bool IsNumeric(char c) { return c >= '0' && c <= '9'; }
    }
}

namespace KTDialogs
{
    public class CKT_Character : KTMidas.UtilityClasses.CKT_Character { }
}
