/*
 * Tracks per-sample collection state in memory and writes it to SQLite in two forms: a detail
 * table with one row per day, sample number and test type, and a summary table with one count per
 * day and test type. Initialize loads only today's detail rows, after which IncSample and
 * DecSample update entries under a lock and set a modified flag. SaveData, also called by
 * Shutdown, does nothing unless that flag is set; otherwise it rewrites the detail table and then
 * recomputes and stores the summaries. A failed summary save sets the flag again so the next
 * SaveData retries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

using LandeTo.Business;
using LandeTo.Business.Collect;
using RMCommon;
using System.Data.SQLite;

namespace LandeTo
{
    /// <summary>
    /// One detail entry; Sampling is 1 while the sample counts as collected and 0 after it is
    /// removed, and DeleteCount counts removals.
    /// </summary>
    public class SampleData
    {
        private string number;
        private int testType;
        private int sampling;
        private int deleteCount;
        private DateTime saveDate;

        /// <summary>
        /// Counts the current collection plus every past removal; for example Sampling 1 with
        /// DeleteCount 2 gives 3, and Sampling 0 with DeleteCount 2 gives 2.
        /// </summary>
        private int GetCount()
        { 
            return (1 == sampling ? 1 : 0) + deleteCount;
        }

        public string No
        {
            get { return number; }
            set { number = value; }
        }

        public int TestType
        {
            get { return testType; }
            set { testType = value; }
        }

        public int Sampling
        {
            get { return sampling; }
            set { sampling = value; }
        }

        public int DeleteCount
        {
            get { return deleteCount; }
            set { deleteCount = value; }
        }

        public int Count
        {
            get { return GetCount(); }
        }

        public DateTime SaveDate
        {
            get { return saveDate; }
            set { saveDate = value; }
        }
    }

    public class SampleManager : BaseAccess
    {
        /// <summary>
        /// Keyed by GetKey, so each sample number and test type has at most one entry per calendar
        /// day.
        /// </summary>
        private Dictionary<string, SampleData> sampleValues = new Dictionary<string, SampleData>();
        /// <summary>
        /// Guards sampleValues and modified across IncSample, DecSample, loading and saving.
        /// </summary>
        private Object sampleLock = new Object();
        /// <summary>
        /// Set by IncSample and DecSample when an entry changes; cleared after a load or a
        /// committed detail save.
        /// </summary>
        private bool modified = false;

        #region private method

        /// <summary>
        /// Only the date part of saveDate is used, so two times on the same day with the same
        /// sample number and test type map to one key.
        /// </summary>
        private string GetKey(DateTime saveDate, string sampleNo, int testType)
        {
            return string.Format("{0}_{1}_{2}", saveDate.ToString("yyyy-MM-dd"), sampleNo, testType);
        }
                
        private void LoadDetailValues()
        {
            lock (sampleLock)
            {
                // Loading replaces all in-memory entries, including any that have not been saved.
                sampleValues.Clear();                

                // Both bounds are midnight and the comparisons are strict, so only rows saved
                // during today are loaded, and a row stored at exactly midnight is excluded.
                string sql = string.Format("select * from T_SampleInfoDetail where SaveDate > datetime('{0}') and SaveDate < datetime('{1}')",
                                        string.Format("{0:yyyy-MM-dd}", DateTime.Now),
                                        string.Format("{0:yyyy-MM-dd}", DateTime.Now.AddDays(1)));
                SQLiteDataReader reader = GetDataReader(sql);
                try
                {
                    while (reader.Read())
                    {
                        SampleData data = new SampleData();

                        data.No = reader["SampleNo"].ToString();
                        data.TestType = Convert.ToInt32(reader["TestType"]);
                        data.Sampling = Convert.ToInt32(reader["Sampling"]);
                        data.DeleteCount = Convert.ToInt32(reader["DeleteCount"]);
                        data.SaveDate = Convert.ToDateTime(reader["SaveDate"]);
                        
                        // Dictionary.Add throws if two rows produce the same key; the finally
                        // block still closes the reader.
                        sampleValues.Add(GetKey(data.SaveDate, data.No, data.TestType), data);
                    }
                }
                finally
                {
                    reader.Close();
                }

                // Freshly loaded data matches the table, so nothing is pending.
                modified = false;
            }
        }

        /// <summary>
        /// Returns the number of rows inserted; the writes run in one transaction under the lock,
        /// so IncSample and DecSample wait until it ends.
        /// </summary>
        private int SaveDetailValues()
        {
            int count = 0;
            lock (sampleLock)
            {
                SQLiteTransaction tran = connection.BeginTransaction();

                try
                {
                    SQLiteCommand cmd = GetCommand();
                    // The whole table is cleared, not only today's rows, and then refilled from
                    // the dictionary, so afterwards it holds exactly the in-memory entries.
                    cmd.CommandText = "delete from T_SampleInfoDetail";
                    cmd.ExecuteNonQuery();

                    foreach (var pair in sampleValues)
                    {
                        cmd.CommandText = "insert into T_SampleInfoDetail (SampleNo, TestType, Sampling, DeleteCount, SaveDate) " +
                                                                        "values (@SampleNo, @TestType, @Sampling, @DeleteCount, @SaveDate)";
                        // The same command object is reused for every row, so the previous row's
                        // parameters must be removed first.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SQLiteParameter[] {
                                                                          new SQLiteParameter("@SampleNo", pair.Value.No),
                                                                          new SQLiteParameter("@TestType", pair.Value.TestType),
                                                                          new SQLiteParameter("@Sampling", pair.Value.Sampling),
                                                                          new SQLiteParameter("@DeleteCount", pair.Value.DeleteCount),
                                                                          new SQLiteParameter("@SaveDate", pair.Value.SaveDate) });

                        count += cmd.ExecuteNonQuery();
                    }

                    tran.Commit();
                    modified = false;
                }
                catch (Exception ex)
                {
                    // On any failure the delete and the inserts are undone together and modified
                    // stays set, so the next SaveData writes the details again.
                    tran.Rollback();
                    this.WriteLog(ex.Message);                    
                }

               
                return count;
            }
        }

        /// <summary>
        /// Upserts one day's summary row for one test type, matching an existing row only when its
        /// Flag is 0; it runs inside the transaction opened by SummaryValues.
        /// </summary>
        private void SaveSummaryValue(SampleData data)
        {
            int ID = -1;
            
            SQLiteCommand cmd = GetCommand();
            cmd.CommandText = string.Format("select ID from T_SampleInfo " +
                                                                      "where SaveDate > datetime('{0}') and SaveDate < datetime('{1}') " + 
                                                                      "and TestType = @TestType " + 
                                                                      "and Flag = 0",                                                                      
                string.Format("{0:yyyy-MM-dd}", data.SaveDate),
                string.Format("{0:yyyy-MM-dd}", data.SaveDate.AddDays(1)));

            cmd.Parameters.AddRange(new SQLiteParameter[] { new SQLiteParameter("@TestType", data.TestType) });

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
            
            // ID stays -1 when no matching row exists, so a new row is inserted; otherwise the
            // found row is updated.
            if (-1 == ID)
            {
                cmd.CommandText = "insert into T_SampleInfo (SampleCount, TestType, SaveDate) values (@SampleCount, @TestType, @SaveDate)";
                cmd.Parameters.AddRange(new SQLiteParameter[] { 
                                                                  new SQLiteParameter("@SampleCount", data.DeleteCount),
                                                                  new SQLiteParameter("@TestType", data.TestType),
                                                                  new SQLiteParameter("@SaveDate", data.SaveDate) });                
            }
            else
            {
                // SampleCount is replaced rather than added to, because GetSummaryValues rebuilds
                // each total from every held detail entry for that day.
                cmd.CommandText = "update T_SampleInfo set SampleCount = @SampleCount, SaveDate = @SaveDate where ID = @ID";
                cmd.Parameters.AddRange(new SQLiteParameter[] { 
                                                                 new SQLiteParameter("@SampleCount", data.DeleteCount),
                                                                 new SQLiteParameter("@SaveDate", data.SaveDate),                                                                 
                                                                 new SQLiteParameter("@ID", ID) });                
            }
            
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Groups entries by day and test type and carries each group's total in the DeleteCount
        /// field of a new SampleData. For example, sample A with Sampling 1 and DeleteCount 0 gives
        /// 1, and sample B with Sampling 0 and DeleteCount 2 gives 2, so their group total is 3.
        /// </summary>
        private Dictionary<string, SampleData> GetSummaryValues()
        {
            Dictionary<string, SampleData> summaries = new Dictionary<string, SampleData>();

            lock (sampleLock)
            {
                SampleData sum;
                foreach (var pair in sampleValues)
                {
                    // The sample number is left out of this key, so all samples of one test type
                    // on one day fall into one group.
                    string key = string.Format("{0}_{1}", pair.Value.SaveDate.ToString("yyyy-MM-dd"), pair.Value.TestType);

                    int count = 0;

                    if (1 == pair.Value.Sampling)
                    {
                        count++;
                    }

                    // Unlike the Count property, this skips a negative DeleteCount rather than
                    // adding it.
                    if (pair.Value.DeleteCount > 0)
                    {
                        count += pair.Value.DeleteCount;
                    }
                    
                    if (summaries.TryGetValue(key, out sum))
                    {
                        sum.DeleteCount += count;                        
                    }
                    else
                    {
                        sum = new SampleData();
                        sum.TestType = pair.Value.TestType;
                        // Each group keeps the SaveDate of the first entry met for its key.
                        sum.SaveDate = pair.Value.SaveDate;
                        sum.DeleteCount = count;
                        summaries.Add(key, sum);
                    }
                }
            }

            return summaries;
        }

        /// <summary>
        /// Works on a snapshot built under the lock, so the database writes run without holding it.
        /// </summary>
        private void SummaryValues()
        {
            Dictionary<string, SampleData> summaries = GetSummaryValues();
            
            SQLiteTransaction tran = connection.BeginTransaction();

            try
            {
                foreach (var pair in summaries)
                {
                    // Groups whose total is 0 are not written, so no empty summary rows are
                    // created.
                    if (pair.Value.DeleteCount > 0)
                    {
                        SaveSummaryValue(pair.Value);
                    }
                }
                
                tran.Commit();
            }
            catch (Exception ex)
            {                
                tran.Rollback();

                lock (sampleLock)
                {
                    // SaveDetailValues has already cleared the flag by this point, so it is set
                    // again to make the next SaveData retry both saves.
                    modified = true;
                }

                this.WriteLog(ex.Message);
            }
        }

        #endregion

        #region public method

        /// <summary>
        /// Detail rows are written before summaries; both steps read the same in-memory entries.
        /// </summary>
        public void SaveData()
        {
            if (!modified)
            {
                return;
            }           

            SaveDetailValues();
            SummaryValues();
        }

        #endregion

        #region interface method

        public bool Initialize()
        {
            // Always reports success; a failing query throws out of here rather than returning
            // false.
            LoadDetailValues();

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
                lock (sampleLock)
                {
                    return modified;
                }
            }           
        }

        public void IncSample(CollSampleInfo data)
        {
            lock (sampleLock)
            {
                SampleData sampleData;

                DateTime saveDate = CommonFunc.Time_tToDateTime(data.nSaveDate);
                // GetKey gets the converted date, so a sample reported twice on the same day
                // updates one entry.
                if (sampleValues.TryGetValue(GetKey(saveDate, data.strSampleKey, data.nTestType), out sampleData))
                {
                    // A repeat IncSample for a sample already marked as sampled changes nothing
                    // and does not set modified.
                    if (0 == sampleData.Sampling)
                    {
                        sampleData.Sampling = 1;
                        modified = true;
                    }
                }
                else
                {
                    sampleData = new SampleData();
                    sampleData.No = data.strSampleKey;
                    sampleData.TestType = data.nTestType;
                    sampleData.SaveDate = CommonFunc.Time_tToDateTime(data.nSaveDate);
                    sampleData.Sampling = 1;
                    
                    sampleValues.Add(GetKey(sampleData.SaveDate, sampleData.No, sampleData.TestType), sampleData);

                    modified = true;
                }
            }
        }

        public void DecSample(CollSampleInfo data)
        {
            lock (sampleLock)
            {
                SampleData sampleData;
                 DateTime saveDate = CommonFunc.Time_tToDateTime(data.nSaveDate);
                // An unknown key is ignored. Example: IncSample, then DecSample, then IncSample
                // leaves Sampling 1 and DeleteCount 1, so Count is 2.
                if (sampleValues.TryGetValue(GetKey(saveDate, data.strSampleKey, data.nTestType), out sampleData))
                {
                    sampleData.Sampling = 0;
                    sampleData.DeleteCount++;
                    modified = true;
                }                
            }
            
        }
        #endregion
    }
}
