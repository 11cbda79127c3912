/*
 * Defines fixed-layout records for a device: installation details, component life span, host
 * system details, reagent use, test counts, upgrade offers and file versions. Sequential layout
 * with Pack = 1 puts fields in declaration order with no padding between them. Each ByValTStr
 * string is a fixed-length character buffer stored inside the struct, so every struct marshals to
 * a fixed size that the other side must match. Reordering fields, changing a type or editing any
 * SizeConst shifts the offset of every later field.
 */
using System.Runtime.InteropServices;
using System;

namespace LandeTo.Business.Collect
{
    /// <summary>
    /// The explicit values fix the integer each state converts to and from, so renumbering changes
    /// the meaning of any value already held as an int.
    /// </summary>
    public enum DeviceRunType
    {
        drtAuthorised = 0,
        drtProbation = 1,
        drtDisabled = 2
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceInstallInfo
    {
        public int nParam; // 预留：固定为0
        public ProductInfo prtInfo;//安装产品信息
        /// <summary>
        /// ByValTStr copies the string into a 50-element buffer inside the struct; one element
        /// holds the terminating null, so at most 49 characters survive and longer values are cut
        /// off when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strPhoneCardNo; //安装人员手机号码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strCompanyName; // 公司名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strCompanyAddress; // 公司地址
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strCompanyPhone; // 公司电话
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strServiceAgent; // 代理商
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strServiceEmployee; // 服务人员信息
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strServicePhone; // 服务人员电话
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string strRemark;//备注
        public long nSaveTime;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceLifeSpanInfo
    {
        public int nParam;
        public int nDeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strDeviceName;//设备名称
        /// <summary>
        /// With Pack = 1 the 10-element unit buffer and the two 8-byte longs after this single byte
        /// sit at unaligned offsets.
        /// </summary>
        public byte nType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string strUnit;//单位
        public long nMaxValue;
        public long nCurrentValue;
    }

    /// <summary>
    /// With the default ANSI character set this struct marshals to 555 bytes: 4 for nParam, 1 for
    /// the flag byte, and 550 for the fixed string buffers.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceLocalSysInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string strOSVersion;
        /// <summary>
        /// This is a byte rather than a bool so it takes one byte; a bool field marshals by default
        /// as a four-byte value, which would shift every later offset.
        /// </summary>
        public byte Is64BitOperatingSystem;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string strSysType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string strVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strMachineName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strUserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string strCpuID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strPhysicalMemory;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strMAC;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strBIOSSerial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strBoardSerial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strBoardModel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strDiskSerial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strDiskModel;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceReagentConsumeInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentName; // 试剂名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentType; // 试剂类型
        /// <summary>
        /// fConsumeVolume follows this byte with no padding, so it sits at offset 45 (4 + 20 + 20 +
        /// 1) and is not four-byte aligned.
        /// </summary>
        public byte bConsumeType;
        public float fConsumeVolume;
        public long nSaveTime;
    }

    /// <summary>
    /// Marshaled size is 56 bytes: 4 + 20 + 20 + 4 for the count, then 8 for nSaveDate.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceTestInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentType;
        public int nTestCount;
        public long nSaveDate;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceUpgradeInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string strVersion; // 版本   如：3.9.3.16
        public int nLanguageID;
        public byte nPlatformID;
        public byte nMode;//0 or 1，查看服务端"软件发布"中的"ForceMode"定义
        /// <summary>
        /// A URL longer than 511 characters is truncated, because the terminating null takes the
        /// last of the 512 elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string strUrl;//http地址
    }

    /// <summary>
    /// Unlike the other records this has no layout or Serializable attribute, so its string is an
    /// ordinary managed reference rather than a fixed buffer.
    /// </summary>
    public struct DeviceUpgradeData
    {
        public DeviceUpgradeInfo dui;
        public string strLocalFile;
    }

    /// <summary>
    /// Marshaled size is 190 bytes: 4 + 50 + 50 + 20, then two 8-byte longs and a 50-element
    /// description.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceVersionInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strParentName;//父级目录名称
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strVersion;
        public long nFileSize;//文件大小，单位KB
        public long nLastWriteTime;//UTC时间
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strDescription;
    }
}
