using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Alririo.Empowering.Windows.Forms
{
	/// <summary>
	/// A push button that can widen itself to fit its text (AutoResizeWithText), draws its text in
	/// DisableTextColor while disabled, with the TextRendering hint, and shows ButtonIcon.
	/// </summary>
	public class Button : System.Windows.Forms.Button
	{
		private bool m_autoResizeWithText;

		/// <summary>
		/// The dark blue face that the button's white text is drawn on.
		/// </summary>
		public Button()
		{
			BackColor = Color.FromArgb(3, 62, 104);
		}

		public bool AutoResizeWithText
		{
			get { return m_autoResizeWithText; }
			set { m_autoResizeWithText = value; FitText(); }
		}

		public Image ButtonIcon
		{
			get { return Image; }
			set { Image = value; }
		}

		public Color DisableTextColor { get; set; }

		public TextRenderingHint TextRendering { get; set; }

		private void FitText()
		{
			if (m_autoResizeWithText && !string.IsNullOrEmpty(Text))
			{
				int width = TextRenderer.MeasureText(Text, Font).Width + 20;
				if (width > Width)
					Width = width;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			FitText();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = TextRendering;
			base.OnPaint(e);
			if (!Enabled)
			{
				using (Brush back = new SolidBrush(BackColor))
					e.Graphics.FillRectangle(back, 3, 3, Width - 6, Height - 6);
				using (StringFormat format = new StringFormat())
				using (Brush text = new SolidBrush(DisableTextColor))
				{
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					e.Graphics.DrawString(Text, Font, text, ClientRectangle, format);
				}
			}
		}
	}
}
