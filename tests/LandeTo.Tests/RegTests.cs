using System.Linq;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using LandeTo.Business.Device;
using LandeTo.UI;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class RegTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public RegTests(ClientFixture f)
        {
            this.f = f;
        }

        private static string AboutText()
        {
            using (AboutForm about = new AboutForm())
                return StartTests.Field<RichTextBox>(about, "rtbDeviceInfo").Text;
        }

        private static RegManager Reloaded()
        {
            RegManager reg = new RegManager { Manager = CollectHelper.Instance.CltManager };
            Assert.True(reg.Initialize());
            return reg;
        }

        private void SendRunOptions(byte authorised, int probationDays, int offlineDays)
        {
            f.Server.Send(BusinCommand.cmdSetRunOptions, new DeviceRunOptions { nParam = 1, nAuthorised = authorised, nMaxProbationDays = probationDays, nMaxOfflineDays = offlineDays });
            WaitFor(() => c.CltManager.Reg.RunOptions.nAuthorised == authorised && c.CltManager.Reg.RunOptions.nMaxOfflineDays == offlineDays);
        }

        [Fact]
        public void RegistrationIsUploadedAndKept()
        {
            Assert.Contains("仪器未登记", AboutText());
            using (MessageBoxAnswerer answerer = new MessageBoxAnswerer(DialogResult.OK))
            using (RegistryForm form = new RegistryForm())
            {
                form.Show();
                Assert.Equal("DEV-0001", StartTests.Field<TextBox>(form, "tbDeviceID").Text);
                StartTests.Field<TextBox>(form, "tbCompanyName").Text = "Lab One";
                StartTests.Field<TextBox>(form, "tbPhoneCardNo").Text = "13800000000";
                StartTests.Field<Button>(form, "btnOK").PerformClick();
                Assert.Equal(new[] { "登记成功！" }, answerer.Messages);
            }

            DeviceInstallInfo sent = f.Server.Next(BusinCommand.cmdInstallInfo).As<DeviceInstallInfo>();
            Assert.Equal("Lab One", sent.strCompanyName);
            Assert.Equal("DEV-0001", sent.prtInfo.strDeviceID);
            Assert.True(c.Registered);
            Assert.Contains("仪器已登记", AboutText());
            WaitFor(() => Count("select count(*) from T_Install where Flag = 1") == 1);

            RegManager reg = Reloaded();
            Assert.True(reg.IsRegistered);
            Assert.Equal("13800000000", reg.InstallInfo.strPhoneCardNo);
        }

        [Fact]
        public void ServerRunOptionsAndReagentMaskDecideWhatTheDeviceMayDo()
        {
            f.Notified.Clear();
            SendRunOptions(1, 0, -1);
            Assert.False(c.IsRunEnabled);
            Assert.False(c.IsTestEnabled);
            Assert.Contains("试用到期", AboutText());
            Assert.Equal(1, f.Server.Next(BusinCommand.cmdUploadRunOptions).As<DeviceRunOptions>().nAuthorised);
            SendRunOptions(2, -1, -1);
            Assert.False(c.IsRunEnabled);
            Assert.Contains("禁止使用", AboutText());
            SendRunOptions(0, -1, -1);
            Assert.True(c.IsRunEnabled && c.IsTestEnabled);
            Assert.Equal(3, f.Notified.OfType<DeviceRunOptions>().Count());
            Assert.Equal(0, Reloaded().RunOptions.nAuthorised);

            f.Server.Send(BusinCommand.cmdChemSetReagentMask, new DeviceChemReagentMaskInfo { nParam = 1, nStartPos = 3, nEndPos = 8 });
            f.Server.Send(BusinCommand.cmdChemSetReagentMask, new DeviceChemReagentMaskInfo { nParam = 1, nStartPos = 3, nEndPos = 8 });
            f.Server.Send(BusinCommand.cmdStartupParams, new DeviceStartupParams {
                RunOpts = new DeviceRunOptions { nParam = 0, nAuthorised = 2 },
                ChemRgtMask = new DeviceChemReagentMaskInfo { nParam = 1, nStartPos = 4, nEndPos = 9 } });
            WaitFor(() => c.ChemReagentMask.nStartPos == 4);
            Assert.Equal(new[] { 3, 4 }, f.Notified.OfType<DeviceChemReagentMaskInfo>().Select(m => m.nStartPos));
            Assert.Equal(0, c.CltManager.Reg.RunOptions.nAuthorised);
            Assert.Contains("试剂封闭: 4 - 9", AboutText());

            c.ChemReagentMask = new DeviceChemReagentMaskInfo { nStartPos = 5, nEndPos = 6 };
            Assert.Equal(5, Reloaded().ChemReagentMask.nStartPos);
        }

        [Fact]
        public void ProbationAndOfflineTimeRunOut()
        {
            RegManager reg = c.CltManager.Reg;
            SendRunOptions(0, -1, 1);
            f.Server.Stop();
            try
            {
                WaitFor(() => !c.Connected);
                reg.CheckAndUpdateRunData(12 * 3600 * 1000);
                Assert.True(c.IsRunEnabled);
                reg.CheckAndUpdateRunData(12 * 3600 * 1000);
                Assert.False(c.IsRunEnabled);
            }
            finally
            {
                f.Server.Start();
            }
            WaitFor(() => c.Connected);
            Assert.True(c.IsRunEnabled);
            reg.CheckAndUpdateRunData(1000);
            Assert.Equal(0, reg.RunData.nCurOfflineMilliSeconds);

            SendRunOptions(1, 30, -1);
            long used = reg.RunData.nCurProbationMilliSeconds;
            for (int day = 0; day < 30; day++)
                reg.CheckAndUpdateRunData(24 * 3600 * 1000);
            Assert.Equal(used + 30L * 24 * 3600 * 1000, Reloaded().RunData.nCurProbationMilliSeconds);
            Assert.False(c.IsTestEnabled);
            SendRunOptions(0, -1, -1);
        }
    }
}
