using DN9340Managed;

namespace DN9340_UI
{
	// Unit window calls that the memory dialogs make through BeginInvoke on the window.
	public delegate void DelegateSetOnline(KT_SynchroniseOption SyncOption);
	public delegate void DelegateDeactivateMeLights();
	public delegate void DelegateSetChannelA();

	// Memory dialog updates that the worker threads post back to CKT_SystemMemories.
	public delegate void DelegateUpdateStatusBar(string Text);
	public delegate void DelegateThreadFinished();
	public delegate void DelegateUPdateSRProgress();
	public delegate void DelegateAddBarsToSRProgressBar(int NoBars);
	public delegate void DelegateRWThreadFinished();
	public delegate void DelegateUpdateRWUnitProgress();
	public delegate void DelegateUpdateRWMemoryProgress();
	public delegate void DelegateAddBarsToRWUnitProgressBar(int NoBars);
	public delegate void DelegateResetRWMemoryProgressbar(int NoItems);
	public delegate void DelegateRefreshRWForm();
}
