using System;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    //试剂装入和消耗（nDataType 0-装入，1-消耗），T_ChargeTotal 与 BarManager 的剩余量保持一致
    class CollectChargeInfo : BaseCollect, ICollectFlowOperator
    {
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtChargeInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtChargeInfoConfirm, this.GetType());
        }

        private void _Insert(DeviceChargeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_ChargeInfo (ReagentName, ReagentType, ChargeVolume, DataType, Barcode, SaveDate) " +
                " values (@ReagentName, @ReagentType, @ChargeVolume, @DataType, @Barcode, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@ReagentName", data.strReagentName),
                    new SQLiteParameter("@ReagentType", data.strReagentType),
                    new SQLiteParameter("@ChargeVolume", data.fChargeVolume),
                    new SQLiteParameter("@DataType", data.nDataType),
                    new SQLiteParameter("@Barcode", data.strBarcode),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                });
            cmd.ExecuteNonQuery();
        }

        private void _UpdateTotal(DeviceChargeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert or ignore into T_ChargeTotal (ReagentName, ReagentType, TotalVolume, ConsumeVolume, LastUpdateDate) " +
                " values (@ReagentName, @ReagentType, 0, 0, @SaveDate);" +
                " update T_ChargeTotal set TotalVolume = TotalVolume + @TotalVolume, ConsumeVolume = ConsumeVolume + @ConsumeVolume, LastUpdateDate = @SaveDate" +
                " where ReagentName = @ReagentName and ReagentType = @ReagentType";
            cmd.Parameters.AddRange(new SQLiteParameter[] {
                    new SQLiteParameter("@ReagentName", data.strReagentName),
                    new SQLiteParameter("@ReagentType", data.strReagentType),
                    new SQLiteParameter("@TotalVolume", 0 == data.nDataType ? data.fChargeVolume : 0),
                    new SQLiteParameter("@ConsumeVolume", 1 == data.nDataType ? data.fChargeVolume : 0),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                });
            cmd.ExecuteNonQuery();
        }

        private bool _Select(int nID, ref DeviceChargeInfo data)
        {
            string strSQL = string.Format("select * from T_ChargeInfo where ID = {0}", nID);
            using (SQLiteDataReader reader = GetDataReader(strSQL))
            {
                if (!reader.Read())
                    return false;
                data.strReagentName = reader["ReagentName"].ToString();
                data.strReagentType = reader["ReagentType"].ToString();
                data.fChargeVolume = Convert.ToSingle(reader["ChargeVolume"]);
                data.nDataType = Convert.ToByte(reader["DataType"]);
                data.strBarcode = reader["Barcode"].ToString();
                data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(reader["SaveDate"]));
            }
            return true;
        }

        private void _Finish(int nID)
        {
            string strSQL = string.Format("update T_ChargeInfo set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtChargeInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtChargeInfoConfirm;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdChargeInfo;
        }

        protected override bool DoInsert(object data, ref int nRecID)
        {
            using (SQLiteTransaction tran = Connection.BeginTransaction())
            {
                _Insert((DeviceChargeInfo)data);
                _UpdateTotal((DeviceChargeInfo)data);
                tran.Commit();
            }
            nRecID = MaxValue("T_ChargeInfo", "ID");
            return true;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceChargeInfo data = new DeviceChargeInfo();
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
                case CollectDataType.cdtChargeInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtChargeInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
