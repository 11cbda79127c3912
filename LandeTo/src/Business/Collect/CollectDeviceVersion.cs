using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    internal class CollectDeviceVersion : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }
        //Initialize
        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtDeviceVersion, this.GetType());
            CollectFactory.Add(CollectDataType.cdtDeviceVersionConfirm, this.GetType());
            Cleanup();
        }
        //CollectData
        public override void CollectData()
        {
        }
        private void _Insert(DeviceVersionInfo data)
        {
            SQLiteTransaction tran = connection.BeginTransaction();
            SQLiteCommand cmd = GetCommand();
            try
            {

                cmd.CommandText = "insert into T_DeviceVersion (ParentName, FileName, Version, FileSize, LastWriteTime, Description) " +
                    " values (@ParentName, @FileName, @Version, @FileSize, @LastWriteTime, @Description)";
                cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@ParentName", data.strParentName),
                    new SQLiteParameter("@FileName", data.strFileName),
                    new SQLiteParameter("@Version", data.strVersion),
                    new SQLiteParameter("@FileSize", data.nFileSize),
                    new SQLiteParameter("@LastWriteTime", CommonFunc.Time_tToDateTime(data.nLastWriteTime)),
                    new SQLiteParameter("@Description", data.strDescription)
                });
                cmd.ExecuteNonQuery();
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
            }
        }
        private bool _Exists(DeviceVersionInfo data, ref int nID)
        {
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = "select ID from T_DeviceVersion " +
                " where ParentName = @ParentName AND FileName = @FileName AND Version = @Version AND FileSize = @FileSize and LastWriteTime = @LastWriteTime";
            cmd.Parameters.AddRange(new SQLiteParameter[]{
                    new SQLiteParameter("@ParentName", data.strParentName),
                    new SQLiteParameter("@FileName", data.strFileName),
                    new SQLiteParameter("@Version", data.strVersion),
                    new SQLiteParameter("@FileSize", data.nFileSize),
                    new SQLiteParameter("@LastWriteTime", CommonFunc.Time_tToDateTime(data.nLastWriteTime))});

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
        private bool _Select(int nID, ref DeviceVersionInfo data)
        {
            string sql = string.Format("select * from T_DeviceVersion where ID = {0}", nID);
            SQLiteDataReader dr = GetDataReader(sql);
            try
            {
                if (!dr.Read())
                    return false;
                data.strParentName = dr["ParentName"].ToString();
                data.strFileName = dr["FileName"].ToString();
                data.strVersion = dr["Version"].ToString();
                data.nFileSize = Convert.ToInt64(dr["FileSize"]);
                data.nLastWriteTime = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(dr["LastWriteTime"]));
                data.strDescription =  dr["Description"].ToString();
            }
            finally
            {
                dr.Close();
            }
            return true;
        }
        private void _Finish(int nID)
        {
            string sql = string.Format("update T_DeviceVersion set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(sql);
        }

        #region BaseCollect interface
        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtDeviceVersion;
        }
        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtDeviceVersionConfirm;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdDeviceVersion;
        }
        protected override bool DoInsert(object data, ref int nRecID)
        {
            try
            {
                if (_Exists((DeviceVersionInfo)data, ref nRecID))
                    return false;
                _Insert((DeviceVersionInfo)data);
                nRecID = MaxValue("T_DeviceVersion", "ID");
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
            DeviceVersionInfo data = new DeviceVersionInfo();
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
                case CollectDataType.cdtDeviceVersion:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtDeviceVersionConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
        #endregion
    }
}
