/*
 * Defines the reagent mask record exchanged as raw bytes with the upper machine, and the collector
 * that stores, uploads and confirms such records through T_ChemReagentMask and the shared
 * T_Collect queue. Incoming mask info is inserted unless an identical row exists, then queued by
 * BaseCollect.Insert. DoUpload reads the row back for sending, and a confirm marks it finished. A
 * set message instead stores a decoded mask on the client manager's Reg object and logs it.
 */
using System;
using System.Runtime.InteropServices;
using RMCommon;


namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 设备化验遮蔽液等信息
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceChemReagentMaskInfo
    {
        /// <summary>
        /// Sequential layout with Pack 1 makes the byte image used by StructToBytes and
        /// BytesToStruct follow field order with no padding, so reordering or retyping fields
        /// changes the exchanged bytes; nParam carries the T_Collect row ID on upload.
        /// </summary>
        public int nParam;
        public int nStartPos;
        public int nEndPos;
        public int nAgentID;
        public float fParam;
        /// <summary>
        /// Seconds as time_t, converted to and from the SaveDate column by CommonFunc.
        /// </summary>
        public long nSaveTime;
        /// <summary>
        /// Compares every field except nSaveTime, so masks saved at different times still count as
        /// equal; this overload does not replace object.Equals.
        /// </summary>
        public bool Equals(DeviceChemReagentMaskInfo value)
        {
            return nParam == value.nParam && nStartPos == value.nStartPos && nEndPos == value.nEndPos && nAgentID == value.nAgentID && fParam == value.fParam;
        }
    }
    /// <summary>
    /// 数据采集类
    /// </summary>
    class CollectChemReagentMaskInfo : BaseCollect, ICollectFlowOperator
    {
        #region 私有成员
            //数据清理
            private void Cleanup()
            {
                // Same 365-day rule as the chat table: rows saved a year or more ago by SQLite's
                // UTC clock are deleted.
                string strSQL = "delete from T_ChemReagentMask where (julianday(datetime())-julianday(SaveDate))>=365";
                this.ExecSQL(strSQL);
            }
        #endregion
        #region 保护成员
            /// <summary>
            /// 数据采集信息初始化
            /// </summary>
            public override void Initialize()
            {
                // Registers three data types, then cleanup runs on the connection that
                // CollectFactory.Initialize assigned.
                CollectFactory.Add(CollectDataType.cdtChemReagentMaskInfo, this.GetType());
                CollectFactory.Add(CollectDataType.cdtChemReagentMaskInfoConfirm, this.GetType());
                CollectFactory.Add(CollectDataType.cdtChemSetReagentMaskInfo, this.GetType());
                Cleanup();
            }
            /// <summary>
            /// 采集工作参数
            /// </summary>
            public override void CollectData()
            {
                //不要数据采集
            }
            //插入采集数据
            private int _Insert(DeviceChemReagentMaskInfo data, int nDataType)
            {
                // Returns the affected row count, 1 on success; a failure is logged and reported
                // as 0, which DoInsert treats as a rejection.
                int nResult = 0;
                try
                {
                    System.Data.SQLite.SQLiteCommand cmd = this.GetCommand();
                    cmd.CommandText = "insert into T_ChemReagentMask (StartPos, EndPos, AgentID, Param, SaveDate, DataType)" +
                        " values (@StartPos, @EndPos, @AgentID, @Param, @SaveDate, @DataType)";
                    cmd.Parameters.AddRange(new System.Data.SQLite.SQLiteParameter[] {
                        new System.Data.SQLite.SQLiteParameter("@StartPos", data.nStartPos), 
                        new System.Data.SQLite.SQLiteParameter("@EndPos", data.nEndPos), 
                        new System.Data.SQLite.SQLiteParameter("@AgentID", data.nAgentID), 
                        new System.Data.SQLite.SQLiteParameter("@Param", data.fParam), 
                        new System.Data.SQLite.SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime)),
                        new System.Data.SQLite.SQLiteParameter("@DataType", nDataType)
                    });
                    nResult = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.WriteLog(e.Message);
                }
                return nResult;
            }
            //读取采集数据
            private bool _Select(int nID, ref DeviceChemReagentMaskInfo data)
            {
                // Reads one row by its ID; nParam is not filled here because DoUpload sets it.
                string strSQL = String.Format("select * from T_ChemReagentMask where ID={0}", nID);
                System.Data.SQLite.SQLiteDataReader reader = this.GetDataReader(strSQL);
                try
                {
                    if (!reader.Read())
                        return false;
                    data.nStartPos = Convert.ToInt32(reader["StartPos"]);
                    data.nEndPos = Convert.ToInt32(reader["EndPos"]);
                    data.nAgentID = Convert.ToInt32(reader["AgentID"]);
                    data.fParam = Convert.ToSingle(reader["Param"]);
                    // SaveDate is turned back into time_t so the uploaded struct carries the same
                    // form the data arrived in.
                    data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(reader["SaveDate"]));
                }
                finally
                {
                    reader.Close();
                }
                return true;
            }
            //判断数据是否存在
            private bool _Exists(DeviceChemReagentMaskInfo data, int nDataType, ref int nID)
            {
                System.Data.SQLite.SQLiteCommand cmd = this.GetCommand();
                cmd.CommandText = "select ID from T_ChemReagentMask " +
                    " where StartPos = @StartPos and EndPos = @EndPos and AgentID = @AgentID and Param = @Param and DataType = @DataType";
                cmd.Parameters.AddRange(new System.Data.SQLite.SQLiteParameter[] {
                    new System.Data.SQLite.SQLiteParameter("@StartPos", data.nStartPos), 
                    new System.Data.SQLite.SQLiteParameter("@EndPos", data.nEndPos), 
                    new System.Data.SQLite.SQLiteParameter("@AgentID", data.nAgentID),
                    new System.Data.SQLite.SQLiteParameter("@Param", data.fParam), 
                    new System.Data.SQLite.SQLiteParameter("@DataType", nDataType)
                });
                System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader();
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
            //删除数据
            private void _Delete(int nID)
            {
                string strSQL = String.Format("delete from T_ChemReagentMask where ID={0}", nID);
                ExecSQL(strSQL);
            }
            //结束采集
            private void _Finish(int nID)
            {
                // Flag 1 marks the record as confirmed, and CompleteDate takes the local time.
                string strSQL = String.Format("update T_ChemReagentMask set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
                ExecSQL(strSQL);
            }
            protected override CollectDataType GetDataType()
            {
                return CollectDataType.cdtChemReagentMaskInfo;
            }
            protected override CollectDataType GetConfirmDataType()
            {
                return CollectDataType.cdtChemReagentMaskInfoConfirm;
            }
            protected override BusinCommand GetBusinCommand()
            {
                return BusinCommand.cmdChemUploadReagentMask;
            }
            //采集数据
            protected override bool DoInsert(object data, ref int nRecID)
            {
                try
                {
                    // An identical row means no new record and no queue entry, so repeated
                    // identical messages are stored once.
                    if (_Exists((DeviceChemReagentMaskInfo)data, 0, ref nRecID))
                        return false;
                    if (_Insert((DeviceChemReagentMaskInfo)data, 0) == 0)
                        return false;
                    // The new record's ID is taken as the table's largest ID, which requires that
                    // no other insert ran in between.
                    nRecID = MaxValue("T_ChemReagentMask", "ID");
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception, including a failed cast when data is not this struct, is
                    // logged and counted as a rejection.
                    WriteLog(e.Message);
                    return false;
                }
            }
            //向采集数据表中插入数据成功后的响应
            protected override void DoConfirm(int nDataRecNo)
            {
                //标记数据表中的记录已完成
                _Finish(nDataRecNo);
            }
            //向上位机发送数据
            protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
            {
                DeviceChemReagentMaskInfo data = new DeviceChemReagentMaskInfo();
                if (!_Select(nDataRecNo, ref data))
                    return false;
                // The struct carries the T_Collect queue ID in nParam; Confirm looks the queue row
                // up by that same kind of ID.
                data.nParam = nID;
                info = data;
                return true;
            }
            //设置远程存储的化验遮蔽液编号
            private void SetReagentMaskInfo(object obj)
            {
                // A null payload is ignored; otherwise the bytes must form a
                // DeviceChemReagentMaskInfo.
                if (obj != null)
                {
                    DeviceChemReagentMaskInfo mask = (DeviceChemReagentMaskInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(DeviceChemReagentMaskInfo));
                    // Kept on the client manager's Reg object rather than in the table, and not
                    // queued for upload.
                    CollectHelper.Instance.CltManager.Reg.ChemReagentMask = mask;
                    CollectHelper.Instance.WriteLog(String.Format("Set ChemReagentMask For Remote: Start={0}, End={1}, Agent={2}", mask.nStartPos, mask.nEndPos, mask.nAgentID));
                }
            }
            /// <summary>
            /// 处理从上位机中载入的信息
            /// </summary>
            /// <param name="msg"></param>
            public override void ProcessMsg(AccessMessage msg)
            {
                // Data is the struct itself for mask info, a boxed queue ID for a confirm and a
                // byte array for a set; other data types are ignored.
                switch (msg.DataType)
                {
                    case CollectDataType.cdtChemReagentMaskInfo:
                        Insert(msg.Data);
                        break;
                    case CollectDataType.cdtChemReagentMaskInfoConfirm:
                        Confirm(msg.Data);
                        break;
                    case CollectDataType.cdtChemSetReagentMaskInfo:
                        SetReagentMaskInfo(msg.Data);
                        break;
                }
            }
        #endregion
    }
}
