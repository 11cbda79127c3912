using System;
using System.Runtime.InteropServices;

namespace LandeTo.Business
{
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProductInfo
    {
        public int nProductType;        // 产品类型
        public int nProductModel;       // 产品型号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strDeviceID;      // 设备ID
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MonitorUserInfo
    {
        public int nUserID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strUserName;
    }
}

namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 数据线程的消息
    /// </summary>
    public class AccessMessage
    {
        public CollectDataType DataType;
        public object Data;
        public int Param1;
        public int Param2;
    }

    /// <summary>
    /// 聊天记录
    /// </summary>
    public class ChatData
    {
        public long nSerial;
        public int nDirect;
        public int nMsgType;
        public string strMsg;
        public int nUserID;
        public DateTime SaveTime;
        public DateTime CreateTime;
        public int nFlag;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NotifyInfo
    {
        public long nSerial;
        public int nType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string strMsg;
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DownloadNotifyInfo
    {
        public long nSerial;
        public int nLanguage;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DownloadChatInfo
    {
        public long nSerial;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceLogInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string strContent;
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceSampleInfo
    {
        public int nParam;
        public int nSampleCount;
        public int nTestType;
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceWiFiInfo
    {
        public int nParam;
        public RMWiFi.WiFiDeviceInfo wifi;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceStartupParams
    {
        public DeviceRunOptions RunOpts;
        public DeviceChemReagentMaskInfo ChemRgtMask;
    }
}
