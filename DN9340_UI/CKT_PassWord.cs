/*
 * Modal dialog that asks for a new password twice. OK or Enter in either box compares the two
 * entries. On a match it stores the text, sets DialogResult.OK and closes, and the caller then
 * reads NewPassword. On a mismatch it clears both boxes and refocuses the first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for KT_PassWord.
	/// </summary>
	public class CKT_PassWord : System.Windows.Forms.Form
	{
		private KTControls.CKT_MemoryNameTextBox txtPassword1;
		private KTControls.CKT_MemoryNameTextBox txtPassword2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblConfirmation;
		/// <summary>
		/// Set only by a confirmed match. Two empty boxes also match, giving an empty string.
		/// </summary>
		private string m_PassWord;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CKT_PassWord()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtPassword1 = new KTControls.CKT_MemoryNameTextBox();
			this.txtPassword2 = new KTControls.CKT_MemoryNameTextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblConfirmation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtPassword1
			// 
			this.txtPassword1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPassword1.ForeColor = System.Drawing.Color.Black;
			this.txtPassword1.Location = new System.Drawing.Point(8, 24);
			this.txtPassword1.MaxLength = 8;
			this.txtPassword1.Name = "txtPassword1";
			this.txtPassword1.PasswordChar = '*';
			this.txtPassword1.Size = new System.Drawing.Size(64, 26);
			this.txtPassword1.TabIndex = 1;
			this.txtPassword1.Text = "";
			this.txtPassword1.OnEnterKeyPressed += new KTControls.CKT_MemoryNameTextBox.EnterKeyPressed(this.txtPassword_OnEnterKeyPressed);
			// 
			// txtPassword2
			// 
			this.txtPassword2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPassword2.ForeColor = System.Drawing.Color.Black;
			this.txtPassword2.Location = new System.Drawing.Point(8, 72);
			this.txtPassword2.MaxLength = 8;
			this.txtPassword2.Name = "txtPassword2";
			this.txtPassword2.PasswordChar = '*';
			this.txtPassword2.Size = new System.Drawing.Size(64, 26);
			this.txtPassword2.TabIndex = 2;
			this.txtPassword2.Text = "";
			this.txtPassword2.OnEnterKeyPressed += new KTControls.CKT_MemoryNameTextBox.EnterKeyPressed(this.txtPassword_OnEnterKeyPressed);
			// 
			// btnOK
			// 
			this.btnOK.ForeColor = System.Drawing.Color.Black;
			this.btnOK.Location = new System.Drawing.Point(8, 104);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.ForeColor = System.Drawing.Color.Black;
			this.btnCancel.Location = new System.Drawing.Point(88, 104);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblPassword
			// 
			this.lblPassword.ForeColor = System.Drawing.Color.Black;
			this.lblPassword.Location = new System.Drawing.Point(8, 8);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(144, 16);
			this.lblPassword.TabIndex = 4;
			this.lblPassword.Text = "Please enter new Password";
			// 
			// lblConfirmation
			// 
			this.lblConfirmation.ForeColor = System.Drawing.Color.Black;
			this.lblConfirmation.Location = new System.Drawing.Point(8, 56);
			this.lblConfirmation.Name = "lblConfirmation";
			this.lblConfirmation.Size = new System.Drawing.Size(160, 16);
			this.lblConfirmation.TabIndex = 5;
			this.lblConfirmation.Text = "Please confirm your Password";
			// 
			// CKT_PassWord
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(178, 135);
			this.Controls.Add(this.lblConfirmation);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPassword2);
			this.Controls.Add(this.txtPassword1);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CKT_PassWord";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Password";
			this.ResumeLayout(false);

		}
		#endregion

		#region properties
		public string NewPassword
		{
			get{return m_PassWord;}
		}
		#endregion
		#region event handlers
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			OK_Click();
		}
		
		private void OK_Click()
		{
			// Exact, case-sensitive comparison; each box allows at most eight characters.
			if(txtPassword1.Text != txtPassword2.Text)
			{
				MessageBox.Show("Your Passwords do not match", "Password Mismatch");
				txtPassword1.Text = "";
				txtPassword1.Focus();
				txtPassword2.Text = "";
			}
			else
			{
				m_PassWord = txtPassword1.Text;
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		private void txtPassword_OnEnterKeyPressed()
		{
			OK_Click();
		}
		#endregion
	}
}
