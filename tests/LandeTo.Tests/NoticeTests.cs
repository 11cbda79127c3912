using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using LandeTo.UI;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class NoticeTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public NoticeTests(ClientFixture f)
        {
            this.f = f;
        }

        public static void CallMain(string method)
        {
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, null);
        }

        private static MainForm Main { get { return CollectHelper.Instance.FrmMain; } }

        public static bool Flashing { get { return StartTests.Field<bool>(Main, "animateActive"); } }

        // Answers the client's download requests from the notices kept here, as the server does
        private void AnswerDownloads(List<NotifyInfo> notices)
        {
            while (true)
            {
                long serial = f.Server.Next(BusinCommand.cmdDownloadNotify).As<DownloadNotifyInfo>().nSerial;
                NotifyInfo next = notices.FirstOrDefault(n => n.nSerial > serial);
                f.Server.Send(BusinCommand.cmdDownloadNotify, next.strMsg == null ? null : (object)next);
                if (next.strMsg == null)
                    return;
            }
        }

        private void Publish(List<NotifyInfo> notices, string text)
        {
            notices.Add(new NotifyInfo { nSerial = 100 + notices.Count, strMsg = text, nSaveTime = Now() });
            f.Server.Send(BusinCommand.cmdNotify, new ProductInfo());
            AnswerDownloads(notices);
        }

        [Fact]
        public void NoticesAreDownloadedFlashedShownAndKept()
        {
            List<NotifyInfo> notices = new List<NotifyInfo>();
            f.Server.Drain();
            Publish(notices, "First notice");
            Publish(notices, "Second notice");
            WaitFor(() => Flashing);
            CallMain("NotifyUpdateAnimate");
            int tag = (int)StartTests.Field<NotifyIcon>(Main, "notifyIcon1").Tag;
            CallMain("NotifyUpdateAnimate");
            Assert.NotEqual(tag, (int)StartTests.Field<NotifyIcon>(Main, "notifyIcon1").Tag);

            CallMain("CheckAndShowNotify");
            NotifyForm form = (NotifyForm)FormHelper.FindChildForm(typeof(NotifyForm));
            RichTextBox box = StartTests.Field<RichTextBox>(form, "rtbNotify");
            Assert.Contains("First notice", box.Text);
            Assert.Contains("Second notice", box.Text);
            Assert.Equal(0L, Count("select count(*) from T_Notify where Flag = 0"));

            Publish(notices, "Third notice");
            WaitFor(() => box.Text.Contains("Third notice"));
            form.Close();

            f.Server.Send(BusinCommand.cmdNotify, new ProductInfo { strDeviceID = "DEV-0002" });
            f.Server.Send(BusinCommand.cmdNotify, new ProductInfo { nProductType = 1 });
            Assert.Equal(102, f.Server.Next(BusinCommand.cmdDownloadNotify).As<DownloadNotifyInfo>().nSerial);
            Assert.DoesNotContain(f.Server.Drain(), p => p.Cmd == (int)BusinCommand.cmdDownloadNotify);
            f.Server.Send(BusinCommand.cmdDownloadNotify, null);

            using (NotifyHistoryForm history = new NotifyHistoryForm())
            {
                history.Show();
                RichTextBox list = StartTests.Field<RichTextBox>(history, "rtbNotifys");
                Assert.Contains("Third notice", list.Text);
                Assert.Contains("First notice", list.Text);
                StartTests.Field<DateTimePicker>(history, "dtpBegin").Value = DateTime.Today.AddMonths(-1);
                StartTests.Field<DateTimePicker>(history, "dtpEnd").Value = DateTime.Today.AddDays(-20);
                StartTests.Field<Button>(history, "btnSearch").PerformClick();
                Assert.Equal("", list.Text);
            }
        }
    }
}
