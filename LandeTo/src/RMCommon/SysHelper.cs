using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace RMCommon
{
    /// <summary>
    /// 本机系统信息：读不到的项为空
    /// </summary>
    public static class SysHelper
    {
        // 读取系统公开的文本（/proc 和 /sys 下的文件），没有时为空
        private static string ReadFile(string fileName, string pattern)
        {
            try
            {
                Match m = Regex.Match(File.ReadAllText(fileName), pattern, RegexOptions.Multiline);
                return m.Success ? m.Groups[1].Value.Trim() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string OSVersion { get { return Environment.OSVersion.VersionString; } }
        public static bool Is64BitOperatingSystem { get { return Environment.Is64BitOperatingSystem; } }
        public static string SysType { get { return Environment.OSVersion.Platform.ToString(); } }
        public static string Version { get { return Environment.OSVersion.Version.ToString(); } }
        public static string MachineName { get { return Environment.MachineName; } }
        public static string UserName { get { return Environment.UserName; } }
        public static string CpuID { get { return ReadFile("/proc/cpuinfo", @"^(?:model name|Model|CPU implementer)\s*:(.*)$"); } }
        public static string PhysicalMemory { get { return ReadFile("/proc/meminfo", @"^MemTotal:(.*)$"); } }
        public static string BiosSerialNumber { get { return ReadFile("/sys/class/dmi/id/product_serial", @"(.+)"); } }
        public static string BoardModel { get { return ReadFile("/sys/class/dmi/id/board_name", @"(.+)"); } }
        public static string BoardSerialNumber { get { return ReadFile("/sys/class/dmi/id/board_serial", @"(.+)"); } }
        public static string DiskModel { get { return ReadFile("/sys/block/sda/device/model", @"(.+)"); } }
        public static string DiskSerialNumber { get { return ReadFile("/sys/block/sda/device/serial", @"(.+)"); } }

        // 第一个有物理地址的网卡
        public static string MAC
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .FirstOrDefault(a => a.Length > 0 && a.Trim('0').Length > 0) ?? "";
            }
        }
    }
}
