/*
 * Shows a dialog that unlocks function-lock settings with the master unit's password, then edits
 * the six lock flags, the password and which unit is master. The constructor finds the master
 * among nav bars whose target channel is number 1, loads its password and lock byte into the check
 * boxes, and fills the master drop-down. Entering the right password, or the configured reset
 * code, enables the lock panel, the change-password button and the drop-down. OK packs the check
 * boxes back into a byte and writes it to every channel-1 unit. m_Initialising must stay true
 * while controls are set up, so their change events do not count as user edits.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using KTMidas.UtilityClasses;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for KT_FunctionLocking.
	/// </summary>
	public class CKT_FunctionLocking : System.Windows.Forms.Form
	{
		private KTControls.CKT_MemoryNameTextBox txtPassword;
		private System.Windows.Forms.Button btnPassword;
		private System.Windows.Forms.CheckBox cbLevelDelay;
		private System.Windows.Forms.CheckBox cbLink;
		private System.Windows.Forms.CheckBox cbFilters;
		private System.Windows.Forms.CheckBox cbDynamics;
		private System.Windows.Forms.CheckBox cbParametrics;
		private System.Windows.Forms.CheckBox cbGraphics;
		private System.Windows.Forms.Panel pnlLocks;
		private System.Windows.Forms.Label lblPassWordInstruction;
		/// <summary>
		/// Cached password of the master unit; a change from the password dialog is written here
		/// and then to the units.
		/// </summary>
		private string m_PassWord;
		/// <summary>
		/// Lock bit mask: 1 GEQ, 2 PEQ, 4 DEQ, 8 filter, 16 delay gain, 32 linking. Read by
		/// AllowChannelCopy and AllowGraphicChange.
		/// </summary>
		private byte m_LockFlags = 0;
		private DN9340Managed.CDN9340 m_MasterUnit;
		private System.Windows.Forms.Button btnChangePassWord;
		private System.Collections.ArrayList m_NavBarList;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCanel;
		/// <summary>
		/// True while the constructor sets controls, so CheckChanged and the master drop-down
		/// handler ignore the events this raises.
		/// </summary>
		private bool m_Initialising;
		private System.Windows.Forms.Label m_lblMasterUnit;
		private System.Windows.Forms.ComboBox m_cbMasterUnit;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public CKT_FunctionLocking(System.Collections.ArrayList NavBarList)
		{
			InitializeComponent();
			try
			{
				m_Initialising = true;
				Top = 150;
				Left = 350;
				m_NavBarList = NavBarList;
				btnOK.Enabled = false;
				// Find the master Unit
				foreach(DN9340NavBar NavBar in m_NavBarList)
				{
					// Only channel-1 nav bars are looked at here and in every loop below. If
					// several are flagged master, the last one found is kept.
					if(1 == NavBar.TargetChannel.Number)
					{
						if(NavBar.TargetUnit.MasterUnit)
						{
							m_MasterUnit = NavBar.TargetUnit;
							m_PassWord = m_MasterUnit.Password;
							m_LockFlags = m_MasterUnit.FunctionLocks;
							InitLock(m_LockFlags);
						}
					}
				}
				// If there's no master unit then we
				// select the first Unit as the master.
				if(m_MasterUnit == null)
				{
					MessageBox.Show("     No Unit has been selected as Master.\nThe sytem has auto selected the first unit!", "Function Lockout");
					// Fallback: the first channel-1 nav bar's unit is made master and marked so on
					// the unit itself.
					foreach(DN9340NavBar NavBar in m_NavBarList)
					{
						if(1 == NavBar.TargetChannel.Number)
						{
							m_MasterUnit = NavBar.TargetUnit;
							NavBar.TargetUnit.MasterUnit = true;
							m_PassWord = m_MasterUnit.Password;
							m_LockFlags = m_MasterUnit.FunctionLocks;
							InitLock(m_LockFlags);
							break;
						}
					}
				}			
				// Runs before m_Initialising is cleared, because setting SelectedIndex raises
				// SelectedIndexChanged.
				PopulateMasterList();
				m_Initialising = false;
			}
			catch
			{
				MessageBox.Show("An error has been detected loading the Function Locking form.", "Function Locks");
			}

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
			this.txtPassword = new KTControls.CKT_MemoryNameTextBox();
			this.pnlLocks = new System.Windows.Forms.Panel();
			this.cbGraphics = new System.Windows.Forms.CheckBox();
			this.cbParametrics = new System.Windows.Forms.CheckBox();
			this.cbDynamics = new System.Windows.Forms.CheckBox();
			this.cbFilters = new System.Windows.Forms.CheckBox();
			this.cbLink = new System.Windows.Forms.CheckBox();
			this.cbLevelDelay = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCanel = new System.Windows.Forms.Button();
			this.btnPassword = new System.Windows.Forms.Button();
			this.lblPassWordInstruction = new System.Windows.Forms.Label();
			this.btnChangePassWord = new System.Windows.Forms.Button();
			this.m_lblMasterUnit = new System.Windows.Forms.Label();
			this.m_cbMasterUnit = new System.Windows.Forms.ComboBox();
			this.pnlLocks.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtPassword
			// 
			this.txtPassword.AutoSize = false;
			this.txtPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPassword.ForeColor = System.Drawing.Color.Black;
			this.txtPassword.Location = new System.Drawing.Point(296, 24);
			this.txtPassword.MaxLength = 8;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(109, 28);
			this.txtPassword.TabIndex = 0;
			this.txtPassword.Text = "";
			this.txtPassword.OnEnterKeyPressed += new KTControls.CKT_MemoryNameTextBox.EnterKeyPressed(this.txtPassword_OnEnterKeyPressed);
			// 
			// pnlLocks
			// 
			this.pnlLocks.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.cbGraphics,
																				   this.cbParametrics,
																				   this.cbDynamics,
																				   this.cbFilters,
																				   this.cbLink,
																				   this.cbLevelDelay});
			this.pnlLocks.Enabled = false;
			this.pnlLocks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.pnlLocks.ForeColor = System.Drawing.Color.Black;
			this.pnlLocks.Location = new System.Drawing.Point(0, 64);
			this.pnlLocks.Name = "pnlLocks";
			this.pnlLocks.Size = new System.Drawing.Size(288, 80);
			this.pnlLocks.TabIndex = 1;
			// 
			// cbGraphics
			// 
			this.cbGraphics.ForeColor = System.Drawing.Color.Black;
			this.cbGraphics.Location = new System.Drawing.Point(8, 8);
			this.cbGraphics.Name = "cbGraphics";
			this.cbGraphics.Size = new System.Drawing.Size(80, 16);
			this.cbGraphics.TabIndex = 5;
			this.cbGraphics.Text = "GEQ Lock";
			this.cbGraphics.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// cbParametrics
			// 
			this.cbParametrics.ForeColor = System.Drawing.Color.Black;
			this.cbParametrics.Location = new System.Drawing.Point(8, 32);
			this.cbParametrics.Name = "cbParametrics";
			this.cbParametrics.Size = new System.Drawing.Size(80, 16);
			this.cbParametrics.TabIndex = 6;
			this.cbParametrics.Text = "PEQ Lock";
			this.cbParametrics.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// cbDynamics
			// 
			this.cbDynamics.ForeColor = System.Drawing.Color.Black;
			this.cbDynamics.Location = new System.Drawing.Point(8, 56);
			this.cbDynamics.Name = "cbDynamics";
			this.cbDynamics.Size = new System.Drawing.Size(80, 16);
			this.cbDynamics.TabIndex = 7;
			this.cbDynamics.Text = "DEQ Lock";
			this.cbDynamics.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// cbFilters
			// 
			this.cbFilters.ForeColor = System.Drawing.Color.Black;
			this.cbFilters.Location = new System.Drawing.Point(88, 8);
			this.cbFilters.Name = "cbFilters";
			this.cbFilters.Size = new System.Drawing.Size(80, 16);
			this.cbFilters.TabIndex = 8;
			this.cbFilters.Text = "Filter Lock";
			this.cbFilters.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// cbLink
			// 
			this.cbLink.ForeColor = System.Drawing.Color.Black;
			this.cbLink.Location = new System.Drawing.Point(88, 56);
			this.cbLink.Name = "cbLink";
			this.cbLink.Size = new System.Drawing.Size(88, 16);
			this.cbLink.TabIndex = 10;
			this.cbLink.Text = "Linking Lock";
			this.cbLink.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// cbLevelDelay
			// 
			this.cbLevelDelay.ForeColor = System.Drawing.Color.Black;
			this.cbLevelDelay.Location = new System.Drawing.Point(88, 32);
			this.cbLevelDelay.Name = "cbLevelDelay";
			this.cbLevelDelay.Size = new System.Drawing.Size(112, 16);
			this.cbLevelDelay.TabIndex = 9;
			this.cbLevelDelay.Text = "Delay Gain Lock";
			this.cbLevelDelay.CheckedChanged += new System.EventHandler(this.CheckChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.ForeColor = System.Drawing.Color.Black;
			this.btnOK.Location = new System.Drawing.Point(240, 152);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCanel
			// 
			this.btnCanel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCanel.ForeColor = System.Drawing.Color.Black;
			this.btnCanel.Location = new System.Drawing.Point(328, 152);
			this.btnCanel.Name = "btnCanel";
			this.btnCanel.TabIndex = 4;
			this.btnCanel.Text = "Cancel";
			// 
			// btnPassword
			// 
			this.btnPassword.ForeColor = System.Drawing.Color.Black;
			this.btnPassword.Location = new System.Drawing.Point(296, 56);
			this.btnPassword.Name = "btnPassword";
			this.btnPassword.Size = new System.Drawing.Size(109, 23);
			this.btnPassword.TabIndex = 1;
			this.btnPassword.Text = "Enter Password";
			this.btnPassword.Click += new System.EventHandler(this.btnPassword_Click);
			// 
			// lblPassWordInstruction
			// 
			this.lblPassWordInstruction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPassWordInstruction.ForeColor = System.Drawing.Color.Black;
			this.lblPassWordInstruction.Location = new System.Drawing.Point(200, 8);
			this.lblPassWordInstruction.Name = "lblPassWordInstruction";
			this.lblPassWordInstruction.Size = new System.Drawing.Size(200, 16);
			this.lblPassWordInstruction.TabIndex = 5;
			this.lblPassWordInstruction.Text = "Master Unit Password";
			this.lblPassWordInstruction.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnChangePassWord
			// 
			this.btnChangePassWord.Enabled = false;
			this.btnChangePassWord.ForeColor = System.Drawing.Color.Black;
			this.btnChangePassWord.Location = new System.Drawing.Point(8, 152);
			this.btnChangePassWord.Name = "btnChangePassWord";
			this.btnChangePassWord.Size = new System.Drawing.Size(112, 23);
			this.btnChangePassWord.TabIndex = 2;
			this.btnChangePassWord.Text = "Change Password";
			this.btnChangePassWord.Click += new System.EventHandler(this.btnChangePassWord_Click);
			// 
			// m_lblMasterUnit
			// 
			this.m_lblMasterUnit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_lblMasterUnit.ForeColor = System.Drawing.Color.Black;
			this.m_lblMasterUnit.Location = new System.Drawing.Point(8, 8);
			this.m_lblMasterUnit.Name = "m_lblMasterUnit";
			this.m_lblMasterUnit.Size = new System.Drawing.Size(184, 16);
			this.m_lblMasterUnit.TabIndex = 11;
			this.m_lblMasterUnit.Text = "Master Unit";
			this.m_lblMasterUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_cbMasterUnit
			// 
			this.m_cbMasterUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cbMasterUnit.Enabled = false;
			this.m_cbMasterUnit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_cbMasterUnit.ForeColor = System.Drawing.Color.Black;
			this.m_cbMasterUnit.Location = new System.Drawing.Point(8, 24);
			this.m_cbMasterUnit.Name = "m_cbMasterUnit";
			this.m_cbMasterUnit.Size = new System.Drawing.Size(280, 28);
			this.m_cbMasterUnit.TabIndex = 10;
			this.m_cbMasterUnit.SelectedIndexChanged += new System.EventHandler(this.m_cbMasterUnit_SelectedIndexChanged);
			// 
			// CKT_FunctionLocking
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(410, 183);
			this.Controls.Add(this.m_lblMasterUnit);
			this.Controls.Add(this.m_cbMasterUnit);
			this.Controls.Add(this.btnChangePassWord);
			this.Controls.Add(this.lblPassWordInstruction);
			this.Controls.Add(this.btnPassword);
			this.Controls.Add(this.btnCanel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.pnlLocks);
			this.Controls.Add(this.txtPassword);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CKT_FunctionLocking";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Function Lockout";
			this.pnlLocks.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Sets the lock check boxes to reflect the existing settings.
		/// </summary>
		/// <param name="LockFlags"></param>
		private void InitLock(byte LockFlags)
		{
			// Each bit sets its box only when it is on. Boxes are never cleared here, so they
			// start from the designer's unchecked state. Example: 9 (1|8) checks GEQ and Filter.
			if(1 == (LockFlags & 1))
			{
				cbGraphics.Checked = true;
			}
			if(2 == (LockFlags & 2))
			{
				cbParametrics.Checked = true;
			}
			if(4 == (LockFlags & 4))
			{
				cbDynamics.Checked = true;
			}
			if(8 == (LockFlags & 8))
			{
				cbFilters.Checked = true;
			}
			if(16 == (LockFlags & 16))
			{
				cbLevelDelay.Checked = true;
			}
			if(32 == (LockFlags & 32))
			{
				cbLink.Checked = true;
			}
		}
		#region Event Handlers

		private void m_cbMasterUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// only respond to user changes
			try
			{
				// Combo index n stands for the nth channel-1 nav bar, in the same order
				// PopulateMasterList added them.
				if(!m_Initialising)
				{
					int Index = 0;
					foreach(DN9340NavBar NavBar in m_NavBarList)
					{
						if(1 == NavBar.TargetChannel.Number)
						{
							// Post-increment compares the current position and then advances. The
							// chosen unit's form becomes master and every other channel-1 form is
							// cleared.
							if(Index++ == m_cbMasterUnit.SelectedIndex)
							{
								NavBar.TargetForm.MasterUnit = true;
								btnOK.Enabled = true;
								MessageBox.Show("The master unit has been successfully changed.", "Select Master Unit");
							}
							else
							{
								NavBar.TargetForm.MasterUnit = false;
							}
						}
					}
				}
			}
			catch
			{
				MessageBox.Show("An error has been detected while changing the Master Unit.", "Change Master Unit");
			}
		}

		private void btnPassword_Click(object sender, System.EventArgs e)
		{
			EnterPassword();
		}
		
		/// <summary>
		/// Checks the entered password. The reset code is the host's PasswordResetCode setting;
		/// without one, no entry resets the password.
		/// </summary>
		private void EnterPassword()
		{
			// A missing or empty setting turns off the reset branch. The real password is checked
			// first.
			string ResetCode = System.Configuration.ConfigurationManager.AppSettings["PasswordResetCode"];
			if(txtPassword.Text == m_MasterUnit.Password)
			{
				PasswordAccepted();
			}
			else if(!string.IsNullOrEmpty(ResetCode) && ResetCode == txtPassword.Text)
			{
				// Reset the password
				foreach(DN9340NavBar navbar in m_NavBarList)
				{
					if(1 == navbar.TargetChannel.Number)
					{
						// Every channel-1 unit, not just the master, gets the same fixed literal
						// password.
						navbar.TargetUnit.Password = "PASSWORD";
					}
				}
				PasswordAccepted();
				MessageBox.Show("Your password has been reset.", "Unlock");
			}
			else
			{
				MessageBox.Show("The password you have entered is incorrect.", "Password Error");
				txtPassword.Text = "";
				txtPassword.Focus();
			}
		}
		/// <summary>
		/// Enables the available controls.
		/// </summary>
		private void PasswordAccepted()
		{
			// Password entry is turned off once accepted, and the locked controls are enabled.
			txtPassword.Enabled = false;
			txtPassword.Text = "";
			btnPassword.Enabled = false;
			pnlLocks.Enabled = true;
			btnChangePassWord.Enabled = true;
			m_cbMasterUnit.Enabled = true;
		}
		
		private void btnChangePassWord_Click(object sender, System.EventArgs e)
		{
			CKT_PassWord PassWord = new CKT_PassWord();
			try
			{
				DialogResult result = PassWord.ShowDialog();
				if(DialogResult.OK == result)
				{
					// NewPassword stays null unless CKT_PassWord confirmed a match.
					if(null != PassWord.NewPassword)
					{
						m_PassWord = PassWord.NewPassword;
						foreach(DN9340NavBar navbar in m_NavBarList)
						{
							if(1 == navbar.TargetChannel.Number)
							{
								// The new password is copied to every channel-1 unit, keeping them
								// in step with the master.
								navbar.TargetUnit.Password = m_PassWord;
							}
						}
						MessageBox.Show("Your password has been changed successfully.", "Set Password");
						PasswordAccepted();
					}
				}
			}
			catch
			{
				MessageBox.Show("An error has been detected while changing the Password.", "Change Password");
			}
			finally
			{
				PassWord.Dispose();
			}
		}
		private void CheckChanged(object sender, System.EventArgs e)
		{
			if(false == m_Initialising)
			{
				btnOK.Enabled = true;
			}
		}
		
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// build the lock flags from the check boxes.
			m_LockFlags = 0;
			// The mask is rebuilt from zero, so cleared boxes drop their bits. Example: PEQ plus
			// Linking gives 2|32 = 34.
			if(cbGraphics.Checked)
			{
				m_LockFlags |= 1;
			}
			if(cbParametrics.Checked)
			{
				m_LockFlags |= 2;
			}
			if(cbDynamics.Checked)
			{
				m_LockFlags |= 4;
			}
			if(cbFilters.Checked)
			{
				m_LockFlags |= 8;
			}
			if(cbLevelDelay.Checked)
			{
				m_LockFlags |= 16;
			}
			if(cbLink.Checked)
			{
				m_LockFlags |= 32;
			}
			// Each channel-1 unit stores the same mask, and its form reapplies the locks at once.
			foreach(DN9340NavBar navbar in m_NavBarList)
			{
				if(1 == navbar.TargetChannel.Number)
				{
					navbar.TargetUnit.FunctionLocks = m_LockFlags;
					navbar.TargetForm.ApplyLockFlags();
				}
			}
			Close();
		}
		private void txtPassword_OnEnterKeyPressed()
		{
			EnterPassword();
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Populates the master selection drop down with available units.
		/// </summary>
		private void PopulateMasterList()
		{
			int Index = 0;
			int CurrentMaster = 0;
			m_cbMasterUnit.Items.Clear();
			foreach(DN9340NavBar NavBar in m_NavBarList)
			{
				if(1 == NavBar.TargetChannel.Number)
				{
					// Item text is the unit address, five spaces, then the unit name, e.g. "3
					// Main".
					StringBuilder UnitName = new StringBuilder(NavBar.UnitAddress.ToString());
					UnitName.Append("     ");
					UnitName.Append(NavBar.TargetUnit.UnitName);
					m_cbMasterUnit.Items.Add(UnitName.ToString());
					if(NavBar.TargetUnit.MasterUnit)
					{
						CurrentMaster = Index;
					}
					++Index;
				}
			}
			// Falls back to index 0 when no unit is flagged master.
			m_cbMasterUnit.SelectedIndex = CurrentMaster;
		}

		/// <summary>
		/// AllowChannelCopy
		/// </summary>
		public bool AllowChannelCopy
		{
			get
			{
				bool Res = false;
				// Copy is allowed only with no locks or with the linking lock alone. Example: 32
				// gives true, 33 gives false.
				if(0 == m_LockFlags || 32 == m_LockFlags)
				{
					Res = true;
				}
				return Res;
			}
		}
		/// <summary>
		/// AllowGraphicChange
		/// </summary>
		public bool AllowGraphicChange
		{
			get
			{
				bool Res = true;
				// Returns false whenever CKT_Byte.IsBitSet reports bit 1 of the mask as set.
				if(CKT_Byte.IsBitSet(m_LockFlags, 1))
				{
					Res = false;
				}
				return Res;
			}
		}
		#endregion
	}
}
