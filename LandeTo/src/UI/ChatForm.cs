/*
 * Provides the chat window with one remote user. Text and files are sent through
 * CollectHelper.Instance.CltManager.Busin, and received messages, history and status lines are
 * shown in rtbRecv through a ChatHelper. Network callbacks can arrive on other threads; each
 * public entry point moves itself onto the UI thread with Invoke before touching controls.
 * File-transfer reports drive progressBar1 and add a failure line when a transfer is aborted or
 * fails. SetUser must run before chatting, because IsCanChat rejects a zero user ID or an empty
 * name.
 */
namespace LandeTo.UI
{
    using LandeTo.Business;
    using LandeTo.Business.Collect;
    using RMCommon;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class ChatForm : ModalForm
    {
        private Button btnBrowse;
        private Button btnSendFile;
        private Button btnSendText;
        private IContainer components = null;
        private ContextMenuStrip cmsLink;
        private ContextMenuStrip cmsRecv;
        /// <summary>
        /// Shared renderer for the receive box. Init binds it to rtbRecv, the device ID and
        /// cmsLink, and SetUser gives it the user; every message shown in this form goes through
        /// it.
        /// </summary>
        private ChatHelper helper = new ChatHelper();
        private Label label1;
        private Label label2;
        private ToolStripMenuItem mmiChatHistory;
        private ToolStripMenuItem mmiFileMonitor;
        private OpenFileDialog openFileDialog1;
        private Panel pnlClient;
        private ProgressBar progressBar1;
        private RichTextBoxLink rtbRecv;
        private TextBox tbSendFile;
        private TextBox tbSendText;
        private int userID;
        private string userName;

        public ChatForm()
        {
            this.InitializeComponent();
            this.Init();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.tbSendFile.Text = this.openFileDialog1.FileName;
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            this.SendText();
        }

        private void btnSendFile_Click(object sender, EventArgs e)
        {
            this.SendFile();
        }

        public void ChatClear()
        {
            this.rtbRecv.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the recent chat records stored for the current userID and lets the helper display
        /// them.
        /// </summary>
        private void DisplayRecentChats()
        {
            CollectChatInfo info = new CollectChatInfo();
            List<ChatData> datas = info.DisplayRecentChats(this.userID);
            this.helper.DisplayChats(datas);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.openFileDialog1 = new OpenFileDialog();
            this.cmsRecv = new ContextMenuStrip(this.components);
            this.mmiFileMonitor = new ToolStripMenuItem();
            this.mmiChatHistory = new ToolStripMenuItem();
            this.pnlClient = new Panel();
            this.label2 = new Label();
            this.tbSendText = new TextBox();
            this.btnSendFile = new Button();
            this.btnBrowse = new Button();
            this.tbSendFile = new TextBox();
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.btnSendText = new Button();
            this.rtbRecv = new RichTextBoxLink();
            this.cmsLink = new ContextMenuStrip(this.components);
            this.cmsRecv.SuspendLayout();
            this.pnlClient.SuspendLayout();
            base.SuspendLayout();
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Multiselect = true;
            this.cmsRecv.Items.AddRange(new ToolStripItem[] { this.mmiFileMonitor, this.mmiChatHistory });
            this.cmsRecv.Name = "contextMenuStrip1";
            this.cmsRecv.Size = new System.Drawing.Size(153, 70);
            this.cmsRecv.Text = "-";
            this.mmiFileMonitor.Name = "mmiFileMonitor";
            this.mmiFileMonitor.Size = new System.Drawing.Size(152, 22);
            this.mmiFileMonitor.Text = "文件监控";
            this.mmiFileMonitor.Click += new EventHandler(this.mmiFileMonitor_Click);
            this.mmiChatHistory.Name = "mmiChatHistory";
            this.mmiChatHistory.Size = new System.Drawing.Size(152, 22);
            this.mmiChatHistory.Text = "历史记录";
            this.mmiChatHistory.Click += new EventHandler(this.mmiChatHistory_Click);
            this.pnlClient.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlClient.BorderStyle = BorderStyle.FixedSingle;
            this.pnlClient.Controls.Add(this.label2);
            this.pnlClient.Controls.Add(this.tbSendText);
            this.pnlClient.Controls.Add(this.btnSendFile);
            this.pnlClient.Controls.Add(this.btnBrowse);
            this.pnlClient.Controls.Add(this.tbSendFile);
            this.pnlClient.Controls.Add(this.label1);
            this.pnlClient.Controls.Add(this.progressBar1);
            this.pnlClient.Controls.Add(this.btnSendText);
            this.pnlClient.Controls.Add(this.rtbRecv);
            this.pnlClient.Location = new System.Drawing.Point(2, 1);
            this.pnlClient.Name = "pnlClient";
            this.pnlClient.Size = new System.Drawing.Size(509, 326);
            this.pnlClient.TabIndex = 51;
            this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 298);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 62;
            this.label2.Text = "文件：";
            this.tbSendText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbSendText.Location = new System.Drawing.Point(56, 266);
            this.tbSendText.Name = "tbSendText";
            this.tbSendText.Size = new System.Drawing.Size(361, 21);
            this.tbSendText.TabIndex = 61;
            this.btnSendFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSendFile.Location = new System.Drawing.Point(423, 295);
            this.btnSendFile.Name = "btnSendFile";
            this.btnSendFile.Size = new System.Drawing.Size(75, 23);
            this.btnSendFile.TabIndex = 60;
            this.btnSendFile.Text = "发送文件";
            this.btnSendFile.UseVisualStyleBackColor = true;
            this.btnSendFile.Click += new EventHandler(this.btnSendFile_Click);
            this.btnBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnBrowse.Location = new System.Drawing.Point(366, 295);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(51, 23);
            this.btnBrowse.TabIndex = 59;
            this.btnBrowse.Text = "浏览";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.tbSendFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbSendFile.Location = new System.Drawing.Point(56, 295);
            this.tbSendFile.Name = "tbSendFile";
            this.tbSendFile.Size = new System.Drawing.Size(304, 21);
            this.tbSendFile.TabIndex = 58;
            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 270);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 57;
            this.label1.Text = "文本：";
            this.progressBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar1.Location = new System.Drawing.Point(11, 252);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(485, 10);
            this.progressBar1.TabIndex = 56;
            this.progressBar1.Visible = false;
            this.btnSendText.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSendText.Font = new System.Drawing.Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.btnSendText.Location = new System.Drawing.Point(423, 266);
            this.btnSendText.Name = "btnSendText";
            this.btnSendText.Size = new System.Drawing.Size(75, 23);
            this.btnSendText.TabIndex = 53;
            this.btnSendText.Text = "发送";
            this.btnSendText.UseVisualStyleBackColor = true;
            this.btnSendText.Click += new EventHandler(this.btnSend_Click);
            this.rtbRecv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.rtbRecv.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.rtbRecv.ContextMenuStrip = this.cmsRecv;
            this.rtbRecv.DetectUrls = true;
            this.rtbRecv.ImeMode = ImeMode.NoControl;
            this.rtbRecv.Location = new System.Drawing.Point(11, 10);
            this.rtbRecv.Name = "rtbRecv";
            this.rtbRecv.ReadOnly = true;
            this.rtbRecv.Size = new System.Drawing.Size(485, 240);
            this.rtbRecv.TabIndex = 51;
            this.rtbRecv.Text = "";
            this.rtbRecv.LinkClicked += new LinkClickedEventHandler(this.rtbRecv_LinkClicked);
            this.cmsLink.Name = "cmsLink";
            this.cmsLink.Size = new System.Drawing.Size(61, 4);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(513, 332);
            base.Controls.Add(this.pnlClient);
            base.MaximizeBox = true;
            base.MinimizeBox = true;
            base.Name = "ChatForm";
            this.Text = "联系客服";
            this.cmsRecv.ResumeLayout(false);
            this.pnlClient.ResumeLayout(false);
            this.pnlClient.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Runs after InitializeComponent because it hands the helper controls that
        /// InitializeComponent creates.
        /// </summary>
        private void Init()
        {
            this.helper.RichTextBoxLink = this.rtbRecv;
            this.helper.DeviceID = CollectHelper.Instance.ProductInfo.strDeviceID;
            this.helper.ContextMenuStrip = this.cmsLink;
            this.rtbRecv.DetectUrls = true;
        }

        /// <summary>
        /// Checks run in this order, and the first failure shows its message and returns false: a
        /// user is set, the product has a device ID, collection is active, and the client is
        /// connected.
        /// </summary>
        private bool IsCanChat()
        {
            if ((this.userID == 0) || string.IsNullOrEmpty(this.userName))
            {
                MessageBox.Show("用户信息错误！");
                return false;
            }
            if (string.IsNullOrEmpty(CollectHelper.Instance.ProductInfo.strDeviceID))
            {
                MessageBox.Show("仪器ID信息错误！");
                return false;
            }
            if (!CollectHelper.Instance.Active)
            {
                MessageBox.Show("请先启动数据采集接口！");
                return false;
            }
            if (!CollectHelper.Instance.Connected)
            {
                MessageBox.Show("请检查网络连接是否正常！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts drags that carry file paths, showing the link cursor, and refuses every other
        /// data format.
        /// </summary>
        private void lvSendFiles_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Link;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void mmiChatHistory_Click(object sender, EventArgs e)
        {
            this.ShowHistoryForm();
        }

        private void mmiFileMonitor_Click(object sender, EventArgs e)
        {
            FormHelper.GetChatFileForm(this.userID);
        }

        /// <summary>
        /// Reloads the recent chats from storage, then restores a minimized window and brings it to
        /// the front so the update is seen.
        /// </summary>
        public void RefreshChats(int nUserID)
        {
            if (base.InvokeRequired)
            {
                ClientBusin.OnRemoteChatCallback method = new ClientBusin.OnRemoteChatCallback(this.RefreshChats);
                base.Invoke(method, new object[] { nUserID });
            }
            else
            {
                this.DisplayRecentChats();
                if (FormWindowState.Minimized == base.WindowState)
                {
                    base.WindowState = FormWindowState.Normal;
                }
                base.Show();
                base.BringToFront();
            }
        }

        private void rtbRecv_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            this.helper.OnRecvLinkClicked(sender, e);
        }

        /// <summary>
        /// Only checks that the typed path exists before handing it to the business layer. Nothing
        /// is written to the chat view here; on success only the path box is cleared, and on
        /// failure the path is kept so it can be retried.
        /// </summary>
        public bool SendFile()
        {
            if (!File.Exists(this.tbSendFile.Text))
            {
                MessageBox.Show("请检查文件路径是否正确！");
                this.tbSendFile.Focus();
                return false;
            }
            if (!CollectHelper.Instance.CltManager.Busin.SendChatFile(this.tbSendFile.Text, this.userID))
            {
                MessageBox.Show("发送失败！");
                return false;
            }
            this.tbSendFile.Clear();
            return true;
        }

        /// <summary>
        /// The empty check tests Length only, so text made only of spaces is still sent. The
        /// message is echoed locally only after SendChat reports success.
        /// </summary>
        public bool SendText()
        {
            if (!this.IsCanChat())
            {
                return false;
            }
            string content = this.tbSendText.Text;
            if (content.Length == 0)
            {
                MessageBox.Show("请输入内容！");
                this.tbSendText.Focus();
                return false;
            }
            if (!CollectHelper.Instance.CltManager.Busin.SendChat(content, this.userID))
            {
                MessageBox.Show("发送失败！");
                return false;
            }
            // Type 0 marks plain text; the file methods in this class pass 1 for file names.
            this.helper.AddSendMsg(0, content);
            this.tbSendText.Clear();
            this.tbSendText.Focus();
            return true;
        }

        /// <summary>
        /// The helper gets the user before RefreshChats, so the reloaded history and later messages
        /// belong to the new user. Calling SetUser also shows the window.
        /// </summary>
        public void SetUser(int nUserID, string strUserName)
        {
            this.userID = nUserID;
            this.userName = strUserName;
            this.helper.UserID = nUserID;
            this.helper.UserName = strUserName;
            this.UpdateTitle();
            this.RefreshChats(nUserID);
        }

        private void ShowHistoryForm()
        {
            ChatHistoryForm form = new ChatHistoryForm();
            form.SetUser(this.userID, this.userName);
            form.ShowDialog();
        }

        /// <summary>
        /// Both normal and failure transfer reports end in UpdateFile, which decides what to show
        /// from the work status.
        /// </summary>
        public void SyncFileWork(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
        {
            if (base.InvokeRequired)
            {
                OnSafeFileWorkCallback method = new OnSafeFileWorkCallback(this.SyncFileWork);
                base.Invoke(method, new object[] { nIndex, nMsg, fwd, nUserID });
            }
            else
            {
                this.UpdateFile(fwd, nUserID);
            }
        }

        public void SyncFileWorkFailed(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
        {
            if (base.InvokeRequired)
            {
                OnSafeFileWorkFailedCallback method = new OnSafeFileWorkFailedCallback(this.SyncFileWorkFailed);
                base.Invoke(method, new object[] { nIndex, nMsg, fwd, nUserID });
            }
            else
            {
                this.UpdateFile(fwd, nUserID);
            }
        }

        /// <summary>
        /// In a terminal state the bar is hidden. A normal end adds nothing to the chat; an abort
        /// or failure adds a line naming the file: the URL's file name for downloads, the local
        /// path for uploads. Any other work type adds nothing.
        /// </summary>
        private void UpdateFile(FileWorkData fwd, int nUserID)
        {
            FileWorkStatus workStatus = (FileWorkStatus) fwd.WorkStatus;
            if (((FileWorkStatus.fwsWorkEnd == workStatus) || (FileWorkStatus.fwsWorkAbort == workStatus)) || (FileWorkStatus.fwsWorkFailed == workStatus))
            {
                this.progressBar1.Visible = false;
                if (workStatus != FileWorkStatus.fwsWorkEnd)
                {
                    string strMsg;
                    switch (((FileWorkType) fwd.WorkType))
                    {
                        case FileWorkType.fwtDownload:
                            strMsg = string.Format("接收文件失败：{0}", Path.GetFileName(fwd.strUrl));
                            this.helper.AddRecvMsg(0, strMsg, DateTime.Now);
                            break;

                        case FileWorkType.fwtUpload:
                            strMsg = string.Format("发送文件失败：{0}", fwd.strPath);
                            this.helper.AddRecvMsg(0, strMsg, DateTime.Now);
                            break;
                    }
                }
            }
            else
            {
                this.progressBar1.Visible = true;
                // Maximum is set before Value because ProgressBar throws if Value falls outside
                // Minimum to Maximum. Example: 200 of 400 shows the bar half full.
                this.progressBar1.Maximum = (int) fwd.nWorkCountMax;
                this.progressBar1.Value = (int) fwd.nWorkCount;
            }
        }

        /// <summary>
        /// Shows a received message with its own data type and stored save time, then raises the
        /// window as RefreshChats does.
        /// </summary>
        public void AppendRecvChat(int nUserID, ChatInfo ci)
        {
            if (base.InvokeRequired)
            {
                ClientBusin.OnRemoteOnlineChatCallback method = new ClientBusin.OnRemoteOnlineChatCallback(this.AppendRecvChat);
                base.Invoke(method, new object[] { nUserID, ci });
            }
            else
            {
                this.helper.AddRecvMsg(ci.nDataType, ci.strMsg, CommonFunc.Time_tToDateTime(ci.nSaveTime));
                if (FormWindowState.Minimized == base.WindowState)
                {
                    base.WindowState = FormWindowState.Normal;
                }
                base.Show();
                base.BringToFront();
            }
        }

        /// <summary>
        /// Received and sent file notices are tagged with type 1 and stamped with the local time of
        /// the callback, not with a time from the sender.
        /// </summary>
        public void AppendRecvChatFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            if (base.InvokeRequired)
            {
                OnRecvFileCallback method = new OnRecvFileCallback(this.AppendRecvChatFile);
                base.Invoke(method, new object[] { nIndex, nMsg, strFileName, nUserID });
            }
            else
            {
                this.helper.AddRecvMsg(1, strFileName, DateTime.Now);
            }
        }

        public void AppendSendChatFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            if (base.InvokeRequired)
            {
                OnSendFileCallback method = new OnSendFileCallback(this.AppendSendChatFile);
                base.Invoke(method, new object[] { nIndex, nMsg, strFileName, nUserID });
            }
            else
            {
                this.helper.AddSendMsg(1, strFileName, DateTime.Now);
            }
        }

        /// <summary>
        /// The ID is padded to five digits, so a user named Li with ID 42 gets the title suffix
        /// "Li[00042]".
        /// </summary>
        private void UpdateTitle()
        {
            this.Text = string.Format("在线聊天 {0}[{1:00000}]", this.userName, this.userID);
        }

        public int UserID
        {
            get
            {
                return this.userID;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        public delegate void DelegateRefreshStatus();
    }
}
