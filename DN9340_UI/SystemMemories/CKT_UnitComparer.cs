using System.Collections;

namespace DN9340_UI.SystemMemories
{
		/// <summary>
		/// Orders unit rows by the address of their nav bar, then by channel number within one
		/// address. Rows with the same address and channel compare as 0, as does anything that is
		/// not a CKT_DGUnit.
		/// </summary>
		public class CKT_UnitComparer : IComparer
		{
				public CKT_UnitComparer()
				{
				}
				
				// Implement the IComparer Compare method.
				public int Compare(object x, object y) 
				{
						int iComparison=0;
						CKT_DGUnit navOne=null;
						CKT_DGUnit navTwo=null;
						if (x is CKT_DGUnit && y is CKT_DGUnit )
						{
								navOne = (CKT_DGUnit) x;
								navTwo = (CKT_DGUnit) y;
								if (navOne.NavBar.UnitAddress  == navTwo.NavBar.UnitAddress)
								{
										if (navOne.NavBar.ChannelNumber < navTwo.NavBar.ChannelNumber)
										{
												iComparison = -1;
										}
										else if (navOne.NavBar.ChannelNumber > navTwo.NavBar.ChannelNumber)
										{
												iComparison = 1;
										}
								}												
								else 
								{
										if (navOne.NavBar.UnitAddress > navTwo.NavBar.UnitAddress)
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
