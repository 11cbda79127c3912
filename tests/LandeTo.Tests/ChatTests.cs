using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using LandeTo.UI;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class ChatTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public ChatTests(ClientFixture f)
        {
            this.f = f;
        }

        private static ChatInfo Chat(long serial, int type, string text)
        {
            return new ChatInfo { nSerial = serial, nDirect = 1, nDataType = type, nUserID = 7, strMsg = text, nSaveTime = Now() };
        }

        private static RichTextBoxLink Box(Form form, string name = "rtbRecv")
        {
            return StartTests.Field<RichTextBoxLink>(form, name);
        }

        [Fact]
        public void UsersAndMessagesReachTheirWindows()
        {
            f.Server.Drain();
            ChatUserForm users = new ChatUserForm();
            users.Show();
            f.Server.Next((int)ClientCommunicate.LinkCommand.lnkUserList);
            f.Server.Send((int)ClientCommunicate.LinkCommand.lnkUserList, new[] { new MonitorUserInfo { nUserID = 7, strUserName = "alice" }, new MonitorUserInfo { nUserID = 8, strUserName = "bob" } }
                .SelectMany(u => RMCommon.CommonFunc.StructToBytes(u)).ToArray(), 0);
            f.Server.Send((int)ClientCommunicate.LinkCommand.lnkUserList, null, 0);
            ListView list = StartTests.Field<ListView>(users, "lvUserList");
            WaitFor(() => list.Items.Count == 2);
            Assert.Equal(new[] { "00007", "alice", "在线" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            users.Close();

            ChatForm chat = FormHelper.GetChatForm(7);
            using (MessageBoxAnswerer answerer = new MessageBoxAnswerer(DialogResult.OK))
            {
                StartTests.Field<TextBox>(chat, "tbSendFile").Text = "/no/such/file";
                Assert.False(chat.SendText() || chat.SendFile());
                Assert.Equal(new[] { "请输入内容！", "请检查文件路径是否正确！" }, answerer.Messages);
            }
            StartTests.Field<TextBox>(chat, "tbSendText").Text = "hello";
            Assert.True(chat.SendText());
            ChatInfo sent = f.Server.Next(BusinCommand.cmdChat).As<ChatInfo>();
            Assert.Equal("hello", sent.strMsg);
            Assert.Equal(7, sent.nUserID);
            f.Server.Send(BusinCommand.cmdChat, Chat(1, 0, "hi"), 7);
            WaitFor(() => Box(chat).Text.Contains("hi"));
            chat.Close();

            f.Server.Send(BusinCommand.cmdMonitorDownloadChat, null);
            Assert.Equal(1, f.Server.Next(BusinCommand.cmdDownloadChat).As<DownloadChatInfo>().nSerial);
            f.Server.Send(BusinCommand.cmdDownloadChat, Chat(2, 0, "are you there"), 7);
            Assert.Equal(2, f.Server.Next(BusinCommand.cmdDownloadChat).As<DownloadChatInfo>().nSerial);
            f.Server.Send(BusinCommand.cmdDownloadChat, null);
            WaitFor(() => NoticeTests.Flashing);
            NoticeTests.CallMain("CheckAndShowNotify");
            chat = FormHelper.FindChatForm(7);
            Assert.Contains("are you there", Box(chat).Text);
            Assert.Equal(0L, Count("select count(*) from T_Chat where UserID = 7 and Flag = 0"));
            chat.Close();

            using (ChatHistoryForm history = new ChatHistoryForm())
            {
                history.SetUser(7, "alice");
                string text = Box(history, "rtbChats").Text;
                Assert.True(new[] { "hello", "hi", "are you there" }.All(text.Contains), text);
            }
        }

        [Fact]
        public void FilesTravelByFtpWithProgressAndLinks()
        {
            string root = Path.Combine(ModulePath, "ftp");
            if (Directory.Exists(Path.Combine(ModulePath, "Download")))
                Directory.Delete(Path.Combine(ModulePath, "Download"), true);
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "remote.txt"), "from alice");
            string upload = Path.Combine(ModulePath, "report.txt");
            File.WriteAllText(upload, "report");
            Process ftp = StartServer(string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\"", FtpPort, root), FtpPort);
            try
            {
                ChatForm chat = FormHelper.GetChatForm(7);
                ChatFileForm files = FormHelper.GetChatFileForm(7);
                int rows = 0;
                c.CltManager.Busin.OnFileWorkEvent += (i, m, fwd, u) => rows = Math.Max(rows, files.Controls.OfType<VirtualListView>().Single().CurrentCacheItems.Count);

                Assert.True(c.CltManager.Busin.SendChatFile(upload, 7));
                Assert.EndsWith("/report.txt", f.Server.Next(BusinCommand.cmdChatFile).As<ChatInfo>().strMsg);
                Assert.Equal("report", File.ReadAllText(Path.Combine(root, "report.txt")));
                WaitFor(() => Box(chat).Text.Contains(upload));
                Assert.Equal(1, rows);
                WaitFor(() => Count("select count(*) from T_Chat where MsgType = 1 and Direct = 2") == 1);

                f.Server.Send(BusinCommand.cmdChatFile, Chat(3, 1, string.Format("ftp://127.0.0.1:{0}/remote.txt", FtpPort)), 7);
                RichTextBoxLink box = Box(chat);
                WaitFor(() => box.Text.Contains("下载<remote.txt>"));
                ChatHelper helper = StartTests.Field<ChatHelper>(chat, "helper");
                string link = box.GetLinkText(box.Text.IndexOf("下载<remote.txt>"));
                helper.OnRecvLinkClicked(box, new LinkClickedEventArgs(link));
                ContextMenuStrip menu = StartTests.Field<ContextMenuStrip>(chat, "cmsLink");
                Assert.True(menu.Items[0].Enabled);
                menu.Items[0].PerformClick();
                menu.Close();

                string local = Path.Combine(ModulePath, "Download", "DEV-0001");
                WaitFor(() => Directory.Exists(local) && box.Text.Contains(Path.GetFileName(Directory.GetFiles(local, "remote*.txt").Single())));
                string received = Directory.GetFiles(local).Single();
                Assert.Equal("from alice", File.ReadAllText(received));
                helper.OnRecvLinkClicked(box, new LinkClickedEventArgs(box.GetLinkText(box.Text.IndexOf(Path.GetFileName(received)))));
                Assert.True(menu.Items[1].Enabled);
                menu.Close();
                files.Close();
                chat.Close();
            }
            finally
            {
                ftp.Kill();
            }
        }
    }
}
