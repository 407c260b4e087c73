using System;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for CKT_DestinationDataGrid.
	/// </summary>
	public class CKT_DestinationDataGrid : DataGrid
	{
		public delegate void InterestingKeysPressed(Keys KeyPressed);
		public event InterestingKeysPressed OnInterestingKeysPressed;

		public delegate void ReverseTab();
		public event ReverseTab OnReverseTab;
		
		MethodInfo m_mi;

		public CKT_DestinationDataGrid()
		{
			Type ty = this.GetType();
			Type tyb = ty.BaseType;

			// Finds the base DataGrid's non-public DataGridRows getter by reflection. If no such
			// method exists, m_mi is null and so is DataGridRows.
			m_mi = tyb.GetMethod("get_DataGridRows", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
		}
		#region Class Properties/Fields

		public void UpdateGridStyles()
		{
			this.UpdateStyles();
		}

		public bool ScrollbarVisible
		{
			get{return this.VertScrollBar.Visible;}
		}
		public System.Reflection.MethodInfo DataGridRows
		{
			get{return m_mi;}
		}

		#endregion

		#region Overridden
		protected override void  OnMouseMove(MouseEventArgs e)
		{
			DataGrid.HitTestInfo myHitInfo = this.HitTest(new Point(e.X,e.Y));
			// Nasty hacked event call to cancel out the resizing of the children of the grid columns
			// cannot find an anonymous way of handling this otherwise.
			if (myHitInfo.Type==DataGrid.HitTestType.ColumnResize)
				return;

			base.OnMouseMove (e);
		}

		protected override void  OnMouseDown(MouseEventArgs e)
		{
			DataGrid.HitTestInfo myHitInfo = this.HitTest(new Point(e.X,e.Y));
			// Nasty hacked event call to cancel out the resizing of the children of the grid columns
			// cannot find an anonymous way of handling this otherwise.
			if (myHitInfo.Type==DataGrid.HitTestType.ColumnResize)
				return;

			base.OnMouseDown (e);
		}

		/// <summary>
		/// Shift+Tab is consumed and raised as OnReverseTab even with no subscriber.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// catches shift tab		
			if (keyData == (Keys.Shift|Keys.Tab))
			{
				if (OnReverseTab != null)
					OnReverseTab();

				return true;
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// Returns true for every key, so the base grid handles no dialog keys. Up, Down, Tab,
		/// Space and Enter are passed to subscribers.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Down:
				case Keys.Up:
				case Keys.Tab:
				case Keys.Space:
				case Keys.Enter:
					if (OnInterestingKeysPressed !=null)
						OnInterestingKeysPressed(keyData);
					break;
			}
			return true;
		}
		#endregion
	}
}
