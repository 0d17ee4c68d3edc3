/*
 * Holds one bar slot's image and text positions, width, paired image and text lists and selected
 * index; setting Index triggers a repaint of the owning form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EvteVia
{
	/// <summary>
	/// Summary description for InfoWindow.
	/// </summary>
	public class InfoWindow
	{
		private Point		m_ptImage;
		public 	AlririoImageList	ImageArray = null;
		public  ArrayList	TextArray = new ArrayList();
		private	Point		m_ptText;
		private int			m_Size;
		private int			m_nIndex;
		public Form			Owner = null;

		public Point ImageLocation
		{
			get { return m_ptImage;}
			set { m_ptImage = value;}
		}

		public Point TextLocation
		{
			get { return m_ptText;}
			set { m_ptText = value;}
		}

		public int WindowSize
		{
			get { return m_Size;}
			set { m_Size = value;}
		}

		public int Index
		{
			get { return m_nIndex;}
			set 
			{
				// An index at or past either list's count becomes 0; negative values are not
				// checked. ImageArray and Owner must be set before assigning.
				m_nIndex = value;
				if (value >= ImageArray.Count || value >= TextArray.Count)
				{
					m_nIndex = 0;	
				}
				Owner.Invalidate();
			}
		}

		public InfoWindow(Point ptImage, Point ptText)
		{
			m_ptImage = ptImage;
			m_ptText = ptText;
		}
	}
}
