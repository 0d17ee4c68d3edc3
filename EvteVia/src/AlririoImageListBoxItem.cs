using System;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// One line of an AlririoImageListBox: its text and the index of its image in the box's
	/// ImageList.
	/// </summary>
	public class AlririoImageListBoxItem
	{
		public string		Text;
		public int			ImageIndex;
		public CheckState	CheckState = CheckState.Unchecked;

		public AlririoImageListBoxItem(string text, int imageIndex)
		{
			Text = text;
			ImageIndex = imageIndex;
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
