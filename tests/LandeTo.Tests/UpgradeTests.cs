using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using Microsoft.Win32;
using UpdateUI;
using Upgrader.Classes;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class UpgradeTests
    {
        private ClientFixture f;

        public UpgradeTests(ClientFixture f)
        {
            this.f = f;
        }

        private static string Value(string name)
        {
            string value = "";
            RegistryHelper.ReadKeyValue("valbebex\\Upgrader", name, ref value);
            return value;
        }

        private static string[] Started()
        {
            string log = Path.Combine(ModulePath, "upgrader.log");
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        private void Offer(string version, string url, byte mode)
        {
            f.Server.Send(BusinCommand.cmdNotifyUpgrade, null);
            f.Server.Next(BusinCommand.cmdCheckUpgrade);
            f.Server.Send(BusinCommand.cmdCheckUpgrade, new DeviceUpgradeInfo { strVersion = version, strUrl = url, nMode = mode });
        }

        [Fact]
        public void NewerPackageIsDownloadedAskedForAndHandedToTheUpgrader()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"software\valbebex", false);
            RegistryHelper.CreateRegistryItem("valbebex\\Upgrader");
            RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Upgrader", Path.Combine(ModulePath, "UpgraderStub.exe"));
            File.Delete(Path.Combine(ModulePath, "upgrader.log"));
            string upgrade = Path.Combine(ModulePath, "Upgrade");
            if (Directory.Exists(upgrade))
                Directory.Delete(upgrade, true);
            string www = Path.Combine(ModulePath, "www");
            Directory.CreateDirectory(www);
            File.WriteAllText(Path.Combine(www, "pkg.zip"), "package");
            int port = FreePort();
            Process http = StartServer(string.Format("-m http.server --bind 127.0.0.1 {0} --directory \"{1}\"", port, www), port);
            try
            {
                using (MessageBoxAnswerer yes = new MessageBoxAnswerer(DialogResult.Yes))
                {
                    Offer("1.2.0.0", string.Format("http://127.0.0.1:{0}/pkg.zip", port), 0);
                    WaitFor(() => Started().Length == 1);
                    Assert.Single(yes.Messages);
                }
                string package = Directory.GetFiles(upgrade, "1_1_v1.2.0.0_*.zip").Single();
                Assert.Equal("package", File.ReadAllText(package));
                Assert.Contains("Version=1.2.0.0", Started()[0]);
                Assert.Equal("1.2.0.0", Value("Version"));
                Assert.Equal("1", Value("Downloaded"));
                Assert.Equal("0", Value("Power"));

                using (MessageBoxAnswerer no = new MessageBoxAnswerer(DialogResult.No))
                {
                    Offer("1.2.0.0", string.Format("http://127.0.0.1:{0}/pkg.zip", port), 0);
                    File.Copy(package, Path.Combine(upgrade, "1_1_v1.3.0.0_2026_01_01_00_00_00.zip"));
                    Offer("1.3.0.0", "http://127.0.0.1:1/none.zip", 0);
                    WaitFor(() => no.Messages.Count == 1 && Value("Version") == "1.3.0.0");
                }
                Assert.Single(Directory.GetFiles(upgrade, "1_1_v1.2.0.0_*.zip"));
                Assert.EndsWith("1_1_v1.3.0.0_2026_01_01_00_00_00.zip", Value("FilePath"));
                Assert.Single(Started());
                Assert.Equal(0, new UpdInterface().SetUpgradePackageVersion(""));
            }
            finally
            {
                http.Kill();
            }
        }

        [Fact]
        public void ForcedUpgradeIsTakenWithoutAskingAndKeysAreFoundWhateverTheirCase()
        {
            RegistryHelper.CreateRegistryItem("valbebex\\Upgrader");
            RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Upgraded", "0");
            RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Power", "1");
            Assert.True(new UpdInterface().PowerLoadUpgrader());
            RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Upgraded", "1");
            Assert.False(new UpdInterface().PowerLoadUpgrader());
            Assert.True(RegistryHelper.IsRegeditItemExist("valbebex\\Upgrader"));
            Assert.False(RegistryHelper.IsRegeditItemExist("valbebex\\Nothing"));
        }
    }
}
