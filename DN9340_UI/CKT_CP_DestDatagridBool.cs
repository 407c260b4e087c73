using System.Windows.Forms;
using System.Drawing;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for CKT_CP_DestDatagridBool.
	/// </summary>
	public class CKT_CP_DestDatagridBool : DataGridBoolColumn
	{
		private bool m_bEditEnded = false;

		/// <summary>
		/// Edit is overridden empty, so cells of this column never enter edit mode and ignore typed
		/// characters.
		/// </summary>
		public CKT_CP_DestDatagridBool()
		{
		}
	

		// overrides the base so it does not accept the character input for editing.
		protected override void Edit(System.Windows.Forms.CurrencyManager source,
			int rowNum, Rectangle bounds, bool readOnly, 
			string instantText, bool cellIsVisible)
		{
			// do nothing, but leave this method here so people won't bother trying.
			// overridden the edit call so the default call cannot be called.
		}

		// nothing is edited, so there is nothing to commit (Mono's grid would write false into the row).
		protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
		{
			return true;
		}

		// Mono's column starts out editing row 0, which Edit above never starts or ends, and paints
		// that row from its empty edit state: Abort ends that edit before the first paint.
		protected override void Paint(Graphics g, Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum,
			Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if(!m_bEditEnded)
			{
				m_bEditEnded = true;
				Abort(0);
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
