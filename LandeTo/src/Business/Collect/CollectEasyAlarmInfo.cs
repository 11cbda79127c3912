using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectEasyAlarmInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
            //删除365天前的记录.
            string sql = "delete from T_EasyAlarm where (julianday(datetime())-julianday(SaveDate))>=365";
            ExecSQL(sql);
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtEasyAlarmInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtEasyAlarmInfoConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceEasyAlarmInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_EasyAlarm (Code, Params, SaveDate) values (@Code, @Params, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@Code", data.strCode),
                    new SQLiteParameter("@Params", data.nAlarmParams),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))});
            cmd.ExecuteNonQuery();
        }
        private bool _Select(int nID, ref DeviceEasyAlarmInfo data)
        {
            string sql = string.Format("select * from T_EasyAlarm where ID={0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
                data.strCode = dr["Code"].ToString();
                data.nAlarmParams = Convert.ToInt32(dr["Params"]);
                data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(dr["SaveDate"]));
            }
            finally
            {
                dr.Close();
            }
            return true;
        }
        private void _Delete(int nID)
        {
            string sql = string.Format("delete from T_EasyAlarm where ID={0}", nID);
            ExecSQL(sql);
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_EasyAlarm set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtEasyAlarmInfo;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtEasyAlarmInfoConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdEasyAlarmInfo;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            _Insert((DeviceEasyAlarmInfo)data);
            nRecID = MaxValue("T_EasyAlarm", "ID");
            return true;
        }
        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceEasyAlarmInfo data = new DeviceEasyAlarmInfo();
            if (!_Select(nDataRecNo, ref data))
                return false;
            data.nParam = nID;
            info = data;
            return true;
        }
        #endregion

        #region ICollectFlowOperator interface
        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtEasyAlarmInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtEasyAlarmInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
