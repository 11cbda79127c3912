/*
 * Keeps chat messages in the T_Chat table and drives the chat exchange with the upper machine.
 * ProcessMsg dispatches on the message's data type to save a live message, request history, store
 * a downloaded message, or record text and files sent from this side. History is pulled one record
 * at a time: a request carries the highest stored Serial, each valid reply is saved and triggers
 * the next request, and an empty or invalid reply ends the chain with a notification if unread
 * rows exist. The Display and unread queries open their own connection, assign it to Connection
 * and close it afterwards. All T_Chat access runs under one static lock.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using RMCommon;


namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 即时通讯服务数据采集类
    /// </summary>
    class CollectChatInfo : BaseCollect, ICollectFlowOperator
    {
        #region 私有成员
            //线程访问的锁
            static private Object chatLock = new Object();
            //数据清理
            private void Cleanup()
            {
                lock (chatLock)
                {
                    // Removes rows whose SaveDate is 365 or more days before SQLite's current UTC
                    // datetime(); a row saved 400 days ago is deleted, one saved 364 days ago
                    // stays.
                    string strSQL = "delete from T_Chat where (julianday(datetime())-julianday(SaveDate))>=365";
                    this.ExecSQL(strSQL);
                }
            }
        #endregion
        #region 实现虚函数
            /// <summary>
            /// 数据采集信息初始化
            /// </summary>
            public override void Initialize()
            {
                // Registers this type for all five chat data types, so CollectFactory.GetInstance
                // returns a CollectChatInfo for any of them.
                CollectFactory.Add(CollectDataType.cdtOnlineChat, this.GetType());
                CollectFactory.Add(CollectDataType.cdtChatInfo, this.GetType());
                CollectFactory.Add(CollectDataType.cdtDownloadChatInfo, this.GetType());
                CollectFactory.Add(CollectDataType.cdtSendChat, this.GetType());
                CollectFactory.Add(CollectDataType.cdtSendChatFile, this.GetType());
                // Runs when CollectFactory.Initialize creates the collector, on the connection it
                // assigned.
                Cleanup();
            }
            /// <summary>
            /// 采集工作参数
            /// </summary>
            public override void CollectData()
            {
                //不要数据采集
            }
            /// <summary>
            /// 设置数据采集类型
            /// </summary>
            /// <returns></returns>
            protected override CollectDataType GetDataType()
            {
                return CollectDataType.cdtChatInfo;
            }
            /// <summary>
            /// 设置数据采集响应类型
            /// </summary>
            /// <returns></returns>
            protected override CollectDataType GetConfirmDataType()
            {
                return CollectDataType.cdtDownloadChatInfo;
            }
            /// <summary>
            /// 设置上传命令类型
            /// </summary>
            /// <returns></returns>
            protected override BusinCommand GetBusinCommand()
            {
                return BusinCommand.cmdChat;
            }
            //采集数据
            protected override bool DoInsert(object data, ref int nRecID)
            {
                // Nothing is stored here; chat rows are written by ProcessMsg's handlers, and
                // ProcessMsg in this class does not call Insert.
                return true;
            }
            //向采集数据表中插入数据成功后的响应
            protected override void DoConfirm(int nDataRecNo)
            {
            }
            //向上位机发送数据
            protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
            {
                // Leaves info null and sends nothing itself.
                return true;
            }
        #endregion
        #region 工作实体
            //取最大可能的聊天记录序列号
            private long GetLastChatSerial()
            {
                lock (chatLock)
                {
                    string strSQL = "select max(Serial) from T_Chat";
                    SQLiteDataReader reader = this.GetDataReader(strSQL);
                    try
                    {
                        // An empty table gives one NULL row, so the download request then carries
                        // serial 0.
                        if (!reader.Read() || reader.IsDBNull(0))
                            return 0;
                        else
                            return reader.GetInt64(0);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
            //判断是否有效的聊天信息数据
            private bool IsValidChat(ChatInfo data)
            {
                // A zero or negative user ID, or an empty message, marks the reply as carrying no
                // chat, which ends a history download in DownloadChatInfo.
                return data.nUserID > 0 && !string.IsNullOrEmpty(data.strMsg);
            }
            //保存请求的聊天记录
            private void SaveChat(ChatInfo data)
            {
                lock (chatLock)
                {
                    // Runs on whatever Connection currently holds; the lock keeps inserts from
                    // interleaving with the other T_Chat queries of this process.
                    SQLiteCommand cmd = this.GetCommand();
                    cmd.CommandText = "insert into T_Chat (Serial, Direct, MsgType, Message, UserID, SaveDate) " +
                        " values (@Serial, @Direct, @MsgType, @Message, @UserID, @SaveDate)";
                    // The message's time_t nSaveTime is converted to a DateTime for SaveDate, the
                    // column that Cleanup and DisplayHistoryChats compare against.
                    cmd.Parameters.AddRange(new SQLiteParameter[] {
                        new SQLiteParameter("@Serial", data.nSerial), 
                        new SQLiteParameter("@Direct", data.nDirect), 
                        new SQLiteParameter("@MsgType", data.nDataType), 
                        new SQLiteParameter("@Message", data.strMsg), 
                        new SQLiteParameter("@UserID", data.nUserID), 
                        new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))});
                    cmd.ExecuteNonQuery();
                }
            }
            //请求历史聊天信息
            private void BeginDownloadChatInfo(object obj)
            {
                DownloadChatInfo download = new DownloadChatInfo();
                // Sends the highest stored Serial (0 when T_Chat is empty), so the request names
                // the point already reached.
                download.nSerial = GetLastChatSerial();
                byte[] data = CommonFunc.StructToBytes(download);
                CollectHelper.Instance.CltManager.Communicate.SendData((int)BusinCommand.cmdDownloadChat, data, data.Length);
            }
            //保存在线实时信息
            private void SaveOnlineChatInfo(object obj, int nUserID)
            {
                // obj must be the raw byte array of a ChatInfo struct; nUserID comes from the
                // message's Param2, not from the decoded struct.
                ChatInfo data = (ChatInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(ChatInfo));
                SaveChat(data);
                // The row is saved before the business layer is notified, so a handler that reads
                // T_Chat already sees it.
                this.DoOnlineChatSync(nUserID, data);
            }
            //答复在线聊天信息
            private void DoOnlineChatSync(int nUserID, ChatInfo ci)
            {
                CollectHelper.Instance.CltManager.Busin.OnRemoteOnlineChat(nUserID, ci);
            }
            //保存请求的聊天记录
            private bool DownloadChatInfo(object obj)
            {
                ChatInfo data = (ChatInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(ChatInfo));
                if (IsValidChat(data))
                {
                    SaveChat(data);
                    // The notification goes out only if some unread row exists.
                    this.DoChatSync(data.nUserID);
                    // Requests the next record right away, so each stored reply leads to one more
                    // request until an invalid or empty reply arrives.
                    BeginDownloadChatInfo(null);
                    return true;
                }
                else
                    return false;
            }
            //有未读聊天信息时通知
            private void DoChatSync(int nUserID)
            {
                // The check covers unread rows of every user, not just nUserID.
                if (!_ExistsNonReadChats())
                    return;

                // nUserID is 0 when this is called at the end of a download chain.
                CollectHelper.Instance.CltManager.Busin.OnRemoteChat(nUserID);
            }
            //保存下属分站接收到的监测中心发送的信息
            private void SaveSendChat(string strMsg, int nUserID)
            {
                ChatInfo data = new ChatInfo();
                data.nSerial = 0;
                data.nDirect = (int)MessageDirect.msgdtToMonitor;   //客户端发送
                // Same as SaveSendChatFile except for nDataType: 0 here for text, 1 there for a
                // file name.
                data.nDataType = 0;
                data.nUserID = nUserID;
                data.strMsg = strMsg;
                // Stamped with the local clock as time_t, which SaveChat converts back to a
                // DateTime.
                data.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);
                SaveChat(data);
            }
            //保存监测中心发送的文件
            private void SaveSendChatFile(string strFileName, int nUserID)
            {
                ChatInfo data = new ChatInfo();
                data.nSerial = 0;
                data.nDirect = (int)MessageDirect.msgdtToMonitor;   //客户端发送
                data.nDataType = 1;
                data.nUserID = nUserID;
                // The file name is stored in the Message column, and nDataType 1 marks the row as
                // a file.
                data.strMsg = strFileName;
                data.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);
                SaveChat(data);
            }
            //信息处理
            public override void ProcessMsg(AccessMessage msg)
            {
                // Data types not listed here are ignored.
                switch (msg.DataType)
                {
                    case CollectDataType.cdtOnlineChat:
                        // Param2 carries the user ID for live and sent messages; Data is a byte
                        // array for live and downloaded chats but a string for sent text and
                        // files.
                        SaveOnlineChatInfo(msg.Data, msg.Param2);
                        break;
                    case CollectDataType.cdtChatInfo:
                        BeginDownloadChatInfo(msg.Data);
                        break;
                    case CollectDataType.cdtDownloadChatInfo:
                        // A nonzero Param1 means the reply holds a record; when it is zero, or the
                        // record is invalid, no further request is sent and only the unread
                        // notification with user 0 runs.
                        if (msg.Param1 != 0)
                        {
                            if (!DownloadChatInfo(msg.Data))
                            {
                                DoChatSync(0);
                            }
                        }
                        else
                        {
                            DoChatSync(0);
                        }
                        break;
                    case CollectDataType.cdtSendChat:
                        SaveSendChat((string)msg.Data, msg.Param2);
                        break;
                    case CollectDataType.cdtSendChatFile:
                        SaveSendChatFile((string)msg.Data, msg.Param2);
                        break;
                }
            }
            /// <summary>
            /// Reads every row the command returns into ChatData; CreateDate and Flag are not
            /// written by SaveChat, so their values come from the table itself.
            /// </summary>
            private List<ChatData> DisplayChats(SQLiteCommand cmd)
            {
                List<ChatData> chatList = new List<ChatData>();
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        ChatData chat = new ChatData();
                        chat.nSerial = Convert.ToInt64(reader["Serial"]);
                        chat.nDirect = Convert.ToInt32(reader["Direct"]);
                        chat.nMsgType = Convert.ToInt32(reader["MsgType"]);
                        chat.strMsg = reader["Message"].ToString();
                        chat.nUserID = Convert.ToInt32(reader["UserID"]);
                        chat.SaveTime = Convert.ToDateTime(reader["SaveDate"]);
                        chat.CreateTime = Convert.ToDateTime(reader["CreateDate"]);
                        chat.nFlag = Convert.ToInt32(reader["Flag"]);
                        chatList.Add(chat);
                    }
                }
                finally
                {
                    reader.Close();
                }
                return chatList;
            }
            public List<ChatData> DisplayRecentChats(int nUserID)
            {
                lock (chatLock)
                {
                    // A fresh connection from the client manager replaces Connection for this call
                    // and is closed in finally; afterwards Connection still refers to that closed
                    // connection.
                    SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                    try
                    {
                        this.Connection = conn;
                        string strSQL = String.Format(
                            "select * from T_Chat " +
                            " where UserID = {0} and Flag = 0 order by SaveDate", nUserID);
                        SQLiteCommand cmd = this.GetCommand();
                        cmd.CommandText = strSQL;
                        List<ChatData> chatList = this.DisplayChats(cmd);
                        // Only when rows were returned are they marked read (Flag 1), so a second
                        // call for the same user returns an empty list until new messages arrive;
                        // both statements run under chatLock, so SaveChat in this process cannot
                        // add a row between them.
                        if (chatList.Count > 0)
                        {
                            strSQL = String.Format(
                                "update T_Chat set Flag = 1 where UserID = {0} and Flag = 0", nUserID);
                            cmd.CommandText = strSQL;
                            cmd.ExecuteNonQuery();
                        }
                        return chatList;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            public List<ChatData> DisplayHistoryChats(int nUserID, DateTime beginDate, DateTime endDate)
            {
                // Widens the range to whole days: a begin of 14:30 becomes 00:00:00 of that day,
                // and an end of 09:10 becomes 23:59:59 of its day.
                DateTime bDate = new DateTime(beginDate.Year, beginDate.Month, beginDate.Day, 0, 0, 0);
                DateTime eDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                lock (chatLock)
                {
                    SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                    try
                    {
                        this.Connection = conn;
                        string strSQL = "select * from T_Chat " +
                            " where UserID = @UserID and SaveDate >= @BeginDate and SaveDate <= @EndDate";
                        SQLiteCommand cmd = this.GetCommand();
                        cmd.CommandText = strSQL;
                        cmd.Parameters.AddRange(new SQLiteParameter[] {
                        new SQLiteParameter("@UserID", nUserID),
                        new SQLiteParameter("@BeginDate", bDate),
                        new SQLiteParameter("@EndDate", eDate)});
                        List<ChatData> chatList = this.DisplayChats(cmd);
                        // Unread rows in the range are marked read once shown; rows already read
                        // are returned too and left as they are.
                        if (chatList.Count > 0)
                        {
                            strSQL = 
                                "update T_Chat set Flag = 1" +
                                " where Flag = 0 and UserID = @UserID and SaveDate >= @BeginDate and SaveDate <= @EndDate";
                            cmd.CommandText = strSQL;
                            cmd.Parameters.AddRange(new SQLiteParameter[] {
                                new SQLiteParameter("@UserID", nUserID),
                                new SQLiteParameter("@BeginDate", bDate),
                                new SQLiteParameter("@EndDate", eDate)});
                            cmd.ExecuteNonQuery();
                        }
                        return chatList;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            /// <summary>
            /// Runs on the current Connection under chatLock; any unread row of any user makes the
            /// result true.
            /// </summary>
            private bool _ExistsNonReadChats()
            {
                lock (chatLock)
                {
                    SQLiteCommand cmd = this.GetCommand();
                    cmd.CommandText = "select ID from T_Chat where Flag = 0 limit 1";
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    try
                    {
                        if (!reader.Read())
                            return false;
                        return true;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
            /// <summary>
            /// Opens its own connection for the check and closes it afterwards.
            /// </summary>
            public bool ExistsNonReadChats()
            {
                SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                try
                {
                    this.Connection = conn;
                    return _ExistsNonReadChats();
                }
                finally
                {
                    conn.Close();
                }
            }
            /// <summary>
            /// There is no ORDER BY, so which unread user is returned depends on SQLite's row
            /// order; nUserID is left unchanged when nothing is unread.
            /// </summary>
            private bool _FirstNonReadChats(ref int nUserID)
            {
                lock (chatLock)
                {
                    SQLiteCommand cmd = this.GetCommand();
                    cmd.CommandText = "select UserID from T_Chat where Flag = 0 limit 1";
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    try
                    {
                        if (!reader.Read())
                            return false;
                        nUserID = reader.GetInt32(0);
                        return true;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
            /// <summary>
            /// 取第一个未阅读聊天记录的用户标识
            /// </summary>
            /// <param name="nUserID">获取的用户标识</param>
            public bool FirstNonReadChats(ref int nUserID)
            {
                // Taking chatLock here and again in _FirstNonReadChats is allowed because a C#
                // lock is re-entrant for the thread that holds it.
                lock (chatLock)
                {
                    SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                    try
                    {
                        this.Connection = conn;
                        return _FirstNonReadChats(ref nUserID);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        #endregion
    }
}
