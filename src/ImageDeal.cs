/*
 * Pixel steps used on seal images: scaling to a set size, keeping coloured ink, and recolouring
 * what remains in one colour on transparency. HSLDeal and Thresholding both go through MapPixels,
 * which reads the pixels with ReadPixels, maps each one and writes the array back into the same
 * bitmap. The bitmap passed in is therefore changed and returned, not copied.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SealProcesser
{
    /// <summary>
    /// 印章图像处理：缩放、保留彩色印泥、二值化着色
    /// </summary>
    public class ImageDeal
    {
        /// <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="mode">插值方式，即InterpolationMode的值</param>
        /// <returns>newW×newH的32位ARGB图像</returns>
        public Bitmap KiResizeImage(Bitmap bmp, int newW, int newH, int mode)
        {
            Bitmap result = new Bitmap(newW, newH, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = (InterpolationMode)mode;
                // Source and destination rectangles in pixels make the draw stretch the whole
                // image to newW×newH regardless of its resolution.
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            }
            return result;
        }

        /// <summary>
        /// 保留彩色印泥：HSL饱和度或亮度低于阈值的像素（白纸、灰色、黑框和黑字）变为白色背景，其余不变
        /// </summary>
        public Bitmap HSLDeal(Bitmap bmp, float saturation, float luminance)
        {
            // GetBrightness is HSL lightness, so black fails the lightness test just as white and
            // grey fail the saturation test.
            return MapPixels(bmp, c => c.GetSaturation() < saturation || c.GetBrightness() < luminance ? Color.White : c);
        }

        /// <summary>
        /// 二值化：灰度低于阈值的像素变为印章颜色，其余变为全透明
        /// </summary>
        public Bitmap Thresholding(Bitmap bmp, byte threshold, Color color)
        {
            // Integer luma with weights summing to 1000, ignoring alpha. Pure red (255,0,0) gives
            // 76, so it is coloured under any threshold above 76.
            return MapPixels(bmp, c => (c.R * 299 + c.G * 587 + c.B * 114) / 1000 < threshold ? color : Color.Transparent);
        }

        /// <summary>
        /// 读出图像的32位ARGB像素，逐行排列
        /// </summary>
        internal static int[] ReadPixels(Bitmap bmp)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[bmp.Width * bmp.Height];
            // A single copy suffices because a 32-bit row is exactly Width×4 bytes, so Stride has
            // no padding.
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bmp.UnlockBits(data);
            return pixels;
        }

        /// <summary>
        /// 按map逐像素换色，写回原图
        /// </summary>
        private static Bitmap MapPixels(Bitmap bmp, Func<Color, Color> map)
        {
            int[] pixels = ReadPixels(bmp);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = map(Color.FromArgb(pixels[i])).ToArgb();
            }
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bmp.UnlockBits(data);
            return bmp;
        }
    }
}
