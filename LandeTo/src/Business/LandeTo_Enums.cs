/*
 * Defines the shared codes, packed wire structs and callback signatures used by the communication
 * client. BusinCommand values are cast to int and passed as command codes to Communicate.SendData
 * and DirectDownloadFile, so a member's position fixes its code. The structs use sequential layout
 * with Pack = 1 and fixed-length strings. The callbacks come in two forms: raw delegates that
 * receive IntPtr data, and "Safe" delegates that receive managed arrays or structs.
 */
using System;
using System.Runtime.InteropServices;

namespace LandeTo.Business
{
    /// <summary>
    /// Implicit values run from brrSuccess = 0 to brrException = 5.
    /// </summary>
    public enum BarcodeReturnResult
    {
        brrSuccess,             ///</ 成功 
        brrNotExists,           ///</ 此物不存在 
        brrAlreadyExists,       ///</ 此物已存在 
        brrAlreadyRevoke,       ///</ 此物已註銷 
        brrVolumeShortage,      ///</ 體積低於臨界值 
        brrException,           ///</ 其它異?          
    }

    /// <summary>
    /// Codes 4 to 14 are unused because cmdDebugSpacer is pinned at 15, and every later member
    /// counts up from there, so cmdSampleInfo is 30, cmdWiFiInfo 31 and cmdCheckUpgrade 42.
    /// Inserting a member shifts all codes after it.
    /// </summary>
    enum BusinCommand
    {
        /// <summary>
        /// The three debug commands that follow take the values 1, 2 and 3.
        /// </summary>
        cmdNone = 0
        , cmdDebugData
        , cmdDebugUpload
        , cmdDebugDownload

        , cmdDebugSpacer = 15
        , cmdChat
        , cmdChatFile
        , cmdDownloadChat
        , cmdMonitorDownloadChat
        , cmdNotify
        , cmdDownloadNotify
        , cmdInstallInfo        // 灌注標準品信息
        , cmdAlarmInfo           // 報警信息 */
        , cmdLogInfo             // 日志信息 */
        , cmdReagentConsumeInfo  // 試劑消耗信息 */
        , cmdGetLocalSysInfo   	 // 獲取本地系統信息 */
        , cmdLocalSysInfo		 // 本地系統信息 */
        , cmdChargeInfo			 // 試劑充裝信息 */
        , cmdBarcodeConsumeInfo  // 條碼消耗信息 */
        , cmdSampleInfo 		 // 標本信息 */
        , cmdWiFiInfo			 // 上傳無線數傳信息 */
        , cmdDeviceVersion     // 上傳設備版本信息
        , cmdDeviceLifeSpan    // 上傳設備使用壽命信息
        , cmdEasyAlarmInfo       // 上傳廬山（免疫設備產品）的報警信息
        , cmdTestInfo            // 上傳化學試劑和試劑消耗信息
        , cmdChemUploadReagentMask  // 告訴化學（尿圖）設備該哪些試劑是禁用的
        , cmdSetRunOptions          // 設置運行參數
        , cmdChemSetReagentMask     // 設置禁用試劑
        , cmdStartupParams          // 在每次設備切換在線都會上傳必要的啟動參數
        , cmdUploadRunOptions       // 上傳運行參數
        , cmdNotifyUpgrade          // 通知上位機有新的升級包
        , cmdCheckUpgrade           // 查詢上位機是否存在升級包
    }

    /// <summary>
    /// Implicit values run from 0 to 3; errLoginReisteration is 3.
    /// </summary>
    public enum ClientErrorCode
    {
        errClientError,         // 客戶端錯誤。 
        errServerError,         // 服務端錯誤。 
        errDebugChecksumFailed, // 診斷數據驗證失敗。 
        errLoginReisteration,   // 用戶重複登錄。 
    }

    /// <summary>
    /// The layout is a 17-character string, an int port, three 256-character strings and three
    /// ints, with no padding between them because of Pack = 1.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ClientOptions
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string strRemoteAddress;                 // 遠端 IP 地址   
        // 端口號。 
        public int nRemotePort;                         

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strFtpUploadUrl;				// FTP Upload URL   
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strFtpDownloadUrl;			    // FTP Download URL   
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strDownloadPath;				// Download path 

        /**
            * 工作線程數。
            *
            * 必須指出的是數據線程數是由設備工作線程數的二倍構成的。 
            * 因為工作線程分接入和響應兩個工作線程池，那麼他要求剛好是兩倍的數據線程數。 
            * 針對每個線程，他可以同時處理 64 個客戶的數據量訪問。 
            */
        public int nWorkerThreadCount;

        /**
            * FTP工作線程數。 
            *  
            * 設備每個 FTP 客戶端需要占用 2 個線程。
            */
        public int nFtpWorkerThreadCount;

        /** 
         * 數據通訊保持間隔。 
         *  
         * 在此間隔時間內沒有檢測到任何數據訪問，那麼客戶端會打包一個數據包來保持與設備的通訊。
         */
        public int nKeepAliveInterval;
    }

    /// <summary>
    /// States in order 0 to 2, from disconnected through connecting to connected.
    /// </summary>
    public enum ClientState
    {
        cstDisconnected,        ///< 客戶端未連接 
        cstConnecting,          ///< 客戶端正在連接 
        cstConnected            ///< 客戶端已經連接 
    }
    /// <summary>
    /// nDataType carries a CollectDataType as an int. The layout of the memory at pData depends on
    /// that type, and the receiver must marshal it.
    /// </summary>
    public delegate void CollectNotifyCallback(IntPtr pSender,
        int nDataType,          // 數據類型：CollectDataType 
        IntPtr pData            // 數據指針 
        );

    /// <summary>
    /// Holds two pairs of fields, each a running long count followed by a DateTime: one pair for
    /// probation time and one for offline time.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceRunData
    {
        /** 當前試用運行秒數。 */
        public long nCurProbationMilliSeconds;
        /** 最後試用運行時間。 */
        public DateTime lastProbationDate;
        /** 當前離線秒數。 */
        public long nCurOfflineMilliSeconds;
        /** 最後離線時間。 */
        public DateTime lastOfflineDate;
    }

    /// <summary>
    /// WorkType and WorkStatus are single bytes holding FileWorkType and FileWorkStatus values, and
    /// both enums fit within a byte.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileWorkData
    {
        public byte WorkType;           // FileWorkType 
        public byte WorkStatus;         // FileWorkStatus 
        public int nSerial;             // 工作序號 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strPath;          // 工作文件 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strUrl;           // 工作 Url */
        public long nWorkCountMax;
        public long nWorkCount;
    }

    /// <summary>
    /// Values 0 to 5 in the order listed; these are stored in FileWorkData.WorkStatus.
    /// </summary>
    public enum FileWorkStatus
    {
        fwsIdle,            ///< 空閒 
        fwsWorkBegin,       ///< 工作開始 
        fwsWorking,         ///< 工作 
        fwsWorkEnd,         ///< 工作結束 
        fwsWorkAbort,       ///< 工作被中斷 
        fwsWorkFailed       ///< 工作失敗 
    }

    /// <summary>
    /// Upload is 0 and download is 1, stored in FileWorkData.WorkType.
    /// </summary>
    public enum FileWorkType
    {
        fwtUpload,          ///< 上傳 
        fwtDownload,        ///< 下載 
    }

    public enum MessageDataType
    {
        msgdtData,          //<! 數據類型 
        msgdtFile           //<! 文件類型 
    }

    /// <summary>
    /// Implicit values 0 to 2 select where a message is routed.
    /// </summary>
    public enum MessageDirect
    {
        msgdtToBusin,           //<! 發向業務線 
        msgdtToClient,          //<! 發向通訊接口 
        msgdtToMonitor,         //<! 發向客戶端移動監控終端 
    }

    /// <summary>
    /// Connect and disconnect notifications carry only the client index.
    /// </summary>
    public delegate void OnConnectedCallback(
        int nIndex				                            ///< 當前客戶端 ID*/
        );

    public delegate void OnDisconnectedCallback(
        int nIndex				                            ///< 當前客戶端 ID*/
        );
    /// <summary>
    /// nErrorCode takes ClientErrorCode values; besides the three listed in the parameter comment,
    /// the enum also defines 3 for a repeated login.
    /// </summary>
    public delegate void OnErrorCallback(
        int nIndex,				                            ///< 當前客戶端 ID*/
        int nErrorCode				                          ///< 異常代碼 clientError = 0, serverError = 1, debugChecksumFailed = 2 */
        );

    /// <summary>
    /// pWorkData is a raw pointer; OnSafeFileWorkCallback takes a FileWorkData in the same
    /// position.
    /// </summary>
    public delegate void OnFileWorkCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        IntPtr pWorkData,                               ///< 工作信息指針 */
        int nUserID                                     ///<用戶ID */
        );
    /// <summary>
    /// The failure form has the same signature as the work callback, so one handler shape fits
    /// both.
    /// </summary>
    public delegate void OnFileWorkFailedCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        IntPtr pWorkData,                               ///< 工作信息指針 */
        int nUserID                                     ///< 用戶ID */
        );

    /// <summary>
    /// A raw buffer and its length; OnSafeRecvDataCallback receives the same data as a byte[].
    /// </summary>
    public delegate void OnRecvDataCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        IntPtr pData,					                          ///< 數據指針 */
        int nDataLen,                                   ///< 數據長度 */
        int nUserID                                     ///< 用戶ID */
        );
    /// <summary>
    /// The file name arrives as a managed String in both the receive and the send callbacks.
    /// </summary>
    public delegate void OnRecvFileCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        String strFileName,					                    ///< 文件名 */
        int nUserID                                     ///< 用戶ID */
        );
    /// <summary>
    /// Receives FileWorkData by value, so the fixed-size strings already arrive as managed strings.
    /// </summary>
    public delegate void OnSafeFileWorkCallback(
        int nIndex,				                            ///< 當前客戶端 ID*/
        int nMsg,					                            ///< 數據指令 */
        FileWorkData fwd,					                      ///< 工作序列指針指針 */
        int nUserID				                            ///< 用戶ID*/
        );
    public delegate void OnSafeFileWorkFailedCallback(
        int nIndex,				                            ///< 當前客戶端 ID*/
        int nMsg,					                            ///< 數據指令 */
        FileWorkData fwd,					                      ///< 工作序列指針指針 */
        int nUserID				                            ///< 用戶ID*/
        );

    /// <summary>
    /// nDataLen is passed alongside the managed array.
    /// </summary>
    public delegate void OnSafeRecvDataCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        byte[] data,					                            ///< 數據對象 */
        int nDataLen,                                   ///< 數據長度 */
        int nUserID                                     ///< 用戶ID */
        );
    /// <summary>
    /// This is the managed form of OnUserListCallback, with the users already converted into a
    /// MonitorUserInfo array.
    /// </summary>
    public delegate void OnSafeUserListCallback(
        int nIndex,				                            ///< 當前客戶端 ID*/
        int nUserCount,			                          ///< 用戶數 */
        MonitorUserInfo [] users                        ///< 用戶列表 */
        );

    public delegate void OnSendFileCallback(
        int nIndex,                                     ///< 當前客戶端 ID */
        int nMsg,					                            ///< 數據指令 */
        String strFileName,					                    ///< 文件名 */
        int nUserID                                     ///< 用戶ID */
        );
    /// <summary>
    /// A timeout notification carries only the client index.
    /// </summary>
    public delegate void OnTimeoutCallback(
        int nIndex				                            ///< 當前客戶端 ID*/
        );
    /// <summary>
    /// pUser points to nUserCount user entries that the receiver must marshal itself.
    /// </summary>
    public delegate void OnUserListCallback(
        int nIndex,				                            ///< 當前客戶端 ID*/
        int nUserCount,			                          ///< 用戶數 */
        IntPtr pUser			                              ///< 用戶列表 */
        );
}
