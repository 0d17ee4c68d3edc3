using System;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// The base form of the Alririo dialogs.
	/// </summary>
	public class AlririoForm : Form
	{
	}
}
