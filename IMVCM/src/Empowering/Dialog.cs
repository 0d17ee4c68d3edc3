using System;
using System.Windows.Forms;

namespace Alririo.Empowering.Windows.Forms
{
	/// <summary>
	/// The base of the Empowering dialogs: a fixed-size dialog window.
	/// </summary>
	public class Dialog : Form
	{
		public Dialog()
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
		}
	}
}
