/*
 * Shows one user's stored chat history between two picked dates in a read-only link box, and lets
 * file links there be downloaded or opened. At construction the form wires its ChatHelper to the
 * text box, the link menu and the device ID. SetUser supplies the user and triggers the first
 * load, and the search button reloads for the current picker range. File messages that arrive on
 * other threads are marshalled onto the UI thread and appended through the same helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.UI
{
    public class ChatHistoryForm : ModalForm
    {
        private RichTextBoxLink rtbChats;
        private Panel pnlSearch;
        private DateTimePicker dtpEnd;
        private Label label2;
        private DateTimePicker dtpBegin;
        private Label label1;
        private Button btnSearch;
        private Button btnClose;
        private ContextMenuStrip cmsLink;
        
        /// <summary>
        /// Does all rendering and link-menu handling. Init must have run before any display call.
        /// </summary>
        private ChatHelper helper = new ChatHelper();

        private int userID;
        private string userName;

        private IContainer components = null;
        
        /// <summary>
        /// InitializeComponent must run before Init, because Init hands the controls it creates to
        /// the helper.
        /// </summary>
        public ChatHistoryForm()
        {
            InitializeComponent();
            Init();
        }

        #region Events

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            DisplayChats();
        }

        /// <summary>
        /// Forwarded so the helper can show its download/open menu for the clicked link.
        /// </summary>
        private void rtbChats_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            helper.OnRecvLinkClicked(sender, e);
        }

        private void cmsLink_Opening(object sender, CancelEventArgs e)
        {
            
        }

        #endregion

        #region Windows 窗体设计器生成的代码

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rtbChats = new System.Windows.Forms.RichTextBoxLink();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpBegin = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.cmsLink = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtbChats
            // 
            this.rtbChats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbChats.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.rtbChats.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbChats.DetectUrls = true;
            this.rtbChats.Location = new System.Drawing.Point(12, 64);
            this.rtbChats.Name = "rtbChats";
            this.rtbChats.ReadOnly = true;
            this.rtbChats.Size = new System.Drawing.Size(638, 349);
            this.rtbChats.TabIndex = 11;
            this.rtbChats.Text = "";
            this.rtbChats.LinkClicked += new LinkClickedEventHandler(this.rtbChats_LinkClicked);
            // 
            // pnlSearch
            // 
            this.pnlSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSearch.Controls.Add(this.dtpEnd);
            this.pnlSearch.Controls.Add(this.label2);
            this.pnlSearch.Controls.Add(this.dtpBegin);
            this.pnlSearch.Controls.Add(this.label1);
            this.pnlSearch.Controls.Add(this.btnSearch);
            this.pnlSearch.Location = new System.Drawing.Point(12, 11);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(638, 44);
            this.pnlSearch.TabIndex = 10;
            // 
            // dtpEnd
            // 
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Location = new System.Drawing.Point(281, 12);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new System.Drawing.Size(109, 21);
            this.dtpEnd.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(214, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 8;
            this.label2.Text = "结束时间：";
            // 
            // dtpBegin
            // 
            this.dtpBegin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpBegin.Location = new System.Drawing.Point(81, 10);
            this.dtpBegin.Name = "dtpBegin";
            this.dtpBegin.Size = new System.Drawing.Size(109, 21);
            this.dtpBegin.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "起始时间：";
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(415, 10);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 5;
            this.btnSearch.Text = "查找";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(574, 422);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // cmsLink
            // 
            this.cmsLink.Name = "cmsLink";
            this.cmsLink.Size = new System.Drawing.Size(153, 26);
            this.cmsLink.Opening += new CancelEventHandler(this.cmsLink_Opening);
            // 
            // ChatHistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(661, 455);
            this.Controls.Add(this.rtbChats);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "ChatHistoryForm";
            this.Text = "历史聊天记录";
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private void UpdateTitle()
        {
            // The user ID is zero-padded to five digits: name "abc" with ID 42 gives 聊天记录
            // abc[00042].
            Text = string.Format("聊天记录 {0}[{1:00000}]", userName, userID);
        }

        /// <summary>
        /// Sets the user on both the form and the helper before loading, because the helper needs
        /// the name and ID for titles and downloads. Until this is called, userID is 0.
        /// </summary>
        public void SetUser(int ID, string name)
        {
            userID = ID;
            userName = name;

            helper.UserID = ID;
            helper.UserName = name;

            UpdateTitle();

            DisplayChats();
        }

        public int UserID
        {
            get { return userID; }
        }

        public string UserName
        {
            get { return userName; }
        }

        #region Helper

        private void Init()
        {
            helper.RichTextBoxLink = rtbChats;
            helper.DeviceID = CollectHelper.Instance.ProductInfo.strDeviceID;
            helper.ContextMenuStrip = cmsLink;
            rtbChats.DetectUrls = true;
        }
        
        /// <summary>
        /// Queries the stored chats for userID from the first picker's day to the end of the second
        /// picker's day (DisplayHistoryChats drops their time-of-day parts), and replaces the box
        /// content with them.
        /// </summary>
        private void DisplayChats()
        {
            CollectChatInfo info = new CollectChatInfo();
            List<ChatData> list
                = info.DisplayHistoryChats(userID, dtpBegin.Value, dtpEnd.Value);

            helper.DisplayChats(list);
        }
        
        #endregion


        public void AppendRecvChatFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            if (this.InvokeRequired)
            {
                OnRecvFileCallback OnRecv =
                    new OnRecvFileCallback(AppendRecvChatFile);
                Invoke(OnRecv, new object[] { nIndex, nMsg, strFileName, nUserID });
            }
            else
            {
                helper.AddRecvMsg(1, strFileName, DateTime.Now);
            }
        }

        /// <summary>
        /// Same marshalling as AppendRecvChatFile. The file name is appended as a type-1 sent
        /// message titled with the device ID.
        /// </summary>
        public void AppendSendChatFile(int nIndex, int nMsg, string strFileName, int nUserID)
        {
            if (this.InvokeRequired)
            {
                OnSendFileCallback OnSend =
                    new OnSendFileCallback(AppendSendChatFile);
                Invoke(OnSend, new object[] { nIndex, nMsg, strFileName, nUserID });
            }
            else
            {
                helper.AddSendMsg(1, strFileName, DateTime.Now);
            }
        }
    }
}
