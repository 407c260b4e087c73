namespace KTMeter
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for KTStatusLED.
	/// </summary>
	public class KTStatusLED : System.Windows.Forms.UserControl
	{

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// No drawing code appears here, so the control shows only its own background at 16 by 16.
		/// </summary>
		public KTStatusLED()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "KTStatusLed";
			this.Size = new System.Drawing.Size(16, 16);

		}
		#endregion
	}
}
