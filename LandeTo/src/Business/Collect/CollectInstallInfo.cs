using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectInstallInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtInstallInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtInstallInfoConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceInstallInfo data)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "insert into T_Install (DeviceID, PhoneCardNo, ProductType, ProductModel, CompanyName, CompanyAddress, CompanyPhone, Agent, ServiceEmployee, ServicePhone, Remark, SaveDate)" +
                " values (@DeviceID, @PhoneCardNo, @ProductType, @ProductModel, @CompanyName, @CompanyAddress, @CompanyPhone, @Agent, @ServiceEmployee, @ServicePhone, @Remark, @SaveDate)";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                new SQLiteParameter("@DeviceID", data.prtInfo.strDeviceID),
                new SQLiteParameter("@PhoneCardNo", data.strPhoneCardNo),
                new SQLiteParameter("@ProductType", data.prtInfo.nProductType),
                new SQLiteParameter("@ProductModel", data.prtInfo.nProductModel),
                new SQLiteParameter("@CompanyName", data.strCompanyName),
                new SQLiteParameter("@CompanyAddress", data.strCompanyAddress),
                new SQLiteParameter("@CompanyPhone", data.strCompanyPhone),
                new SQLiteParameter("@Agent", data.strServiceAgent),
                new SQLiteParameter("@ServiceEmployee", data.strServiceEmployee),
                new SQLiteParameter("@ServicePhone", data.strServicePhone),
                new SQLiteParameter("@Remark", data.strRemark),
                new SQLiteParameter("@SaveDate", CommonFunc.Time_tToDateTime(data.nSaveTime))
            });
            cmd.ExecuteNonQuery();
        }
        private bool _Select(int nID, ref DeviceInstallInfo data)
        {
            string sql = string.Format("select * from T_Install where ID={0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
                data.strPhoneCardNo = dr["PhoneCardNo"].ToString();
                data.prtInfo.nProductType = Convert.ToInt32(dr["ProductType"]);
                data.prtInfo.nProductModel = Convert.ToInt32(dr["ProductModel"]);
                data.prtInfo.strDeviceID = dr["DeviceID"].ToString();
                data.strCompanyName = dr["CompanyName"].ToString();
                data.strCompanyAddress = dr["CompanyAddress"].ToString();
                data.strCompanyPhone = dr["CompanyPhone"].ToString();
                data.strServiceAgent = dr["Agent"].ToString();
                data.strServiceEmployee = dr["ServiceEmployee"].ToString();
                data.strServicePhone = dr["ServicePhone"].ToString();
                data.strRemark = dr["Remark"].ToString();                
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
            string sql = string.Format("delete from T_Install where ID={0}", nID);
            ExecSQL(sql);
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_Install set Flag=1, CompleteDate=(DATETIME ('now', 'localtime')) where ID={0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtInstallInfo;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtInstallInfoConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdInstallInfo;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            _Insert((DeviceInstallInfo)data);
            nRecID = MaxValue("T_Install", "ID");
            return true;
        }
        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceInstallInfo data = new DeviceInstallInfo();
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
                case CollectDataType.cdtInstallInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtInstallInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
