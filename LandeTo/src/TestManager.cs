/*
 * Accumulates test counts per day, reagent name and reagent type in memory and adds them into
 * SQLite summary rows when saved. IncTest merges each reported count into its entry under a lock
 * and marks the data modified. SaveData, also run by Shutdown, writes every held entry inside one
 * transaction and then empties the dictionary, so memory holds only counts not yet stored. On
 * failure the transaction is rolled back and the entries are kept for the next save.
 */
using System;
using System.Collections.Generic;

using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;
using System.Data.SQLite;

namespace LandeTo
{
    /// <summary>
    /// One pending count for a day, reagent name and reagent type.
    /// </summary>
    public class TestData
    {
        private string reagentName;
        private string reagentType;
        private int testCount;
        private DateTime saveDate;

        public string ReagentName
        {
            get { return reagentName; }
            set { reagentName = value; }
        }

        public string ReagentType
        {
            get { return reagentType; }
            set { reagentType = value; }
        }

        public DateTime SaveDate
        {
            get { return saveDate; }
            set { saveDate = value; }
        }

        public int TestCount
        {
            get { return testCount; }
            set { testCount = value; }
        }

        /// <summary>
        /// Adds value and clamps the result at zero, so negative values reduce the count without
        /// going below 0; for example 3 plus -5 gives 0.
        /// </summary>
        public int Inc(int value)
        {
            testCount += value;
            if (testCount < 0)
            {
                testCount = 0;
            }

            return testCount;
        }

        /// <summary>
        /// Subtracts through Inc, so the same zero floor applies.
        /// </summary>
        public int Dec(int value)
        {
            return Inc(0 - value);
        }
    }

    public class TestManager : BaseAccess
    {
        /// <summary>
        /// Holds only counts gathered since the last committed save, keyed by GetKey.
        /// </summary>
        private Dictionary<string, TestData> testValues = new Dictionary<string, TestData>();
        private Object testLock = new Object();
        private bool modified = false;
                
        #region private method

        /// <summary>
        /// Only the date part of saveDate is used, so reports on one day for the same reagent name
        /// and type share one entry.
        /// </summary>
        private string GetKey(DateTime saveDate, string reagentName, string reagentType)
        {
            return string.Format("{0}_{1}_{2}", saveDate.ToString("yyyy-MM-dd"), reagentName, reagentType);
        }

        /// <summary>
        /// Adds one pending count to the matching T_TestInfo row for that day, reagent name and
        /// type with Flag 0, or inserts a new row when none exists; counts of 0 or less are
        /// skipped.
        /// </summary>
        private void SummaryValue(TestData data)
        {
            if (data.TestCount <= 0)
            {
                return;
            }

            int ID = -1;

            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = string.Format("select ID from T_TestInfo " +
                                                                      "where SaveDate > datetime('{0}') and SaveDate < datetime('{1}') " +                                                                      
                                                                      "and ReagentName = @ReagentName and ReagentType = @ReagentType " +
                                                                      "and Flag = 0",                                                                      
                string.Format("{0:yyyy-MM-dd}", data.SaveDate),
                string.Format("{0:yyyy-MM-dd}", data.SaveDate.AddDays(1)));

            cmd.Parameters.AddRange(new SQLiteParameter[] { 
                                                            new SQLiteParameter("@ReagentName", data.ReagentName),
                                                            new SQLiteParameter("@ReagentType", data.ReagentType) });

            SQLiteDataReader reader = cmd.ExecuteReader();
            try
            {
                if (reader.Read())
                {
                    ID = reader.GetInt32(0);
                }
            }
            finally
            {
                reader.Close();
            }

            if (-1 == ID)
            {
                cmd.CommandText = "insert into T_TestInfo (ReagentName, ReagentType, TestCount, SaveDate) values (@ReagentName, @ReagentType, @TestCount, @SaveDate)";
                cmd.Parameters.AddRange(new SQLiteParameter[] { 
                                                                  new SQLiteParameter("@ReagentName", data.ReagentName),
                                                                  new SQLiteParameter("@ReagentType", data.ReagentType),
                                                                  new SQLiteParameter("@TestCount", data.TestCount),
                                                                  new SQLiteParameter("@SaveDate", data.SaveDate) });   
            }
            else
            {
                // The stored count is increased rather than replaced, since each save carries only
                // the counts gathered since the previous one; for example, stored 10 plus pending
                // 4 gives 14.
                cmd.CommandText = "update T_TestInfo set TestCount = TestCount + @TestCount, SaveDate = @SaveDate where ID = @ID";
                cmd.Parameters.AddRange(new SQLiteParameter[] { 
                                                                 new SQLiteParameter("@TestCount", data.TestCount),
                                                                 new SQLiteParameter("@SaveDate", data.SaveDate),                                                                 
                                                                 new SQLiteParameter("@ID", ID) });                
            }

            cmd.ExecuteNonQuery();
        }
        #endregion

        #region public method
       /// <summary>
       /// Returns at once when nothing has been reported since the last successful save.
       /// </summary>
       public void SaveData()
       {
           if (!modified)
           {
               return;
           }

         
               SummaryValues();
           
       }
       #endregion

        private void SummaryValues()
        {            
            // The transaction is opened before the lock is taken, and all rows are committed
            // together.
            SQLiteTransaction tran = connection.BeginTransaction();

            try
            {
                lock (testLock)
                {
                    foreach (var pair in testValues)
                    {
                        SummaryValue(pair.Value);
                    }

                    tran.Commit();

                    // Entries are cleared only after the commit succeeds, so a failed save keeps
                    // them for the next attempt.
                    testValues.Clear();
                    modified = false;
                }
            }
            catch (Exception)
            {
                // The exception is swallowed without logging; only modified is set, so the next
                // SaveData tries again with the same entries.
                tran.Rollback();

                lock (testLock)
                {
                    modified = true;
                }
            }
        }

        #region interface method
        /// <summary>
        /// Nothing is loaded; since saved counts are added into the table, memory starts empty.
        /// </summary>
        public bool Initialize()
        {            
            return true;
        }

        public void Shutdown()
        {
            SaveData();
        }

        public bool Modified
        {
            get
            {
                lock (testLock)
                {
                    return modified;
                }
            }
        }

        public void IncTest(DeviceTestInfo data)
        {
            TestData testData;

            DateTime saveDate = CommonFunc.Time_tToDateTime(data.nSaveDate);
            lock (testLock)
            {
                // For an existing entry the count goes through Inc and is floored at 0.
                if(testValues.TryGetValue(GetKey(saveDate, data.strReagentName, data.strReagentType), out testData))
                {
                    testData.Inc(data.nTestCount);
                }
                else
                {
                    testData = new TestData();

                    testData.ReagentName = data.strReagentName;
                    testData.ReagentType = data.strReagentType;
                    // A new entry takes the reported count as is, without the zero floor; a value
                    // of 0 or less is later skipped by SummaryValue.
                    testData.TestCount = data.nTestCount;
                    testData.SaveDate = CommonFunc.Time_tToDateTime(data.nSaveDate);

                    testValues.Add(GetKey(testData.SaveDate, testData.ReagentName, testData.ReagentType), testData);
                }

                // Set on every call, even when the count did not change.
                modified = true;
            }
        }
        #endregion
    }
}
