using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alririo.Empowering.Windows.Forms
{
	/// <summary>
	/// A label that can draw a line under itself (DrawLine). Image2 and ImageCount name a second
	/// image and how many images the label shows; with none, it is a plain label.
	/// </summary>
	public class Label : System.Windows.Forms.Label
	{
		private bool m_drawLine;

		public bool DrawLine
		{
			get { return m_drawLine; }
			set { m_drawLine = value; Invalidate(); }
		}

		public Image Image2 { get; set; }

		public int ImageCount { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_drawLine)
			{
				using (Pen pen = new Pen(ForeColor))
					e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
			}
		}
	}
}
