/*
 * Cuts a strip bitmap into Count slices of equal width and keeps each as an AlririoImage. Setting
 * Count or MergedImages reruns Split, so Images always follows the latest pair. The constructor
 * sets the count before the bitmap so that the one split it triggers uses the given count.
 */
using System;
using System.Drawing;

namespace EvteVia
{
	/// <summary>
	/// A strip bitmap (MergedImages) cut into Count images of equal width; Images[i].Image is the
	/// i-th slice from the left.
	/// </summary>
	public class AlririoImageList
	{
		public class AlririoImage
		{
			public Image Image;
		}

		private Bitmap			m_bmpMerged = null;
		private int				m_nCount = 1;
		private AlririoImage[]	m_images = new AlririoImage[0];

		public AlririoImageList()
		{
		}

		public AlririoImageList(Bitmap bmpMerged, int nCount)
		{
			m_nCount = nCount;
			MergedImages = bmpMerged;
		}

		public int Count
		{
			get { return m_nCount;}
			set { m_nCount = value; Split();}
		}

		public Bitmap MergedImages
		{
			get { return m_bmpMerged;}
			set { m_bmpMerged = value; Split();}
		}

		public AlririoImage[] Images
		{
			get { return m_images;}
		}

		private void Split()
		{
			// A null bitmap or a count of zero or less gives an empty list instead of a failed
			// split.
			if (m_bmpMerged == null || m_nCount <= 0)
			{
				m_images = new AlririoImage[0];
				return;
			}
			// Integer division drops leftover columns at the right: a 100-pixel strip with Count 3
			// gives 33-pixel slices, and the last column is unused.
			int width = m_bmpMerged.Width / m_nCount;
			m_images = new AlririoImage[m_nCount];
			for (int i = 0; i < m_nCount; i++)
			{
				m_images[i] = new AlririoImage();
				m_images[i].Image = m_bmpMerged.Clone(new Rectangle(i * width, 0, width, m_bmpMerged.Height), m_bmpMerged.PixelFormat);
			}
		}
	}
}
