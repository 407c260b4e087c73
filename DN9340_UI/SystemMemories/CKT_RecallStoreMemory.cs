using System;
using System.Collections;
using DN9340Managed;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PelneVio;
using KTMidas;

namespace DN9340_UI.SystemMemories
{
    /// <summary>
    /// This object runs as a thread to move the unit data to the memories
    /// and manages units that are offline and takes them online to process and
    /// go back offline.
    /// It also can manage units that are not online and give it a go even when
    /// the online or offline mode is a single or dual mode unit and not connected.
    /// </summary>
    public class CKT_RecallStoreMemory
    {
        /// <summary>
        /// Set by the parent to ask this object to stop. It is polled without waiting after each
        /// unit.
        /// </summary>
        private ManualResetEvent m_EventStop;
        /// <summary>
        /// Set by this object only when it stops because of m_EventStop, not when it finishes
        /// normally.
        /// </summary>
        private ManualResetEvent m_EventStopped;

        private bool m_bContinueProcessing = true;

        /// <summary>
        /// Construct the object passing in the thread control movement that the
        /// parent will use.  This means that you have to clean up the thread and
        /// terminate the object.
        /// </summary>
        /// <param name="eventStop">ManualResetEvent set by the parent to control this object</param>
        /// <param name="eventStopped">ManualResetEvent to indicate this object has finished</param>
        public CKT_RecallStoreMemory(
                                    ManualResetEvent eventStop,
                                    ManualResetEvent eventStopped)
        {
            // Remember parent MRE
            m_EventStop = eventStop;
            m_EventStopped = eventStopped;

            // Cursor.Current only affects the thread that sets it, which is why the wait cursor is
            // set again and again through the run.
            Cursor.Current = Cursors.WaitCursor;   
        }

        ///--------------------------------------------------------------
        ///
        /// This routine is passed the number of the memory to recall memory from.
        /// This is the actual number either 0 - 31 for main memories or
        /// 32 - 63 if Preset memories are defined.
        /// The routine takes all the units across and sends the data.
        /// If the unit is not online then the routine goes online and then 
        /// fetches the values.
        /// If the unit states offline then it goes offline.
        /// 
        /// As of 13th March 2009 make sure that this can run a failure cycle
        /// to keep trying to sort the units out if they fail.  Note this only has 
        /// an effect if the comms fail, if it is just a unit failing to recall or store 
        /// it will just move on.
        ///-----------------------
        public void RecallMemory(
            int SelectedIndex,
            [MarshalAs(UnmanagedType.SafeArray)] ref ArrayList theArray,
            KT_SynchroniseOption SyncOption,
            CKT_SystemMemories frmParent)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                const int MAX_ATTEMPTS = 3;
                string sComment;
                bool bResult;
                int k;
                int iSecond = 0;

                // One attempt is one pass over every ticked unit. Units that succeed are unticked,
                // so later passes only touch the failures.
                for (int i = 0; i < MAX_ATTEMPTS; i++)
                {
                    sComment = "Success";
                    Cursor.Current = Cursors.WaitCursor;

                    foreach (CKT_DGUnit TheUnit in theArray)
                    {
                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights, null);

                        // A cancel seen here leaves the rest of the units untouched for this pass.
                        if (!m_bContinueProcessing)
                        {
                            break;
                        }

                        if (TheUnit.Ticked)
                        {
                            // Shown while the unit is worked on; it is overwritten with the final
                            // result further down.
                            TheUnit.Comment = "Processing";

                            if (TheUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                // Go Online
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Setting " + TheUnit.NavBar.TargetUnit.UnitName + " Online"});
                                // EndInvoke makes this thread wait until the unit's form has
                                // finished going online, so the status checks that follow see the
                                // new state rather than the old one.
                                TheUnit.NavBar.TargetForm.EndInvoke(TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_SetOnline, new object[] { SyncOption }));

                                Cursor.Current = Cursors.WaitCursor;
                                frmParent.BeginInvoke(new MethodInvoker(frmParent.BringToFront));
                            }

                            // Online is read again after the attempt; a unit that is still offline
                            // is recorded as a failure and stays ticked for the next pass.
                            if (TheUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                sComment = "Failed to go Online";
                            }
                            else if (eDeviceStatus.Unavailable == TheUnit.NavBar.TargetUnit.Online)
                            {
                                sComment = "Failed Unit Unavailable";
                            }
                            else if (eDeviceStatus.Online == TheUnit.NavBar.TargetUnit.Online)
                            {
                                try
                                {
                                    bResult = false;
                                    bool bIndexOK = true;

                                    if (SelectedIndex <= 31)                                // This is the range of memories to store to
                                    {
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Recalling User Memory" });
                                        // Main memories 0-31 are sent to the unit as 1-32, so
                                        // index 0 recalls unit memory 1 and index 31 recalls unit
                                        // memory 32.
                                        bResult = TheUnit.NavBar.TargetUnit.Memory.ReadFromMemory(DN9340_MemoryType.User, (short)(SelectedIndex + 1));
                                    }
                                    else if (TheUnit.NavBar.TargetUnit.Memory.NumberOfPresets >= (short)(SelectedIndex - 31))       // first Preset memory
                                    {
                                        bIndexOK = true;
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Recalling Preset Memory" });
                                        // Same offset as the range check above, so index 32 reads
                                        // preset 1.
                                        bResult = TheUnit.NavBar.TargetUnit.Memory.ReadFromMemory(DN9340_MemoryType.Preset, (short)(SelectedIndex - 31));
                                    }
                                    else
                                    {
                                        // A preset the unit does not have leaves the unit
                                        // ticked, so it is tried again on every pass even though
                                        // the answer cannot change.
                                        bResult = false;
                                        bIndexOK = false;
                                        sComment = "Preset Memory does not exist";
                                    }

                                    if (bResult)
                                    {
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Updating Memory" });
                                        // Values are only fetched after a successful recall; a
                                        // failed recall skips this and is reported as a failed
                                        // transfer.
                                        bResult = TheUnit.NavBar.TargetUnit.Memory.GetAllValues();
                                    }

                                    // Clearing Ticked is what marks a unit as done; the retry
                                    // count below only counts units still ticked.
                                    if (bResult && m_bContinueProcessing)
                                    {
                                        sComment = "Success";
                                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateSetChannelA, null);
                                        TheUnit.Ticked = false;
                                    }
                                    else if (bResult && !m_bContinueProcessing)
                                    {
                                        // The data did reach the unit, but the unit stays
                                        // ticked so a cancelled run still lists it as outstanding.
                                        sComment = "Cancelled";
                                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateSetChannelA, null);
                                        TheUnit.Ticked = true;
                                    }
                                    else if (!bIndexOK)
                                    {
                                        sComment = "Preset Memory does not exist";
                                    }
                                    else
                                    {
                                        sComment = "Failed to transfer data";
                                    }

                                    TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights, null);
                                }
                                catch (Exception)
                                {
                                    // Any exception from the unit calls lands here and leaves the
                                    // unit ticked, so it is retried on the next pass.
                                    if (KT_SynchroniseOption.ID_GETALL == SyncOption)
                                    {
                                        sComment = "Get All Values Failed";
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Get All Values Failed" });
                                    }
                                    else // RMBSTORE
                                    {
                                        sComment = "Set All Values Failed";
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Set All Values Failed" });
                                    }
                                }
                            }
                            else
                            {
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Unavailable" });
                                sComment = "Unit Unavailable.";
                            }

                            TheUnit.Comment = sComment;
                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRSProgress);
                            Cursor.Current = Cursors.WaitCursor;
                        }

                        // Has Stop Event been signalled?
                        if (m_EventStop.WaitOne(0, true))
                        {
                            m_EventStopped.Set();
                            return;
                        }

                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights, null);
                    }

                    // Only ticked units are counted; these are the ones that failed or were
                    // cancelled on this pass.
                    if (m_bContinueProcessing)
                    {
                        k = 0;
                        if (theArray.Count != 0)
                        {
                            foreach (CKT_DGUnit TheUnit in theArray)
                            {
                                if (TheUnit.Ticked)
                                {
                                    k++;
                                }
                            }
                        }
                        // Nothing is left to do, so the loop counter is pushed to the limit and
                        // the loop ends.
                        if (k == 0)
                        {
                            i = MAX_ATTEMPTS;
                        }
                        else if (i < (MAX_ATTEMPTS - 1))
                        {
                            // work out how long to wait
                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Waiting to retry failures" });
                            // k is the number of units still to be retried, passed to the parent
                            // to size its progress display.
                            frmParent.BeginInvoke(frmParent.m_DelegateAddBarsToSRProgressBar, new object[] { k });
                            // A 30 second countdown made of one second sleeps. ContinueProcessing
                            // is checked after each sleep, so a cancel takes effect within about a
                            // second.
                            for (iSecond = 0; iSecond < 30; iSecond++)
                            {
                                string text = "Waiting to retry failures.  Retry in " + (30 - iSecond).ToString() + " seconds";
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { text });
                                System.Threading.Thread.Sleep(1000);
                                if (!m_bContinueProcessing)
                                {
                                    break;
                                }
                            }
                            Cursor.Current = Cursors.WaitCursor;
                        }
                    }
                    else
                    {
                        // Cancelled through ContinueProcessing: no more passes are made.
                        i = MAX_ATTEMPTS;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Recalling Memory");
            }
            finally
            {
                // Always posted, whether the run succeeded, failed or was stopped, so the parent
                // can tidy up the thread.
                frmParent.BeginInvoke(frmParent.m_DelegateThreadFinished, null);
            }
        }

        /// <summary>
        /// Write-only switch the parent uses to cancel. It is checked between units, after each
        /// transfer and during the retry countdown. It does not end a transfer already in progress.
        /// </summary>
        public bool ContinueProcessing
        {
            set
            {
                m_bContinueProcessing = value;
            }
        }

        ///--------------------------------------------------------------
        ///
        /// This routine is passed the number of the memory to store memory to.
        /// This is the actual number 0 - 31 for main memories.
        /// The routine takes all the units across and sends the data.
        /// If the unit is not online then the routine goes online and then 
        /// stores the values.
        /// If the unit states offline then it goes offline.
        /// 
        /// As of 13th March 2009 make sure that this can run a failure cycle
        /// to keep trying to sort the units out if they fail.  Note this only has 
        /// an effect if the comms fail, if it is just a unit failing to recall or store 
        /// it will just move on.
        ///-----------------------
        public void StoreMemory(
                                int SelectedIndex,
                                ArrayList theArray,
                                KT_SynchroniseOption SyncOption,
                                CKT_SystemMemories frmParent)
        {

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                const int MAX_ATTEMPTS = 3;
                string sComment;
                bool bResult;
                int k;
                int iSecond = 0;

                for (int i = 0; i < MAX_ATTEMPTS; i++)
                {
                    sComment = "Success";
                    Cursor.Current = Cursors.WaitCursor;

                    foreach (CKT_DGUnit TheUnit in theArray)
                    {
                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights, null);

                        if (!m_bContinueProcessing)
                        {
                            break;
                        }

                        if (TheUnit.Ticked)
                        {
                            TheUnit.Comment = "Processing";

                            if (TheUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                // Go Online
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Setting " + TheUnit.NavBar.TargetUnit.UnitName + " Online" });
                                TheUnit.NavBar.TargetForm.EndInvoke(TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_SetOnline, new object[] { SyncOption }));

                                Cursor.Current = Cursors.WaitCursor;
                                frmParent.BeginInvoke(new MethodInvoker(frmParent.BringToFront));
                            }

                            if (TheUnit.NavBar.TargetUnit.Online == eDeviceStatus.Offline)
                            {
                                sComment = "Failed to go Online";
                            }
                            else if (eDeviceStatus.Unavailable == TheUnit.NavBar.TargetUnit.Online)
                            {
                                sComment = "Failed Unit Unavailable";
                            }
                            else if (eDeviceStatus.Online == TheUnit.NavBar.TargetUnit.Online)
                            {
                                try
                                {
                                    bResult = false;
                                    // Values are sent to the unit first. The store to memory is
                                    // only done if that send succeeded.
                                    bResult = TheUnit.NavBar.TargetUnit.Memory.SetAllValues();
                                    if (bResult)
                                    {
                                        // The same one-based numbering as the recall: index 0 is
                                        // stored to unit memory 1. Only main memories are stored,
                                        // never presets.
                                        bResult = TheUnit.NavBar.TargetUnit.Memory.WriteToMemory(DN9340_MemoryType.User, (short)(SelectedIndex + 1));
                                    }
                                    else
                                    {
                                        // This message is replaced by the failed transfer message
                                        // below, because bResult is still false at that point.
                                        sComment = "Failed to Set All Values";
                                    }

                                    if (bResult && m_bContinueProcessing)
                                    {
                                        sComment = "Success";
                                        // A unit that stored successfully is unticked and is
                                        // skipped on any retry pass.
                                        TheUnit.Ticked = false;
                                    }
                                    else if (bResult && !m_bContinueProcessing)
                                    {
                                        sComment = "Cancelled";
                                        // The store did complete, but the unit stays ticked so it
                                        // is shown as outstanding after a cancel.
                                        TheUnit.Ticked = true;
                                    }
                                    else
                                    {
                                        sComment = "Failed to transfer data to the unit";
                                    }

                                    TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateSetChannelA, null);
                                }
                                catch (Exception)
                                {
                                    // The message depends on SyncOption, not on which call threw.
                                    if (KT_SynchroniseOption.ID_GETALL == SyncOption)
                                    {
                                        sComment = "Get All Values Failed";
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Get All Values Failed" });
                                    }
                                    else // RMBSTORE
                                    {
                                        sComment = "Set All Values Failed";
                                        frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Set All Values Failed" });
                                    }
                                }
                            }
                            else
                            {
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Unit " + TheUnit.NavBar.TargetUnit.UnitName + " Unavailable" });
                                sComment = "Unit Unavailable.";
                            }

                            TheUnit.Comment = sComment;
                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateRSProgress);
                            Cursor.Current = Cursors.WaitCursor;
                        }

                        // Has Stop Event been signalled?
                        if (m_EventStop.WaitOne(0, true))
                        {
                            m_EventStopped.Set();
                            return;
                        }
                        TheUnit.NavBar.TargetForm.BeginInvoke(TheUnit.NavBar.TargetForm.m_DelegateDeactivateMeLights, null);
                    }

                    // Counts the units still ticked after this pass; a count of zero ends the
                    // retries early.
                    if (m_bContinueProcessing)
                    {
                        k = 0;
                        if (theArray.Count != 0)
                        {
                            foreach (CKT_DGUnit TheUnit in theArray)
                            {
                                if (TheUnit.Ticked)
                                {
                                    k++;
                                }
                            }
                        }
                        if (k == 0)
                        {
                            i = MAX_ATTEMPTS;
                        }
                        else if (i < (MAX_ATTEMPTS - 1))
                        {
                            // work out how long to wait
                            frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { "Waiting to retry failures" });
                            frmParent.BeginInvoke(frmParent.m_DelegateAddBarsToSRProgressBar, new object[] { k });
                            // Same 30 second countdown as in RecallMemory. It gives up early when
                            // ContinueProcessing is cleared.
                            for (iSecond = 0; iSecond < 30; iSecond++)
                            {
                                string text = "Waiting to retry failures.  Retry in " + (30 - iSecond).ToString() + " seconds";
                                frmParent.BeginInvoke(frmParent.m_DelegateUpdateStatusBar, new object[] { text });
                                System.Threading.Thread.Sleep(1000);
                                if (!m_bContinueProcessing)
                                {
                                    break;
                                }
                            }
                            Cursor.Current = Cursors.WaitCursor;
                        }
                    }
                    else
                    {
                        // A cancel stops any further passes.
                        i = MAX_ATTEMPTS;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Storing Memory");
            }
            finally
            {
                frmParent.BeginInvoke(frmParent.m_DelegateThreadFinished, null);
            }
        }
    }
}
