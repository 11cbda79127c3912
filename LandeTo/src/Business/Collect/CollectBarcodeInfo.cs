using System;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    //条码登记、消耗和注销（nDataType 0-登记，1-消耗，2-注销），T_Barcode 与 BarManager 的条码保持一致
    class CollectBarcodeInfo : BaseCollect, ICollectFlowOperator
    {
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtBarcodeConsumeInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtBarcodeConsumeInfoConfirm, this.GetType());
        }

        private SQLiteParameter[] _Parameters(DeviceBarcodeInfo data)
        {
            return new SQLiteParameter[] {
                    new SQLiteParameter("@Barcode", data.strBarcode),
                    new SQLiteParameter("@ReagentName", data.strReagentName),
                    new SQLiteParameter("@ReagentType", data.strReagentType),
                    new SQLiteParameter("@BottleSize", data.strBottleSize),
                    new SQLiteParameter("@TotalVolume", data.fTotalVolume),
                    new SQLiteParameter("@ConsumeVolume", data.fConsumeVolume),
                    new SQLiteParameter("@DataType", data.nDataType),
                    new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
                };
        }

        private void _Insert(DeviceBarcodeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_BarcodeConsume (Barcode, ReagentName, ReagentType, BottleSize, TotalVolume, ConsumeVolume, DataType, SaveDate) " +
                " values (@Barcode, @ReagentName, @ReagentType, @BottleSize, @TotalVolume, @ConsumeVolume, @DataType, @SaveDate)";
            cmd.Parameters.AddRange(_Parameters(data));
            cmd.ExecuteNonQuery();
        }

        private void _UpdateBarcode(DeviceBarcodeInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert or ignore into T_Barcode (Barcode, ReagentName, ReagentType, BottleSize, TotalVolume, ConsumeVolume, LastUpdateDate) " +
                " values (@Barcode, @ReagentName, @ReagentType, @BottleSize, @TotalVolume, 0, @SaveDate);" +
                " update T_Barcode set LastUpdateDate = @SaveDate, ConsumeVolume = case @DataType" +
                " when 1 then ConsumeVolume + @ConsumeVolume when 2 then TotalVolume else ConsumeVolume end" +
                " where Barcode = @Barcode";
            cmd.Parameters.AddRange(_Parameters(data));
            cmd.ExecuteNonQuery();
        }

        private bool _Select(int nID, ref DeviceBarcodeInfo data)
        {
            string strSQL = string.Format("select * from T_BarcodeConsume where ID = {0}", nID);
            using (SQLiteDataReader reader = GetDataReader(strSQL))
            {
                if (!reader.Read())
                    return false;
                data.strBarcode = reader["Barcode"].ToString();
                data.strReagentName = reader["ReagentName"].ToString();
                data.strReagentType = reader["ReagentType"].ToString();
                data.strBottleSize = reader["BottleSize"].ToString();
                data.fTotalVolume = Convert.ToSingle(reader["TotalVolume"]);
                data.fConsumeVolume = Convert.ToSingle(reader["ConsumeVolume"]);
                data.nDataType = Convert.ToByte(reader["DataType"]);
                data.nSaveTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(reader["SaveDate"]));
            }
            return true;
        }

        private void _Finish(int nID)
        {
            string strSQL = string.Format("update T_BarcodeConsume set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtBarcodeConsumeInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtBarcodeConsumeInfoConfirm;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdBarcodeConsumeInfo;
        }

        protected override bool DoInsert(object data, ref int nRecID)
        {
            using (SQLiteTransaction tran = Connection.BeginTransaction())
            {
                _Insert((DeviceBarcodeInfo)data);
                _UpdateBarcode((DeviceBarcodeInfo)data);
                tran.Commit();
            }
            nRecID = MaxValue("T_BarcodeConsume", "ID");
            return true;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceBarcodeInfo data = new DeviceBarcodeInfo();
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
                case CollectDataType.cdtBarcodeConsumeInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtBarcodeConsumeInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
