using System;
using System.IO;
using System.Xml.Serialization;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.Business.Device
{
    /// <summary>
    /// 模块目录下 RMReg.xml 中保存的登记和授权状态
    /// </summary>
    public class RegData
    {
        public DeviceInstallInfo InstallInfo;
        public bool IsRegistered;
        public DeviceChemReagentMaskInfo ChemReagentMask;
        public DeviceRunOptions RunOptions = DeviceRunOptions.Default;
        public DeviceRunData RunData;
        public string DBAccessKey;
    }

    /// <summary>
    /// 仪器登记、运行参数和授权规则
    /// </summary>
    internal class RegManager : BaseBusin
    {
        private const long msPerDay = 24L * 60 * 60 * 1000;
        private static XmlSerializer serializer = new XmlSerializer(typeof(RegData));
        private RegData data = new RegData();
        private object regLock = new object();
        private ClientManager manager;

        internal ClientManager Manager
        {
            set { manager = value; }
        }

        private string FileName
        {
            get { return Path.Combine(CommonFunc.GetModulePath(), "RMReg.xml"); }
        }

        private void Save()
        {
            using (FileStream stream = File.Create(FileName))
            {
                serializer.Serialize(stream, data);
            }
        }

        // 创建时就载入，托盘图标在启动前即可显示登记状态
        public RegManager()
        {
            Initialize();
        }

        // 载入保存的状态，产品信息保留分析仪软件设置的
        public bool Initialize()
        {
            lock (regLock)
            {
                try
                {
                    ProductInfo product = ProductInfo;
                    if (File.Exists(FileName))
                    {
                        using (FileStream stream = File.OpenRead(FileName))
                        {
                            data = (RegData)serializer.Deserialize(stream);
                        }
                    }
                    data.InstallInfo.prtInfo = product;
                    return true;
                }
                catch (Exception e)
                {
                    DoTraceLog(string.Format("RegManager.Initialize failed: {0}", e.Message));
                    return false;
                }
            }
        }

        public ProductInfo ProductInfo
        {
            get { return data.InstallInfo.prtInfo; }
            set { data.InstallInfo.prtInfo = value; }
        }

        public DeviceInstallInfo InstallInfo
        {
            get { return data.InstallInfo; }
        }

        public bool IsRegistered
        {
            get { return data.IsRegistered; }
        }

        public string DBAccessKey
        {
            get { return data.DBAccessKey; }
        }

        public DeviceRunData RunData
        {
            get { return data.RunData; }
        }

        // 新的试剂封闭信息保存并通知分析仪软件
        public DeviceChemReagentMaskInfo ChemReagentMask
        {
            get { return data.ChemReagentMask; }
            set
            {
                lock (regLock)
                {
                    if (value.Equals(data.ChemReagentMask))
                        return;
                    data.ChemReagentMask = value;
                    Save();
                }
                manager.OnCollectNotify(CollectNotifyType.cntChemReagentMask, value);
            }
        }

        // 新的运行参数保存、通知分析仪软件并上传
        public DeviceRunOptions RunOptions
        {
            get { return data.RunOptions; }
            set
            {
                lock (regLock)
                {
                    if (value.Equals(data.RunOptions))
                        return;
                    data.RunOptions = value;
                    Save();
                }
                manager.OnCollectNotify(CollectNotifyType.cntRunOptions, value);
                manager.Access.PutMsg(CollectDataType.cdtUploadRunOptions, value);
            }
        }

        // 试用期间累计试用时间，未连接期间累计离线时间
        public void CheckAndUpdateRunData(int nElapsed)
        {
            lock (regLock)
            {
                if ((DeviceRunType)data.RunOptions.nAuthorised == DeviceRunType.drtProbation)
                {
                    data.RunData.nCurProbationMilliSeconds += nElapsed;
                    data.RunData.lastProbationDate = DateTime.Now;
                }
                if (manager.Connected)
                {
                    data.RunData.nCurOfflineMilliSeconds = 0;
                }
                else
                {
                    data.RunData.nCurOfflineMilliSeconds += nElapsed;
                    data.RunData.lastOfflineDate = DateTime.Now;
                }
                Save();
            }
        }

        private static bool IsExpired(int nMaxDays, long nCurMilliSeconds)
        {
            return -1 != nMaxDays && nCurMilliSeconds >= nMaxDays * msPerDay;
        }

        // 禁止使用、试用到期或脱机超期时不允许运行
        private bool IsEnabled()
        {
            DeviceRunOptions options = data.RunOptions;
            DeviceRunData runData = data.RunData;
            switch ((DeviceRunType)options.nAuthorised)
            {
                case DeviceRunType.drtAuthorised:
                    break;
                case DeviceRunType.drtProbation:
                    if (IsExpired(options.nMaxProbationDays, runData.nCurProbationMilliSeconds))
                        return false;
                    break;
                default:
                    return false;
            }
            return manager.Connected || !IsExpired(options.nMaxOfflineDays, runData.nCurOfflineMilliSeconds);
        }

        public bool IsRunEnabled()
        {
            return IsEnabled();
        }

        public bool IsTestEnabled()
        {
            return IsEnabled();
        }

        // 登记：保存安装信息并上传
        public bool ExecInstall(DeviceInstallInfo info)
        {
            try
            {
                lock (regLock)
                {
                    info.prtInfo = ProductInfo;
                    if (info.nSaveTime == 0)
                        info.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);
                    data.InstallInfo = info;
                    data.IsRegistered = true;
                    Save();
                }
                manager.Access.PutMsg(CollectDataType.cdtInstallInfo, info);
                DoTraceLog(string.Format("Device registered: {0}", info.strCompanyName));
                return true;
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("RegManager.ExecInstall failed: {0}", e.Message));
                return false;
            }
        }
    }
}
