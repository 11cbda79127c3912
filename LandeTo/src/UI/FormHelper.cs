/*
 * Keeps the process-wide list of monitoring users and finds or creates open forms, so repeated
 * requests for one user reuse the same window. All lookups scan Application.OpenForms from the
 * last entry back. The Get methods reuse a match when one is found, or else construct and
 * initialise a new form. In both cases they then restore the form from minimized, show it and
 * bring it to the front.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.UI
{
    public static class FormHelper
    {
        /// <summary>
        /// Shared user cache, null until the first RefreshUsers call or name lookup. ChatUserForm
        /// indexes it by list-view row.
        /// </summary>
        private static List<MonitorUserData> userList = null;
        public static List<MonitorUserData> UserList
        {
            get { return FormHelper.userList; }
            set { FormHelper.userList = value; }
        }

        /// <summary>
        /// Replaces the cache with a fresh read from CollectMonitorUserInfo.
        /// </summary>
        public static void RefreshUsers()
        {
            CollectMonitorUserInfo info = new CollectMonitorUserInfo();
            UserList = info.GetUsers();
        }

        /// <summary>
        /// Loads the cache on first use, then scans it in order. Returns the first name whose ID
        /// matches, or "Unknown" when none does.
        /// </summary>
        public static string UserNameOfUserID(int nUserID)
        {
            CollectMonitorUserInfo info;
            if (UserList == null)
            {
                info = new CollectMonitorUserInfo();
                UserList = info.GetUsers();
            }

            for (int i = 0; i < UserList.Count; ++i)
            {
                if (nUserID == UserList[i].nUserID)
                    return UserList[i].strUserName;
            }

            return "Unknown";
        }

        /// <summary>
        /// Walks Application.OpenForms from the last entry to the first and returns the first form
        /// whose type passes the IsAssignableFrom test against t, or null.
        /// </summary>
        public static Form FindChildForm(Type t)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; --i)
            {
                if (Application.OpenForms[i].GetType().IsAssignableFrom(t))
                    return Application.OpenForms[i];
                 
            }

            return null;
        }

        /// <summary>
        /// Creates a missing form by reflection from t's own assembly using t.FullName, which needs
        /// a public parameterless constructor; the cast requires t to be a Form type. Whether found
        /// or new, the form is then restored, shown and raised.
        /// </summary>
        public static Form GetChildForm(Type t)
        {
            Form form = FindChildForm(t);
            if (null == form) //没发现匹配的子窗体
            {
                form = (Form)(t.Assembly.CreateInstance(t.FullName));
            }

            if (FormWindowState.Minimized == form.WindowState)
                form.WindowState = FormWindowState.Normal;

            form.Show();
            form.BringToFront();

            return form;
        }

        /// <summary>
        /// Returns the latest open chat form bound to nUserID, or null. Chat forms of other users
        /// are skipped.
        /// </summary>
        public static ChatForm FindChatForm(int nUserID)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; --i)
            {
                if (Application.OpenForms[i].GetType().IsAssignableFrom(typeof(ChatForm)))
                {
                    ChatForm form = (ChatForm)(Application.OpenForms[i]);
                    if (nUserID == form.UserID)
                        return form;
                }
            }

            return null;
        }

        public static ChatFileForm FindChatFileForm(int nUserID)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; --i)
            {
                if (Application.OpenForms[i].GetType().IsAssignableFrom(typeof(ChatFileForm)))
                {
                    ChatFileForm form = (ChatFileForm)(Application.OpenForms[i]);
                    if (nUserID == form.UserID)
                        return form;
                }
            }
            
            return null;
        }


        /// <summary>
        /// A new form gets its user ID and looked-up name before it is shown. An existing one is
        /// restored if minimized and its chats are reloaded through RefreshChats.
        /// </summary>
        public static ChatForm GetChatForm(int nUserID)
        {
            ChatForm form = FindChatForm(nUserID);

            if (null == form) //没发现匹配的子窗体
            {
                form = new ChatForm();
                form.SetUser(nUserID, UserNameOfUserID(nUserID));
            }
            else
            {
                if (FormWindowState.Minimized == form.WindowState)
                    form.WindowState = FormWindowState.Normal;
                form.RefreshChats(nUserID);
            }

            form.Show();
            form.BringToFront();

            return form;
        }

        /// <summary>
        /// Same reuse-or-create flow as GetChatForm, except that an existing form is not refreshed.
        /// </summary>
        public static ChatFileForm GetChatFileForm(int nUserID)
        {
            ChatFileForm form = FindChatFileForm(nUserID);

            if (null == form) //没发现匹配的子窗体
            {
                form = new ChatFileForm();
                form.SetUser(nUserID, UserNameOfUserID(nUserID));
            }
            else
            {
                if (FormWindowState.Minimized == form.WindowState)
                    form.WindowState = FormWindowState.Normal;
            }

            form.Show();
            form.BringToFront();
            
            return form;
        }
    }
}
