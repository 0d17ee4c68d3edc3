/*
 * Tests two EvteVia controls: AlririoImageList cutting one bitmap into equal slices, and
 * InfoWindow falling back to index 0 when its image list or text list has no entry at that index.
 */
using System.Drawing;
using System.Windows.Forms;
using EvteVia;
using Xunit;

namespace IMVCM.Tests
{
    public class EvteViaTests
    {
        [Fact]
        public void ImageListCutsTheStripIntoEqualSlicesInOrder()
        {
            Bitmap strip = new Bitmap(30, 8);
            // Marking the first column of each slice tells the slices apart: 30 pixels over a
            // Count of 3 gives slices 10 wide, starting at x=0, 10 and 20.
            strip.SetPixel(0, 0, Color.Red);
            strip.SetPixel(10, 0, Color.Green);
            strip.SetPixel(20, 0, Color.Blue);
            AlririoImageList list = new AlririoImageList();
            list.Count = 3;
            list.MergedImages = strip;
            Assert.Equal(3, list.Images.Length);
            Assert.Equal(new Size(10, 8), list.Images[(int)Image_Type.S_DOWN].Image.Size);
            // The test expects S_OVER to name the second slice and S_DOWN the third.
            Assert.Equal(Color.Green.ToArgb(), ((Bitmap)list.Images[(int)Image_Type.S_OVER].Image).GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)list.Images[(int)Image_Type.S_DOWN].Image).GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void InfoWindowIndexPastEitherListFallsBackToZero()
        {
            using (Form owner = new Form())
            {
                InfoWindow info = new InfoWindow(Point.Empty, Point.Empty);
                info.Owner = owner;
                info.ImageArray = new AlririoImageList(new Bitmap(30, 8), 3);
                info.TextArray.Add("a");
                info.TextArray.Add("b");
                info.Index = 1;
                Assert.Equal(1, info.Index);
                // With three images but only two texts, index 2 already falls back to 0.
                info.Index = 2;
                Assert.Equal(0, info.Index);
                info.Index = 3;
                Assert.Equal(0, info.Index);
            }
        }
    }
}
