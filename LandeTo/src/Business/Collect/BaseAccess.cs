/*
 * Wraps one SQLite connection with the helpers that the collectors and the transfer queue build
 * on. GetCommand binds a new command to the current Connection, ExecSQL and GetDataReader run SQL
 * text on it, and MaxValue reads a column maximum. The connection comes either from the Connection
 * setter or from a ClientManager, whose setter asks its Access object for a connection. Logging
 * goes through a LogHelper made in the constructor.
 */
using System;
using System.Data.SQLite;

using RMCommon;


namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 基础数据库操作类
    /// </summary>
    public class BaseAccess
    {
        #region 私有成员
            /// <summary>
            /// Stays null until Connection or Manager is set, and commands built before that have
            /// no connection to run on.
            /// </summary>
            protected SQLiteConnection connection = null;
            protected ClientManager manager;
            #region 写日志
                private LogHelper logHelper = null;
                //日志参数结束
                public void WriteLog(string Infor)
                {
                    // Logging is skipped quietly when no LogHelper exists.
                    if (logHelper != null)
                        logHelper.Write(Infor);
                }
            #endregion
        #endregion
        #region 保护成员
            /// <summary>
            /// 构造函数
            /// </summary>
            public BaseAccess()
            {
                this.logHelper = new LogHelper();
            }
        #endregion
        #region 公共成员
            /// <summary>
            /// 客户端管理类
            /// </summary>
            internal ClientManager Manager
            {
                get
                {
                    return manager;
                }
                set
                {
                    manager = value;
                    // Setting the manager also replaces Connection with one taken from the
                    // manager's Access object, overwriting any connection set earlier.
                    connection = manager.Access.GetConnection();
                }
            }
            /// <summary>
            /// 访问连接
            /// </summary>
            public SQLiteConnection Connection
            {
                get { return connection; }
                set { connection = value; }
            }
            /// <summary>
            /// 获取执行访问的命令接口
            /// </summary>
            /// <returns></returns>
            public SQLiteCommand GetCommand()
            {
                // Each call makes a fresh command bound to whatever Connection holds at that
                // moment, so swapping Connection affects later commands only.
                SQLiteCommand cmd = new SQLiteCommand(Connection);
                return cmd;
            }
            /// <summary>
            /// 执行SQL
            /// </summary>
            /// <param name="sql"></param>
            /// <returns></returns>
            public int ExecSQL(string sql)
            {
                using (SQLiteCommand cmd = this.GetCommand())
                {
                    cmd.CommandText = sql;
                    // Returns the affected row count, e.g. 0 when an update or delete matched no
                    // rows.
                    return cmd.ExecuteNonQuery();
                }
            }
            /// <summary>
            /// 获取工作源
            /// </summary>
            /// <param name="sql"></param>
            /// <returns></returns>
            public SQLiteDataReader GetDataReader(string sql)
            {
                // The reader disposes the command when it is closed
                using (SQLiteCommand cmd = this.GetCommand())
                {
                    cmd.CommandText = sql;
                    // The caller owns the returned reader and must Close it; the callers here do
                    // so in a finally block.
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    return reader;
                }
            }
            /// <summary>
            /// 获取最大字段值
            /// </summary>
            /// <param name="tableName"></param>
            /// <param name="fieldName"></param>
            /// <returns></returns>
            public int MaxValue(string tableName, string fieldName)
            {
                int nResult;
                // Builds text such as "select max(ID) from T_ChemReagentMask", with the names
                // inserted exactly as given.
                string strSQL = String.Format("select max({0}) from {1}", fieldName, tableName);
                SQLiteDataReader reader = this.GetDataReader(strSQL);
                try
                {
                    // max() over an empty table yields one row holding NULL, so both "no row" and
                    // NULL map to 0; with IDs 1 to 5 the result is 5.
                    if (!reader.Read() || reader.IsDBNull(0))
                        nResult = 0;
                    else
                        nResult = reader.GetInt32(0);
                }
                finally
                {
                    reader.Close();
                }
                return nResult;
            }
        #endregion
    }
}
