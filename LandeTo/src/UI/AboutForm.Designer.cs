namespace LandeTo.UI
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbDeviceInfo = new System.Windows.Forms.GroupBox();
            this.rtbDeviceInfo = new System.Windows.Forms.RichTextBoxLink();
            this.lblSoftware = new System.Windows.Forms.Label();
            this.tbVersion = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiCopyTo = new System.Windows.Forms.ToolStripMenuItem();
            this.gbDeviceInfo.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDeviceInfo
            // 
            this.gbDeviceInfo.Controls.Add(this.rtbDeviceInfo);
            this.gbDeviceInfo.Location = new System.Drawing.Point(12, 112);
            this.gbDeviceInfo.Name = "gbDeviceInfo";
            this.gbDeviceInfo.Size = new System.Drawing.Size(429, 213);
            this.gbDeviceInfo.TabIndex = 5;
            this.gbDeviceInfo.TabStop = false;
            this.gbDeviceInfo.Text = "仪器信息";
            // 
            // rtbDeviceInfo
            // 
            this.rtbDeviceInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbDeviceInfo.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.rtbDeviceInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbDeviceInfo.ContextMenuStrip = this.contextMenuStrip1;
            this.rtbDeviceInfo.DetectUrls = true;
            this.rtbDeviceInfo.Location = new System.Drawing.Point(14, 20);
            this.rtbDeviceInfo.Name = "rtbDeviceInfo";
            this.rtbDeviceInfo.ReadOnly = true;
            this.rtbDeviceInfo.Size = new System.Drawing.Size(401, 176);
            this.rtbDeviceInfo.TabIndex = 5;
            this.rtbDeviceInfo.Text = "";
            // 
            // lblSoftware
            // 
            this.lblSoftware.AutoSize = true;
            this.lblSoftware.Font = new System.Drawing.Font("宋体", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblSoftware.Location = new System.Drawing.Point(24, 18);
            this.lblSoftware.Name = "lblSoftware";
            this.lblSoftware.Size = new System.Drawing.Size(142, 22);
            this.lblSoftware.TabIndex = 3;
            this.lblSoftware.Text = "远程管理系统";
            // 
            // tbVersion
            // 
            this.tbVersion.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tbVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbVersion.Location = new System.Drawing.Point(85, 57);
            this.tbVersion.Multiline = true;
            this.tbVersion.Name = "tbVersion";
            this.tbVersion.ReadOnly = true;
            this.tbVersion.Size = new System.Drawing.Size(356, 20);
            this.tbVersion.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 57);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "版本号：";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(366, 83);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // contextMenuStrip1
            //
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.tsmiCopyTo});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 48);
            //
            //tsmiCopyTo
            //
            this.tsmiCopyTo.Name = "tsmiCopyTo";
            this.tsmiCopyTo.Size = new System.Drawing.Size(152, 22);
            this.tsmiCopyTo.Text = "复制到剪贴板";
            this.tsmiCopyTo.Click += new System.EventHandler(this.tsmiCopyTo_Click);
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(453, 332);
            this.Controls.Add(this.gbDeviceInfo);
            this.Controls.Add(this.lblSoftware);
            this.Controls.Add(this.tbVersion);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MinimizeBox = true;
            this.Name = "AboutForm";
            this.Text = "关于";
            this.gbDeviceInfo.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion 组件设计器生成的代码

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbVersion;
        private System.Windows.Forms.Label lblSoftware;
        private System.Windows.Forms.GroupBox gbDeviceInfo;
        private System.Windows.Forms.RichTextBoxLink rtbDeviceInfo;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiCopyTo;
    }
}
