using System;

namespace DN9340_UI.AutoSoloPage
{
    /// <summary>
    /// Tables of the solo sources and values of each console type, indexed by
    /// (int)CKT_AUTOSOLOCONSOLETYPES. Source index 0 is "None" and index 1 the master, which take
    /// no value; index 2 and above take a value from the source's value list. A source number is
    /// the unit's source byte in the high byte, the same on every console, and a unit code is the
    /// source byte in the high byte with the value byte in the low byte.
    /// </summary>
    public static class CKT_AutoSolo_Common
    {
        public static readonly string[] ConsoleNames = new string[] { "H1000", "Generic" };

        public static readonly string[] H1000SoloSourceStrings = new string[] { "None", "Master", "Input", "Aux", "Group" };
        private static readonly string[] GenericSoloSourceStrings = new string[] { "None", "Master", "Input", "Aux" };

        private static readonly byte[] H1000ByteSoloSourceNumbers = new byte[] { 0, 4, 1, 2, 3 };
        private static readonly byte[] GenericByteSoloSourceNumbers = new byte[] { 0, 4, 1, 2 };

        // The number of values each source takes; None and Master take one, blank, value.
        private static readonly int[] H1000ValueCounts = new int[] { 1, 1, 48, 16, 8 };
        private static readonly int[] GenericValueCounts = new int[] { 1, 1, 32, 8 };

        /// <summary>object[] of string[], one per console</summary>
        public static readonly object[] SoloSourceStrings = new object[] { H1000SoloSourceStrings, GenericSoloSourceStrings };
        /// <summary>object[] of byte[], one per console</summary>
        public static readonly object[] ByteSoloSourceNumbers = new object[] { H1000ByteSoloSourceNumbers, GenericByteSoloSourceNumbers };
        /// <summary>object[] of int[], one per console</summary>
        public static readonly object[] SoloSourceNumbers = new object[] { SourceNumbers(H1000ByteSoloSourceNumbers), SourceNumbers(GenericByteSoloSourceNumbers) };
        /// <summary>object[] of (object[] of string[], one per source), one per console</summary>
        public static readonly object[] ValueList = new object[] { Values(H1000ValueCounts), Values(GenericValueCounts) };
        /// <summary>object[] of (object[] of short[], one per source), one per console</summary>
        public static readonly object[] ShortSourceValueList = new object[] { UnitCodes(H1000ByteSoloSourceNumbers, H1000ValueCounts), UnitCodes(GenericByteSoloSourceNumbers, GenericValueCounts) };

        private static int[] SourceNumbers(byte[] SourceBytes)
        {
            int[] temp = new int[SourceBytes.Length];
            for (int i = 0; i < SourceBytes.Length; ++i)
            {
                temp[i] = SourceBytes[i] << 8;
            }
            return temp;
        }

        private static object[] Values(int[] Counts)
        {
            object[] temp = new object[Counts.Length];
            for (int i = 0; i < Counts.Length; ++i)
            {
                string[] values = new string[Counts[i]];
                for (int j = 0; j < Counts[i]; ++j)
                {
                    // Sources without a value have a single blank entry.
                    values[j] = (2 <= i) ? (j + 1).ToString() : "";
                }
                temp[i] = values;
            }
            return temp;
        }

        private static object[] UnitCodes(byte[] SourceBytes, int[] Counts)
        {
            object[] temp = new object[Counts.Length];
            for (int i = 0; i < Counts.Length; ++i)
            {
                short[] codes = new short[Counts[i]];
                for (int j = 0; j < Counts[i]; ++j)
                {
                    // Value byte 0 for None, 1 for the master and 1..n for numbered sources.
                    codes[j] = (short)((SourceBytes[i] << 8) | ((0 == i) ? 0 : (j + 1)));
                }
                temp[i] = codes;
            }
            return temp;
        }

        /// <summary>
        /// Fills code3 with the 3 bytes the console sends when this source and value are soloed:
        /// the source byte, the value byte and the checksum 255-((b0+b1)&0xFF). Source 0 (None)
        /// gives all zeros, which no valid packet matches.
        /// </summary>
        public static void GenerateSendArray(int Console, int Source, int ValueIndex, ref byte[] code3)
        {
            short UnitCode = ((short[])((object[])ShortSourceValueList[Console])[Source])[ValueIndex];

            if (0 == Source)
            {
                code3[0] = 0;
                code3[1] = 0;
                code3[2] = 0;
            }
            else
            {
                code3[0] = (byte)((UnitCode & 0xFF00) >> 8);
                code3[1] = (byte)(UnitCode & 0x00FF);
                code3[2] = (byte)(255 - ((code3[0] + code3[1]) & 0xFF));
            }
        }

        /// <summary>Index of theValue in theArray, or -1.</summary>
        public static int ExistsInTheIntArray(int[] theArray, int theValue)
        {
            return Array.IndexOf(theArray, theValue);
        }

        /// <summary>Index of theValue in theArray, or -1.</summary>
        public static int ExistsInTheStringArray(string[] theArray, string theValue)
        {
            return Array.IndexOf(theArray, theValue);
        }

        public static bool ValueExistsInValueList(CKT_AUTOSOLOCONSOLETYPES Console, int Source, string Value)
        {
            object[] Lists = (object[])ValueList[(int)Console];

            return (0 <= Source) && (Source < Lists.Length) && (-1 != ExistsInTheStringArray((string[])Lists[Source], Value));
        }
    }
}
