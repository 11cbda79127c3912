/*
 * Lists monitoring users with a five-digit ID, a name and an online/offline state. It opens or
 * reuses the chat window for the selected user on double-click or from the context menu. Rows are
 * rebuilt from FormHelper's shared user list, so row order matches that list and CreateChatForm
 * maps a row index straight back into it. A static flag means only the first instance in the
 * process asks the business layer for a fresh user list. RefreshUsers is the entry point that
 * redraws the rows from any thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.UI
{
    public class ChatUserForm : ModalForm
    {
        private ListView lvUserList;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem mmiRefresh;
        private ToolStripMenuItem mmiCreateChat;

        /// <summary>
        /// Shared by all instances, so the GetUserList request in Init is sent once per process.
        /// Later forms show only what FormHelper.RefreshUsers loads, unless the refresh item is
        /// chosen.
        /// </summary>
        private static bool syncUserFlag = false;
        
        private IContainer components = null;
       
        public ChatUserForm()
        {
            InitializeComponent();
            Init();
        }

        #region Events

        private void lvUserList_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void lvUserList_DoubleClick(object sender, EventArgs e)
        {
            CreateChatForm();
        }

        private void mmiRefresh_Click(object sender, EventArgs e)
        {
            SyncUsers();
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {

        }

        private void mmiCreateChat_Click(object sender, EventArgs e)
        {
            CreateChatForm();
        }

        #endregion

        #region 清理所有正在使用的资源。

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
            this.lvUserList = new System.Windows.Forms.ListView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mmiRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mmiCreateChat = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvUserList
            // 
            this.lvUserList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvUserList.ContextMenuStrip = this.contextMenuStrip1;
            this.lvUserList.Location = new System.Drawing.Point(12, 12);
            this.lvUserList.MultiSelect = false;
            this.lvUserList.Name = "lvUserList";
            this.lvUserList.Size = new System.Drawing.Size(286, 363);
            this.lvUserList.TabIndex = 0;
            this.lvUserList.UseCompatibleStateImageBehavior = false;
            this.lvUserList.SelectedIndexChanged += new System.EventHandler(this.lvUserList_SelectedIndexChanged);
            this.lvUserList.DoubleClick += new EventHandler(this.lvUserList_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mmiRefresh,
            this.mmiCreateChat});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 70);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mmiRefresh
            // 
            this.mmiRefresh.Name = "mmiRefresh";
            this.mmiRefresh.Size = new System.Drawing.Size(152, 22);
            this.mmiRefresh.Text = "刷新";
            this.mmiRefresh.Click += new System.EventHandler(this.mmiRefresh_Click);
            // 
            // mmiCreateChat
            // 
            this.mmiCreateChat.Name = "mmiCreateChat";
            this.mmiCreateChat.Size = new System.Drawing.Size(152, 22);
            this.mmiCreateChat.Text = "发起聊天";
            this.mmiCreateChat.Click += new System.EventHandler(this.mmiCreateChat_Click);
            // 
            // ChatUserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(311, 387);
            this.Controls.Add(this.lvUserList);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "ChatUserForm";
            this.Text = "用户列表";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Helper

        /// <summary>
        /// The columns must exist before DisplayUsers adds rows with three sub-items.
        /// </summary>
        private void Init()
        {
            InitUserList();
            DisplayUsers();

            if (!syncUserFlag)
            {
                syncUserFlag = true;
                SyncUsers();
            }
        }
        
        private void InitUserList()
        {
            lvUserList.GridLines = true;
            lvUserList.FullRowSelect = true;
            lvUserList.View = View.Details;
            lvUserList.Scrollable = true;
            lvUserList.MultiSelect = false;
            lvUserList.HeaderStyle = ColumnHeaderStyle.Clickable;
            lvUserList.Visible = true;

            ColumnHeader header =
                lvUserList.Columns.Add("ID");
            header.Name = "UserID";
            header.Width = 70;
            header.TextAlign = HorizontalAlignment.Center;
            header =
                lvUserList.Columns.Add("用户名");
            header.Name = "UserName";
            header.Width = 100;
            header.TextAlign = HorizontalAlignment.Center;
            header =
                lvUserList.Columns.Add("状态");
            header.Name = "Status";
            header.Width = 70;
            header.TextAlign = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Chat creation is disabled while the list is empty; refresh stays available.
        /// </summary>
        private void EnabledControls()
        {
            mmiCreateChat.Enabled = lvUserList.Items.Count > 0;
        }


        /// <summary>
        /// Reloads FormHelper.UserList and rebuilds every row from it in the same order. Example:
        /// ID 7 with status 1 shows 00007, the name and 在线; any status other than 1 shows 离线.
        /// </summary>
        private void DisplayUsers()
        {
            FormHelper.RefreshUsers();

            if (lvUserList.Items.Count > 0)
                lvUserList.Items.Clear();

            ListViewItem lvi;
            for (int i = 0; i < FormHelper.UserList.Count; ++i)
            {
                lvi = new ListViewItem();
                lvi.SubItems[0].Text = string.Format("{0:00000}", FormHelper.UserList[i].nUserID);
                lvi.SubItems.Add(FormHelper.UserList[i].strUserName);

                if (1 == FormHelper.UserList[i].nStatus)
                {
                    lvi.SubItems.Add("在线");
                }
                else
                {
                    lvi.SubItems.Add("离线");
                }

                lvUserList.Items.Add(lvi);
            }

            EnabledControls();
        }

        /// <summary>
        /// Safe to call from another thread in the sense that it then re-invokes itself on the UI
        /// thread through Invoke, with no arguments, and blocks until the rows are rebuilt.
        /// </summary>
        public void RefreshUsers()
        {
            if (this.InvokeRequired)
            {
                ClientBusin.OnUserChangeCallback OnResp =
                    new ClientBusin.OnUserChangeCallback(RefreshUsers);
                Invoke(OnResp, new object[] { });
            }
            else
            {
                DisplayUsers();
            }
        }

        /// <summary>
        /// Returns quietly when nothing is selected. The row index is used as an index into
        /// FormHelper.UserList, which holds only while the rows were built from that same list by
        /// DisplayUsers.
        /// </summary>
        private void CreateChatForm()
        {
            if (0 == lvUserList.SelectedIndices.Count)
                return;
            int nUserID = FormHelper.UserList[lvUserList.SelectedItems[0].Index].nUserID;

            FormHelper.GetChatForm(nUserID);
        }

        /// <summary>
        /// Only issues the request to the business layer. In this form, the rows change only when
        /// DisplayUsers runs again.
        /// </summary>
        private void SyncUsers()
        {
            CollectHelper.Instance.CltManager.Busin.GetUserList();
        }

        
        #endregion
    }
}
