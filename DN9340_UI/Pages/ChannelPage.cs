using System;
using System.Drawing;
using System.Windows.Forms;

using DN9340Managed;
using KTControls;

namespace DN9340_UI
{
	/// <summary>
	/// A page of one channel in the unit window. It asks the memory for its channel each time
	/// (while the channels are linked channel 2 is channel 1), shows the channel's values and
	/// sets them through the model. Model events come on comms threads, so every refresh goes
	/// through BeginInvoke.
	/// </summary>
	public abstract class ChannelPage : UserControl
	{
		protected CDN9340Memory	m_Memory;
		protected short			m_ChannelID;
		/// <summary>
		/// Set while the controls are being filled from the model, so that their change events
		/// send nothing back.
		/// </summary>
		protected bool			m_bUpdating = false;
		private Label			m_lblName;

		protected ChannelPage(CDN9340Memory Memory, short ChannelID)
		{
			m_Memory = Memory;
			m_ChannelID = ChannelID;
			m_lblName = AddLabel("", 4, 4);
			m_lblName.Font = new Font(Font, FontStyle.Bold);
			Dock = DockStyle.Fill;
			Memory.Channel(ChannelID).OnNamesChanged += new CDN9340Channel.NamesChanged(Channel_OnNamesChanged);
		}

		/// <summary>
		/// The pages of one channel in tagTabName order, each put into its TabPage.
		/// </summary>
		public static ChannelPage[] CreatePages(CDN9340Memory Memory, short ChannelID, TabPage[] Tabs)
		{
			ChannelPage[] pages = { new LevelDelayPage(Memory, ChannelID), new FiltersPage(Memory, ChannelID),
				new ParametricsPage(Memory, ChannelID), new GraphicView(Memory, ChannelID), new DynamicPage(Memory, ChannelID) };
			for(int i = 0; i < pages.Length; i++)
			{
				Tabs[i].Controls.Add(pages[i]);
			}
			return pages;
		}

		public CDN9340Channel Channel
		{
			get { return m_Memory.Channel(m_ChannelID); }
		}

		/// <summary>
		/// Fills the page from the model; callable from any thread.
		/// </summary>
		public void UpdateFromModel()
		{
			if(InvokeRequired)
			{
				if(IsHandleCreated && !IsDisposed)
				{
					BeginInvoke(new MethodInvoker(UpdateFromModel));
				}
				return;
			}
			m_bUpdating = true;
			try
			{
				CDN9340Channel chan = Channel;
				m_lblName.Text = (1 == m_ChannelID ? "A" : "B") + ":  " + chan.LongName + "  (" + chan.ShortName + ")";
				ShowValues(chan);
			}
			finally
			{
				m_bUpdating = false;
			}
		}

		protected abstract void ShowValues(CDN9340Channel Chan);

		/// <summary>
		/// Shows a meter packet of the unit (MeterData layout); the pages with meters override it.
		/// </summary>
		public virtual void ShowMeters(byte[] Data)
		{
		}

		public virtual void MetersOff()
		{
		}

		/// <summary>
		/// Hands a meter packet from the comms thread to the pages on the screen's thread.
		/// </summary>
		public static void ShowMeters(ChannelPage[] Pages, byte[] Data)
		{
			if(Pages[0].IsHandleCreated && !Pages[0].IsDisposed)
			{
				Pages[0].BeginInvoke(new MethodInvoker(delegate
				{
					foreach(ChannelPage page in Pages)
					{
						page.ShowMeters(Data);
					}
				}));
			}
		}

		public static void MetersOff(ChannelPage[] Pages)
		{
			if(Pages[0].IsHandleCreated && !Pages[0].IsDisposed)
			{
				Pages[0].BeginInvoke(new MethodInvoker(delegate
				{
					foreach(ChannelPage page in Pages)
					{
						page.MetersOff();
					}
				}));
			}
		}

		/// <summary>
		/// Item of a meter packet for a channel: the channel A item, moved on by the six bytes
		/// of channel A for channel B. Levels count up to 0xFE (-3 dB); 0 dB (Data_0dB) shows
		/// as the top of the meter.
		/// </summary>
		public static int MeterValue(byte[] Data, short ChannelID, MeterData ChanAItem)
		{
			int index = (int)ChanAItem + (ChannelID - 1) * (int)MeterData.ChanBInputData;
			byte value = Data[index];
			bool isLevel = (ChanAItem == MeterData.ChanAInputData) || (ChanAItem == MeterData.ChanAOutputData);
			if(isLevel && (byte)MeterData.Data_0dB == value)
			{
				return 255;
			}
			return value;
		}

		private void Channel_OnNamesChanged(short Address, short ChanIndex, string ShortName, string LongName)
		{
			UpdateFromModel();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if(Visible)
			{
				UpdateFromModel();
			}
		}

		#region Controls

		protected Label AddLabel(string Text, int X, int Y)
		{
			Label label = new Label();
			label.Text = Text;
			label.AutoSize = true;
			label.Location = new Point(X, Y);
			Controls.Add(label);
			return label;
		}

		protected KTNumeric AddNumeric(int X, int Y, decimal Min, decimal Max, int Decimals, EventHandler Changed)
		{
			KTNumeric num = new KTNumeric();
			num.Location = new Point(X, Y);
			num.Width = 62;
			num.Minimum = Min;
			num.Maximum = Max;
			num.DecimalPlaces = Decimals;
			num.Increment = (0 == Decimals) ? 1m : (1 == Decimals ? 0.1m : 0.02m);
			num.ValueChanged += delegate(object sender, EventArgs e) { if(!m_bUpdating) Changed(sender, e); };
			Controls.Add(num);
			return num;
		}

		protected KTCheckBox AddCheck(string Text, int X, int Y, EventHandler Changed)
		{
			KTCheckBox check = new KTCheckBox();
			check.Text = Text;
			check.AutoSize = true;
			check.Location = new Point(X, Y);
			check.CheckedChanged += delegate(object sender, EventArgs e) { if(!m_bUpdating) Changed(sender, e); };
			Controls.Add(check);
			return check;
		}

		/// <summary>
		/// A list of an enum's names, whose values run from 0, so the selected index is the value.
		/// </summary>
		protected ComboBox AddCombo(int X, int Y, Type EnumType, EventHandler Changed)
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Location = new Point(X, Y);
			combo.Width = 110;
			combo.Items.AddRange(Enum.GetNames(EnumType));
			combo.SelectedIndexChanged += delegate(object sender, EventArgs e) { if(!m_bUpdating) Changed(sender, e); };
			Controls.Add(combo);
			return combo;
		}

		protected static void SetNum(NumericUpDown Num, double Value)
		{
			decimal val = (decimal)Value;
			Num.Value = Math.Max(Num.Minimum, Math.Min(Num.Maximum, Math.Round(val, Num.DecimalPlaces)));
		}

		#endregion
	}
}
