/*
 * Owns the client's components, wires their events in the constructor and runs their lifecycle.
 * Initialize validates the product information, opens the database and hands itself to the bar,
 * sample and test managers. It then applies the configured intervals, initializes communication
 * and business logic, and only after that starts a background worker thread. That thread
 * initializes the access layer and the managers in a fixed order, then loops, running upload,
 * collection, run-data checks and saves each on its own interval until isActive turns false.
 * Shutdown clears isActive and joins the thread before closing the remaining components, and all
 * trace output goes to one log file per day.
 */
using System;
using System.Threading;
using System.IO;
using LandeTo.Business.Collect;
using LandeTo.Business.Device;
using RMCommon;

namespace LandeTo.Business
{
    /// <summary>
    /// 代理管理器
    /// </summary>
    public class ClientManager
    {
        private ClientCommunicate communicate = new ClientCommunicate();
        private ClientBusin busin = new ClientBusin();
        private ClientAccess access = new ClientAccess();
        private BarManager barManager = new BarManager();
        private SampleManager sampleManager = new SampleManager();
        private TestManager testManager = new TestManager();
        private RegManager reg = new RegManager();
        private ClientConfig config = new ClientConfig();
        private DeviceInfo device = new DeviceInfo();
        private RMWiFi.WiFiHelper wifiHelper = new RMWiFi.WiFiHelper();

        private LogHelper logHelper = new LogHelper();
        /// <summary>
        /// Serializes log writes, since trace messages come from the worker thread as well as from
        /// the threads that call into this class.
        /// </summary>
        private object logLock = new object();

        private Thread accessThread;
        /// <summary>
        /// Set by Initialize and cleared by Shutdown. The worker loop polls it, so clearing it is
        /// what ends the thread.
        /// </summary>
        private bool isActive;
        private int uploadInterval;     // 上传时间间隔
        private int collectInterval;    // 采集时间间隔
        private string logPath;
        private string modulePath;

        /// <summary>
        /// Stores a callback with an opaque parameter that is handed back unchanged on every
        /// notification.
        /// </summary>
        private CollectNotifyCallback collectNotifyCallback = null;
        private IntPtr collectNotifyParam = IntPtr.Zero;
        /// <summary>
        /// Converts data through StructConverter and passes the resulting pointer along with the
        /// notify type as Int32. Does nothing while no callback is registered.
        /// </summary>
        public void OnCollectNotify(CollectNotifyType notifyType, object data)
        {
            if (collectNotifyCallback != null)
            {
                StructConverter converter = new StructConverter(data);
                collectNotifyCallback(collectNotifyParam, (Int32)(notifyType), converter.GetPtr());
            }
        }
        public void SetCollectNotifyCallback(CollectNotifyCallback lpCall, IntPtr pParam)
        { 
            collectNotifyCallback = lpCall;
            collectNotifyParam = pParam;
        }

        /// <summary>
        /// Creates the log folder beside the module, routes every component's trace log into this
        /// class, and binds the communication events to the busin handlers.
        /// </summary>
        public ClientManager()
        {
            modulePath = CommonFunc.GetModulePath();
            logPath = modulePath + @"\RMLog\";
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            // 配置代理的委托
            communicate.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            communicate.OnConnectedEvent += new OnConnectedCallback(Busin.OnConnected);
            communicate.OnDisconnectedEvent += new OnDisconnectedCallback(Busin.OnDisconnected);
            communicate.OnRecvDataEvent += new OnSafeRecvDataCallback(Busin.OnRecvData);
            communicate.OnRecvFileEvent += new OnRecvFileCallback(Busin.OnRecvFile);
            communicate.OnSendFileEvent += new OnSendFileCallback(Busin.OnSendFile);
            communicate.OnFileWorkEvent += new OnSafeFileWorkCallback(Busin.OnFileWork);
            communicate.OnFileWorkFailedEvent += new OnSafeFileWorkFailedCallback(Busin.OnFileWorkFailed);
            communicate.OnUserListEvent += new OnSafeUserListCallback(Busin.OnUserList);

            busin.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            access.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            reg.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            wifiHelper.OnTraceLogEvent += new RMCommon.SerialPortHelper.OnTraceLog(OnTraceLog);
            wifiHelper.OnGetWiFiDeviceInfoEvent += new RMWiFi.OnGetWiFiDeviceInfo(Busin.OnGetWiFiData);

            // The config file and the device list file are both read from the module folder.
            config.FileName = modulePath + @"\LandeTo.config";
            config.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            device.FileName = modulePath + @"\RMDevices.xml";
            device.OnTraceLogEvent += new BaseBusin.OnTraceLog(OnTraceLog);
            reg.Manager = this;
            busin.Manager = this;

            // Default intervals in milliseconds: 10 s for upload and 24 h for collection
            // (24*60*60*1000 = 86,400,000). Initialize replaces both with values from the config
            // file.
            uploadInterval = 10000;
            collectInterval = 24 * 60 * 60 * 1000;
        }

        public ClientCommunicate Communicate { get { return communicate; } }
        public ClientBusin Busin { get { return busin; } }
        public RMWiFi.WiFiHelper WiFi { get { return wifiHelper; } }
        public ProductInfo ProductInfo 
        {
            get { return reg.ProductInfo; }
            set { reg.ProductInfo = value; }
        }
        
        public bool Connected { get { return communicate.Connected; } }
        public bool IsActive { get { return isActive; } }
        internal RegManager Reg { get { return reg; } }
        public string ModulePath { get { return modulePath; } }
        internal ClientConfig Config { get { return config; } }
        internal DeviceInfo Device { get { return device; } }
        internal ClientAccess Access { get { return access; } }
        internal BarManager BarManager { get { return barManager; } }
        internal SampleManager SampleManager { get { return sampleManager; } }
        internal TestManager TestManager { get { return testManager; } }

        /// <summary>
        /// Worker thread body. StartAccessThread passes this as param.
        /// </summary>
        private void AccessThreadCallback(object param)
        {
            ClientManager manager = (ClientManager)param;
            if (manager == null)
            {
                OnTraceLog("AccessThreadCallback manager == null.");
                return;
            }

            OnTraceLog("AccessThreadCallback Start......");

            // Each tick marks the last run of one job, and a job runs once the milliseconds
            // elapsed since its tick exceed its interval.
            int uploadTick = Environment.TickCount;
            int collectTick = Environment.TickCount;
            int sampleTick = Environment.TickCount;
            int tick4 = Environment.TickCount;
			int testTick = Environment.TickCount;

            // Initialization order is fixed: Access first, then the bar, sample and test managers,
            // then Reg. A failure logs and ends the thread before the loop and skips the cleanup
            // at the bottom; isActive is left unchanged.
            if (!manager.Access.Initialize())
            {
                OnTraceLog("ClientManager.Access.Initialize() failed.");
                return;
            }
            if (!manager.BarManager.Initialize())
            {
                OnTraceLog("ClientManager.BarManager.Initialize() failed.");
                return;
            }
            if (!manager.SampleManager.Initialize())
            {
                OnTraceLog("ClientManager.SampleManager.Initialize() failed.");
                return;
            }
            if (!manager.TestManager.Initialize())
            {
                OnTraceLog("ClientManager.TestManager.Initialize() failed.");
                return;
            }
            if (!manager.Reg.Initialize())
            {
                OnTraceLog("ClientManager.Reg.Initialize() failed.");
                return;
            }

            // Each pass calls DoWait and then sleeps 10 ms, so every interval is a lower bound;
            // for example, an upload interval of 10000 runs an upload a little over every 10 s.
            while (manager.IsActive)
            {
                manager.Access.DoWait();

                if (Environment.TickCount - uploadTick > uploadInterval)
                {
                    manager.Access.UploadData(); // 运行一次上传数据
                    uploadTick = Environment.TickCount;
                }
                if (Environment.TickCount - collectTick > collectInterval)
                {
                    manager.Access.CollectData(); // 运行一次采集数据
                    collectTick = Environment.TickCount;
                }
                if (Environment.TickCount - tick4 > 60 * 1000)
                {
                    // Reg receives the actual elapsed time, slightly over 60000 ms, rather than a
                    // fixed minute.
                    manager.Reg.CheckAndUpdateRunData(Environment.TickCount - tick4);
                    tick4 = Environment.TickCount;
                }
                if (Environment.TickCount - sampleTick > 60 * 1000)
                {
                    manager.SampleManager.SaveData();
                    sampleTick = Environment.TickCount;
                }
                if (Environment.TickCount - testTick > 60 * 1000)
                {
                    manager.TestManager.SaveData();
                    testTick = Environment.TickCount;
                }
                Thread.Sleep(10);
            }
            OnTraceLog("AccessThreadCallback Finished.");

            // This cleanup runs only after a normal loop exit, which Shutdown triggers by clearing
            // isActive.
            manager.SampleManager.Shutdown();
            manager.TestManager.Shutdown();
            manager.Access.Close();
            OnTraceLog("AccessThreadCallback manager.Access.Close().");
        }

        /// <summary>
        /// Writes one line under logLock. Any failure is rethrown as a new exception that carries
        /// only the original message, back into whichever component raised the trace.
        /// </summary>
        private void WriteLog(string text)
        {
            try
            {
                lock (logLock)
                {
                    logHelper.WriteLine(GetLogFile(), text);
                }
            }
            catch (Exception e)
            {
                throw (new Exception(string.Format("ClientManager.WriteLog Error: {0}", e.Message)));
            }
        }

        public void OnTraceLog(string log) // 这个是通过代理访问的结果记录的委托
        {
            WriteLog(log);
        }

        /// <summary>
        /// The file name embeds the current local date as yyyy-MM-dd, so logging moves to a new
        /// file each day.
        /// </summary>
        private string GetLogFile()
        {
            return string.Format("{0}RMC_{1:yyyy-MM-dd}.log", logPath, DateTime.Now);
        }

        /// <summary>
        /// Returns false, with no other effect, when the manager is already active.
        /// </summary>
        public bool Initialize()
        {
            if (isActive)
            {
                OnTraceLog("ClientManager already Initialize.");
                return false;
            }
            try
            {
                ProductInfo prtInfo = reg.InstallInfo.prtInfo;
                // Product type, model and device id must all be set; otherwise busin is told of
                // the start error.
                if (prtInfo.nProductType == 0 || prtInfo.nProductModel == 0 || string.IsNullOrEmpty(prtInfo.strDeviceID))
                {
                    OnTraceLog("ClientManager initialize failed: Product information is invalid.");
                    busin.OnStartError();
                    return false;
                }

                access.DatabaseKey = reg.DBAccessKey;
                if (!access.Open())
                {
                    OnTraceLog("ClientManager.access.Open() failed.");
                    busin.OnStartError();
                    return false;
                }

                // The managers get their owner before the worker thread starts, because that
                // thread initializes them.
                barManager.Manager = this;
                sampleManager.Manager = this;
                testManager.Manager = this;

                // The config intervals replace the constructor defaults.
                ConfigData configData = config.Data;
                uploadInterval = configData.nUploadInterval;
                collectInterval = configData.nCollectInterval;

                // 初始化代理，采集数据委托
                if (!communicate.Initialize(configData.Options, prtInfo))
                {
                    OnTraceLog("ClientManager.communicate.Initialize failed.");
                    // On this failure and the next one, the database opened above is closed again.
                    access.Close();
                    busin.OnStartError();
                    return false;
                }
                if (!busin.Initialize())
                {
                    OnTraceLog("ClientManager.busin.Initialize failed.");
                    access.Close();
                    busin.OnStartError();
                    return false;
                }

                // isActive must be true before the thread starts, or its loop would exit at once.
                isActive = true;
                StartAccessThread(); // 启动一个线程采集数据
            }
            catch (Exception e)
            {
                OnTraceLog(string.Format("ClientManager.Initialize exception: {0}", e.Message));
                return false;
            }
            return true;
        }


        /// <summary>
        /// Runs the worker as a background thread, so it does not keep the process alive, and
        /// passes this as the thread parameter.
        /// </summary>
        public void StartAccessThread()
        {
            accessThread = new Thread(AccessThreadCallback);
            accessThread.IsBackground = true;
            accessThread.Start(this); // 启动这个线程时委托访问数据库，给这个线程传递的参数是this，this->ClientManager

            busin.OnStart();
            OnTraceLog("CollectHelper.Instance.CltManager 调用完成。");
        }

        /// <summary>
        /// Order matters here. Communication stops first, then isActive is cleared so the worker
        /// loop can end. Join waits for the worker's own cleanup before busin and access are
        /// closed.
        /// </summary>
        public void Shutdown()
        {
            if (!isActive)
            {
                OnTraceLog("ClientManager not Initialize.");
                return;
            }

            communicate.Shutdown(); // 常规的代理关闭
            isActive = false;

            accessThread.Join(); // 迫使子线程完成再继续执行。

            busin.Shutdown(); // 关闭原本的采集换行和关闭委托
            access.Close();
            busin.OnStop();
            OnTraceLog("ClientManager is shutdown.");
        }
    }
}
