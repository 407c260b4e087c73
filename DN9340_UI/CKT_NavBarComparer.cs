using System.Collections;

namespace DN9340_UI
{
		/// <summary>
		/// Orders nav bars by unit address, then by channel number. Two bars with the same address
		/// and channel compare as 0, as does any other type.
		/// </summary>
		public class CKT_NavBarComparer : IComparer
		{
				public CKT_NavBarComparer()
				{
				}
				
				// Implement the IComparer Compare method.
				public int Compare(object x, object y) 
				{
						int iComparison=0;
						DN9340NavBar navOne=null;
						DN9340NavBar navTwo=null;
						if (x is DN9340NavBar && y is DN9340NavBar )
						{
								navOne = (DN9340NavBar) x;
								navTwo = (DN9340NavBar) y;
								if (navOne.UnitAddress  == navTwo.UnitAddress)
								{
										if (navOne.ChannelNumber < navTwo.ChannelNumber)
										{
												iComparison = -1;
										}
										else if (navOne.ChannelNumber > navTwo.ChannelNumber)
										{
												iComparison = 1;
										}
								}												
								else 
								{
										if (navOne.UnitAddress > navTwo.UnitAddress)
										{
												iComparison = 1;
										}
										else 
										{
												iComparison  = -1; 
										}
								}
						}
						navOne=null;
						navTwo=null;
						return iComparison;
				}
		}
}
