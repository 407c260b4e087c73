/*
 * Three mode options, implicitly 0 to 2, carried by auto-solo callbacks.
 */
namespace DN9340Managed
{
    public enum KT_STSModeOption
    {
        ID_CONSOLE_DIRECT,
        ID_HELIX_EQ,
        ID_RAPIDE
    }
}
