/*
 * Registers the device with the management center: shows the product type, model and device ID
 * it registers and takes the install information. OK passes it to CollectManager.ExecuteReg.
 */
using System;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;

namespace LandeTo.UI
{
    /// <summary>
    /// 远程登记
    /// </summary>
    public partial class RegistryForm : ModalForm
    {
        public RegistryForm()
        {
            InitializeComponent();

            ProductInfo pi = CollectHelper.Instance.ProductInfo;
            tbProductType.Text = pi.nProductType.ToString();
            tbProductModel.Text = pi.nProductModel.ToString();
            tbDeviceID.Text = pi.strDeviceID;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DeviceInstallInfo info = new DeviceInstallInfo();
            info.strPhoneCardNo = tbPhoneCardNo.Text;
            info.strCompanyName = tbCompanyName.Text;
            info.strCompanyAddress = tbCompanyAddress.Text;
            info.strCompanyPhone = tbCompanyPhone.Text;
            info.strServiceAgent = tbServiceAgent.Text;
            info.strServiceEmployee = tbServiceEmployee.Text;
            info.strServicePhone = tbServicePhone.Text;
            info.strRemark = tbRemark.Text;

            if (!CollectHelper.Instance.ExecuteReg(info))
            {
                MessageBox.Show("登记失败！");
                return;
            }
            MessageBox.Show("登记成功！");
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
