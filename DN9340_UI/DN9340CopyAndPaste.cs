/*
 * Shows a dialog where the user picks one source channel and ticks destination channels, then
 * copies the source channel's settings onto each ticked destination and, for units that are not
 * offline, writes the whole unit memory. The NavBarList setter must run before the form loads. It
 * splits incoming bars into unlinked (mono) and linked (stereo) lists, with each source list
 * sharing its wrapper objects with the matching destination list. m_bMonoMode decides which pair
 * of lists every handler reads, and the mono/stereo button rebinds both grids to the other pair.
 * Each time a source row is chosen, the matching destination row (or row pair) gets a height of 0
 * through m_rowHeights, and the destination selection is moved off it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using KTMidas;

namespace DN9340_UI
{
	/// <summary>
	/// Modal-style dialog whose grids bind directly to ArrayLists of channel wrappers; ticking a
	/// destination row edits a wrapper's Ticked flag, and the Apply and OK buttons act on the
	/// ticked wrappers of the current mode only.
	/// </summary>
	public class DN9340CopyAndPaste : System.Windows.Forms.Form
	{
		#region Win Form Variables/Methods
		private System.Windows.Forms.ToolTip m_ToolTips;
		private System.Windows.Forms.Button m_btMonoStereo;
		private System.Windows.Forms.Button m_btOK;
		private System.Windows.Forms.Button m_btCancel;
		private System.Windows.Forms.Button m_btApply;
		private System.Windows.Forms.Button m_btSelectAll;
		private System.Windows.Forms.Button m_btResetAll; 
		private System.Windows.Forms.Label m_lblExplanation;
		private System.Windows.Forms.Label m_lblSourceChannels;
		private System.Windows.Forms.Label m_lblDestination;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Local Variables
		/// <summary>
		/// Source grid; clicks and arrow keys on it choose which channel, or which pair of rows in
		/// stereo mode, is copied from.
		/// </summary>
		private CKT_ColouredDatagrid m_dgSourcelist;
		/// <summary>
		/// Currency manager taken from BindingContext for the list currently bound to the source
		/// grid; replaced on each rebind.
		/// </summary>
		private CurrencyManager m_cmSource;
		/// <summary>
		/// Width given to the long-name column when the grid shows no vertical scrollbar; computed
		/// in InitialiseSourceDatagrid from the grid width minus the fixed columns.
		/// </summary>
		private int m_iDGSourceWidth_NoScrollbar;
		/// <summary>
		/// Same as the no-scrollbar width but also minus the system vertical scrollbar width, so
		/// the last column does not run under the scrollbar.
		/// </summary>
		private int m_iDGSourceWidth_Scrollbar;
		/// <summary>
		/// Destination grid; its "To" column is bound to each wrapper's Ticked flag.
		/// </summary>
		private CKT_DestinationDataGrid m_dgDestinationGrid;
		private CurrencyManager m_cmDest;
		private int m_iDGDestWidth_NoScrollbar;
		private int m_iDGDestWidth_Scrollbar;
		/// <summary>
		/// Sets destination row heights by row index; created after each rebind of the destination
		/// grid, and used by AutoSizeMonoGrid and AutoSizeStereoGrid to give the chosen source row
		/// a height of 0.
		/// </summary>
		private DestinationDataGridRowHeightSetter m_rowHeights;
		#endregion
		private System.Windows.Forms.StatusBar m_StatusBar;

		#region Private Data
		/// <summary>
		/// Mono source and destination lists hold the same wrapper instances in the same sorted
		/// order, so row i means the same channel in both grids.
		/// </summary>
		private ArrayList m_arrMonoNavBarsSource = null;
		private ArrayList m_arrMonoNavBarsDestination = null;
		/// <summary>
		/// Stereo lists hold linked channels; the paging and ticking code treats rows 0/1, 2/3, 4/5
		/// and so on as one linked pair, so the even row is always the first of a pair.
		/// </summary>
		private ArrayList m_arrStereoNavBarsSource = null;
		private ArrayList m_arrStereoNavBarsDestination = null;
		/// <summary>
		/// Table style for the current source binding; a new one is built on every
		/// InitialiseSourceDatagrid call and the last one is disposed in Dispose.
		/// </summary>
		private DataGridTableStyle  m_gsSource = null;
		private CKT_CP_SourceDatagridColouredColumn m_AddressColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_ChannelColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_ShortnameColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_LongnameColumn = null;
		private DataGridTableStyle m_gsDest = null;
		private CKT_CP_SourceDatagridColouredColumn  m_DestAddressColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_DestChannelColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_DestShortnameColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_DestLongnameColumn = null;
		/// <summary>
		/// Boolean column bound to the wrapper property Ticked, shown with the header "To".
		/// </summary>
		private CKT_CP_DestDatagridBool m_DestCopyTo = null;

		/// <summary>
		/// True while the grids show the mono lists, false while they show the stereo lists; every
		/// handler branches on it to pick its lists and its row-pair logic.
		/// </summary>
		private bool m_bMonoMode = true;
		#endregion

		/// <summary>
		/// The four lists are created here so that the NavBarList setter, which only appends, can
		/// be called after construction and before Load.
		/// </summary>
		public DN9340CopyAndPaste()
		{
			InitializeComponent();
			m_arrMonoNavBarsSource = new ArrayList();
			m_arrMonoNavBarsDestination = new ArrayList();
			m_arrStereoNavBarsSource = new ArrayList();
			m_arrStereoNavBarsDestination = new ArrayList();
		}

		/// <summary>
		/// Destination wrappers are disposed through the destination lists only; the source lists
		/// hold the same instances, so each mono or stereo wrapper is disposed once.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (this.m_dgSourcelist != null)
                {
                    // Removing a freshly created delegate works because delegate equality compares
                    // target and method, so this detaches the handler added in the Load handler.
                    this.m_dgSourcelist.OnInterestingKeysPressed -= new CKT_ColouredDatagrid.InterestingKeysPressed(this.m_dgSourcelist_OnInterestingKeysPressed);
                    this.m_dgSourcelist.OnReverseTab -= new CKT_ColouredDatagrid.ReverseTab(this.m_dgSourcelist_OnReverseTab);
                }
                if (this.m_dgDestinationGrid != null)
                {
                    this.m_dgDestinationGrid.OnInterestingKeysPressed -= new CKT_DestinationDataGrid.InterestingKeysPressed(this.m_dgDestinationGrid_OnInterestingKeysPressed);
                    this.m_dgDestinationGrid.OnReverseTab -= new CKT_DestinationDataGrid.ReverseTab(this.m_dgDestinationGrid_OnReverseTab);
                }

				// Table styles are disposed and nulled so a second Dispose call skips them.
				if( m_gsSource != null)
				{
					m_gsSource.Dispose();
					m_gsSource = null;
				}

				if (m_gsDest != null)
				{
					m_gsDest.Dispose();
					m_gsDest = null;
				}
				
				// Each entry is cast to the wrapper type before Dispose; the lists only ever
				// receive wrappers from the NavBarList setter.
				if(m_arrStereoNavBarsDestination != null)
				{
					for(int iLoop=0;iLoop<m_arrStereoNavBarsDestination.Count;iLoop++)
						((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).Dispose();
					m_arrStereoNavBarsDestination.Clear();
					m_arrStereoNavBarsDestination = null;
				}
				
				if(m_arrMonoNavBarsDestination != null)
				{
					for(int iLoop=0;iLoop<m_arrMonoNavBarsDestination.Count;iLoop++)
						((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).Dispose();
					m_arrMonoNavBarsDestination.Clear();
					m_arrMonoNavBarsDestination = null;
				}

				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.m_ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.m_btMonoStereo = new System.Windows.Forms.Button();
            this.m_btOK = new System.Windows.Forms.Button();
            this.m_btCancel = new System.Windows.Forms.Button();
            this.m_btApply = new System.Windows.Forms.Button();
            this.m_btSelectAll = new System.Windows.Forms.Button();
            this.m_btResetAll = new System.Windows.Forms.Button();
            this.m_lblExplanation = new System.Windows.Forms.Label();
            this.m_lblSourceChannels = new System.Windows.Forms.Label();
            this.m_lblDestination = new System.Windows.Forms.Label();
            this.m_dgSourcelist = new DN9340_UI.CKT_ColouredDatagrid();
            this.m_dgDestinationGrid = new DN9340_UI.CKT_DestinationDataGrid();
            this.m_StatusBar = new System.Windows.Forms.StatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.m_dgSourcelist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dgDestinationGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ToolTips
            // 
            this.m_ToolTips.AutoPopDelay = 5000;
            this.m_ToolTips.InitialDelay = 1000;
            this.m_ToolTips.ReshowDelay = 100;
            // 
            // m_btMonoStereo
            // 
            this.m_btMonoStereo.ForeColor = System.Drawing.Color.Black;
            this.m_btMonoStereo.Location = new System.Drawing.Point(232, 432);
            this.m_btMonoStereo.Name = "m_btMonoStereo";
            this.m_btMonoStereo.Size = new System.Drawing.Size(144, 23);
            this.m_btMonoStereo.TabIndex = 7;
            this.m_btMonoStereo.Text = "S&how Stereo Channels";
            this.m_ToolTips.SetToolTip(this.m_btMonoStereo, "Select between individual (Mono) and linked (Stereo) channel lists");
            this.m_btMonoStereo.Click += new System.EventHandler(this.m_btMonoStereo_Click);
            // 
            // m_btOK
            // 
            this.m_btOK.Enabled = false;
            this.m_btOK.ForeColor = System.Drawing.Color.Black;
            this.m_btOK.Location = new System.Drawing.Point(416, 432);
            this.m_btOK.Name = "m_btOK";
            this.m_btOK.Size = new System.Drawing.Size(72, 23);
            this.m_btOK.TabIndex = 8;
            this.m_btOK.Text = "&OK";
            this.m_ToolTips.SetToolTip(this.m_btOK, "Copy Channel data and exit this form");
            this.m_btOK.Click += new System.EventHandler(this.m_btOK_Click);
            // 
            // m_btCancel
            // 
            this.m_btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btCancel.ForeColor = System.Drawing.Color.Black;
            this.m_btCancel.Location = new System.Drawing.Point(560, 432);
            this.m_btCancel.Name = "m_btCancel";
            this.m_btCancel.Size = new System.Drawing.Size(72, 23);
            this.m_btCancel.TabIndex = 10;
            this.m_btCancel.Text = "&Exit";
            this.m_ToolTips.SetToolTip(this.m_btCancel, "Exit without copying any data");
            // 
            // m_btApply
            // 
            this.m_btApply.Enabled = false;
            this.m_btApply.ForeColor = System.Drawing.Color.Black;
            this.m_btApply.Location = new System.Drawing.Point(488, 432);
            this.m_btApply.Name = "m_btApply";
            this.m_btApply.Size = new System.Drawing.Size(72, 23);
            this.m_btApply.TabIndex = 9;
            this.m_btApply.Text = "A&pply";
            this.m_ToolTips.SetToolTip(this.m_btApply, "Apply Changes");
            this.m_btApply.Click += new System.EventHandler(this.m_btApply_Click);
            // 
            // m_btSelectAll
            // 
            this.m_btSelectAll.ForeColor = System.Drawing.Color.Black;
            this.m_btSelectAll.Location = new System.Drawing.Point(480, 40);
            this.m_btSelectAll.Name = "m_btSelectAll";
            this.m_btSelectAll.TabIndex = 5;
            this.m_btSelectAll.Text = "Se&lect All";
            this.m_ToolTips.SetToolTip(this.m_btSelectAll, "Select all the channels in the destination list");
            this.m_btSelectAll.Click += new System.EventHandler(this.m_btSelectAll_Click);
            // 
            // m_btResetAll
            // 
            this.m_btResetAll.ForeColor = System.Drawing.Color.Black;
            this.m_btResetAll.Location = new System.Drawing.Point(555, 40);
            this.m_btResetAll.Name = "m_btResetAll";
            this.m_btResetAll.TabIndex = 6;
            this.m_btResetAll.Text = "&Reset All";
            this.m_ToolTips.SetToolTip(this.m_btResetAll, "Clear all the channels in the destination list");
            this.m_btResetAll.Click += new System.EventHandler(this.m_btResetAll_Click);
            // 
            // m_lblExplanation
            // 
            this.m_lblExplanation.ForeColor = System.Drawing.Color.Black;
            this.m_lblExplanation.Location = new System.Drawing.Point(8, 8);
            this.m_lblExplanation.Name = "m_lblExplanation";
            this.m_lblExplanation.Size = new System.Drawing.Size(624, 23);
            this.m_lblExplanation.TabIndex = 6;
            this.m_lblExplanation.Text = "Choose a channel from Source list and one or more destination channels.";
            this.m_lblExplanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblSourceChannels
            // 
            this.m_lblSourceChannels.ForeColor = System.Drawing.Color.Black;
            this.m_lblSourceChannels.Location = new System.Drawing.Point(8, 40);
            this.m_lblSourceChannels.Name = "m_lblSourceChannels";
            this.m_lblSourceChannels.TabIndex = 1;
            this.m_lblSourceChannels.Text = "&Source Channel(s)";
            this.m_lblSourceChannels.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblDestination
            // 
            this.m_lblDestination.ForeColor = System.Drawing.Color.Black;
            this.m_lblDestination.Location = new System.Drawing.Point(312, 40);
            this.m_lblDestination.Name = "m_lblDestination";
            this.m_lblDestination.Size = new System.Drawing.Size(120, 23);
            this.m_lblDestination.TabIndex = 3;
            this.m_lblDestination.Text = "&Destination Channel(s)";
            this.m_lblDestination.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_dgSourcelist
            // 
            this.m_dgSourcelist.CaptionVisible = false;
            this.m_dgSourcelist.DataMember = "";
            this.m_dgSourcelist.FlatMode = true;
            this.m_dgSourcelist.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.m_dgSourcelist.Location = new System.Drawing.Point(8, 64);
            this.m_dgSourcelist.Name = "m_dgSourcelist";
            this.m_dgSourcelist.ParentRowsVisible = false;
            this.m_dgSourcelist.PreferredRowHeight = 17;
            this.m_dgSourcelist.Size = new System.Drawing.Size(296, 360);
            this.m_dgSourcelist.TabIndex = 2;
            this.m_dgSourcelist.DoubleClick += new System.EventHandler(this.m_dgSourcelist_DoubleClick);
            this.m_dgSourcelist.Click += new System.EventHandler(this.m_dgSourcelist_Click);
            // 
            // m_dgDestinationGrid
            // 
            this.m_dgDestinationGrid.CaptionVisible = false;
            this.m_dgDestinationGrid.DataMember = "";
            this.m_dgDestinationGrid.FlatMode = true;
            this.m_dgDestinationGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.m_dgDestinationGrid.Location = new System.Drawing.Point(312, 64);
            this.m_dgDestinationGrid.Name = "m_dgDestinationGrid";
            this.m_dgDestinationGrid.ParentRowsVisible = false;
            this.m_dgDestinationGrid.PreferredRowHeight = 17;
            this.m_dgDestinationGrid.Size = new System.Drawing.Size(320, 360);
            this.m_dgDestinationGrid.TabIndex = 4;
            this.m_dgDestinationGrid.DoubleClick += new System.EventHandler(this.m_dgDestinationGrid_DoubleClick);
            this.m_dgDestinationGrid.Click += new System.EventHandler(this.m_dgDestinationGrid_Click);
            // 
            // m_StatusBar
            // 
            this.m_StatusBar.Location = new System.Drawing.Point(0, 457);
            this.m_StatusBar.Name = "m_StatusBar";
            this.m_StatusBar.Size = new System.Drawing.Size(640, 22);
            this.m_StatusBar.TabIndex = 11;
            // 
            // DN9340CopyAndPaste
            // 
            this.AcceptButton = this.m_btOK;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_btCancel;
            this.ClientSize = new System.Drawing.Size(640, 479);
            this.Controls.Add(this.m_StatusBar);
            this.Controls.Add(this.m_btResetAll);
            this.Controls.Add(this.m_btSelectAll);
            this.Controls.Add(this.m_dgDestinationGrid);
            this.Controls.Add(this.m_dgSourcelist);
            this.Controls.Add(this.m_lblDestination);
            this.Controls.Add(this.m_lblSourceChannels);
            this.Controls.Add(this.m_lblExplanation);
            this.Controls.Add(this.m_btApply);
            this.Controls.Add(this.m_btCancel);
            this.Controls.Add(this.m_btOK);
            this.Controls.Add(this.m_btMonoStereo);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DN9340CopyAndPaste";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Copy Helix Channels";
            this.Load += new System.EventHandler(this.DN9848CopyAndPaste_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_dgSourcelist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dgDestinationGrid)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Switches between the mono and stereo views. Both grids are unbound first, the mode flag
		/// flips, all ticks in the newly shown list are cleared, the grids are rebound and a new
		/// row-height setter is built. The first row (mono) or first pair (stereo) is then chosen
		/// as the source. OK and Apply are disabled in the finally block because the new view
		/// starts with nothing ticked.
		/// </summary>
		private void m_btMonoStereo_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Table styles must be cleared before rebinding, because the Initialise methods
				// add a new style with the same MappingName (the list type name), and a DataGrid
				// style collection rejects a second style with the same mapping name.
				m_dgSourcelist.TableStyles.Clear();
				m_dgSourcelist.DataSource = null;
				m_dgSourcelist.Refresh();


				m_dgDestinationGrid.TableStyles.Clear();
				m_dgDestinationGrid.DataSource = null;
				m_dgDestinationGrid.Refresh();


				// Unticking the list being switched to, rather than the one being left, means the
				// view always opens with no destination ticked; ticks in the other list remain on
				// their wrappers.
				if(m_bMonoMode)
				{
					m_bMonoMode = false;
					m_btMonoStereo.Text = "S&how Mono Channels";

					// Show stereo ticked channels
					SetStereoChannels(false);
						
					// Both grids are bound to lists of the same type, so the style MappingName
					// matches in each grid.
					InitialiseSourceDatagrid(m_arrStereoNavBarsSource);
					InitialiseDestinationDatagrid(m_arrStereoNavBarsDestination);

					// The setter is rebuilt after rebinding so that it works on the rows of the
					// new data source.
					m_rowHeights = null;
					m_rowHeights = new DestinationDataGridRowHeightSetter(m_dgDestinationGrid);

					// Rows 0 and 1 are the first linked pair; selecting both before sizing makes
					// pair 0/1 the source and gives destination rows 0 and 1 a height of 0.
					if(m_arrStereoNavBarsSource.Count>0)
					{
						// Ensure that empty rows are shown as such.
						// This must be done before the select to ensure the rows are auto sized correctly.
						m_dgSourcelist.Select(0);
						m_dgSourcelist.Select(1);
						m_dgDestinationGrid.Select(0);
						m_dgDestinationGrid.Select(1);
						
						// Auto fit the window. 
						AutoSizeStereoGrid(m_arrStereoNavBarsSource.Count,0);
					}
				}
				else
				{
					m_bMonoMode = true;
					m_btMonoStereo.Text = "S&how Stereo Channels";

					// show mono ticked channels
					SetMonoChannels(false);

					InitialiseSourceDatagrid(m_arrMonoNavBarsSource);
					InitialiseDestinationDatagrid(m_arrMonoNavBarsDestination);

					m_rowHeights = null;
					m_rowHeights = new DestinationDataGridRowHeightSetter(m_dgDestinationGrid);

					// With an empty list nothing is selected or sized, so Select on a missing row
					// is never attempted.
					if(m_arrMonoNavBarsSource.Count > 0)
					{
						// Ensure that empty rows are shown as such.
						// This must be done before the select to ensure the rows are auto sized correctly.
						m_dgSourcelist.Select(0);
						m_dgDestinationGrid.Select(0);

						// Auto fit the window. 
						AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,0);
					}

				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Initialising Copy Channel Form");
			}
			finally
			{
				// Runs after both success and a logged failure, so the buttons stay disabled until
				// UpdateButtons finds a tick again.
				m_btApply.Enabled = false;
				m_btOK.Enabled = false;
			}
		}

		/// <summary>
		/// Sets Ticked on every stereo destination wrapper; the source list shares these objects,
		/// so the source rows change as well. An empty list leaves nothing to change.
		/// </summary>
		private void SetStereoChannels(bool bValue)
		{
			if(m_arrStereoNavBarsDestination.Count > 0)
			{
				// update the page
				foreach(COBRINOMonoChannel NavBar in m_arrStereoNavBarsDestination)
					NavBar.Ticked = bValue;
			}	
		}

		private void SetMonoChannels(bool bValue)
		{
			if(m_arrMonoNavBarsDestination.Count > 0)
			{
				// update the page
				foreach(COBRINOMonoChannel NavBar in m_arrMonoNavBarsDestination)
					NavBar.Ticked = bValue;
			}	
		}

		/// <summary>
		/// Hooks the grids' custom key and reverse-tab events, then picks the first view. With no
		/// mono channels it calls the toggle handler once, which moves from mono into stereo mode,
		/// and locks the button there. Otherwise it opens in mono mode with the first row as
		/// source.
		/// </summary>
		private void DN9848CopyAndPaste_Load(object sender, System.EventArgs e)
		{
			// Handle the interesting keys presses pressed event.
			m_dgSourcelist.OnInterestingKeysPressed += new DN9340_UI.CKT_ColouredDatagrid.InterestingKeysPressed(m_dgSourcelist_OnInterestingKeysPressed);
			m_dgDestinationGrid.OnInterestingKeysPressed += new DN9340_UI.CKT_DestinationDataGrid.InterestingKeysPressed(m_dgDestinationGrid_OnInterestingKeysPressed);

			// Handle the reverse tab events on the datagrids.
			m_dgSourcelist.OnReverseTab += new DN9340_UI.CKT_ColouredDatagrid.ReverseTab(m_dgSourcelist_OnReverseTab);
			m_dgDestinationGrid.OnReverseTab += new DN9340_UI.CKT_DestinationDataGrid.ReverseTab(m_dgDestinationGrid_OnReverseTab);

			// Sender and event args are not read by the toggle handler, so passing null is enough
			// to switch to stereo; this also applies when both lists are empty, in which case the
			// stereo grids bind to empty lists.
			if(m_arrMonoNavBarsSource.Count == 0)
			{	
				m_btMonoStereo_Click(null,null);
				m_btMonoStereo.Enabled = false;
			}
			else if(m_arrStereoNavBarsDestination.Count <= 2)
			{
				// Two or fewer stereo entries means at most one linked pair; in stereo view that
				// pair would be the source and its own destination rows would get a height of 0,
				// so the toggle is disabled and only mono is offered.
				m_btMonoStereo.Enabled = false;

				InitialiseSourceDatagrid(m_arrMonoNavBarsSource);
				InitialiseDestinationDatagrid(m_arrMonoNavBarsDestination);
				
				m_rowHeights = new DestinationDataGridRowHeightSetter(m_dgDestinationGrid);
				
				// Ensure that empty rows are shown as such.
				// This must be done before the select to ensure the rows are auto sized correctly.
				m_dgSourcelist.Select(0);
				m_dgDestinationGrid.Select(0);
				
				// Auto fit the window. 
				AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,0);
			}
			else
			{
				// Both kinds of channel are present, so the toggle stays enabled and the dialog
				// opens in mono view with row 0 as source.
				InitialiseSourceDatagrid(m_arrMonoNavBarsSource);
				InitialiseDestinationDatagrid(m_arrMonoNavBarsDestination);
				
				m_rowHeights = new DestinationDataGridRowHeightSetter(m_dgDestinationGrid);
				
				// Ensure that empty rows are shown as such.
				// This must be done before the select to ensure the rows are auto sized correctly.
				m_dgSourcelist.Select(0);
				m_dgDestinationGrid.Select(0);
				
				// Auto fit the window. 
				AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,0);
			}
		}

		/// <summary>
		/// Sorts the incoming bars into mono and stereo lists. The source list and the destination
		/// list share the same COBRINOMonoChannel instances, so ticking a destination row
		/// changes the object the source list also holds. Each set appends to these lists and does
		/// not clear them first.
		/// </summary>
		public ArrayList NavBarList
		{
			set
			{
                try
                {
                    // Each call appends to the existing lists; setting the property twice with the
                    // same bars adds each channel twice. A null value throws inside the try and is
                    // only logged.
                    foreach (object navBar in value)
                    {
                        // this will be a mix of DN9340NavBars and other unit NavBars,
                        // so check that it's the right type !
                        if (navBar is DN9340NavBar)
                        {
                            // LinkedChannel decides the list: linked channels go to the stereo
                            // pair of lists, all others to the mono pair.
                            if (((DN9340NavBar)navBar).LinkedChannel)
                            {
                                // One wrapper is added to both the source and the destination
                                // list, so ticking in the destination grid and reading in the
                                // source grid touch the same object.
                                COBRINOMonoChannel mono = new COBRINOMonoChannel((DN9340NavBar)navBar);
                                m_arrStereoNavBarsSource.Add(mono);
                                m_arrStereoNavBarsDestination.Add(mono);
                            }
                            else
                            {
                                COBRINOMonoChannel mono = new COBRINOMonoChannel((DN9340NavBar)navBar);
                                m_arrMonoNavBarsSource.Add(mono);
                                m_arrMonoNavBarsDestination.Add(mono);
                            }
                        }
                    }

                    // Sort the arraylists into address order.
                    m_arrStereoNavBarsSource.Sort(new COBRINOChannelComparer());
                    // Source and destination lists of each kind hold the same objects and are
                    // sorted by the same comparer, so row i is expected to be the same channel in
                    // both grids; ApplyCopyAndPaste and the AutoSize methods compare indices
                    // across the two grids on that basis.
                    m_arrStereoNavBarsDestination.Sort(new COBRINOChannelComparer());
                    m_arrMonoNavBarsSource.Sort(new COBRINOChannelComparer());
                    m_arrMonoNavBarsDestination.Sort(new COBRINOChannelComparer());
                }
                catch (Exception ex)
                {
                    CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Assigning Units to Copy Channels Form");
                }
			}
		}

		/// <summary>
		/// This function sets up the colour coded datagrid in the Source Channel list
		/// </summary>
		private void InitialiseSourceDatagrid(ArrayList Source)
		{
			// Builds a table style mapped by the list's type name, which is how a DataGrid matches
			// a style to an ArrayList data source. It then adds the four coloured columns bound to
			// the wrapper properties Address, Channel, ShortName and LongName, binds the list and
			// sets the long-name width for the current scrollbar state. Errors are logged and
			// leave the grid partly set up.
			try
			{
				// Set the source channel datagrid appearance.
				m_dgSourcelist.BackgroundColor = Color.WhiteSmoke;
				m_dgSourcelist.RowHeadersVisible = false;

				m_gsSource = new DataGridTableStyle();
				m_gsSource.MappingName = Source.GetType().Name;
				m_gsSource.RowHeadersVisible = false;
				m_gsSource.BackColor = Color.Ivory;
				m_gsSource.AlternatingBackColor=Color.FromArgb(242,231,210);
				m_gsSource.GridLineStyle = DataGridLineStyle.None;


				m_AddressColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_AddressColumn.MappingName = "Address";
				m_AddressColumn.HeaderText = "Addr";
				m_AddressColumn.Alignment = HorizontalAlignment.Center;
				m_AddressColumn.Width = 30;
				m_gsSource.GridColumnStyles.Add(m_AddressColumn);

				m_ChannelColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_ChannelColumn.MappingName = "Channel";
				m_ChannelColumn.HeaderText = "Channel";
				m_ChannelColumn.Alignment = HorizontalAlignment.Center;
				m_ChannelColumn.Width = 30;
				m_gsSource.GridColumnStyles.Add(m_ChannelColumn);

				m_ShortnameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_ShortnameColumn.MappingName = "ShortName";
				m_ShortnameColumn.HeaderText = "Short";
				m_ShortnameColumn.Alignment = HorizontalAlignment.Left;
				m_ShortnameColumn.Width = 50;
				m_gsSource.GridColumnStyles.Add(m_ShortnameColumn);

				// With the designer width of 296: 296 - 30 - 30 - 50 - 4 = 182 pixels for the long
				// name; with a 17-pixel system scrollbar the scrolling width is 182 - 17 = 165.
				m_iDGSourceWidth_NoScrollbar = m_dgSourcelist.Width - m_AddressColumn.Width - m_ChannelColumn.Width - m_ShortnameColumn.Width - 4;
				m_iDGSourceWidth_Scrollbar = m_dgSourcelist.Width - m_AddressColumn.Width - m_ChannelColumn.Width - m_ShortnameColumn.Width - 4 - SystemInformation.VerticalScrollBarWidth;

				
				m_LongnameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_LongnameColumn.MappingName = "LongName";
				m_LongnameColumn.HeaderText = "Long Name";
				m_LongnameColumn.Alignment = HorizontalAlignment.Left;
				// The no-scrollbar width is a starting value; CheckSourceScrolling below corrects
				// it once the rows are bound and the scrollbar state is known.
				m_LongnameColumn.Width = m_iDGSourceWidth_NoScrollbar;
				m_gsSource.GridColumnStyles.Add(m_LongnameColumn);

				m_dgSourcelist.TableStyles.Add(m_gsSource);

				// Refreshing the list's currency manager before binding makes the grid read the
				// current contents and order of the list.
				m_cmSource = (System.Windows.Forms.CurrencyManager)this.BindingContext[Source];
				m_cmSource.Refresh();

				// The style is added before DataSource is set, so the grid picks up the custom
				// columns when it binds.
				m_dgSourcelist.DataSource = Source;
				m_dgSourcelist.Refresh();

				CheckSourceScrolling();
			}
			catch (Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Initialising Source Channel View");
			}
		}

		/// <summary>
		/// Gives the long-name column whichever precomputed width fits the grid's current scrollbar
		/// state. It only calls UpdateGridStyles when the width actually changed, so repeated calls
		/// with no change cause no relayout.
		/// </summary>
		private void CheckSourceScrolling()
		{
			bool bForceUpdate = false;

			// check if datagrid scrollbar has become active or inactive
			if(true == m_dgSourcelist.ScrollbarVisible)
			{
				// If we have scrollbars, we need to set the grid to not overlap
				if(m_iDGSourceWidth_Scrollbar!=m_LongnameColumn.Width)
				{
					// update table style
					m_LongnameColumn.Width = m_iDGSourceWidth_Scrollbar;
					bForceUpdate = true;
				}
			}
			else
			{
				// If we have no scrollbars we need to set the grid to overlap
				if(m_iDGSourceWidth_NoScrollbar!=m_LongnameColumn.Width)
				{
					// update table style
					m_LongnameColumn.Width = m_iDGSourceWidth_NoScrollbar;
					bForceUpdate = true;
				}

			}

			if(bForceUpdate)
				m_dgSourcelist.UpdateGridStyles();
		}

		/// <summary>
		/// Same width check as CheckSourceScrolling, using the destination grid and the destination
		/// widths.
		/// </summary>
		private void CheckDestinationScrolling()
		{
            bool bForceUpdate = false;

			// check if datagrid scrollbar has become active or inactive
			if(true == m_dgDestinationGrid.ScrollbarVisible)
			{
				// If we have scrollbars, we need to set the grid to not overlap
				if(m_iDGDestWidth_Scrollbar!=m_DestLongnameColumn.Width)
				{
					// update table style
					m_DestLongnameColumn.Width = m_iDGDestWidth_Scrollbar;
					bForceUpdate = true;
				}

			}
			else
			{
				// If we have no scrollbars we need to set the grid to overlap
				if(m_iDGDestWidth_NoScrollbar!=m_DestLongnameColumn.Width )
				{
					// update table style
					m_DestLongnameColumn.Width = m_iDGDestWidth_NoScrollbar;
					bForceUpdate = true;
				}
			}

			if(bForceUpdate)
				m_dgDestinationGrid.UpdateGridStyles();
		}

		/// <summary>
		/// This function sets up the colour coded datagrid in the Destination Channel list
		/// </summary>
		private void InitialiseDestinationDatagrid(ArrayList Destination)
		{
			// Set the destination channel datagrid appearance.
			try
			{
				// Builds the destination style in the same way as the source style, with an extra
				// 20-pixel Ticked column first. With the designer width of 320, the long name gets
				// 320 - 20 - 30 - 30 - 50 - 4 = 186 pixels without a scrollbar, or 186 minus the
				// system scrollbar width with one.
				m_dgDestinationGrid.BackgroundColor = Color.WhiteSmoke;
				m_dgDestinationGrid.RowHeadersVisible = false;

				m_gsDest = new DataGridTableStyle();
				m_gsDest.MappingName = Destination.GetType().Name;
				m_gsDest.RowHeadersVisible = false;
				m_gsDest.BackColor = Color.Ivory;
				m_gsDest.AlternatingBackColor=Color.FromArgb(242,231,210);
				m_gsDest.GridLineStyle = DataGridLineStyle.None;

				m_DestCopyTo = new CKT_CP_DestDatagridBool();
				m_DestCopyTo.MappingName = "Ticked";
				m_DestCopyTo.HeaderText = "To";
				m_DestCopyTo.Alignment = HorizontalAlignment.Center;
				m_DestCopyTo.Width = 20;
				m_gsDest.GridColumnStyles.Add(m_DestCopyTo);

				m_DestAddressColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_DestAddressColumn.MappingName = "Address";
				m_DestAddressColumn.HeaderText = "Addr";
				m_DestAddressColumn.Alignment = HorizontalAlignment.Center;
				m_DestAddressColumn.Width = 30;
				m_gsDest.GridColumnStyles.Add(m_DestAddressColumn);

				m_DestChannelColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_DestChannelColumn.MappingName = "Channel";
				m_DestChannelColumn.HeaderText = "Channel";
				m_DestChannelColumn.Alignment = HorizontalAlignment.Center;
				m_DestChannelColumn.Width = 30;
				m_gsDest.GridColumnStyles.Add(m_DestChannelColumn);

				m_DestShortnameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_DestShortnameColumn.MappingName = "ShortName";
				m_DestShortnameColumn.HeaderText = "Short";
				m_DestShortnameColumn.Alignment = HorizontalAlignment.Left;
				m_DestShortnameColumn.Width = 50;
				m_gsDest.GridColumnStyles.Add(m_DestShortnameColumn);

				m_iDGDestWidth_NoScrollbar = m_dgDestinationGrid.Width - m_DestCopyTo.Width - m_DestAddressColumn.Width - m_DestChannelColumn.Width - m_DestShortnameColumn.Width - 4;
				m_iDGDestWidth_Scrollbar = m_dgDestinationGrid.Width - m_DestCopyTo.Width - m_DestAddressColumn.Width - m_DestChannelColumn.Width - m_DestShortnameColumn.Width - 4 - SystemInformation.VerticalScrollBarWidth;

				m_DestLongnameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_DestLongnameColumn.MappingName = "LongName";
				m_DestLongnameColumn.HeaderText = "Long Name";
				m_DestLongnameColumn.Alignment = HorizontalAlignment.Left;
				m_DestLongnameColumn.Width = m_iDGSourceWidth_NoScrollbar;
				m_gsDest.GridColumnStyles.Add(m_DestLongnameColumn);

				m_dgDestinationGrid.TableStyles.Add(m_gsDest);

				m_cmDest = (System.Windows.Forms.CurrencyManager)this.BindingContext[Destination];
				m_cmDest.Refresh();
				
				m_dgDestinationGrid.DataSource = Destination;
				m_dgDestinationGrid.Refresh();

				CheckDestinationScrolling();
			}
			catch (Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Initialising Destination Channel View");
			}
		}

		/// <summary>
		/// Only clicks that land on a cell change the source. In mono mode the clicked row becomes
		/// the source. In stereo mode the clicked row and its partner are both selected: an even
		/// row pairs with the next one, an odd row with the previous one. AutoSizeStereoGrid always
		/// receives the even row. For example, clicking row 5 selects rows 5 and 4 and sizes the
		/// grid for pair 4/5.
		/// </summary>
		private void m_dgSourcelist_Click(object sender, System.EventArgs e)
		{ 
			try
			{	// Because we only have 1 column of actual data, if we select any column other than the first
				// one, the .SelectedItem property doesn't get updated.
				if(m_dgSourcelist.HitTest(m_dgSourcelist.PointToClient(Control.MousePosition)).Type == System.Windows.Forms.DataGrid.HitTestType.Cell)
				{		
					int SelectedItem = m_dgSourcelist.CurrentCell.RowNumber;
					if(m_bMonoMode)
					{
						if(m_dgSourcelist == (CKT_ColouredDatagrid)sender)
						{
							m_dgSourcelist.Select(SelectedItem);
							AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,SelectedItem);
						}
					}
					else
					{
						m_dgSourcelist.Select(SelectedItem);
						
						if(SelectedItem % 2 == 0)
						{
							m_dgSourcelist.Select(SelectedItem+1);
							AutoSizeStereoGrid(m_arrStereoNavBarsSource.Count,SelectedItem);
						}
						else
						{
							m_dgSourcelist.Select(SelectedItem-1);
							AutoSizeStereoGrid(m_arrStereoNavBarsSource.Count,SelectedItem-1);
						}
					}
				}

				m_dgSourcelist.Invalidate();
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
			}
		}

		/// <summary>
		/// Toggles the clicked destination row; in stereo mode it also toggles the partner row
		/// (even with next, odd with previous). Toggling keeps a pair matching only when both rows
		/// started with the same value, which Select All, Reset All and the mode switch ensure by
		/// setting both. A missing partner row is caught and logged. The buttons are re-evaluated
		/// afterwards.
		/// </summary>
		private void m_dgDestinationGrid_Click(object sender, System.EventArgs e)
		{
			int SelectedItem = m_dgDestinationGrid.CurrentCell.RowNumber;
			if(m_dgDestinationGrid.HitTest(m_dgDestinationGrid.PointToClient(Control.MousePosition)).Type == System.Windows.Forms.DataGrid.HitTestType.Cell)
			{
				//This means that a cell in the channel has been clicked, so toggle the entire channel

				if(m_bMonoMode)
				{
					// tick and select
					((COBRINOMonoChannel)m_arrMonoNavBarsDestination[SelectedItem]).ToggleTicked();
					m_dgDestinationGrid.Select(SelectedItem);
				}
				else
				{
					// stereo tick
					((COBRINOMonoChannel)m_arrStereoNavBarsDestination[SelectedItem]).ToggleTicked();							
					m_dgDestinationGrid.Select(SelectedItem);

					try
					{
						if (SelectedItem % 2 == 0)
						{
							((COBRINOMonoChannel)m_arrStereoNavBarsDestination[SelectedItem+1]).ToggleTicked();
							m_dgDestinationGrid.Select(SelectedItem+1);
						}
						else
						{
							((COBRINOMonoChannel)m_arrStereoNavBarsDestination[SelectedItem-1]).ToggleTicked();
							m_dgDestinationGrid.Select(SelectedItem-1);
						}
					}
					catch(Exception ex)
					{
						CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
					}
				}				
			}

			m_dgDestinationGrid.Invalidate();
			UpdateButtons(); // will update if something is ticked
		}

		/// <summary>
		/// Enables OK and Apply only if at least one wrapper in the current mode's destination list
		/// is ticked; an empty list or no ticks disables both. Ticks left in the other mode's list
		/// are ignored.
		/// </summary>
		private void UpdateButtons()
		{
			// Stop apply and OK being available if there isn't anything to copy to.
			bool bEnableOK = false;
			if(m_bMonoMode)
			{
				// check if anything is ticked
				if(m_arrMonoNavBarsDestination.Count>0)
				{
					foreach(COBRINOMonoChannel Mono in m_arrMonoNavBarsDestination)
					{
						if(Mono.Ticked)
						{
							bEnableOK = true;
							break;
						}
					}
				}
			}
			else
			{
				if(m_arrStereoNavBarsDestination.Count>0)
				{
					foreach(COBRINOMonoChannel Mono in m_arrStereoNavBarsDestination)
					{
						if(Mono.Ticked)
						{
							bEnableOK = true;
							break;
						}
					}
				}
			}

			m_btOK.Enabled = bEnableOK;
			m_btApply.Enabled = bEnableOK;
		}

		/// <summary>
		/// Ticks every destination in the current view, including the row that matches the source;
		/// ApplyCopyAndPaste skips that row by index.
		/// </summary>
		private void m_btSelectAll_Click(object sender, System.EventArgs e)
		{ 
			if(m_bMonoMode)
				SetMonoChannels(true);
			else
				SetStereoChannels(true);

			UpdateButtons();
			m_dgDestinationGrid.Invalidate();
		}

		/// <summary>
		/// Also called with null arguments after Apply, so that a finished copy leaves nothing
		/// ticked and the buttons disabled.
		/// </summary>
		private void m_btResetAll_Click(object sender, System.EventArgs e)
		{
			if(m_bMonoMode)
				SetMonoChannels(false);
			else
				SetStereoChannels(false);

			UpdateButtons();
			m_dgDestinationGrid.Invalidate();					
		}

		/// <summary>
		/// Asks for confirmation, with No as the default button. On Yes it runs the copy and then
		/// clears all ticks while keeping the dialog open. DoEvents lets queued messages, such as
		/// repainting behind the closed message box, run before the wait cursor is shown. The
		/// finally block restores the cursor and reactivates the form whether or not the copy ran.
		/// </summary>
		private void m_btApply_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = DialogResult.No;
			
			try
			{
				StringBuilder sbMessage = new StringBuilder("Are you sure you want to copy the channel data into the list of channels?\n");
				sbMessage.Append("Continue?");
				dr = MessageBox.Show(this.Parent, sbMessage.ToString(),
									 "Copy EQ Channel to Destination(s)",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

				if(DialogResult.Yes == dr)
				{
					Application.DoEvents();
					Cursor.Current = Cursors.WaitCursor;

					ApplyCopyAndPaste();
					m_btResetAll_Click(null,null);
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Copy Channels to Destination");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				// Reactivate this form.
				this.Activate();
			}
		}

		/// <summary>
		/// Same confirmation as Apply, but after a copy the form closes instead of clearing ticks;
		/// answering No leaves the form open with its ticks intact.
		/// </summary>
		private void m_btOK_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = DialogResult.No;
			try
			{
				StringBuilder sbMessage = new StringBuilder("Are you sure you want to copy the channel data in to the list of channels?\n");
				sbMessage.Append("Continue?");
				dr = MessageBox.Show(this.Parent, sbMessage.ToString(),
									 "Copy EQ Channel to Destination(s)",
									 MessageBoxButtons.YesNo,
									 MessageBoxIcon.Question,
									 MessageBoxDefaultButton.Button2);

				if(DialogResult.Yes == dr)
				{
					Application.DoEvents();
					Cursor.Current = Cursors.WaitCursor;

					ApplyCopyAndPaste();
					this.Close();
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Copy Channels to Destination");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Copies the chosen source onto every ticked destination of the current mode, skipping the
		/// source itself and reporting units whose status is Unavailable. Offline units still
		/// receive the cloned data and the form update but no memory write. Any exception not
		/// handled inside is logged and ends the whole pass, so destinations after the failing one
		/// are not processed.
		/// </summary>
		private void ApplyCopyAndPaste()
		{
			try
			{
				if(m_bMonoMode)
				{
					// In mono mode the source is the source grid's current cell row, not its
					// selection.
					int SelectedSource = m_dgSourcelist.CurrentCell.RowNumber;

					short sMode = 1;

					for(int iLoop=0;iLoop<m_arrMonoNavBarsDestination.Count;iLoop++)
					{
						// Every destination's form, ticked or not, has its active channel number
						// read and its deactivate delegate called; the number read here is later
						// passed to UpdateParentForm. The initial value of 1 is always overwritten
						// before use.
						sMode = ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetForm.Memory.ActiveChannelNumber;
						((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetForm.m_DelegateDeactivateMeLights();

						if(((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).Ticked)
						{
							// make sure we aren't clobbering this in the process
							if(SelectedSource != iLoop)
							{
								// Unavailable skips the clone entirely and only informs the user;
								// any other status, including Offline, goes on to the clone.
								if (DN9340Managed.eDeviceStatus.Unavailable == ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetUnit.Online)
								{
									// When both channels of the unit are ticked, report the unit only once.
									if ("A" == ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).Channel && ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop+1]).Ticked)
										iLoop++;

									// tell user !
									MessageBox.Show("Unable to copy data to Unavailable Unit on address " + ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.UnitAddress + ".\nPlease check the connections between the unit and PC.", "Unit Unavailable");
								}
								else
								{
                                    // A failed clone shows a message but does not stop the loop;
                                    // the destination's form is still updated afterwards.
                                    try
                                    {
                                        ((COBRINOMonoChannel)m_arrMonoNavBarsSource[SelectedSource]).NavBar.TargetChannel.Clone(((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetChannel);
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("Mono Clone Failed");
                                    }

									((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.UpdateParentForm(sMode);
							
									// Only units that are not Offline get their memory written.
									// Example: source row 0, rows 2 ("A") and 3 ("B") of one unit
									// ticked. Row 2 is cloned but does not send, row 3 is cloned
									// and sends once. If row 3 were the source, row 2 would send
									// itself.
									if(((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetUnit.Online != DN9340Managed.eDeviceStatus.Offline)
									{
										// When the "B" channel of the same unit is also ticked, it sends the unit memory.
										bool bSendValues = true;
										// When "B" of the same unit is also ticked and is not the
										// source, the send is left to the "B" pass, so the unit
										// memory is sent once, after both channels have been
										// cloned. SetAllValues writes the whole unit, so sending on
										// "A" as well would only repeat it.
										if ("A" == ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).Channel && ((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop+1]).Ticked && SelectedSource != iLoop+1)
											bSendValues = false;

										// Copy the unit memory
										if (bSendValues)
											((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetUnit.Memory.SetAllValues();
										((COBRINOMonoChannel)m_arrMonoNavBarsDestination[iLoop]).NavBar.TargetForm.m_DelegateDeactivateMeLights();
									}
								}
							}
						}
					}				
				}
				else
				{
					// In stereo mode the source is the lowest selected row of the source grid,
					// which the selection code keeps on the even row of a pair; -1 means nothing
					// is selected and nothing is copied.
					int iSourceSelectedItem = -1; 

					for (int iLoop = 0; iLoop < m_arrStereoNavBarsSource.Count; iLoop++)
					{
						if (m_dgSourcelist.IsSelected(iLoop))
						{
							iSourceSelectedItem = iLoop;
							break;
						}
					}

					short sMode = 1;

					if(iSourceSelectedItem != -1)
					{
						for(int iLoop=0;iLoop<m_arrStereoNavBarsDestination.Count;iLoop++)
						{
							// As in mono mode, the active channel number is read and the
							// deactivate delegate is called for every destination row before the
							// tick is checked.
							sMode = ((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetForm.Memory.ActiveChannelNumber;
							((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetForm.m_DelegateDeactivateMeLights();
	
							if(((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).Ticked)
							{
								if(iSourceSelectedItem != iLoop)
								{
									// Rows equal to the source pair's first or second row are
									// never copied into.
									if (iSourceSelectedItem+1 != iLoop)
									{
										// Example: source pair 0/1 and destination pair 4/5
										// ticked. At row 4 the source's row 0 channel is cloned
										// into row 4's channel and the post-increment moves iLoop
										// to 5. The form update and memory write then go through
										// row 5's bar, and the loop continues at row 6. An
										// unavailable unit has its partner row skipped by the
										// increment below.
										if(DN9340Managed.eDeviceStatus.Unavailable == ((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetUnit.Online)
										{
											// tell user !
											MessageBox.Show("Unable to copy data to Unavailable Unit on address " + ((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.UnitAddress + ".\nPlease check the connections between the unit and PC.", "Unit Unavailable");
											iLoop++;
										}
										else
										{
											((COBRINOMonoChannel)m_arrStereoNavBarsSource[iSourceSelectedItem]).NavBar.TargetChannel.Clone(((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop++]).NavBar.TargetChannel);
											((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.UpdateParentForm(sMode);
							
											// Same Offline rule as in mono mode; the memory write
											// covers the whole unit, so one write per pair is
											// enough.
											if(((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetUnit.Online != DN9340Managed.eDeviceStatus.Offline)
											{
												((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetUnit.Memory.SetAllValues();
												((COBRINOMonoChannel)m_arrStereoNavBarsDestination[iLoop]).NavBar.TargetForm.m_DelegateDeactivateMeLights();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Copy Channels to Destination");
			}
		}

		/// <summary>
		/// Arrow keys move the source selection (by one row in mono mode, by one pair in stereo
		/// mode) and re-size the destination rows; Tab moves focus forward. SelectedItem is
		/// captured before the move and is the value passed to the AutoSize calls here.
		/// </summary>
		private void m_dgSourcelist_OnInterestingKeysPressed(Keys KeyPressed)
		{		
			int SelectedItem = m_dgSourcelist.CurrentCell.RowNumber;
			try
			{
				if(KeyPressed == Keys.Up)
				{
					if(m_bMonoMode)
					{
						COBRINOStaticFunctions.UpSingleDatagridCursor(SelectedItem, m_arrMonoNavBarsSource.Count, m_dgSourcelist);
						AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,SelectedItem);
					}
					else
					{
						UpStereoDatagridCursor(m_arrStereoNavBarsSource.Count,m_dgSourcelist);
						AutoSizeStereoGrid(m_arrStereoNavBarsSource.Count,SelectedItem);
					}
				}
				else if(KeyPressed == Keys.Down)
				{
					if(m_bMonoMode)
					{
						COBRINOStaticFunctions.DownSingleDatagridCursor(SelectedItem, m_arrMonoNavBarsSource.Count, m_dgSourcelist);
						AutoSizeMonoGrid(m_arrMonoNavBarsSource.Count,SelectedItem);
					}
					else
					{
						DownStereoDatagridCursor(m_arrStereoNavBarsSource.Count,m_dgSourcelist);
						AutoSizeStereoGrid(m_arrStereoNavBarsSource.Count,SelectedItem);
					}
				}
				else if(KeyPressed == Keys.Tab)
				{
					// Tab is raised as a custom event by the grid, so focus has to be moved on
					// explicitly here.
					this.SelectNextControl(m_dgSourcelist,true,true,true,true);
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
			}
		}

		/// <summary>
		/// Moves the selected pair up by one pair and wraps from the top pair to the bottom pair;
		/// with nothing selected it selects the first pair. Example with 8 rows: pair 4/5 becomes
		/// pair 2/3, and pair 0/1 becomes pair 6/7.
		/// </summary>
		private void UpStereoDatagridCursor(int count, DataGrid grid)
		{
			int SelectedChannel = -1;
			try
			{
				SelectedChannel = GetFirstStereoChannelSelected(grid,count);
				
				// We only have to do anything if we aren't at the top channel (or none selected, ie all shown)
				// None selected (-1) is left as it is and handled below.
				if(SelectedChannel % 2 == 1)
				{
					// An odd first selected row is moved back to the even row that starts its
					// pair. The C# remainder of -1 by 2 is -1, so "none selected" never enters
					// this branch and stays -1.
					SelectedChannel--;
					if(SelectedChannel < 0)
						SelectedChannel = 0;
				}

				// The pair being left is unselected and sized first; the later AutoSizeStereoGrid
				// call for the new pair overwrites the row heights, so the final heights follow
				// the new pair.
				if(SelectedChannel != -1)
				{
					// First we have to unselect the pair that was previously selected
					grid.UnSelect(SelectedChannel);
					grid.UnSelect(SelectedChannel+1);
					AutoSizeStereoGrid(count,SelectedChannel);
				}

				// A DataGridCell is built as (row, column); setting CurrentCell moves the grid's
				// cursor to the chosen pair's first row before the pair is highlighted.
				if(SelectedChannel == -1)
				{
					grid.CurrentCell = new DataGridCell(0,0);
					grid.Select(0);
					grid.Select(1);

					// Autosize
					AutoSizeStereoGrid(count,0);
				}
				else if(SelectedChannel == 0)
				{
					// move to the bottom pair
					grid.CurrentCell = new DataGridCell(count-2,0);
					grid.Select(count-2);
					grid.Select(count-1);						

					// Autosize
					AutoSizeStereoGrid(count,count-2);
				}
				else
				{
					// move up one channel pair
					grid.CurrentCell = new DataGridCell(SelectedChannel-2,0);
					grid.Select(SelectedChannel-1);	// Opposite way round so that you are always left with outline on odd (r) channel. Makes things synch easier.
					grid.Select(SelectedChannel-2);

					// Autosize
					AutoSizeStereoGrid(count,SelectedChannel-2);
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
			}
			finally
			{
				// Put in this sleep to stop it not flashing the selection on or off sometimes.
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Moves the selected pair down by one pair and wraps from the last pair (count - 2) back
		/// to pair 0/1; with nothing selected it also starts at 0/1. Example with 6 rows: pair 2/3
		/// becomes 4/5, and pair 4/5 wraps to 0/1.
		/// </summary>
		private void DownStereoDatagridCursor(int count, DataGrid grid)
		{
			int SelectedChannel = -1;
			try
			{
				SelectedChannel = GetFirstStereoChannelSelected(grid,count);

				// We have to unselect them for the case where we are at the bottom of the list, and if we don't do this options remain unwittingly selected
				if(SelectedChannel != -1)
				{
					grid.UnSelect(SelectedChannel);
					grid.UnSelect(SelectedChannel+1);
				}

				// Both the wrap and the "none selected" case land on the first pair.
				if(SelectedChannel == -1 || SelectedChannel == count-2)
				{
					grid.CurrentCell = new DataGridCell(0,1);// +1 for horizontal scroll
					grid.Select(0);
					grid.Select(1);
					// Autosize
					AutoSizeStereoGrid(count,0);
				}
				else
				{
					grid.CurrentCell = new DataGridCell(SelectedChannel+2,1);// +1 for horizontal scroll
					grid.Select(SelectedChannel+2);
					grid.Select(SelectedChannel+3);

					// Autosize
					AutoSizeStereoGrid(count,SelectedChannel+2);
				}
			}
			catch(Exception ex)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
			}
			finally
			{
				// Put in this sleep to stop it not flashing the selection on or off sometimes.
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Up/Down move the destination cursor, Tab moves focus, and Space or Enter toggles ticks.
		/// In mono mode the toggled row is the current cell row. In stereo mode it is the first
		/// selected row plus its partner, so both rows of a linked pair change together. The grid
		/// is repainted and the buttons re-evaluated only after a toggle.
		/// </summary>
		private void m_dgDestinationGrid_OnInterestingKeysPressed(Keys KeyPressed)
		{
			int SelectedItem = m_dgDestinationGrid.CurrentCell.RowNumber;

			int iCount;
			ArrayList Target;

			if(m_bMonoMode)
			{
				iCount = m_arrMonoNavBarsDestination.Count;
				Target = m_arrMonoNavBarsDestination;
			}
			else
			{
				iCount = m_arrStereoNavBarsDestination.Count;
				Target = m_arrStereoNavBarsDestination;
			}

			if(KeyPressed == Keys.Up)
			{
				if(m_bMonoMode)
				{
					COBRINOStaticFunctions.UpSingleDatagridCursor(SelectedItem, iCount, m_dgDestinationGrid);
				}
				else
				{
					UpStereoDatagridCursor(m_arrStereoNavBarsDestination.Count,m_dgDestinationGrid);
				}
			}
			else if(KeyPressed == Keys.Down)
			{
				if(m_bMonoMode)
				{
					COBRINOStaticFunctions.DownSingleDatagridCursor(SelectedItem, iCount, m_dgDestinationGrid);
				}
				else
				{
					DownStereoDatagridCursor(m_arrStereoNavBarsDestination.Count,m_dgDestinationGrid);
				}
					
			}
			
			else if(KeyPressed == Keys.Tab)
			{
				this.SelectNextControl(m_dgDestinationGrid,true,true,true,true);
			}

			// Keyboard ticking
			else if(KeyPressed == Keys.Space || KeyPressed == Keys.Enter || KeyPressed == Keys.Enter)
			{
				if(m_bMonoMode)
				{
					((COBRINOMonoChannel)Target[SelectedItem]).ToggleTicked();
				}
				else
				{
					// Stereo ticking follows the selection rather than the current cell, because
					// the paging code keeps both rows of a pair selected while the current cell
					// may sit on either row.
					SelectedItem = GetFirstStereoChannelSelected(m_dgDestinationGrid,m_arrStereoNavBarsDestination.Count);
							
					((COBRINOMonoChannel)Target[SelectedItem]).ToggleTicked();

					try
					{
						if (SelectedItem % 2 == 0)
						{
							((COBRINOMonoChannel)Target[SelectedItem+1]).ToggleTicked();
						}
						else
						{
							((COBRINOMonoChannel)Target[SelectedItem-1]).ToggleTicked();
						}
					}
					catch(Exception ex)
					{
						CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Channel List Navigation Error");
					}
				}

				m_dgDestinationGrid.Invalidate();
				UpdateButtons(); // will update if something is ticked
			}
		}

		/// <summary>
		/// Linear scan that returns the lowest selected row below totalCount, or -1 when no row is
		/// selected or totalCount is 0.
		/// </summary>
		private int GetFirstStereoChannelSelected(DataGrid grid, int totalCount)
		{
			int SelectedChannel = -1;
			for(int iLoop=0;iLoop<totalCount;iLoop++)
			{
				if(grid.IsSelected(iLoop))
				{
					SelectedChannel = iLoop;
					break;
				}
			}

			return SelectedChannel;
		}

		/// <summary>
		/// Same scan as GetFirstStereoChannelSelected, kept separate for the mono callers.
		/// </summary>
		private int GetFirstMonoChannelSelected(DataGrid grid, int totalCount)
		{
			int SelectedChannel = -1;
			for(int iLoop=0;iLoop<totalCount;iLoop++)
			{
				if(grid.IsSelected(iLoop))
				{
					SelectedChannel = iLoop;
					break;
				}
			}

			return SelectedChannel;
		}

		/// <summary>
		/// Raised by the grid for reverse tab; passing false to SelectNextControl moves focus to
		/// the previous control in tab order.
		/// </summary>
		private void m_dgSourcelist_OnReverseTab()
		{
			// Apply a reverse tab order to the source datagrid.
			this.SelectNextControl(m_dgSourcelist, false, true, true, true);
		}

		private void m_dgDestinationGrid_OnReverseTab()
		{
			// Apply a reverse tab order to the destination datagrid.
			this.SelectNextControl(m_dgDestinationGrid, false, true, true, true);
		}

		/// <summary>
		/// This routine is used to actively size the datagrid rows. 
		/// Specifically this routine resizes the row heights for the sub window windows grids inside the main CopyAndPaste windows (mono and stereo windows).  
		/// It does this by setting the height of a channel (or channel pair for stereo units) to 0.  
		/// </summary>
		/// <param name="count">number of channels</param>
		/// <param name="SelectedItem">the selected channel number</param>
		public void AutoSizeMonoGrid(int count, int SelectedItem)
		{
			// Works on the destination grid through m_rowHeights, using source row indices, which
			// match destination indices because both lists share the same sorted order. Example:
			// count 5 and SelectedItem 2 give heights 17, 17, 0, 17, 17, since the source grid's
			// preferred height is 17. m_rowHeights must already exist, so callers build it right
			// after binding.
			for(int iLoop=0;iLoop<count;iLoop++)	 
			{
				if(SelectedItem == iLoop)
					m_rowHeights[iLoop] = 0;
				else
					m_rowHeights[iLoop] = m_dgSourcelist.PreferredRowHeight;
			}

			// If the destination selection is on the row that now has a height of 0, it moves to a
			// neighbour: an even row goes to the next row, an odd row to the previous one. For
			// example, row 2 moves to row 3 and row 3 moves to row 2.
			if(GetFirstMonoChannelSelected(this.m_dgDestinationGrid, m_arrMonoNavBarsDestination.Count) == SelectedItem)
			{
				// need to unselect and modulo on the source itemm
				if (SelectedItem % 2 == 0)
				{
					m_dgDestinationGrid.UnSelect(SelectedItem);
					m_dgDestinationGrid.Select(SelectedItem+1);
					m_dgDestinationGrid.CurrentCell = new DataGridCell(SelectedItem+1, 0);
					return;
				}
				else
				{
					m_dgDestinationGrid.UnSelect(SelectedItem);
					m_dgDestinationGrid.Select(SelectedItem-1);
					m_dgDestinationGrid.CurrentCell = new DataGridCell(SelectedItem-1, 0);
					return;
				}
			}
		}

		/// <summary>
		/// This routine is used to actively size the datagrid rows. 
		/// Specifically this routine resizes the row heights for the sub window windows grids inside the main CopyAndPaste windows (mono and stereo windows).  
		/// It does this by setting pairs of channels to 0 (because of the tow columns that make up a stereo unit screen) (i.e. rows 1/2, 3/4, 5/6).  
		/// </summary>
		/// <param name="count">number of channels</param>
		/// <param name="SelectedItem">the selected channel number</param>
		public void AutoSizeStereoGrid(int count, int SelectedItem)
		{
			// Any exception during sizing or reselection is swallowed here, so row heights already
			// set stay as they are.
			try
			{
				// Example: count 6 and SelectedItem 2 give heights 17, 17, 0, 0, 17, 17, so the
				// destination pair 2/3 that matches the source pair gets a height of 0.
				for(int iLoop=0;iLoop<count;iLoop++)	 
				{
					if( (SelectedItem == iLoop) || (SelectedItem+1 == iLoop) )
						m_rowHeights[iLoop] = 0;
					else
						m_rowHeights[iLoop] = m_dgSourcelist.PreferredRowHeight;
				}

				// check for a 2 stereo channel case
				if( 2 == this.m_arrStereoNavBarsDestination.Count)
				{
					// With a single pair, the destination selection is placed on that pair, which
					// is also the source pair; the reselection step below then tries to move it to
					// a neighbouring pair.
					m_dgDestinationGrid.Select(SelectedItem);
					m_dgDestinationGrid.Select(SelectedItem+1);
					m_dgDestinationGrid.CurrentCell = new DataGridCell(SelectedItem, 0);
				}

				// do the matching row selecting
				if (SelectedItem == GetFirstStereoChannelSelected(this.m_dgDestinationGrid, m_arrStereoNavBarsDestination.Count))
				{
					// need to unselect and modulo on the source itemm

					// Are we near the bottom of the list
					if (SelectedItem + 2 ==m_arrStereoNavBarsDestination.Count)
					{						
						// If the selection was on the last pair it moves to the previous pair;
						// otherwise it moves to the next pair. With 6 rows, source pair 4/5 moves
						// the destination to 2/3, and source pair 0/1 moves it to 2/3.
						m_dgDestinationGrid.UnSelect(SelectedItem);
						m_dgDestinationGrid.UnSelect(SelectedItem+1);
						m_dgDestinationGrid.Select(SelectedItem-2);
						m_dgDestinationGrid.Select(SelectedItem-1);
						m_dgDestinationGrid.CurrentCell = new DataGridCell(SelectedItem-2, 0);
					}
					else
					{
						// auto click the channel down one
						m_dgDestinationGrid.UnSelect(SelectedItem);
						m_dgDestinationGrid.UnSelect(SelectedItem+1);
						m_dgDestinationGrid.Select(SelectedItem+2);
						m_dgDestinationGrid.Select(SelectedItem+3);
						m_dgDestinationGrid.CurrentCell = new DataGridCell(SelectedItem+2, 0);
					}

					return;
				}
			}
			catch(Exception)
			{
			}
		}

		private void m_dgSourcelist_DoubleClick(object sender, System.EventArgs e)
		{     

		}

		private void m_dgDestinationGrid_DoubleClick(object sender, System.EventArgs e)
		{	
		}
	}
}
