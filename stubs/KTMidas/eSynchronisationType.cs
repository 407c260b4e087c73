// Stand-in for the host framework's synchronisation type (KTMidas.eSynchronisationType): how a
// device is synchronised when it goes online. Set All has the value of the units' own ID_SETALL.
namespace KTMidas
{
    public enum eSynchronisationType
    {
        enSetAllValues = 0
    }
}
