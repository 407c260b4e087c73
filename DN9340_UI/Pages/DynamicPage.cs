/*
 * Edits a channel's dynamic bypass and its two dynamic EQ bands, each in a group box of eight
 * numerics, a bypass box and a gain meter. A numeric change goes through SetValue, which picks the
 * band property by the item's index in TITLES; ShowValues refills the numerics in the same order,
 * and ShowMeters sets the meters from meter packets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;
using KTMeter;

namespace DN9340_UI
{
	/// <summary>
	/// Dynamic page: the channel's dynamic bypass, and for each of the two dynamic bands its
	/// frequency, levels, thresholds, attack, release, Q and bypass, with its gain meter.
	/// </summary>
	public class DynamicPage : ChannelPage
	{
		private const int BANDS = 2;
		private static readonly string[] TITLES = { "Frequency (Hz)", "Lo level (dB)", "Hi level (dB)", "Lo threshold (dB)",
			"Hi threshold (dB)", "Attack (ms)", "Release (ms)", "Q" };

		private KTCheckBox	m_chkBypass;
		// Per band, in TITLES order.
		private KTNumeric[][] m_Values = new KTNumeric[BANDS][];
		private KTCheckBox[] m_chkBandBypass = new KTCheckBox[BANDS];
		private OBRINODynamicMeter[] m_Meters = new OBRINODynamicMeter[BANDS];

		public DynamicPage(CDN9340Memory Memory, short ChannelID) : base(Memory, ChannelID)
		{
			m_chkBypass = AddCheck("Bypass dynamics", 8, 28, delegate { Channel.ByPassDynamic = m_chkBypass.Checked; });
			for(int b = 0; b < BANDS; b++)
			{
				// Copies of the loop counters, so each delegate keeps its own band and item.
				short number = (short)(b + 1);
				KTGroupBox group = new KTGroupBox();
				group.Text = "Band " + number;
				group.SetBounds(8 + b * 280, 54, 270, 270);
				Controls.Add(group);

				// Minimum, maximum and decimal places per item in TITLES order; 2 places give a
				// step of 0.02.
				decimal[,] limits = { { 20, 20000, 0 }, { -12, 12, 1 }, { -12, 12, 1 }, { -20, 21, 1 }, { -20, 21, 1 },
					{ 0.04m, 100, 2 }, { 10, 2000, 0 }, { 0.4m, 20, 1 } };
				m_Values[b] = new KTNumeric[TITLES.Length];
				for(int i = 0; i < TITLES.Length; i++)
				{
					int item = i;
					// Made on the page by the helpers, then moved into the group, so positions
					// count from the group's corner.
					AddLabel(TITLES[i], 10, 22 + i * 26).Parent = group;
					m_Values[b][i] = AddNumeric(120, 20 + i * 26, limits[i, 0], limits[i, 1], (int)limits[i, 2],
						delegate { SetValue(number, item, m_Values[number - 1][item].Value); });
					m_Values[b][i].Parent = group;
				}
				m_chkBandBypass[b] = AddCheck("Bypass", 10, 234, delegate { Band(number).Bypass = m_chkBandBypass[number - 1].Checked; });
				m_chkBandBypass[b].Parent = group;
				m_Meters[b] = new OBRINODynamicMeter();
				m_Meters[b].SetBounds(210, 22, 16, 50);
				m_Meters[b].Parent = group;
			}
			MetersOff();
		}

		private CDN9340DynamicEQ Band(short Number)
		{
			return Channel.get_DynamicEQ(Number);
		}

		/// <summary>
		/// Item is the index into TITLES; any item past 6 sets Q.
		/// </summary>
		private void SetValue(short Number, int Item, decimal Value)
		{
			CDN9340DynamicEQ band = Band(Number);
			switch(Item)
			{
				case 0: band.Frequency = (float)Value; break;
				case 1: band.LoLevel = (float)Value; break;
				case 2: band.HiLevel = (float)Value; break;
				case 3: band.LoThreshold = (float)Value; break;
				case 4: band.HiThreshold = (float)Value; break;
				case 5: band.Attack = (double)Value; break;
				case 6: band.Release = (short)Value; break;
				default: band.Q = (float)Value; break;
			}
		}

		protected override void ShowValues(CDN9340Channel Chan)
		{
			m_chkBypass.Checked = Chan.ByPassDynamic;
			for(int b = 0; b < BANDS; b++)
			{
				CDN9340DynamicEQ band = Chan.get_DynamicEQ((short)(b + 1));
				// Must follow TITLES order to match m_Values; SetNum rounds each value and holds
				// it within the limits, so a frequency of 25000 shows as 20000.
				double[] values = { band.Frequency, band.LoLevel, band.HiLevel, band.LoThreshold, band.HiThreshold,
					band.Attack, band.Release, band.Q };
				for(int i = 0; i < values.Length; i++)
				{
					SetNum(m_Values[b][i], values[i]);
				}
				m_chkBandBypass[b].Checked = band.Bypass;
			}
		}

		public override void ShowMeters(byte[] Data)
		{
			// MeterValue shifts these channel A items for channel B.
			m_Meters[0].Level = MeterValue(Data, m_ChannelID, MeterData.ChanADynEQ1);
			m_Meters[1].Level = MeterValue(Data, m_ChannelID, MeterData.ChanADynEQ2);
		}

		public override void MetersOff()
		{
			foreach(OBRINODynamicMeter meter in m_Meters)
			{
				meter.TurnMeterOff();
			}
		}
	}
}
