/*
 * Renders chat messages into a link-aware rich text box and drives a two-item pop-up menu for file
 * links in that box. The owning form first hands in the text box, a context menu strip and the
 * user's ID, name and device ID through the properties. DisplayChats and the AddSendMsg/AddRecvMsg
 * overloads then send every message through AddMsg, AddLine and AddText. When the form forwards a
 * link click to OnRecvLinkClicked, the clicked link is kept in a field so that a later menu click
 * can download the file or open its folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.UI
{
    public class ChatHelper
    {
        private RichTextBoxLink richTextBox;
        private ContextMenuStrip contextMenuStrip;
        
        /// <summary>
        /// Colours read by AddMsg. Every title line uses sendTitleFontColor whatever the direction,
        /// so only the text colours differ between received, sent and other messages.
        /// </summary>
        private Color recvTitleFontColor = Color.Blue;
        private Color recvTextFontColor = Color.Green;
        private Color sendTitleFontColor = Color.Blue;
        private Color sendTextFontColor = Color.Black;
        private Color defaultTitleFontColor = Color.Blue;
        private Color defaultTextFontColor = Color.Black;

        /// <summary>
        /// The last link clicked, set by ShowPopMenu. Both menu handlers read it because a menu
        /// item's Click event carries no link text. It stays null until a link has been clicked.
        /// </summary>
        private LinkClickedEventArgs linkClickedEventArgs;

        /// <summary>
        /// The owning form sets these through the properties. userName titles received messages,
        /// deviceID titles sent messages, and userID goes to the download call.
        /// </summary>
        private string userName;
        private int userID;
        private string deviceID;

        #region Helper

        private bool IsFtpUrl(string strMsg)
        {
            return strMsg.Length >= 6 && (strMsg.Substring(0, 6).ToLower() == "ftp://");
        }


        /// <summary>
        /// Adds the download item (index 0) and the open item (index 1) only while the strip is
        /// empty, so repeated link clicks don't stack duplicate items and handlers.
        /// OnRecvLinkClicked relies on these two indices.
        /// </summary>
        private void InitPopMenu()
        {
            if (0 != contextMenuStrip.Items.Count)
                return;
            
            ToolStripItem tsi = contextMenuStrip.Items.Add("下载");
            tsi.Click += new EventHandler(OnMenuStripDownloadClick);

            tsi = contextMenuStrip.Items.Add("打开");
            tsi.Click += new EventHandler(OnMenuStripOpenFolderClick);
        }

        /// <summary>
        /// Stores the clicked link for the menu handlers before the strip is shown at the current
        /// screen cursor position.
        /// </summary>
        private void ShowPopMenu(LinkClickedEventArgs e)
        {
            linkClickedEventArgs = e;
            
            Point point = Cursor.Position;

            contextMenuStrip.Left = point.X;
            contextMenuStrip.Top = point.Y;

            contextMenuStrip.Show(point);           
        }

        /// <summary>
        /// Takes the remote name between the first &lt; and the first &gt; of the link text, the
        /// wrapper AddMsg writes for ftp links. Example: link text ending in &lt;dir/report.doc&gt;
        /// gives dir/report.doc, extension .doc and bare name report, so the local name is report
        /// plus a 14-digit yyyyMMddHHmmss stamp plus .doc. Repeated downloads of the same file
        /// therefore get distinct names.
        /// </summary>
        private void OnMenuStripDownloadClick(object sender, EventArgs e)
        {
            LinkClickedEventArgs ec = linkClickedEventArgs;
            int nBeginIndex = ec.LinkText.IndexOf("<");
            int nEndIndex = ec.LinkText.IndexOf(">");

            if (nBeginIndex > -1 && nEndIndex > -1 && nBeginIndex < nEndIndex)
            {
                string fname, onlyName;
                
                string ftpFileName = ec.LinkText.Substring(nBeginIndex + 1, nEndIndex - nBeginIndex - 1);

                fname = System.IO.Path.GetExtension(ftpFileName);
                string localFileName = System.IO.Path.GetFileName(ftpFileName);
                onlyName = localFileName.Substring(0, localFileName.Length - fname.Length);
                string param = string.Format("{0}{1}{2}", onlyName, DateTime.Now.ToString("yyyyMMddHHmmss"), fname);

                // The local target is the module path, a backslash, the configured download path
                // directly followed by the device ID, another backslash and the stamped name.
                param = string.Format("{0}\\{1}{2}\\{3}",
                    CommonFunc.GetModulePath(),
                    CollectHelper.Instance.CltManager.Config.Data.Options.strDownloadPath,
                    CollectHelper.Instance.ProductInfo.strDeviceID,
                    param);

                CollectHelper.Instance.CltManager.Communicate.DownloadFile((int)BusinCommand.cmdChatFile, ftpFileName, param,
                                                                    userID);
            }
            else
            {
                // Reached when there is no <...> pair in the right order, as for links shown
                // without the wrapper. The message box quotes the whole link text.
                MessageBox.Show(string.Format("文件 “{0}” 不存在，请检查！", ec.LinkText));
            }
        }

        /// <summary>
        /// Passes the raw link text as the path. OnRecvLinkClicked enables this item only when
        /// File.Exists is true for that same text.
        /// </summary>
        private void OnMenuStripOpenFolderClick(object sender, EventArgs e)
        {
            CommonFunc.OpenFolderAndSelectFile(linkClickedEventArgs.LinkText);
        }

        #endregion

        #region Display


        /// <summary>
        /// Rebuilds the whole box from a history list, sending each entry, in list order and by its
        /// direction, to the received, sent or unknown formatter. Does nothing until
        /// RichTextBoxLink is set. The list is read without a null check, so callers must pass one;
        /// an empty list just leaves the box cleared.
        /// </summary>
        public void DisplayChats(List<ChatData> list)
        {
            if (richTextBox == null)
                return;

            richTextBox.Clear();
            for (int i = 0; i < list.Count; ++i)
            {
                switch ((MessageDirect)list[i].nDirect)
                {
                    case MessageDirect.msgdtToClient:
                        AddRecvMsg(list[i].nMsgType, list[i].strMsg, list[i].SaveTime);
                        break;
                    case MessageDirect.msgdtToMonitor:
                        AddSendMsg(list[i].nMsgType, list[i].strMsg, list[i].SaveTime);
                        break;
                    default:
                        AddUnknownMsg(list[i].nMsgType, list[i].strMsg, list[i].SaveTime);
                        break;
                }
            }

        }

        /// <summary>
        /// Appends the text, then selects exactly the appended run (from TextLength minus
        /// text.Length to the end) and gives it its colour, font and optional link style, so
        /// earlier text keeps its format. The font keeps the box's family, size and base style and
        /// only adds Bold or Italic. Afterwards the caret moves to the end with an empty selection
        /// and the view scrolls there, so the newest message stays visible.
        /// </summary>
        public void AddText(string text, Color fontColor, bool bold, bool italic, bool hyperlink)
        {
            FontStyle fontstyle = richTextBox.Font.Style;
            if (bold) fontstyle |= FontStyle.Bold;
            if (italic) fontstyle |= FontStyle.Italic;

            Font font = new Font(richTextBox.Font.Name, richTextBox.Font.Size,
                fontstyle);


            richTextBox.AppendText(text);

            richTextBox.SelectionStart = richTextBox.TextLength - text.Length;
            richTextBox.SelectionLength = text.Length;

            richTextBox.SelectionColor = fontColor;

            richTextBox.SelectionFont
                = font;

            if (hyperlink)
            {
                richTextBox.SetSelectionLink(true);
            }   
            
            richTextBox.Select(richTextBox.TextLength, 0);
            richTextBox.ScrollToCaret();
        }


        public void AddLine(string text, Color fontColor,
            bool bold, bool italic, bool hyperlink)
        {
            // The trailing newline is appended after the line, outside its link.
            AddText(text, fontColor, bold, italic,hyperlink);
            AddText("\n", fontColor, bold, italic, false);
        }



        public void AddMsg(int nDirect, int nMsgType, string strAuthor, string strMsg, DateTime time)
        {
            string title = string.Format("[{0}][{1}]", strAuthor, time.ToString());
            string text = string.Format("{0}", strMsg);
            AddLine(title,sendTitleFontColor, true, false, false);
            switch ((MessageDirect)nDirect)
            {
                case MessageDirect.msgdtToClient:
                    if (1 == nMsgType)
                    {
                        if (IsFtpUrl(strMsg))
                        {
                            text = string.Format("下载<{0}>",
                                CommonFunc.GetFtpFileName(strMsg));
                            AddLine(text, Color.Blue, true, false, true);
                        }
                        else
                        {
                            AddLine(strMsg, recvTextFontColor, true, false, true);
                        }
                    }
                    else
                    {
                        AddLine(text, recvTextFontColor, false, false, false);
                    }
                        
                    break;
                case MessageDirect.msgdtToMonitor:
                    if (1 == nMsgType)
                    {
                        AddLine(strMsg, sendTextFontColor, true,false, true);
                    }
                    else
                    {
                        AddLine(text,sendTextFontColor,false, false, false);
                    }
                        
                    break;
                default:
                    // Other directions link the text only for type 1.
                    AddLine(text, defaultTextFontColor, false, false, 
                        1 == nMsgType);
                    break;
            }

        }

        /// <summary>
        /// Sent messages are titled with deviceID, received ones with userName and the rest with
        /// "Unknown". AddMsg casts the first argument to MessageDirect.
        /// </summary>
        public void AddSendMsg(int nMsgType, string strMsg, DateTime time)
        {
            AddMsg((int)MessageDirect.msgdtToMonitor, nMsgType, deviceID, strMsg, time);
        }

        /// <summary>
        /// The overloads without a time stamp the message with DateTime.Now.
        /// </summary>
        public void AddSendMsg(int nMsgType, string strMsg)
        {
            AddSendMsg(nMsgType, strMsg, DateTime.Now);
        }

        public void AddRecvMsg(int nMsgType, string strMsg, DateTime time)
        {
            AddMsg((int)MessageDirect.msgdtToClient, nMsgType, userName, strMsg, time);
        }
        public void AddRecvMsg(int nMsgType, string strMsg)
        {
            AddRecvMsg(nMsgType, strMsg, DateTime.Now);
        }

        public void AddUnknownMsg(int nMsgType, string strMsg, DateTime time)
        {
            AddMsg(0, nMsgType, "Unknown", strMsg, time);
        }

        #endregion

        #region Properties

        public RichTextBoxLink RichTextBoxLink
        {
            get { return richTextBox; }
            set { richTextBox = value; }
        }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return contextMenuStrip; }
            set { contextMenuStrip = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public string DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }

        #endregion

        /// <summary>
        /// Link-click handler wired by the form. It exits when no menu strip is set. Otherwise it
        /// makes sure the two items exist and enables exactly one of them: download when no file
        /// exists at the link text, open when one does. The two items are never enabled together.
        /// </summary>
        public void OnRecvLinkClicked(object sender, LinkClickedEventArgs e)
        {
            if (contextMenuStrip == null)
                return;

            InitPopMenu();
            ContextMenuStrip.Items[0].Enabled
                = !System.IO.File.Exists(e.LinkText);

            ContextMenuStrip.Items[1].Enabled
                = !ContextMenuStrip.Items[0].Enabled;

            ShowPopMenu(e);
            
        }
    }
}
