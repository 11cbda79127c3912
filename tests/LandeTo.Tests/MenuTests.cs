using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.UI;
using Xunit;
using static LandeTo.Tests.ClientFixture;

namespace LandeTo.Tests
{
    [Collection("client")]
    public class MenuTests
    {
        private ClientFixture f;
        private CollectManager c = CollectHelper.Instance;

        public MenuTests(ClientFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void StateWindowListsTheReagentsKept()
        {
            c.AddChargeValue("ST1", "CG", 100);
            c.DecChargeValue("ST1", "CG", 30);
            using (StateForm form = new StateForm())
            {
                ListViewItem row = StartTests.Field<ListView>(form, "lvState").Items.Cast<ListViewItem>().Single(i => i.Text == "ST1");
                Assert.Equal(new[] { "ST1", "CG", "100", "30", "70" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(5).Select(s => s.Text));
            }
        }

        [Fact]
        public void SettingsNeedThePasswordAndAreSavedForTheNextStart()
        {
            ConfigData saved = c.CltManager.Config.Data;
            using (MessageBoxAnswerer answerer = new MessageBoxAnswerer(DialogResult.OK))
            using (SettingsPasswordForm password = new SettingsPasswordForm())
            {
                password.Show();
                StartTests.Field<TextBox>(password, "tbPassword").Text = "wrong";
                StartTests.Field<Button>(password, "btnOK").PerformClick();
                Assert.NotEqual(DialogResult.OK, password.DialogResult);
                Assert.Equal(new[] { "密码错误！" }, answerer.Messages);
                StartTests.Field<TextBox>(password, "tbPassword").Text = "admin";
                StartTests.Field<Button>(password, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, password.DialogResult);

                using (SettingsForm settings = new SettingsForm())
                {
                    settings.Show();
                    TextBox upload = StartTests.Field<TextBox>(settings, "tbUploadInterval");
                    Assert.Equal(saved.nUploadInterval.ToString(), upload.Text);
                    Assert.Equal("127.0.0.1", StartTests.Field<TextBox>(settings, "tbRemoteAddress").Text);
                    upload.Text = "20000";
                    StartTests.Field<Button>(settings, "btnSave").PerformClick();
                }
            }
            try
            {
                Assert.Contains("<nUploadInterval>20000</nUploadInterval>", File.ReadAllText(Path.Combine(ModulePath, "LandeTo.config")));
                c.Shutdown();
                Assert.True(c.Initialize());
                Assert.Equal(20000, StartTests.Field<int>(c.CltManager, "uploadInterval"));
            }
            finally
            {
                c.CltManager.Config.Save(saved);
                c.Shutdown();
                c.Initialize();
                WaitFor(() => c.Connected);
            }
        }

        [Fact]
        public void DatabaseErrorTestRaisesAnSQLiteError()
        {
            Assert.Throws<SQLiteException>(() => c.ErrorTestDB());
        }
    }
}
