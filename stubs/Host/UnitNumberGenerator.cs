// Stands in for the host program's unit number generator: hands out the free unit addresses
// 1 to 32 on a port, lowest first, and takes them back.
using System.Collections;
using KTMidas;

namespace Host
{
    public class UnitNumberGenerator : IKT_UnitNumberGenerator
    {
        const short FIRST = 1, LAST = 32;
        readonly ArrayList m_Used = new ArrayList();

        public short GetNextFreeUnitNumber()
        {
            return GetNextFreeUnitNumber(0);
        }

        // The first free number above Current, or Current when there is none.
        public short GetNextFreeUnitNumber(short Current)
        {
            for (short n = (short)(Current + 1); n <= LAST; n++)
                if (!m_Used.Contains(n)) { m_Used.Add(n); return n; }
            return Current;
        }

        public short GetPreviousFreeUnitNumber(short Current)
        {
            for (short n = (short)(Current - 1); n >= FIRST; n--)
                if (!m_Used.Contains(n)) { m_Used.Add(n); return n; }
            return Current;
        }

        public short ReturnUnitNumber
        {
            set { m_Used.Remove(value); }
        }

        public void SwapUnitNumber(short OldNumber, short NewNumber)
        {
            m_Used.Remove(OldNumber);
            if (!m_Used.Contains(NewNumber)) m_Used.Add(NewNumber);
        }
    }
}
