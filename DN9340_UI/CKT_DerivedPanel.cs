using System.ComponentModel;
using System.Windows.Forms;

namespace DN9340_UI
{
	/// <summary>
	/// Panel that exposes its protected VScroll flag so that callers can tell whether the vertical
	/// scrollbar is shown.
	/// </summary>
	public class CKT_DerivedPanel : System.Windows.Forms.Panel
	{
		private System.ComponentModel.Container components = null;

		// constructor
		public CKT_DerivedPanel() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();			
		}

		// this is a new method which exposes the protected member, VScroll. this
		// allows us to see the vertical scrollbar state.
		public bool VertScroll
		{
			get
			{
				return base.VScroll;
			}
		}
 
		/// <summary>
		/// Disposes the designer container only on explicit disposal, not from the finalizer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null )
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
