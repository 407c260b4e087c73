/*
 * Holds shared constants and static helpers for the channel list and the mouse cursor. The helpers
 * move a DataGrid selection up or down one row with wraparound, show the wait cursor, and run
 * pending window messages while keeping the current cursor.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using KTMidas;

namespace DN9340_UI
{
	public abstract class COBRINOStaticFunctions
	{
		public const string SOFTWAREVERSION = "Version:        4.10";
		public const short RETRY_COUNT = 3;
		public const int RETRY_PERIOD_SECONDS = 30;
		public const short MAX_MEMORIES = 64;
		/// <summary>
		/// The 64 memories are split evenly: 32 user and 32 preset.
		/// </summary>
		public const short MAX_USER_MEM = MAX_MEMORIES/2;
		public const short MAX_PRESET_MEM = MAX_MEMORIES/2;

		/// <summary>
		/// With one row nothing moves. From the last row the selection wraps to row 0. Errors are
		/// logged, and the grid is redrawn in every case.
		/// </summary>
		public static void DownSingleDatagridCursor(int Current, int count, DataGrid grid)
		{
			try			
			{
				if (1!=count)
				{
					grid.UnSelect(Current);
					if (Current==count-1)
					{
						grid.CurrentCell = new DataGridCell(0 , 1);
						grid.Select(0);
					}
					else
					{
						grid.CurrentCell = new DataGridCell(Current+1,1);
						grid.Select(Current+1);
					}
				}
			}
			catch(Exception except)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, except.Message, "Channel List Navigation Error");
			}
			finally
			{
				grid.Invalidate();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Mirrors DownSingleDatagridCursor: from row 0 the selection wraps to row count-1.
		/// </summary>
		public static void UpSingleDatagridCursor(int Current, int count, DataGrid grid)
		{
			try			
			{
				if (1!=count)
				{
					grid.UnSelect(Current);
					if (Current==0)
					{
						grid.CurrentCell = new DataGridCell(count-1,0);
						grid.Select(count-1);
					}
					else
					{
						grid.CurrentCell = new DataGridCell(Current-1,0);
						grid.Select(Current-1);
					}
				}
			}
			catch(Exception except)
			{
				CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, except.Message, "Channel List Navigation Error");
			}
			finally
			{
				grid.Invalidate();
				Thread.Sleep(10);
			}
		}

		public static void CursorWaiting()
		{
			Cursor.Current = Cursors.WaitCursor;
			Cursor.Hide();
			Cursor.Show();
		}

		public static void DoOutstandingEvents()
		{
			// Application.DoEvents can change the cursor, so it is saved and restored around the
			// call.
			Cursor saveCusor = Cursor.Current;
			Application.DoEvents();
			Cursor.Current = saveCusor;
			Cursor.Hide();
			Cursor.Show();
			saveCusor = null;
		}
	}
}
