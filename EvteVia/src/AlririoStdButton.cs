using System;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// The standard push button of the Alririo dialogs.
	/// </summary>
	public class AlririoStdButton : Button
	{
	}
}
