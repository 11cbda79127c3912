using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;
using Xunit;

namespace LandeTo.Tests
{
    /// <summary>
    /// Starts the process's client (CollectHelper.Instance) the way the analyzer software does,
    /// against a TestServer, with a fresh database and registration.
    /// </summary>
    public class ClientFixture : IDisposable
    {
        public TestServer Server = new TestServer();
        public List<object> Notified = new List<object>();
        private CollectNotifyCallback callback;

        public static string ModulePath { get { return CommonFunc.GetModulePath(); } }
        public static int FtpPort = FreePort();

        public static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public ClientFixture()
        {
            foreach (string file in new[] { "LandeTo.db", "RMReg.xml" })
                File.Delete(Path.Combine(ModulePath, file));
            Server.Start();

            ClientConfig config = CollectHelper.Instance.CltManager.Config;
            ConfigData data = config.Data;
            data.Options.nRemotePort = Server.Port;
            data.nUploadInterval = 300;
            data.nCollectInterval = 1000;
            data.Options.strFtpUploadUrl = data.Options.strFtpDownloadUrl = string.Format("ftp://127.0.0.1:{0}/", FtpPort);
            config.Save(data);

            CollectHelper.Instance.ProductInfo = new ProductInfo { nProductType = 1, nProductModel = 1, strDeviceID = "DEV-0001" };
            callback = OnCollectNotify;
            CollectHelper.Instance.SetCollectNotifyCallback(callback, IntPtr.Zero);
            Assert.True(CollectHelper.Instance.Initialize());
            WaitFor(() => CollectHelper.Instance.Connected, 15000, "connection");
        }

        private void OnCollectNotify(IntPtr sender, int type, IntPtr data)
        {
            Type t = type == (int)CollectNotifyType.cntRunOptions ? typeof(DeviceRunOptions) : typeof(DeviceChemReagentMaskInfo);
            lock (Notified)
                Notified.Add(Marshal.PtrToStructure(data, t));
        }

        public void Dispose()
        {
            CollectHelper.Instance.Shutdown();
            Server.Stop();
        }

        // Waits for a condition, letting the calling thread's windows handle their messages
        public static void WaitFor(Func<bool> condition, int timeout = 15000, string what = "condition")
        {
            int end = Environment.TickCount + timeout;
            while (!condition())
            {
                if (Environment.TickCount > end)
                    throw new TimeoutException("waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Starts a server program of this machine and waits until it listens on the port
        public static System.Diagnostics.Process StartServer(string arguments, int port)
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false });
            WaitFor(() =>
            {
                try
                {
                    new System.Net.Sockets.TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return false;
                }
            }, 30000, "a server on port " + port);
            return process;
        }

        public static object Scalar(string sql)
        {
            using (SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection())
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                return cmd.ExecuteScalar();
        }

        public static long Count(string sql)
        {
            return Convert.ToInt64(Scalar(sql));
        }

        public static long Now(double daysAgo = 0)
        {
            return CommonFunc.DateTimeToTime_t(DateTime.Now.AddDays(-daysAgo));
        }
    }

    [CollectionDefinition("client")]
    public class ClientCollection : ICollectionFixture<ClientFixture>
    {
    }
}

namespace LandeTo.Tests
{
    /// <summary>
    /// Answers every message box that opens while it lives, on whatever thread it runs, and keeps
    /// the messages it answered.
    /// </summary>
    public class MessageBoxAnswerer : IDisposable
    {
        public List<string> Messages = new List<string>();
        private volatile bool stop;
        private Thread thread;

        public MessageBoxAnswerer(DialogResult answer)
        {
            thread = new Thread(() =>
            {
                List<Form> seen = new List<Form>();
                while (!stop)
                {
                    try
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form.GetType().Name != "MessageBoxForm" || seen.Contains(form))
                                continue;
                            seen.Add(form);
                            lock (Messages)
                                Messages.Add(StartTests.Field<string>(form, "msgbox_text"));
                            form.BeginInvoke(new Action(() => form.DialogResult = answer));
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    Thread.Sleep(50);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            stop = true;
            thread.Join();
        }
    }
}
