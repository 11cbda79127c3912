using System;
using System.Threading;
using LandeTo.Business;
using LandeTo.Business.Collect;
using RMWiFi;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class SysTests
    {
        private ClientFixture f;

        public SysTests(ClientFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void ServerGetsThisMachinesSystemInformation()
        {
            f.Server.Send(BusinCommand.cmdGetLocalSysInfo, null);
            DeviceLocalSysInfo info = f.Server.Next(BusinCommand.cmdLocalSysInfo).As<DeviceLocalSysInfo>();
            Assert.Equal(Environment.MachineName, info.strMachineName);
            Assert.Equal(Environment.OSVersion.VersionString, info.strOSVersion);
            Assert.Equal(Environment.Is64BitOperatingSystem ? 1 : 0, info.Is64BitOperatingSystem);
        }

        // The module's replies to the queries, in order, as it gives them
        private static void Reply(WiFiHelper wifi, string iccid)
        {
            wifi.Query();
            wifi.Receive("AT+COPS?\r\r\n+COPS: 0,0,\"CHINA MOBILE\",7\r\n\r\nOK\r\n");
            wifi.Receive("OK\r\n");
            wifi.Receive("+CREG: 2,1,\"1A2B\",\"00C3\"\r\n\r\nOK\r\n");
            wifi.Receive("460001234567890\r\n\r\nOK\r\n");
            wifi.Receive(iccid + "\r\n");
            wifi.Receive("86123456");
            wifi.Receive("7890123\r\n\r\nOK\r\n");
        }

        [Fact]
        public void WiFiModuleRepliesAreStoredOnceUploadedAndConfirmed()
        {
            WiFiHelper wifi = CollectHelper.Instance.CltManager.WiFi;
            Reply(wifi, "+CCID: 89860012345678901234\r\nOK");
            DeviceWiFiInfo sent = f.Server.Next(BusinCommand.cmdWiFiInfo).As<DeviceWiFiInfo>();
            Assert.Equal(new uint[] { 7, 1, 0x1A2B, 0xC3 }, new[] { sent.wifi.nMode, sent.wifi.nStat, sent.wifi.nLac, sent.wifi.nCi });
            Assert.Equal("460001234567890", sent.wifi.strIMSINO);
            Assert.Equal("89860012345678901234", sent.wifi.strZICCID);
            Assert.Equal("861234567890123", sent.wifi.strIMEINO);
            WaitFor(() => Count("select count(*) from T_WiFiInfo where Flag = 1") == 1);

            Reply(wifi, "ERROR");
            Thread.Sleep(1000);
            Assert.Equal(1L, Count("select count(*) from T_WiFiInfo"));
        }
    }
}
