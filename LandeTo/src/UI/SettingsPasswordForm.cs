/*
 * Asks for the settings password kept in LandeTo.config. Only the right password closes the
 * dialog with OK; a wrong one says so and the dialog stays.
 */
using System;
using System.Windows.Forms;

namespace LandeTo.UI
{
    /// <summary>
    /// 系统设置密码
    /// </summary>
    public partial class SettingsPasswordForm : ModalForm
    {
        public SettingsPasswordForm()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (tbPassword.Text != CollectHelper.Instance.CltManager.Config.Data.strSettingsPassword)
            {
                MessageBox.Show("密码错误！");
                tbPassword.SelectAll();
                tbPassword.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
