/*
 * Declares the message-type codes and the fixed-layout records that the collectors exchange with
 * the communication layer. Each struct uses sequential layout with Pack = 1, so fields follow one
 * another with no padding. Each ByValTStr string is marshalled as an inline buffer of SizeConst
 * characters. CollectDataType values serve two roles: they are the keys that collectors pass to
 * CollectFactory.Add in Initialize, and they are the DataType that each ProcessMsg switches on.
 * Most data kinds come as a pair, the plain value followed by its Confirm value. The enum values
 * are implicit, so every value depends on its position.
 */
using System;
using System.Runtime.InteropServices;

namespace LandeTo.Business.Collect
{
    /// <summary>
    /// One chat message record; because Pack = 1, the 8-byte nSerial is followed directly by three
    /// ints, and the byte layout has to match the sender field for field.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ChatInfo
    {
        public long nSerial;			/* 流水號  */
        public int nDirect;				/* 信息傳送方向 */
        public int nDataType;			/* 信息类型，0-文本，1-语音， 2-图片，3-视频。 */
        public int nUserID;				/* 用户ID   */

        /// <summary>
        /// The string is held in a fixed inline buffer of 512 characters, the last of which is used
        /// for the terminator, so longer text is cut off when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string strMsg;			/* 信息  */
        /// <summary>
        /// The Collect files that read nSaveTime back fill it from CommonFunc.DateTimeToTime_t, so
        /// it carries a time_t-style count rather than a DateTime.
        /// </summary>
        public long nSaveTime;			/* 保存时间   */
    }
    /// <summary>
    /// Numbering starts at cdtNone = 0 and rises by one per member. Collectors pass DataType to
    /// CollectFlowManager.Insert as an int, so inserting or reordering a member shifts every later
    /// stored value.
    /// </summary>
    public enum CollectDataType
    {
        cdtNone,
        cdtNotifyInfo,
        cdtDownloadNotifyInfo,
        cdtOnlineChat,
        cdtChatInfo,				// 聊天信息 */
        cdtDownloadChatInfo,			// 下载聊天信息 */
        cdtInstallInfo,				// 灌注标准品信息 */
        cdtInstallInfoConfirm,			// 灌注标准品信息确认 */
        cdtAlarmInfo,				// 报警信息 */
        /// <summary>
        /// The data/Confirm pairing shown here is the one that collectors register together in
        /// Initialize, for example cdtSampleInfo with cdtSampleInfoConfirm.
        /// </summary>
        cdtAlarmInfoConfirm,
        cdtLogInfo,				// 日志信息 */
        cdtLogInfoConfirm,
        cdtReagentConsumeInfo,			// 试剂消耗信息 */
        cdtReagentConsumeInfoConfirm,
        cdtBarcodeConsumeInfo,			// 二维码消耗信息 */
        cdtBarcodeConsumeInfoConfirm,
        cdtChargeInfo,				// 试剂装入信息 */
        cdtChargeInfoConfirm,
        cdtSampleInfo,				// 标本信息 */
        cdtSampleInfoConfirm,
        cdtMonitorUserInfo,			// 监控终端用户列表。 */
        cdtGetUserList,				// 获取用户列表。<gdtMonitorUserInfo> */
        cdtSendChat,				// 发送文本、语音或图片聊天消息。 */
        cdtSendChatFile,			// 发送聊天文件。 */
        cdtWiFiInfo,					// WiFi信息 */
        cdtWiFiInfoConfirm,
        cdtDeviceVersion,		// 设备版本信息
        cdtDeviceVersionConfirm,
        cdtDeviceLifeSpan,	// 设备寿命信息
        cdtDeviceLifeSpanConfirm,
        /// <summary>
        /// The payload for this kind matches DeviceEasyAlarmInfo below.
        /// </summary>
        cdtEasyAlarmInfo,      // 廬山（免疫測試系統）的報警信息
        cdtEasyAlarmInfoConfirm,
        cdtTestInfo,             // 化學試劑信息和試劑消耗信息
        cdtTestInfoConfirm,
        /// <summary>
        /// Unlike its neighbours, this value has no Confirm partner; cdtSetRunOptions and
        /// cdtStartupParams are also unpaired.
        /// </summary>
        cdtChemSetReagentMaskInfo,   // 設置了化學試劑（尿圖分析儀）禁用試劑的消息
        cdtChemReagentMaskInfo, // 告訴上位機哪些試劑是禁用的
        cdtChemReagentMaskInfoConfirm,
        cdtSetRunOptions,       // 設置了設備的運行參數
        cdtStartupParams,       // 設備上線時告訴上位機必要的啟動參數
        cdtUploadRunOptions,    // 告訴上位機用戶設置好的運行參數
        cdtUploadRunOptionsConfirm,
        /// <summary>
        /// CollectUpgradeInfo registers this value, its Confirm and cdtExecUpgrade as a group of
        /// three, and in that group the Confirm message carries the upgrade description bytes.
        /// </summary>
        cdtCheckUpgrade,            // 檢查升級包
        cdtCheckUpgradeConfirm,
        cdtExecUpgrade,            // 執行升級
    }
    /// <summary>
    /// Implicit values are 0 and 1. Each comment names the message whose content layout the
    /// notification reuses.
    /// </summary>
    public enum CollectNotifyType
    {
        cntChemReagentMask,    // 有新的化學試劑禁用掩碼，參考 cdtChemReagentMaskInfoConfirm 的消息內容結構
        cntRunOptions,         // 有了新的運行參數，參考 cdtUploadRunOptions 的消息內容結構
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceAlarmInfo
    {
        /// <summary>
        /// In the collectors that upload these records, nParam is overwritten with the flow ID
        /// passed to DoUpload just before the record is handed on.
        /// </summary>
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string strContent;
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceBarcodeInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strBarcode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string strBottleSize;
        public float fTotalVolume;
        public float fConsumeVolume;
        /// <summary>
        /// This is a single byte, and with Pack = 1 the following long starts immediately after it
        /// with no alignment gap.
        /// </summary>
        public byte nDataType;		// 数据类型
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceChargeInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strReagentType;
        public float fChargeVolume;
        /// <summary>
        /// Because of the one-byte nDataType, strBarcode begins at an odd offset; a sender must use
        /// the same packing.
        /// </summary>
        public byte nDataType;		// 数据类型
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string strBarcode;
        public long nSaveTime;
    }

    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceEasyAlarmInfo
    {
        public int nParam;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string strCode;
        /// <summary>
        /// A plain int sits between the fixed code string and the save time, and no string body is
        /// carried for the alarm.
        /// </summary>
        public int nAlarmParams;
        public long nSaveTime;
    }
}
