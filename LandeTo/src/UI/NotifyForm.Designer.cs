namespace LandeTo.UI
{
    partial class NotifyForm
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
            this.btnNotifyHistory = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.rtbNotify = new System.Windows.Forms.RichTextBoxLink();
            this.SuspendLayout();
            // 
            // btnNotifyHistory
            // 
            this.btnNotifyHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNotifyHistory.Location = new System.Drawing.Point(312, 358);
            this.btnNotifyHistory.Name = "btnNotifyHistory";
            this.btnNotifyHistory.Size = new System.Drawing.Size(75, 23);
            this.btnNotifyHistory.TabIndex = 1;
            this.btnNotifyHistory.Text = "查看历史";
            this.btnNotifyHistory.UseVisualStyleBackColor = true;
            this.btnNotifyHistory.Click += new System.EventHandler(this.btnNotifyHistory_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(393, 358);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // rtbNotify
            // 
            this.rtbNotify.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbNotify.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.rtbNotify.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbNotify.DetectUrls = true;
            this.rtbNotify.Location = new System.Drawing.Point(12, 12);
            this.rtbNotify.Name = "rtbNotify";
            this.rtbNotify.ReadOnly = true;
            this.rtbNotify.Size = new System.Drawing.Size(456, 339);
            this.rtbNotify.TabIndex = 3;
            this.rtbNotify.Text = "";
            this.rtbNotify.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtbNotify_LinkClicked);
            // 
            // NotifyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 392);
            this.Controls.Add(this.rtbNotify);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnNotifyHistory);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "NotifyForm";
            this.Text = "系统通知";
            this.Load += new System.EventHandler(this.NotifyForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnNotifyHistory;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.RichTextBoxLink rtbNotify;
    }
}
