/*
 * Defines the DeviceRunOptions struct, which holds the authorisation state, limits on probation
 * and offline days, and a save time. The collector stores each uploaded value in T_RunOptions and
 * takes part in the base upload flow. Insert messages append a row through DoInsert. DoUpload
 * reads a row back and tags it with the flow ID, and confirmation messages go to the base Confirm,
 * whose DoConfirm hook sets Flag 1 on the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data.SQLite;

using RMCommon;

namespace LandeTo.Business.Collect
{
    //运行参数
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public struct DeviceRunOptions
    {
        /// <summary>
        /// Pack = 1 with sequential layout gives a fixed 21-byte image (4+1+4+4+8) for the
        /// byte/struct conversions. nParam carries the flow ID on upload, and inside startup params
        /// a value of 1 means "apply".
        /// </summary>
        public Int32 nParam;
        public Byte nAuthorised;    //是否授权
        public Int32 nMaxProbationDays; //最大试用天数，-1表示无限制
        public Int32 nMaxOfflineDays;   //最大脱机天数，-1表示无限制
        public Int64 nSaveTime;     //存储时间

        /// <summary>
        /// This is an overload taking DeviceRunOptions, not an override of Equals(object). It
        /// compares only the three option fields, so two values that differ only in nParam or
        /// nSaveTime are equal.
        /// </summary>
        public bool Equals(DeviceRunOptions value)
        {
            return ((this.nAuthorised == value.nAuthorised)
                && (this.nMaxProbationDays == value.nMaxProbationDays)
                && (this.nMaxOfflineDays == value.nMaxOfflineDays));
        }

        /// <summary>
        /// The default is unauthorised, with -1 (no limit) for both day limits and save time 0.
        /// </summary>
        private static DeviceRunOptions GetDefault()
        {
            DeviceRunOptions retVal = new DeviceRunOptions();

            retVal.nParam = 0;
            retVal.nAuthorised = 0;
            retVal.nMaxProbationDays = -1;
            retVal.nMaxOfflineDays = -1;
            retVal.nSaveTime = 0;

            return retVal;
        }

        public static DeviceRunOptions Default
        {
            get
            {
                // Builds a fresh value on each access.
                return DeviceRunOptions.GetDefault();
            }
        }
    }

    class CollectRunOptions : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtUploadRunOptions, this.GetType());
            CollectFactory.Add(CollectDataType.cdtUploadRunOptionsConfirm, this.GetType());
            
            Cleanup();
        }

        public override void CollectData()
        {
        }

        private void _Insert(DeviceRunOptions data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_RunOptions (Authorised, MaxProbationDays, MaxOfflineDays, SaveDate)" +
                " values (@Authorised, @MaxProbationDays, @MaxOfflineDays, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                new SQLiteParameter("@Authorised", data.nAuthorised),
                new SQLiteParameter("@MaxProbationDays", data.nMaxProbationDays),
                new SQLiteParameter("@MaxOfflineDays", data.nMaxOfflineDays),
                new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                });
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads every stored field except nParam, which DoUpload sets afterwards. It returns false
        /// when the ID does not exist.
        /// </summary>
        private Boolean _Select(int nID, ref DeviceRunOptions data)
        {
            string strSQL = string.Format("select * from T_RunOptions where ID={0}", nID);
            using(SQLiteDataReader reader = GetDataReader(strSQL))
            {
                if (!reader.Read())
                    return false;
                
                data.nAuthorised = Convert.ToByte(reader["Authorised"]);
                data.nMaxProbationDays = Convert.ToInt32(reader["MaxProbationDays"]);
                data.nMaxOfflineDays = Convert.ToInt32(reader["MaxOfflineDays"]);
                data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(reader["SaveDate"]));
            }
            return true;
        }

        private void _Delete(int nID)
        {
            string strSQL = string.Format("delete from T_RunOptions where ID={0}", nID);
            ExecSQL(strSQL);
        }

        private void _Finish(int nID)
        {
            // Marks the row as confirmed and stamps CompleteDate with local time.
            string strSQL = string.Format("update T_RunOptions set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtUploadRunOptions;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtUploadRunOptionsConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdUploadRunOptions;
        }

        /// <summary>
        /// There is no try/catch here, so a database error propagates to the caller. nRecID is the
        /// table's largest ID, read right after the insert.
        /// </summary>
        protected override bool DoInsert(Object data, ref int nRecID)
        {
            _Insert((DeviceRunOptions)(data));
            nRecID = MaxValue("T_RunOptions", "ID");
            return true;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        /// <summary>
        /// Returns false if the record is gone. Otherwise it hands back the row with nParam set to
        /// the flow ID nID.
        /// </summary>
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceRunOptions data = new DeviceRunOptions();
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
                case CollectDataType.cdtUploadRunOptions:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtUploadRunOptionsConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
