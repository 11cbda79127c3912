using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using RMCommon;

namespace LandeTo.Business
{
    /// <summary>
    /// 与管理服务器的TCP连接和文件传输。
    /// 每个数据包：指令(int32)、用户ID(int32)、数据长度(int32)，然后是数据。
    /// </summary>
    public class ClientCommunicate : BaseBusin
    {
        // 连接层的指令，不与 BusinCommand 重叠
        internal enum LinkCommand
        {
            lnkLogin = 0x1000,      // 上线：ProductInfo
            lnkKeepAlive,           // 保持连接
            lnkUserList,            // 请求用户列表；应答为 MonitorUserInfo 数组，空数组结束
        }

        private const int reconnectInterval = 3000;

        private ClientOptions options;
        private ProductInfo product;
        private TcpClient client;
        private NetworkStream stream;
        private Thread workThread;
        private Timer keepAliveTimer;
        private volatile bool active;
        private object sendLock = new object();
        private int lastSendTick;
        private int fileSerial;
        private string lastError;

        public event OnConnectedCallback OnConnectedEvent;
        public event OnDisconnectedCallback OnDisconnectedEvent;
        public event OnSafeRecvDataCallback OnRecvDataEvent;
        public event OnRecvFileCallback OnRecvFileEvent;
        public event OnSendFileCallback OnSendFileEvent;
        public event OnSafeFileWorkCallback OnFileWorkEvent;
        public event OnSafeFileWorkFailedCallback OnFileWorkFailedEvent;
        public event OnSafeUserListCallback OnUserListEvent;

        public bool Connected
        {
            get { return stream != null; }
        }

        public bool Initialize(ClientOptions options, ProductInfo product)
        {
            if (active)
                return false;
            this.options = options;
            this.product = product;
            active = true;
            workThread = new Thread(WorkThreadCallback);
            workThread.IsBackground = true;
            workThread.Start();
            keepAliveTimer = new Timer(KeepAlive, null, 1000, 1000);
            return true;
        }

        public void Shutdown()
        {
            if (!active)
                return;
            active = false;
            keepAliveTimer.Dispose();
            TcpClient c = client;
            if (c != null)
                c.Close();
            workThread.Join();
        }

        // 连接、上线、接收；断开后在活动期间重连
        private void WorkThreadCallback()
        {
            while (active)
            {
                try
                {
                    client = new TcpClient();
                    client.Connect(options.strRemoteAddress, options.nRemotePort);
                    stream = client.GetStream();
                    lastError = null;
                    byte[] data = CommonFunc.StructToBytes(product);
                    SendData((int)LinkCommand.lnkLogin, data, data.Length);
                    DoTraceLog(string.Format("Connected to {0}:{1}.", options.strRemoteAddress, options.nRemotePort));
                    if (OnConnectedEvent != null)
                        OnConnectedEvent(0);
                    while (active)
                        Receive();
                }
                catch (Exception e)
                {
                    // 重连失败的原因只在变化时记录
                    if (active && e.Message != lastError)
                        DoTraceLog(string.Format("ClientCommunicate: {0}", e.Message));
                    lastError = e.Message;
                }
                client.Close();
                if (stream != null)
                {
                    stream = null;
                    DoTraceLog("Disconnected.");
                    if (active && OnDisconnectedEvent != null)
                        OnDisconnectedEvent(0);
                }
                for (int i = 0; i < reconnectInterval / 100 && active; i++)
                    Thread.Sleep(100);
            }
        }

        private byte[] ReadBytes(int count)
        {
            byte[] data = new byte[count];
            for (int offset = 0; offset < count; )
            {
                int n = stream.Read(data, offset, count - offset);
                if (n <= 0)
                    throw new IOException("Connection closed by the server.");
                offset += n;
            }
            return data;
        }

        private void Receive()
        {
            byte[] header = ReadBytes(12);
            int nMsg = BitConverter.ToInt32(header, 0);
            int nUserID = BitConverter.ToInt32(header, 4);
            int nDataLen = BitConverter.ToInt32(header, 8);
            byte[] data = ReadBytes(nDataLen);
            if (nMsg == (int)LinkCommand.lnkUserList)
            {
                int size = Marshal.SizeOf(typeof(MonitorUserInfo));
                MonitorUserInfo[] users = new MonitorUserInfo[nDataLen / size];
                for (int i = 0; i < users.Length; i++)
                {
                    byte[] user = new byte[size];
                    Array.Copy(data, i * size, user, 0, size);
                    users[i] = (MonitorUserInfo)CommonFunc.BytesToStruct(user, typeof(MonitorUserInfo));
                }
                if (OnUserListEvent != null)
                    OnUserListEvent(0, users.Length, users);
            }
            else if (nMsg != (int)LinkCommand.lnkKeepAlive && OnRecvDataEvent != null)
            {
                OnRecvDataEvent(0, nMsg, data, nDataLen, nUserID);
            }
        }

        // 发送成功返回0
        public int SendData(int nMsg, byte[] data, int nDataLen)
        {
            NetworkStream s = stream;
            if (s == null)
                return -1;
            byte[] packet = new byte[12 + nDataLen];
            BitConverter.GetBytes(nMsg).CopyTo(packet, 0);
            BitConverter.GetBytes(nDataLen).CopyTo(packet, 8);
            if (nDataLen > 0)
                Array.Copy(data, 0, packet, 12, nDataLen);
            try
            {
                lock (sendLock)
                {
                    s.Write(packet, 0, packet.Length);
                    lastSendTick = Environment.TickCount;
                }
                return 0;
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("ClientCommunicate.SendData failed: {0}", e.Message));
                return -1;
            }
        }

        // 空闲超过 nKeepAliveInterval 时发送保持连接的数据包
        private void KeepAlive(object state)
        {
            if (Connected && Environment.TickCount - lastSendTick >= options.nKeepAliveInterval)
                SendData((int)LinkCommand.lnkKeepAlive, null, 0);
        }

        public int GetUserList()
        {
            return SendData((int)LinkCommand.lnkUserList, null, 0);
        }

        // 从 http 地址下载，返回工作序号
        public int DirectDownloadFile(int nMsg, string strUrl, string strLocalFile)
        {
            return FileWork(FileWorkType.fwtDownload, nMsg, strLocalFile, strUrl, 0);
        }

        // 从 FTP 下载地址下载文件
        public int DownloadFile(int nMsg, string strFtpFileName, string strLocalFile, int nUserID)
        {
            return FileWork(FileWorkType.fwtDownload, nMsg, strLocalFile, options.strFtpDownloadUrl + strFtpFileName, nUserID);
        }

        // 上传文件到 FTP 上传地址
        public int SendFile(int nMsg, string strLocalFile, int nUserID)
        {
            return FileWork(FileWorkType.fwtUpload, nMsg, strLocalFile, options.strFtpUploadUrl + Path.GetFileName(strLocalFile), nUserID);
        }

        private int FileWork(FileWorkType workType, int nMsg, string strPath, string strUrl, int nUserID)
        {
            FileWorkData fwd = new FileWorkData();
            fwd.WorkType = (byte)workType;
            fwd.nSerial = Interlocked.Increment(ref fileSerial);
            fwd.strPath = strPath;
            fwd.strUrl = strUrl;
            Thread thread = new Thread(() => DoFileWork(fwd, nMsg, nUserID));
            thread.IsBackground = true;
            thread.Start();
            return fwd.nSerial;
        }

        private void SetFileWork(ref FileWorkData fwd, FileWorkStatus status, int nMsg, int nUserID)
        {
            fwd.WorkStatus = (byte)status;
            fwd.nWorkCountMax = Math.Max(fwd.nWorkCountMax, fwd.nWorkCount);
            if (OnFileWorkEvent != null)
                OnFileWorkEvent(0, nMsg, fwd, nUserID);
        }

        private void DoFileWork(FileWorkData fwd, int nMsg, int nUserID)
        {
            bool upload = fwd.WorkType == (byte)FileWorkType.fwtUpload;
            try
            {
                SetFileWork(ref fwd, FileWorkStatus.fwsWorkBegin, nMsg, nUserID);
                WebRequest request = WebRequest.Create(fwd.strUrl);
                WebResponse response = null;
                Stream src, dst;
                if (upload)
                {
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    src = File.OpenRead(fwd.strPath);
                    fwd.nWorkCountMax = src.Length;
                    dst = request.GetRequestStream();
                }
                else
                {
                    response = request.GetResponse();
                    src = response.GetResponseStream();
                    fwd.nWorkCountMax = response.ContentLength;
                    CommonFunc.CheckFilePath(fwd.strPath);
                    dst = File.Create(fwd.strPath);
                }
                using (src)
                using (dst)
                {
                    byte[] buffer = new byte[64 * 1024];
                    int n;
                    while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, n);
                        fwd.nWorkCount += n;
                        SetFileWork(ref fwd, FileWorkStatus.fwsWorking, nMsg, nUserID);
                    }
                }
                (response ?? request.GetResponse()).Close();
                SetFileWork(ref fwd, FileWorkStatus.fwsWorkEnd, nMsg, nUserID);
                DoTraceLog(string.Format("File work done: {0} {1}", fwd.strPath, fwd.strUrl));
                if (upload && OnSendFileEvent != null)
                    OnSendFileEvent(0, nMsg, fwd.strPath, nUserID);
                else if (!upload && OnRecvFileEvent != null)
                    OnRecvFileEvent(0, nMsg, fwd.strPath, nUserID);
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("File work failed: {0} {1}: {2}", fwd.strPath, fwd.strUrl, e.Message));
                fwd.WorkStatus = (byte)FileWorkStatus.fwsWorkFailed;
                if (OnFileWorkFailedEvent != null)
                    OnFileWorkFailedEvent(0, nMsg, fwd, nUserID);
            }
        }
    }
}
