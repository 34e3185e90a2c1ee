/*
 * Exercises MainWin end to end through Host on the page from MakePage. It covers loading, the
 * order of preconditions for ProcessSeal, export to file and Base64, rotation, zooming after
 * SetControlSize and the IObjectSafety answers. Several tests check GetLastErrorCode after each
 * call, which fixes the code each failure leaves.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SealProcesser.Tests
{
    public class MainWinTests
    {
        private static readonly Point TopLeft = new Point(100, 100);
        private static readonly Point BottomRight = new Point(500, 500);

        /// <summary>
        /// 载入页面，设置DPI 300、格式和印章颜色，点击黑框两角并处理
        /// </summary>
        private static void ProcessPage(MainWin win, int format, int sealColor = 0xFF0000)
        {
            win.InitImageByString(Host.MakePage());
            win.DPI = 300;
            win.Format = format;
            // The default seal colour is what lets the output checks use Host.IsRed.
            win.SealColor = sealColor;
            Host.Select(win, TopLeft, BottomRight);
            Host.Process(win);
        }

        [Fact]
        public void LoadsPageAndRejectsMissingFile()
        {
            Host.Run(win =>
            {
                Assert.True(win.InitImageByString(Host.MakePage()));
                Assert.Equal(0, win.GetLastErrorCode());
                // A missing file makes InitImageByString return false and leave code 2.
                Assert.False(win.InitImageByString(Path.Combine(Path.GetTempPath(), "no-such-page.png")));
                Assert.Equal(2, win.GetLastErrorCode());
            });
        }

        [Fact]
        public void ProcessSealNeedsImageDpiAndSelection()
        {
            Host.Run(win =>
            {
                // Preconditions fail in order: no image gives 2, an image without DPI gives 1, and
                // an image with DPI but no selection gives 8.
                win.ProcessSeal();
                Assert.Equal(2, win.GetLastErrorCode());
                win.InitImageByString(Host.MakePage());
                win.ProcessSeal();
                Assert.Equal(1, win.GetLastErrorCode());
                win.DPI = 300;
                win.ProcessSeal();
                Assert.Equal(8, win.GetLastErrorCode());
                win.InitImageByString(Host.MakePage());
                win.DPI = 300;
                Host.Select(win, TopLeft, BottomRight);
                // A third click after a complete selection again leaves ProcessSeal with code 8.
                Host.Click(win, TopLeft);
                win.ProcessSeal();
                Assert.Equal(8, win.GetLastErrorCode());
            });
        }

        [Fact]
        public void ExportWithoutResultFails()
        {
            Host.Run(win =>
            {
                // Before any result both exports fail with code 6; the Base64 export signals it
                // with the string "0".
                Assert.False(win.ExportSealToFile(Path.Combine(Path.GetTempPath(), "seal.png")));
                Assert.Equal(6, win.GetLastErrorCode());
                win.InitImageByString(Host.MakePage());
                Assert.Equal("0", win.ExportSealToBase64());
                Assert.Equal(6, win.GetLastErrorCode());
            });
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void ProcessesAndExportsSeal(int format)
        {
            Host.Run(win =>
            {
                ProcessPage(win, format);
                Assert.Equal(0, win.GetLastErrorCode());

                string path = Path.Combine(Path.GetTempPath(), "seal-" + Guid.NewGuid() + (format == 0 ? ".gif" : ".png"));
                Assert.True(win.ExportSealToFile(path));
                byte[] bytes = File.ReadAllBytes(path);
                // getSealSize must equal the written file's length, and the Base64 export must
                // decode to the same bytes.
                Assert.Equal(bytes.Length, win.getSealSize());
                Assert.Equal(bytes, Convert.FromBase64String(win.ExportSealToBase64()));
                // A path that climbs out of the temp folder with ".." must be refused with code 7
                // and leave no file there.
                string outside = Path.Combine(Path.GetTempPath(), "..", Path.GetFileName(path));
                Assert.False(win.ExportSealToFile(outside));
                Assert.Equal(7, win.GetLastErrorCode());
                Assert.False(File.Exists(outside));
                using (Bitmap seal = new Bitmap(path))
                {
                    Assert.Equal(format == 0 ? ImageFormat.Gif : ImageFormat.Png, seal.RawFormat);
                    // Probe points are page points measured from the frame corner and scaled by
                    // 649/400. The ring's right edge at page (450,300) gives (568,324) and the
                    // mark near (155,155) gives (89,89). The points (1,324), (324,324) and
                    // (32,324) land on the frame, the black bar and the paper.
                    Assert.Equal(new Size(649, 649), seal.Size);
                    Assert.True(Host.IsRed(seal.GetPixel(568, 324)), "ring");
                    Assert.True(Host.IsRed(seal.GetPixel(89, 89)), "mark");
                    foreach (Point p in new[] { new Point(1, 324), new Point(324, 324), new Point(32, 324) })
                    {
                        Assert.False(Host.IsRed(seal.GetPixel(p.X, p.Y)), "frame, text and paper: " + p);
                        if (format == 1)
                        {
                            // PNG output must make the removed pixels fully transparent; GIF
                            // output is only checked for not being red there.
                            Assert.Equal(0, seal.GetPixel(p.X, p.Y).A);
                        }
                    }
                }
            });
        }

        [Fact]
        public void ProcessesSealOnceInAnyColour()
        {
            Host.Run(win =>
            {
                // With black as seal colour the ring pixel must come out exactly black.
                ProcessPage(win, 0, 0x000000);
                using (Bitmap seal = new Bitmap(new MemoryStream(Convert.FromBase64String(win.ExportSealToBase64()))))
                {
                    Assert.Equal(Color.Black.ToArgb(), seal.GetPixel(568, 324).ToArgb());
                }
            });
        }

        [Fact]
        public void RotateTurnsSealBy90Degrees()
        {
            Host.Run(win =>
            {
                ProcessPage(win, 1);
                // A clockwise quarter turn of the 649×649 seal maps (x,y) to (648−y,x), so the
                // mark at (89,89) is expected at (559,89).
                win.RotateResultImage();
                using (Bitmap seal = new Bitmap(new MemoryStream(Convert.FromBase64String(win.ExportSealToBase64()))))
                {
                    Assert.True(Host.IsRed(seal.GetPixel(559, 89)));
                    Assert.False(Host.IsRed(seal.GetPixel(89, 89)));
                }
            });
        }

        [Fact]
        public void SelectionOutsidePictureEndsInError5()
        {
            Host.Run(win =>
            {
                win.InitImageByString(Host.MakePage());
                win.DPI = 300;
                // Both corners lie past the 650×650 page; processing must end with code 5 and
                // nothing to export.
                Host.Select(win, new Point(700, 700), new Point(800, 800));
                Host.Process(win);
                Assert.Equal(5, win.GetLastErrorCode());
                Assert.Equal("0", win.ExportSealToBase64());
            });
        }

        [Fact]
        public void PageFitsControlSizeZoomsAndStopsAfterClear()
        {
            Host.Run(win =>
            {
                win.SetControlSize(400, 420);
                // At 400×420 the page is expected to be fitted by width, at scale 400/650.
                win.InitImageByString(Host.MakePage());
                Control panel = Host.Field<Control>(win, "SelectPanel");
                float scale = 400f / 650f;
                Host.Pump(() => panel.Width == (int)(650 * scale));
                // One zoom step is expected to add 0.03 to the scale.
                win.ResizeOriImage(1);
                Host.Pump(() => panel.Width == (int)(650 * (scale + 0.03f)));
                // After Clear, a further zoom must not change the panel, checked by pumping
                // messages for 300 ms.
                win.Clear();
                win.ResizeOriImage(-1);
                DateTime end = DateTime.Now.AddMilliseconds(300);
                Host.Pump(() => DateTime.Now > end);
                Assert.Equal((int)(650 * (scale + 0.03f)), panel.Width);
            });
        }

        [Fact]
        public void ObjectSafetyMarksScriptingAndInitialisingSafe()
        {
            using (MainWin win = new MainWin())
            {
                // Called directly, without Host. Dispatch must report enabled option 1, persist
                // stream option 2, and a random interface ID a failure HRESULT. Setting options 3
                // on dispatch is refused while 1 is accepted.
                IObjectSafety safety = win;
                Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
                Guid persistStream = new Guid("00000109-0000-0000-C000-000000000046");
                Guid unknown = Guid.NewGuid();
                int supported = 0, enabled = 0;
                Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref dispatch, ref supported, ref enabled));
                Assert.Equal(1, enabled);
                Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref persistStream, ref supported, ref enabled));
                Assert.Equal(2, enabled);
                Assert.Equal(unchecked((int)0x80004002), safety.GetInterfaceSafetyOptions(ref unknown, ref supported, ref enabled));
                Assert.Equal(0, safety.SetInterfaceSafetyOptions(ref dispatch, 1, 1));
                Assert.NotEqual(0, safety.SetInterfaceSafetyOptions(ref dispatch, 3, 3));
            }
        }
    }
}
