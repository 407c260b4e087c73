// Stand-in for the host framework's KTMidas.CKT_Frequency: converts the units'
// frequency codes 0..210 to and from hertz, 20 Hz..20 kHz on a log scale
// (70 codes a decade).
using System;

namespace KTMidas
{
    public class CKT_Frequency
    {
        public static float ConvertValueToFrequency(int Val)
        {
            return (float)(20.0 * Math.Pow(10.0, Val / 70.0));
        }

        public static long ConvertFrequencyToValue(float Frequency)
        {
            if (Frequency <= 20.0f)
                return 0;
            long code = (long)Math.Round(70.0 * Math.Log10(Frequency / 20.0));
            return Math.Min(code, 210);
        }
    }
}
