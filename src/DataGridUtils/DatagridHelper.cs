/*
 * Collects the indexes of a WinForms DataGrid's selected rows by walking the list that the grid's
 * CurrencyManager exposes for its data source and member.
 */
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace BackupAgent.Utils.DataGridUtils
{
	public class DatagridHelper
	{
		public static ArrayList GetSelectedListRows(DataGrid grid)
		{
			ArrayList result = new ArrayList();
			CurrencyManager cm = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
			IList rows = cm.List;
			for(int i=0;i<rows.Count;i++)
				if(grid.IsSelected(i))
					result.Add(i);
			return result;
		}

		/// <summary>
		/// Like GetSelectedListRows, but the bound list must be a DataView or the cast throws;
		/// indexes follow the view's sorted and filtered order.
		/// </summary>
		public static ArrayList GetSelectedDataViewRows(DataGrid grid)
		{
			ArrayList result = new ArrayList();
			CurrencyManager cm = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
			DataView dataView = (DataView)cm.List;
			for(int i=0;i<dataView.Count;i++)
			    if(grid.IsSelected(i))
				    result.Add(i);
			return result;
		}
	}
}
