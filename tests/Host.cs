/*
 * Runs test bodies against a MainWin on a shown form, all on one long-lived STA thread that
 * executes queued actions in order, and rethrows failures on the test thread. Select and Click
 * drive the control's private SelectPanel by calling Control's protected mouse handlers through
 * reflection, scaling page points by the private scale field. Process and Pump keep messages
 * flowing until the control shows a result or an error code. MakePage writes the page image the
 * tests load.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SealProcesser.Tests
{
    /// <summary>
    /// 测试中代替网页宿主：在STA线程的窗体中显示MainWin，并按用户操作驱动它
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// 所有窗体共用的STA界面线程（Mono的WindowsFormsSynchronizationContext只投递到第一个界面线程）
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        static Host()
        {
            // The thread installs a WindowsFormsSynchronizationContext, then blocks on the queue
            // and runs each action in turn for as long as the process lives. IsBackground keeps
            // that loop from holding the process open.
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in uiWork.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// 在界面线程上显示窗体并运行body，结束时像网页一样调用Clear
        /// </summary>
        public static void Run(Action<MainWin> body)
        {
            // error is set on the UI thread and read here only after done.Wait, which orders the
            // write before the read.
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try
                    {
                        using (Form form = new Form())
                        {
                            MainWin win = new MainWin();
                            form.Controls.Add(win);
                            form.ClientSize = win.Size;
                            form.Show();
                            body(win);
                            // Clear runs only if body returns normally; on an exception the form
                            // is still disposed by using.
                            win.Clear();
                        }
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                // Rethrows with the original stack trace kept, so a failed assertion reads as if
                // raised here.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// 处理窗体消息，直到done成立（最多60秒）
        /// </summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            // Pump is called from inside body on the UI thread, so DoEvents is what lets queued
            // messages run while waiting. After 60 seconds the Assert fails the test.
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>
        /// 控件的私有字段
        /// </summary>
        public static T Field<T>(MainWin win, string name)
        {
            // GetField returns null for an unknown name, so a mistyped field throws
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)typeof(MainWin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(win);
        }

        /// <summary>
        /// 在SelectPanel上点击页面中的左上角、移到右下角再点击（页面按控件的缩放显示）
        /// </summary>
        public static void Select(MainWin win, Point topLeft, Point bottomRight)
        {
            Control panel = Field<Control>(win, "SelectPanel");
            float scale = Field<float>(win, "scale");
            // Ceiling picks the first panel pixel at or past the page point; with scale 400/650,
            // (100,100) becomes (62,62).
            topLeft = new Point((int)Math.Ceiling(topLeft.X * scale), (int)Math.Ceiling(topLeft.Y * scale));
            bottomRight = new Point((int)Math.Ceiling(bottomRight.X * scale), (int)Math.Ceiling(bottomRight.Y * scale));
            Click(win, topLeft);
            // The pointer moves to the second corner between the two clicks, as a user's would.
            Mouse(panel, "OnMouseMove", bottomRight);
            Click(win, bottomRight);
        }

        /// <summary>
        /// 在SelectPanel上的p处点击一次
        /// </summary>
        public static void Click(MainWin win, Point p)
        {
            Control panel = Field<Control>(win, "SelectPanel");
            Mouse(panel, "OnMouseDown", p);
            Mouse(panel, "OnMouseUp", p);
        }

        private static void Mouse(Control panel, string method, Point p)
        {
            // Invokes the protected handler directly, so the panel raises its mouse events without
            // real input: left button, one click, no wheel delta.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
        }

        /// <summary>
        /// ProcessSeal，等到进度条满且显示新结果，或出现错误
        /// </summary>
        public static void Process(MainWin win)
        {
            PictureBox result = Field<PictureBox>(win, "resultPictureBox");
            ProgressBar progress = Field<ProgressBar>(win, "DealProgressBar");
            // A finished run is recognised by a different Image instance, so a full progress bar
            // left from an earlier run is not enough.
            Image old = result.Image;
            win.ProcessSeal();
            Pump(() => (progress.Value == 100 && result.Image != old) || win.GetLastErrorCode() != 0);
        }

        /// <summary>
        /// 650×650的扫描页：白纸，黑框(100,100)-(500,500)，框内红色印章圈、左上方红色标记和黑字
        /// </summary>
        public static string MakePage()
        {
            string path = Path.Combine(Path.GetTempPath(), "seal-page-" + Guid.NewGuid() + ".png");
            using (Bitmap page = new Bitmap(650, 650))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawRectangle(new Pen(Color.Black, 4), 100, 100, 400, 400);
                g.DrawEllipse(new Pen(Color.FromArgb(220, 30, 30), 12), 150, 150, 300, 300);
                g.FillRectangle(new SolidBrush(Color.FromArgb(220, 30, 30)), 140, 140, 30, 30);
                g.FillRectangle(Brushes.Black, 250, 290, 100, 20);
                page.Save(path);
            }
            return path;
        }

        public static bool IsRed(Color c)
        {
            return c.A == 255 && c.R > 200 && c.G < 60 && c.B < 60;
        }
    }
}
