namespace LandeTo.UI
{
    partial class RegistryForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProductType = new System.Windows.Forms.Label();
            this.tbProductType = new System.Windows.Forms.TextBox();
            this.lblProductModel = new System.Windows.Forms.Label();
            this.tbProductModel = new System.Windows.Forms.TextBox();
            this.lblDeviceID = new System.Windows.Forms.Label();
            this.tbDeviceID = new System.Windows.Forms.TextBox();
            this.lblPhoneCardNo = new System.Windows.Forms.Label();
            this.tbPhoneCardNo = new System.Windows.Forms.TextBox();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.tbCompanyName = new System.Windows.Forms.TextBox();
            this.lblCompanyAddress = new System.Windows.Forms.Label();
            this.tbCompanyAddress = new System.Windows.Forms.TextBox();
            this.lblCompanyPhone = new System.Windows.Forms.Label();
            this.tbCompanyPhone = new System.Windows.Forms.TextBox();
            this.lblServiceAgent = new System.Windows.Forms.Label();
            this.tbServiceAgent = new System.Windows.Forms.TextBox();
            this.lblServiceEmployee = new System.Windows.Forms.Label();
            this.tbServiceEmployee = new System.Windows.Forms.TextBox();
            this.lblServicePhone = new System.Windows.Forms.Label();
            this.tbServicePhone = new System.Windows.Forms.TextBox();
            this.lblRemark = new System.Windows.Forms.Label();
            this.tbRemark = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProductType
            // 
            this.lblProductType.AutoSize = true;
            this.lblProductType.Location = new System.Drawing.Point(12, 18);
            this.lblProductType.Name = "lblProductType";
            this.lblProductType.Text = "仪器类型：";
            // 
            // tbProductType
            // 
            this.tbProductType.Location = new System.Drawing.Point(120, 15);
            this.tbProductType.Name = "tbProductType";
            this.tbProductType.Size = new System.Drawing.Size(220, 21);
            this.tbProductType.TabIndex = 0;
            this.tbProductType.ReadOnly = true;
            // 
            // lblProductModel
            // 
            this.lblProductModel.AutoSize = true;
            this.lblProductModel.Location = new System.Drawing.Point(12, 46);
            this.lblProductModel.Name = "lblProductModel";
            this.lblProductModel.Text = "仪器型号：";
            // 
            // tbProductModel
            // 
            this.tbProductModel.Location = new System.Drawing.Point(120, 43);
            this.tbProductModel.Name = "tbProductModel";
            this.tbProductModel.Size = new System.Drawing.Size(220, 21);
            this.tbProductModel.TabIndex = 1;
            this.tbProductModel.ReadOnly = true;
            // 
            // lblDeviceID
            // 
            this.lblDeviceID.AutoSize = true;
            this.lblDeviceID.Location = new System.Drawing.Point(12, 74);
            this.lblDeviceID.Name = "lblDeviceID";
            this.lblDeviceID.Text = "仪器ID：";
            // 
            // tbDeviceID
            // 
            this.tbDeviceID.Location = new System.Drawing.Point(120, 71);
            this.tbDeviceID.Name = "tbDeviceID";
            this.tbDeviceID.Size = new System.Drawing.Size(220, 21);
            this.tbDeviceID.TabIndex = 2;
            this.tbDeviceID.ReadOnly = true;
            // 
            // lblPhoneCardNo
            // 
            this.lblPhoneCardNo.AutoSize = true;
            this.lblPhoneCardNo.Location = new System.Drawing.Point(12, 102);
            this.lblPhoneCardNo.Name = "lblPhoneCardNo";
            this.lblPhoneCardNo.Text = "安装人员手机：";
            // 
            // tbPhoneCardNo
            // 
            this.tbPhoneCardNo.Location = new System.Drawing.Point(120, 99);
            this.tbPhoneCardNo.Name = "tbPhoneCardNo";
            this.tbPhoneCardNo.Size = new System.Drawing.Size(220, 21);
            this.tbPhoneCardNo.TabIndex = 3;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.AutoSize = true;
            this.lblCompanyName.Location = new System.Drawing.Point(12, 130);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Text = "公司名称：";
            // 
            // tbCompanyName
            // 
            this.tbCompanyName.Location = new System.Drawing.Point(120, 127);
            this.tbCompanyName.Name = "tbCompanyName";
            this.tbCompanyName.Size = new System.Drawing.Size(220, 21);
            this.tbCompanyName.TabIndex = 4;
            // 
            // lblCompanyAddress
            // 
            this.lblCompanyAddress.AutoSize = true;
            this.lblCompanyAddress.Location = new System.Drawing.Point(12, 158);
            this.lblCompanyAddress.Name = "lblCompanyAddress";
            this.lblCompanyAddress.Text = "公司地址：";
            // 
            // tbCompanyAddress
            // 
            this.tbCompanyAddress.Location = new System.Drawing.Point(120, 155);
            this.tbCompanyAddress.Name = "tbCompanyAddress";
            this.tbCompanyAddress.Size = new System.Drawing.Size(220, 21);
            this.tbCompanyAddress.TabIndex = 5;
            // 
            // lblCompanyPhone
            // 
            this.lblCompanyPhone.AutoSize = true;
            this.lblCompanyPhone.Location = new System.Drawing.Point(12, 186);
            this.lblCompanyPhone.Name = "lblCompanyPhone";
            this.lblCompanyPhone.Text = "公司电话：";
            // 
            // tbCompanyPhone
            // 
            this.tbCompanyPhone.Location = new System.Drawing.Point(120, 183);
            this.tbCompanyPhone.Name = "tbCompanyPhone";
            this.tbCompanyPhone.Size = new System.Drawing.Size(220, 21);
            this.tbCompanyPhone.TabIndex = 6;
            // 
            // lblServiceAgent
            // 
            this.lblServiceAgent.AutoSize = true;
            this.lblServiceAgent.Location = new System.Drawing.Point(12, 214);
            this.lblServiceAgent.Name = "lblServiceAgent";
            this.lblServiceAgent.Text = "代理商：";
            // 
            // tbServiceAgent
            // 
            this.tbServiceAgent.Location = new System.Drawing.Point(120, 211);
            this.tbServiceAgent.Name = "tbServiceAgent";
            this.tbServiceAgent.Size = new System.Drawing.Size(220, 21);
            this.tbServiceAgent.TabIndex = 7;
            // 
            // lblServiceEmployee
            // 
            this.lblServiceEmployee.AutoSize = true;
            this.lblServiceEmployee.Location = new System.Drawing.Point(12, 242);
            this.lblServiceEmployee.Name = "lblServiceEmployee";
            this.lblServiceEmployee.Text = "服务人员：";
            // 
            // tbServiceEmployee
            // 
            this.tbServiceEmployee.Location = new System.Drawing.Point(120, 239);
            this.tbServiceEmployee.Name = "tbServiceEmployee";
            this.tbServiceEmployee.Size = new System.Drawing.Size(220, 21);
            this.tbServiceEmployee.TabIndex = 8;
            // 
            // lblServicePhone
            // 
            this.lblServicePhone.AutoSize = true;
            this.lblServicePhone.Location = new System.Drawing.Point(12, 270);
            this.lblServicePhone.Name = "lblServicePhone";
            this.lblServicePhone.Text = "服务人员电话：";
            // 
            // tbServicePhone
            // 
            this.tbServicePhone.Location = new System.Drawing.Point(120, 267);
            this.tbServicePhone.Name = "tbServicePhone";
            this.tbServicePhone.Size = new System.Drawing.Size(220, 21);
            this.tbServicePhone.TabIndex = 9;
            // 
            // lblRemark
            // 
            this.lblRemark.AutoSize = true;
            this.lblRemark.Location = new System.Drawing.Point(12, 298);
            this.lblRemark.Name = "lblRemark";
            this.lblRemark.Text = "备注：";
            // 
            // tbRemark
            // 
            this.tbRemark.Location = new System.Drawing.Point(120, 295);
            this.tbRemark.Name = "tbRemark";
            this.tbRemark.Size = new System.Drawing.Size(220, 21);
            this.tbRemark.TabIndex = 10;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(192, 331);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "登记";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(273, 331);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // RegistryForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 367);
            this.Controls.Add(this.lblProductType);
            this.Controls.Add(this.tbProductType);
            this.Controls.Add(this.lblProductModel);
            this.Controls.Add(this.tbProductModel);
            this.Controls.Add(this.lblDeviceID);
            this.Controls.Add(this.tbDeviceID);
            this.Controls.Add(this.lblPhoneCardNo);
            this.Controls.Add(this.tbPhoneCardNo);
            this.Controls.Add(this.lblCompanyName);
            this.Controls.Add(this.tbCompanyName);
            this.Controls.Add(this.lblCompanyAddress);
            this.Controls.Add(this.tbCompanyAddress);
            this.Controls.Add(this.lblCompanyPhone);
            this.Controls.Add(this.tbCompanyPhone);
            this.Controls.Add(this.lblServiceAgent);
            this.Controls.Add(this.tbServiceAgent);
            this.Controls.Add(this.lblServiceEmployee);
            this.Controls.Add(this.tbServiceEmployee);
            this.Controls.Add(this.lblServicePhone);
            this.Controls.Add(this.tbServicePhone);
            this.Controls.Add(this.lblRemark);
            this.Controls.Add(this.tbRemark);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RegistryForm";
            this.Text = "远程登记";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProductType;
        private System.Windows.Forms.TextBox tbProductType;
        private System.Windows.Forms.Label lblProductModel;
        private System.Windows.Forms.TextBox tbProductModel;
        private System.Windows.Forms.Label lblDeviceID;
        private System.Windows.Forms.TextBox tbDeviceID;
        private System.Windows.Forms.Label lblPhoneCardNo;
        private System.Windows.Forms.TextBox tbPhoneCardNo;
        private System.Windows.Forms.Label lblCompanyName;
        private System.Windows.Forms.TextBox tbCompanyName;
        private System.Windows.Forms.Label lblCompanyAddress;
        private System.Windows.Forms.TextBox tbCompanyAddress;
        private System.Windows.Forms.Label lblCompanyPhone;
        private System.Windows.Forms.TextBox tbCompanyPhone;
        private System.Windows.Forms.Label lblServiceAgent;
        private System.Windows.Forms.TextBox tbServiceAgent;
        private System.Windows.Forms.Label lblServiceEmployee;
        private System.Windows.Forms.TextBox tbServiceEmployee;
        private System.Windows.Forms.Label lblServicePhone;
        private System.Windows.Forms.TextBox tbServicePhone;
        private System.Windows.Forms.Label lblRemark;
        private System.Windows.Forms.TextBox tbRemark;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
