/*
 * Shows and edits one channel's graphic EQ: a vertical fader per band holding the level in tenths
 * of a dB, an in/out box per band, and the type, Q, bypass and auto gain controls. Each control
 * writes straight to the GraphicEQ of the page's current Channel. Every model event calls
 * UpdateFromModel, which refills all controls through ShowValues while m_bUpdating is set, so the
 * refill sends nothing back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;

namespace DN9340_UI
{
	/// <summary>
	/// The channel's graphic EQ page: the UDPIndex bands' levels (a fader each, in tenths of a dB)
	/// and in/out, the type, Q, bypass, auto gain and all flat. Changes made by the Rapide come
	/// as model events on a comms thread.
	/// </summary>
	public class GraphicView : ChannelPage
	{
		/// <summary>
		/// Number of graphic EQ bands (31), the length of a GraphicData block.
		/// </summary>
		public const int UDPIndex = 31;

		/// <summary>
		/// BAND_NAMES[b] names band b + 1, so it needs UDPIndex entries.
		/// </summary>
		private static readonly string[] BAND_NAMES = { "20", "25", "31", "40", "50", "63", "80", "100", "125", "160",
			"200", "250", "315", "400", "500", "630", "800", "1k", "1k2", "1k6", "2k", "2k5", "3k1", "4k", "5k", "6k3",
			"8k", "10k", "12k", "16k", "20k" };

		private KTCheckBox	m_chkBypass;
		private ComboBox	m_cmbType;
		private KTNumeric	m_numQ;
		private KTCheckBox	m_chkAutoGain;
		private Label		m_lblAutoGain;
		private Label		m_lblBand;
		/// <summary>
		/// Fader b shows band b + 1; its value is the level times ten, so 35 means +3.5 dB.
		/// </summary>
		private TrackBar[]	m_Faders = new TrackBar[UDPIndex];
		private KTCheckBox[] m_chkIn = new KTCheckBox[UDPIndex];

		public GraphicView(CDN9340Memory Memory, short ChannelID) : base(Memory, ChannelID)
		{
			m_chkBypass = AddCheck("Bypass", 8, 28, delegate { Graphic.Bypass = m_chkBypass.Checked; });
			// The selected index is cast straight to the enum, so the list order must match the
			// enum values from 0.
			m_cmbType = AddCombo(80, 26, typeof(DN9340_GraphicEQ_Type), delegate { Graphic.Type = (DN9340_GraphicEQ_Type)m_cmbType.SelectedIndex; });
			AddLabel("Q", 198, 30);
			m_numQ = AddNumeric(212, 26, 0.4m, 20, 1, delegate { Graphic.Q = (float)m_numQ.Value; });
			m_chkAutoGain = AddCheck("Auto gain", 284, 28, delegate { Graphic.AutoGainActive = m_chkAutoGain.Checked; });
			m_lblAutoGain = AddLabel("", 366, 30);
			Button flat = new Button();
			flat.Text = "All flat";
			flat.SetBounds(450, 25, 70, 23);
			flat.Click += delegate
			{
				Graphic.AllFlat();
				// Refills the page after AllFlat so the controls show its result.
				UpdateFromModel();
			};
			Controls.Add(flat);
			m_lblBand = AddLabel("", 8, 56);

			Font small = new Font(Font.FontFamily, 6.5F);
			for(int b = 0; b < UDPIndex; b++)
			{
				// The for variable b is shared by every pass, so this copy is what lets each
				// delegate below set its own band.
				short band = (short)(b + 1);
				int x = 8 + b * 18;
				m_Faders[b] = new TrackBar();
				m_Faders[b].Orientation = Orientation.Vertical;
				m_Faders[b].AutoSize = false;
				m_Faders[b].SetBounds(x, 74, 18, 150);
				m_Faders[b].Minimum = -120;
				m_Faders[b].Maximum = 120;
				m_Faders[b].TickStyle = TickStyle.None;
				m_Faders[b].SmallChange = 1;
				m_Faders[b].LargeChange = 10;
				// Scroll fires only when the user moves the slider, not when ShowValues sets
				// Value, so no m_bUpdating check is needed; -65 sets -6.5 dB.
				m_Faders[b].Scroll += delegate
				{
					Graphic.set_Level(band, m_Faders[band - 1].Value / 10.0f);
					ShowBand(band);
				};
				Controls.Add(m_Faders[b]);
				m_chkIn[b] = AddCheck("", x + 2, 228, delegate { Graphic.set_Active(band, m_chkIn[band - 1].Checked); });
				// Names alternate between two rows 12 pixels apart, so neighbouring names do not
				// overlap in the 18-pixel columns.
				Label name = AddLabel(BAND_NAMES[b], x - 2, 248 + (b % 2) * 12);
				name.Font = small;
			}

			// The handlers attach to the EQ the channel has now; UpdateFromModel moves each
			// refresh to the screen's thread.
			CDN9340GraphicEQ graphic = Memory.Channel(ChannelID).GraphicEQ;
			graphic.OnLevelChanged += delegate { UpdateFromModel(); };
			graphic.OnActiveChanged += delegate { UpdateFromModel(); };
			graphic.OnAllFlat += delegate { UpdateFromModel(); };
			graphic.OnInitEvent += delegate { UpdateFromModel(); };
			graphic.OnByPassChanged += delegate { UpdateFromModel(); };
			graphic.OnQTypeChanged += delegate { UpdateFromModel(); };
			graphic.OnAutoGainChanged += delegate { UpdateFromModel(); };
			graphic.OnFaderGroupChanged += delegate { UpdateFromModel(); };
			graphic.OnRapideChange += delegate { UpdateFromModel(); };
		}

		private CDN9340GraphicEQ Graphic
		{
			get { return Channel.GraphicEQ; }
		}

		private void ShowBand(short Band)
		{
			m_lblBand.Text = BAND_NAMES[Band - 1] + " Hz: " + Graphic.get_Level(Band).ToString("+0.0;-0.0;0.0") + " dB";
		}

		protected override void ShowValues(CDN9340Channel Chan)
		{
			CDN9340GraphicEQ graphic = Chan.GraphicEQ;
			m_chkBypass.Checked = graphic.Bypass;
			m_cmbType.SelectedIndex = (int)graphic.Type;
			SetNum(m_numQ, graphic.Q);
			m_chkAutoGain.Checked = graphic.AutoGainActive;
			m_lblAutoGain.Text = graphic.AutoGainLevel.ToString("+0.0;-0.0;0.0") + " dB";
			for(short b = 0; b < UDPIndex; b++)
			{
				// Scaled, rounded and held in the fader's range: 2.46 dB gives 25, and 13 dB would
				// give 130, shown as 120.
				m_Faders[b].Value = Math.Max(-120, Math.Min(120, (int)Math.Round(graphic.get_Level((short)(b + 1)) * 10)));
				m_chkIn[b].Checked = graphic.get_Active((short)(b + 1));
			}
		}
	}
}
