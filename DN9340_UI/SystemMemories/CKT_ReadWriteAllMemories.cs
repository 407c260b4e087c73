/*
 * Runs on a worker thread to copy the 32 user memories and the preset memories of each ticked unit
 * in a list, either to the hardware or from it. It reports to the parent form only through
 * delegates posted with BeginInvoke or Invoke. WriteAllMemories and ReadAllMemories share one
 * shape: up to three passes over the list, in which each ticked unit is brought online if needed,
 * has metering stopped, has its memories moved one by one and gets its outcome in Comment. A unit
 * that succeeds is unticked, so the next pass retries only the failures, after a 30 second
 * countdown. Clearing ContinueProcessing ends loops early, the stop event is polled between units
 * and answered by setting the stopped event, and each method ends by posting
 * m_DelegateRWThreadFinished from a finally block.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using DN9340Managed;
using KTMidas;


namespace DN9340_UI.SystemMemories
{
    /// <summary>
    /// Thread class for execution that performs the writing all software user memories and preset memories
    /// to a collection of units selected on the System Write All Presets Form.
    /// </summary>
    public class CKT_ReadWriteAllMemories
    {
        /// <summary>
        /// Signalled by the owner to ask the worker to stop. It is polled with a zero timeout
        /// between units, never waited on.
        /// </summary>
        private ManualResetEvent m_EventStop;
        /// <summary>
        /// Set by this class just before it returns in answer to m_EventStop, so the owner can wait
        /// on it to learn that the loop has stopped.
        /// </summary>
        private ManualResetEvent m_EventStopped;
        /// <summary>
        /// Cleared through ContinueProcessing to cancel. The memory loops test it before each
        /// memory, the retry countdown tests it each second, and a false value after a pass ends
        /// the outer retry loop.
        /// </summary>
        private bool m_bContinueProcessing = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public CKT_ReadWriteAllMemories(ManualResetEvent eventStop, ManualResetEvent eventStopped)
        {
            m_EventStop = eventStop;
            m_EventStopped = eventStopped;

            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Accessor to stop execution dead...
        /// </summary>
        public bool ContinueProcessing
        {
            // Write-only. The worker reads the field directly, so setting it to false is seen at
            // the next check and does not interrupt a memory transfer already under way.
            set{m_bContinueProcessing = value;}
        }

        /// <summary>
        /// write all preset and user memories
        /// </summary>
        /// <param name="theArray">Array Of Units</param>
        /// <param name="SyncOption">Synch Option i.e. Include DDMS</param>
        /// <param name="frmParent">Form to report to</param>
        public void WriteAllMemories(ArrayList theArray, KT_SynchroniseOption SyncOption, CKT_SystemMemories frmParent)
        {
            COBRINOStaticFunctions.CursorWaiting();
            
            try
            {
                // Declared outside the retry loop, so the last memory label, such as " on U05",
                // carries across units and passes until a Cancelled or Presets Locked result
                // clears it.
                string sErrorMessage="";
                // Up to three passes. A pass sets i to 3 when no unit is left ticked or processing
                // was cancelled; otherwise the failed units stay ticked and are retried on the
                // next pass.
                for (int i =0; i < 3;i++)
                {

                    // Shared by every unit in this pass. Each processed unit sets it on one of its
                    // status branches before it is copied into that unit's Comment.
                    string sReportMessage ="Success";

                    foreach (CKT_DGUnit RalralixUnit in theArray)
                    {
                        COBRINOStaticFunctions.CursorWaiting();
                        // Deactivate The Lights
                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights);

                        // Only ticked units without locked presets are processed, and only while
                        // not cancelled; the stop-event check below still runs for skipped units.
                        // A unit marked PresetsLocked in an earlier pass stays ticked but is
                        // skipped here.
                        if(m_bContinueProcessing && !RalralixUnit.PresetsLocked && RalralixUnit.Ticked)
                        {
                            // Tells the finally block whether channel A needs restoring. It is set
                            // before the first memory is loaded and cleared after the normal
                            // restore, so the restore is repeated only when an exception cut the
                            // sequence short.
                            bool bSetChannelA=false;
                            // Set only when EraseFlash throws; it selects the Presets Locked
                            // result.
                            bool bPresetsLocked = false;
							string sStatusMessage;
                            RalralixUnit.Comment = "Processing";
                            // Posted without waiting, so the grid may show Processing after the
                            // unit work has already begun.
                            frmParent.BeginInvoke(frmParent.m_DelegateRefreshRWForm);

                            // set the unit to ONLINE
                            if(RalralixUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                object[] Params = new object[1];
                                Params[0] = "Setting " + RalralixUnit.NavBar.TargetUnit.UnitName + " Online";
                                DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                frmParent.BeginInvoke(updatestatusbar,Params);

                                // Set the unit online, using the Include DDMS flag passed to this function
                                Params = new object[1];
                                Params[0] = SyncOption;
                                DelegateSetOnline SetUnitOnline = RalralixUnit.NavBar.TargetForm.m_SetOnline;
                                // EndInvoke blocks this worker until the target form has run
                                // SetOnline with the sync option on its own thread, so the status
                                // check that follows sees the result of the attempt.
                                RalralixUnit.NavBar.TargetForm.EndInvoke(RalralixUnit.NavBar.TargetForm.BeginInvoke(SetUnitOnline, Params));
                                // Brings the parent dialog back to the front after the online
                                // step, posted to its own thread.
                                frmParent.BeginInvoke(new MethodInvoker(frmParent.BringToFront));
                                COBRINOStaticFunctions.CursorWaiting();
                            }
                            // if the Unit is still not Online, then Fail the write software memories message, otherwise write the read memories
                            if(RalralixUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                // A unit still offline after the attempt fails for this pass and
                                // stays ticked for a retry.
                                sReportMessage = "Failed to go Online";
                                object[] Params = new object[1];
                                DelegateResetRWMemoryProgressbar resetprogressbar;
                                // 64 is the 32 user plus 32 preset steps that a full write takes.
                                // The same value is used to reset the bar after every unit.
                                Params[0] = 64;
                                resetprogressbar = frmParent.m_DelegateResetRWMemoryProgressbar;
                                frmParent.BeginInvoke(resetprogressbar,Params);
                            }
                            else if(eDeviceStatus.Unavailable == RalralixUnit.NavBar.TargetUnit.Online)
                            {
                                // Unavailable is handled like offline: the unit is reported and
                                // left ticked.
                                sReportMessage = "Failed Unit Unavailable";
                                Object[] Params = new object[1];
                                DelegateResetRWMemoryProgressbar resetprogressbar;
                                Params[0] = 64;
                                resetprogressbar = frmParent.m_DelegateResetRWMemoryProgressbar;
                                frmParent.BeginInvoke(resetprogressbar,Params);
                            }
                            else if (eDeviceStatus.Online == RalralixUnit.NavBar.TargetUnit.Online)
                            {
                                // Becomes false at the first failed step, which stops the
                                // remaining memory loops and the flash erase.
                                bool bSuccess = true;
                                try
                                {
                                    // stop the metering first
                                    RalralixUnit.NavBar.TargetUnit.Metering = false;


                                    object[] Params;

                                    // From here on the unit's loaded memory changes, so the
                                    // finally block must put it back to memory 1.
                                    bSetChannelA = true;

                                    //Busy with user 
                                    sStatusMessage = " Writing User Mem: U01"; 
                                    Params = new object[1];
                                    Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                    DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                    frmParent.BeginInvoke(updatestatusbar,Params);

                                    // User memories are numbered 1 to 32 and loaded by that same
                                    // number. The loop stops at the first failure or when
                                    // cancelled.
                                    for(short j=1; 
                                        j<=32 && bSuccess && m_bContinueProcessing; j++)
                                    {
                                        // load the memory we want to work on 
                                        RalralixUnit.NavBar.TargetUnit.LoadMemory(j);
                                        //Update the the working memory from the unit to make sure our preset memories update correctly
                                        bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.SetAllValues();

                                        // Labels are zero padded to two digits: j = 7 gives U07
                                        // and j = 12 gives U12. sErrorMessage records the memory
                                        // in hand, so a failure reports where it stopped, for
                                        // example Failed to Write All Memories on U07.
                                        if(10>j)
                                        {
                                            sStatusMessage = " Writing User Mem: U0"+j.ToString();
                                            sErrorMessage =" on U0"+ j.ToString();
                                        }
                                        else
                                        {
                                            sStatusMessage = " Writing User Mem: U" + j.ToString();
                                            sErrorMessage =" on U"+ j.ToString();
                                        }
                                        Params = new object[1];
                                        Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                        DelegateUpdateStatusBar updateUsersetting = frmParent.m_DelegateUpdateStatusBar;
                                        frmParent.BeginInvoke(updateUsersetting,Params);
                                        // A failed SetAllValues skips the write, and its false
                                        // result ends the loop.
                                        if(bSuccess)
                                            // then write the memory to the unit
                                            bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.WriteToMemory(DN9340_MemoryType.User,j);
                                        // update the progress bar on the R/W all memories dialog
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWMemoryProgress);
                                    }
                                    // Any exception from either erase is taken to mean that the
                                    // presets are locked. bSuccess becomes false, so no preset is
                                    // written.
                                    try
                                    {
                                        //ERASE the Flash
                                        if(bSuccess && m_bContinueProcessing)
                                        {
                                            // Flash banks 0 and 1 are both erased before any
                                            // preset is written. The status for each is posted
                                            // after its erase returns.
                                            RalralixUnit.NavBar.TargetUnit.EraseFlash(0);
                                            sStatusMessage = " Erasing Preset Flash 1"; 
                                            Params = new object[1];
                                            Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                            DelegateUpdateStatusBar updatestatusbar1 = frmParent.m_DelegateUpdateStatusBar;
                                            frmParent.BeginInvoke(updatestatusbar1,Params);

                                            RalralixUnit.NavBar.TargetUnit.EraseFlash(1);
                                            sStatusMessage = " Erasing Preset Flash 2"; 
                                            Params = new object[1];
                                            Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                            DelegateUpdateStatusBar updatestatusbar2 = frmParent.m_DelegateUpdateStatusBar;
                                            frmParent.BeginInvoke(updatestatusbar2,Params);
                                        }
                                    }
                                    catch
                                    {
                                        // The unit is marked PresetsLocked, which makes every
                                        // later pass skip it; its Ticked state is left unchanged.
                                        sStatusMessage = "Erase Flash error.Please check that the Presets are not Locked!"; 
                                        sReportMessage = "Presets are locked";
                                        Params = new object[1];
                                        Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                        DelegateUpdateStatusBar updatestatusbar2 = frmParent.m_DelegateUpdateStatusBar;
                                        frmParent.BeginInvoke(updatestatusbar2,Params);
                                        bSuccess = false;
                                        bPresetsLocked = true;
                                        RalralixUnit.PresetsLocked = true;
                                    }
                                    // Runs only after all user memories and both erases have
                                    // succeeded.
                                    if(bSuccess && m_bContinueProcessing)
                                    {
                                        // Preset j lives at memory number j + 32, so preset 1 is
                                        // loaded as 33 and preset 32 as 64, while WriteToMemory
                                        // takes the preset number j itself.
                                        for(short j=1; j<=32 && bSuccess && m_bContinueProcessing; j++)
                                        {
                                            RalralixUnit.NavBar.TargetUnit.LoadMemory((short)(j + 32));
                                            bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.SetAllValues();
                                            if(10>j)
                                            {
                                                sStatusMessage = " Writing Preset Mem: P0"+j.ToString();
                                                sErrorMessage =" on P0"+ j.ToString();
                                            }
                                            else
                                            {
                                                sStatusMessage = " Writing Preset Mem: P" + j.ToString();
                                                sErrorMessage =" on P"+ j.ToString();
                                            }
                                            Params = new object[1];
                                            Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                            DelegateUpdateStatusBar updatestatusbar3 = frmParent.m_DelegateUpdateStatusBar;
                                            frmParent.BeginInvoke(updatestatusbar3,Params);

                                            if(bSuccess)
                                                bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.WriteToMemory(DN9340_MemoryType.Preset,j);

                                            // One step on the memory progress bar per preset,
                                            // whether or not it was written.
                                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWMemoryProgress);
                                        }
                                    }
                                    // Runs whether or not the transfers succeeded. The &= below
                                    // keeps any earlier failure and adds a failed read of user
                                    // memory 1 to it.
                                    RalralixUnit.NavBar.TargetUnit.LoadMemory((short)1);
                                    // update the Unit's A/B preset to the current preset, and then read that one into memory to keep a/b in sync
                                    bSuccess &= RalralixUnit.NavBar.TargetUnit.Memory.ReadFromMemory( DN9340_MemoryType.User, 1);

                                    // Cleared before the channel A update is posted, so the
                                    // finally block does not restore a second time.
                                    bSetChannelA = false;
                                    RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateSetChannelA);

                                    // Change the comment, update the bars - All this was successful!
                                    if(bSuccess && m_bContinueProcessing)
                                    {
                                        sReportMessage = "Success";
                                        // clear the check box.
                                        RalralixUnit.Ticked = false;
                                    }
                                    else if (bSuccess && !m_bContinueProcessing)
                                    {
                                        // Reached when every step that ran succeeded but
                                        // ContinueProcessing was cleared midway. The unit stays
                                        // ticked.
                                        sReportMessage = "Cancelled";
                                        // check the box
                                        RalralixUnit.Ticked = true;
                                        sErrorMessage = "";
                                    }
                                    else if(bPresetsLocked)
                                    {
                                        // Checked after the cancel case. A locked unit always has
                                        // bSuccess false, so it lands here rather than in the
                                        // generic failure branch.
                                        sReportMessage = "Presets Locked";
                                        sErrorMessage = "";
                                    }
                                    else
                                    {
                                        // Appends the last label reached, for example Failed to
                                        // Write All Memories on P03.
                                        sReportMessage = "Failed to Write All Memories"+sErrorMessage;
                                    }

                                }
                                catch
                                {
                                    // An exception from the unit calls gives a report without a
                                    // memory label. The finally block still restores channel A and
                                    // metering.
                                    sReportMessage = "Failed to Write All Memories";
                                }
                                finally
                                {
                                    // restore the a/b to 1
                                    if(bSetChannelA)
                                    {
                                        RalralixUnit.NavBar.TargetUnit.LoadMemory((short)1);
                                        bSetChannelA = false;
                                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateSetChannelA);
                                    }
                                    // start metering again
                                    RalralixUnit.NavBar.TargetUnit.Metering = true;
                                }
                            }
                            // Every processed unit, whatever its status branch, gets the report
                            // and one step on the unit progress bar.
                            RalralixUnit.Comment = sReportMessage;
                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWUnitProgress);
                            // Update the progress bars for a single unit
                            object[] Params1 = new object[1];
                            DelegateResetRWMemoryProgressbar resetprogressbar1;
                            // Resets the per-unit memory bar to 64 steps, ready for the next unit.
                            Params1[0] = 64;
                            resetprogressbar1 = frmParent.m_DelegateResetRWMemoryProgressbar;
                            frmParent.BeginInvoke(resetprogressbar1,Params1);

                        }
                        // Zero-timeout poll of the stop event. If it is signalled, the stopped
                        // event is set and the method returns at once, and the finally block still
                        // posts RWThreadFinished.
                        if (m_EventStop.WaitOne(0, true)) 
                        {
                            m_EventStopped.Set();
                            return;
                        }

                        // Turns the unit's lights off again once its turn is over.
                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights);
                    }
                    // After a full pass, whether a retry follows depends on how many units are
                    // still ticked.
                    if(m_bContinueProcessing)
                    {
                        // Counts the units left ticked: failures, cancelled units and units marked
                        // PresetsLocked. For example, three units of which one failed give 1, so a
                        // retry pass follows.
                        int cTicked = 0;
                        if(theArray.Count != 0)
                        {
                            foreach (CKT_DGUnit RalralixUnit in theArray)
                            {
                                if(RalralixUnit.Ticked)
                                    cTicked++;
                            }
                        }
                        // Setting i to 3 ends the retry loop once no unit is left ticked.
                        if(cTicked==0)
                            i=3;
                        else
                        {
                            // Only the first two passes wait before a retry. After the third pass
                            // (i = 2) the loop ends, and any failures stay ticked.
                            if(i<2)
                            {
                                // update the status bar to display the retry wait
                                object[] Params = new object[1];
                                Params[0] = "Waiting to retry failures";
                                DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                frmParent.BeginInvoke(updatestatusbar,Params);

                                Params = new object[1];
                                // Adds cTicked steps to the unit progress bar for the units about
                                // to be retried.
                                Params[0] = cTicked;
                                DelegateAddBarsToRWUnitProgressBar addunitbars;
                                addunitbars = frmParent.m_DelegateAddBarsToRWUnitProgressBar;
                                frmParent.BeginInvoke(addunitbars,Params);

                                // Rest 30 seconds between retrys
                                for (int x = 0; x < 30; x++)
                                {
                                    // Counts down from 30 to 1 with one status update per second.
                                    // Clearing ContinueProcessing ends the wait early; the next
                                    // pass then skips every unit and takes the cancel branch.
                                    string sStatusMessage = "Waiting to retry failures.  Retry in "+(30-x).ToString() +" seconds";
                                    Params = new object[1];
                                    Params[0] = sStatusMessage;
                                    updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                    frmParent.BeginInvoke(updatestatusbar,Params);

                                    // Sleep for one second
                                    Thread.Sleep(1000);

                                    if (false == m_bContinueProcessing)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A cancel ends the passes without a retry countdown.
                        i=3;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception that escapes the per-unit handlers, including one from the online
                // or status checks, is logged with its message and ends the whole run.
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Writing All Memories");
            }
            finally
            {
                // Posted on every exit path, including the stop-event return, so the parent form
                // can finish the run.
                frmParent.BeginInvoke(frmParent.m_DelegateRWThreadFinished);
            }
        }
        /// <summary>
        /// read all preset and user memories
        /// </summary>
        /// <param name="theArray">Array Of Units</param>
        /// <param name="SyncOption">Synch Option i.e. Include DDMS</param>
        /// <param name="frmParent">Form to report to</param>        
        public void ReadAllMemories(ArrayList theArray, KT_SynchroniseOption SyncOption, CKT_SystemMemories frmParent)
        {
            COBRINOStaticFunctions.CursorWaiting();
            try
            {
                // Same three-pass retry scheme as WriteAllMemories. Units that are read
                // successfully are unticked.
                for (int i =0; i < 3;i++)
                {
                    string sReportMessage ="Success";

                    // Unlike the write path, this is reset at the start of each pass.
                    string sErrorMessage="";
                    foreach (CKT_DGUnit RalralixUnit in theArray)
                    {
                        COBRINOStaticFunctions.CursorWaiting();
                        // Deactivate The Lights
                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights);
                        // When cancelled, units are skipped and the stop event is not polled; only
                        // the lights are turned off.
                        if(m_bContinueProcessing)
                        {
                            // There is no PresetsLocked check when reading, so any ticked unit is
                            // processed.
                            if(RalralixUnit.Ticked)
                            {
                                RalralixUnit.Comment = "Processing";
                                // Invoke waits until the parent form has refreshed, so Processing
                                // is shown before the unit work starts.
                                frmParent.Invoke(frmParent.m_DelegateRefreshRWForm);

                                // set the unit to ONLINE
                                if(eDeviceStatus.Offline == RalralixUnit.NavBar.TargetUnit.Online)
                                {
                                    object[] Params = new object[1];
                                    Params[0] = "Setting " + RalralixUnit.NavBar.TargetUnit.UnitName + " Online";
                                    DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                    frmParent.BeginInvoke(updatestatusbar,Params);

                                    Params = new object[1];
                                    Params[0] = SyncOption;
                                    DelegateSetOnline SetUnitOnline = RalralixUnit.NavBar.TargetForm.m_SetOnline;
                                    // Blocks until the target form has run SetOnline, so the
                                    // status checks below see the outcome.
                                    RalralixUnit.NavBar.TargetForm.EndInvoke(RalralixUnit.NavBar.TargetForm.BeginInvoke(SetUnitOnline,Params));
                                    
                                    frmParent.BeginInvoke(new MethodInvoker(frmParent.BringToFront));
                                    COBRINOStaticFunctions.CursorWaiting();
                                }
                                if(eDeviceStatus.Offline == RalralixUnit.NavBar.TargetUnit.Online)
                                {
                                    // The unit stays ticked and is retried on the next pass.
                                    sReportMessage = "Failed to go Online";
                                    Object[] Params = new object[1];
                                    DelegateResetRWMemoryProgressbar resetprogressbar;
                                    Params[0] = 64;
                                    resetprogressbar = frmParent.m_DelegateResetRWMemoryProgressbar;
                                    frmParent.BeginInvoke(resetprogressbar,Params);
                                }
                                else if(eDeviceStatus.Unavailable == RalralixUnit.NavBar.TargetUnit.Online)
                                {
                                    sReportMessage = "Failed Unit Unavailable";
                                    Object[] Params = new object[1];
                                    DelegateResetRWMemoryProgressbar resetprogressbar;
                                    Params[0] = 64;
                                    resetprogressbar = frmParent.m_DelegateResetRWMemoryProgressbar;
                                    frmParent.BeginInvoke(resetprogressbar,Params);
                                }
                                else if (eDeviceStatus.Online == RalralixUnit.NavBar.TargetUnit.Online)
                                {
                                    // A false value from any step skips the remaining reads. Each
                                    // step has its own catch, so an exception becomes a failure
                                    // for this unit rather than ending the run.
                                    bool bSuccess = true;

                                    // stop metering and set the channel A preset to 1
                                    RalralixUnit.NavBar.TargetUnit.Metering = false;
                                    try
                                    {
                                        // The active channel is forced to 1 before reading. A
                                        // failure here leaves bSuccess false, so both memory loops are
                                        // skipped.
                                        if(1 != RalralixUnit.NavBar.TargetUnit.Memory.ActiveChannelNumber)
                                        {
                                            RalralixUnit.NavBar.TargetUnit.Memory.ActiveChannelNumber = 1;
                                            RalralixUnit.NavBar.TargetForm.SetChannelA();
                                            COBRINOStaticFunctions.CursorWaiting();
                                        }
                                    }
                                    catch(Exception e2)
                                    {
                                        bSuccess = false;
                                    }
                                    object[] Params;
                                    string sStatusMessage = " Reading User Mem: U01"; 
                                    // Stays 32 if NumberOfPresets throws; that case also sets
                                    // bSuccess false, so no memory is read.
                                    int nCurrentPresetCount = 32;
                                    try
                                    {
                                        nCurrentPresetCount = RalralixUnit.NavBar.TargetUnit.Memory.NumberOfPresets;
                                        // Reset the progress bars
                                        Params = new object[1];
                                        // The bar range is 32 user memories plus this unit's
                                        // preset count, for example 32 + 16 = 48 steps.
                                        Params[0] = 32+nCurrentPresetCount;
                                        DelegateResetRWMemoryProgressbar resetprogressbar;
                                        resetprogressbar = frmParent.m_DelegateResetRWMemoryProgressbar;
                                        frmParent.BeginInvoke(resetprogressbar,Params);

                                        Params = new object[1];
                                        Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                        DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                        frmParent.BeginInvoke(updatestatusbar,Params);
                                    }
                                    catch(Exception e3)
                                    {
                                        bSuccess = false;
                                    }

                                    try
                                    {

                                        // Reads user memories 1 to 32 in order, stopping at the
                                        // first failure or when cancelled.
                                        for(short j=1; 
                                            j<=32 && bSuccess && m_bContinueProcessing; j++)
                                        {
                                            sErrorMessage="";
                                            // Labels are zero padded to two digits, so j = 3 gives
                                            // U03 and j = 15 gives U15.
                                            if(10>j)
                                            {
                                                sStatusMessage = " Reading User Mem: U0"+j.ToString();
                                                sErrorMessage =" on U0"+ j.ToString();
                                            }
                                            else
                                            {
                                                sStatusMessage = " Reading User Mem: U" + j.ToString();
                                                sErrorMessage =" on U"+ j.ToString();
                                            }
                                            Params = new object[1];
                                            Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                            DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                            frmParent.BeginInvoke(updatestatusbar,Params);
                                            try
                                            {
                                                // select the memory to be read
                                                RalralixUnit.NavBar.TargetUnit.LoadMemory(j);
                                            }
                                            catch(Exception e4)
                                            {
                                                bSuccess = false;
                                            }

                                            if(bSuccess && j<=32)
                                            {
                                                try
                                                {
                                                    // Read that memory from the Unit
                                                    bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.ReadFromMemory(DN9340_MemoryType.User,j);
                                                }
                                                catch(Exception e5)
                                                {
                                                    bSuccess = false;
                                                }
                                            }

                                            if(bSuccess)
                                            {	
                                                try
                                                {
                                                    //After reading the presets the app must get presets from opened devices to refresh data
                                                    //for playing back
                                                    Thread.Sleep(500);
                                                    // From here on, a failure is labelled as working
                                                    // memory rather than with the memory number.
                                                    sErrorMessage=" on Working Memory";
                                                    bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.GetAllValues();
                                                }
                                                catch(Exception e6)
                                                {
                                                    bSuccess = false;
                                                }
                                            }

                                            // update the progress bar on the R/W all memories dialog
                                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWMemoryProgress);

                                        }
                                    }
                                    catch(Exception e7)
                                    {
                                        bSuccess = false;
                                    }
                                    try
                                    {
                                        // Presets are numbered after the 32 user memories: preset
                                        // j is loaded as memory j + 32, so preset 1 is loaded as
                                        // 33.
                                        for(short j=1; j <= nCurrentPresetCount && bSuccess && m_bContinueProcessing; j++)
                                        {
                                            short presetnumber = (short)(j+32);
                                            if(10>j)
                                            {
                                                sStatusMessage = " Reading Preset Mem: P0"+j.ToString();
                                                sErrorMessage =" on P0"+ j.ToString();
                                            }
                                            else
                                            {
                                                sStatusMessage = " Reading Preset Mem: P" + j.ToString();
                                                sErrorMessage =" on P"+ j.ToString();
                                            }
                                            RalralixUnit.NavBar.TargetUnit.LoadMemory(presetnumber);

                                            int c_PresetsInUser = RalralixUnit.NavBar.TargetUnit.Memory.NumberOfPresets;

                                            // Presets beyond 32 are loaded but not read, and bSuccess
                                            // keeps its earlier value for them.
                                            if(j<=32)
                                                bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.ReadFromMemory(DN9340_MemoryType.Preset,j);
                                            // Do the same process as for software memories on the progress bar and the status bar
                                            Params = new object[1];

                                            Params[0] = "Unit " + RalralixUnit.NavBar.TargetUnit.UnitName + sStatusMessage;
                                            DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                            frmParent.BeginInvoke(updatestatusbar,Params);
                                            // The same half-second pause and GetAllValues refresh
                                            // as for user memories, with the same working memory
                                            // label on failure.
                                            if (bSuccess)
                                            {
                                                Thread.Sleep(500);
                                                sErrorMessage=" on Working Memory";
                                                bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.GetAllValues();
                                            }
                                            // One step on the memory progress bar per preset, read
                                            // or not.
                                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWMemoryProgress);
                                        }
                                    }
                                    catch(Exception e8)
                                    {
                                        bSuccess = false;
                                    }

                                    // Change the comment, update the bars - All this was successful!
                                    if(bSuccess && m_bContinueProcessing)
                                    {
                                        sReportMessage = "Success";
                                        // clear the check box.
                                        RalralixUnit.Ticked = false;
                                        sErrorMessage="";
                                    }
                                    else if(bSuccess && !m_bContinueProcessing)
                                    {
                                        // Every step that ran succeeded but the run was cancelled,
                                        // so the unit stays ticked with no error label.
                                        sReportMessage = "Cancelled";
                                        // check the box
                                        RalralixUnit.Ticked = true;
                                        sErrorMessage="";
                                    }
                                    else
                                    {
                                        // Failures stay ticked for the next pass and carry the
                                        // last label, for example Failed to Read All Memories on
                                        // P04, or on Working Memory when GetAllValues failed.
                                        sReportMessage = "Failed to Read All Memories"+sErrorMessage;
                                        // check the box
                                        RalralixUnit.Ticked = true;
                                    }
                                    // Channel A is reset to user memory 1 only after a successful
                                    // read. On failure the unit keeps whichever memory was loaded
                                    // last.
                                    if(bSuccess)
                                    {
                                        RalralixUnit.NavBar.TargetUnit.LoadMemory((short)1);
                                        bSuccess = RalralixUnit.NavBar.TargetUnit.Memory.ReadFromMemory(DN9340_MemoryType.User,1);
                                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateSetChannelA);
                                    }

                                    // Metering is restarted whether or not the reads succeeded.
                                    RalralixUnit.NavBar.TargetUnit.Metering = true;
                                    RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights);
                                }
                                // Every processed unit gets its report and one step on the unit
                                // progress bar.
                                RalralixUnit.Comment = sReportMessage;
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateRWUnitProgress);
                                COBRINOStaticFunctions.CursorWaiting();
                            }
                            // Polled only while not cancelled, after every unit, ticked or not. A
                            // signal sets the stopped event, and the finally block still posts
                            // RWThreadFinished.
                            if (m_EventStop.WaitOne(0, true)) 
                            {
                                m_EventStopped.Set();
                                return;
                            }
                        }
                        RalralixUnit.NavBar.TargetForm.BeginInvoke(RalralixUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights);
                    }
                    // Same retry accounting as the write path: units still ticked after the pass
                    // decide whether another pass runs.
                    if(m_bContinueProcessing)
                    {
                        int cTicked = 0;
                        if(theArray.Count != 0)
                        {
                            foreach (CKT_DGUnit RalralixUnit in theArray)
                            {
                                if(RalralixUnit.Ticked)
                                    cTicked++;
                            }
                        }
                        // No unit left ticked, so setting i to 3 ends the retries.
                        if(cTicked==0)
                            i=3;
                        else
                        {
                            // Only the first two passes wait; after the third, any units still
                            // ticked remain failed.
                            if(i<2)
                            {
                                // update the status bar to display the retry wait
                                object[] Params = new object[1];
                                Params[0] = "Waiting to retry failures";
                                DelegateUpdateStatusBar updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                frmParent.BeginInvoke(updatestatusbar,Params);

                                Params = new object[1];
                                // Adds one unit step per ticked unit for the retry pass.
                                Params[0] = cTicked;
                                DelegateAddBarsToRWUnitProgressBar addunitbars;
                                addunitbars = frmParent.m_DelegateAddBarsToRWUnitProgressBar;
                                frmParent.BeginInvoke(addunitbars,Params);

                                // Rest 30 seconds between retrys
                                for (int x = 0; x < 30; x++)
                                {
                                    // Counts down from 30 to 1, one update per second. A cancel
                                    // breaks out early, and the next pass then takes the cancel
                                    // branch.
                                    string sStatusMessage = "Waiting to retry failures.  Retry in "+(30-x).ToString() +" seconds";
                                    Params = new object[1];
                                    Params[0] = sStatusMessage;
                                    updatestatusbar = frmParent.m_DelegateUpdateStatusBar;
                                    frmParent.BeginInvoke(updatestatusbar,Params);

                                    // Sleep for one second
                                    Thread.Sleep(1000);

                                    if (false == m_bContinueProcessing)
                                    {
                                        break;
                                    }
                                }
                                COBRINOStaticFunctions.CursorWaiting();
                            }
                        }
                    }
                    else
                    {
                        // A cancel ends the passes without a retry countdown.
                        i=3;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception that escapes the per-unit handlers is logged under Reading All
                // Memories and ends the run.
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Reading All Memories");
            }
            finally
            {
                frmParent.BeginInvoke(frmParent.m_DelegateRWThreadFinished);
            }
        }
    }
}
