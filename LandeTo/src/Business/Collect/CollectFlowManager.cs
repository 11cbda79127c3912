/*
 * Manages T_Collect, the queue of collected records waiting to be sent upward. Each row holds a
 * data type, the ID of the record in that type's own table, and a Flag counting send attempts.
 * Collectors add rows with Insert, First picks the next row due for sending, UpdateState records
 * an attempt, and Finish deletes a confirmed row. Rows that reach 100 attempts are purged the
 * first time First runs in the process.
 */
using System;


namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 数据采集传输控制类
    /// </summary>
    public class CollectFlowManager : BaseAccess
    {
        #region 私有成员
            /// <summary>
            /// Static, so the purge runs once for all instances in the process.
            /// </summary>
            private static bool dataCleanupFlag = false;
            private const  int retryMaxCount = 100;
            /// <summary>
            /// 21600 seconds, that is six hours, between resends of the same row.
            /// </summary>
            private const  int retryInterval = 3600 * 6;   //重发间隔(秒)
            //数据清理
            private void Cleanup()
            {
                if (!dataCleanupFlag)   //Retry全局一次即可
                {
                    // Removes rows with Flag 100 or more, which First would not select again.
                    string strSQL = string.Format("delete from T_Collect where Flag >= {0}", retryMaxCount);
                    ExecSQL(strSQL);
                    dataCleanupFlag = true;
                }
            }
        #endregion
        #region 公共成员
            /// <summary>
            /// 插入数据标识
            /// </summary>
            /// <param name="nDataType">数据采集指令标识</param>
            /// <param name="nDataRecNo">采集数据记录标识</param>
            /// <returns></returns>
            public int Insert(int nDataType, int nDataRecNo)
            {
                string strSQL = String.Format(
                    "insert into T_Collect (DataType, DataRecNo, InsertDate)" +
                    " values ({0}, {1}, (DATETIME ('now', 'localtime')))", nDataType, nDataRecNo);
                return ExecSQL(strSQL);
            }
            /// <summary>
            /// 获取第一个需要传输的采集数据标识
            /// </summary>
            /// <param name="nID"></param>
            /// <param name="nDataType"></param>
            /// <param name="nDataRecNo"></param>
            /// <returns></returns>
            public bool First(ref int nID, ref int nDataType, ref int nDataRecNo)
            {
                Cleanup();
                string strSQL = String.Format(
                    "select ID, DataType, DataRecNo from T_Collect where (Flag = 0) or (Flag < {0} and (julianday(datetime('now', 'localtime')) - julianday(SendDate)) * 86400 >= {1}) order by Flag, ID limit 1",
                    retryMaxCount, retryInterval);
                System.Data.SQLite.SQLiteDataReader reader = GetDataReader(strSQL);
                try
                {
                    // The out values are cleared only on the null-reader branch; when no row
                    // qualifies they keep what the caller passed.
                    if (reader != null)
                    {
                        if (!reader.Read())
                            return false;
                        nID = reader.GetInt32(0);
                        nDataType = reader.GetInt32(1);
                        nDataRecNo = reader.GetInt32(2);
                        return true;
                    }
                    else
                    {
                        nID = 0;
                        nDataType = 0;
                        nDataRecNo = 0;
                        return false;
                    }
                }
                catch(Exception e)
                {
                    // Errors while reading are logged and reported as "no row".
                    WriteLog(e.Message);
                    return false;
                }
                finally
                {
                    reader.Close();
                }
            }
            /// <summary>
            /// 根据id，获取采集数据标识
            /// </summary>
            /// <param name="nID"></param>
            /// <param name="nDataType"></param>
            /// <param name="nDataRecNo"></param>
            /// <returns></returns>
            public bool Select(int nID, ref int nDataType, ref int nDataRecNo)
            {
                string strSQL = String.Format(
                    "select DataType, DataRecNo from T_Collect where ID = {0}", nID);
                System.Data.SQLite.SQLiteDataReader reader = GetDataReader(strSQL);
                try
                {
                    // An unknown ID returns false and leaves the out values as passed.
                    if (!reader.Read())
                        return false;
                    nDataType = reader.GetInt32(0);
                    nDataRecNo = reader.GetInt32(1);
                }
                finally
                {
                    reader.Close();
                }
                return true;
            }
            /// <summary>
            /// 更新发送状态
            /// </summary>
            public void UpdateState(int nID)
            {
                string strSQL = String.Format(
                    "update T_Collect set Flag=Flag+1, SendDate=(DATETIME ('now', 'localtime')) where ID = {0}", nID);
                this.ExecSQL(strSQL);
            }
            /// <summary>
            /// 删除记录
            /// </summary>
            public void Delete(int nID)
            {
                string strSQL = String.Format("delete from T_Collect where ID = {0}", nID);
                this.ExecSQL(strSQL);
            }
            /// <summary>
            /// 完成一次数据采集
            /// </summary>
            public void Finish(int nID)
            {
                // A confirmed row is removed rather than flagged, so its ID no longer resolves in
                // Select.
                Delete(nID);
            }
        #endregion
    }
}
