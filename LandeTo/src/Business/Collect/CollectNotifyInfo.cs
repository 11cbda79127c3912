/*
 * Fetches remote notification messages one at a time into T_Notify and serves them to the display
 * side. A cdtNotifyInfo message may carry a product filter; if the device passes it, a
 * cmdDownloadNotify request is sent with the highest stored serial and the OS UI language. Each
 * cdtDownloadNotifyInfo reply with nonzero Param1 and a non-empty message is stored, and then the
 * next request goes out at once. A reply with Param1 of 0 or an empty message ends the chain, and
 * OnRemoteNotify is raised if any unread rows exist. The display methods return rows and set Flag
 * to 1. A static lock serializes all database access in this class across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Globalization;

using RMCommon;
namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 远程消息
    /// </summary>
    public class NotifyData
    {
        public Int64 nSerial;       //序列号
        public Int32 nNotifyType;   //通知消息类型
        public string strMsg;       //通知消息内容
        public DateTime SaveTime;   //远程通知存储时间
        public DateTime CreateTime;    //消息创建时间
        public int nFlag;           //标志位， 0:未显示过的远程消息； 1:已显示过的远程消息
    }

    /// <summary>
    /// 远程消息通知
    /// </summary>
    class CollectNotifyInfo : BaseCollect, ICollectFlowOperator
    {
        /// <summary>
        /// Static, so every instance shares one lock. Saving and the select-then-mark-read
        /// sequences therefore cannot interleave.
        /// </summary>
        static Object notifyLock = new Object();    //数据库访问锁

        /// <summary>
        /// 数据清理
        /// </summary>
        private void Cleanup()
        {
            lock (notifyLock)
            {
            	//--保存日期超过365天的消息
                string strSQL = "delete from T_Notify where (julianday(datetime())-julianday(SaveDate))>=365";
                ExecSQL(strSQL);
            }            
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtNotifyInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtDownloadNotifyInfo, this.GetType());

            // Old messages are purged each time the collector is initialized.
            Cleanup();
        }

        public override void CollectData()
        {
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtNotifyInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtDownloadNotifyInfo;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdNotify;
        }

        /// <summary>
        /// The base insert path stores nothing for this type; notifications reach the table only
        /// through SaveNotify.
        /// </summary>
        protected override bool DoInsert(Object data, ref int nRecID)
        {
            return true;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
        }

        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            return true;
        }

        //从远程消息表中获取最后一个远程通知的序列号，在启动时进行远程通知获取处理
        private Int64 GetLastNotifySerial()
        {
            // Returns the highest stored serial. max() on an empty table yields NULL, which is
            // caught by IsDBNull, so the first request is sent with serial 0.
            lock (notifyLock)
            {
                string strQuery = string.Format("select max(Serial) from T_Notify");
                using (SQLiteDataReader reader = GetDataReader(strQuery))
                {
                    if ((!reader.Read()) || reader.IsDBNull(0))
                        return 0;
                    else
                        return reader.GetInt64(0);
                }
            }
        }

        /// <summary>
        /// The reply's time_t save time is converted to DateTime before it is stored.
        /// </summary>
        private void SaveNotify(NotifyInfo data)
        {
            lock (notifyLock)
            {
                SQLiteCommand cmd = GetCommand();
                cmd.CommandText = "insert into T_Notify (Serial, NotifyType, Message, SaveDate) " +
                    " values (@Serial, @NotifyType, @Message, @SaveDate)";
                cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@Serial", data.nSerial),
                    new SQLiteParameter("@NotifyType", data.nType),
                    new SQLiteParameter("@Message", data.strMsg),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime)),
                });
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// When obj is null, which is how the download chain calls it, no filter is applied.
        /// Otherwise each filter field of zero or empty is a wildcard, and any other mismatch stops
        /// without sending. Example: a filter with type 0 and model 5 on a device of model 3
        /// returns early.
        /// </summary>
        private void BeginDownloadNotifyInfo(Object obj)
        {
            //根据获取远程通知命令数据，确认获取本台分析仪的通知消息
            if (obj != null)
            {
                ProductInfo filter = (ProductInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(ProductInfo));
                //--
                if (filter.nProductType > 0 && filter.nProductType != CollectHelper.Instance.ProductInfo.nProductType)
                    return;
                if (filter.nProductModel > 0 && filter.nProductModel != CollectHelper.Instance.ProductInfo.nProductModel)
                    return;
                if (!string.IsNullOrEmpty(filter.strDeviceID) && filter.strDeviceID != CollectHelper.Instance.ProductInfo.strDeviceID)
                    return;
            }
            DownloadNotifyInfo down = new DownloadNotifyInfo();
            down.nSerial = GetLastNotifySerial();   //--最后一个通知消息的序列号
            // InstalledUICulture is the UI culture the operating system was installed with, not
            // the culture of the current thread.
            down.nLanguage = CultureInfo.InstalledUICulture.LCID;   //获取本台分析仪当前语言
            byte[] reqBytes = CommonFunc.StructToBytes(down);
            CollectHelper.Instance.CltManager.Communicate.SendData((int)BusinCommand.cmdDownloadNotify, reqBytes, reqBytes.Length);
        }

        /// <summary>
        /// Only an empty or null message text marks a reply as invalid, and that is what ends the
        /// download chain.
        /// </summary>
        private bool IsValidNotify(NotifyInfo data)
        {
            if (string.IsNullOrEmpty(data.strMsg))
                return false;
            //--
            return true;
        }

        /// <summary>
        /// Returns false for an invalid reply, and ProcessMsg then runs DoNotifySync. A valid reply
        /// is saved and the next request is sent right away.
        /// </summary>
        private Boolean DownloadNotifyInfo(object obj)
        {
            NotifyInfo data = (NotifyInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(NotifyInfo));
            if( IsValidNotify(data) )
            {
                SaveNotify(data);
                BeginDownloadNotifyInfo(null);  //再次获取发布器的通知消息
                return true;
            }
            else
                return false;
        }

        //新通知消息处理
        private void DoNotifySync()
        {
            // Skips the event when there is nothing unread to show.
            if (!ExistsNonReadNotifys())
            {
                return;
            }
            CollectHelper.Instance.CltManager.Busin.OnRemoteNotify();
        }

        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtNotifyInfo:
                    BeginDownloadNotifyInfo(msg.Data);
                    break;
                case CollectDataType.cdtDownloadNotifyInfo:
                    // Data is decoded only when Param1 is nonzero. With Param1 of 0 the chain ends
                    // and only the unread check runs.
                    if (msg.Param1 != 0)
                    {
                        if ( !DownloadNotifyInfo(msg.Data) )
                        {
                            DoNotifySync();
                        }
                    }
                    else
                    {
                        DoNotifySync();
                    }
                    break;
            }
        }

        /// <summary>
        /// 获取远程通知
        /// </summary>
        public List<NotifyData> DisplayNotifys(SQLiteCommand cmd)
        {
            List<NotifyData> arrData = new List<NotifyData>();
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    NotifyData newData = new NotifyData();
                    newData.nSerial = Convert.ToInt64(reader["Serial"]);
                    newData.nNotifyType = Convert.ToInt32(reader["NotifyType"]);
                    newData.strMsg = reader["Message"].ToString();                    
                    newData.SaveTime = Convert.ToDateTime(reader["SaveDate"]);
                    newData.CreateTime = Convert.ToDateTime(reader["CreateDate"]);
                    newData.nFlag = Convert.ToInt32(reader["Flag"]);
                    arrData.Add(newData);
                }
            }
            return arrData;
        }

        /// <summary>
        /// 查询全部未显示过的通知消息记录
        /// </summary>
        public List<NotifyData> DisplayRecentNotifys()
        {
            // The lock is held across both the select and the update. A SaveNotify in this process
            // therefore cannot insert a row that would be marked read without having been
            // returned.
            lock (notifyLock)
            {
                SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                try
                {
                    Connection = conn;
                    SQLiteCommand cmd = GetCommand();
                    //--获取当前未显示的所有通知消息记录
                    cmd.CommandText = "select * from T_Notify where Flag = 0 order by SaveDate";
                    List<NotifyData> arrNotifys = DisplayNotifys(cmd);
                    // The update runs only when something was returned, and it marks read only
                    // rows that were still at Flag 0.
                    if (arrNotifys.Count > 0)
                    {
                        //--将此次获取的未显示的通知消息记录设为已显示

                        cmd.CommandText = "update T_Notify set Flag=1 where Flag = 0";       
                        cmd.ExecuteNonQuery();
                    }
                    return arrNotifys;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 查询某个日期段内history通知消息记录
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<NotifyData> DisplayHistoryNotifys(DateTime beginDate, DateTime endDate)
        {
            DateTime bDate = new DateTime(beginDate.Year, beginDate.Month, beginDate.Day, 0, 0, 0);
            DateTime eDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            lock (notifyLock)
            {
                SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                try
                {
                    Connection = conn;
                    SQLiteCommand cmd = GetCommand();
                    cmd.CommandText = "select * from T_Notify " + 
                        " where SaveDate >= @BeginDate and SaveDate <= @EndDate";
                    cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@BeginDate", bDate),
                    new SQLiteParameter("@EndDate", eDate),
                    });
                    List<NotifyData> arrNotifys = DisplayNotifys(cmd);
                    // Only unread rows inside the same date range are marked as read. Unread rows
                    // outside the range keep Flag 0.
                    if (arrNotifys.Count > 0)
                    {
                        cmd.CommandText = "update T_Notify set Flag = 1 where Flag = 0" + 
                        " and SaveDate >= @BeginDate and SaveDate <= @EndDate";
                        cmd.Parameters.AddRange(new SQLiteParameter[] {
                            new SQLiteParameter("@BeginDate", bDate),
                            new SQLiteParameter("@EndDate", eDate)
                        });
                        cmd.ExecuteNonQuery();
                    }
                    return arrNotifys;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// LIMIT 1 lets the query stop at the first unread row. The result is used only to check
        /// whether any unread row exists.
        /// </summary>
        public Boolean ExistsNonReadNotifys()
        {
            lock (notifyLock)
            {
                SQLiteConnection conn = CollectHelper.Instance.CltManager.Access.GetConnection();
                try
                {
                    Connection = conn;
                    SQLiteCommand cmd = GetCommand();
                    //--获取当前未显示的所有通知消息记录
                    cmd.CommandText = "select ID from T_Notify where Flag = 0 limit 1";
                    using( SQLiteDataReader reader = cmd.ExecuteReader() )
                    {
                        if (!reader.Read())
                        {
                            return false;
                        }
                        return true;
                    }
                }
                finally
                {
                    conn.Close();
                }                
            }
        }
    }
}
