/*
 * Shows a fixed-border message form at a given screen position with OK, an optional Cancel and an
 * optional countdown that accepts by itself. The public constructor hides Cancel when bOKCanel is
 * false, and for a positive iTimeOut it starts a one-second timer. Timer_Tick counts down, while
 * the button handlers only raise the m_Exit flag that the next tick reads. When the count runs out
 * or the flag is set, the tick stops and disposes the timer, sets DialogResult to OK and closes
 * the form.
 */
using System;

using System.ComponentModel;

using System.Windows.Forms;
using System.Drawing;

namespace KTControls
{
    /// <summary>
    /// Summary description for MessageBox.
    /// </summary>
    public class KTMessageBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label txtMessage;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Timer m_gTimer;
        private int m_iSecondsRemaining;
        private System.Windows.Forms.Label lblTimerDesc;
        private System.Windows.Forms.Label lblTimer;
        private bool m_Exit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        protected KTMessageBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public KTMessageBox(string strMessage, string strCaption, int X, int Y, bool bOKCanel, int iTimeOut)
        {
            InitializeComponent();
            m_Exit = false;
            txtMessage.Text = strMessage;
            Text = strCaption;
            // Left and Top take effect because the designer sets StartPosition to Manual.
            Left = X;
            Top = Y;
            if (!bOKCanel)
            {
                btnCancel.Visible = false;
            }
            // A zero or negative iTimeOut leaves the timer null and the countdown labels hidden,
            // so the form waits for a button.
            if (iTimeOut > 0)
            {
                m_iSecondsRemaining = iTimeOut;
                m_gTimer = new Timer();
                m_gTimer.Interval = 1000;
                m_gTimer.Tick += new System.EventHandler(Timer_Tick);
                lblTimerDesc.Visible = true;
                lblTimer.Visible = true;
                lblTimer.Text = m_iSecondsRemaining.ToString();
                m_gTimer.Start();
            }
            Application.DoEvents();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.txtMessage = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblTimerDesc = new System.Windows.Forms.Label();
			this.lblTimer = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtMessage
			// 
			this.txtMessage.Location = new System.Drawing.Point(16, 8);
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.Size = new System.Drawing.Size(304, 72);
			this.txtMessage.TabIndex = 0;
			this.txtMessage.Text = "label1";
			this.txtMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(208, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(56, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(272, 88);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblTimerDesc
			// 
			this.lblTimerDesc.Location = new System.Drawing.Point(24, 88);
			this.lblTimerDesc.Name = "lblTimerDesc";
			this.lblTimerDesc.Size = new System.Drawing.Size(120, 23);
			this.lblTimerDesc.TabIndex = 3;
			this.lblTimerDesc.Text = "Automatically accept in ";
			this.lblTimerDesc.Visible = false;
			// 
			// lblTimer
			// 
			this.lblTimer.Location = new System.Drawing.Point(144, 88);
			this.lblTimer.Name = "lblTimer";
			this.lblTimer.Size = new System.Drawing.Size(24, 16);
			this.lblTimer.TabIndex = 4;
			this.lblTimer.Text = "0";
			this.lblTimer.Visible = false;
			// 
			// KTMessageBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 117);
			this.Controls.Add(this.lblTimer);
			this.Controls.Add(this.lblTimerDesc);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "KTMessageBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "KTMessageBox";
			this.ResumeLayout(false);

        }
        #endregion

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            Timer gTimer = (Timer)sender;
            // The label shows the count before it drops. With iTimeOut 3 it reads 3, then 2, then
            // 1, and the fourth tick closes the form about four seconds after it opened.
            if (m_iSecondsRemaining > 0 && !m_Exit)
            {
                lblTimer.Text = Convert.ToString(m_iSecondsRemaining);
                m_iSecondsRemaining--;
                Application.DoEvents();
            }
            else
            {
                gTimer.Stop();
                gTimer.Tick -= new System.EventHandler(Timer_Tick);
                gTimer.Enabled = false;
                gTimer.Dispose();
                // This branch sets OK whether it was reached by the count running out or by
                // m_Exit.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// The buttons' own DialogResult values close the form when it is shown modally; these
        /// handlers only stop the countdown on its next tick.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            m_Exit = true;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            m_Exit = true;
        }
	}
}
