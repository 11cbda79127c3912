/*
 * Edits the settings that ClientConfig keeps in LandeTo.config and saves them there. The client
 * uses them from its next start.
 */
using System;
using System.Windows.Forms;
using LandeTo.Business;

namespace LandeTo.UI
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public partial class SettingsForm : ModalForm
    {
        public SettingsForm()
        {
            InitializeComponent();

            ConfigData data = CollectHelper.Instance.CltManager.Config.Data;
            tbRemoteAddress.Text = data.Options.strRemoteAddress;
            tbRemotePort.Text = data.Options.nRemotePort.ToString();
            tbFtpUploadUrl.Text = data.Options.strFtpUploadUrl;
            tbFtpDownloadUrl.Text = data.Options.strFtpDownloadUrl;
            tbDownloadPath.Text = data.Options.strDownloadPath;
            tbUploadInterval.Text = data.nUploadInterval.ToString();
            tbCollectInterval.Text = data.nCollectInterval.ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            ConfigData old = CollectHelper.Instance.CltManager.Config.Data;
            ConfigData data = new ConfigData();
            data.Options = old.Options;
            data.strWiFiPort = old.strWiFiPort;
            data.strSettingsPassword = old.strSettingsPassword;
            if (!int.TryParse(tbRemotePort.Text, out data.Options.nRemotePort)
                || !int.TryParse(tbUploadInterval.Text, out data.nUploadInterval)
                || !int.TryParse(tbCollectInterval.Text, out data.nCollectInterval))
            {
                MessageBox.Show("请输入正确的数字！");
                return;
            }
            data.Options.strRemoteAddress = tbRemoteAddress.Text;
            data.Options.strFtpUploadUrl = tbFtpUploadUrl.Text;
            data.Options.strFtpDownloadUrl = tbFtpDownloadUrl.Text;
            data.Options.strDownloadPath = tbDownloadPath.Text;

            CollectHelper.Instance.CltManager.Config.Save(data);
            MessageBox.Show("设置已保存，下次启动时生效。");
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
