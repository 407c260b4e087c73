/*
 * Mixes four sets of byte values in one enum: channel codes 0x00 to 0x0C, where channel B's six
 * codes are channel A's plus 6, clip values, level readings and dynamic amounts.
 */
namespace DN9340Managed
{
    public enum MeterData
    {
        ChanAInputData = 0x00,
        ChanAInputClip = 0x01,
        ChanAOutputData = 0x02,
        ChanAOutputClip = 0x03,
        ChanADynEQ1 = 0x04,
        ChanADynEQ2 = 0x05,
        ChanBInputData = 0x06,
        ChanBInputClip = 0x07,
        ChanBOutputData = 0x08,
        ChanBOutputClip = 0x09,
        ChanBDynEQ1 = 0x0A,
        ChanBDynEQ2 = 0x0B,
        AutoSolo = 0x0C,

        /// <summary>
        /// Values repeat across sets, since 0x00 is ChanAInputData, NoClip, Data_0dB and Dyn0, so
        /// ToString cannot tell which set a value came from.
        /// </summary>
        NoClip = 0x00,
        ClipA = 0x01,
        ClipB = 0x02,

        Data_0dB = 0x00,
        Data_3dB = 0xFE,
        Data_6dB = 0xFA,
        Data_9dB = 0xF4,
        Data_12dB = 0xEE,
        Data_15dB = 0xE8,
        Data_18dB = 0xE2,
        Data_21dB = 0xDC,
        Data_24dB = 0xD6,
        Data_27dB = 0xD0,
        Data_40dB = 0xB0,

        Dyn100 = 0x0B,
        Dyn75 = 0x07,
        Dyn50 = 0x04,
        Dyn25 = 0x02,
        Dyn0 = 0x00


    }
}
