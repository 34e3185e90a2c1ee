/*
 * Checks the pixel rules of ImageDeal and GifPalette directly on one-row bitmaps, without the
 * control. Row sets pixel x of a colours.Length×1 32-bit ARGB bitmap to colours[x], so each
 * assertion reads back the result for one chosen input.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace SealProcesser.Tests
{
    public class PipelineRuleTests
    {
        private static Bitmap Row(params Color[] colors)
        {
            Bitmap bmp = new Bitmap(colors.Length, 1, PixelFormat.Format32bppArgb);
            for (int x = 0; x < colors.Length; x++)
            {
                bmp.SetPixel(x, 0, colors[x]);
            }
            return bmp;
        }

        [Fact]
        public void HSLDealKeepsOnlyColouredInk()
        {
            // With thresholds 0.2, white and grey drop out on saturation 0 and black on lightness
            // 0. (220,30,30), with saturation about 0.76, stays.
            Bitmap bmp = new ImageDeal().HSLDeal(Row(Color.White, Color.Gray, Color.Black, Color.FromArgb(220, 30, 30)), 0.2f, 0.2f);
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(2, 0).ToArgb());
            Assert.Equal(Color.FromArgb(220, 30, 30).ToArgb(), bmp.GetPixel(3, 0).ToArgb());
        }

        [Fact]
        public void ThresholdingColoursDarkPixelsAndClearsTheRest()
        {
            // The comparison is strict: grey 189 is below 190 and turns blue, while grey 190 is
            // not and turns transparent.
            Bitmap bmp = new ImageDeal().Thresholding(Row(Color.FromArgb(189, 189, 189), Color.FromArgb(190, 190, 190)), 190, Color.Blue);
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
            Assert.Equal(0, bmp.GetPixel(1, 0).A);
        }

        [Fact]
        public void QuantizeKeepsColoursAndOneTransparentEntry()
        {
            Color[] colors = new Color[258];
            for (int i = 0; i < 256; i++)
            {
                // Index 0 is transparent with non-zero RGB and 1..255 are (i,0,0), so the palette
                // is full before pixels 256 and 257. Pixel 256 is another transparent one; pixel
                // 257, (100,0,3), is closest to (100,0,0).
                colors[i] = i == 0 ? Color.FromArgb(0, 10, 20, 30) : Color.FromArgb(i, 0, 0);
            }
            colors[256] = Color.FromArgb(0, 0, 0, 0);
            colors[257] = Color.FromArgb(100, 0, 3);
            Bitmap result = new GifPalette().Quantize(Row(colors));

            Assert.Equal(PixelFormat.Format8bppIndexed, result.PixelFormat);
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, 1), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            byte[] indexes = new byte[result.Width];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, indexes, 0, indexes.Length);
            result.UnlockBits(data);
            Color[] palette = result.Palette.Entries;

            Assert.Equal(0, palette[indexes[0]].A);
            Assert.Equal(indexes[0], indexes[256]);
            Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), palette[indexes[200]].ToArgb());
            Assert.Equal(Color.FromArgb(100, 0, 0).ToArgb(), palette[indexes[257]].ToArgb());
        }
    }
}
