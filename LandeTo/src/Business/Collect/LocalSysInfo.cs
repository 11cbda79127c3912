using System;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 采集程序本地系统信息
    /// </summary>
    internal class LocalSysInfo
    {
        public static DeviceLocalSysInfo GetSysInfo()
        {
            DeviceLocalSysInfo sysInfo = new DeviceLocalSysInfo();

            sysInfo.strOSVersion = SysHelper.OSVersion;
            sysInfo.Is64BitOperatingSystem = ((SysHelper.Is64BitOperatingSystem) ? (byte)1 : (byte)0);
            sysInfo.strSysType = SysHelper.SysType;
            sysInfo.strVersion = SysHelper.Version;
            sysInfo.strMachineName = SysHelper.MachineName;
            sysInfo.strUserName = SysHelper.UserName;
            sysInfo.strCpuID = SysHelper.CpuID;
            sysInfo.strPhysicalMemory = SysHelper.PhysicalMemory;
            sysInfo.strMAC = SysHelper.MAC;
            sysInfo.strBIOSSerial = SysHelper.BiosSerialNumber;
            sysInfo.strBoardModel = SysHelper.BoardModel;
            sysInfo.strBoardSerial = SysHelper.BoardSerialNumber;
            sysInfo.strDiskModel = SysHelper.DiskModel;
            sysInfo.strDiskSerial = SysHelper.DiskSerialNumber;

            return sysInfo;
        }
    }
}
