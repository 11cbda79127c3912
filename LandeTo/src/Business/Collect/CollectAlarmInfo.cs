using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectAlarmInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
            //删除365天前的记录.
            string sql = "delete from T_Alarm where (julianday(datetime())-julianday(SaveDate))>=365";
            ExecSQL(sql);
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtAlarmInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtAlarmInfoConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceAlarmInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_Alarm (Code, Content, SaveDate) values (@Code, @Content, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@Code", data.strCode),
                    new SQLiteParameter("@Content", data.strContent),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))});
            cmd.ExecuteNonQuery();
        }
        private bool _Select(int nID, ref DeviceAlarmInfo data)
        {
            string sql = string.Format("select * from T_Alarm where ID={0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
                data.strCode = dr["Code"].ToString();
                data.strContent = dr["Content"].ToString();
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
            string sql = string.Format("delete from T_Alarm where ID={0}", nID);
            ExecSQL(sql);
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_Alarm set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtAlarmInfo;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtAlarmInfoConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdAlarmInfo;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            _Insert((DeviceAlarmInfo)data);
            nRecID = MaxValue("T_Alarm", "ID");
            return true;
        }
        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceAlarmInfo data = new DeviceAlarmInfo();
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
                case CollectDataType.cdtAlarmInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtAlarmInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
