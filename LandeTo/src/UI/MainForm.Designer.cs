namespace LandeTo.UI
{
	partial class MainForm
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
            this.components = new System.ComponentModel.Container();
            this.ContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mmiAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiRegistry = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiChat = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiSysNotify = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiState = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiErrorTest = new System.Windows.Forms.ToolStripMenuItem();
            this.数据库操作错误ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.程序执行错误ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.数据上传错误ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.tmSysTray = new System.Windows.Forms.Timer(this.components);
            this.ContextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMenuStrip1
            // 
            this.ContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mmiAbout,
            this.mmiRegistry,
            this.mmiSettings,
            this.mmiChat,
            this.mmiSysNotify,
            this.mmiState,
            this.mmiErrorTest});
            this.ContextMenuStrip1.Name = "ContextMenuStrip1";
            this.ContextMenuStrip1.Size = new System.Drawing.Size(153, 180);
            this.ContextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1_Opening);
            this.ContextMenuStrip1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ContextMenuStrip1_PreviewKeyDown);
            // 
            // mmiAbout
            // 
            this.mmiAbout.Name = "mmiAbout";
            this.mmiAbout.Size = new System.Drawing.Size(152, 22);
            this.mmiAbout.Text = "关于";
            this.mmiAbout.Click += new System.EventHandler(this.mmiAbout_Click);
            // 
            // mmiRegistry
            // 
            this.mmiRegistry.Name = "mmiRegistry";
            this.mmiRegistry.Size = new System.Drawing.Size(152, 22);
            this.mmiRegistry.Text = "远程登记";
            this.mmiRegistry.Click += new System.EventHandler(this.mmiRegistry_Click);
            // 
            // mmiSettings
            // 
            this.mmiSettings.Name = "mmiSettings";
            this.mmiSettings.Size = new System.Drawing.Size(152, 22);
            this.mmiSettings.Text = "系统设置";
            this.mmiSettings.Visible = false;
            this.mmiSettings.Click += new System.EventHandler(this.mmiSettings_Click);
            // 
            // mmiChat
            // 
            this.mmiChat.Enabled = false;
            this.mmiChat.Name = "mmiChat";
            this.mmiChat.Size = new System.Drawing.Size(152, 22);
            this.mmiChat.Text = "联系客服";
            this.mmiChat.Visible = false;
            this.mmiChat.Click += new System.EventHandler(this.mmiChat_Click);
            // 
            // mmiSysNotify
            // 
            this.mmiSysNotify.Name = "mmiSysNotify";
            this.mmiSysNotify.Size = new System.Drawing.Size(152, 22);
            this.mmiSysNotify.Text = "系统通知";
            this.mmiSysNotify.Visible = false;
            this.mmiSysNotify.Click += new System.EventHandler(this.mmiSysNotify_Click);
            // 
            // mmiState
            // 
            this.mmiState.Name = "mmiState";
            this.mmiState.Size = new System.Drawing.Size(152, 22);
            this.mmiState.Text = "设备状态";
            this.mmiState.Click += new System.EventHandler(this.mmiState_Click);
            // 
            // mmiErrorTest
            // 
            this.mmiErrorTest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.数据库操作错误ToolStripMenuItem,
            this.程序执行错误ToolStripMenuItem,
            this.数据上传错误ToolStripMenuItem});
            this.mmiErrorTest.Name = "mmiErrorTest";
            this.mmiErrorTest.Size = new System.Drawing.Size(152, 22);
            this.mmiErrorTest.Text = "错误测试";
            this.mmiErrorTest.Visible = false;
            // 
            // 数据库操作错误ToolStripMenuItem
            // 
            this.数据库操作错误ToolStripMenuItem.Name = "数据库操作错误ToolStripMenuItem";
            this.数据库操作错误ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.数据库操作错误ToolStripMenuItem.Text = "数据库操作错误";
            this.数据库操作错误ToolStripMenuItem.Click += new System.EventHandler(this.数据库操作错误ToolStripMenuItem_Click);
            // 
            // 程序执行错误ToolStripMenuItem
            // 
            this.程序执行错误ToolStripMenuItem.Name = "程序执行错误ToolStripMenuItem";
            this.程序执行错误ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.程序执行错误ToolStripMenuItem.Text = "程序执行错误";
            this.程序执行错误ToolStripMenuItem.Click += new System.EventHandler(this.程序执行错误ToolStripMenuItem_Click);
            // 
            // 数据上传错误ToolStripMenuItem
            // 
            this.数据上传错误ToolStripMenuItem.Name = "数据上传错误ToolStripMenuItem";
            this.数据上传错误ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.数据上传错误ToolStripMenuItem.Text = "数据上传错误";
            this.数据上传错误ToolStripMenuItem.Click += new System.EventHandler(this.数据上传错误ToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.ContextMenuStrip1;
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // tmSysTray
            // 
            this.tmSysTray.Enabled = true;
            this.tmSysTray.Interval = 1000;
            this.tmSysTray.Tick += new System.EventHandler(this.tmSysTray_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(287, 262);
            this.Name = "MainForm";
            this.Text = "MainForm";
            this.ContextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ContextMenuStrip ContextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem mmiAbout;
		private System.Windows.Forms.ToolStripMenuItem mmiRegistry;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ToolStripMenuItem mmiSettings;
		private System.Windows.Forms.ToolStripMenuItem mmiChat;
		private System.Windows.Forms.Timer tmSysTray;
		private System.Windows.Forms.ToolStripMenuItem mmiSysNotify;
		private System.Windows.Forms.ToolStripMenuItem mmiState;
		private System.Windows.Forms.ToolStripMenuItem mmiErrorTest;
		private System.Windows.Forms.ToolStripMenuItem 数据库操作错误ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 程序执行错误ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 数据上传错误ToolStripMenuItem;
	}
}
