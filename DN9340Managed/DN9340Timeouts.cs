/*
 * Names eight timeout lengths as integers, listed from longest, 5000, down to shortest, 50.
 */
namespace DN9340Managed
{
    public enum DN9340Timeouts
    {
        MSG_EXTRA_SPECIAL_TIMEOUT = 5000,
        MSG_SPECIAL_TIMEOUT = 2000,
        MSG_VERY_LONG_TIMEOUT = 1200,
        MSG_LONG_TIMEOUT = 800,
        MSG_NORMAL_TIMEOUT = 500,
        MSG_METER_TIMEOUT = 400,
        MSG_SHORT_TIMEOUT = 200,
        MSG_VERY_SHORT_TIMEOUT = 50
    };
}
