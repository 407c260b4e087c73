// Stand-in for the host framework's protocol type enum (KTMidas.enProtocolType): the kind of
// protocol object a comms port is registered for.
namespace KTMidas
{
    public enum enProtocolType
    {
        DN9340 = 0,
        MIDI = 1,
        ptMMRapide = 2
    }
}
