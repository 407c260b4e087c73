using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DN9340_UI
{
	/// <summary>
	/// A progress form that runs on its own thread (Application.Run) while another thread does
	/// the work. The work thread drives it through the delegate fields; each one marshals onto
	/// the form's own thread. With cancel, a Cancel button asks the cancel message as a Yes/No
	/// question, and ContinueWithProcessing hands back whether to carry on.
	/// </summary>
	public class CKT_KTProgressBar : Form
	{
		public delegate void UpdateCancelMessageText(string Message);
		public delegate void IncrementProgress();
		public delegate void ContinueWithProcessing(ref bool Continue);
		public delegate void CloseForm();

		public UpdateCancelMessageText	UpdateCancelMessageTextDelegate;
		public IncrementProgress		IncrementProgressDelegate;
		public ContinueWithProcessing	ContinueWithProcessingDelegate;
		public CloseForm				CloseFormDelegate;

		private Label m_lblText;
		private ProgressBar m_ProgressBar;
		private Button m_btCancel;
		private string m_CancelMessage = "Cancel?";
		private bool m_CancelRequested = false;
		private bool m_Continue = true;
		// Set once the form's window exists, so calls from other threads can be marshalled.
		private ManualResetEvent m_HandleReady = new ManualResetEvent(false);

		public CKT_KTProgressBar(string Title, string Text, int Minimum, int Maximum, int Step, bool Cancel)
		{
			InitializeComponent();
			this.Text = Title;
			m_lblText.Text = Text;
			m_ProgressBar.Minimum = Minimum;
			m_ProgressBar.Maximum = Maximum;
			m_ProgressBar.Step = Step;
			m_btCancel.Visible = Cancel;

			UpdateCancelMessageTextDelegate = new UpdateCancelMessageText(SetCancelMessageText);
			IncrementProgressDelegate = new IncrementProgress(DoIncrementProgress);
			ContinueWithProcessingDelegate = new ContinueWithProcessing(DoContinueWithProcessing);
			CloseFormDelegate = new CloseForm(DoCloseForm);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			m_HandleReady.Set();
		}

		private void SetCancelMessageText(string Message)
		{
			m_CancelMessage = Message;
		}

		private void DoIncrementProgress()
		{
			m_HandleReady.WaitOne();
			if(InvokeRequired)
			{
				Invoke(new IncrementProgress(DoIncrementProgress));
				return;
			}
			m_ProgressBar.PerformStep();
		}

		private void DoContinueWithProcessing(ref bool Continue)
		{
			m_HandleReady.WaitOne();
			if(InvokeRequired)
			{
				Invoke(new MethodInvoker(AskContinue));
			}
			else
			{
				AskContinue();
			}
			Continue = m_Continue;
		}

		// Runs on the form's thread: once Cancel has been pressed, the user confirms it here.
		private void AskContinue()
		{
			if(m_CancelRequested)
			{
				m_CancelRequested = false;
				m_Continue = (DialogResult.Yes != MessageBox.Show(this, m_CancelMessage, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question));
				m_btCancel.Enabled = m_Continue;
			}
		}

		private void DoCloseForm()
		{
			m_HandleReady.WaitOne();
			if(InvokeRequired)
			{
				Invoke(new CloseForm(DoCloseForm));
				return;
			}
			Close();
		}

		private void m_btCancel_Click(object sender, EventArgs e)
		{
			m_CancelRequested = true;
		}

		private void InitializeComponent()
		{
			this.m_lblText = new Label();
			this.m_ProgressBar = new ProgressBar();
			this.m_btCancel = new Button();
			this.SuspendLayout();

			this.m_lblText.Location = new Point(12, 12);
			this.m_lblText.Size = new Size(296, 20);
			this.m_lblText.Name = "m_lblText";

			this.m_ProgressBar.Location = new Point(12, 38);
			this.m_ProgressBar.Size = new Size(296, 20);
			this.m_ProgressBar.Name = "m_ProgressBar";

			this.m_btCancel.Location = new Point(122, 64);
			this.m_btCancel.Size = new Size(75, 23);
			this.m_btCancel.Name = "m_btCancel";
			this.m_btCancel.Text = "Cancel";
			this.m_btCancel.Click += new EventHandler(this.m_btCancel_Click);

			this.ClientSize = new Size(320, 96);
			this.MinimumSize = new Size(326, 124);
			this.Controls.Add(this.m_lblText);
			this.Controls.Add(this.m_ProgressBar);
			this.Controls.Add(this.m_btCancel);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.Name = "CKT_KTProgressBar";
			this.ResumeLayout(false);
		}
	}
}
