/*
 * Low-pass counterpart of the high-pass box. When the box is left, LeavePreProcessing fills in an
 * empty box and raises values under 50 Hz to "50.0". Found item positions are mapped onto a list
 * of 211 entries held in reverse order.
 */
using System;
using System.Windows.Forms;

using KTControls;
using KTDialogs;


namespace KTControls
{	

	public class KTLpfFrequencyBox : KTFrequencyBox 
	{
        //===========================================================
        #region Private members
        const int ArrayMax	= 211;
		
        #endregion

        //===========================================================
        #region Public methods
        //-----------------------------------------------------------
		public KTLpfFrequencyBox()
		{
		}		
		//-----------------------------------------------------------
		protected override void LeavePreProcessing( object sender, System.EventArgs e )
		{
			KTLpfFrequencyBox qt = (KTLpfFrequencyBox)sender;
        
			if ( qt.Text == "" ) 
			{
				// An empty box selects the first entry, index 0, where the high-pass box picks its
				// last.
				qt.SelectedIndex = 0;
				return;
			}

			float fTemp = 0.0F;
			string str = qt.Text;
			str	= str.ToUpper();
			int indexK = str.IndexOf("K");
			if (str == "K" || str == ".K" || str == ".") return; // 1 kHz, read by FrequencyBox_Leave
      
			// A K inside the text becomes the decimal point, and a trailing K is dropped; both
			// results are then multiplied by 1000. "0.04K" gives 40, which the check below raises
			// to 50.
			if(indexK >= 0)
			{
				if((indexK+1) < str.Length)
				{
					str = str.Replace("K",".");            
					fTemp = Convert.ToSingle(str,UK_Format);
					fTemp *= 1000;
				}
				else
				{
					str = str.Remove(indexK,1);               
					fTemp = Convert.ToSingle(str,UK_Format);
					fTemp *= 1000;
				}
            
			}

			else
			{
				fTemp = Convert.ToSingle(str,UK_Format);
			}
			

			if (fTemp < 50)
			{
              
				qt.Text = "50.0";
                
			}
          
		}	
		//----------------------------------------------------------- 
		// Called when itemIndex as the value was found bu user.
		//
		protected override void SetSelectedIndex(Object sender,int ItemIndex)
		{
			KTLpfFrequencyBox qt = (KTLpfFrequencyBox)sender;
			// Item 0 selects index 210, and item 210 selects index 0.
			qt.SelectedIndex = ArrayMax-1-ItemIndex;
		}
        #endregion
	}
}
