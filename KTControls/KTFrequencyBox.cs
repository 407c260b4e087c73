using System;
using System.Globalization;
using System.Windows.Forms;

namespace KTControls
{
	/// <summary>
	/// Editable frequency list shared by the high- and low-pass boxes. The list holds the filter
	/// frequency codes 0..210 (20 Hz to 20 kHz, f = 20 * 1000^(code/210)), shown in reverse order
	/// (highest first). The high-pass box lists only the codes up to 15 kHz (0..201).
	/// Leaving the box reads the typed text ("1K5", "2k", "470") and selects a list entry.
	/// </summary>
	public class KTFrequencyBox : ComboBox
	{
		//===========================================================
		#region Private members
		const int FrequencyCodes	= 211;
		const float HpfMaxFrequency	= 15000.0F;

		/// <summary>
		/// Frequencies in ascending order; item i of the box shows m_Frequencies[Count-1-i].
		/// </summary>
		private float[] m_Frequencies;

		protected static readonly IFormatProvider UK_Format = new CultureInfo("en-GB");
		#endregion

		//===========================================================
		#region Public methods
		//-----------------------------------------------------------
		public KTFrequencyBox()
		{
			string[] texts = new string[FrequencyCodes];
			float[] values = new float[FrequencyCodes];
			int count = 0;
			for (int code = 0; code < FrequencyCodes; code++)
			{
				double freq = 20.0 * Math.Pow(1000.0, code / 210.0);
				string text;
				if (freq < 100.0)
					text = freq.ToString("0.0", UK_Format);
				else if (freq < 1000.0)
					text = freq.ToString("0", UK_Format);
				else if (freq < 10000.0)
					text = (freq / 1000.0).ToString("0.00", UK_Format) + "k";
				else
					text = (freq / 1000.0).ToString("0.0", UK_Format) + "k";

				// Each entry holds the value its own text reads back as, so a selected entry
				// is found again when the box is left.
				float value = TextToFrequency(text);
				if ((this is KTHpfFrequencyBox) && value > HpfMaxFrequency)
				{
					break;
				}
				texts[count] = text;
				values[count] = value;
				count++;
			}

			m_Frequencies = new float[count];
			Array.Copy(values, m_Frequencies, count);
			for (int i = count-1; i >= 0; i--)
			{
				Items.Add(texts[i]);
			}

			Leave += new EventHandler(FrequencyBox_Leave);
		}

		//-----------------------------------------------------------
		/// <summary>
		/// Looks the frequency up in the ascending list. A value outside the list is brought to
		/// its nearest end first. A value in the list gives its index; any other gives -(n+1),
		/// where n is the index of the next higher entry, and freq becomes that entry.
		/// </summary>
		public void ConvertFrequencyToValue(ref float freq, ref int index)
		{
			if (freq < m_Frequencies[0])
			{
				freq = m_Frequencies[0];
			}
			else if (freq > m_Frequencies[m_Frequencies.Length-1])
			{
				freq = m_Frequencies[m_Frequencies.Length-1];
			}
			index = Array.BinarySearch(m_Frequencies, freq);
			if (index < 0)
			{
				freq = m_Frequencies[~index];
			}
		}
		#endregion

		//===========================================================
		#region Protected methods
		//-----------------------------------------------------------
		/// <summary>
		/// Checks and rewrites the typed text before it is read; the derived boxes add their limits.
		/// </summary>
		protected virtual void LeavePreProcessing(object sender, System.EventArgs e)
		{
		}

		//-----------------------------------------------------------
		/// <summary>
		/// Selects the item showing list entry ItemIndex (the items run in reverse order).
		/// </summary>
		protected virtual void SetSelectedIndex(Object sender, int ItemIndex)
		{
			KTFrequencyBox qt = (KTFrequencyBox)sender;
			qt.SelectedIndex = qt.Items.Count-1-ItemIndex;
		}

		//-----------------------------------------------------------
		protected virtual void FrequencyBox_Leave(object sender, System.EventArgs e)
		{
			// Verification of the user's entries of text into the box
			LeavePreProcessing(sender, e);

			float fTemp = TextToFrequency(Text);
			int index = 1;

			ConvertFrequencyToValue(ref fTemp, ref index);

			if (index < 0)
			{
				index *= -1;
				index--;
			}

			SetSelectedIndex(sender, index);
		}
		#endregion

		//===========================================================
		#region Private methods
		//-----------------------------------------------------------
		/// <summary>
		/// Reads a frequency as the high-pass box does: any "K" means kHz ("1K5" is 1500, "2K"
		/// is 2000, a bare "K" or ".K" or "." is 1000).
		/// </summary>
		private static float TextToFrequency(string text)
		{
			string strTextValue = text.ToUpper();
			int indexK = strTextValue.IndexOf("K");
			float fTemp = 0.0F;

			if (indexK >= 0)
			{
				if ((indexK+1) < strTextValue.Length)
				{
					strTextValue = strTextValue.Replace("K", ".");
				}
				else if (strTextValue == "K" || strTextValue == ".K")
				{
					strTextValue = "1";
				}
				else
				{
					strTextValue = strTextValue.Remove(indexK, 1);
				}

				fTemp = (float) Convert.ToDouble(strTextValue, UK_Format);
				fTemp *= 1000;
			}
			else if (strTextValue == ".")
			{
				fTemp = 1000;
			}
			else
				fTemp = (float) Convert.ToDouble(strTextValue, UK_Format);

			return fTemp;
		}
		#endregion
	}
}
