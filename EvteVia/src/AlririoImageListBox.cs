/*
 * Paints each fixed-height line from left to right as a check box, an optional image from
 * ImageList and the text. Both squares are as wide as the line is high. Every item must be an
 * AlririoImageListBoxItem, since the code casts each one. SetItemCheckState repaints only the
 * changed line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// An owner-drawn list of AlririoImageListBoxItem: each line shows a check box for its check
	/// state, its image from ImageList and its text.
	/// </summary>
	public class AlririoImageListBox : ListBox
	{
		public AlririoImageList		ImageList = null;

		public AlririoImageListBox()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}

		public void SetItemCheckState(int index, CheckState value)
		{
			((AlririoImageListBoxItem)this.Items[index]).CheckState = value;
			this.Invalidate(this.GetItemRectangle(index));
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			// The background is drawn first, so an index outside Items, such as -1, still clears
			// its area.
			if (e.Index < 0 || e.Index >= this.Items.Count)
				return;
			AlririoImageListBoxItem item = (AlririoImageListBoxItem)this.Items[e.Index];
			int x = e.Bounds.X;
			int size = e.Bounds.Height;
			ControlPaint.DrawCheckBox(e.Graphics, new Rectangle(x, e.Bounds.Y, size, size),
				item.CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal);
			// A 2-pixel gap follows each square: with 16-pixel lines, the image starts at X+18 and
			// the text at X+36.
			x += size + 2;
			// A missing list or an out-of-range index skips the image, so the text moves left into
			// its place.
			if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Length)
			{
				e.Graphics.DrawImage(ImageList.Images[item.ImageIndex].Image, new Rectangle(x, e.Bounds.Y, size, size));
				x += size + 2;
			}
			using (Brush brush = new SolidBrush(e.ForeColor))
				e.Graphics.DrawString(item.Text, e.Font, brush, x, e.Bounds.Y);
			e.DrawFocusRectangle();
		}
	}
}
