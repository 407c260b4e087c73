/*
 * Modal choice between getting all values from the units and setting all values on them. OK and
 * Cancel close the form through their DialogResult. Get All starts checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DN9340Managed;

namespace DN9340_UI
{
	/// <summary>
	/// Asks how the units are synchronised when they go online: set all values from the
	/// computer, or get all values from the units. Cancel aborts the operation.
	/// </summary>
	public class Synchronise : Form
	{
		private RadioButton m_rbSetAll;
		private RadioButton m_rbGetAll;
		private Button m_btOK;
		private Button m_btCancel;

		public Synchronise()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The option the user picked.
		/// </summary>
		public KT_SynchroniseOption SychroniseOption
		{
			get
			{
				// Anything other than Set All reads as get all.
				if(m_rbSetAll.Checked)
				{
					return KT_SynchroniseOption.ID_SETALL;
				}
				return KT_SynchroniseOption.ID_GETALL;
			}
		}

		private void InitializeComponent()
		{
			this.m_rbSetAll = new RadioButton();
			this.m_rbGetAll = new RadioButton();
			this.m_btOK = new Button();
			this.m_btCancel = new Button();
			this.SuspendLayout();

			this.m_rbGetAll.Location = new Point(16, 12);
			this.m_rbGetAll.Size = new Size(340, 24);
			this.m_rbGetAll.Name = "m_rbGetAll";
			this.m_rbGetAll.Text = "Get All Values (read the units into the computer)";
			this.m_rbGetAll.Checked = true;

			this.m_rbSetAll.Location = new Point(16, 40);
			this.m_rbSetAll.Size = new Size(340, 24);
			this.m_rbSetAll.Name = "m_rbSetAll";
			this.m_rbSetAll.Text = "Set All Values (send the computer's values to the units)";

			this.m_btOK.Location = new Point(200, 76);
			this.m_btOK.Size = new Size(75, 23);
			this.m_btOK.Name = "m_btOK";
			this.m_btOK.Text = "OK";
			this.m_btOK.DialogResult = DialogResult.OK;

			this.m_btCancel.Location = new Point(281, 76);
			this.m_btCancel.Size = new Size(75, 23);
			this.m_btCancel.Name = "m_btCancel";
			this.m_btCancel.Text = "Cancel";
			this.m_btCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.m_btOK;
			this.CancelButton = this.m_btCancel;
			this.ClientSize = new Size(370, 110);
			this.Controls.Add(this.m_rbGetAll);
			this.Controls.Add(this.m_rbSetAll);
			this.Controls.Add(this.m_btOK);
			this.Controls.Add(this.m_btCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Name = "Synchronise";
			this.Text = "Synchronise";
			this.ResumeLayout(false);
		}
	}
}
