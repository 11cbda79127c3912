/*
 * Records wireless module reports in T_WiFiInfo and serves them back for upload. ProcessMsg passes
 * cdtWiFiInfo data to Insert and cdtWiFiInfoConfirm data to Confirm. The DoInsert override drops a
 * report that matches a stored row on MODE, STAT, LAC, CI, IMSINO and IMEINO; otherwise it adds
 * the report and reports the largest ID as the new record number. DoConfirm marks a row Flag = 1,
 * and DoUpload reads a row by ID into DeviceWiFiInfo carrying the flow ID. CollectData is empty,
 * so nothing is queued at startup, unlike the sample and test collectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

namespace LandeTo.Business.Collect
{
    class CollectWiFiInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }

        public override void CollectData()
        {
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtWiFiInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtWiFiInfoConfirm, this.GetType());

            Cleanup();
        }

        /// <summary>
        /// Values are bound as parameters, so the strings are stored as given. ZICCID is saved
        /// here, although the duplicate check does not compare it.
        /// </summary>
        private void _Insert(DeviceWiFiInfo data)
        {
            SQLiteCommand sCmd = GetCommand();
            sCmd.CommandText = "insert into T_WiFiInfo (MODE, STAT, LAC, CI, IMSINO, ZICCID, IMEINO) "
                + " values (@MODE, @STAT, @LAC, @CI, @IMSINO, @ZICCID, @IMEINO)";
            sCmd.Parameters.AddRange(new SQLiteParameter[] {
                new SQLiteParameter("@MODE", data.wifi.nMode),
                new SQLiteParameter("@STAT", data.wifi.nStat),
                new SQLiteParameter("@LAC", data.wifi.nLac),
                new SQLiteParameter("@CI", data.wifi.nCi),
                new SQLiteParameter("@IMSINO", data.wifi.strIMSINO),
                new SQLiteParameter("@ZICCID", data.wifi.strZICCID),
                new SQLiteParameter("@IMEINO", data.wifi.strIMEINO),
            });
            sCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// True if any row matches. ZICCID is left out of the comparison, so two reports that
        /// differ only in ZICCID count as the same report.
        /// </summary>
        private bool _Exists(DeviceWiFiInfo data, ref int nID)
        {
            SQLiteCommand sCmd = GetCommand();
            sCmd.CommandText = "select ID from T_WiFiInfo "
                + " where MODE = @MODE AND STAT = @STAT AND LAC = @LAC AND CI = @CI and IMSINO = @IMSINO and IMEINO = @IMEINO";
            sCmd.Parameters.AddRange(new SQLiteParameter[] {
                new SQLiteParameter("@MODE", data.wifi.nMode),
                new SQLiteParameter("@STAT", data.wifi.nStat),
                new SQLiteParameter("@LAC", data.wifi.nLac),
                new SQLiteParameter("@CI", data.wifi.nCi),
                new SQLiteParameter("@IMSINO", data.wifi.strIMSINO),
                new SQLiteParameter("@IMEINO", data.wifi.strIMEINO),
            });
            SQLiteDataReader sCursor = sCmd.ExecuteReader();
            try
            {
                if (!sCursor.Read()) return false;
                return true;
            }
            finally
            {
                sCursor.Close();
            }
        }

        /// <summary>
        /// The numeric columns are converted with Convert.ToUInt32, which throws OverflowException
        /// on a negative stored value. False means no row with that ID.
        /// </summary>
        private bool _Select(int nID, ref DeviceWiFiInfo data)
        {
            string strSQL = string.Format("select * from T_WiFiInfo where ID = {0}", nID);
            SQLiteDataReader sCursor = GetDataReader(strSQL);
            try
            {
                if (!sCursor.Read()) return false;
                data.wifi.nMode = Convert.ToUInt32(sCursor["MODE"]);
                data.wifi.nStat = Convert.ToUInt32(sCursor["STAT"]);
                data.wifi.nLac = Convert.ToUInt32(sCursor["LAC"]);
                data.wifi.nCi = Convert.ToUInt32(sCursor["CI"]);
                data.wifi.strIMSINO = sCursor["IMSINO"].ToString();
                data.wifi.strZICCID = sCursor["ZICCID"].ToString();
                data.wifi.strIMEINO = sCursor["IMEINO"].ToString();
            }
            finally
            {
                sCursor.Close();
            }
            return true;
        }

        /// <summary>
        /// Confirmation sets Flag = 1 and stamps CompleteDate in local time.
        /// </summary>
        private void _Finish(int nID)
        {
            string strSQL = string.Format("update T_WiFiInfo set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtWiFiInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtWiFiInfoConfirm;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdWiFiInfo;
        }

        /// <summary>
        /// A duplicate report returns false. Data that is not a DeviceWiFiInfo throws on the cast,
        /// is logged and also returns false.
        /// </summary>
        protected override bool DoInsert(object data, ref int nRecID)
        {
            try
            {
                if (_Exists((DeviceWiFiInfo)data, ref nRecID)) return false;
                _Insert((DeviceWiFiInfo)data);
                // The record number is the highest ID after the insert. For example, with IDs 1 to
                // 41 present the new row is reported as 42.
                nRecID = MaxValue("T_WiFiInfo", "ID");
                return true;
            }
            catch (Exception e)
            {
                WriteLog(e.Message);
                return false;
            }
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        /// <summary>
        /// nDataRecNo is the T_WiFiInfo ID. A missing row returns false and leaves info as it was.
        /// </summary>
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceWiFiInfo deviceData = new DeviceWiFiInfo();
            if (!_Select(nDataRecNo, ref deviceData)) return false;

            deviceData.nParam = nID;
            info = deviceData;
            return true;
        }

        /// <summary>
        /// Only the two registered types are handled, and any other DataType is ignored.
        /// </summary>
        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtWiFiInfo:
                    Insert(msg.Data);
                    break;
                case CollectDataType.cdtWiFiInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
