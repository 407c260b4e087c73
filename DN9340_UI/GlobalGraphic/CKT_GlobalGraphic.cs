using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using DN9340Managed;

namespace DN9340_UI.GlobalGraphic
{
	/// <summary>
	/// One 31-band graphic EQ that drives every graphic EQ registered with AddGraphic. Moving a
	/// band sets that band on each registered EQ in group mode, then SetGroupValues sends the
	/// whole curve of each EQ in one message.
	/// </summary>
	public class CKT_GlobalGraphic : System.Windows.Forms.Form
	{
		private static readonly string[] m_BandNames = new string[COBRINORanges.MAX_GRAPHICS]
			{"20","25","31","40","50","63","80","100","125","160","200","250","315","400","500","630",
			 "800","1K","1K2","1K6","2K","2K5","3K1","4K","5K","6K3","8K","10K","12K","16K","20K"};

		private ArrayList m_Graphics = new ArrayList();
		private TrackBar[] m_Bands = new TrackBar[COBRINORanges.MAX_GRAPHICS];
		private System.Windows.Forms.Button m_btClose;
		private System.Windows.Forms.StatusBar m_StatusBar;
		private bool m_Initialising = false;

		public CKT_GlobalGraphic()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			for(int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
			{
				Label lblBand = new Label();
				lblBand.Location = new Point(8 + i * 26, 8);
				lblBand.Size = new Size(26, 16);
				lblBand.TextAlign = ContentAlignment.MiddleCenter;
				lblBand.Font = new Font("Microsoft Sans Serif", 6.75F);
				lblBand.Text = m_BandNames[i];
				this.Controls.Add(lblBand);

				m_Bands[i] = new TrackBar();
				m_Bands[i].Orientation = Orientation.Vertical;
				m_Bands[i].AutoSize = false;
				m_Bands[i].TickStyle = TickStyle.None;
				m_Bands[i].Minimum = -120;			// tenths of a dB, -12 to +12 dB
				m_Bands[i].Maximum = 120;
				m_Bands[i].SmallChange = 5;
				m_Bands[i].LargeChange = 30;
				m_Bands[i].Location = new Point(8 + i * 26, 28);
				m_Bands[i].Size = new Size(26, 220);
				m_Bands[i].Tag = (short)(i + 1);
				m_Bands[i].ValueChanged += new System.EventHandler(this.Band_ValueChanged);
				this.Controls.Add(m_Bands[i]);
			}

			this.m_btClose = new System.Windows.Forms.Button();
			this.m_btClose.Location = new Point(720, 256);
			this.m_btClose.Size = new Size(96, 24);
			this.m_btClose.Text = "Close";
			this.m_btClose.DialogResult = DialogResult.OK;
			this.Controls.Add(this.m_btClose);

			this.m_StatusBar = new System.Windows.Forms.StatusBar();
			this.Controls.Add(this.m_StatusBar);

			this.AcceptButton = this.m_btClose;
			this.CancelButton = this.m_btClose;
			this.ClientSize = new Size(830, 310);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Global Graphic";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Registers a channel's graphic EQ; called for both channels of each unit as it is added.
		/// </summary>
		public void AddGraphic(CDN9340GraphicEQ Graphic)
		{
			if(Graphic != null && !m_Graphics.Contains(Graphic))
			{
				m_Graphics.Add(Graphic);
			}
		}

		public void RemoveGraphic(CDN9340GraphicEQ Graphic)
		{
			m_Graphics.Remove(Graphic);
		}

		/// <summary>
		/// Shows the curve of the first registered graphic before the dialog opens.
		/// </summary>
		public void Initialise()
		{
			m_Initialising = true;
			for(short i = 1; i <= COBRINORanges.MAX_GRAPHICS; i++)
			{
				float Level = 0.0F;
				if(m_Graphics.Count > 0)
				{
					Level = ((CDN9340GraphicEQ)m_Graphics[0]).get_Level(i);
				}
				m_Bands[i - 1].Value = (int)Math.Round(Level * 10.0F);
			}
			m_StatusBar.Text = m_Graphics.Count.ToString() + " graphic EQs";
			m_Initialising = false;
		}

		/// <summary>
		/// Sets one band on every registered graphic: the level is stored in group mode and sent
		/// with the rest of the curve by SetGroupValues. A linked unit is set through channel A:
		/// its channel B stands aside until unlinking copies A over it.
		/// </summary>
		private void SetBand(short Index, float Level)
		{
			foreach(CDN9340GraphicEQ Graphic in m_Graphics)
			{
				if(2 == Graphic.Number && Graphic.Channel.LinkedState)
				{
					continue;
				}
				Graphic.GroupMode = true;
				Graphic.set_Level(Index, Level);
				Graphic.SetGroupValues();
				Graphic.GroupMode = false;
			}
		}

		private void Band_ValueChanged(object sender, System.EventArgs e)
		{
			if(m_Initialising)
			{
				return;
			}
			TrackBar Band = (TrackBar)sender;
			short Index = (short)Band.Tag;
			float Level = Band.Value / 10.0F;
			SetBand(Index, Level);
			m_StatusBar.Text = m_BandNames[Index - 1] + " Hz: " + Level.ToString("+0.0;-0.0;0.0") + " dB";
		}
	}
}
