using System;
using System.Runtime.InteropServices;

namespace SealProcesser
{
    /// <summary>
    /// 浏览器用来询问ActiveX控件是否可安全用于脚本和初始化的COM接口
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// 获取指定接口支持和已启用的安全选项
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);

        /// <summary>
        /// 设置指定接口的安全选项
        /// </summary>
        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
