using System;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// The group box of the Alririo dialogs.
	/// </summary>
	public class AlririoGroupBox : GroupBox
	{
	}
}
