using System;
using System.Windows.Forms;

namespace Alririo.Empowering.Windows.Forms
{
	/// <summary>
	/// A list view whose column splitters can be dragged only while ColumnSplitter is on.
	/// </summary>
	public class ListView : System.Windows.Forms.ListView
	{
		public bool ColumnSplitter { get; set; }

		protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
		{
			if (!ColumnSplitter)
				e.Cancel = true;
			base.OnColumnWidthChanging(e);
		}
	}
}
