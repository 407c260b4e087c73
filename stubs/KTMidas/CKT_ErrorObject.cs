// Stand-in for the host framework's error log (KTMidas.CKT_ErrorObject).
// Records each error and writes it to the trace and to the host program's standard error;
// never throws.
using System;
using System.Collections;
using System.Diagnostics;

namespace KTMidas
{
    public class CKT_ErrorObject
    {
        static readonly ArrayList s_Errors = new ArrayList();

        public static ArrayList Errors { get { lock (s_Errors) return (ArrayList)s_Errors.Clone(); } }

        public static void AddError(KT_ErrorSeverity severity, string message, string where)
        {
            Record(severity + ": " + message + " (" + where + ")");
        }

        public static void AddError(ulong code, ushort severity, string message, string where, string application)
        {
            Record(code + "/" + severity + ": " + message + " (" + where + ", " + application + ")");
        }

        public static void AddError(KT_ErrorSeverity severity, string message, string where, string source, string application)
        {
            Record(severity + ": " + message + " (" + where + ", " + source + ", " + application + ")");
        }

        static void Record(string text)
        {
            lock (s_Errors) s_Errors.Add(text);
            Trace.WriteLine(text);
            Console.Error.WriteLine(text);
        }
    }
}
