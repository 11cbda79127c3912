/*
 * Keeps a live table of one user's file uploads and downloads, one row per transfer keyed by its
 * serial number. Transfer callbacks may arrive on any thread; SyncFileWork and SyncFileWorkFailed
 * move them onto the UI thread and both go through UpdateWork. UpdateWork finds the row by serial,
 * adds it if it is not there, then rewrites its progress cell. A row is removed as soon as a
 * report marks the transfer ended, aborted or failed. The "Serial" column is both displayed and
 * searched, so the text written by AddFile must stay parseable by FindWork.
 */
namespace LandeTo.UI
{
    using LandeTo.Business;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class ChatFileForm : ModalForm
    {
        private IContainer components = null;
        private ImageList imageList1;
        private VirtualListView lvFileList;
        private int userID;
        private string userName;

        public ChatFileForm()
        {
            this.InitializeComponent();
            this.Init();
        }

        /// <summary>
        /// Builds one row and appends it as a one-item batch. The type text and ImageIndex follow
        /// the image list order set in InitializeComponent: 0 for the error icon (any type other
        /// than upload or download), 1 for upload, 2 for download.
        /// </summary>
        private void AddFile(FileWorkData fwd, int nUserID)
        {
            List<ListViewItem> collection = new List<ListViewItem>();
            ListViewItem item = new ListViewItem();
            FileWorkType workType = (FileWorkType) fwd.WorkType;
            if (workType != FileWorkType.fwtUpload)
            {
                if (workType == FileWorkType.fwtDownload)
                {
                    item.SubItems[0].Text = "下载";
                    item.ImageIndex = 2;
                }
                else
                {
                    item.SubItems[0].Text = "未知";
                    item.ImageIndex = 0;
                }
            }
            else
            {
                item.SubItems[0].Text = "上传";
                item.ImageIndex = 1;
            }
            // Pads the serial to five digits, so 42 becomes "00042"; FindWork's Convert.ToInt32
            // turns that back into 42.
            item.SubItems.Add(string.Format("{0:00000}", fwd.nSerial));
            // The division is in float, so a zero nWorkCountMax gives a non-finite value rather
            // than an exception. Example: 30 of 120 gives 25, shown as "25%"; the "00." format
            // keeps at least two digits, so 5 shows as "05%" and 100 as "100%".
            double percent = (float) fwd.nWorkCount / fwd.nWorkCountMax * 100f;
            item.SubItems.Add(string.Format("{0:00.}%", percent));
            item.SubItems.Add(fwd.strPath);
            collection.Add(item);
            this.lvFileList.AppendListViewItem(collection);
        }

        public void ClearFiles()
        {
            this.lvFileList.ClearAllItem();
        }

        /// <summary>
        /// A serial with no row is ignored; otherwise the cached item at the found index is
        /// removed.
        /// </summary>
        public void DeleteFile(int nSerial)
        {
            int index = this.FindWork(nSerial);
            if (-1 != index)
            {
                List<ListViewItem> items = new List<ListViewItem>();
                items.Add(this.lvFileList.CurrentCacheItems[index]);
                this.lvFileList.RemoveListViewItem(items);
            }
        }

        /// <summary>
        /// Scans the cached rows in order and returns the index of the first whose "Serial" cell
        /// parses to nSerial, or -1 if none matches.
        /// </summary>
        private int FindWork(int nSerial)
        {
            for (int i = 0; i < this.lvFileList.CurrentCacheItems.Count; i++)
            {
                if (nSerial == Convert.ToInt32(this.lvFileList.GetListItemValue(i, "Serial")))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChatFileForm));
            this.lvFileList = new VirtualListView();
            this.imageList1 = new ImageList(this.components);
            base.SuspendLayout();
            this.lvFileList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvFileList.Location = new System.Drawing.Point(12, 12);
            this.lvFileList.Name = "lvFileList";
            this.lvFileList.Size = new System.Drawing.Size(475, 265);
            this.lvFileList.SmallImageList = this.imageList1;
            this.lvFileList.TabIndex = 0;
            this.lvFileList.UseCompatibleStateImageBehavior = false;
            this.lvFileList.VirtualMode = true;
            this.imageList1.ImageStream = (ImageListStreamer) resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Chat_Error.ICO");
            this.imageList1.Images.SetKeyName(1, "Chat_Upload.gif");
            this.imageList1.Images.SetKeyName(2, "Chat_Download.gif");
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(503, 288);
            base.Controls.Add(this.lvFileList);
            base.MaximizeBox = true;
            base.MinimizeBox = true;
            base.Name = "ChatFileForm";
            this.Text = "文件监控";
            base.ResumeLayout(false);
        }

        private void Init()
        {
            this.InitFileList();
        }

        /// <summary>
        /// The column Names "Type", "Serial", "Work" and "File" are the keys that GetListItemValue
        /// and SetListItemValue use elsewhere in this class, so renaming one breaks those lookups.
        /// </summary>
        private void InitFileList()
        {
            this.lvFileList.GridLines = true;
            this.lvFileList.FullRowSelect = true;
            this.lvFileList.View = System.Windows.Forms.View.Details;
            this.lvFileList.Scrollable = true;
            this.lvFileList.MultiSelect = true;
            this.lvFileList.HeaderStyle = ColumnHeaderStyle.Clickable;
            this.lvFileList.Visible = true;
            ColumnHeader header = this.lvFileList.Columns.Add("类型");
            header.Name = "Type";
            header.Width = 80;
            header.TextAlign = HorizontalAlignment.Left;
            header = this.lvFileList.Columns.Add("流水号");
            header.Name = "Serial";
            header.Width = 80;
            header.TextAlign = HorizontalAlignment.Left;
            header = this.lvFileList.Columns.Add("进度");
            header.Name = "Work";
            header.Width = 80;
            header.TextAlign = HorizontalAlignment.Left;
            header = this.lvFileList.Columns.Add("文件");
            header.Name = "File";
            header.Width = 200;
            header.TextAlign = HorizontalAlignment.Left;
        }

        public void SetUser(int nUserID, string strUserName)
        {
            this.userID = nUserID;
            this.userName = strUserName;
            this.UpdateTitle();
        }

        public void SyncFileWork(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
        {
            // Invoke blocks until the UI thread has run the same method again; on that thread
            // InvokeRequired is false, so the else branch does the work.
            if (base.InvokeRequired)
            {
                OnSafeFileWorkCallback method = new OnSafeFileWorkCallback(this.SyncFileWork);
                base.Invoke(method, new object[] { nIndex, nMsg, fwd, nUserID });
            }
            else
            {
                this.UpdateWork(fwd, nUserID);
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
                this.UpdateWorkFailed(fwd, nUserID);
            }
        }

        /// <summary>
        /// Rewrites the "Work" cell with the same percentage formula as AddFile. For a transfer in
        /// a terminal state, the progress is written first and the row is deleted afterwards.
        /// </summary>
        private void UpdateFile(int nIndex, FileWorkData fwd, int nUserID)
        {
            double percent = (float) fwd.nWorkCount / fwd.nWorkCountMax * 100f;
            this.lvFileList.SetListItemValue(nIndex, "Work", string.Format("{0:00.}%", percent));
            this.lvFileList.Refresh();
            FileWorkStatus workStatus = (FileWorkStatus) fwd.WorkStatus;
            if (((FileWorkStatus.fwsWorkEnd == workStatus) || (FileWorkStatus.fwsWorkAbort == workStatus)) || (FileWorkStatus.fwsWorkFailed == workStatus))
            {
                this.DeleteFile(fwd.nSerial);
            }
        }

        private void UpdateTitle()
        {
            this.Text = string.Format("文件监控：{0}[{1:00000}]", this.userName, this.userID);
        }

        /// <summary>
        /// For a serial seen for the first time, AddFile appends the row and FindWork is run again
        /// to get its index. A first report that is already terminal therefore adds the row and
        /// removes it in the same call.
        /// </summary>
        private void UpdateWork(FileWorkData fwd, int nUserID)
        {
            int index = this.FindWork(fwd.nSerial);
            if (-1 == index)
            {
                this.AddFile(fwd, nUserID);
                this.UpdateFile(this.FindWork(fwd.nSerial), fwd, nUserID);
            }
            else
            {
                this.UpdateFile(index, fwd, nUserID);
            }
        }

        /// <summary>
        /// Failure reports take the same path as normal ones, so the row is removed through the
        /// status check in UpdateFile.
        /// </summary>
        private void UpdateWorkFailed(FileWorkData fwd, int nUserID)
        {
            this.UpdateWork(fwd, nUserID);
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
    }
}
