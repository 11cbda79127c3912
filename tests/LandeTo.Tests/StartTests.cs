using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.UI;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class StartTests
    {
        private ClientFixture f;

        public StartTests(ClientFixture f)
        {
            this.f = f;
        }

        public static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        public static string TrayText()
        {
            return Field<NotifyIcon>(CollectHelper.Instance.FrmMain, "notifyIcon1").Text;
        }

        [Fact]
        public void ClientConnectsAnnouncesItselfAndReconnects()
        {
            WaitFor(() => TrayText() == "远程管理系统 - 已连接");
            f.Server.Stop();
            try
            {
                WaitFor(() => TrayText() == "远程管理系统 - 未连接");
            }
            finally
            {
                f.Server.Start();
            }
            ProductInfo login = f.Server.Next((int)ClientCommunicate.LinkCommand.lnkLogin).As<ProductInfo>();
            Assert.Equal("DEV-0001", login.strDeviceID);
            Assert.Equal(1, login.nProductType);
            WaitFor(() => TrayText() == "远程管理系统 - 已连接");

            string log = File.ReadAllText(string.Format("{0}/RMLog/RMC_{1:yyyy-MM-dd}.log", ModulePath, DateTime.Now));
            Assert.Contains("Connected to 127.0.0.1", log);
            Assert.Equal(21L, Count("select count(*) from sqlite_master where type = 'table' and name like 'T\\_%' escape '\\'"));
        }

        [Fact]
        public void StartWithoutDeviceIdFailsAndSaysSo()
        {
            ClientManager manager = new ClientManager();
            bool startError = false;
            manager.Busin.OnStartErrorEvent += () => startError = true;
            manager.ProductInfo = new ProductInfo { nProductType = 1, nProductModel = 1, strDeviceID = "" };
            Assert.False(manager.Initialize());
            Assert.True(startError);
            Assert.False(manager.IsActive);
        }
    }
}
