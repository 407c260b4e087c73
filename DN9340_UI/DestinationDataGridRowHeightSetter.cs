using System;
using System.Reflection;

namespace DN9340_UI
{
	/// <summary>
	/// Sets the height of one row of a CKT_DestinationDataGrid, through the grid's rows that
	/// the base DataGrid keeps to itself (reached through CKT_DestinationDataGrid.DataGridRows).
	/// </summary>
	public class DestinationDataGridRowHeightSetter
	{
		private CKT_DestinationDataGrid m_Grid;

		public DestinationDataGridRowHeightSetter(CKT_DestinationDataGrid Grid)
		{
			m_Grid = Grid;
		}

		public int this[int Row]
		{
			set
			{
				Array rows = (Array)m_Grid.DataGridRows.Invoke(m_Grid, null);
				object row = rows.GetValue(Row);
				row.GetType().GetProperty("Height", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(row, value, null);
				m_Grid.Invalidate();
			}
		}
	}
}
