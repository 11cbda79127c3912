using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RMCommon
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static class CommonFunc
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // time_t（UTC秒数）转本地时间
        public static DateTime Time_tToDateTime(long time_t)
        {
            return epoch.AddSeconds(time_t).ToLocalTime();
        }

        // 本地时间转time_t（UTC秒数）
        public static long DateTimeToTime_t(DateTime time)
        {
            return (long)(time.ToUniversalTime() - epoch).TotalSeconds;
        }

        // 按结构的内存布局（Pack=1）转成字节
        public static byte[] StructToBytes(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        // 字节转回结构，不足的部分为零
        public static object BytesToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(new byte[size], 0, ptr, size);
                Marshal.Copy(bytes, 0, ptr, Math.Min(size, bytes.Length));
                return Marshal.PtrToStructure(ptr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        // 模块所在目录
        public static string GetModulePath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public static string GetModuleVersionToString()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        // 文件所在目录不存在时创建
        public static bool CheckFilePath(string fileName)
        {
            string path = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Directory.Exists(path);
        }

        // FTP地址中的文件名
        public static string GetFtpFileName(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        // 用系统的文件浏览器打开文件所在目录并选中文件
        public static bool OpenFolderAndSelectFile(string fileName)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    Process.Start("explorer.exe", string.Format("/select,\"{0}\"", fileName));
                else
                    Process.Start("xdg-open", string.Format("\"{0}\"", Path.GetDirectoryName(Path.GetFullPath(fileName))));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
