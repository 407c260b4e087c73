/*
 * Hosts a modal memory-management dialog with two tabs: one reads or writes all memories on ticked
 * units, the other recalls or stores a single chosen memory on ticked units. Each start button
 * locks the relevant controls, sets up its progress bars and starts one background thread. That
 * thread hands the work to a CKT_ReadWriteAllMemories or CKT_RecallStoreMemory object, which
 * receives this form, the shared stop/stopped events and the sync option. Progress and completion
 * come back through the public delegate fields, and the finished handlers restore the controls.
 * While a job runs, closing is cancelled and a wait cursor is kept on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Threading;

using KTMidas;
using KTControls;
using DN9340Managed;

namespace DN9340_UI.SystemMemories
{
	/// <summary>
	/// Owns two independent lists of CKT_DGUnit rows built from the same nav bars, one per tab, so
	/// ticks on one tab never affect the other. Only one worker thread is tracked at a time in
	/// m_WorkerThread, and starting a job on one tab disables the other tab page.
	/// </summary>
	public class CKT_SystemMemories : System.Windows.Forms.Form
	{
		/// <summary>
		/// Store/recall callbacks, bound in the constructor to this form's status, finish and
		/// progress methods. They are public so code holding a reference to this form can reach
		/// them.
		/// </summary>
		public DelegateUpdateStatusBar				m_DelegateUpdateStatusBar;
		public DelegateThreadFinished				m_DelegateThreadFinished;
		public DelegateUPdateSRProgress				m_DelegateUpdateRSProgress;
		public DelegateAddBarsToSRProgressBar		m_DelegateAddBarsToSRProgressBar;

		/// <summary>
		/// Read/write-all callbacks, bound in the constructor to the matching progress, reset,
		/// refresh and finish methods below.
		/// </summary>
		public DelegateRWThreadFinished				m_DelegateRWThreadFinished;
		public DelegateUpdateRWUnitProgress			m_DelegateUpdateRWUnitProgress;
		public DelegateUpdateRWMemoryProgress		m_DelegateUpdateRWMemoryProgress;
		public DelegateAddBarsToRWUnitProgressBar	m_DelegateAddBarsToRWUnitProgressBar;
		public DelegateResetRWMemoryProgressbar		m_DelegateResetRWMemoryProgressbar;
		public DelegateRefreshRWForm				m_DelegateRefreshRWForm;

		private System.Windows.Forms.TabControl m_tabSystemMemories;
		private System.Windows.Forms.TabPage m_tabpageReadWriteMemories;
		private System.Windows.Forms.TabPage m_tabpageStoreRecallMemory;
		private System.Windows.Forms.Button m_btExit;
		private System.Windows.Forms.ToolTip m_ToolTips;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Rows for the Read/Write tab grid; filled in the constructor and sorted before binding.
		/// </summary>
		private ArrayList	m_arrRW_UnitList;

		private System.Windows.Forms.Button m_btRW_DeselectAll;
		private System.Windows.Forms.Button m_btRW_ReadAllMemories;
		private System.Windows.Forms.Button m_btRW_WriteAllMemories;
		private System.Windows.Forms.ProgressBar m_pbRW_UnitProgress;
		private System.Windows.Forms.ProgressBar m_pbRW_MemoryProgress;
		private System.Windows.Forms.Label m_lblRW_UnitProgress;
		private System.Windows.Forms.Label m_lblRW_MemoryProgress;
		private System.Windows.Forms.Label m_lblRW_Description;
		private System.Windows.Forms.Label m_lblRW_EstimatedTime;
		private System.Windows.Forms.Label m_lblRW_EstimatedTimeValue;
		private CKT_DestinationDataGrid m_dgRW_UnitList = null;
		private System.Windows.Forms.CurrencyManager m_cmRW = null;
		private System.Windows.Forms.DataGridTableStyle m_gsRW = null;
		private CKT_CP_SourceDatagridColouredColumn m_RWAddressColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_RWUnitNameColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_RWCommentColumn = null;
		private CKT_CP_DestDatagridBool m_RWCopyTo = null;
		/// <summary>
		/// Comment column widths precomputed in InitialiseReadWriteDatagrid for the no-scrollbar
		/// and scrollbar cases, so CheckReadWriteScrolling only has to pick one.
		/// </summary>
		private int	m_iDGRW_Width_NoScrollbar;
		private int	m_iDGRW_Width_Scrollbar;

		/// <summary>
		/// Rows for the Store/Recall tab; holds separate objects from the Read/Write list even
		/// though both wrap the same nav bars.
		/// </summary>
		private ArrayList	m_arrSR_UnitList;
		private System.Windows.Forms.Label m_lblSR_Explantion;
		private System.Windows.Forms.Button m_btSR_DeselectAll;
		private System.Windows.Forms.Button m_btSR_SelectAll;
		private System.Windows.Forms.Button m_btSR_StoreMemory;
		private System.Windows.Forms.Button m_btSR_RecallMemory;
		private System.Windows.Forms.ComboBox m_cbSR_MemoryList;
		private CKT_DestinationDataGrid m_dgSR_UnitList = null;
		private System.Windows.Forms.CurrencyManager m_cmSR = null;
		private System.Windows.Forms.DataGridTableStyle m_gsSR = null;
		private CKT_CP_SourceDatagridColouredColumn m_SRAddressColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_SRUnitNameColumn = null;
		private CKT_CP_SourceDatagridColouredColumn m_SRCommentColumn = null;
		private CKT_CP_DestDatagridBool m_SRCopyTo = null;

		/// <summary>
		/// Read by the Closing handler: true lets the form close; the start buttons set it false
		/// and the finished handlers set it back to true.
		/// </summary>
		bool	m_bClosingDown = true;

		private int	m_iDGSR_Width_NoScrollbar;
		private System.Windows.Forms.Button m_btRW_SelectAll;
		private System.Windows.Forms.ProgressBar m_SM_UnitProgress;
		private int	m_iDGSR_Width_Scrollbar;
		private System.Windows.Forms.Label m_lblOnlineOption;
		private System.Windows.Forms.RadioButton m_rbSetAll;
		private System.Windows.Forms.RadioButton m_rbGetAll;
		/// <summary>
		/// Starts as ID_SETALL, but Load checks the Get All radio button, whose handler switches it
		/// to ID_GETALL before any job can start.
		/// </summary>
		private KT_SynchroniseOption		m_SyncOption = KT_SynchroniseOption.ID_SETALL;
		private System.Windows.Forms.Button m_btExit2;
		private System.Windows.Forms.StatusBar m_StatusBar;
		private System.Windows.Forms.Button m_btSR_CancelOperation;
		private System.Windows.Forms.Button m_btRW_CancelReadWriteAll;
		/// <summary>
		/// Worker-side job objects, kept in fields so the Cancel buttons can clear their
		/// ContinueProcessing flags while the thread runs.
		/// </summary>
		private CKT_RecallStoreMemory			m_RecallMemory = null;
		private CKT_ReadWriteAllMemories		m_ReadWriteAllMemories = null;

		/// <summary>
		/// Both events are reset before each job and handed to the job object. The finished
		/// handlers set the stop event and wait on the stopped event when the thread is still
		/// alive.
		/// </summary>
		private System.Threading.ManualResetEvent	m_EventStopThread;
		private System.Threading.ManualResetEvent	m_EventThreadStopped;
		private System.Windows.Forms.Label m_lblSR_UnitProgress;
		private System.Threading.Thread				m_WorkerThread;

		/// <summary>
		/// True from a start click until the matching finished handler; the mouse handlers use it
		/// to decide whether to force the wait cursor.
		/// </summary>
		private bool								m_bProcessing = false;
		/// <summary>
		/// The memory list's selection, read on the UI thread when Recall or Store is clicked.
		/// </summary>
		private int									m_SelectedMemory;

		/// <summary>
		/// NavBarList must contain only DN9340NavBar items, since the foreach casts each one. An
		/// empty list leaves both grids empty.
		/// </summary>
		public CKT_SystemMemories( ArrayList NavBarList )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Lists are created before the delegates and events so that every field used by Load
			// and the click handlers exists once construction ends.
			m_arrRW_UnitList = new ArrayList();
			m_arrSR_UnitList = new ArrayList();

			m_DelegateUpdateStatusBar = new DelegateUpdateStatusBar( UpdateStatusBar );
			m_DelegateThreadFinished = new DelegateThreadFinished( ThreadFinished );
			m_DelegateUpdateRSProgress = new DelegateUPdateSRProgress( UpdateSRProgress );
			m_DelegateAddBarsToSRProgressBar = new DelegateAddBarsToSRProgressBar( UpdateSRProgressBarCount );

			m_DelegateRWThreadFinished = new DelegateRWThreadFinished( RWThreadFinished );
			m_DelegateUpdateRWUnitProgress = new DelegateUpdateRWUnitProgress( UpdateRWUnitProgress );
			m_DelegateUpdateRWMemoryProgress = new DelegateUpdateRWMemoryProgress( UpdateRWMemoryProgress );
			m_DelegateAddBarsToRWUnitProgressBar = new DelegateAddBarsToRWUnitProgressBar( AddBarsToRWUnitProgressBar );
			m_DelegateResetRWMemoryProgressbar = new DelegateResetRWMemoryProgressbar( ResetRWMemoryProgressBar );
			m_DelegateRefreshRWForm = new DelegateRefreshRWForm( RefreshRWForm );

			m_EventStopThread = new System.Threading.ManualResetEvent( false );
			m_EventThreadStopped = new System.Threading.ManualResetEvent( false );

			foreach( DN9340NavBar NavBar in NavBarList )
			{
				// Two wrappers per nav bar keep the Ticked and Comment state of each tab separate.
				CKT_DGUnit	NewDGRWUnit = new CKT_DGUnit( NavBar );
				CKT_DGUnit	NewDGSRUnit = new CKT_DGUnit( NavBar );

				m_arrRW_UnitList.Add( NewDGRWUnit );
				m_arrSR_UnitList.Add( NewDGSRUnit );

				NewDGRWUnit = null;
				NewDGSRUnit = null;
			}	

			// Both lists are sorted with the same comparer, so the same unit sits on the same row
			// index in both grids.
			m_arrRW_UnitList.Sort( new CKT_UnitComparer() );
			m_arrSR_UnitList.Sort( new CKT_UnitComparer() );

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases delegate, event and list references and empties both unit lists, then
			// disposes designer components; the base call runs for both disposing values.
			if( disposing )
			{
				m_DelegateUpdateStatusBar = null;
				m_DelegateThreadFinished = null;
				m_DelegateUpdateRSProgress = null;
				m_DelegateAddBarsToSRProgressBar = null;

				m_DelegateRWThreadFinished = null;
				m_DelegateUpdateRWUnitProgress = null;
				m_DelegateUpdateRWMemoryProgress = null;
				m_DelegateAddBarsToRWUnitProgressBar = null;
				m_DelegateResetRWMemoryProgressbar = null;
				m_DelegateRefreshRWForm = null;

				m_EventStopThread = null;
				m_EventThreadStopped = null;

				m_arrRW_UnitList.Clear();
				m_arrRW_UnitList = null;
				
				m_arrSR_UnitList.Clear();
				m_arrSR_UnitList = null;
				
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.m_tabSystemMemories = new System.Windows.Forms.TabControl();
			this.m_tabpageReadWriteMemories = new System.Windows.Forms.TabPage();
			this.m_btExit2 = new System.Windows.Forms.Button();
			this.m_lblRW_EstimatedTimeValue = new System.Windows.Forms.Label();
			this.m_lblRW_EstimatedTime = new System.Windows.Forms.Label();
			this.m_lblRW_Description = new System.Windows.Forms.Label();
			this.m_lblRW_MemoryProgress = new System.Windows.Forms.Label();
			this.m_lblRW_UnitProgress = new System.Windows.Forms.Label();
			this.m_pbRW_MemoryProgress = new System.Windows.Forms.ProgressBar();
			this.m_pbRW_UnitProgress = new System.Windows.Forms.ProgressBar();
			this.m_btRW_CancelReadWriteAll = new System.Windows.Forms.Button();
			this.m_btRW_WriteAllMemories = new System.Windows.Forms.Button();
			this.m_btRW_ReadAllMemories = new System.Windows.Forms.Button();
			this.m_btRW_DeselectAll = new System.Windows.Forms.Button();
			this.m_btRW_SelectAll = new System.Windows.Forms.Button();
			this.m_dgRW_UnitList = new CKT_DestinationDataGrid();
			this.m_tabpageStoreRecallMemory = new System.Windows.Forms.TabPage();
			this.m_lblSR_UnitProgress = new System.Windows.Forms.Label();
			this.m_SM_UnitProgress = new System.Windows.Forms.ProgressBar();
			this.m_cbSR_MemoryList = new System.Windows.Forms.ComboBox();
			this.m_btSR_CancelOperation = new System.Windows.Forms.Button();
			this.m_btSR_StoreMemory = new System.Windows.Forms.Button();
			this.m_btSR_RecallMemory = new System.Windows.Forms.Button();
			this.m_lblSR_Explantion = new System.Windows.Forms.Label();
			this.m_btSR_DeselectAll = new System.Windows.Forms.Button();
			this.m_btSR_SelectAll = new System.Windows.Forms.Button();
			this.m_dgSR_UnitList = new CKT_DestinationDataGrid();
			this.m_btExit = new System.Windows.Forms.Button();
			this.m_ToolTips = new System.Windows.Forms.ToolTip(this.components);
			this.m_lblOnlineOption = new System.Windows.Forms.Label();
			this.m_rbSetAll = new System.Windows.Forms.RadioButton();
			this.m_rbGetAll = new System.Windows.Forms.RadioButton();
			this.m_StatusBar = new System.Windows.Forms.StatusBar();
			this.m_tabSystemMemories.SuspendLayout();
			this.m_tabpageReadWriteMemories.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgRW_UnitList)).BeginInit();
			this.m_tabpageStoreRecallMemory.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgSR_UnitList)).BeginInit();
			this.SuspendLayout();
			// 
			// m_tabSystemMemories
			// 
			this.m_tabSystemMemories.Controls.Add(this.m_tabpageReadWriteMemories);
			this.m_tabSystemMemories.Controls.Add(this.m_tabpageStoreRecallMemory);
			this.m_tabSystemMemories.Location = new System.Drawing.Point(0, 60);
			this.m_tabSystemMemories.Name = "m_tabSystemMemories";
			this.m_tabSystemMemories.SelectedIndex = 0;
			this.m_tabSystemMemories.Size = new System.Drawing.Size(720, 444);
			this.m_tabSystemMemories.TabIndex = 0;
			this.m_tabSystemMemories.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_tabpageReadWriteMemories
			// 
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btExit2);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_lblRW_EstimatedTimeValue);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_lblRW_EstimatedTime);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_lblRW_Description);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_lblRW_MemoryProgress);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_lblRW_UnitProgress);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_pbRW_MemoryProgress);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_pbRW_UnitProgress);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btRW_CancelReadWriteAll);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btRW_WriteAllMemories);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btRW_ReadAllMemories);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btRW_DeselectAll);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_btRW_SelectAll);
			this.m_tabpageReadWriteMemories.Controls.Add(this.m_dgRW_UnitList);
			this.m_tabpageReadWriteMemories.Location = new System.Drawing.Point(4, 22);
			this.m_tabpageReadWriteMemories.Name = "m_tabpageReadWriteMemories";
			this.m_tabpageReadWriteMemories.Size = new System.Drawing.Size(712, 418);
			this.m_tabpageReadWriteMemories.TabIndex = 0;
			this.m_tabpageReadWriteMemories.Text = "Read and Write Memories";
			this.m_tabpageReadWriteMemories.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_btExit2
			// 
			this.m_btExit2.ForeColor = System.Drawing.Color.Black;
			this.m_btExit2.Location = new System.Drawing.Point(608, 384);
			this.m_btExit2.Name = "m_btExit2";
			this.m_btExit2.Size = new System.Drawing.Size(96, 32);
			this.m_btExit2.TabIndex = 15;
			this.m_btExit2.Text = "Exit";
			this.m_ToolTips.SetToolTip(this.m_btExit2, "Shut Down this Window");
			this.m_btExit2.Click += new System.EventHandler(this.m_btExit2_Click);
			// 
			// m_lblRW_EstimatedTimeValue
			// 
			this.m_lblRW_EstimatedTimeValue.ForeColor = System.Drawing.Color.Black;
			this.m_lblRW_EstimatedTimeValue.Location = new System.Drawing.Point(512, 216);
			this.m_lblRW_EstimatedTimeValue.Name = "m_lblRW_EstimatedTimeValue";
			this.m_lblRW_EstimatedTimeValue.Size = new System.Drawing.Size(192, 23);
			this.m_lblRW_EstimatedTimeValue.TabIndex = 12;
			this.m_lblRW_EstimatedTimeValue.Text = "0h 0mins";
			this.m_lblRW_EstimatedTimeValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblRW_EstimatedTimeValue.Visible = false;
			// 
			// m_lblRW_EstimatedTime
			// 
			this.m_lblRW_EstimatedTime.ForeColor = System.Drawing.Color.Black;
			this.m_lblRW_EstimatedTime.Location = new System.Drawing.Point(512, 192);
			this.m_lblRW_EstimatedTime.Name = "m_lblRW_EstimatedTime";
			this.m_lblRW_EstimatedTime.Size = new System.Drawing.Size(168, 23);
			this.m_lblRW_EstimatedTime.TabIndex = 11;
			this.m_lblRW_EstimatedTime.Text = "Estimated Time To Completion:";
			this.m_lblRW_EstimatedTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblRW_EstimatedTime.Visible = false;
			// 
			// m_lblRW_Description
			// 
			this.m_lblRW_Description.ForeColor = System.Drawing.Color.Black;
			this.m_lblRW_Description.Location = new System.Drawing.Point(8, 8);
			this.m_lblRW_Description.Name = "m_lblRW_Description";
			this.m_lblRW_Description.Size = new System.Drawing.Size(696, 23);
			this.m_lblRW_Description.TabIndex = 10;
			this.m_lblRW_Description.Text = "Select the Units from the list and choose to either Read or Write All Memories";
			this.m_lblRW_Description.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblRW_Description.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_lblRW_MemoryProgress
			// 
			this.m_lblRW_MemoryProgress.ForeColor = System.Drawing.Color.Black;
			this.m_lblRW_MemoryProgress.Location = new System.Drawing.Point(512, 112);
			this.m_lblRW_MemoryProgress.Name = "m_lblRW_MemoryProgress";
			this.m_lblRW_MemoryProgress.Size = new System.Drawing.Size(168, 23);
			this.m_lblRW_MemoryProgress.TabIndex = 9;
			this.m_lblRW_MemoryProgress.Text = "MemoryProgress";
			this.m_lblRW_MemoryProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblRW_MemoryProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_lblRW_UnitProgress
			// 
			this.m_lblRW_UnitProgress.ForeColor = System.Drawing.Color.Black;
			this.m_lblRW_UnitProgress.Location = new System.Drawing.Point(512, 32);
			this.m_lblRW_UnitProgress.Name = "m_lblRW_UnitProgress";
			this.m_lblRW_UnitProgress.Size = new System.Drawing.Size(168, 23);
			this.m_lblRW_UnitProgress.TabIndex = 8;
			this.m_lblRW_UnitProgress.Text = "Unit Progress";
			this.m_lblRW_UnitProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblRW_UnitProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_pbRW_MemoryProgress
			// 
			this.m_pbRW_MemoryProgress.Location = new System.Drawing.Point(512, 136);
			this.m_pbRW_MemoryProgress.Maximum = 64;
			this.m_pbRW_MemoryProgress.Name = "m_pbRW_MemoryProgress";
			this.m_pbRW_MemoryProgress.Size = new System.Drawing.Size(192, 23);
			this.m_pbRW_MemoryProgress.TabIndex = 7;
			this.m_ToolTips.SetToolTip(this.m_pbRW_MemoryProgress, "Memory Progress");
			this.m_pbRW_MemoryProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_pbRW_UnitProgress
			// 
			this.m_pbRW_UnitProgress.Location = new System.Drawing.Point(512, 56);
			this.m_pbRW_UnitProgress.Maximum = 32;
			this.m_pbRW_UnitProgress.Name = "m_pbRW_UnitProgress";
			this.m_pbRW_UnitProgress.Size = new System.Drawing.Size(192, 23);
			this.m_pbRW_UnitProgress.TabIndex = 6;
			this.m_ToolTips.SetToolTip(this.m_pbRW_UnitProgress, "Unit Progress");
			this.m_pbRW_UnitProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_btRW_CancelReadWriteAll
			// 
			this.m_btRW_CancelReadWriteAll.Enabled = false;
			this.m_btRW_CancelReadWriteAll.ForeColor = System.Drawing.Color.Black;
			this.m_btRW_CancelReadWriteAll.Location = new System.Drawing.Point(608, 352);
			this.m_btRW_CancelReadWriteAll.Name = "m_btRW_CancelReadWriteAll";
			this.m_btRW_CancelReadWriteAll.Size = new System.Drawing.Size(96, 32);
			this.m_btRW_CancelReadWriteAll.TabIndex = 5;
			this.m_btRW_CancelReadWriteAll.Text = "Cancel Operation";
			this.m_ToolTips.SetToolTip(this.m_btRW_CancelReadWriteAll, "Cancel Reading or Writing All Memories");
			this.m_btRW_CancelReadWriteAll.Click += new System.EventHandler(this.m_btRW_CancelReadWriteAll_Click);
			this.m_btRW_CancelReadWriteAll.MouseEnter += new System.EventHandler(this.m_btRW_CancelReadWriteAll_MouseEnter);
			this.m_btRW_CancelReadWriteAll.MouseLeave += new System.EventHandler(this.m_btRW_CancelReadWriteAll_MouseLeave);
			// 
			// m_btRW_WriteAllMemories
			// 
			this.m_btRW_WriteAllMemories.ForeColor = System.Drawing.Color.Black;
			this.m_btRW_WriteAllMemories.Location = new System.Drawing.Point(608, 320);
			this.m_btRW_WriteAllMemories.Name = "m_btRW_WriteAllMemories";
			this.m_btRW_WriteAllMemories.Size = new System.Drawing.Size(96, 32);
			this.m_btRW_WriteAllMemories.TabIndex = 4;
			this.m_btRW_WriteAllMemories.Text = "Write All Memories";
			this.m_ToolTips.SetToolTip(this.m_btRW_WriteAllMemories, "Write all the memories on the selected Helix units");
			this.m_btRW_WriteAllMemories.Click += new System.EventHandler(this.m_btRW_WriteAllMemories_Click);
			// 
			// m_btRW_ReadAllMemories
			// 
			this.m_btRW_ReadAllMemories.Location = new System.Drawing.Point(608, 288);
			this.m_btRW_ReadAllMemories.Name = "m_btRW_ReadAllMemories";
			this.m_btRW_ReadAllMemories.Size = new System.Drawing.Size(96, 32);
			this.m_btRW_ReadAllMemories.TabIndex = 3;
			this.m_btRW_ReadAllMemories.Text = "Read All Memories";
			this.m_ToolTips.SetToolTip(this.m_btRW_ReadAllMemories, "Read all the memories on the selected Helix units");
			this.m_btRW_ReadAllMemories.Click += new System.EventHandler(this.m_btRW_ReadAllMemories_Click);
			// 
			// m_btRW_DeselectAll
			// 
			this.m_btRW_DeselectAll.ForeColor = System.Drawing.Color.Black;
			this.m_btRW_DeselectAll.Location = new System.Drawing.Point(96, 392);
			this.m_btRW_DeselectAll.Name = "m_btRW_DeselectAll";
			this.m_btRW_DeselectAll.Size = new System.Drawing.Size(96, 23);
			this.m_btRW_DeselectAll.TabIndex = 2;
			this.m_btRW_DeselectAll.Text = "Deselect All";
			this.m_ToolTips.SetToolTip(this.m_btRW_DeselectAll, "Deselect all Helix units in the list");
			this.m_btRW_DeselectAll.Click += new System.EventHandler(this.m_btRW_DeselectAll_Click);
			// 
			// m_btRW_SelectAll
			// 
			this.m_btRW_SelectAll.ForeColor = System.Drawing.Color.Black;
			this.m_btRW_SelectAll.Location = new System.Drawing.Point(8, 392);
			this.m_btRW_SelectAll.Name = "m_btRW_SelectAll";
			this.m_btRW_SelectAll.Size = new System.Drawing.Size(88, 23);
			this.m_btRW_SelectAll.TabIndex = 1;
			this.m_btRW_SelectAll.Text = "Select All";
			this.m_ToolTips.SetToolTip(this.m_btRW_SelectAll, "Select all Helix Units in the list");
			this.m_btRW_SelectAll.Click += new System.EventHandler(this.mbtRW_SelectAll_Click);
			// 
			// m_dgRW_UnitList
			// 
			this.m_dgRW_UnitList.CaptionVisible = false;
			this.m_dgRW_UnitList.DataMember = "";
			this.m_dgRW_UnitList.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgRW_UnitList.Location = new System.Drawing.Point(8, 32);
			this.m_dgRW_UnitList.Name = "m_dgRW_UnitList";
			this.m_dgRW_UnitList.Size = new System.Drawing.Size(500, 352);
			this.m_dgRW_UnitList.TabIndex = 0;
			this.m_ToolTips.SetToolTip(this.m_dgRW_UnitList, "Select Helix units to memory manage");
			this.m_dgRW_UnitList.DoubleClick += new System.EventHandler(this.m_dgRW_UnitList_DoubleClick);
			this.m_dgRW_UnitList.Click += new System.EventHandler(this.m_dgRW_UnitList_Click);
			this.m_dgRW_UnitList.OnInterestingKeysPressed += new CKT_DestinationDataGrid.InterestingKeysPressed(this.m_dgRW_UnitList_OnInterestingKeysPressed);
			this.m_dgRW_UnitList.OnReverseTab += new CKT_DestinationDataGrid.ReverseTab(this.m_dgRW_UnitList_OnReverseTab);
			// 
			// m_tabpageStoreRecallMemory
			// 
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_lblSR_UnitProgress);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_SM_UnitProgress);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_cbSR_MemoryList);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btSR_CancelOperation);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btSR_StoreMemory);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btSR_RecallMemory);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_lblSR_Explantion);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btSR_DeselectAll);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btSR_SelectAll);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_dgSR_UnitList);
			this.m_tabpageStoreRecallMemory.Controls.Add(this.m_btExit);
			this.m_tabpageStoreRecallMemory.Location = new System.Drawing.Point(4, 22);
			this.m_tabpageStoreRecallMemory.Name = "m_tabpageStoreRecallMemory";
			this.m_tabpageStoreRecallMemory.Size = new System.Drawing.Size(712, 418);
			this.m_tabpageStoreRecallMemory.TabIndex = 1;
			this.m_tabpageStoreRecallMemory.Text = "Store and  Recall Memory";
			this.m_tabpageStoreRecallMemory.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_lblSR_UnitProgress
			// 
			this.m_lblSR_UnitProgress.ForeColor = System.Drawing.Color.Black;
			this.m_lblSR_UnitProgress.Location = new System.Drawing.Point(512, 72);
			this.m_lblSR_UnitProgress.Name = "m_lblSR_UnitProgress";
			this.m_lblSR_UnitProgress.Size = new System.Drawing.Size(168, 23);
			this.m_lblSR_UnitProgress.TabIndex = 20;
			this.m_lblSR_UnitProgress.Text = "Unit Progress";
			this.m_lblSR_UnitProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblSR_UnitProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_SM_UnitProgress
			// 
			this.m_SM_UnitProgress.Location = new System.Drawing.Point(512, 96);
			this.m_SM_UnitProgress.Name = "m_SM_UnitProgress";
			this.m_SM_UnitProgress.Size = new System.Drawing.Size(192, 23);
			this.m_SM_UnitProgress.TabIndex = 19;
			this.m_ToolTips.SetToolTip(this.m_SM_UnitProgress, "Unit Progress");
			this.m_SM_UnitProgress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_cbSR_MemoryList
			// 
			this.m_cbSR_MemoryList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cbSR_MemoryList.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_cbSR_MemoryList.ForeColor = System.Drawing.Color.Black;
			this.m_cbSR_MemoryList.Items.AddRange(new object[] {
																   "USER:      01",
																   "USER:      02",
																   "USER:      03",
																   "USER:      04",
																   "USER:      05",
																   "USER:      06",
																   "USER:      07",
																   "USER:      08",
																   "USER:      09",
																   "USER:      10",
																   "USER:      11",
																   "USER:      12",
																   "USER:      13",
																   "USER:      14",
																   "USER:      15",
																   "USER:      16",
																   "USER:      17",
																   "USER:      18",
																   "USER:      19",
																   "USER:      20",
																   "USER:      21",
																   "USER:      22",
																   "USER:      23",
																   "USER:      24",
																   "USER:      25",
																   "USER:      26",
																   "USER:      27",
																   "USER:      28",
																   "USER:      29",
																   "USER:      30",
																   "USER:      31",
																   "USER:      32",
																   "PRESET:  01",
																   "PRESET:  02",
																   "PRESET:  03",
																   "PRESET:  04",
																   "PRESET:  05",
																   "PRESET:  06",
																   "PRESET:  07",
																   "PRESET:  08",
																   "PRESET:  09",
																   "PRESET:  10",
																   "PRESET:  11",
																   "PRESET:  12",
																   "PRESET:  13",
																   "PRESET:  14",
																   "PRESET:  15",
																   "PRESET:  16",
																   "PRESET:  17",
																   "PRESET:  18",
																   "PRESET:  19",
																   "PRESET:  20",
																   "PRESET:  21",
																   "PRESET:  22",
																   "PRESET:  23",
																   "PRESET:  24",
																   "PRESET:  25",
																   "PRESET:  26",
																   "PRESET:  27",
																   "PRESET:  28",
																   "PRESET:  29",
																   "PRESET:  30",
																   "PRESET:  31",
																   "PRESET:  32"});
			this.m_cbSR_MemoryList.Location = new System.Drawing.Point(512, 32);
			this.m_cbSR_MemoryList.Name = "m_cbSR_MemoryList";
			this.m_cbSR_MemoryList.Size = new System.Drawing.Size(192, 28);
			this.m_cbSR_MemoryList.TabIndex = 18;
			this.m_ToolTips.SetToolTip(this.m_cbSR_MemoryList, "Select Memory in List");
			this.m_cbSR_MemoryList.SelectedIndexChanged += new System.EventHandler(this.m_cbSR_MemoryList_SelectedIndexChanged);
			// 
			// m_btSR_CancelOperation
			// 
			this.m_btSR_CancelOperation.Enabled = false;
			this.m_btSR_CancelOperation.ForeColor = System.Drawing.Color.Black;
			this.m_btSR_CancelOperation.Location = new System.Drawing.Point(608, 352);
			this.m_btSR_CancelOperation.Name = "m_btSR_CancelOperation";
			this.m_btSR_CancelOperation.Size = new System.Drawing.Size(96, 32);
			this.m_btSR_CancelOperation.TabIndex = 17;
			this.m_btSR_CancelOperation.Text = "Cancel Operation";
			this.m_ToolTips.SetToolTip(this.m_btSR_CancelOperation, "Cancel Recalling or Storing  Memory");
			this.m_btSR_CancelOperation.Click += new System.EventHandler(this.m_btSR_CancelOperation_Click);
			this.m_btSR_CancelOperation.MouseEnter += new System.EventHandler(this.m_btSR_CancelOperation_MouseEnter);
			this.m_btSR_CancelOperation.MouseLeave += new System.EventHandler(this.m_btSR_CancelOperation_MouseLeave);
			// 
			// m_btSR_StoreMemory
			// 
			this.m_btSR_StoreMemory.ForeColor = System.Drawing.Color.Black;
			this.m_btSR_StoreMemory.Location = new System.Drawing.Point(608, 320);
			this.m_btSR_StoreMemory.Name = "m_btSR_StoreMemory";
			this.m_btSR_StoreMemory.Size = new System.Drawing.Size(96, 32);
			this.m_btSR_StoreMemory.TabIndex = 16;
			this.m_btSR_StoreMemory.Text = "Store To Memory";
			this.m_ToolTips.SetToolTip(this.m_btSR_StoreMemory, "Store working memoy to selected Memory on selected Helix units");
			this.m_btSR_StoreMemory.Click += new System.EventHandler(this.m_btSR_StoreMemory_Click);
			// 
			// m_btSR_RecallMemory
			// 
			this.m_btSR_RecallMemory.ForeColor = System.Drawing.Color.Black;
			this.m_btSR_RecallMemory.Location = new System.Drawing.Point(608, 288);
			this.m_btSR_RecallMemory.Name = "m_btSR_RecallMemory";
			this.m_btSR_RecallMemory.Size = new System.Drawing.Size(96, 32);
			this.m_btSR_RecallMemory.TabIndex = 15;
			this.m_btSR_RecallMemory.Text = "Recall From Memory";
			this.m_ToolTips.SetToolTip(this.m_btSR_RecallMemory, "Recall selected Memory into the working memory for selected Helix Units");
			this.m_btSR_RecallMemory.Click += new System.EventHandler(this.m_btSR_RecallMemory_Click);
			// 
			// m_lblSR_Explantion
			// 
			this.m_lblSR_Explantion.ForeColor = System.Drawing.Color.Black;
			this.m_lblSR_Explantion.Location = new System.Drawing.Point(8, 8);
			this.m_lblSR_Explantion.Name = "m_lblSR_Explantion";
			this.m_lblSR_Explantion.Size = new System.Drawing.Size(696, 23);
			this.m_lblSR_Explantion.TabIndex = 14;
			this.m_lblSR_Explantion.Text = "Select Units from the list and which User or Preset Memory from the drop down list" +
				".";
			this.m_lblSR_Explantion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblSR_Explantion.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_btSR_DeselectAll
			// 
			this.m_btSR_DeselectAll.ForeColor = System.Drawing.Color.Black;
			this.m_btSR_DeselectAll.Location = new System.Drawing.Point(96, 392);
			this.m_btSR_DeselectAll.Name = "m_btSR_DeselectAll";
			this.m_btSR_DeselectAll.Size = new System.Drawing.Size(96, 23);
			this.m_btSR_DeselectAll.TabIndex = 13;
			this.m_btSR_DeselectAll.Text = "Deselect All";
			this.m_ToolTips.SetToolTip(this.m_btSR_DeselectAll, "Deselect all Helix units in the list");
			this.m_btSR_DeselectAll.Click += new System.EventHandler(this.m_btSR_DeselectAll_Click);
			// 
			// m_btSR_SelectAll
			// 
			this.m_btSR_SelectAll.ForeColor = System.Drawing.Color.Black;
			this.m_btSR_SelectAll.Location = new System.Drawing.Point(8, 392);
			this.m_btSR_SelectAll.Name = "m_btSR_SelectAll";
			this.m_btSR_SelectAll.Size = new System.Drawing.Size(88, 23);
			this.m_btSR_SelectAll.TabIndex = 12;
			this.m_btSR_SelectAll.Text = "Select All";
			this.m_ToolTips.SetToolTip(this.m_btSR_SelectAll, "Select all Helix Units in the list");
			this.m_btSR_SelectAll.Click += new System.EventHandler(this.m_btSR_SelectAll_Click);
			// 
			// m_dgSR_UnitList
			// 
			this.m_dgSR_UnitList.CaptionVisible = false;
			this.m_dgSR_UnitList.DataMember = "";
			this.m_dgSR_UnitList.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgSR_UnitList.Location = new System.Drawing.Point(8, 32);
			this.m_dgSR_UnitList.Name = "m_dgSR_UnitList";
			this.m_dgSR_UnitList.Size = new System.Drawing.Size(500, 352);
			this.m_dgSR_UnitList.TabIndex = 11;
			this.m_ToolTips.SetToolTip(this.m_dgSR_UnitList, "Select Helix units to memory manage");
			this.m_dgSR_UnitList.DoubleClick += new System.EventHandler(this.m_dgSR_UnitList_DoubleClick);
			this.m_dgSR_UnitList.Click += new System.EventHandler(this.m_dgSR_UnitList_Click);
			this.m_dgSR_UnitList.OnInterestingKeysPressed += new CKT_DestinationDataGrid.InterestingKeysPressed(this.m_dgSR_UnitList_OnInterestingKeysPressed);
			this.m_dgSR_UnitList.OnReverseTab += new CKT_DestinationDataGrid.ReverseTab(this.m_dgSR_UnitList_OnReverseTab);
			// 
			// m_btExit
			// 
			this.m_btExit.ForeColor = System.Drawing.Color.Black;
			this.m_btExit.Location = new System.Drawing.Point(608, 384);
			this.m_btExit.Name = "m_btExit";
			this.m_btExit.Size = new System.Drawing.Size(96, 32);
			this.m_btExit.TabIndex = 1;
			this.m_btExit.Text = "Exit";
			this.m_ToolTips.SetToolTip(this.m_btExit, "Shut Down this Window");
			this.m_btExit.Click += new System.EventHandler(this.m_btExit_Click);
			// 
			// m_lblOnlineOption
			// 
			this.m_lblOnlineOption.ForeColor = System.Drawing.Color.Black;
			this.m_lblOnlineOption.Location = new System.Drawing.Point(0, 0);
			this.m_lblOnlineOption.Name = "m_lblOnlineOption";
			this.m_lblOnlineOption.Size = new System.Drawing.Size(568, 23);
			this.m_lblOnlineOption.TabIndex = 22;
			this.m_lblOnlineOption.Text = "Choose Synchronise Option for when unit needs putting Online";
			this.m_lblOnlineOption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblOnlineOption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// m_rbSetAll
			// 
			this.m_rbSetAll.ForeColor = System.Drawing.Color.Black;
			this.m_rbSetAll.Location = new System.Drawing.Point(225, 32);
			this.m_rbSetAll.Name = "m_rbSetAll";
			this.m_rbSetAll.Size = new System.Drawing.Size(208, 24);
			this.m_rbSetAll.TabIndex = 20;
			this.m_rbSetAll.Text = "Set All Initial values from Computer";
			this.m_rbSetAll.CheckedChanged += new System.EventHandler(this.m_rbSetAll_CheckedChanged);
			// 
			// m_rbGetAll
			// 
			this.m_rbGetAll.ForeColor = System.Drawing.Color.Black;
			this.m_rbGetAll.Location = new System.Drawing.Point(0, 32);
			this.m_rbGetAll.Name = "m_rbGetAll";
			this.m_rbGetAll.Size = new System.Drawing.Size(224, 24);
			this.m_rbGetAll.TabIndex = 19;
			this.m_rbGetAll.Text = "Get All Initial values from Audio System";
			this.m_rbGetAll.CheckedChanged += new System.EventHandler(this.m_rbGetAll_CheckedChanged);
			// 
			// m_StatusBar
			// 
			this.m_StatusBar.Location = new System.Drawing.Point(0, 505);
			this.m_StatusBar.Name = "m_StatusBar";
			this.m_StatusBar.Size = new System.Drawing.Size(722, 22);
			this.m_StatusBar.TabIndex = 23;
			this.m_StatusBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			// 
			// CKT_SystemMemories
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(722, 527);
			this.Controls.Add(this.m_StatusBar);
			this.Controls.Add(this.m_lblOnlineOption);
			this.Controls.Add(this.m_rbSetAll);
			this.Controls.Add(this.m_rbGetAll);
			this.Controls.Add(this.m_tabSystemMemories);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CKT_SystemMemories";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Manage Helix Memories";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CKT_SystemMemories_Closing);
			this.Load += new System.EventHandler(this.CKT_SystemMemories_Load);
			this.MouseHover += new System.EventHandler(this.CKT_SystemMemories_MouseHover);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoving);
			this.m_tabSystemMemories.ResumeLayout(false);
			this.m_tabpageReadWriteMemories.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgRW_UnitList)).EndInit();
			this.m_tabpageStoreRecallMemory.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgSR_UnitList)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Repaints the Read/Write grid so comment changes made by the job show up, and keeps the
		/// wait cursor in place.
		/// </summary>
		private void RefreshRWForm()
		{
			m_dgRW_UnitList.Invalidate();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}
		/// <summary>
		/// Advances the Store/Recall bar by one unit and repaints. The caller must not step past
		/// Maximum, because ProgressBar rejects a Value above Maximum.
		/// </summary>
		private void UpdateSRProgress()
		{
			m_SM_UnitProgress.Value += 1;

			m_SM_UnitProgress.Invalidate();
			m_dgSR_UnitList.Invalidate();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Enlarges the Store/Recall bar's range without moving its position. For example, with
		/// Maximum 3, Value 2 and noBars 5, Maximum becomes 8 and Value stays 2, so the bar now
		/// shows 2 of 8.
		/// </summary>
		private void UpdateSRProgressBarCount( int noBars )
		{
			int	tempCount = m_SM_UnitProgress.Value;

			m_SM_UnitProgress.Maximum += noBars;
			m_SM_UnitProgress.Step = 1;
			m_SM_UnitProgress.Value = tempCount;

			m_SM_UnitProgress.Invalidate();
			m_dgSR_UnitList.Invalidate();
			BringToFront();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Re-evaluates the Store button whenever the memory choice changes, because Store is
		/// allowed only for the first 32 entries.
		/// </summary>
		private void m_cbSR_MemoryList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateStoreRecallButtons();
		}

		/// <summary>
		/// Runs once before the form is first shown. Index 0 gives the combo box a valid selection
		/// before any button state is computed, and both grids are styled and bound before rows are
		/// selected.
		/// </summary>
		private void CKT_SystemMemories_Load(object sender, System.EventArgs e)
		{
			/////////////
			// Initialise the Memory List control
			/////////////
			m_cbSR_MemoryList.SelectedIndex = 0;

			/////////////
			// Initialise the Unit List View
			/////////////
			InitialiseReadWriteDatagrid();
			
			/////////////
			// Initialise the Present List View
			/////////////
			InitialiseStoreRecallDatagrid();
			
			// Row 0 is selected in each grid so CurrentCell points at a real row before the first
			// click or key press.
			m_dgSR_UnitList.Select(0);
			m_dgRW_UnitList.Select(0);

			// Checking Get All fires its CheckedChanged handler, which sets m_SyncOption to
			// ID_GETALL.
			m_rbGetAll.Checked = true;

			// No unit starts ticked, so this normally leaves Read All and Write All disabled. The
			// Store/Recall buttons are updated by the SelectedIndexChanged handler when index 0 is
			// set.
			UpdateReadWriteButtons();
		}

		/// <summary>
		/// Builds a four-column style (tick, address, name, comment) for the Read/Write grid, binds
		/// the unit list, then fits the comment column. Any exception is logged through
		/// CKT_ErrorObject instead of being thrown.
		/// </summary>
		private void InitialiseReadWriteDatagrid()
		{
			try
			{
				m_dgRW_UnitList.BackgroundColor = Color.WhiteSmoke;
				m_dgRW_UnitList.RowHeadersVisible = false;

				// Setup multiline datagrid
				m_gsRW = new DataGridTableStyle();
				// A DataGrid bound to an ArrayList matches table styles by the list's type name,
				// so this must equal the name of the bound list's type or the custom columns are
				// ignored.
				m_gsRW.MappingName = m_arrRW_UnitList.GetType().Name;
				m_gsRW.RowHeadersVisible = false;
				m_gsRW.BackColor = Color.LightSeaGreen;
				m_gsRW.AlternatingBackColor = Color.LightYellow;
				m_gsRW.GridLineStyle = DataGridLineStyle.None;

				// Column MappingNames must match property names on CKT_DGUnit (Ticked, Address,
				// UnitName, Comment) for the grid to bind them.
				m_RWCopyTo = new CKT_CP_DestDatagridBool();
				m_RWCopyTo.MappingName = "Ticked";
				m_RWCopyTo.HeaderText = "To";
				m_RWCopyTo.Alignment = HorizontalAlignment.Center;
				m_RWCopyTo.Width = 20;
				m_gsRW.GridColumnStyles.Add( m_RWCopyTo );

				m_RWAddressColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_RWAddressColumn.MappingName = "Address";
				m_RWAddressColumn.HeaderText = "Addr";
				m_RWAddressColumn.Alignment = HorizontalAlignment.Center;
				m_RWAddressColumn.Width = 30;
				m_gsRW.GridColumnStyles.Add( m_RWAddressColumn );

				m_RWUnitNameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_RWUnitNameColumn.MappingName = "UnitName";
				m_RWUnitNameColumn.HeaderText = "UnitName";
				m_RWUnitNameColumn.Alignment = HorizontalAlignment.Left;
				m_RWUnitNameColumn.Width = 230;
				m_gsRW.GridColumnStyles.Add( m_RWUnitNameColumn );

				// Comment width fills the rest of the grid. With the designer width of 500 it is
				// 500 − 20 − 30 − 230 − 4 = 216.
				m_iDGRW_Width_NoScrollbar = m_dgRW_UnitList.Width - m_RWCopyTo.Width - m_RWAddressColumn.Width - m_RWUnitNameColumn.Width - 4;
				// The same width minus the system's vertical scrollbar width; for a 17-pixel
				// scrollbar that gives 199.
				m_iDGRW_Width_Scrollbar = m_dgRW_UnitList.Width - m_RWCopyTo.Width - m_RWAddressColumn.Width - m_RWUnitNameColumn.Width - 4 - SystemInformation.VerticalScrollBarWidth;


				m_RWCommentColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_RWCommentColumn.MappingName = "Comment";
				m_RWCommentColumn.HeaderText = "Comment";
				m_RWCommentColumn.Alignment = HorizontalAlignment.Left;
				// Starts at the no-scrollbar width; CheckReadWriteScrolling corrects it once the
				// grid knows whether it scrolls.
				m_RWCommentColumn.Width = m_iDGRW_Width_NoScrollbar;
				m_gsRW.GridColumnStyles.Add( m_RWCommentColumn );


				//// Add the Grid Table Style to the colletion in the datagrid
				m_dgRW_UnitList.TableStyles.Add(m_gsRW);


				//// Set up the currency manager
				m_cmRW = (CurrencyManager)this.BindingContext[m_arrRW_UnitList];
				// The currency manager is taken from the form's BindingContext for the same list
				// object that becomes the DataSource, so both refer to one binding.
				m_cmRW.Refresh();

				//// Set the datasource to the datagrid
				m_dgRW_UnitList.DataSource = m_arrRW_UnitList;
				m_dgRW_UnitList.Refresh();

				// Must run after DataSource is set, since ScrollbarVisible depends on the bound
				// row count.
				CheckReadWriteScrolling();
			}
			catch(System.Exception err)
			{
				CKT_ErrorObject.AddError( KT_ErrorSeverity.Error, err.Message, "Initialising Read Write Memories View" );
			}
		}

		/// <summary>
		/// Switches the comment column between its two precomputed widths to match the scrollbar's
		/// visibility, so the columns fit without horizontal scrolling.
		/// </summary>
		private void CheckReadWriteScrolling()
		{
			bool	Changed = false;
			if( m_dgRW_UnitList.ScrollbarVisible)
			{
				if( m_iDGRW_Width_Scrollbar!= m_RWCommentColumn.Width)
				{
					m_RWCommentColumn.Width = m_iDGRW_Width_Scrollbar;
					Changed = true;
				}
			}
			else
			{
				if( m_iDGRW_Width_NoScrollbar != m_RWCommentColumn.Width)
				{
					m_RWCommentColumn.Width = m_iDGRW_Width_NoScrollbar;
					Changed = true;
				}
			}

			// UpdateGridStyles is called only on an actual width change, avoiding a restyle when
			// nothing moved.
			if( Changed )
			{
				m_dgRW_UnitList.UpdateGridStyles();
			}
		}

		/// <summary>
		/// Same setup as InitialiseReadWriteDatagrid, applied to the Store/Recall grid and list,
		/// and with the same error handling.
		/// </summary>
		private void InitialiseStoreRecallDatagrid()
		{
			try
			{
				m_dgSR_UnitList.BackgroundColor = Color.WhiteSmoke;
				m_dgSR_UnitList.RowHeadersVisible = false;

				// Setup multiline datagrid
				m_gsSR = new DataGridTableStyle();
				m_gsSR.MappingName = m_arrSR_UnitList.GetType().Name;
				m_gsSR.RowHeadersVisible = false;
				m_gsSR.BackColor = Color.LightSeaGreen;
				m_gsSR.AlternatingBackColor = Color.LightYellow;
				m_gsSR.GridLineStyle = DataGridLineStyle.None;

				m_SRCopyTo = new CKT_CP_DestDatagridBool();
				m_SRCopyTo.MappingName = "Ticked";
				m_SRCopyTo.HeaderText = "To";
				m_SRCopyTo.Alignment = HorizontalAlignment.Center;
				m_SRCopyTo.Width = 20;
				m_gsSR.GridColumnStyles.Add( m_SRCopyTo );

				m_SRAddressColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_SRAddressColumn.MappingName = "Address";
				m_SRAddressColumn.HeaderText = "Addr";
				m_SRAddressColumn.Alignment = HorizontalAlignment.Center;
				m_SRAddressColumn.Width = 30;
				m_gsSR.GridColumnStyles.Add( m_SRAddressColumn );

				m_SRUnitNameColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_SRUnitNameColumn.MappingName = "UnitName";
				m_SRUnitNameColumn.HeaderText = "UnitName";
				m_SRUnitNameColumn.Alignment = HorizontalAlignment.Left;
				m_SRUnitNameColumn.Width = 230;
				m_gsSR.GridColumnStyles.Add( m_SRUnitNameColumn );

				// Same width arithmetic as the Read/Write grid: 216 without a scrollbar, or 216
				// minus the scrollbar width with one.
				m_iDGSR_Width_NoScrollbar = m_dgSR_UnitList.Width - m_SRCopyTo.Width - m_SRAddressColumn.Width - m_SRUnitNameColumn.Width - 4;
				m_iDGSR_Width_Scrollbar   = m_dgSR_UnitList.Width - m_SRCopyTo.Width - m_SRAddressColumn.Width - m_SRUnitNameColumn.Width - 4 - SystemInformation.VerticalScrollBarWidth;


				m_SRCommentColumn = new CKT_CP_SourceDatagridColouredColumn();
				m_SRCommentColumn.MappingName = "Comment";
				m_SRCommentColumn.HeaderText = "Comment";
				m_SRCommentColumn.Alignment = HorizontalAlignment.Left;
				m_SRCommentColumn.Width = m_iDGSR_Width_NoScrollbar;
				m_gsSR.GridColumnStyles.Add( m_SRCommentColumn );


				//// Add the Grid Table Style to the colletion in the datagrid
				m_dgSR_UnitList.TableStyles.Add(m_gsSR);


				//// Set up the currency manager
				m_cmSR = (CurrencyManager)this.BindingContext[m_arrSR_UnitList];
				m_cmSR.Refresh();

				//// Set the datasource to the datagrid
				m_dgSR_UnitList.DataSource = m_arrSR_UnitList;
				m_dgSR_UnitList.Refresh();

				CheckStoreRecallScrolling();
			}
			catch(System.Exception err)
			{
				CKT_ErrorObject.AddError( KT_ErrorSeverity.Error, err.Message, "Initialising Read Write Memories View" );
			}
		}

		/// <summary>
		/// Store/Recall counterpart of CheckReadWriteScrolling, using the Store/Recall precomputed
		/// widths.
		/// </summary>
		private void CheckStoreRecallScrolling()
		{
			bool	Changed = false;
			if( m_dgSR_UnitList.ScrollbarVisible)
			{
				if( m_iDGSR_Width_Scrollbar!= m_SRCommentColumn.Width)
				{
					m_SRCommentColumn.Width = m_iDGSR_Width_Scrollbar;
					Changed = true;
				}
			}
			else
			{
				if( m_iDGSR_Width_NoScrollbar != m_SRCommentColumn.Width)
				{
					m_SRCommentColumn.Width = m_iDGSR_Width_NoScrollbar;
					Changed = true;
				}
			}

			if( Changed )
			{
				m_dgSR_UnitList.UpdateGridStyles();
			}
		}

		/// <summary>
		/// Setting the flag before Close lets the Closing handler allow the close. While a job
		/// runs, this button is disabled.
		/// </summary>
		private void m_btExit_Click(object sender, System.EventArgs e)
		{
			m_bClosingDown = true;
			this.Close();
			return;
		}

		/// <summary>
		/// Ticks every Read/Write row, repaints and re-enables the action buttons; the Deselect and
		/// Store/Recall variants below follow the same pattern.
		/// </summary>
		private void mbtRW_SelectAll_Click(object sender, System.EventArgs e)
		{
			foreach( CKT_DGUnit Unit in m_arrRW_UnitList)
			{
				Unit.Ticked = true;
			}

			m_dgRW_UnitList.Invalidate();

			UpdateReadWriteButtons();
		}

		private void m_btRW_DeselectAll_Click(object sender, System.EventArgs e)
		{
			foreach( CKT_DGUnit Unit in m_arrRW_UnitList)
			{
				Unit.Ticked = false;
			}

			m_dgRW_UnitList.Invalidate();
			
			UpdateReadWriteButtons();
		}

		private void m_btSR_SelectAll_Click(object sender, System.EventArgs e)
		{
			foreach( CKT_DGUnit Unit in m_arrSR_UnitList)
			{
				Unit.Ticked = true;
			}

			m_dgSR_UnitList.Invalidate();

			UpdateStoreRecallButtons();
		}

		private void m_btSR_DeselectAll_Click(object sender, System.EventArgs e)
		{
			foreach( CKT_DGUnit Unit in m_arrSR_UnitList)
			{
				Unit.Ticked = false;
			}

			m_dgSR_UnitList.Invalidate();
			
			UpdateStoreRecallButtons();
		}

		/// <summary>
		/// Handles keys forwarded by the Read/Write grid. Up and Down move a single-row cursor
		/// within the list count, Tab moves focus forward with wrapping, and Enter or Space toggles
		/// the current row's tick.
		/// </summary>
		private void m_dgRW_UnitList_OnInterestingKeysPressed(Keys KeyPressed)
		{
			// Assumes the grid has a current row; the toggle branch indexes the list with it
			// directly.
			int	Row = m_dgRW_UnitList.CurrentCell.RowNumber;
			if( KeyPressed == Keys.Up)
			{
				COBRINOStaticFunctions.UpSingleDatagridCursor(Row,m_arrRW_UnitList.Count, m_dgRW_UnitList);
				return;
			}

			if( KeyPressed == Keys.Down)
			{
				COBRINOStaticFunctions.DownSingleDatagridCursor(Row,m_arrRW_UnitList.Count, m_dgRW_UnitList);
				return;
			}

			if( KeyPressed == Keys.Tab)
			{
				base.SelectNextControl( m_dgRW_UnitList, true, true, true, true );
				return;
			}

			// The grid is repainted and the buttons re-evaluated after a toggle, so the enabled
			// state always follows the ticks.
			if( KeyPressed == Keys.Enter ||
				KeyPressed == Keys.Space ||
				KeyPressed == Keys.Return )
			{
				((CKT_DGUnit)m_arrRW_UnitList[Row]).ToggleTicked();
				m_dgRW_UnitList.Invalidate();

				UpdateReadWriteButtons();

			}
		
		}

		/// <summary>
		/// Read All and Write All are enabled only when at least one unit is ticked. The scan stops
		/// at the first tick, and an empty list leaves both disabled.
		/// </summary>
		private void UpdateReadWriteButtons()
		{
			bool	SomethingSelected = false;
			if( m_arrRW_UnitList.Count != 0 )
			{
				foreach( CKT_DGUnit Unit in m_arrRW_UnitList )
				{
					if( Unit.Ticked == true )
					{
						SomethingSelected = true;
						break;
					}
				}
			}
			
			m_btRW_ReadAllMemories.Enabled = SomethingSelected;
			m_btRW_WriteAllMemories.Enabled = SomethingSelected;


		}

		/// <summary>
		/// Recall needs at least one ticked unit. Store also needs a memory index of 31 or lower.
		/// </summary>
		private void UpdateStoreRecallButtons()
		{
			bool	SomethingSelected = false;
			if( m_arrSR_UnitList.Count != 0 )
			{
				foreach( CKT_DGUnit Unit in m_arrSR_UnitList )
				{
					if( Unit.Ticked == true )
					{
						SomethingSelected = true;
						break;
					}
				}
			}
			
			m_btSR_RecallMemory.Enabled = SomethingSelected;
			if( !SomethingSelected )
			{
				m_btSR_StoreMemory.Enabled = false;
				return;
			}

			// Indices 0–31 are the USER entries and 32–63 the PRESET entries. For example, index
			// 32 ("PRESET:  01") disables Store but leaves Recall enabled.
			if( m_cbSR_MemoryList.SelectedIndex > 31)
			{
				m_btSR_StoreMemory.Enabled = false;
			}
			else
			{
				m_btSR_StoreMemory.Enabled = true;
			}

		}

		/// <summary>
		/// Shift+Tab out of the grid lands on this tab's Exit button.
		/// </summary>
		private void m_dgRW_UnitList_OnReverseTab()
		{
			m_btExit2.Focus();
		}

		/// <summary>
		/// A click on a data cell toggles that row's tick, keeps the row selected, and refreshes
		/// the button state. A click anywhere else only reselects the current row.
		/// </summary>
		private void m_dgRW_UnitList_Click(object sender, System.EventArgs e)
		{

			// HitTest uses the mouse position converted to grid coordinates, because Click itself
			// carries no position.
			if( m_dgRW_UnitList.HitTest( m_dgRW_UnitList.PointToClient( Control.MousePosition ) ).Type == DataGrid.HitTestType.Cell)
			{
				int	Row = m_dgRW_UnitList.CurrentCell.RowNumber;
				((CKT_DGUnit)m_arrRW_UnitList[Row]).ToggleTicked();
				m_dgRW_UnitList.Select( Row );
				// Blocks the UI thread for 200 ms after a toggle.
				System.Threading.Thread.Sleep( 200 );

				UpdateReadWriteButtons();

			}
			else
			{
				m_dgRW_UnitList.Select( m_dgRW_UnitList.CurrentCell.RowNumber );
			}

			m_dgRW_UnitList.Invalidate();
			return;
		}

		/// <summary>
		/// Store/Recall version of the grid click. Unlike the Read/Write version, it reselects the
		/// current row after the toggle as well.
		/// </summary>
		private void m_dgSR_UnitList_Click(object sender, System.EventArgs e)
		{

			if( m_dgSR_UnitList.HitTest( m_dgSR_UnitList.PointToClient( Control.MousePosition ) ).Type == DataGrid.HitTestType.Cell)
			{
				int	Row = m_dgSR_UnitList.CurrentCell.RowNumber;
				((CKT_DGUnit)m_arrSR_UnitList[Row]).ToggleTicked();
				m_dgSR_UnitList.Select( Row );
				System.Threading.Thread.Sleep( 200 );

				UpdateStoreRecallButtons();

			}
			m_dgSR_UnitList.Select( m_dgSR_UnitList.CurrentCell.RowNumber );
			m_dgSR_UnitList.Invalidate();


		}

		/// <summary>
		/// Store/Recall counterpart of the Read/Write key handler, with the same Up, Down, Tab and
		/// toggle behaviour.
		/// </summary>
		private void m_dgSR_UnitList_OnInterestingKeysPressed(Keys KeyPressed)
		{
			int	Row = m_dgSR_UnitList.CurrentCell.RowNumber;
			if( KeyPressed == Keys.Up)
			{
				COBRINOStaticFunctions.UpSingleDatagridCursor(Row,m_arrSR_UnitList.Count, m_dgSR_UnitList);
				return;
			}

			if( KeyPressed == Keys.Down)
			{
				COBRINOStaticFunctions.DownSingleDatagridCursor(Row,m_arrSR_UnitList.Count, m_dgSR_UnitList);
				return;
			}

			if( KeyPressed == Keys.Tab)
			{
				base.SelectNextControl( m_dgSR_UnitList, true, true, true, true );
				return;
			}

			if( KeyPressed == Keys.Enter ||
				KeyPressed == Keys.Space ||
				KeyPressed == Keys.Return )
			{
				((CKT_DGUnit)m_arrSR_UnitList[Row]).ToggleTicked();
				m_dgSR_UnitList.Invalidate();
				UpdateStoreRecallButtons();

			}
		
		}

		/// <summary>
		/// Shift+Tab out of the Store/Recall grid moves focus to this tab's Exit button.
		/// </summary>
		private void m_dgSR_UnitList_OnReverseTab()
		{
			m_btExit.Focus();
		}

		/// <summary>
		/// Starts a recall on a background thread. It locks every control that could change the
		/// job's inputs or start another job, including the whole Read/Write tab page, and leaves
		/// only Cancel active.
		/// </summary>
		private void m_btSR_RecallMemory_Click(object sender, System.EventArgs e)
		{
			// Clearing the flag makes the Closing handler refuse to close until ThreadFinished
			// sets it back.
			m_bClosingDown = false;
			m_btExit.Enabled = false;
			m_cbSR_MemoryList.Enabled = false;
			m_btSR_RecallMemory.Enabled = false;
			m_btSR_StoreMemory.Enabled = false;
			m_btSR_SelectAll.Enabled = false;
			m_btSR_DeselectAll.Enabled = false;
			m_tabpageReadWriteMemories.Enabled = false;
			m_dgSR_UnitList.Enabled = false;
			m_rbSetAll.Enabled = false;
			m_rbGetAll.Enabled = false;
			m_btSR_CancelOperation.Enabled = true ;

			m_btSR_CancelOperation.Focus();

			m_bProcessing = true;
			// Takes the main application form from the first Read/Write unit's nav bar, so that
			// list must hold at least one unit. MouseMoving is subscribed there so the wait cursor
			// also persists over the main window; ThreadFinished removes the subscription.
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove += new MouseEventHandler(this.MouseMoving);
		
			///// Initialise the processing elements
			InitialiseSRProgressBar();

			// Comments are cleared before the run so each row's Comment shows only this run's
			// result.
			foreach( CKT_DGUnit Unit in m_arrSR_UnitList )
			{
				Unit.Comment = "";
			}

			m_dgSR_UnitList.Invalidate();

	
			COBRINOStaticFunctions.CursorWaiting();

			///// Kick off the worker Thread
			m_EventStopThread.Reset();
			// Both events are reset before the thread starts, so neither the stop request nor the
			// stopped signal from an earlier job carries over.
			m_EventThreadStopped.Reset();

			// The selection is captured here, on the UI thread, because the worker methods read
			// m_SelectedMemory instead of the combo box.
			m_SelectedMemory = m_cbSR_MemoryList.SelectedIndex;
			m_WorkerThread = new Thread( new ThreadStart( WorkerThreadRecallMemory ) );
            
			m_WorkerThread.Name = "Recalling Helix Memory";
			m_WorkerThread.Start();

			COBRINOStaticFunctions.CursorWaiting();

		}

		/// <summary>
		/// Entry point of the recall thread. It runs off the UI thread, so any UI changes must go
		/// through the delegate fields.
		/// </summary>
		void WorkerThreadRecallMemory()
		{
			// A new job object per run, stored in the field that the Cancel button reads.
			m_RecallMemory = new CKT_RecallStoreMemory( m_EventStopThread, m_EventThreadStopped );
			// The selected index, read when Recall was clicked, and the sync option are passed to
			// the recall object along with this form for callbacks.
			m_RecallMemory.RecallMemory( m_SelectedMemory, ref m_arrSR_UnitList, m_SyncOption, this );
		}

		/// <summary>
		/// Sizes the Store/Recall bar to the number of ticked units. For example, 3 ticked rows
		/// give a range of 0–3 with the bar at 0; Maximum is later enlarged through
		/// UpdateSRProgressBarCount.
		/// </summary>
		private void InitialiseSRProgressBar()
		{
			int	NoSelected = 0;
			if( m_arrSR_UnitList.Count != 0 )
			{
				foreach( CKT_DGUnit Unit in m_arrSR_UnitList )
				{
					if( Unit.Ticked == true )
					{
						NoSelected+=1;
					}
				}
			}
			


			// Minimum and Maximum are set before Value, so Value = 0 always lies within the new
			// range.
			m_SM_UnitProgress.Minimum = 0;
			m_SM_UnitProgress.Maximum = NoSelected;

			m_SM_UnitProgress.Step = 1;
            
			m_SM_UnitProgress.Value = 0;
		}
		/// <summary>
		/// Entry point of the store thread. It is like the recall thread, except that the list is
		/// passed to StoreMemory by value.
		/// </summary>
		void WorkerThreadStoreMemory()
		{
			m_RecallMemory = new CKT_RecallStoreMemory( m_EventStopThread, m_EventThreadStopped );
			m_RecallMemory.StoreMemory( m_SelectedMemory, m_arrSR_UnitList, m_SyncOption, this );
		}

		/// <summary>
		/// Starts a store with the same lock-down, progress, comment and event steps as the recall
		/// click, then runs WorkerThreadStoreMemory. This button is enabled only for indices 0–31.
		/// </summary>
		private void m_btSR_StoreMemory_Click(object sender, System.EventArgs e)
		{
			m_bClosingDown = false;
			m_btExit.Enabled = false;
			m_cbSR_MemoryList.Enabled = false;
			m_btSR_RecallMemory.Enabled = false;
			m_btSR_StoreMemory.Enabled = false;
			m_btSR_SelectAll.Enabled = false;
			m_btSR_DeselectAll.Enabled = false;
			m_dgSR_UnitList.Enabled = false;
			m_tabpageReadWriteMemories.Enabled = false;
			m_rbSetAll.Enabled = false;
			m_rbGetAll.Enabled = false;
			m_btSR_CancelOperation.Enabled = true ;
			m_btSR_CancelOperation.Focus();

			m_bProcessing = true;
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove += new MouseEventHandler(this.MouseMoving);
		
			///// Initialise the processing elements
			InitialiseSRProgressBar();

			foreach( CKT_DGUnit Unit in m_arrSR_UnitList )
			{
				Unit.Comment = "";
			}

			m_dgSR_UnitList.Invalidate();

	
			COBRINOStaticFunctions.CursorWaiting();

			///// Kick off the worker Thread
			m_EventStopThread.Reset();
			m_EventThreadStopped.Reset();

			m_SelectedMemory = m_cbSR_MemoryList.SelectedIndex;
			m_WorkerThread = new Thread( new ThreadStart( WorkerThreadStoreMemory ) );
            
			m_WorkerThread.Name = "Storing Helix Memory";
			m_WorkerThread.Start();

			COBRINOStaticFunctions.CursorWaiting();

		}

		/// <summary>
		/// Only clears the job's ContinueProcessing flag. The controls stay locked until
		/// ThreadFinished runs.
		/// </summary>
		private void m_btSR_CancelOperation_Click(object sender, System.EventArgs e)
		{
			m_RecallMemory.ContinueProcessing = false;
		}

		/// <summary>
		/// Both Exit buttons share one path, so both set the closing flag before Close.
		/// </summary>
		private void m_btExit2_Click(object sender, System.EventArgs e)
		{
			m_btExit_Click(sender, e);
		}

		/// <summary>
		/// Sets the sync option, which is read by each worker method when a job starts. Both radio
		/// buttons are disabled while a job runs, so the option cannot change mid-job.
		/// </summary>
		private void m_rbSetAll_CheckedChanged(object sender, System.EventArgs e)
		{
			m_SyncOption = KT_SynchroniseOption.ID_SETALL;
		}

		private void m_rbGetAll_CheckedChanged(object sender, System.EventArgs e)
		{
			m_SyncOption = KT_SynchroniseOption.ID_GETALL;
		}

		/// <summary>
		/// Shows the normal cursor over the Cancel button, so it does not look busy while the rest
		/// of the form shows the wait cursor.
		/// </summary>
		private void m_btSR_CancelOperation_MouseEnter(object sender, System.EventArgs e)
		{
			if( m_btSR_CancelOperation.Enabled )
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			else
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Restores the wait cursor when leaving Cancel while it is enabled, meaning a job is still
		/// running.
		/// </summary>
		private void m_btSR_CancelOperation_MouseLeave(object sender, System.EventArgs e)
		{
			if( m_btSR_CancelOperation.Enabled )
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			}
			else
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Sets the status bar text and repaints the Store/Recall grid so updated row comments
		/// appear together with the message.
		/// </summary>
		private void UpdateStatusBar(string s)
		{
			m_StatusBar.Text = s;
			m_dgSR_UnitList.Invalidate();

			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Restores the Store/Recall tab after a job. If the worker thread is still alive, it first
		/// signals the stop event and waits for it to end.
		/// </summary>
		private void ThreadFinished()
		{	
			if( (m_WorkerThread != null) && (m_WorkerThread.IsAlive ) )
			{
				// Stop the Thread
				m_EventStopThread.Set();

				// Waits in 100 ms steps until the worker sets the stopped event or the thread
				// ends, so an unsignalled event cannot block forever once the thread has exited.
				while(m_WorkerThread.IsAlive )
				{
					ManualResetEvent[]		Events = new ManualResetEvent[ 1 ];
					Events[ 0 ] = m_EventThreadStopped;
					if(WaitHandle.WaitAll( Events, 100, true ) )
					{
						// The worker has stopped
						break;
					}
				}
			}


			// Re-enables everything the start click disabled. UpdateStoreRecallButtons then
			// decides Recall and Store from the current ticks and memory index.
			m_StatusBar.Text = "Finished";
			m_btExit.Enabled = true;
			m_btSR_CancelOperation.Enabled = false;
			m_cbSR_MemoryList.Enabled = true;
			m_btSR_SelectAll.Enabled = true;
			m_btSR_DeselectAll.Enabled = true;
			m_dgSR_UnitList.Enabled = true;
			m_tabpageReadWriteMemories.Enabled = true;
			m_rbSetAll.Enabled = true;
			m_rbGetAll.Enabled = true;
			System.Windows.Forms.Cursor.Current = Cursors.Default;

			UpdateStoreRecallButtons();
			this.Invalidate();

			// Closing is allowed again only after the controls are restored.
			m_bClosingDown = true;

			//////// Remove Event Handler
			m_bProcessing = false;
			// Unsubscribes the same handler method that the start click added to the main form.
			// Removing a delegate matches by target and method, so the new instance still removes
			// it.
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove -= new MouseEventHandler(this.MouseMoving);
		}

		/// <summary>
		/// Read/Write counterpart of ThreadFinished. It also re-enables the second Exit button and
		/// clears PresetsLocked on every Read/Write unit before repainting.
		/// </summary>
		private void RWThreadFinished()
		{	
			if( (m_WorkerThread != null) && (m_WorkerThread.IsAlive ) )
			{
				// Stop the Thread
				m_EventStopThread.Set();

				while(m_WorkerThread.IsAlive )
				{
					ManualResetEvent[]		Events = new ManualResetEvent[ 1 ];
					Events[ 0 ] = m_EventThreadStopped;
					if(WaitHandle.WaitAll( Events, 100, true ) )
					{
						// The worker has stopped
						break;
					}
				}
			}


			m_StatusBar.Text = "Finished";
			m_btExit.Enabled = true;
			m_btExit2.Enabled = true;
			m_btRW_CancelReadWriteAll.Enabled = false;
			m_btRW_SelectAll.Enabled = true;
			m_btRW_DeselectAll.Enabled = true;
			m_dgRW_UnitList.Enabled = true;
			m_tabpageStoreRecallMemory.Enabled = true;
			m_rbSetAll.Enabled = true;
			m_rbGetAll.Enabled = true;
			System.Windows.Forms.Cursor.Current = Cursors.Default;

			UpdateReadWriteButtons();


			// Every unit is unlocked, ticked or not, so no row stays locked after a finished or
			// cancelled run.
			foreach( CKT_DGUnit Unit in m_arrRW_UnitList)
			{
				Unit.PresetsLocked = false;
			}

			m_dgRW_UnitList.Invalidate();

			this.Invalidate();

			m_bClosingDown = true;

			//////// Remove Event Handler
			m_bProcessing = false;
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove -= new MouseEventHandler(this.MouseMoving);
		}

		/// <summary>
		/// Asks the running read/write job to stop. RWThreadFinished restores the controls.
		/// </summary>
		private void m_btRW_CancelReadWriteAll_Click(object sender, System.EventArgs e)
		{
			m_ReadWriteAllMemories.ContinueProcessing = false;
		}

		/// <summary>
		/// Same cursor handling as the Store/Recall Cancel button: the normal cursor over the
		/// button and the wait cursor again on leaving while it is enabled.
		/// </summary>
		private void m_btRW_CancelReadWriteAll_MouseEnter(object sender, System.EventArgs e)
		{
			if( m_btRW_CancelReadWriteAll.Enabled )
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			else
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}		
		}

		private void m_btRW_CancelReadWriteAll_MouseLeave(object sender, System.EventArgs e)
		{
			if( m_btRW_CancelReadWriteAll.Enabled )
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			}
			else
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}		
		}

		/// <summary>
		/// Advances the unit bar by one for each unit completed, then brings the dialog to the
		/// front. Value must stay at or below Maximum, which AddBarsToRWUnitProgressBar can raise.
		/// </summary>
		private void UpdateRWUnitProgress()
		{
			m_pbRW_UnitProgress.Value += 1;

			m_pbRW_UnitProgress.Invalidate();
			m_dgRW_UnitList.Invalidate();
			BringToFront();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Advances the per-unit memory bar by one. ResetRWMemoryProgressBar resets it for each
		/// unit.
		/// </summary>
		private void UpdateRWMemoryProgress()
		{
			m_pbRW_MemoryProgress.Value += 1;

			m_pbRW_MemoryProgress.Invalidate();
			m_dgRW_UnitList.Invalidate();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Raises the unit bar's Maximum by noBars while keeping its position. For example, Value 1
		/// of 2 plus 3 bars becomes 1 of 5.
		/// </summary>
		private void AddBarsToRWUnitProgressBar( int noBars )
		{
			int	tempCount = m_pbRW_UnitProgress.Value;

			m_pbRW_UnitProgress.Maximum += noBars;
			m_pbRW_UnitProgress.Step = 1;
			m_pbRW_UnitProgress.Value = tempCount;

			m_pbRW_UnitProgress.Invalidate();
			m_dgRW_UnitList.Invalidate();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Restarts the memory bar at 0 of noItems. Minimum is set first and Value last, so the
		/// final position is always valid for the new range.
		/// </summary>
		private void ResetRWMemoryProgressBar( int noItems )
		{
			m_pbRW_MemoryProgress.Minimum = 0;
			m_pbRW_MemoryProgress.Maximum = noItems;

			m_pbRW_MemoryProgress.Step = 1;
            
			m_pbRW_MemoryProgress.Value = 0;

			m_dgRW_UnitList.Invalidate();
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			BringToFront();
		}

		/// <summary>
		/// Entry point of the read-all thread. It creates a fresh job object with the shared events
		/// so the Cancel button and RWThreadFinished can reach it.
		/// </summary>
		void WorkerThreadReadAllMemories()
		{
			m_ReadWriteAllMemories = new CKT_ReadWriteAllMemories( m_EventStopThread, m_EventThreadStopped );
			m_ReadWriteAllMemories.ReadAllMemories( m_arrRW_UnitList, m_SyncOption, this );
		}

		/// <summary>
		/// Entry point of the write-all thread, which mirrors the read-all thread but calls
		/// WriteAllMemories.
		/// </summary>
		void WorkerThreadWriteAllMemories()
		{
			m_ReadWriteAllMemories = new CKT_ReadWriteAllMemories( m_EventStopThread, m_EventThreadStopped );
			m_ReadWriteAllMemories.WriteAllMemories( m_arrRW_UnitList, m_SyncOption, this );
		}

		/// <summary>
		/// Starts reading all memories. It locks the Read/Write controls, the Store/Recall tab and
		/// both Exit buttons, sizes the progress bars, clears comments, resets the events and
		/// starts the thread.
		/// </summary>
		private void m_btRW_ReadAllMemories_Click(object sender, System.EventArgs e)
		{
			m_bClosingDown = false;
			m_StatusBar.Text = "Finished";
			m_btExit.Enabled = false;
			m_btExit2.Enabled = false;

			m_btRW_CancelReadWriteAll.Enabled = true;
			m_btRW_SelectAll.Enabled = false;
			m_btRW_DeselectAll.Enabled = false;

			m_dgRW_UnitList.Enabled = false;
			m_tabpageStoreRecallMemory.Enabled = false;

			m_rbSetAll.Enabled = false;
			m_rbGetAll.Enabled = false;

			m_btRW_ReadAllMemories.Enabled = false;
			m_btRW_WriteAllMemories.Enabled = false;

			m_btRW_CancelReadWriteAll.Focus();

			m_bProcessing = true;
			// Requires at least one Read/Write unit to reach the main form. RWThreadFinished
			// removes this subscription.
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove += new MouseEventHandler(this.MouseMoving);

			///// Initialise the processing elements
			InitialiseRWProgressBars();

			foreach( CKT_DGUnit Unit in m_arrRW_UnitList )
			{
				Unit.Comment = "";
			}

			m_dgRW_UnitList.Invalidate();

	
			COBRINOStaticFunctions.CursorWaiting();

			///// Kick off the worker Thread
			m_EventStopThread.Reset();
			m_EventThreadStopped.Reset();

			m_WorkerThread = new Thread( new ThreadStart( WorkerThreadReadAllMemories ) );
            
			m_WorkerThread.Name = "Reading Helix Memories";
			m_WorkerThread.Start();

			COBRINOStaticFunctions.CursorWaiting();
		}

		/// <summary>
		/// Sizes the unit bar to the number of ticked units, for example 4 ticked rows give a range
		/// of 0–4, then resets the memory bar to 64 steps.
		/// </summary>
		private void InitialiseRWProgressBars()
		{
			int	NoSelected = 0;
			if( m_arrRW_UnitList.Count != 0 )
			{
				foreach( CKT_DGUnit Unit in m_arrRW_UnitList )
				{
					if( Unit.Ticked == true )
					{
						NoSelected+=1;
					}
				}
			}

			m_pbRW_UnitProgress.Minimum = 0;
			m_pbRW_UnitProgress.Maximum = NoSelected;

			m_pbRW_UnitProgress.Step = 1;
            
			m_pbRW_UnitProgress.Value = 0;

			///// Memory progress bar gets updated for each Unit
			ResetRWMemoryProgressBar( 64 );
		}

		/// <summary>
		/// Starts writing all memories, using the same lock-down and setup sequence as the read
		/// click but running WorkerThreadWriteAllMemories.
		/// </summary>
		private void m_btRW_WriteAllMemories_Click(object sender, System.EventArgs e)
		{
			m_bClosingDown = false;
			m_StatusBar.Text = "Finished";
			m_tabpageStoreRecallMemory.Enabled = false;
			m_btExit.Enabled = false;
			m_btExit2.Enabled = false;

			m_btRW_CancelReadWriteAll.Enabled = true;
			m_btRW_SelectAll.Enabled = false;
			m_btRW_DeselectAll.Enabled = false;

			m_dgRW_UnitList.Enabled = false;
			m_btRW_ReadAllMemories.Enabled = false;
			m_btRW_WriteAllMemories.Enabled = false;
			m_rbSetAll.Enabled = false;
			m_rbGetAll.Enabled = false;

			m_btRW_CancelReadWriteAll.Focus();

			m_bProcessing = true;
			System.Windows.Forms.Form Main = (System.Windows.Forms.Form)((CKT_DGUnit)m_arrRW_UnitList[0]).NavBar.TargetForm.theApplication;
			Main.MouseMove += new MouseEventHandler(this.MouseMoving);

			///// Initialise the processing elements
			InitialiseRWProgressBars();

			foreach( CKT_DGUnit Unit in m_arrRW_UnitList )
			{
				Unit.Comment = "";
			}

			m_dgRW_UnitList.Invalidate();

	
			COBRINOStaticFunctions.CursorWaiting();

			///// Kick off the worker Thread
			m_EventStopThread.Reset();
			m_EventThreadStopped.Reset();

			m_WorkerThread = new Thread( new ThreadStart( WorkerThreadWriteAllMemories ) );
            
			m_WorkerThread.Name = "Writing Helix Memories";
			m_WorkerThread.Start();

			COBRINOStaticFunctions.CursorWaiting();
		}

		/// <summary>
		/// Cancels any close request, including the window's close box, while m_bClosingDown is
		/// false, which is the case from a start click until its finished handler runs.
		/// </summary>
		private void CKT_SystemMemories_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( m_bClosingDown )
			{
				e.Cancel = false;
				return;
			}

			e.Cancel = true;
			return;
		}

		/// <summary>
		/// Forces the wait cursor again on hover while a job runs.
		/// </summary>
		private void CKT_SystemMemories_MouseHover(object sender, System.EventArgs e)
		{
			if( m_bProcessing )
			{
				COBRINOStaticFunctions.CursorWaiting();
			}
		}

		/// <summary>
		/// Shared MouseMove handler for this form, its pages and labels, and the main application
		/// form during a job; it re-applies the wait cursor on each move while m_bProcessing is
		/// true.
		/// </summary>
		private void MouseMoving(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( m_bProcessing )
			{
				COBRINOStaticFunctions.CursorWaiting();
			}

		}

		/// <summary>
		/// A double-click only reselects and repaints the current row. Ticking is handled by the
		/// single-click handler.
		/// </summary>
		private void m_dgRW_UnitList_DoubleClick(object sender, System.EventArgs e)
		{
			m_dgRW_UnitList.Select( m_dgRW_UnitList.CurrentCell.RowNumber );
			m_dgRW_UnitList.Invalidate();
		}

		/// <summary>
		/// Store/Recall counterpart of the Read/Write double-click: it reselects and repaints the
		/// current row without changing ticks.
		/// </summary>
		private void m_dgSR_UnitList_DoubleClick(object sender, System.EventArgs e)
		{
			m_dgSR_UnitList.Select( m_dgSR_UnitList.CurrentCell.RowNumber );
			m_dgSR_UnitList.Invalidate();
		}
	}
}
