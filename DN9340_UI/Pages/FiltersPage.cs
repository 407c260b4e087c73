/*
 * Shows and edits one channel's filters: a bypass check, a filters-used count and four rows of
 * controls, one row per filter. Each control's handler writes straight into the channel's filter
 * object. Where a change alters what other controls show, the handler also calls UpdateFromModel.
 * ShowValues then copies the model back into every control, shows the high- or low-pass frequency
 * box by the filter's type, and disables the rows past the used count.
 */
using System;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;

namespace DN9340_UI
{
	/// <summary>
	/// Filters page: the channel's filter bypass and number of filters used, and for each of the
	/// four filters its type, bypass, frequency (code 0..210, in a high-pass box for a high-pass
	/// filter and a low-pass box otherwise) and its other three values.
	/// </summary>
	public class FiltersPage : ChannelPage
	{
		private const int FILTERS = 4;

		private KTCheckBox	m_chkBypass;
		private KTNumeric	m_numUsed;
		private ComboBox[]	m_cmbType = new ComboBox[FILTERS];
		private KTCheckBox[] m_chkFilterBypass = new KTCheckBox[FILTERS];
		private KTHpfFrequencyBox[] m_HpfBox = new KTHpfFrequencyBox[FILTERS];
		private KTLpfFrequencyBox[] m_LpfBox = new KTLpfFrequencyBox[FILTERS];
		private KTNumeric[]	m_numData2 = new KTNumeric[FILTERS];
		private KTNumeric[]	m_numData3 = new KTNumeric[FILTERS];
		private KTNumeric[]	m_numData4 = new KTNumeric[FILTERS];

		public FiltersPage(CDN9340Memory Memory, short ChannelID) : base(Memory, ChannelID)
		{
			m_chkBypass = AddCheck("Bypass filters", 8, 30, delegate { Channel.ByPassFilter = m_chkBypass.Checked; });
			AddLabel("Filters used", 160, 32);
			// The count runs from 0 to FILTERS. It is refreshed through UpdateFromModel because
			// ShowValues enables only rows f < FiltersUsed. For example, a count of 2 leaves
			// filters 1 and 2 editable and greys out 3 and 4.
			m_numUsed = AddNumeric(240, 29, 0, FILTERS, 0, delegate
			{
				Channel.FiltersUsed = (short)m_numUsed.Value;
				UpdateFromModel();
			});

			string[] titles = { "Type", "Bypass", "Frequency", "Data 2", "Data 3", "Data 4" };
			int[] columns = { 30, 148, 210, 300, 370, 440 };
			for(int i = 0; i < titles.Length; i++)
			{
				AddLabel(titles[i], columns[i], 64);
			}
			for(int f = 0; f < FILTERS; f++)
			{
				// Filters are numbered from 1, and the arrays are indexed by number - 1. This
				// per-iteration local is what each delegate captures, so every handler reaches its
				// own filter and controls.
				short number = (short)(f + 1);
				int y = 84 + f * 30;
				AddLabel(number.ToString(), 8, y + 3);
				m_cmbType[f] = AddCombo(30, y, typeof(DN9340_FilterType), delegate
				{
					Filter(number).Type = (DN9340_FilterType)m_cmbType[number - 1].SelectedIndex;
					// Refreshing after a type change swaps which frequency box is visible for this
					// row.
					UpdateFromModel();
				});
				m_chkFilterBypass[f] = AddCheck("", 160, y + 2, delegate { Filter(number).Bypass = m_chkFilterBypass[number - 1].Checked; });
				m_HpfBox[f] = new KTHpfFrequencyBox();
				m_LpfBox[f] = new KTLpfFrequencyBox();
				// Both boxes share the same bounds. ShowValues keeps exactly one of them visible.
				foreach(ComboBox box in new ComboBox[] { m_HpfBox[f], m_LpfBox[f] })
				{
					box.SetBounds(210, y, 80, 21);
					box.SelectedIndexChanged += new EventHandler(FrequencyBox_SelectedIndexChanged);
					// The handler reads the filter number back from Tag.
					box.Tag = number;
					Controls.Add(box);
				}
				m_numData2[f] = AddNumeric(300, y, 0, 240, 0, delegate { Filter(number).FilterData2 = (float)m_numData2[number - 1].Value; });
				m_numData3[f] = AddNumeric(370, y, 0, 5, 0, delegate { Filter(number).FilterData3 = (short)m_numData3[number - 1].Value; });
				m_numData4[f] = AddNumeric(440, y, 0, 5, 0, delegate { Filter(number).FilterData4 = (short)m_numData4[number - 1].Value; });
			}
		}

		private CDN9340FilterEQ Filter(short Number)
		{
			return Channel.get_FilterEQ(Number);
		}

		/// <summary>
		/// The boxes list the codes from the highest down, so item i is code (items - 1 - i).
		/// </summary>
		private void FrequencyBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox box = (ComboBox)sender;
			CDN9340FilterEQ filter = Filter((short)box.Tag);
			// The code is written only outside an update, with an item selected, and when the box
			// kind matches the filter type. Selections in the box for the other type are ignored.
			if(!m_bUpdating && box.SelectedIndex >= 0 && (box is KTHpfFrequencyBox) == (DN9340_FilterType.HPF == filter.Type))
			{
				// Items run from the highest code down. In the low-pass box with 211 items, index
				// 10 gives code 211 - 1 - 10 = 200.
				filter.FilterData1 = (short)(box.Items.Count - 1 - box.SelectedIndex);
			}
		}

		protected override void ShowValues(CDN9340Channel Chan)
		{
			m_chkBypass.Checked = Chan.ByPassFilter;
			SetNum(m_numUsed, Chan.FiltersUsed);
			for(int f = 0; f < FILTERS; f++)
			{
				CDN9340FilterEQ filter = Chan.get_FilterEQ((short)(f + 1));
				bool used = (f < Chan.FiltersUsed);
				bool hpf = (DN9340_FilterType.HPF == filter.Type);
				m_cmbType[f].SelectedIndex = (int)filter.Type;
				m_chkFilterBypass[f].Checked = filter.Bypass;
				m_HpfBox[f].Visible = hpf;
				m_LpfBox[f].Visible = !hpf;
				ComboBox box = hpf ? (ComboBox)m_HpfBox[f] : m_LpfBox[f];
				// This is the inverse of the handler's mapping. A code beyond the box's list goes
				// negative and is clamped to 0, the top item. For example, code 205 in a 202-item
				// high-pass box gives -4, so index 0 is selected.
				box.SelectedIndex = Math.Max(0, box.Items.Count - 1 - filter.FilterData1);
				SetNum(m_numData2[f], filter.FilterData2);
				SetNum(m_numData3[f], filter.FilterData3);
				SetNum(m_numData4[f], filter.FilterData4);
				// Unused rows still show their values but are disabled.
				foreach(Control control in new Control[] { m_cmbType[f], m_chkFilterBypass[f], m_HpfBox[f], m_LpfBox[f], m_numData2[f], m_numData3[f], m_numData4[f] })
				{
					control.Enabled = used;
				}
			}
		}
	}
}
