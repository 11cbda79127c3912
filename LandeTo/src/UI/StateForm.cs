/*
 * Read-only list of the reagent charge state the client keeps: one row per reagent with its
 * total, consumed and remaining volume and last update. Says so when the client is not active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LandeTo.Business;

namespace LandeTo.UI
{
    public class StateForm : ModalForm
    {
        private ListView lvState;
        private IContainer components = null;

        public StateForm()
        {
            InitializeComponent();
            Init();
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
            this.lvState = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // lvState
            // 
            this.lvState.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvState.Location = new System.Drawing.Point(12, 12);
            this.lvState.MultiSelect = false;
            this.lvState.Name = "lvState";
            this.lvState.Size = new System.Drawing.Size(536, 263);
            this.lvState.TabIndex = 0;
            this.lvState.UseCompatibleStateImageBehavior = false;
            // 
            // StateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 287);
            this.Controls.Add(this.lvState);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "StateForm";
            this.Text = "设备状态";
            this.ResumeLayout(false);
        }

        private void Init()
        {
            lvState.GridLines = true;
            lvState.FullRowSelect = true;
            lvState.View = View.Details;
            lvState.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            string[] headers = { "试剂名称", "试剂类型", "总量", "消耗量", "剩余量", "更新时间" };
            foreach (string header in headers)
            {
                lvState.Columns.Add(header).Width = header == "更新时间" ? 130 : 75;
            }
            DisplayState();
        }

        /// <summary>
        /// One row per reagent, or a single row saying the remote module is not started.
        /// </summary>
        private void DisplayState()
        {
            lvState.Items.Clear();
            Dictionary<string, ChargeData> values = CollectHelper.Instance.GetChargeValues();
            if (values == null)
            {
                lvState.Items.Add("未启动远程模块");
                return;
            }
            foreach (ChargeData data in values.Values)
            {
                ListViewItem lvi = new ListViewItem(data.ReagentName);
                lvi.SubItems.Add(data.ReagentType);
                lvi.SubItems.Add(data.TotalVolume.ToString());
                lvi.SubItems.Add(data.ConsumeVolume.ToString());
                lvi.SubItems.Add(data.RemainVolume().ToString());
                lvi.SubItems.Add(data.LastUpdateDate.ToString());
                lvState.Items.Add(lvi);
            }
        }
    }
}
