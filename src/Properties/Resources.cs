/*
 * Loads the background logo from the PNG embedded in the assembly; every read returns a new Bitmap
 * that the caller owns.
 */
using System.Drawing;

namespace SealProcesser.Properties
{
    /// <summary>
    /// 控件使用的资源
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 背景标志（原图缺失，BGLOGO.png为空白占位图）
        /// </summary>
        internal static Bitmap BGLOGO
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("SealProcesser.Properties.BGLOGO.png"));
            }
        }
    }
}
