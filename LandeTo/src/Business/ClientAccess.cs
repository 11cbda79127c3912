using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.Business
{
    /// <summary>
    /// 数据库访问和数据线程的消息队列
    /// </summary>
    internal class ClientAccess : BaseBusin
    {
        private SQLiteConnection connection;
        private string fileName;
        private Queue<AccessMessage> queue = new Queue<AccessMessage>();
        private AutoResetEvent msgEvent = new AutoResetEvent(false);

        public string DatabaseKey { get; set; }

        // 打开模块目录下的数据库，按随附的表结构建表
        public bool Open()
        {
            try
            {
                string modulePath = CommonFunc.GetModulePath();
                fileName = Path.Combine(modulePath, "LandeTo.db");
                connection = GetConnection();
                SQLiteCommand cmd = new SQLiteCommand(File.ReadAllText(Path.Combine(modulePath, "RMSchema.sql")), connection);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("ClientAccess.Open failed: {0}", e.Message));
                return false;
            }
        }

        // 每次返回新打开的连接，由调用者关闭
        public SQLiteConnection GetConnection()
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = fileName;
            if (!string.IsNullOrEmpty(DatabaseKey))
                builder.Password = DatabaseKey;
            SQLiteConnection conn = new SQLiteConnection(builder.ToString());
            conn.Open();
            return conn;
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        public bool Initialize()
        {
            try
            {
                CollectFactory.Initialize(connection);
                return true;
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("ClientAccess.Initialize failed: {0}", e.Message));
                return false;
            }
        }

        // 任意线程放入消息
        public void PutMsg(CollectDataType dataType, object data, int param1 = 0, int param2 = 0)
        {
            PutMsg(new AccessMessage { DataType = dataType, Data = data, Param1 = param1, Param2 = param2 });
        }

        public void PutMsg(AccessMessage msg)
        {
            lock (queue)
            {
                queue.Enqueue(msg);
            }
            msgEvent.Set();
        }

        // 数据线程：处理排队的消息
        public void DoWait()
        {
            msgEvent.WaitOne(100);
            while (true)
            {
                AccessMessage msg;
                lock (queue)
                {
                    if (queue.Count == 0)
                        return;
                    msg = queue.Dequeue();
                }
                try
                {
                    ICollectFlowOperator collect = CollectFactory.GetInstance(connection, msg.DataType);
                    if (collect != null)
                        collect.ProcessMsg(msg);
                    else
                        DoTraceLog(string.Format("ClientAccess.DoWait: no collect for {0}.", msg.DataType));
                }
                catch (Exception e)
                {
                    DoTraceLog(string.Format("ClientAccess.DoWait {0} failed: {1}", msg.DataType, e.Message));
                }
            }
        }

        // 依次上传待传数据，直到没有或上传失败
        public void UploadData()
        {
            CollectFlowManager flow = new CollectFlowManager();
            flow.Connection = connection;
            int nID = 0, nDataType = 0, nDataRecNo = 0;
            try
            {
                while (flow.First(ref nID, ref nDataType, ref nDataRecNo))
                {
                    ICollectFlowOperator collect = CollectFactory.GetInstance(connection, (CollectDataType)nDataType);
                    if (collect == null || !collect.Upload(nID, nDataType, nDataRecNo))
                        break;
                }
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("ClientAccess.UploadData failed: {0}", e.Message));
            }
        }

        public void CollectData()
        {
            try
            {
                CollectFactory.CollectAll(connection);
            }
            catch (Exception e)
            {
                DoTraceLog(string.Format("ClientAccess.CollectData failed: {0}", e.Message));
            }
        }
    }
}
