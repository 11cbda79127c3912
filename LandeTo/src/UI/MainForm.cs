/*
 * Runs the tray icon and its menu for the client, and turns background business events into
 * changes in the UI. Init subscribes handlers to the events of
 * CollectHelper.Instance.CltManager.Busin. Each handler is raised on another thread, so it first
 * re-invokes itself on the UI thread. It then updates menu state, swaps the tray icon, or forwards
 * data to an open chat, file or notice window. When no such window is open, it sets animateActive,
 * and the one-second tray timer flips between two message icons until a double-click opens the
 * pending window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;

namespace LandeTo.UI
{
	/// <summary>
	/// MainForm
	/// </summary>
	public partial class MainForm : BaseForm
	{
		/// <summary>
		/// NotifyIconType
		/// </summary>
		public enum NotifyIconType
		{
			/// <summary>
			/// Unknown
			/// </summary>
			nicoUnknown,

			/// <summary>
			/// Unregistered
			/// </summary>
			nicoUnreg,

			/// <summary>
			/// Normal
			/// </summary>
			nicoNormal,

			/// <summary>
			/// Error
			/// </summary>
			nicoError,

			/// <summary>
			/// Message
			/// </summary>
			nicoMsg,

			/// <summary>
			/// MessageSplash
			/// </summary>
			nicoMsgSplash,
		}

		/// <summary>
		/// Status icon to go back to when flashing stops. Only normal, error and unknown (the
		/// default case) are recorded here, so the message and unregistered icons never become the
		/// fallback.
		/// </summary>
		private NotifyIconType lastNotifyIconType;
		/// <summary>
		/// True while unread notices or chats are waiting for the user. The timer tick and the
		/// double-click handler both do nothing while it is false.
		/// </summary>
		private bool animateActive;

		/// <summary>
		/// MainForm
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			Init();
		}

		private void mmiRegistry_Click(object sender, EventArgs e)
		{
			ShowRegistryForm();
		}

		private void mmiAbout_Click(object sender, EventArgs e)
		{
			ShowAboutForm();
		}

		private void mmiSettings_Click(object sender, EventArgs e)
		{
			ShowSettingsForm();
		}

		private void mmiChat_Click(object sender, EventArgs e)
		{
			ShowChatUserForm();
		}
		
		private void tmSysTray_Tick(object sender, EventArgs e)
		{
			NotifyUpdateAnimate();
		}

		private void Init()
		{
			// Setting the unknown icon first gives notifyIcon1.Tag a value before any timer tick
			// or event handler unboxes it as an int.
			SetNotifyIcon(NotifyIconType.nicoUnknown);

			// OnStart
			CollectHelper.Instance.CltManager.Busin.OnStartEvent +=
				new ClientBusin.OnStartCallback(OnStart);

			// OnStartError
			CollectHelper.Instance.CltManager.Busin.OnStartErrorEvent +=
				new ClientBusin.OnStartErrorCallback(OnStartError);

			// OnStop
			CollectHelper.Instance.CltManager.Busin.OnStopEvent += 
				new ClientBusin.OnStopCallback(OnStop);

			// OnConnected
			CollectHelper.Instance.CltManager.Busin.OnConnectedEvent +=
				new OnConnectedCallback(OnConnected);

			// OnDisconnected
			CollectHelper.Instance.CltManager.Busin.OnDisconnectedEvent += 
				new OnDisconnectedCallback(OnDisconnected);

			// OnUserChange
			CollectHelper.Instance.CltManager.Busin.OnUserChangeEvent += 
				new ClientBusin.OnUserChangeCallback(OnUserChange);

			// OnRemoteNotify
			CollectHelper.Instance.CltManager.Busin.OnRemoteNotifyEvent +=
				new ClientBusin.OnRemoteNotifyCallback(OnRemoteNotify);

			// OnRemoteChat
			CollectHelper.Instance.CltManager.Busin.OnRemoteChatEvent +=
				new ClientBusin.OnRemoteChatCallback(OnRemoteChat);

			// OnRemoteOnlineChat
			CollectHelper.Instance.CltManager.Busin.OnRemoteOnlineChatEvent +=
				new ClientBusin.OnRemoteOnlineChatCallback(OnRemoteOnlineChat);

			// OnRecvFile
			CollectHelper.Instance.CltManager.Busin.OnRecvFileEvent +=
				new OnRecvFileCallback(OnRecvFile);

			// OnSendFile
			CollectHelper.Instance.CltManager.Busin.OnSendFileEvent +=
				new OnSendFileCallback(OnSendFile);

			// OnFileWork
			CollectHelper.Instance.CltManager.Busin.OnFileWorkEvent +=
				new OnSafeFileWorkCallback(OnFileWork);

			// OnFileWorkFailed
			CollectHelper.Instance.CltManager.Busin.OnFileWorkFailedEvent +=
				new OnSafeFileWorkFailedCallback(OnFileWorkFailed);

			// Menu state is taken from the current activity flag here. After this, only the
			// subscribed start, stop and connection events update it.
			EnabledControls();
		}

		/// <summary>
		/// The title follows the icon: Error and Warning each get their own title, while Info and
		/// None share the default one. The timeout is passed straight to ShowBalloonTip.
		/// </summary>
		private void ShowBalloonTip(string strTipText, ToolTipIcon icon = ToolTipIcon.Info, int nTimeout = 2000)
		{
			string strTip;
			switch (icon)
			{
			case ToolTipIcon.Error:
				strTip = "错误";
				break;
			case ToolTipIcon.Warning:
				strTip = "警告";
				break;
			default:
				strTip = "提示";
				break;
			}
			notifyIcon1.BalloonTipIcon = icon;
			notifyIcon1.BalloonTipTitle = strTip;
			notifyIcon1.BalloonTipText = strTipText;
			notifyIcon1.ShowBalloonTip(nTimeout);
		}

		private void SetNotifyIcon(NotifyIconType iconType)
		{
			string strTag = "";

			// Tag holds the int of the icon now shown, so asking for the same type again skips
			// reloading the icon resource.
			if (notifyIcon1.Tag == null || (int)notifyIcon1.Tag != (int)iconType)
			{
				switch (iconType)
				{
				case NotifyIconType.nicoUnreg:
					notifyIcon1.Icon = Resources.Resource1.SysTray_Unreg;
					strTag = "未注册";
					break;

				case NotifyIconType.nicoNormal:
					notifyIcon1.Icon = Resources.Resource1.SysTray_Nor;
					strTag = "已连接";
					// Connection states record themselves as the fallback, so NotifyStopAnimate
					// returns to the latest status rather than to the one shown when flashing
					// began.
					lastNotifyIconType = iconType;
					break;

				case NotifyIconType.nicoError:
					notifyIcon1.Icon = Resources.Resource1.SysTray_Error;
					strTag = "未连接";
					lastNotifyIconType = iconType;
					break;

				case NotifyIconType.nicoMsg:
					notifyIcon1.Icon = Resources.Resource1.SysTray_Msg;
					strTag = "有消息到达";
					break;

				case NotifyIconType.nicoMsgSplash:
					notifyIcon1.Icon = Resources.Resource1.SysTray_MsgSplash;
					strTag = "有消息到达";
					break;

				default:
					notifyIcon1.Icon = Resources.Resource1.SysTray_Unknown;
					strTag = "";
					lastNotifyIconType = iconType;
					break;
				}

				// Tag is written only after a change, and NotifyUpdateAnimate compares against it
				// to choose the next frame.
				notifyIcon1.Tag = (int)iconType;
				notifyIcon1.Text = string.Format("远程管理系统 - {0}", strTag);
			}
		}

		/// <summary>
		/// Called every 1000 ms by tmSysTray. While flashing, a Tag of nicoMsg switches to
		/// nicoMsgSplash, and any other type switches to nicoMsg. Example: from Tag nicoNormal the
		/// frames go nicoMsg, then nicoMsgSplash, then nicoMsg again.
		/// </summary>
		private void NotifyUpdateAnimate()
		{
			if (animateActive == false)
			{
				return;
			}

			if ((int)notifyIcon1.Tag == (int)NotifyIconType.nicoMsg)
			{
				SetNotifyIcon(NotifyIconType.nicoMsgSplash);
			}
			else
			{
				SetNotifyIcon(NotifyIconType.nicoMsg);
			}
		}

		private void NotifyStartAnimate()
		{
			if (animateActive)
			{
				return;
			}

			// Only the flag is set here. The icon first changes on the next timer tick, up to a
			// second later.
			animateActive = true;
		}

		private void NotifyStopAnimate()
		{
			if (animateActive == false)
			{
				return;
			}

			// The flag is cleared before restoring, so a later tick leaves the restored status
			// icon alone.
			animateActive = false;
			SetNotifyIcon(lastNotifyIconType);
		}

		private bool ExistsNonReadNotifys()
		{
			CollectNotifyInfo ni = new CollectNotifyInfo();
			return ni.ExistsNonReadNotifys();
		}

		private bool ExistsNonReadChats()
		{
			CollectChatInfo ci = new CollectChatInfo();
			return ci.ExistsNonReadChats();
		}

		private bool FirstNonReadChats(ref int nUserID)
		{
			CollectChatInfo ci = new CollectChatInfo();
			return ci.FirstNonReadChats(ref nUserID);
		}

		/// <summary>
		/// Opens whatever is pending when the user double-clicks the flashing icon. Unread notices
		/// come first: the notice window opens, and flashing stops unless unread chats also remain.
		/// Otherwise the chat window of the first unread chat's user is opened.
		/// </summary>
		private void CheckAndShowNotify()
		{
			if (animateActive == false)
			{
				return;
			}

			if (ExistsNonReadNotifys())
			{
				ShowNotifyForm();
				if (ExistsNonReadChats() == false)
				{
					NotifyStopAnimate();
				}
			}
			else
			{ 
				int nUserID = 0;
				if (FirstNonReadChats(ref nUserID))
				{
					// A user id of zero or less opens no window, but flashing may still stop
					// below.
					if (nUserID > 0)
					{
						ShowChatForm(nUserID);
					}
					// This is checked again after the chat window opens. If unread chats are still
					// found, the icon keeps flashing for another double-click.
					if (ExistsNonReadChats())
					{ 
						return;
					}
				}

				NotifyStopAnimate();
			}
		}

		private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			CheckAndShowNotify();
		}

		private void mmiSysNotify_Click(object sender, EventArgs e)
		{
			ShowNotifyForm();
		}

		private void EnabledControls()
		{
			// The chat and notice menu items follow CollectHelper.Instance.Active.
			mmiChat.Enabled = CollectHelper.Instance.Active;
			mmiSysNotify.Enabled = CollectHelper.Instance.Active;
		}

		private void ContextMenuStrip1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{

		}

		#region ShowForm

		/// <summary>
		/// ShowAboutForm
		/// </summary>
		public void ShowAboutForm()
		{
			FormHelper.GetChildForm(typeof(AboutForm));
		}

		/// <summary>
		/// ShowRegistryForm
		/// </summary>
		public void ShowRegistryForm()
		{
			FormHelper.GetChildForm(typeof(RegistryForm));
		}

		/// <summary>
		/// ShowSettingsForm
		/// </summary>
		public void ShowSettingsForm()
		{
			// The settings window is guarded by a password dialog. An open SettingsForm is reused
			// without asking again. An open password dialog is only brought forward, so two
			// prompts never stack. Otherwise the dialog runs modally, and only an OK result
			// creates the settings window.
			Form form = FormHelper.FindChildForm(typeof(SettingsForm));
			if (form == null)
			{
				Form pwd = FormHelper.FindChildForm(typeof(SettingsPasswordForm));
				if (pwd == null)
				{
					using (pwd = new SettingsPasswordForm())
					{
						if (DialogResult.OK != pwd.ShowDialog())
						{
							return;
						}
					}
					form = new SettingsForm();
				}
				else
				{
					pwd.BringToFront();
					return;
				}
			}

			// The window is restored from minimized first, because Show and BringToFront do not
			// change WindowState.
			if (FormWindowState.Minimized == form.WindowState)
			{
				form.WindowState = FormWindowState.Normal;
			}
			form.Show();
			form.BringToFront();
		}

		/// <summary>
		/// ShowChatUserForm
		/// </summary>
		public void ShowChatUserForm()
		{
			FormHelper.GetChildForm(typeof(ChatUserForm));
		}

		/// <summary>
		/// ShowChatForm
		/// </summary>
		/// <param name="nUserID"></param>
		public void ShowChatForm(int nUserID)
		{
			FormHelper.GetChatForm(nUserID);
		}
		
		/// <summary>
		/// ShowNotifyForm
		/// </summary>
		public void ShowNotifyForm()
		{
			FormHelper.GetChildForm(typeof(NotifyForm));
		}

		/// <summary>
		/// ShowStateForm
		/// </summary>
		public void ShowStateForm()
		{
			FormHelper.GetChildForm(typeof(StateForm));
		}

		#endregion

		#region Business process

		/// <summary>
		/// OnStart（更改上线状态）
		/// </summary>
		public void OnStart()
		{
			// Business events can arrive on a thread other than the UI thread. Invoke then runs
			// this same method synchronously on the UI thread, where InvokeRequired is false and
			// the else branch does the work. The handlers below follow the same pattern.
			if (InvokeRequired)
			{
				ClientBusin.OnStartCallback d = new ClientBusin.OnStartCallback(OnStart);
				Invoke(d, new object[] {});
			}
			else
			{
				EnabledControls();
			}
		}

		public void OnStartError()
		{
			if (InvokeRequired)
			{
				ClientBusin.OnStartErrorCallback d = new ClientBusin.OnStartErrorCallback(OnStartError);
				Invoke(d, new object[] {});
			}
			else
			{
				EnabledControls();
			}
		}

		/// <summary>
		/// OnStop（更改上线状态）
		/// </summary>
		public void OnStop()
		{
			if (InvokeRequired)
			{
				ClientBusin.OnStopCallback d = new ClientBusin.OnStopCallback(OnStop);
				Invoke(d, new object[] {});
			}
			else
			{
				EnabledControls();
			}
		}

		/// <summary>
		/// OnConnected
		/// </summary>
		/// <param name="nIndex"></param>
		public void OnConnected(int nIndex)
		{
			if (InvokeRequired)
			{
				OnConnectedCallback d = new OnConnectedCallback(OnConnected);
				Invoke(d, new object[] { nIndex });
			}
			else
			{
				EnabledControls();
				// SetNotifyIcon also updates lastNotifyIconType here. If flashing is active, the
				// next tick replaces this icon, and stopping later restores this new status.
				SetNotifyIcon(NotifyIconType.nicoNormal);
			}
		}

		/// <summary>
		/// OnDisconnected
		/// </summary>
		/// <param name="nIndex"></param>
		public void OnDisconnected(int nIndex)
		{
			if (InvokeRequired)
			{
				OnDisconnectedCallback d = new OnDisconnectedCallback(OnDisconnected);
				Invoke(d, new object[] { nIndex });
			}
			else
			{
				EnabledControls();
				SetNotifyIcon(NotifyIconType.nicoError);
			}
		}
		
		/// <summary>
		/// OnUserChange
		/// </summary>
		public void OnUserChange()
		{
			if (InvokeRequired)
			{
				ClientBusin.OnUserChangeCallback d = OnUserChange;
				Invoke(d, new object[] {});
			}
			else
			{
				// Only an open user list is refreshed. User changes never start the flashing icon.
				Form frm = FormHelper.FindChildForm(typeof(ChatUserForm));
				if (frm != null)
				{
					(frm as ChatUserForm).RefreshUsers();
				}
			}
		}

		/// <summary>
		/// OnRemoteNotify - 接收服务器的通知
		/// </summary>
		public void OnRemoteNotify()
		{
			if (InvokeRequired)
			{
				ClientBusin.OnRemoteNotifyCallback d = new ClientBusin.OnRemoteNotifyCallback(OnRemoteNotify);
				Invoke(d, new object[] { });
			}
			else
			{
				// An open notice window reloads its list and brings itself forward, so no flashing
				// is needed. Otherwise flashing signals the notice until the icon is
				// double-clicked.
				Form frm = FormHelper.FindChildForm(typeof(NotifyForm));
				if (frm != null)
				{
					(frm as NotifyForm).RefreshNotifys();
				}
				else
				{
					NotifyStartAnimate();
				}
			}
		}

		/// <summary>
		/// OnRemoteChat - 接收服务器的聊天
		/// </summary>
		/// <param name="nUserID"></param>
		public void OnRemoteChat(int nUserID)
		{
			if (InvokeRequired)
			{
				ClientBusin.OnRemoteChatCallback d = new ClientBusin.OnRemoteChatCallback(OnRemoteChat);
				Invoke(d, new object[] { nUserID });
			}
			else
			{
				// Chats are routed by user id to that user's open chat window. Without one,
				// flashing starts, and CheckAndShowNotify later opens the chat of the first unread
				// user.
				Form frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).RefreshChats(nUserID);
				}
				else
				{
					NotifyStartAnimate();
				}
			}
		}

		/// <summary>
		/// OnRemoteOnlineChat - 接收服务器的聊天
		/// </summary>
		/// <param name="nUserID"></param>
		/// <param name="ci"></param>
		public void OnRemoteOnlineChat(int nUserID, ChatInfo ci)
		{
			if (InvokeRequired)
			{
				ClientBusin.OnRemoteOnlineChatCallback d = new ClientBusin.OnRemoteOnlineChatCallback(OnRemoteOnlineChat);
				Invoke(d, new object[] { nUserID, ci });
			}
			else
			{
				Form frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).AppendRecvChat(nUserID, ci);
				}
				else
				{
					NotifyStartAnimate();
				}
			}
		}

		/// <summary>
		/// OnRecvFile - 接收文件事件
		/// </summary>
		/// <param name="nIndex">文件索引</param>
		/// <param name="nMsg">文件消息码</param>
		/// <param name="strFileName">文件名</param>
		/// <param name="nUserID">用户</param>
		public void OnRecvFile(int nIndex, int nMsg, string strFileName, int nUserID)
		{
			if (InvokeRequired)
			{
				OnRecvFileCallback d = new OnRecvFileCallback(OnRecvFile);
				Invoke(d, new object[] { nIndex, nMsg, strFileName, nUserID });
			}
			else
			{
				Form frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).AppendRecvChatFile(nIndex, nMsg, strFileName, nUserID);
				}
				else
				{
					NotifyStartAnimate();
				}
			}
		}

		/// <summary>
		/// OnSendFile - 发送文件事件
		/// </summary>
		/// <param name="nIndex">文件索引</param>
		/// <param name="nMsg">文件消息码</param>
		/// <param name="strFileName">文件名</param>
		/// <param name="nUserID">用户</param>
		public void OnSendFile(int nIndex, int nMsg, string strFileName, int nUserID)
		{
			if (InvokeRequired)
			{
				OnSendFileCallback d = new OnSendFileCallback(OnSendFile);
				Invoke(d, new object[] { nIndex, nMsg, strFileName, nUserID });
			}
			else
			{
				Form frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).AppendSendChatFile(nIndex, nMsg, strFileName, nUserID);
				}
				else
				{
					NotifyStartAnimate();
				}
			}
		}

		/// <summary>
		/// OnFileWork - 完成文件处理的信息
		/// </summary>
		/// <param name="nIndex">文件索引号</param>
		/// <param name="nMsg">文件消息码</param>
		/// <param name="fwd">文件内容</param>
		/// <param name="nUserID">用户</param>
		public void OnFileWork(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
		{
			if (InvokeRequired)
			{
				OnSafeFileWorkCallback d = new OnSafeFileWorkCallback(OnFileWork);
				Invoke(d, new object[] { nIndex, nMsg, fwd, nUserID });
			}
			else
			{
				// File progress goes to both the file window and the chat window of that user,
				// whichever are open. A missing window never starts flashing here.
				Form frm = FormHelper.FindChatFileForm(nUserID);
				if (frm != null)
				{
					(frm as ChatFileForm).SyncFileWork(nIndex, nMsg, fwd, nUserID);
				}

				frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).SyncFileWork(nIndex, nMsg, fwd, nUserID);
				}
			}
		}

		/// <summary>
		/// OnFileWorkFailed - 完成文件处理失败的信息
		/// </summary>
		/// <param name="nIndex">文件索引号</param>
		/// <param name="nMsg">文件消息</param>
		/// <param name="fwd">文件内容</param>
		/// <param name="nUserID">用户</param>
		public void OnFileWorkFailed(int nIndex, int nMsg, FileWorkData fwd, int nUserID)
		{
			if (InvokeRequired)
			{
				OnSafeFileWorkFailedCallback d = new OnSafeFileWorkFailedCallback(OnFileWorkFailed);
				Invoke(d, new object[] { nIndex, nMsg, fwd, nUserID });
			}
			else
			{
				Form frm = FormHelper.FindChatFileForm(nUserID);
				if (frm != null)
				{
					(frm as ChatFileForm).SyncFileWorkFailed(nIndex, nMsg, fwd, nUserID);
				}

				frm = FormHelper.FindChatForm(nUserID);
				if (frm != null)
				{
					(frm as ChatForm).SyncFileWorkFailed(nIndex, nMsg, fwd, nUserID);
				}
			}
		}

		#endregion

		/// <summary>
		/// RefreshNotifyIcon
		/// </summary>
		public void RefreshNotifyIcon()
		{
			// The order of checks decides the icon. Connected comes first. Active or registered
			// both show the not-connected icon, and only a client that is neither gets the
			// unregistered icon.
			if (CollectHelper.Instance.Connected)
			{
				SetNotifyIcon(NotifyIconType.nicoNormal);
			}
			else if (CollectHelper.Instance.Active)
			{
				SetNotifyIcon(NotifyIconType.nicoError);
			}
			else if (CollectHelper.Instance.Registered)
			{
				SetNotifyIcon(NotifyIconType.nicoError);
			}
			else
			{
				SetNotifyIcon(NotifyIconType.nicoUnreg);
			}
		}

		public void FreeIcon()
		{
			// Tag is left as it was, so a later SetNotifyIcon call for the same type does not
			// assign an image again.
			notifyIcon1.Icon = null;
		}

		private void ContextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void mmiState_Click(object sender, EventArgs e)
		{
			ShowStateForm();
		}

		// 数据库操作错误
		private void 数据库操作错误ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CollectHelper.Instance.ErrorTestDB();
		}

		// 程序执行错误
		private void 程序执行错误ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			List<string> li = null;
			li.Add("error");
		}

		// 数据上传错误
		private void 数据上传错误ToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}
	}
}
