// 示例宿主：代替在IE网页中加载本ActiveX控件并用脚本调用它的网页（那个宿主在这里不能运行）。
// 它只做网页的那部分：显示MainWin，载入页面图像，设置DPI和格式，按钮调用处理、旋转和保存，
// 每次调用后在控制台打印GetLastErrorCode()。印章的两个角由用户在控件中点击。
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SealProcesser
{
    /// <summary>
    /// 示例程序，参数：IMAGE DPI FORMAT OUTPUT（FORMAT：0为GIF，1为PNG；IMAGE为local时打开控件的文件对话框）
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Exactly four arguments are required; anything else prints the usage line to standard
            // error and exits with code 2 before any window is created.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SealProcesser.Example.exe IMAGE DPI FORMAT OUTPUT");
                return 2;
            }
            MainWin seal = new MainWin();
            Form form = new Form { Text = "SealProcesser", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Width = 400, Height = 32 };
            // Both controls start at the form's origin, so the control is pushed down by the
            // strip's 32-pixel height to sit below the buttons. AutoSize then grows the form
            // around both.
            seal.Top = buttons.Height;
            form.Controls.Add(seal);
            form.Controls.Add(buttons);

            AddButton(buttons, "Process", () => seal.ProcessSeal(), seal);
            AddButton(buttons, "Rotate", () => seal.RotateResultImage(), seal);
            AddButton(buttons, "Save", () =>
            {
                seal.ExportSealToFile(args[3]);
                Console.WriteLine("getSealSize: " + seal.getSealSize() + ", Base64 length: " + seal.ExportSealToBase64().Length);
            }, seal);
            // Loading waits for Shown so the control is already on screen when it receives the
            // image, DPI and format; only the load's error code is printed.
            form.Shown += (sender, e) =>
            {
                seal.InitImageByString(args[0]);
                Console.WriteLine("InitImageByString: error " + seal.GetLastErrorCode());
                seal.DPI = int.Parse(args[1]);
                seal.Format = int.Parse(args[2]);
            };
            form.FormClosed += (sender, e) => seal.Clear();
            Application.Run(form);
            // The exit code is 0 once the window has closed, whatever codes were printed.
            return 0;
        }

        /// <summary>
        /// 添加调用控件的按钮，点击后打印错误码
        /// </summary>
        private static void AddButton(FlowLayoutPanel buttons, string text, Action call, MainWin seal)
        {
            Button button = new Button { Text = text };
            button.Click += (sender, e) =>
            {
                // The error code is read right after call returns, giving the code the control
                // holds at that moment.
                call();
                Console.WriteLine(text + ": error " + seal.GetLastErrorCode());
            };
            buttons.Controls.Add(button);
        }
    }
}
