/*
 * A NumericUpDown with an integer ID (1 by default) that filters typed characters. Digits,
 * backspace, the minus sign and the current culture's decimal separator get through; any other key
 * press is marked handled and dropped. The separator is read once, in the constructor.
 * OBRINOChannelID lists the channel identifiers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using KTDialogs;

namespace KTControls
{
	/// <summary>
	/// Summary description for KTNumeric.
	/// </summary>

	public class KTNumeric : NumericUpDown
	{
		//===========================================================
        #region Private members
        /// <summary> 
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;
		private int m_ID;
		private string m_DecimalSeparator;
		CultureInfo m_Culture = null;
		NumberFormatInfo m_Format = null;
        #endregion


        //===========================================================
        #region public methods

        //-----------------------------------------------------------
        public KTNumeric()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			m_ID =1;
			ThousandsSeparator = false;
			
			ValueChanged += new EventHandler(KTNumeric_ValueChanged);
			KeyPress+= new KeyPressEventHandler(KTNumeric_KeyPress);

			// The culture is captured at construction, so a later change to the thread's culture
			// does not alter which separator the filter accepts.
			m_Culture   = CultureInfo.CurrentCulture; 
			m_Format    = new NumberFormatInfo();
			m_Format    = m_Culture.NumberFormat;
			m_DecimalSeparator      = m_Format.NumberDecimalSeparator;

		}

		//-----------------------------------------------------------
		public int ID{
			get{return m_ID;}
			set{m_ID = value;}
		}

		#endregion

		//-----------------------------------------------------------
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				this.KeyPress -= new KeyPressEventHandler( KTNumeric_KeyPress );

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			GC.SuppressFinalize(this);
		}

		#region Component Designer generated code
		//-----------------------------------------------------------
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
      
		//-----------------------------------------------------------
		private void KTNumeric_ValueChanged(object sender, System.EventArgs e)
		{
			// Every value change, typed or from the arrows, blocks the UI thread for at least a
			// millisecond.
			Thread.Sleep(1);
		}
		//-----------------------------------------------------------
		private void KTNumeric_KeyPress(object sender,System.Windows.Forms.KeyPressEventArgs e)
		{
			// CKT_Character.IsNumeric decides what counts as a digit, and 8 is the backspace
			// character code.
			if(CKT_Character.IsNumeric(e.KeyChar)==false
				&& e.KeyChar !=8
				&& e.KeyChar != '-'
				)
			{
				// The separator is compared as a string: with a culture whose separator is ',', a
				// typed ',' passes and '.' is dropped.
				if (e.KeyChar.ToString() != m_DecimalSeparator)
				{
					e.Handled = true;
				}
			}
		}
		//-----------------------------------------------------------
	}

  
    //==================================
    public enum OBRINOChannelID
	{
		/// <summary>
		/// Zero means no channel; the two channels take 1 and 2.
		/// </summary>
		ID_NONE		=0,
		ID_CHANNELA	=1,
		ID_CHANNELB	=2,
		

	};

}
