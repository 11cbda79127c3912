using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectDeviceLifeSpan : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtDeviceLifeSpan, this.GetType());
            CollectFactory.Add(CollectDataType.cdtDeviceLifeSpanConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceLifeSpanInfo data)
        {
            SQLiteTransaction tran = connection.BeginTransaction();
            SQLiteCommand cmd = GetCommand();
            try
            {

                cmd.CommandText = "insert into T_DeviceLifeSpan (DeviceID, DeviceName, UnitType, UnitName, MaxValue, CurrentValue) " +
                    " values (@DeviceID, @DeviceName, @UnitType, @UnitName, @MaxValue, @CurrentValue)";
                cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@DeviceID", data.nDeviceID),
                    new SQLiteParameter("@DeviceName", data.strDeviceName),
                    new SQLiteParameter("@UnitType", data.nType),
                    new SQLiteParameter("@UnitName", data.strUnit),
                    new SQLiteParameter("@MaxValue", data.nMaxValue),
                    new SQLiteParameter("@CurrentValue", data.nCurrentValue)
                });
                cmd.ExecuteNonQuery();
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
            }
        }
        private bool _Exists(DeviceLifeSpanInfo data, ref int nID)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "select ID from T_DeviceLifeSpan " +
                " where DeviceID = @DeviceID AND DeviceName = @DeviceName AND MaxValue = @MaxValue AND CurrentValue = @CurrentValue";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@DeviceID", data.nDeviceID),
                    new SQLiteParameter("@DeviceName", data.strDeviceName),
                    new SQLiteParameter("@MaxValue", data.nMaxValue),
                    new SQLiteParameter("@CurrentValue", data.nCurrentValue)});

            SQLiteDataReader dr = cmd.ExecuteReader();
            try
            {
                if (!dr.Read())
                    return false;
            }
            finally
            {
                dr.Close();
            }
            return true;
        }
        private bool _Select(int nID, ref DeviceLifeSpanInfo data)
        {
            string sql = string.Format("select * from T_DeviceLifeSpan where ID = {0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
                data.nDeviceID = Convert.ToInt32(dr["DeviceID"]);
                data.strDeviceName = dr["DeviceName"].ToString();
                data.nType = (byte)Convert.ToInt32(dr["UnitType"]);
                data.strUnit = dr["UnitName"].ToString();
                data.nMaxValue = Convert.ToInt64(dr["MaxValue"]);
                data.nCurrentValue = Convert.ToInt64(dr["CurrentValue"]);
            }
            finally
            {
                dr.Close();
            }
            return true;
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_DeviceLifeSpan set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtDeviceLifeSpan;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtDeviceLifeSpanConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdDeviceLifeSpan;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            //有相同的记录.
            try
            {
                if (_Exists((DeviceLifeSpanInfo)data, ref nRecID))
                    return false;
                _Insert((DeviceLifeSpanInfo)data);
                nRecID = MaxValue("T_DeviceLifeSpan", "ID");
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                return false;
            }
        }
        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceLifeSpanInfo data = new DeviceLifeSpanInfo();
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
                case CollectDataType.cdtDeviceLifeSpan:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtDeviceLifeSpanConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
