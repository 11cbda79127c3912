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
