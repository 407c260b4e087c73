using System;
using System.Windows.Forms;
using System.Drawing;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for CKT_ColouredDatagrid.
	/// </summary>
	public class CKT_ColouredDatagrid : DataGrid
	{
		public delegate void InterestingKeysPressed(Keys KeyPressed);
		public event InterestingKeysPressed OnInterestingKeysPressed;

		public delegate void ReverseTab();
		public event ReverseTab OnReverseTab;

		public CKT_ColouredDatagrid()
		{
		}

		public void UpdateGridStyles()
		{
			this.UpdateStyles();
		}

		public bool ScrollbarVisible
		{
			get{return this.VertScrollBar.Visible;}
		}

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
		/// Shift+Tab is consumed here and raised as OnReverseTab even with no subscriber. It never
		/// reaches the base grid.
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
		/// Returns true for every key, so the grid never acts on dialog keys itself. Up, Down and
		/// Tab are only reported to subscribers.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Down:
				case Keys.Up:
				case Keys.Tab:
					if (OnInterestingKeysPressed !=null)
						OnInterestingKeysPressed(keyData);
					break;
			}
			return true;
		}

	}
}
