using System;
using System.Collections.Generic;
using System.IO;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.Business
{
    /// <summary>
    /// 业务处理：把服务器的指令转成数据线程的消息，并把事件转给界面
    /// </summary>
    public class ClientBusin : BaseBusin
    {
        public delegate void OnStartCallback();
        public delegate void OnStartErrorCallback();
        public delegate void OnStopCallback();
        public delegate void OnUserChangeCallback();
        public delegate void OnRemoteNotifyCallback();
        public delegate void OnRemoteChatCallback(int nUserID);
        public delegate void OnRemoteOnlineChatCallback(int nUserID, ChatInfo ci);

        public event OnStartCallback OnStartEvent;
        public event OnStartErrorCallback OnStartErrorEvent;
        public event OnStopCallback OnStopEvent;
        public event OnUserChangeCallback OnUserChangeEvent;
        public event OnRemoteNotifyCallback OnRemoteNotifyEvent;
        public event OnRemoteChatCallback OnRemoteChatEvent;
        public event OnRemoteOnlineChatCallback OnRemoteOnlineChatEvent;
        public event OnConnectedCallback OnConnectedEvent;
        public event OnDisconnectedCallback OnDisconnectedEvent;
        public event OnRecvFileCallback OnRecvFileEvent;
        public event OnSendFileCallback OnSendFileEvent;
        public event OnSafeFileWorkCallback OnFileWorkEvent;
        public event OnSafeFileWorkFailedCallback OnFileWorkFailedEvent;

        // 上传指令与其确认的数据类型
        private static readonly Dictionary<BusinCommand, CollectDataType> confirms = new Dictionary<BusinCommand, CollectDataType>
        {
            { BusinCommand.cmdInstallInfo, CollectDataType.cdtInstallInfoConfirm },
            { BusinCommand.cmdAlarmInfo, CollectDataType.cdtAlarmInfoConfirm },
            { BusinCommand.cmdLogInfo, CollectDataType.cdtLogInfoConfirm },
            { BusinCommand.cmdReagentConsumeInfo, CollectDataType.cdtReagentConsumeInfoConfirm },
            { BusinCommand.cmdChargeInfo, CollectDataType.cdtChargeInfoConfirm },
            { BusinCommand.cmdBarcodeConsumeInfo, CollectDataType.cdtBarcodeConsumeInfoConfirm },
            { BusinCommand.cmdSampleInfo, CollectDataType.cdtSampleInfoConfirm },
            { BusinCommand.cmdWiFiInfo, CollectDataType.cdtWiFiInfoConfirm },
            { BusinCommand.cmdDeviceVersion, CollectDataType.cdtDeviceVersionConfirm },
            { BusinCommand.cmdDeviceLifeSpan, CollectDataType.cdtDeviceLifeSpanConfirm },
            { BusinCommand.cmdEasyAlarmInfo, CollectDataType.cdtEasyAlarmInfoConfirm },
            { BusinCommand.cmdTestInfo, CollectDataType.cdtTestInfoConfirm },
            { BusinCommand.cmdChemUploadReagentMask, CollectDataType.cdtChemReagentMaskInfoConfirm },
            { BusinCommand.cmdUploadRunOptions, CollectDataType.cdtUploadRunOptionsConfirm },
        };

        // 服务器下发的数据及其数据类型
        private static readonly Dictionary<BusinCommand, CollectDataType> commands = new Dictionary<BusinCommand, CollectDataType>
        {
            { BusinCommand.cmdNotify, CollectDataType.cdtNotifyInfo },
            { BusinCommand.cmdDownloadNotify, CollectDataType.cdtDownloadNotifyInfo },
            { BusinCommand.cmdChat, CollectDataType.cdtOnlineChat },
            { BusinCommand.cmdChatFile, CollectDataType.cdtOnlineChat },
            { BusinCommand.cmdMonitorDownloadChat, CollectDataType.cdtChatInfo },
            { BusinCommand.cmdDownloadChat, CollectDataType.cdtDownloadChatInfo },
            { BusinCommand.cmdSetRunOptions, CollectDataType.cdtSetRunOptions },
            { BusinCommand.cmdChemSetReagentMask, CollectDataType.cdtChemSetReagentMaskInfo },
            { BusinCommand.cmdStartupParams, CollectDataType.cdtStartupParams },
            { BusinCommand.cmdNotifyUpgrade, CollectDataType.cdtCheckUpgrade },
            { BusinCommand.cmdCheckUpgrade, CollectDataType.cdtCheckUpgradeConfirm },
        };

        private ClientManager manager;

        internal ClientManager Manager
        {
            set { manager = value; }
        }

        // 启动无线数传模块
        public bool Initialize()
        {
            manager.WiFi.Start(manager.Config.Data.strWiFiPort);
            return true;
        }

        public void Shutdown()
        {
            manager.WiFi.Stop();
        }

        public void OnStart()
        {
            if (OnStartEvent != null)
                OnStartEvent();
        }

        public void OnStartError()
        {
            if (OnStartErrorEvent != null)
                OnStartErrorEvent();
        }

        public void OnStop()
        {
            if (OnStopEvent != null)
                OnStopEvent();
        }

        // 上线后获取新的通知和聊天
        public void OnConnected(int nIndex)
        {
            manager.Access.PutMsg(CollectDataType.cdtNotifyInfo, null);
            manager.Access.PutMsg(CollectDataType.cdtChatInfo, null);
            if (OnConnectedEvent != null)
                OnConnectedEvent(nIndex);
        }

        public void OnDisconnected(int nIndex)
        {
            if (OnDisconnectedEvent != null)
                OnDisconnectedEvent(nIndex);
        }

        public void OnRecvData(int nIndex, int nMsg, byte[] data, int nDataLen, int nUserID)
        {
            CollectDataType dataType;
            if (nMsg == (int)BusinCommand.cmdGetLocalSysInfo)
            {
                byte[] info = CommonFunc.StructToBytes(LocalSysInfo.GetSysInfo());
                manager.Communicate.SendData((int)BusinCommand.cmdLocalSysInfo, info, info.Length);
            }
            else if (commands.TryGetValue((BusinCommand)nMsg, out dataType))
            {
                manager.Access.PutMsg(dataType, nDataLen > 0 ? data : null, nDataLen, nUserID);
            }
            else if (confirms.TryGetValue((BusinCommand)nMsg, out dataType) && nDataLen >= 4)
            {
                manager.Access.PutMsg(dataType, BitConverter.ToInt32(data, 0));
            }
            else
            {
                DoTraceLog(string.Format("ClientBusin.OnRecvData: unknown command {0}.", nMsg));
            }
        }

        // 升级包下载完成后执行升级，其它文件交给界面
        public void OnRecvFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            if (nMsg == (int)BusinCommand.cmdCheckUpgrade)
                manager.Access.PutMsg(CollectDataType.cdtExecUpgrade, strFileName);
            else if (OnRecvFileEvent != null)
                OnRecvFileEvent(nIndex, nMsg, strFileName, nUserID);
        }

        // 文件上传完成：把文件的地址发给用户并保存
        public void OnSendFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            ChatInfo ci = NewChat(1, manager.Config.Data.Options.strFtpUploadUrl + Path.GetFileName(strFileName), nUserID);
            byte[] data = CommonFunc.StructToBytes(ci);
            manager.Communicate.SendData((int)BusinCommand.cmdChatFile, data, data.Length);
            manager.Access.PutMsg(CollectDataType.cdtSendChatFile, strFileName, 0, nUserID);
            if (OnSendFileEvent != null)
                OnSendFileEvent(nIndex, nMsg, strFileName, nUserID);
        }

        public void OnFileWork(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
        {
            if (OnFileWorkEvent != null)
                OnFileWorkEvent(nIndex, nMsg, fwd, nUserID);
        }

        public void OnFileWorkFailed(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
        {
            if (OnFileWorkFailedEvent != null)
                OnFileWorkFailedEvent(nIndex, nMsg, fwd, nUserID);
        }

        public void OnUserList(int nIndex, int nUserCount, MonitorUserInfo[] users)
        {
            manager.Access.PutMsg(CollectDataType.cdtMonitorUserInfo, users);
        }

        public void OnGetWiFiData(RMWiFi.WiFiDeviceInfo info)
        {
            DeviceWiFiInfo data = new DeviceWiFiInfo();
            data.wifi = info;
            manager.Access.PutMsg(CollectDataType.cdtWiFiInfo, data);
        }

        public void OnRemoteOnlineChat(int nUserID, ChatInfo ci)
        {
            if (OnRemoteOnlineChatEvent != null)
                OnRemoteOnlineChatEvent(nUserID, ci);
        }

        public void OnRemoteChat(int nUserID)
        {
            if (OnRemoteChatEvent != null)
                OnRemoteChatEvent(nUserID);
        }

        public void OnUserChange()
        {
            if (OnUserChangeEvent != null)
                OnUserChangeEvent();
        }

        public void OnRemoteNotify()
        {
            if (OnRemoteNotifyEvent != null)
                OnRemoteNotifyEvent();
        }

        private ChatInfo NewChat(int nDataType, string strMsg, int nUserID)
        {
            ChatInfo ci = new ChatInfo();
            ci.nDirect = (int)MessageDirect.msgdtToMonitor;
            ci.nDataType = nDataType;
            ci.nUserID = nUserID;
            ci.strMsg = strMsg;
            ci.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);
            return ci;
        }

        public bool SendChat(string strMsg, int nUserID)
        {
            byte[] data = CommonFunc.StructToBytes(NewChat(0, strMsg, nUserID));
            if (manager.Communicate.SendData((int)BusinCommand.cmdChat, data, data.Length) != 0)
                return false;
            manager.Access.PutMsg(CollectDataType.cdtSendChat, strMsg, 0, nUserID);
            return true;
        }

        public bool SendChatFile(string strFileName, int nUserID)
        {
            return manager.Communicate.SendFile((int)BusinCommand.cmdChatFile, strFileName, nUserID) != 0;
        }

        public void GetUserList()
        {
            manager.Access.PutMsg(CollectDataType.cdtGetUserList, null);
        }
    }
}
