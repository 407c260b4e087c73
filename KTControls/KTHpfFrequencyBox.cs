/*
 * Turns text typed into a high-pass frequency box, in hertz or with K for kilohertz, into a
 * selection in a list held in reverse order. On leaving the box, FrequencyBox_Leave first runs
 * LeavePreProcessing, which fills in an empty box and lowers values above 15000 to "15k". It then
 * parses Text again and maps the position returned by ConvertFrequencyToValue onto SelectedIndex.
 */
using System;
using System.Windows.Forms;

using KTControls;
using KTDialogs;


namespace KTControls
{	

	public class KTHpfFrequencyBox : KTFrequencyBox 
	{
        //===========================================================
        #region Private members
        const int ArrayMax	= 202;
		
        #endregion

        //===========================================================
        #region Public methods
        //-----------------------------------------------------------
		public KTHpfFrequencyBox()
		{
		}		
		//-----------------------------------------------------------
		protected override void LeavePreProcessing( object sender, System.EventArgs e )
		{
			KTHpfFrequencyBox qt = (KTHpfFrequencyBox)sender;

			if ( (qt.Text == "" )) 
			{
				// An empty box selects the last of the 202 entries, index 201.
				qt.SelectedIndex = ArrayMax-1;
				return;
			}

			float fTemp = 0.0F;
			string str = qt.Text;
			str	= str.ToUpper();
			int indexK = str.IndexOf("K");
			if (str == "K" || str == ".K" || str == ".") return; // 1 kHz, read by FrequencyBox_Leave
      
			// "K" inside the text acts as the decimal point of a kHz value ("1K5" gives 1500); a
			// trailing "K" multiplies by 1000 ("2K" gives 2000).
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

			// Only the upper bound is enforced here, and the rewritten text is what
			// FrequencyBox_Leave parses next, so 20000 ends up as 15000.
			if (fTemp> 15000)
			{
              
				qt.Text = "15k";
                
			}

		}	
		//----------------------------------------------------------- 
		// Called when itemIndex as the value was found bu user.
		//
		protected override void SetSelectedIndex(Object sender,int ItemIndex)
		{
			KTHpfFrequencyBox qt = (KTHpfFrequencyBox)sender;
			// Item positions count from the other end of the list: item 0 selects index 201, and
			// item 201 selects index 0.
			qt.SelectedIndex = ArrayMax-1 -ItemIndex;
		}

		//-----------------------------------------------------------
		protected override void FrequencyBox_Leave(object sender,System.EventArgs e)
		{
			// Verification of the user's entries of text into the box
			LeavePreProcessing(sender, e);
            
			string strTextValue = Text;
			strTextValue = strTextValue.ToUpper();
			int indexK = strTextValue.IndexOf("K");
            

			float fTemp = 0.0F;
			
			if(indexK >= 0) //Found!
			{
				if((indexK+1) < strTextValue.Length)
				{
					strTextValue = strTextValue.Replace("K",".");
				}
				
				else if(strTextValue == "K" || strTextValue == ".K")
				{    
					
					// A lone "K" or ".K" stands for 1, so it becomes 1000 Hz after the multiply
					// below.
					strTextValue = "1";
				}
				else{
					// A trailing K is dropped, so "2.2K" parses as 2.2 and becomes 2200.
					strTextValue = strTextValue.Remove(indexK,1);
				}

                fTemp =   (float) Convert.ToDouble(strTextValue,UK_Format);
				fTemp *= 1000;

			}        
			else if (strTextValue == ".")
			{
				fTemp = 1000;
			}

			else
				fTemp =   (float) Convert.ToDouble(strTextValue,UK_Format);

			int index = 1;

			ConvertFrequencyToValue(ref fTemp, ref index);

			// A negative index is turned into -index - 1, so -5 gives 4.
			if (index<0)
			{
				index *= -1;
				index--;
			}

			// Reverses the position the same way SetSelectedIndex does, so index 3 selects entry
			// 198.
			this.SelectedIndex = ArrayMax-1-index;
		}
        #endregion
	}
}
