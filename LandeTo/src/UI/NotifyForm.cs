/*
 * Shows recent server notices in a read-only rich text box, and reloads them when MainForm reports
 * new ones. CollectNotifyInfo supplies the recent list, and NotifyHelper renders it into the box.
 * Clicking a link that names an existing file opens its folder with that file selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using System.IO;
using RMCommon;

namespace LandeTo.UI
{
	/// <summary>
	/// NotifyForm
	/// </summary>
	public partial class NotifyForm : ModalForm
	{
		private NotifyHelper helper = new NotifyHelper();

		/// <summary>
		/// NotifyForm
		/// </summary>
		public NotifyForm()
		{
			InitializeComponent();
		}

		private void NotifyForm_Load(object sender, EventArgs e)
		{
			Init();
		}
		
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnNotifyHistory_Click(object sender, EventArgs e)
		{
			NotifyHistoryForm historyForm = new NotifyHistoryForm();
			historyForm.ShowDialog();
		}

		#region Methods

		private void Init()
		{
			// The helper is given the box before DisplayRecentNotifys runs, so the first render
			// has a target.
			helper.RichTextBoxLink = rtbNotify;
			
			DisplayRecentNotifys();

			rtbNotify.DetectUrls = true;
		}
		
		private void DisplayRecentNotifys()
		{
			CollectNotifyInfo ni = new CollectNotifyInfo();
			List<NotifyData> ln = ni.DisplayRecentNotifys();

			helper.DisplayNotifys(ln);
		}

		/// <summary>
		/// RefreshNotifys
		/// </summary>
		public void RefreshNotifys()
		{
			if (InvokeRequired)
			{
				// OnRemoteNotifyCallback takes no arguments and matches this method, so it is
				// reused to marshal the call onto the UI thread.
				ClientBusin.OnRemoteNotifyCallback d = new ClientBusin.OnRemoteNotifyCallback(RefreshNotifys);
				Invoke(d, new object[] { });
			}
			else
			{
				DisplayRecentNotifys();
				
				if (FormWindowState.Minimized == WindowState)
				{
					WindowState = FormWindowState.Normal;
				}
				this.Show();
				this.BringToFront();
			}
		}

		#endregion

		// 点击链接打开文件夹
		private void rtbNotify_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Link text is treated as a local file path. A link that is not an existing file, such
			// as a web address, shows a not-found message instead.
			if (File.Exists(e.LinkText))
			{
				CommonFunc.OpenFolderAndSelectFile(e.LinkText);
			}
			else
			{
				MessageBox.Show(string.Format("文件 “{0}” 不存在，请检查！", e.LinkText));
			}

		}
	}
}
