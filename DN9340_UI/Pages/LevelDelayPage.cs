/*
 * Shows and edits one channel's names, gain, delay, mute and bypass, plus the memory-wide link of
 * channels A and B. It also drives the input and output level meters. Edits write into the channel
 * at once. ShowValues copies the model back into the controls, and a mute change raised by the
 * channel refreshes the page. ShowMeters takes raw meter data, and MetersOff blanks both meters.
 */
using System;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;
using KTMeter;

namespace DN9340_UI
{
	/// <summary>
	/// Level/delay page: the channel's names, gain, delay, mute, channel bypass, the link of the
	/// two channels, and its input and output meters.
	/// </summary>
	public class LevelDelayPage : ChannelPage
	{
		private TextBox		m_txtLongName;
		private TextBox		m_txtShortName;
		private KTNumeric	m_numGain;
		private KTNumeric	m_numDelay;
		private KTCheckBox	m_chkMute;
		private KTCheckBox	m_chkBypass;
		private KTCheckBox	m_chkLink;
		private OBRINOInputOutputMeter m_InputMeter;
		private OBRINOInputOutputMeter m_OutputMeter;
		/// <summary>
		/// Caches the last clip state sent to each meter: index 0 is the input meter, 1 is the
		/// output meter.
		/// </summary>
		private bool[]		m_Clip = new bool[2];

		public LevelDelayPage(CDN9340Memory Memory, short ChannelID) : base(Memory, ChannelID)
		{
			AddLabel("Long name", 8, 34);
			m_txtLongName = new TextBox();
			m_txtLongName.SetBounds(90, 31, 130, 20);
			// Validated writes the name when focus leaves the box, not on every keystroke.
			m_txtLongName.Validated += delegate { Channel.LongName = m_txtLongName.Text; };
			AddLabel("Short name", 8, 62);
			m_txtShortName = new TextBox();
			m_txtShortName.SetBounds(90, 59, 40, 20);
			m_txtShortName.MaxLength = 3;
			m_txtShortName.Validated += delegate { Channel.ShortName = m_txtShortName.Text; };
			Controls.Add(m_txtLongName);
			Controls.Add(m_txtShortName);

			AddLabel("Gain (dB)", 8, 100);
			m_numGain = AddNumeric(90, 97, -40.1m, 12m, 1, delegate { Channel.Gain = (float)m_numGain.Value; });
			AddLabel("Delay (ms)", 8, 128);
			m_numDelay = AddNumeric(90, 125, 0m, 1000m, 2, delegate { Channel.Delay = (float)m_numDelay.Value; });
			m_chkMute = AddCheck("Mute", 8, 160, delegate { Channel.Mute = m_chkMute.Checked; });
			m_chkBypass = AddCheck("Bypass channel", 8, 184, delegate { Channel.ByPassChannel = m_chkBypass.Checked; });
			m_chkLink = AddCheck("Link A and B", 8, 208, delegate
			{
				// The link belongs to the memory, not to this channel. Refreshing shows its effect
				// on the page.
				m_Memory.LinkChannels = m_chkLink.Checked;
				UpdateFromModel();
			});

			AddLabel("In", 262, 34);
			m_InputMeter = new OBRINOInputOutputMeter();
			m_InputMeter.SetBounds(260, 52, 16, 125);
			AddLabel("Out", 292, 34);
			m_OutputMeter = new OBRINOInputOutputMeter();
			m_OutputMeter.SetBounds(294, 52, 16, 125);
			Controls.Add(m_InputMeter);
			Controls.Add(m_OutputMeter);
			// Meters start off, with the clip cache cleared to match.
			MetersOff();

			// A mute changed outside this page refreshes it.
			Memory.Channel(ChannelID).OnMuteChanged += delegate { UpdateFromModel(); };
		}

		protected override void ShowValues(CDN9340Channel Chan)
		{
			m_txtLongName.Text = Chan.LongName;
			m_txtShortName.Text = Chan.ShortName;
			SetNum(m_numGain, Chan.Gain);
			SetNum(m_numDelay, Chan.Delay);
			m_chkMute.Checked = Chan.Mute;
			m_chkBypass.Checked = Chan.ByPassChannel;
			m_chkLink.Checked = m_Memory.LinkChannels;
		}

		public override void ShowMeters(byte[] Data)
		{
			m_InputMeter.Level = MeterValue(Data, m_ChannelID, MeterData.ChanAInputData);
			m_OutputMeter.Level = MeterValue(Data, m_ChannelID, MeterData.ChanAOutputData);
			// Any nonzero clip value counts as clipping.
			SetClip(0, m_InputMeter, 0 != MeterValue(Data, m_ChannelID, MeterData.ChanAInputClip));
			SetClip(1, m_OutputMeter, 0 != MeterValue(Data, m_ChannelID, MeterData.ChanAOutputClip));
		}

		public override void MetersOff()
		{
			m_InputMeter.TurnMeterOff();
			m_OutputMeter.TurnMeterOff();
			// Clearing the cache makes the next true clip reading reach the meter again.
			m_Clip[0] = m_Clip[1] = false;
		}

		/// <summary>
		/// The clip light loads its image on every set, so it is set only when it changes.
		/// </summary>
		private void SetClip(int Index, OBRINOInputOutputMeter Meter, bool Clip)
		{
			// Unchanged states are skipped, so the meter is touched only on a transition.
			if(Clip != m_Clip[Index])
			{
				m_Clip[Index] = Clip;
				Meter.Clip = Clip;
			}
		}
	}
}
