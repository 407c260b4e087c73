using System.Windows.Forms;
using System.Drawing;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for CKT_CP_SourceDatagridColouredColumn.
	/// </summary>
	public class CKT_CP_SourceDatagridColouredColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// Edit is overridden empty, so this column's text cells cannot be edited from the grid.
		/// </summary>
		public CKT_CP_SourceDatagridColouredColumn()
		{
		}


		protected override void Edit(System.Windows.Forms.CurrencyManager source,
			int rowNum, Rectangle bounds, bool readOnly, 
			string instantText, bool cellIsVisible)
		{
			// do nothing, but leave this method here so people won't bother trying.
			// overridden the edit call so the default call cannot be called.
		}
	}
}
