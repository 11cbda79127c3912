namespace LandeTo.UI
{
    partial class SettingsForm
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
            this.lblRemoteAddress = new System.Windows.Forms.Label();
            this.tbRemoteAddress = new System.Windows.Forms.TextBox();
            this.lblRemotePort = new System.Windows.Forms.Label();
            this.tbRemotePort = new System.Windows.Forms.TextBox();
            this.lblFtpUploadUrl = new System.Windows.Forms.Label();
            this.tbFtpUploadUrl = new System.Windows.Forms.TextBox();
            this.lblFtpDownloadUrl = new System.Windows.Forms.Label();
            this.tbFtpDownloadUrl = new System.Windows.Forms.TextBox();
            this.lblDownloadPath = new System.Windows.Forms.Label();
            this.tbDownloadPath = new System.Windows.Forms.TextBox();
            this.lblUploadInterval = new System.Windows.Forms.Label();
            this.tbUploadInterval = new System.Windows.Forms.TextBox();
            this.lblCollectInterval = new System.Windows.Forms.Label();
            this.tbCollectInterval = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRemoteAddress
            // 
            this.lblRemoteAddress.AutoSize = true;
            this.lblRemoteAddress.Location = new System.Drawing.Point(12, 18);
            this.lblRemoteAddress.Name = "lblRemoteAddress";
            this.lblRemoteAddress.Text = "服务器地址：";
            // 
            // tbRemoteAddress
            // 
            this.tbRemoteAddress.Location = new System.Drawing.Point(120, 15);
            this.tbRemoteAddress.Name = "tbRemoteAddress";
            this.tbRemoteAddress.Size = new System.Drawing.Size(220, 21);
            this.tbRemoteAddress.TabIndex = 0;
            // 
            // lblRemotePort
            // 
            this.lblRemotePort.AutoSize = true;
            this.lblRemotePort.Location = new System.Drawing.Point(12, 46);
            this.lblRemotePort.Name = "lblRemotePort";
            this.lblRemotePort.Text = "服务器端口：";
            // 
            // tbRemotePort
            // 
            this.tbRemotePort.Location = new System.Drawing.Point(120, 43);
            this.tbRemotePort.Name = "tbRemotePort";
            this.tbRemotePort.Size = new System.Drawing.Size(220, 21);
            this.tbRemotePort.TabIndex = 1;
            // 
            // lblFtpUploadUrl
            // 
            this.lblFtpUploadUrl.AutoSize = true;
            this.lblFtpUploadUrl.Location = new System.Drawing.Point(12, 74);
            this.lblFtpUploadUrl.Name = "lblFtpUploadUrl";
            this.lblFtpUploadUrl.Text = "FTP上传地址：";
            // 
            // tbFtpUploadUrl
            // 
            this.tbFtpUploadUrl.Location = new System.Drawing.Point(120, 71);
            this.tbFtpUploadUrl.Name = "tbFtpUploadUrl";
            this.tbFtpUploadUrl.Size = new System.Drawing.Size(220, 21);
            this.tbFtpUploadUrl.TabIndex = 2;
            // 
            // lblFtpDownloadUrl
            // 
            this.lblFtpDownloadUrl.AutoSize = true;
            this.lblFtpDownloadUrl.Location = new System.Drawing.Point(12, 102);
            this.lblFtpDownloadUrl.Name = "lblFtpDownloadUrl";
            this.lblFtpDownloadUrl.Text = "FTP下载地址：";
            // 
            // tbFtpDownloadUrl
            // 
            this.tbFtpDownloadUrl.Location = new System.Drawing.Point(120, 99);
            this.tbFtpDownloadUrl.Name = "tbFtpDownloadUrl";
            this.tbFtpDownloadUrl.Size = new System.Drawing.Size(220, 21);
            this.tbFtpDownloadUrl.TabIndex = 3;
            // 
            // lblDownloadPath
            // 
            this.lblDownloadPath.AutoSize = true;
            this.lblDownloadPath.Location = new System.Drawing.Point(12, 130);
            this.lblDownloadPath.Name = "lblDownloadPath";
            this.lblDownloadPath.Text = "下载目录：";
            // 
            // tbDownloadPath
            // 
            this.tbDownloadPath.Location = new System.Drawing.Point(120, 127);
            this.tbDownloadPath.Name = "tbDownloadPath";
            this.tbDownloadPath.Size = new System.Drawing.Size(220, 21);
            this.tbDownloadPath.TabIndex = 4;
            // 
            // lblUploadInterval
            // 
            this.lblUploadInterval.AutoSize = true;
            this.lblUploadInterval.Location = new System.Drawing.Point(12, 158);
            this.lblUploadInterval.Name = "lblUploadInterval";
            this.lblUploadInterval.Text = "上传间隔(毫秒)：";
            // 
            // tbUploadInterval
            // 
            this.tbUploadInterval.Location = new System.Drawing.Point(120, 155);
            this.tbUploadInterval.Name = "tbUploadInterval";
            this.tbUploadInterval.Size = new System.Drawing.Size(220, 21);
            this.tbUploadInterval.TabIndex = 5;
            // 
            // lblCollectInterval
            // 
            this.lblCollectInterval.AutoSize = true;
            this.lblCollectInterval.Location = new System.Drawing.Point(12, 186);
            this.lblCollectInterval.Name = "lblCollectInterval";
            this.lblCollectInterval.Text = "采集间隔(毫秒)：";
            // 
            // tbCollectInterval
            // 
            this.tbCollectInterval.Location = new System.Drawing.Point(120, 183);
            this.tbCollectInterval.Name = "tbCollectInterval";
            this.tbCollectInterval.Size = new System.Drawing.Size(220, 21);
            this.tbCollectInterval.TabIndex = 6;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(192, 219);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(273, 219);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 255);
            this.Controls.Add(this.lblRemoteAddress);
            this.Controls.Add(this.tbRemoteAddress);
            this.Controls.Add(this.lblRemotePort);
            this.Controls.Add(this.tbRemotePort);
            this.Controls.Add(this.lblFtpUploadUrl);
            this.Controls.Add(this.tbFtpUploadUrl);
            this.Controls.Add(this.lblFtpDownloadUrl);
            this.Controls.Add(this.tbFtpDownloadUrl);
            this.Controls.Add(this.lblDownloadPath);
            this.Controls.Add(this.tbDownloadPath);
            this.Controls.Add(this.lblUploadInterval);
            this.Controls.Add(this.tbUploadInterval);
            this.Controls.Add(this.lblCollectInterval);
            this.Controls.Add(this.tbCollectInterval);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SettingsForm";
            this.Text = "系统设置";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblRemoteAddress;
        private System.Windows.Forms.TextBox tbRemoteAddress;
        private System.Windows.Forms.Label lblRemotePort;
        private System.Windows.Forms.TextBox tbRemotePort;
        private System.Windows.Forms.Label lblFtpUploadUrl;
        private System.Windows.Forms.TextBox tbFtpUploadUrl;
        private System.Windows.Forms.Label lblFtpDownloadUrl;
        private System.Windows.Forms.TextBox tbFtpDownloadUrl;
        private System.Windows.Forms.Label lblDownloadPath;
        private System.Windows.Forms.TextBox tbDownloadPath;
        private System.Windows.Forms.Label lblUploadInterval;
        private System.Windows.Forms.TextBox tbUploadInterval;
        private System.Windows.Forms.Label lblCollectInterval;
        private System.Windows.Forms.TextBox tbCollectInterval;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
    }
}
