using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace KTControls
{
	/// <summary>
	/// Summary description for KTGroupBox.
	/// </summary>
	public class KTGroupBox : System.Windows.Forms.GroupBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public KTGroupBox()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			// A GroupBox does not take focus when clicked; this handler gives it focus on click.
			Click+= new EventHandler(KTGroupBox_Click);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detached here to match the subscription made in the constructor, before base
				// disposal.
				this.Click-=new EventHandler(KTGroupBox_Click);
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			base.Dispose( disposing );
			GC.SuppressFinalize(this);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaint(pe);
		}

		public void KTGroupBox_Click(object sender, System.EventArgs e)
		{
			// Focus is requested first, then OnEnter is raised by hand so Enter listeners run on
			// every click, even if the box already had focus.
			Focus();
			OnEnter(e);
          
		}

	}
}
