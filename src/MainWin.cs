/*
 * Hosts a seal-extraction control for COM and script callers: a caller loads an image with
 * InitImageByString or InitSealImage, sets DPI and the filter properties, marks a square region
 * with two clicks on SelectPanel, then calls ProcessSeal and one of the Export methods. While an
 * image is loaded, a 16 ms UI timer redraws the scaled image and the selection into bufferImage,
 * and SelectPanel_Paint copies that buffer to the screen. ProcessSeal runs the cut, resize, filter
 * and encode steps on a BackgroundWorker, which reports progress through Invoke and leaves its
 * output in resultImage. Public methods do not throw for expected failures; they record a code
 * that GetLastErrorCode returns.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SealProcesser.Properties;
using System;
using System.Runtime.InteropServices.ComTypes;
[assembly: CLSCompliant(false)]

namespace SealProcesser
{
    [Guid("8BB16051-C953-42F8-AA63-D2C5C166E261")]
    public partial class MainWin : UserControl, IObjectSafety
    {
        #region 结构体和枚举

        private enum APPStatu
        {
            AS_INITED_ORIIMAGE = 1
        }

        /// <summary>
        /// The values are compared with the int format field and exposed through the Format
        /// property, so GIF is 0 and PNG is 1; reordering them changes what callers must pass.
        /// </summary>
        private enum EXFormat
        {
            EX_GIF,
            EX_PNG,
        }

        /// <summary>
        /// The numeric values are what GetLastErrorCode reports to callers, counting up from NORMAL
        /// = 0, so inserting a member shifts every later code.
        /// </summary>
        private enum ErrorCode
        {
            /// <summary>
            /// 无错误
            /// </summary>
            NORMAL = 0,
            /// <summary>
            /// 未设置要生成的印章位置
            /// </summary>
            NONE_DPI_ERROR,
            /// <summary>
            /// 页面印章读取错误
            /// </summary>
            INIT_ORIIMAGE_ERROR,
            /// <summary>
            /// 格式选择错误
            /// </summary>
            WRONG_FORMAT_ERROR,
            /// <summary>
            /// 印章扫描转换错误
            /// </summary>
            SCAN_ERROR,
            /// <summary>
            /// 印章处理错误
            /// </summary>
            PRO_IMG_ERROR,
            /// <summary>
            /// 输出图像为空
            /// </summary>
            EX_NONE_RESULT_IMG_ERROR,
            /// <summary>
            /// 保存图片出现错误
            /// </summary>
            SAVE_IMG_ERROR,
            /// <summary>
            /// 未选择印章
            /// </summary>
            NOSELCET_ERROR
        }

        #endregion

        #region COM接口安全性声明
        /// <summary>
        /// Seal side length in centimetres: the worker divides it by 2.54 to get inches and
        /// multiplies by dpi to get pixels.
        /// </summary>
        const float SealW = 5.5f;
		const float SealH = 5.5f;
		const int minArea = 50000;
		/// <summary>
		/// These must stay lower case and in braces, because the switches compare them as exact
		/// strings against riid.ToString("B"), which produces that form.
		/// </summary>
		const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
		const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
		const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
		const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
		const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

		/// <summary>
		/// Bit flags used in both the supported-options and enabled-options masks.
		/// </summary>
		const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
		const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
		const int S_OK = 0;
		const int E_FAIL = unchecked((int)0x80004005);
		const int E_NOINTERFACE = unchecked((int)0x80004002);
		/// <summary>
		/// When false, the matching interface group reports no enabled options and
		/// SetInterfaceSafetyOptions returns E_FAIL for it.
		/// </summary>
		bool _fSafeForScripting = true;
		bool _fSafeForInitializing = true;

		/// <summary>
		/// Supported options always get both bits; enabled options get the single bit for the
		/// interface's group, or 0 if that group's flag is off. An interface outside both groups
		/// returns E_NOINTERFACE and leaves pdwEnabledOptions unchanged.
		/// </summary>
		public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
		{
			int retval = E_FAIL;
			string guid = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			switch (guid)
			{

				case _IID_IDispatch:
				case _IID_IDispatchEx:
					retval = S_OK;
					pdwEnabledOptions = 0;
					if (_fSafeForScripting == true)
						pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
					break;
				case _IID_IPersistStorage:
				case _IID_IPersistStream:
				case _IID_IPersistPropertyBag:
					retval = S_OK;
					pdwEnabledOptions = 0;
					if (_fSafeForInitializing == true)
						pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
					break;
				default:
					retval = E_NOINTERFACE;
					break;
			}

			return retval;
		}

		/// <summary>
		/// Succeeds only when the masked request equals exactly the one bit for the interface's
		/// group. For example, with mask 3 and enabled 3 on IDispatch, 3 &amp; 3 = 3 is not 1, so
		/// the call keeps its initial E_FAIL.
		/// </summary>
		public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
		{
			int retval = E_FAIL;
			string guid = riid.ToString("B");

			switch (guid)
			{
				case _IID_IDispatch:
				case _IID_IDispatchEx:
					if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) &&
					   (_fSafeForScripting == true))
						retval = S_OK;
					break;
				case _IID_IPersistStorage:
				case _IID_IPersistStream:
				case _IID_IPersistPropertyBag:
					if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) &&
					   (_fSafeForInitializing == true))
						retval = S_OK;
					break;
				default:
					retval = E_NOINTERFACE;
					break;
			}

			return retval;
		}
		#endregion

		/// <summary>
		/// Only bgpic is visible until an image is loaded; the result box stays hidden until
		/// processing succeeds.
		/// </summary>
		public MainWin()
        {
            InitializeComponent();
            bgpic.Image = Resources.BGLOGO;
            this.DoubleBuffered = true;
            imageDeal = new ImageDeal();
            resultPictureBox.Visible = false;
            bufferImage = new Bitmap(Width, Height);
            MessageLabel.Text = "";
            DealProgressBar.Visible = true;
            DealProgressBar.Visible = false;

        }

        #region 私有变量

        /// <summary>
        /// 是否放置目标矩形
        /// </summary>
        private bool isDrawRect = false;

        /// <summary>
        /// 释放鼠标左键
        /// </summary>
        private bool releaseMouse = true;

        private ImageDeal imageDeal = null;

        /// <summary>
        /// Screen pixels per source pixel for the preview. TargetRectangle divides by it to map a
        /// selection back to source coordinates.
        /// </summary>
        private float scale = 1.0f;//缩放参数

        private float lastScaleValue = 1.0f;//上一个缩放参数

        /// <summary>
        /// 应用程序当前状态
        /// </summary>
        private int status;

        /// <summary>
        /// 原始图像
        /// </summary>
        private Bitmap oriImage = null;

        /// <summary>
        /// 最终处理出的印章图像
        /// </summary>
        private Bitmap resultImage = null;

        /// <summary>
        /// 上一个错误代码
        /// </summary>
        private int lastErrorCode = (int)ErrorCode.NORMAL;

        /// <summary>
        /// 原始图像宽度
        /// </summary>
        private int oriImageWidth;

        /// <summary>
        /// 原始图像高度
        /// </summary>
        private int oriImageHeight;

        /// <summary>
        /// Holds the scaled preview frame. timer_Tick replaces it on each tick, and
        /// SelectPanel_Paint draws it.
        /// </summary>
        private Bitmap bufferImage;//缓冲区图片

        private bool isDown = false;//鼠标已经按下

        /// <summary>
        /// Stored in SelectPanel coordinates, that is, in scaled pixels, not source pixels.
        /// </summary>
        private Point beginP;//目标矩形起点
        private Point endP;//目标矩形终点

        private Graphics targetGrphics;//最终显示图像的画布
        private Graphics controlGrphics;//控件对象

        /// <summary>
        /// RGB only, with no alpha; RgbToColor makes it opaque before use.
        /// </summary>
        private int sealColor = 0xFF0000;//印章颜色

        /// <summary>
        /// 刷新图片控件
        /// </summary>
        private System.Windows.Forms.Timer timer = null;

        /// <summary>
        /// 允许点击
        /// </summary>
        private bool canDeal = false;

        /// <summary>
        /// 可以旋转
        /// </summary>
        private bool canRotate = false;

        /// <summary>
        /// Set in Dispose so that timer_Tick stops marshalling work onto the control.
        /// </summary>
        private bool isDispose;
        #endregion

        #region 公有变量

        /// <summary>
        /// 要生成的印章分辨率
        /// </summary>
        private int dpi = -1;

        /// <summary>
        /// 要生成的印章格式：GIF-0 or PNG-1（EXFormat）
        /// </summary>
        private int format = (int)EXFormat.EX_GIF;

        /// <summary>
        /// 灰度阈值
        /// </summary>
        private int thresholdFilter = 190;

        /// <summary>
        /// 饱和度阈值
        /// </summary>
        private float saturationFilter = 0.2f;

        /// <summary>
        /// 亮度阈值
        /// </summary>
        private float luminanceFilter = 0.2f;

        /// <summary>
        /// 输出文件的大小
        /// </summary>
        private long sealSize = 0;

        #endregion

        #region 其他函数

        /// <summary>
        /// Runs at the start of every load, so DPI, Format, SealColor and the filter values must be
        /// set after loading an image. Setting them before a load loses them.
        /// </summary>
        private void InitParam()
        {
            this.status = 0;
            this.dpi = -1;
            this.format = (int)EXFormat.EX_GIF;
            this.isDrawRect = false;
            this.sealColor = 0xFF0000;
            this.thresholdFilter = 190;
            this.saturationFilter = 0.2f;
            this.luminanceFilter = 0.2f;
            // Releases the bitmaps left by a previous load or process run before the references
            // are dropped.
            if (oriImage != null)
            {
                oriImage.Dispose();
            }
            oriImage = null;
            if (resultImage != null)
            {
                resultImage.Dispose();
            }
            resultImage = null;
            sealSize = 0;
            lastErrorCode = (int)ErrorCode.NORMAL;
            resultPictureBox.Image = null;
            DealProgressBar.Value = 0;
            resultPictureBox.Visible = false;
            bufferImage = new Bitmap(Width, Height);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            // Each handler is removed before it is added, so repeated loads do not stack duplicate
            // wheel subscriptions.
            SelectPanel.MouseWheel -= new MouseEventHandler(MainWin_MouseWheel);
            SelectPanel.MouseWheel += new MouseEventHandler(MainWin_MouseWheel);
            this.MouseWheel -= new MouseEventHandler(MainWin_MouseWheel);
            this.MouseWheel += new MouseEventHandler(MainWin_MouseWheel);
            MessageLabel.Text = "";
            MessageLabel.Visible = true;
            DealProgressBar.Visible = false;
            canDeal = false;
            canRotate = false;
        }

        /// <summary>
        /// 图像转字节数组
        /// </summary>
        private Byte[] imageToByteArray(Bitmap image, ImageFormat format)
        {
            // Encodes the bitmap in the given format in memory. The array length is the encoded
            // size that the export methods report.
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }

        }

        /// <summary>
        /// 印章输出路径：相对路径放在临时文件夹中，临时文件夹以外的路径抛出异常
        /// </summary>
        private string SavePath(string path)
        {
            // GetFullPath resolves ".." segments, and Combine returns an absolute path unchanged,
            // so only results inside the temp folder pass the prefix check. For example,
            // "seal.gif" maps into the temp folder, while "..\seal.gif" or "C:\seal.gif" throws.
            string folder = Path.GetTempPath();
            string fullPath = Path.GetFullPath(Path.Combine(folder, path));
            if (!fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(path);
            }
            return fullPath;
        }

        /// <summary>
        /// Rgb颜色转换为带Alpha通道（255）的颜色
        /// </summary>
        private Color RgbToColor(int color)
        {
            // FromArgb(int) reads the top byte as alpha, so 0xFF0000 gives alpha 0 and R 255. The
            // second call forces alpha to 255, which gives opaque red.
            Color myColor = Color.FromArgb(color);
            return Color.FromArgb(255, myColor);
        }

        /// <summary>
        /// Reads the format field at call time and reports progress through Invoke. GIF resizes
        /// first, then filters and quantizes to a palette. PNG filters at full size, resizes last
        /// and stamps the DPI into the file resolution. Any other format records WRONG_FORMAT_ERROR
        /// and returns null.
        /// </summary>
        public Bitmap DealImg(Bitmap dealbm, int width, int height, Color color, byte Tvalue, float Svalue, float Lvalue, int DPI)
        {
            if (format == (int)EXFormat.EX_GIF)
            {
                Bitmap resultbm = (Bitmap)dealbm.Clone();
                resultbm = imageDeal.KiResizeImage(resultbm, width, height, 0);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 70;
                }));
                resultbm = imageDeal.HSLDeal(resultbm, Svalue, Lvalue);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 80;
                }));
                resultbm = imageDeal.Thresholding(resultbm, Tvalue, color);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 90;
                }));
                GifPalette gp = new GifPalette();
                resultbm = gp.Quantize(resultbm);
                return resultbm;
            }
            else if (format == (int)EXFormat.EX_PNG)
            {
                // The clone keeps the caller's bitmap unchanged by the filter chain.
                Bitmap resultbm = (Bitmap)dealbm.Clone();
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 70;
                }));
                resultbm = imageDeal.HSLDeal(resultbm, Svalue, Lvalue);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 80;
                }));
                resultbm = imageDeal.Thresholding(resultbm, Tvalue, color);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 90;
                }));
                resultbm = imageDeal.KiResizeImage(resultbm, width, height, 0);
                // Only the PNG branch sets resolution, so saved PNGs carry the requested DPI.
                resultbm.SetResolution(DPI, DPI);
                return resultbm;
            }
            else
            {
                lastErrorCode = (int)ErrorCode.WRONG_FORMAT_ERROR;
                return null;
            }

        }

        /// <summary>
        /// True only between a mouse press on SelectPanel and its release, or until a wheel event
        /// clears it.
        /// </summary>
        public bool CanGetTargetRectangle
        {
            get
            {
                return isDown;
            }
        }

        public Rectangle TargetRectangle
        {
            get
            {
                // The rectangle is square: both the width and the height come from the horizontal
                // distance between the two points. Dividing by (size × scale) and multiplying by
                // size reduces to dividing by scale. At scale 0.5, with beginP (100,50) and endP.X
                // 300, the result is X 200, Y 100, 400 by 400 source pixels.
                RectangleF rect = new RectangleF(this.beginP.X, this.beginP.Y, this.endP.X - this.beginP.X, this.endP.X - this.beginP.X);
                rect.X = rect.X / (oriImageWidth * scale);
                rect.Y = rect.Y / (oriImageHeight * scale);
                rect.Width = (endP.X - beginP.X) / (oriImageWidth * scale);
                rect.Height = (endP.X - beginP.X) / (oriImageHeight * scale);
                return new Rectangle
                {
                    X = (int)(rect.X * oriImageWidth),
                    Y = (int)(rect.Y * oriImageHeight),
                    Width = (int)(rect.Width * oriImageWidth),
                    Height = (int)(rect.Height * oriImageHeight)
                };
            }
        }

        #endregion

        #region 公共函数

        /// <summary>
        /// 初始化SealImage
        /// </summary>
        [ComVisible(true)]
        public bool InitSealImage()
        {
            // Returns false when the dialog is cancelled, without changing any error code.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "图片文件(*.jpg,*.gif,*.bmp,*.png)|*.jpg;*.gif;*.bmp;*.png";
                openFileDialog.Multiselect = false;
                return ((openFileDialog.ShowDialog() == DialogResult.OK) && InitImageByString(openFileDialog.FileName));
            }
        }

        [ComVisible(true)]
        public bool InitImageByString(string path)
        {
            // The literal "local" asks for the file dialog instead of a path.
            if (path == "local")
            {
                return InitSealImage();
            }
            try
            {
                // Resets all state first, so a failed load still clears the previous image, result
                // and settings.
                InitParam();
                oriImage = new Bitmap(path);
                if (oriImage != null)
                {
                    status = (int)APPStatu.AS_INITED_ORIIMAGE;
                    oriImageWidth = oriImage.Width;
                    oriImageHeight = oriImage.Height;

                    targetGrphics = SelectPanel.CreateGraphics();
                    controlGrphics = SelectPanel.CreateGraphics();

                    // Fits the longer side to contentPanel. For a 1300×1000 image in a 650-wide
                    // panel, scale = 650/1300 = 0.5.
                    if (oriImageWidth >= oriImageHeight)
                    {
                        scale = (float)contentPanel.Width / oriImageWidth;
                    }
                    else
                    {
                        scale = (float)contentPanel.Height / oriImageHeight;
                    }

                    MessageLabel.Text = "请点击黑框左上角";

                    // Stops any timer from a previous load before a new one replaces the field.
                    Clear();
                    // A Windows Forms timer ticks on the UI thread, so timer_Tick can read the
                    // selection fields without locking.
                    timer = new System.Windows.Forms.Timer();
                    timer.Interval = 16;
                    timer.Tick += new EventHandler(timer_Tick);
                    timer.Start();

                    return true;
                }
                else
                {
                    lastErrorCode = (int)ErrorCode.INIT_ORIIMAGE_ERROR;
                    return false;
                }
            }
            catch (Exception)
            {
                lastErrorCode = (int)ErrorCode.INIT_ORIIMAGE_ERROR;
                return false;
            }
        }

        /// <summary>
        /// canRotate is true only after a successful process run, so resultImage is non-null here.
        /// Each call turns the stored bitmap 90 degrees clockwise in place, so exports include the
        /// rotation.
        /// </summary>
        [ComVisible(true)]
        public void RotateResultImage()
        {
            if (canRotate)
            {
                resultImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                resultPictureBox.Image = resultImage;
            }
        }

        /// <summary>
        /// 执行截取印章算法
        /// </summary>
        [ComVisible(true)]
        public void ProcessSeal()
        {
            // Preconditions are checked in this order, and each one records its code and returns
            // without starting work: loaded image, DPI set after the load, selection finished.
            if (oriImage == null)
            {
                lastErrorCode = (int)ErrorCode.INIT_ORIIMAGE_ERROR;
                return;
            }
            if (dpi == -1)
            {
                lastErrorCode = (int)ErrorCode.NONE_DPI_ERROR;
                return;
            }
            if (canDeal == false)
            {
                lastErrorCode = (int)ErrorCode.NOSELCET_ERROR;
                return;
            }
            // Blocks rotation while the worker may replace resultImage.
            canRotate = false;
            MessageLabel.Visible = false;
            DealProgressBar.Visible = true;
            this.MouseWheel -= new MouseEventHandler(MainWin_MouseWheel);
            // Created on the UI thread, so RunWorkerCompleted runs back on that thread.
            BackgroundWorker processSealWork = new BackgroundWorker();
            processSealWork.DoWork += new DoWorkEventHandler(processSealWork_DoWork);
            processSealWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processSealWork_RunWorkerCompleted);
            processSealWork.RunWorkerAsync();
        }

        /// <summary>
        /// Stops the preview timer so the finished result is not redrawn over. A null resultImage,
        /// whether from a failure or an unknown format, resets the bar to 0.
        /// </summary>
        private void processSealWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
            if (resultImage != null)
            {
                resultPictureBox.Image = resultImage;
                resultPictureBox.Visible = true;
                resultPictureBox.Refresh();
                DealProgressBar.Value = 100;
                canRotate = true;
            }
            else
            {
                DealProgressBar.Value = 0;
            }
        }

        /// <summary>
        /// Errors from any step record PRO_IMG_ERROR and leave resultImage null, so the completion
        /// handler shows no result.
        /// </summary>
        private void processSealWork_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Bitmap oriBitmap = null;
                // The clone is made inside Invoke, on the UI thread, so the worker never reads the
                // bitmap that timer_Tick draws from.
                this.Invoke(new MethodInvoker(delegate()
                {
                    oriBitmap = (Bitmap)oriImage.Clone();
                    DealProgressBar.Value = 20;
                }));
                Rectangle rect = TargetRectangle;
                ImageCut cutter = new ImageCut(rect.X, rect.Y, rect.Width, rect.Height);
                Bitmap res = cutter.KiCut(oriBitmap);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 40;
                }));
                // With dpi 300: 5.5 / 2.54 × 300 ≈ 649.6, truncated to 649 pixels per side.
                int width = (int)((SealW / 2.54f) * dpi);
                int height = (int)((SealH / 2.54f) * dpi);
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 60;
                }));
                // A WRONG_FORMAT_ERROR from DealImg does not throw; resultImage becomes null and
                // that code stays recorded.
                resultImage = DealImg(res, width, height, RgbToColor(sealColor), (byte)thresholdFilter, saturationFilter, luminanceFilter, dpi);
            }
            catch
            {
                this.Invoke(new MethodInvoker(delegate()
                {
                    DealProgressBar.Value = 0;
                }));
                lastErrorCode = (int)ErrorCode.PRO_IMG_ERROR;
                resultImage = null;
                return;
            }
        }

        /// <summary>
        /// 印章转BASE64当前印章
        /// </summary>
        /// <returns>返回印章的BASE64字符串，为"0"表示输出印章到BASE64失败</returns>
        [ComVisible(true)]
        public string ExportSealToBase64()
        {
            // Returns "0" rather than null on failure; the reason is in GetLastErrorCode. On
            // success, sealSize holds the encoded byte count, not the length of the Base64 text.
            if (resultImage != null)
            {
                if (format == (int)EXFormat.EX_GIF)
                {
                    Byte[] res = imageToByteArray(resultImage, System.Drawing.Imaging.ImageFormat.Gif);
                    sealSize = res.Length;
                    return Convert.ToBase64String(res);
                }
                else if (format == (int)EXFormat.EX_PNG)
                {
                    Byte[] res = imageToByteArray(resultImage, System.Drawing.Imaging.ImageFormat.Png);
                    sealSize = res.Length;
                    return Convert.ToBase64String(res);
                }
                else
                {
                    lastErrorCode = (int)ErrorCode.WRONG_FORMAT_ERROR;
                    return "0";
                }
            }
            else
            {
                lastErrorCode = (int)ErrorCode.EX_NONE_RESULT_IMG_ERROR;
                return "0";
            }
        }

        /// <summary>
        ///  印章存储当前印章
        /// </summary>
        /// <returns>输出文件成功返回true，失败返回false</returns>
        [ComVisible(true)]
        public bool ExportSealToFile(string path)
        {
            // Errors from the save or from SavePath, including paths outside the temp folder, are
            // caught and recorded as SAVE_IMG_ERROR.
            if (resultImage != null)
            {
                if (format == (int)EXFormat.EX_GIF)
                {
                    try
                    {
                        resultImage.Save(SavePath(path), System.Drawing.Imaging.ImageFormat.Gif);
                        // Encodes again in memory only to measure the size for getSealSize.
                        Byte[] res = imageToByteArray(resultImage, System.Drawing.Imaging.ImageFormat.Gif);
                        this.sealSize = res.Length;
                        return true;
                    }
                    catch (System.Exception)
                    {
                        lastErrorCode = (int)ErrorCode.SAVE_IMG_ERROR;
                        return false;
                    }

                }
                else if (format == (int)EXFormat.EX_PNG)
                {
                    try
                    {
                        resultImage.Save(SavePath(path), System.Drawing.Imaging.ImageFormat.Png);
                        Byte[] res = imageToByteArray(resultImage, System.Drawing.Imaging.ImageFormat.Png);
                        this.sealSize = res.Length;
                        return true;
                    }
                    catch (System.Exception)
                    {
                        lastErrorCode = (int)ErrorCode.SAVE_IMG_ERROR;
                        return false;
                    }

                }
                else
                {
                    lastErrorCode = (int)ErrorCode.WRONG_FORMAT_ERROR;
                    return false;
                }
            }
            else
            {
                lastErrorCode = (int)ErrorCode.EX_NONE_RESULT_IMG_ERROR;
                return false;
            }
        }

        /// <summary>
        /// Script-callable twin of MainWin_MouseWheel, with the same steps and limits.
        /// </summary>
        [ComVisible(true)]
        public void ResizeOriImage(int delta)
        {
            lastScaleValue = scale;
            if (delta > 0)
            {
                if (scale < 1.5f)
                {
                    scale += 0.03f;
                }
            }
            else
            {
                if (scale > 0.04f)
                {
                    scale -= 0.03f;
                }
            }
            isDown = false;
            endP = beginP;
        }

        /// <summary>
        /// JS调用API获取上次API的错误码
        /// </summary>
        /// <returns>返回上一个错误代码</returns>
        public int GetLastErrorCode()
        {
            // Successful calls do not reset the code; only InitParam, on each load, sets it back
            // to NORMAL.
            return lastErrorCode;
        }

        /// <summary>
        /// 设置控件大小
        /// </summary>
        public void SetControlSize(int width, int height)
        {
            // The content area, logo and result boxes are made square from width. The progress bar
            // and message label sit just below them, so height only sizes the control itself.
            this.Width = width;
            this.Height = height;
            contentPanel.Width = width;
            contentPanel.Height = width;
            bgpic.Width = width;
            bgpic.Height = width;
            resultPictureBox.Width = width;
            resultPictureBox.Height = width;
            DealProgressBar.Width = width;
            DealProgressBar.Location = new Point(0, width + 1);
            MessageLabel.Location = new Point(0, width + 2);
        }

        /// <summary>
        /// 清空timer
        /// </summary>
        public void Clear()
        {
            // Stops and disposes the timer but keeps the field's reference; InitImageByString
            // assigns a new timer right after calling this.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 设置要输出印章的分辨率
        /// </summary>
        [ComVisible(true)]
        public int DPI { get { return dpi; } set { dpi = value; } }

        /// <summary>
        /// 设置要输出印章的格式
        /// </summary>
        [ComVisible(true)]
        public int Format { get { return format; } set { format = value; } }

        /// <summary>
        /// 设置印章的颜色
        /// </summary>
        [ComVisible(true)]
        public int SealColor { get { return sealColor; } set { sealColor = value; } }

        /// <summary>
        /// 设置灰度过滤阈值
        /// </summary>
        [ComVisible(true)]
        public int ThresholdFilter { get { return thresholdFilter; } set { thresholdFilter = value; } }

        /// <summary>
        /// 设置饱和度阈值
        /// </summary>
        [ComVisible(true)]
        public float SaturationFilter { get { return saturationFilter; } set { saturationFilter = value; } }

        /// <summary>
        /// 设置亮度阈值
        /// </summary>
        [ComVisible(true)]
        public float LuminanceFilter { get { return luminanceFilter; } set { luminanceFilter = value; } }

        /// <summary>
        /// 输出文件大小
        /// </summary>
        [ComVisible(true)]
        public long getSealSize()
        {
            return sealSize;
        }

        /// <summary>
        /// Setting isDispose first makes any later tick skip its Invoke onto the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            isDispose = true;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region 控件事件

        /// <summary>
        /// Only marks the press; MouseUp decides whether the click starts or ends a selection.
        /// </summary>
        private void SelectPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.isDown = true;
        }

        /// <summary>
        /// Clicks alternate between two roles. A first click records the start corner and begins
        /// live tracking, which clears canDeal. The next click stops tracking and sets canDeal, so
        /// ProcessSeal may run. A third click starts over.
        /// </summary>
        private void SelectPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isDown == true)
            {
                if (isDrawRect)
                {
                    canDeal = true;
                    MessageLabel.Text = "印章范围选择完毕, 取消请重新点击";
                }
                else
                {
                    canDeal = false;
                    beginP = e.Location;
                    endP = e.Location;
                    MessageLabel.Text = "请点击黑框右下角,尽量保证绿框和黑框重合";
                }
                isDrawRect = !isDrawRect;
                this.isDown = false;
            }
        }

        /// <summary>
        /// endP follows the mouse only while a selection is open, so the closing click's last move
        /// fixes the square's size.
        /// </summary>
        private void SelectPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isDrawRect == true)
            {
                endP = e.Location;
            }
        }

        /// <summary>
        /// Stops redraws when a child control is removed from the control.
        /// </summary>
        private void MainWin_ControlRemoved(object sender, ControlEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Refresh repaints the whole control so that the newly sized panel shows the current
        /// buffer.
        /// </summary>
        private void SelectPanel_Resize(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Draws the prebuilt frame at the origin; all drawing is done in timer_Tick.
        /// </summary>
        private void SelectPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImage(bufferImage, new Point());
        }

        /// <summary>
        /// Each notch changes scale by 0.03. Growth stops once scale reaches 1.5, and shrinking
        /// stops once it is at or below 0.04. Because the stored corners are in screen pixels, the
        /// selection is collapsed by setting endP to beginP.
        /// </summary>
        private void MainWin_MouseWheel(object sender, MouseEventArgs e)
        {
            lastScaleValue = scale;
            if (e.Delta > 0)
            {
                if (scale < 1.5f)
                {
                    scale += 0.03f;
                }
            }
            else
            {
                if (scale > 0.04f)
                {
                    scale -= 0.03f;
                }
            }
            isDown = false;
            endP = beginP;
        }

        /// <summary>
        /// Builds each frame off screen: the scaled image, a caption and, while a selection is
        /// open, the square outline from beginP with side endP.X − beginP.X. It then sizes
        /// SelectPanel to the frame and refreshes it. Any exception is swallowed, and the next tick
        /// tries again.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                #region Gdi绘图
                // The buffer is rebuilt every tick because its size follows the current scale.
                bufferImage.Dispose();
                //初始化BackBuffer
                bufferImage = new Bitmap((int)(oriImage.Width * scale), (int)(oriImage.Height * scale));
                targetGrphics = Graphics.FromImage(bufferImage);
                targetGrphics.Clear(Color.White);
                // 使原图片的RectangleF等于放大后的RectangleF
                RectangleF newRectangleF = new RectangleF(
                    0,
                    0,
                    (int)(oriImage.Width * scale),
                    (int)(oriImage.Height * scale));
                RectangleF oriRectangleF = new RectangleF(0, 0, oriImage.Width, oriImage.Height);
                // Draws the whole source rectangle into the scaled rectangle, so one source pixel
                // covers scale screen pixels.
                targetGrphics.DrawImage(oriImage, newRectangleF, oriRectangleF, GraphicsUnit.Pixel);
                SolidBrush mybrush = new SolidBrush(Color.Black);
                Font ft = new Font("宋体", 8);
                targetGrphics.DrawString("示例单位", ft, mybrush, new PointF(0, 0));

                //绘图
                Pen pen = new Pen(Color.GreenYellow, 3);
                if (isDrawRect)
                {
                    targetGrphics.DrawRectangle(pen, beginP.X, beginP.Y, endP.X - beginP.X, endP.X - beginP.X);
                    targetGrphics.ScaleTransform(scale, scale);
                }
                //图片控件更新
                if (isDispose == false)
                {
                    // The panel size follows scale on every tick, but a repaint is forced only
                    // while a selection is open.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        try
                        {
                            SelectPanel.Width = (int)(oriImage.Width * scale);
                            SelectPanel.Height = (int)(oriImage.Height * scale);
                            if (isDrawRect)
                            {
                                this.SelectPanel.Refresh();
                            }
                        }
                        catch { }
                    }));
                }
                //释放缓存
                targetGrphics.Dispose();
                mybrush.Dispose();
                ft.Dispose();
                pen.Dispose();
                #endregion
            }
            catch { }
        }

        #endregion
    }
}
