/*
 * Records reagent consumption as one running total per reagent per day in T_ReagentConsume and
 * feeds finished days into the upload flow. Insert messages go through the base Insert into
 * DoInsert. DoInsert adds the volume to today's open row with the same name, type and consume
 * type, or starts a new row. Flag 0 marks an open row, 2 a row queued for upload, and 1 a
 * confirmed row. CollectData runs at Initialize and queues rows from earlier days, setting Flag 2.
 * DoUpload reads a row back for sending, and confirmation messages go to the base Confirm, whose
 * DoConfirm hook sets Flag 1.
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
    //试剂消耗
    class CollectReagentConsumeInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }

        public override void CollectData()
        {
            //非实时数据，超过自然日且未发送的记录加入上传流程
            int nMaxRecs = 1000;
            // The array has the same size as the query's LIMIT, so nCount can never exceed it.
            int[] arrRecs = new int[nMaxRecs];
            int nCount = 0;
            SQLiteCommand cmd_query = GetCommand();
            // datetime('yyyy-MM-dd') is midnight at the start of today, so only rows saved before
            // today qualify. Example: at 15:00, an open row saved yesterday at 23:00 is queued,
            // but one saved today at 09:00 keeps accumulating.
            cmd_query.CommandText = string.Format("select ID from T_ReagentConsume " +
            " where SaveDate < datetime('{0}') and Flag = 0 order by ID limit {1}",
            string.Format("{0:yyyy-MM-dd}", DateTime.Now), nMaxRecs);
            using (SQLiteDataReader reader = cmd_query.ExecuteReader())
            {
                while (reader.Read())
                {
                    arrRecs[nCount] = reader.GetInt32(0);
                    nCount++;
                }
            }
            if (nCount > 0)
            {
                CollectFlowManager mgr = new CollectFlowManager();
                mgr.Connection = Connection;
                for (int i = 0; i < nCount; ++i)
                {
                    mgr.Insert((int)(DataType), arrRecs[i]);
                    // Flag 2 is set as soon as the row is queued. That keeps the row from being
                    // queued again and keeps _Exists from adding more volume to it.
                    _UpdateSendState(arrRecs[i]);
                }
            }
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtReagentConsumeInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtReagentConsumeInfoConfirm, this.GetType());

            Cleanup();

            // Queues rows left open from earlier days as soon as the collector starts.
            CollectData();
        }

        private int _Insert(DeviceReagentConsumeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_ReagentConsume (ReagentName, ReagentType, ConsumeType, ConsumeVolume, SaveDate) " +
                " values (@ReagentName, @ReagentType, @ConsumeType, @ConsumeVolume, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@ReagentName", data.strReagentName),
                    new SQLiteParameter("@ReagentType", data.strReagentType),
                    new SQLiteParameter("@ConsumeType", data.bConsumeType),
                    new SQLiteParameter("@ConsumeVolume", data.fConsumeVolume),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                });
            return cmd.ExecuteNonQuery();
        }

        private void _Update(int nID, DeviceReagentConsumeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            // Adds to the stored volume rather than replacing it, and moves SaveDate to the latest
            // event. Example: a stored 2.5 plus an incoming 0.5 gives 3.0.
            cmd.CommandText = string.Format("update T_ReagentConsume set ConsumeVolume = ConsumeVolume + @ConsumeVolume, SaveDate = @SaveDate where ID = {0}", nID);
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@ConsumeVolume", data.fConsumeVolume),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                });
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Looks for an open row (Flag 0) saved between the start of today and the start of
        /// tomorrow with the same reagent name, type and consume type. On a match it puts that
        /// row's ID into nID.
        /// </summary>
        private Boolean _Exists(DeviceReagentConsumeInfo data, ref int nID)
        {
            //--试剂使用相同进行时间累计
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = string.Format("select ID from T_ReagentConsume " +
            " where SaveDate > datetime('{0}') and SaveDate < datetime('{1}') " +
            " and ReagentName = @ReagentName and ReagentType = @ReagentType and ConsumeType = @ConsumeType" +
            " and Flag = 0",
            string.Format("{0:yyyy-MM-dd}", DateTime.Now),
            string.Format("{0:yyyy-MM-dd}", DateTime.Now.AddDays(1D))
            );
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@ReagentName", data.strReagentName),
                    new SQLiteParameter("@ReagentType", data.strReagentType),
                    new SQLiteParameter("@ConsumeType", data.bConsumeType)
                });
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return false;
                }
                nID = reader.GetInt32(0);
                return true;
            }
        }

        /// <summary>
        /// Fills the caller's struct from the row. It returns false if the ID no longer exists, and
        /// then the struct is left unchanged.
        /// </summary>
        private Boolean _Select(int nID, ref DeviceReagentConsumeInfo data)
        {
            string strSQL = string.Format("select * from T_ReagentConsume where ID = {0}", nID);
            using (SQLiteDataReader reader = GetDataReader(strSQL))
            {
                if (!reader.Read())
                    return false;
                data.strReagentName = reader["ReagentName"].ToString();
                data.strReagentType = reader["ReagentType"].ToString();
                data.bConsumeType = Convert.ToByte(reader["ConsumeType"]);
                data.fConsumeVolume = Convert.ToSingle(reader["ConsumeVolume"]);
                data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(reader["SaveDate"]));
            }
            return true;
        }

        private void _Delete(int nID)
        {
            string strSQL = string.Format("delete from T_ReagentConsume where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        /// <summary>
        /// Marks the row as confirmed and stamps CompleteDate with local time. This overwrites the
        /// time set when the row was queued.
        /// </summary>
        private void _Finish(int nID)
        {
            string strSQL = string.Format("update T_ReagentConsume set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        private void _UpdateSendState(int nID)
        {
            // Flag 2 means the row is queued for upload but not yet confirmed.
            string strSQL = string.Format("update T_ReagentConsume set Flag = 2, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtReagentConsumeInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtReagentConsumeInfoConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdReagentConsumeInfo;
        }

        /// <summary>
        /// nRecID gets either the matched row's ID or the table's largest ID read right after the
        /// insert. Exceptions are logged and swallowed, and the method returns false in every case.
        /// </summary>
        protected override bool DoInsert(Object data, ref int nRecID)
        {
            try
            {
                if (_Exists((DeviceReagentConsumeInfo)(data), ref nRecID))
                {
                    _Update(nRecID, (DeviceReagentConsumeInfo)(data));
                }
                else
                {
                    _Insert((DeviceReagentConsumeInfo)(data));
                    nRecID = MaxValue("T_ReagentConsume", "ID");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
            }
            return false;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        /// <summary>
        /// The flow record's ID nID travels in nParam, so the sent data can be tied back to its
        /// flow entry.
        /// </summary>
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceReagentConsumeInfo data = new DeviceReagentConsumeInfo();
            if (!_Select(nDataRecNo, ref data))
                return false;

            data.nParam = nID;
            info = data;

            return true;
        }

        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtReagentConsumeInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtReagentConsumeInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
