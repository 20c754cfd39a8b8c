/*
 * Decides once, in the static constructor, whether the app's working-set limit is under 90 MB, and
 * exposes the answer as IsLowMemDevice.
 */
using System;
using Microsoft.Phone.Info;

namespace Galnetix.Services
{
    /// <summary>
    /// 低内存环境帮助类，低内存环境指手机应用程序内存低于90M，则认为是低内存环境
    /// </summary>
    public static class LowMemoryHelper
    {
        /// <summary>
        /// 是否低内存设备
        /// </summary>
        public static bool IsLowMemDevice { get; set; }
        /// <summary>
        /// 静态构造函数检测设备，保证只执行一次
        /// </summary>
        static LowMemoryHelper()
        {
            try
            {
                // The limit is in bytes, so the cut-off is 90 × 1,048,576 = 94,371,840.
                long memory = (long)DeviceExtendedProperties.GetValue("ApplicationWorkingSetLimit");
                // 90M就可以支持
                if (memory < 90 * 1048576L)
                {
                    IsLowMemDevice = true;
                }
                else
                {
                    IsLowMemDevice = false;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // When reading the property raises ArgumentOutOfRangeException, the device counts
                // as not low on memory.
                IsLowMemDevice = false;
            }
        }
    }
}
