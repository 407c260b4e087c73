// Stand-in for the host framework's KTMidas.IKT_UnitNumberGenerator: hands out
// free unit addresses on a port.
namespace KTMidas
{
    public interface IKT_UnitNumberGenerator
    {
        short GetNextFreeUnitNumber();
        short GetNextFreeUnitNumber(short Current);
        short GetPreviousFreeUnitNumber(short Current);
        short ReturnUnitNumber { set; }
        void SwapUnitNumber(short OldNumber, short NewNumber);
    }
}
