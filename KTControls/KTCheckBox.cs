using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace KTControls
{
	/// <summary>
	/// Summary description for KTCheckBox.
	/// </summary>
	public class KTCheckBox : System.Windows.Forms.CheckBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Identifier carried by the box so a handler shared by many boxes can tell them apart;
		/// starts at 1, not 0.
		/// </summary>
		private int m_ID;

		public KTCheckBox()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			m_ID = 1;
			
		}
		public int ID{
			get{return m_ID;}
			set{m_ID = value;}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			// Called after base.Dispose on every path, including finalizer-driven disposal, so any
			// finalizer is cancelled once cleanup has run.
			GC.SuppressFinalize(this);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
