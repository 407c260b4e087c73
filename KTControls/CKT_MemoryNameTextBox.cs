using System;
using System.Windows.Forms;

namespace KTControls
{
	/// <summary>
	/// Text box for names and passwords that tells its owner when Enter is pressed in it.
	/// </summary>
	public class CKT_MemoryNameTextBox : System.Windows.Forms.TextBox
	{
		public delegate void EnterKeyPressed();

		/// <summary>
		/// Raised when Enter is pressed while the box has focus.
		/// </summary>
		public event EnterKeyPressed OnEnterKeyPressed;

		//-----------------------------------------------------------
		public CKT_MemoryNameTextBox()
		{
		}

		//-----------------------------------------------------------
		// Enter comes to the box itself rather than to the form's accept button.
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		//-----------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				if (OnEnterKeyPressed != null)
				{
					OnEnterKeyPressed();
				}
			}
		}
	}
}
