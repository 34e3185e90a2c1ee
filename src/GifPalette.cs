/*
 * Turns a 32-bit image into an 8-bit indexed bitmap for GIF output. Quantize reads the pixels with
 * ImageDeal.ReadPixels and gives each new colour the next palette slot, in order of first
 * appearance. It records one index per pixel, then copies the palette and the index rows into the
 * new bitmap. Nearest is consulted only after 256 colours are taken.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SealProcesser
{
    /// <summary>
    /// 生成GIF输出用的8位索引图像
    /// </summary>
    public class GifPalette
    {
        /// <summary>
        /// 转为8位索引图像：调色板保存图像的颜色（最多256种，之后的颜色取最接近的一项），透明像素共用一项Alpha为0的颜色
        /// </summary>
        public Bitmap Quantize(Bitmap image)
        {
            int[] pixels = ImageDeal.ReadPixels(image);
            byte[] indexes = new byte[pixels.Length];
            List<Color> colors = new List<Color>();
            Dictionary<int, byte> colorIndex = new Dictionary<int, byte>();
            for (int i = 0; i < pixels.Length; i++)
            {
                Color color = Color.FromArgb(pixels[i]);
                // Every zero-alpha pixel becomes Color.Transparent first, so invisible pixels
                // share one palette entry whatever their RGB bits.
                if (color.A == 0)
                {
                    color = Color.Transparent;
                }
                byte index;
                if (!colorIndex.TryGetValue(color.ToArgb(), out index))
                {
                    if (colors.Count < 256)
                    {
                        index = (byte)colors.Count;
                        colors.Add(color);
                    }
                    else
                    {
                        // With the palette full, the colour reuses the closest entry. That choice
                        // is cached in colorIndex like any other, so Nearest runs once per
                        // distinct colour.
                        index = Nearest(colors, color);
                    }
                    colorIndex.Add(color.ToArgb(), index);
                }
                indexes[i] = index;
            }

            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = result.Palette;
            for (int i = 0; i < colors.Count; i++)
            {
                palette.Entries[i] = colors[i];
            }
            result.Palette = palette;
            BitmapData data = result.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < image.Height; y++)
            {
                // Copied row by row because Stride may pad each 8-bit row beyond Width bytes.
                Marshal.Copy(indexes, y * image.Width, data.Scan0 + y * data.Stride, image.Width);
            }
            result.UnlockBits(data);
            return result;
        }

        /// <summary>
        /// 调色板中与color最接近的一项
        /// </summary>
        private static byte Nearest(List<Color> colors, Color color)
        {
            int best = 0;
            int bestDistance = int.MaxValue;
            for (int i = 0; i < colors.Count; i++)
            {
                // Squared distance over alpha and RGB is at most 4×255², so it fits an int. Ties
                // keep the earlier entry because only a strictly smaller distance wins.
                int a = colors[i].A - color.A, r = colors[i].R - color.R, g = colors[i].G - color.G, b = colors[i].B - color.B;
                int distance = a * a + r * r + g * g + b * b;
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }
            return (byte)best;
        }
    }
}
