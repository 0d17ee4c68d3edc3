/*
 * Draws a borderless, taskbar-hidden status bar from resource bitmaps, with two slots that each
 * show the image and text picked by the slot's Index. The constructor loads the skin bitmaps and
 * image lists, builds the close panel and fills both InfoWindow slots. RecalculateInfoWindowSize
 * measures slot texts and sets slot positions, widths and the fixed form size; until it runs, the
 * form is zero-sized and slot widths are zero. OnPaint tiles the background and draws each slot.
 * WndProc makes the body draggable and ignores close requests and caption double-clicks.
 */
using System;
using System.Drawing;

namespace EvteVia
{
	/// <summary>
	/// AlririoInfoBar 的摘要描述。
	/// </summary>
	public class AlririoInfoBar : System.Windows.Forms.Form
	{
		/// <summary>
		/// Win32 message and hit-test codes handled in WndProc.
		/// </summary>
		private const int WM_CLOSE = 0x0010;
		private const int WM_NCHITTEST = 0x0084;
		private const int WM_NCLBUTTONDBLCLK = 0x00A3;
		private const int HTCLIENT = 1;
		private const int HTCAPTION = 2;

		/// <summary>
		/// Only the X changes later: RecalculateInfoWindowSize sets it to form width minus 40.
		/// </summary>
		private System.Drawing.Point		m_ptClose = new Point(328, 10);
		private System.Drawing.Bitmap		m_bmpBg = null;
		private System.Drawing.Bitmap		m_bmpBgR = null;
		private System.Drawing.Bitmap		m_bmpBgL = null;
		private System.Drawing.Bitmap		m_bmpBgM = null;
		private System.Drawing.Bitmap		m_bmpBgLine = null;
		private AlririoImageList				m_imgListClose = null;
		public  System.Windows.Forms.Panel	pnlClose = null;

		/// <summary>
		/// Public view of the two slots, filled in the constructor, so callers can set each slot's
		/// Index.
		/// </summary>
		public InfoWindow[]					InfoWindows = new InfoWindow[2];
		/// <summary>
		/// Image X and text X are replaced by RecalculateInfoWindowSize (image X 48, text X image X
		/// + 22); the Y values are kept.
		/// </summary>
		private InfoWindow					m_info1 = new InfoWindow(new Point(15, 10), new Point(42, 11));
		private InfoWindow					m_info2 = new InfoWindow(new Point(189, 10), new Point(211, 11));

		public AlririoInfoBar()
		{
			this.SuspendLayout();

			#region UI Design

				//
				// InitializeComponent()
				//
				this.Name = "AlririoInfoBar" ;
				this.ShowInTaskbar = false;
				this.Visible = false;
				// Magenta is both the back color and the transparency key, so unpainted areas and
				// magenta pixels in the bitmaps show through.
				this.BackColor = 
					this.TransparencyKey = Color.FromArgb(255, 0, 255);
				this.FormBorderStyle= System.Windows.Forms.FormBorderStyle.None;
				// Zero size until RecalculateInfoWindowSize computes the real size.
				this.Size = new System.Drawing.Size(0, 0);
				this.ClientSize = new System.Drawing.Size(0, 0);
				this.ControlBox = false;
				this.MinimizeBox = false;
				this.MaximizeBox = false;

				//
				// Load Resource
				//
				System.Resources.ResourceManager rsrcMgr = new System.Resources.ResourceManager(typeof(AlririoInfoBar));
				this.Font = new System.Drawing.Font ("Arial", 11.5f, FontStyle.Bold, GraphicsUnit.Pixel);
				m_bmpBg = (Bitmap) rsrcMgr.GetObject("Bg");
				m_bmpBgR = (Bitmap)rsrcMgr.GetObject("BAR_R");
				m_bmpBgL = (Bitmap)rsrcMgr.GetObject("BAR_L");
				m_bmpBgM = (Bitmap)rsrcMgr.GetObject("BAR_M");
				m_bmpBgLine = (Bitmap)rsrcMgr.GetObject("BAR_line");
				// The close button's states are indexed by the Image_Type values used in the mouse
				// handlers below.
				m_imgListClose = new AlririoImageList((Bitmap)rsrcMgr.GetObject("BarCloseButtonImgList"), 3);

				//
				// pnlClose
				//
				pnlClose = new System.Windows.Forms.Panel();
				pnlClose.Visible = true;
				pnlClose.BackColor = Color.Transparent;
				pnlClose.Location = m_ptClose;
				pnlClose.Size = m_imgListClose.Images[(int)Image_Type.S_OUT].Image.Size;
				pnlClose.BackgroundImage = m_imgListClose.Images[(int)Image_Type.S_OUT].Image;
				pnlClose.MouseEnter += new EventHandler(pnlClose_MouseEnter);
				pnlClose.MouseLeave += new EventHandler(pnlClose_MouseLeave);
				pnlClose.MouseDown += new System.Windows.Forms.MouseEventHandler(pnlClose_MouseDown);
				pnlClose.MouseUp += new System.Windows.Forms.MouseEventHandler(pnlClose_MouseUp);
				pnlClose.Click += new EventHandler(pnlClose_Click);

			#endregion


			#region Info Windows
				
				//
				// Info windows
				//
				m_info1.Owner = this;
				// The Index setter resets to 0 once the index reaches the count of either this
				// image list or TextArray.
				m_info1.ImageArray = new AlririoImageList((Bitmap)rsrcMgr.GetObject("AudioDeviceImgList"), 3);
				m_info1.TextArray.Add("Built-in Audio Device");
				m_info1.TextArray.Add("Bluetooth Device");
				m_info1.TextArray.Add("USB Audio Device");
				m_info2.Owner = this;
				// The last two texts repeat earlier ones, so different images can share a caption.
				m_info2.ImageArray = new AlririoImageList((Bitmap)rsrcMgr.GetObject("IMStatusImgList"), 6);
				m_info2.TextArray.Add("IM service is not ready");
				m_info2.TextArray.Add("Waiting");
				m_info2.TextArray.Add("Has incoming call");
				m_info2.TextArray.Add("Has call in progress");
				m_info2.TextArray.Add("Has incoming call");
				m_info2.TextArray.Add("Has call in progress");
				InfoWindows[0] = m_info1;
				InfoWindows[1] = m_info2;
				
				// The close panel is the only child control; both slots are drawn directly in
				// OnPaint.
				this.Controls.Add(pnlClose);


				this.Icon = (Icon)rsrcMgr.GetObject("ico_IMVCM-256");

			#endregion



            this.ResumeLayout(false);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
		}

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{

			base.OnPaint (e);

			System.Drawing.Graphics grfx = e.Graphics;

			//
			// Draw left bar image
			//
			grfx.DrawImage( this.m_bmpBgL, 
				new Rectangle(0, 
					      0, 
						  this.m_bmpBgL.Width, 
					   this.m_bmpBgL.Height));

			//
			// Draw middle bar image
			//
			Rectangle rectStart = new Rectangle(this.m_bmpBgL.Width, 0, m_info1.WindowSize + m_info2.WindowSize + this.m_bmpBgLine.Width + 10, this.m_bmpBgM.Height);
			// The brush is translated to the rectangle origin so the tiling starts at the middle
			// section's left edge and not at the form origin.
			TextureBrush brsh = new TextureBrush(this.m_bmpBgM, System.Drawing.Drawing2D.WrapMode.Tile);
			brsh.TranslateTransform(rectStart.X, rectStart.Y);
			e.Graphics.FillRectangle(brsh, rectStart);
			brsh.Dispose();


			//
			// Draw right bar image
			//
			grfx.DrawImage( this.m_bmpBgR, 
				new Rectangle(m_info2.ImageLocation.X + m_info2.WindowSize, 
					      0, 
					this.m_bmpBgR.Width, 
					this.m_bmpBgR.Height));

			//
			// Draw line image
			//
			grfx.DrawImage( this.m_bmpBgLine, 
				new Rectangle(m_info1.ImageLocation.X + m_info1.WindowSize, 
					      0, 
					this.m_bmpBgLine.Width, 
					this.m_bmpBgLine.Height));


			//
			// draw Info 1
			//
			grfx.DrawImage(
				m_info1.ImageArray.Images[m_info1.Index].Image, 
				new Rectangle (m_info1.ImageLocation, 
						   m_info1.ImageArray.Images[m_info1.Index].Image.Size));
			// The layout rectangle extends by the whole form size from the text point, so the text
			// is clipped only by the form edges.
			grfx.DrawString(
				m_info1.TextArray[m_info1.Index].ToString(),
				this.Font,
				Brushes.White,
				new Rectangle (m_info1.TextLocation, this.Size));

			//
			// draw Info 2
			//
			grfx.DrawImage(
				m_info2.ImageArray.Images[m_info2.Index].Image, 
				new Rectangle (m_info2.ImageLocation, 
						   m_info2.ImageArray.Images[m_info2.Index].Image.Size));
			grfx.DrawString(
				m_info2.TextArray[m_info2.Index].ToString(),
				this.Font,
				Brushes.White,
				new Rectangle (m_info2.TextLocation, this.Size));
			

		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				case WM_NCHITTEST:
					// The base handler computes the real hit first; a client hit is reported as
					// caption, so dragging anywhere on the bar moves the form.
					base.WndProc (ref m);
					if (m.Result.ToInt32() == HTCLIENT)
						m.Result = (System.IntPtr)HTCAPTION;
					return;
				// Swallowed, so system close requests leave the form open; only the close panel
				// hides it.
				case WM_CLOSE:
					return;
				// Swallowed because the body now counts as caption, so a double-click there
				// triggers no caption action.
				case WM_NCLBUTTONDBLCLK:
					return;
			}
			base.WndProc (ref m);
		}

		private void pnlClose_MouseEnter(object sender, EventArgs e)
		{
			pnlClose.BackgroundImage = m_imgListClose.Images[(int)Image_Type.S_OVER].Image;
		}

		private void pnlClose_MouseLeave(object sender, EventArgs e)
		{
			pnlClose.BackgroundImage = m_imgListClose.Images[(int)Image_Type.S_OUT].Image;
		}

		private void pnlClose_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			pnlClose.BackgroundImage = m_imgListClose.Images[(int)Image_Type.S_DOWN].Image;
		}

		private void pnlClose_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Goes back to the hover image because the pointer is still over the panel on release.
			pnlClose.BackgroundImage = m_imgListClose.Images[(int)Image_Type.S_OVER].Image;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			//
			// InitializeComponent()
			//
			this.ShowInTaskbar = false;
			this.Visible = false;
			this.BackColor = 
				this.TransparencyKey = Color.FromArgb(255, 0, 255);
			this.FormBorderStyle= System.Windows.Forms.FormBorderStyle.None;
			this.Size = new System.Drawing.Size(0, 0);
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Name = "AlririoInfoBar" ;

            this.ResumeLayout(false);
		}
		private void pnlClose_Click(object sender, EventArgs e)
		{
			// Only hides, so the form and its bitmaps stay alive and it can be shown again.
			this.Visible = false;
		}
		private SizeF measureString(string t)
		{
			Graphics g = this.CreateGraphics();
			StringFormat f = new StringFormat();
			f.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

			// Width is capped at 500, and trailing spaces count toward the measured width.
			SizeF size = g.MeasureString(t, this.Font, 500, f);
			f.Dispose();
			g.Dispose();
			return size;
		}
		protected override void OnDoubleClick(System.EventArgs e)
		{
		}


		/// <summary>
		/// Call after changing slot texts or the Font. For example, a widest slot 1 text of 120.3
		/// px gives WindowSize 26 + 121 + 10 = 157 and slot 2 image X = 10 + 48 + 157 + divider
		/// width.
		/// </summary>
		public void RecalculateInfoWindowSize()
		{

			float	width = 0, width2 = 0;
			foreach ( string t in m_info1.TextArray )
			{
				// Each string is measured twice, and each measurement creates and disposes its own
				// Graphics.
				if (measureString(t).Width > width)
				{
					width = measureString(t).Width;
				}
			}
			m_info1.ImageLocation = new Point(48, m_info1.ImageLocation.Y);
			m_info1.TextLocation = new Point(m_info1.ImageLocation.X+22, m_info1.TextLocation.Y);
			m_info1.WindowSize = 26 + (int)Math.Ceiling(width) + 10;

			foreach ( string t in m_info2.TextArray )
			{
				if (measureString(t).Width > width2)
				{
					width2 = measureString(t).Width;
				}
			}
			// Slot 2 takes slot 1's image Y, so both images stay on one row.
			m_info2.ImageLocation = new Point(10 + m_info1.ImageLocation.X + m_info1.WindowSize + m_bmpBgLine.Width, m_info1.ImageLocation.Y);
			m_info2.TextLocation = new Point(m_info2.ImageLocation.X+22, m_info2.TextLocation.Y);
			// Uses 22 instead of slot 1's 26 as the fixed part of the width.
			m_info2.WindowSize = 22 + (int)Math.Ceiling(width2) + 10;



			//
			// set size
			//
			this.Size = new Size( ( m_info2.ImageLocation.X + m_info2.WindowSize + this.m_bmpBgR.Width ),
								  this.m_bmpBgM.Height );
			// Equal minimum and maximum sizes lock the form at the computed size.
			this.MaximumSize = this.Size;
			this.MinimumSize = this.Size;



			//
			// close location
			//		
			m_ptClose.X = this.Size.Width - 40;
			this.pnlClose.Location = m_ptClose;
		}
	}
}
