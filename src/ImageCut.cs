/*
 * Copies one fixed rectangle, given in image pixels at construction, out of any bitmap passed to
 * KiCut into a new 32-bit ARGB bitmap of the rectangle's size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace SealProcesser
{
    /// <summary>
    /// 从图像中截取矩形区域
    /// </summary>
    public class ImageCut
    {
        /// <summary>
        /// 要截取的矩形（图像像素）
        /// </summary>
        private readonly Rectangle cutRect;

        public ImageCut(int x, int y, int width, int height)
        {
            cutRect = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// 截取图像
        /// </summary>
        /// <returns>截取出的32位ARGB图像；矩形无大小或在图像之外时抛出ArgumentException</returns>
        public Bitmap KiCut(Bitmap b)
        {
            // The rectangle only has to overlap the image, not lie inside it; parts beyond the
            // image edge are simply not drawn onto the new bitmap.
            if (cutRect.Width <= 0 || cutRect.Height <= 0 || !cutRect.IntersectsWith(new Rectangle(0, 0, b.Width, b.Height)))
            {
                throw new ArgumentException("截取范围不在图像内");
            }
            Bitmap result = new Bitmap(cutRect.Width, cutRect.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(b, new Rectangle(0, 0, cutRect.Width, cutRect.Height), cutRect, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
