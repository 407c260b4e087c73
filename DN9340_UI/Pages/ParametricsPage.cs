/*
 * Shows and edits one channel's parametric EQ: bypass, type, and twelve band rows of frequency,
 * level, Q and out. The Add button and each row's Remove button change the channel's band count
 * and then call UpdateFromModel. ShowValues rereads every band and enables only the rows below
 * ParametricsUsed. The Add button stays enabled only while fewer than twelve bands are in use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;

namespace DN9340_UI
{
	/// <summary>
	/// Parametrics page: the channel's parametric bypass and type, and the twelve bands'
	/// frequency, level, Q and out; a band is added at the end and removed by its own button.
	/// </summary>
	public class ParametricsPage : ChannelPage
	{
		private const int BANDS = 12;

		private KTCheckBox	m_chkBypass;
		private ComboBox	m_cmbType;
		private Label		m_lblUsed;
		private Button		m_btAdd;
		private KTNumeric[]	m_numFrequency = new KTNumeric[BANDS];
		private KTNumeric[]	m_numLevel = new KTNumeric[BANDS];
		private KTNumeric[]	m_numQ = new KTNumeric[BANDS];
		private KTCheckBox[] m_chkOut = new KTCheckBox[BANDS];
		private Button[]	m_btRemove = new Button[BANDS];

		public ParametricsPage(CDN9340Memory Memory, short ChannelID) : base(Memory, ChannelID)
		{
			m_chkBypass = AddCheck("Bypass", 8, 28, delegate { Channel.ByPassParametric = m_chkBypass.Checked; });
			m_cmbType = AddCombo(90, 26, typeof(DN9340_ParametricType), delegate { Channel.ParametricType = (DN9340_ParametricType)m_cmbType.SelectedIndex; });
			// The text is filled in by ShowValues, for example "3 of 12".
			m_lblUsed = AddLabel("", 215, 30);
			m_btAdd = new Button();
			m_btAdd.Text = "Add band";
			m_btAdd.SetBounds(290, 25, 80, 23);
			m_btAdd.Click += delegate
			{
				Channel.AddParametric();
				UpdateFromModel();
			};
			Controls.Add(m_btAdd);

			string[] titles = { "Freq (Hz)", "Level (dB)", "Q", "Out" };
			for(int i = 0; i < titles.Length; i++)
			{
				AddLabel(titles[i], 30 + i * 70, 54);
			}
			for(int b = 0; b < BANDS; b++)
			{
				// Each delegate captures this per-iteration band number; bands are numbered from
				// 1.
				short number = (short)(b + 1);
				int y = 70 + b * 23;
				AddLabel(number.ToString(), 8, y + 3);
				// The ranges are 20 to 20000 Hz, -12 to 12 dB, and Q from 0.4 to 20.
				m_numFrequency[b] = AddNumeric(30, y, 20, 20000, 0, delegate { Band(number).Frequency = (float)m_numFrequency[number - 1].Value; });
				m_numLevel[b] = AddNumeric(100, y, -12, 12, 1, delegate { Band(number).Level = (float)m_numLevel[number - 1].Value; });
				m_numQ[b] = AddNumeric(170, y, 0.4m, 20, 1, delegate { Band(number).Q = (float)m_numQ[number - 1].Value; });
				m_chkOut[b] = AddCheck("", 244, y + 2, delegate { Band(number).Out = m_chkOut[number - 1].Checked; });
				m_btRemove[b] = new Button();
				m_btRemove[b].Text = "Remove";
				m_btRemove[b].SetBounds(270, y, 60, 21);
				m_btRemove[b].Click += delegate
				{
					// The band passed is the row's own number. Refreshing afterwards rereads all
					// rows from the channel.
					Channel.RemoveParametric(number);
					UpdateFromModel();
				};
				Controls.Add(m_btRemove[b]);
			}
		}

		private CDN9340ParametricEQ Band(short Number)
		{
			return Channel.get_ParametricEQ(Number);
		}

		protected override void ShowValues(CDN9340Channel Chan)
		{
			short used = Chan.ParametricsUsed;
			m_chkBypass.Checked = Chan.ByPassParametric;
			m_cmbType.SelectedIndex = (int)Chan.ParametricType;
			m_lblUsed.Text = used + " of " + BANDS;
			// When all 12 bands are in use, Add is disabled.
			m_btAdd.Enabled = (used < BANDS);
			for(int b = 0; b < BANDS; b++)
			{
				CDN9340ParametricEQ band = Chan.get_ParametricEQ((short)(b + 1));
				SetNum(m_numFrequency[b], band.Frequency);
				SetNum(m_numLevel[b], band.Level);
				SetNum(m_numQ[b], band.Q);
				m_chkOut[b].Checked = band.Out;
				foreach(Control control in new Control[] { m_numFrequency[b], m_numLevel[b], m_numQ[b], m_chkOut[b], m_btRemove[b] })
				{
					// Rows at or past the used count keep their values but are disabled, Remove
					// included.
					control.Enabled = (b < used);
				}
			}
		}
	}
}
