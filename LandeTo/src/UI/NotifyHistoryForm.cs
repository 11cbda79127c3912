/*
 * Shows the stored server notices between two picked dates; the search button reloads for the
 * current picker range. Opens with today's notices.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LandeTo.Business.Collect;

namespace LandeTo.UI
{
    public class NotifyHistoryForm : ModalForm
    {
        private RichTextBoxLink rtbNotifys;
        private Panel pnlSearch;
        private DateTimePicker dtpEnd;
        private Label label2;
        private DateTimePicker dtpBegin;
        private Label label1;
        private Button btnSearch;
        private Button btnClose;
        private NotifyHelper helper = new NotifyHelper();
        private IContainer components = null;

        public NotifyHistoryForm()
        {
            InitializeComponent();
            helper.RichTextBoxLink = rtbNotifys;
            DisplayNotifys();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            DisplayNotifys();
        }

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
            this.rtbNotifys = new System.Windows.Forms.RichTextBoxLink();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpBegin = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.pnlSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtbNotifys
            // 
            this.rtbNotifys.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbNotifys.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.rtbNotifys.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbNotifys.Location = new System.Drawing.Point(12, 64);
            this.rtbNotifys.Name = "rtbNotifys";
            this.rtbNotifys.ReadOnly = true;
            this.rtbNotifys.Size = new System.Drawing.Size(538, 289);
            this.rtbNotifys.TabIndex = 11;
            this.rtbNotifys.Text = "";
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
            this.pnlSearch.Size = new System.Drawing.Size(538, 44);
            this.pnlSearch.TabIndex = 10;
            // 
            // dtpEnd
            // 
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Location = new System.Drawing.Point(281, 10);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new System.Drawing.Size(109, 21);
            this.dtpEnd.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(214, 14);
            this.label2.Name = "label2";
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
            this.label1.Location = new System.Drawing.Point(14, 14);
            this.label1.Name = "label1";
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
            this.btnClose.Location = new System.Drawing.Point(475, 362);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // NotifyHistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(561, 395);
            this.Controls.Add(this.rtbNotifys);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "NotifyHistoryForm";
            this.Text = "历史通知";
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Loads the stored notices between the two picker dates, whole days included.
        /// </summary>
        private void DisplayNotifys()
        {
            CollectNotifyInfo info = new CollectNotifyInfo();
            helper.DisplayNotifys(info.DisplayHistoryNotifys(dtpBegin.Value, dtpEnd.Value));
        }
    }
}
