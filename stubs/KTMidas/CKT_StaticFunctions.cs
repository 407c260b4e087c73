// Stand-in for the host framework's KTMidas.CKT_StaticFunctions.
using System.Windows.Forms;

namespace KTMidas
{
    public class CKT_StaticFunctions
    {
        // Lets the UI thread handle its pending window messages.
        public static void DoOutstandingEvents()
        {
            Application.DoEvents();
        }
    }
}
