/*
 * Moves reagent test rows from T_TestInfo into the upload flow, using a Flag column to record
 * progress. During Initialize the class registers for cdtTestInfo and cdtTestInfoConfirm, then
 * runs CollectData once. That call takes up to 1000 rows with Flag = 0 saved before today, inserts
 * each ID into a CollectFlowManager and sets the row to Flag = 2. DoUpload later loads a row by ID
 * into DeviceTestInfo with the flow ID in nParam. ProcessMsg sends cdtTestInfoConfirm data to
 * Confirm, and the DoConfirm override finishes the row with Flag = 1.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using RMCommon;

namespace LandeTo.Business.Collect
{
    class CollectTestInfo : BaseCollect, ICollectFlowOperator
    {
        private void Cleanup()
        {
        }

        /// <summary>
        /// The whole ID batch is read into the array, and the reader is closed before the per-row
        /// updates start. Pending rows beyond 1000 remain at Flag 0, and the ordering by ID means
        /// the oldest IDs go first.
        /// </summary>
        public override void CollectData()
        {
            int MAXIMUM = 1000;
            int[] datas = new int[MAXIMUM];
            int nCount = 0;

            SQLiteCommand sCmd = GetCommand();
            // Comparing against midnight today leaves out anything saved today; such a row first
            // qualifies on the following day.
            sCmd.CommandText = string.Format(
                "select ID from T_TestInfo "
                + " where SaveDate < datetime('{0}') and Flag = 0 order by ID limit {1}",
                string.Format("{0:yyyy-MM-dd}", DateTime.Now),
                MAXIMUM
                );
            SQLiteDataReader sCursor = sCmd.ExecuteReader();
            try
            {
                while (sCursor.Read())
                {
                    // The array cannot overflow, because the limit clause caps the row count at
                    // MAXIMUM.
                    datas[nCount] = sCursor.GetInt32(0);
                    nCount++;
                }
            }
            finally
            {
                sCursor.Close();
            }

            if (nCount > 0)
            {
                // Sharing Connection means the flow insert and the Flag = 2 update use the same
                // database.
                CollectFlowManager flowManager = new CollectFlowManager();
                flowManager.Connection = Connection;
                for (int i = 0; i < nCount; i++)
                {
                    // Flow insert first, then Flag = 2, which removes the row from the Flag = 0
                    // selection on any later call.
                    flowManager.Insert((int)DataType, datas[i]);
                    _UpdateSendState(datas[i]);
                }
            }
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtTestInfo, this.GetType());
            CollectFactory.Add(CollectDataType.cdtTestInfoConfirm, this.GetType());

            // With an empty Cleanup, the only startup work is the registration plus one
            // CollectData pass.
            Cleanup();
            CollectData();
        }

        /// <summary>
        /// False means no row with that ID. Reagent name, reagent type, test count and save date
        /// are copied, and the date becomes a time_t count in nSaveDate.
        /// </summary>
        private bool _Select(int nID, ref DeviceTestInfo data)
        {
            string strSQL = string.Format("select * from T_TestInfo where ID = {0}", nID);
            SQLiteDataReader sCursor = GetDataReader(strSQL);
            try
            {
                if (!sCursor.Read()) return false;
                data.strReagentName = sCursor["ReagentName"].ToString();
                data.strReagentType = sCursor["ReagentType"].ToString();
                data.nTestCount = Convert.ToInt32(sCursor["TestCount"]);
                data.nSaveDate = CommonFunc.DateTimeToTime_t(Convert.ToDateTime(sCursor["SaveDate"]));
            }
            finally
            {
                sCursor.Close();
            }
            return true;
        }

        /// <summary>
        /// Confirmation sets Flag = 1 and overwrites CompleteDate with the local time of
        /// confirmation.
        /// </summary>
        private void _Finish(int nID)
        {
            string strSQL = string.Format("update T_TestInfo set Flag = 1, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        /// <summary>
        /// Flag = 2 means queued for upload and awaiting confirmation.
        /// </summary>
        private void _UpdateSendState(int nID)
        {
            string strSQL = string.Format("update T_TestInfo set Flag = 2, CompleteDate = (DATETIME ('now', 'localtime')) where ID = {0}", nID);
            ExecSQL(strSQL);
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtTestInfo;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtTestInfoConfirm;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdTestInfo;
        }

        /// <summary>
        /// Returns false every time, because test rows are not created from incoming messages.
        /// </summary>
        protected override bool DoInsert(object data, ref int nRecID)
        {
            return false;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
            _Finish(nDataRecNo);
        }

        /// <summary>
        /// The record number is the T_TestInfo ID. A missing row returns false without touching
        /// info, and nDataType plays no part.
        /// </summary>
        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            DeviceTestInfo deviceData = new DeviceTestInfo();
            if (!_Select(nDataRecNo, ref deviceData)) return false;

            deviceData.nParam = nID;
            info = deviceData;
            return true;
        }

        /// <summary>
        /// Only confirmations are acted on; every other type, cdtTestInfo included, falls through.
        /// </summary>
        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtTestInfoConfirm:
                    Confirm(msg.Data);
                    break;
            }
        }
    }
}
