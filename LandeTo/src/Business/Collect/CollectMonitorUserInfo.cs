/*
 * Keeps the monitor user list in T_MonitorUser and reads it back for callers. ProcessMsg handles
 * two message types. A cdtGetUserList message first sets Status to 0 on every stored user and then
 * asks the communication layer for the user list. A cdtMonitorUserInfo message that carries a
 * non-empty MonitorUserInfo array is upserted in one transaction, and each user it saves gets
 * Status 1. A null or empty array instead raises the business layer's user-change event. GetUsers
 * opens its own connection and returns every row ordered by UserID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

using RMCommon;

namespace LandeTo.Business.Collect
{
    //监护用户信息
    class CollectMonitorUserInfo : BaseCollect, ICollectFlowOperator
    {
        public override void Initialize()
        {
            // Both data types map to this class, so messages of either kind are routed to
            // ProcessMsg here.
            CollectFactory.Add(CollectDataType.cdtMonitorUserInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtGetUserList, this.GetType());
        }

        /// <summary>
        /// Nothing is polled; all work is driven by incoming messages.
        /// </summary>
        public override void CollectData()
        {               
        }

        /// <summary>
        /// Saves the whole batch atomically: if any SaveUser throws, the message is logged and the
        /// transaction is rolled back, so no user from the batch is kept. A null array commits an
        /// empty transaction.
        /// </summary>
        private void SaveUsers(MonitorUserInfo[] users)
        {
            using (SQLiteTransaction trans = connection.BeginTransaction())
            {
                try
                {
                    if (users != null)
                    {
                        for (int i = 0; i < users.Length; i++)
                            SaveUser(users[i]);
                    }
                    
                    trans.Commit();
                }
                catch (Exception e)
                {
                    WriteLog(e.Message);
                    trans.Rollback();
                }
            }
        }

        /// <summary>
        /// Upserts one user keyed on UserID and returns the affected row count. nID stays -1 when
        /// the lookup finds no row, and that chooses insert over update.
        /// </summary>
        private int SaveUser(MonitorUserInfo user)
        {
            int nID = -1;
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "select ID from T_MonitorUser  where UserID = @UserID";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                new SQLiteParameter("@UserID", user.nUserID)
            });
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                {
                    // If several rows share the UserID, only the first row's ID is used.
                    nID = reader.GetInt32(0);
                }
            }
            // Example: UserID 7 with no row is inserted with Status 1. If UserID 7 already has row
            // ID 3, row 3 gets the new name and Status 1.
            if (-1 == nID)
            {
                cmd.CommandText = "insert into T_MonitorUser (UserID, UserName, Status) " +
                    " values (@UserID, @UserName, 1)";
                cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@UserID", user.nUserID),
                    new SQLiteParameter("@UserName", user.strUserName)
                });
            }
            else
            {
                // The update targets the primary key found above. Setting Status back to 1 marks
                // the user as present in the latest list.
                cmd.CommandText = string.Format("update T_MonitorUser set UserName = @UserName, Status = 1 where ID = {0}", nID);
                cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@UserName", user.strUserName)
                });
            }
            return cmd.ExecuteNonQuery();
        }

        private void DoUserSync()
        {
            CollectHelper.Instance.CltManager.Busin.OnUserChange();
        }

        /// <summary>
        /// Every user is set to Status 0 before the list is requested. Any user that a later
        /// SaveUsers does not write again therefore stays at 0.
        /// </summary>
        private void DownloadUsers()
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "update T_MonitorUser set Status = 0";
            cmd.ExecuteNonQuery();

            CollectHelper.Instance.CltManager.Communicate.GetUserList();
        }

        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtMonitorUserInfo:
                    // The Data array is checked for null and length before it is passed on. An
                    // empty list counts as "nothing to save" and triggers the sync event instead.
                    if (msg.Data != null && ((MonitorUserInfo[])msg.Data).Length > 0)
                    {
                        SaveUsers((MonitorUserInfo[])msg.Data);
                    }
                    else
                    {
                        DoUserSync();
                    }
                    break;
                case CollectDataType.cdtGetUserList:
                    DownloadUsers();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// GetCommand is pointed at a fresh connection from Access by assigning Connection. The
        /// finally block closes that connection whether or not the read throws.
        /// </summary>
        public List<MonitorUserData> GetUsers()
        {
            SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
            try
            {
                Connection = conn;
                SQLiteCommand cmd_query = GetCommand();
                cmd_query.CommandText = "select * from T_MonitorUser order by UserID";

                List<MonitorUserData> arrUsers = new List<MonitorUserData>();
                using (SQLiteDataReader reader = cmd_query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MonitorUserData newData = new MonitorUserData();
                        newData.nUserID = Convert.ToInt32(reader["UserID"]);
                        newData.strUserName = reader["UserName"].ToString();
                        newData.nStatus = Convert.ToInt32(reader["Status"]);

                        arrUsers.Add(newData);
                    }
                }
                return arrUsers;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
