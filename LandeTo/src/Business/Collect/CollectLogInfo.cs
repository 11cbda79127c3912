using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectLogInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
            //删除365天前的记录.
            string sql = "delete from T_Log where (julianday(datetime())-julianday(SaveDate))>=365";
            ExecSQL(sql);
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtLogInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtLogInfoConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceLogInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_Log (Content, SaveDate) values (@Content, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@Content", data.strContent),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))});
            cmd.ExecuteNonQuery();
        }
        private bool _Select(int nID, ref DeviceLogInfo data)
        {
            string sql = string.Format("select * from T_Log where ID={0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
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
            string sql = string.Format("delete from T_Log where ID={0}", nID);
            ExecSQL(sql);
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_Log set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtLogInfo;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtLogInfoConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdLogInfo;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            _Insert((DeviceLogInfo)data);
            nRecID = MaxValue("T_Log", "ID");
            return true;
        }
        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceLogInfo data = new DeviceLogInfo();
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
                case CollectDataType.cdtLogInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtLogInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
