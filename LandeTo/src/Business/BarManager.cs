/*
 * Keeps in-memory tallies of reagent charge (total versus consumed volume per reagent name and
 * type) and of scanned barcode bottles, and passes each change to the manager's Access as a
 * message for the database. Charge tallies are loaded from T_ChargeTotal once by Initialize.
 * Barcode entries are loaded lazily from T_Barcode the first time FindBarcode or AddBarcode sees
 * them. Redeeming a barcode through AddChargeValue(DeviceBarcodeInfo) writes off the bottle's
 * remainder via RevokeBarcode and then credits that amount to the reagent charge. Each dictionary
 * has its own lock, and no method here holds both locks at once.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Collections.Generic;
using LandeTo.Business.Collect;
using RMCommon;

namespace LandeTo.Business
{
    /// <summary>
    /// 剩余量数据
    /// </summary>
    public class ChargeData
    {
        private string reagentName;   // 试剂名称和批次号
        private string reagentType;   // 试剂类型 1相（CG）2相（LAT）样本杯（CUP） 特殊样本管采血管蜡片：CQ/SQ
        /// <summary>
        /// Together with consumeVolume this gives the remainder, total minus consumed. Both start
        /// at 0, so a fresh instance already counts as short.
        /// </summary>
        private double totalVolume = 0;
        private double consumeVolume = 0;
        /// <summary>
        /// Holds DateTime.MinValue until a load or an update sets it.
        /// </summary>
        private DateTime lastUpdateDate = new DateTime();

        // 搬家
        public void AssignTo(out ChargeData value)
        {
            // Builds a fresh instance field by field, so the caller gets a snapshot that later
            // cache updates do not touch.
            value = new ChargeData();
            value.ReagentName = ReagentName;
            value.ReagentType = ReagentType;
            value.TotalVolume = TotalVolume;
            value.ConsumeVolume = ConsumeVolume;
            value.LastUpdateDate = LastUpdateDate;
        }
        /// <summary>
        /// Reports only the remainder, narrowed to float, not the total and consumed amounts
        /// separately; for example, total 100 and consumed 30.5 give 69.5.
        /// </summary>
        public DeviceChargeInfo ToDeviceChargeInfo()
        {
            return new DeviceChargeInfo()
            {
                strReagentName = ReagentName,
                strReagentType = reagentType,
                fChargeVolume = (float)(TotalVolume - ConsumeVolume),
                nSaveTime = CommonFunc.DateTimeToTime_t(LastUpdateDate)
            };
        }

        /// <summary>
        /// True once consumption has reached or passed the total, for example total 50 with 50 or
        /// 60 consumed. A remainder of exactly zero counts as short.
        /// </summary>
        public bool IsShortage()
        {
            return (totalVolume <= consumeVolume);
        }
        /// <summary>
        /// Can be negative when consumption has overshot the total; for example, total 50 and
        /// consumed 60 give -10.
        /// </summary>
        public double RemainVolume()
        {
            return totalVolume - consumeVolume;
        }

        // 属性
        public string ReagentName { get { return reagentName; } set { reagentName = value; } }
        public string ReagentType { get { return reagentType; } set { reagentType = value; } }
        public double TotalVolume { get { return totalVolume; } set { totalVolume = value; } }
        public double ConsumeVolume { get { return consumeVolume; } set { consumeVolume = value; } }
        public DateTime LastUpdateDate { get { return lastUpdateDate; } set { lastUpdateDate = value; } }
    }

    /// <summary>
    /// 条码数据
    /// </summary>
    public class BarcodeData : ChargeData
    {
        private string bottleSize;    // 大小瓶：D/X

        // 搬家
        public void AssignTo(out BarcodeData value)
        {
            // Makes the same snapshot copy as the base class, plus BottleSize. Because an out
            // argument must match its type exactly, a BarcodeData variable binds to this overload.
            value = new BarcodeData();
            value.ReagentName = ReagentName;
            value.ReagentType = ReagentType;
            value.TotalVolume = TotalVolume;
            value.ConsumeVolume = ConsumeVolume;
            value.LastUpdateDate = LastUpdateDate;
            value.BottleSize = BottleSize;
        }
        /// <summary>
        /// Unlike ToDeviceChargeInfo, this sends the total and consumed volumes separately rather
        /// than a remainder.
        /// </summary>
        public DeviceBarcodeInfo ToDeviceBarcodeInfo()
        {
            return new DeviceBarcodeInfo()
            {
                strReagentName = ReagentName,
                strReagentType = ReagentType,
                strBottleSize = BottleSize,
                fTotalVolume = (float)TotalVolume,
                fConsumeVolume = (float)ConsumeVolume,
                nSaveTime = CommonFunc.DateTimeToTime_t(LastUpdateDate)
            };
        }

        // 属性
        public string BottleSize { get { return bottleSize; } set { bottleSize = value; } }
    }

    /// <summary>
    /// 管理剩余量和条码杯相关的信息
    /// </summary>
    public class BarManager : BaseAccess
    {
        /// <summary>
        /// Keyed by GetKey(name, type). After Initialize it holds each row of T_ChargeTotal, plus
        /// any pair first seen by AddChargeValue.
        /// </summary>
        private Dictionary<string, ChargeData> chargeValues = new Dictionary<string, ChargeData>();
        /// <summary>
        /// Keyed by the raw barcode string. It is filled by FindBarcode, AddBarcode and
        /// RevokeBarcode, and nothing here removes entries.
        /// </summary>
        private Dictionary<string, BarcodeData> barcodeValues = new Dictionary<string, BarcodeData>();

        /// <summary>
        /// Guards chargeValues, while barcodeLock guards barcodeValues. No method takes one while
        /// holding the other, so no ordering between them has to be kept.
        /// </summary>
        private object chargeLock = new object();
        private object barcodeLock = new object();

        /// <summary>
        /// Builds the composite dictionary key; for example, name "R1" and type "CG" become
        /// "R1|CG".
        /// </summary>
        private string GetKey(string reagentName, string reagentType)
        {
            return string.Format("{0}|{1}", reagentName, reagentType);
        }

        /// <summary>
        /// Replaces the whole charge cache with the table contents under chargeLock. Dictionary.Add
        /// throws on a repeated name/type pair, and the finally block still closes the reader in
        /// that case.
        /// </summary>
        private void LoadChargeValues()
        {
            lock (chargeLock)
            {
                chargeValues.Clear();
                string sql = "select * from T_ChargeTotal order by ReagentName, ReagentType";
                SQLiteDataReader dr = GetDataReader(sql);
                try
                {
                    while (dr.Read())
                    {
                        ChargeData data = new ChargeData();
                        data.ReagentName = dr["ReagentName"].ToString();
                        data.ReagentType = dr["ReagentType"].ToString();
                        data.TotalVolume = Convert.ToDouble(dr["TotalVolume"]);
                        data.ConsumeVolume = Convert.ToDouble(dr["ConsumeVolume"]);
                        data.LastUpdateDate = Convert.ToDateTime(dr["LastUpdateDate"]);
                        chargeValues.Add(GetKey(data.ReagentName, data.ReagentType), data);
                    }
                }
                finally
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// Wraps the payload in an AccessMessage and passes it to manager.Access.PutMsg. When no
        /// manager is set, the message is dropped and false is returned; every caller here ignores
        /// that result.
        /// </summary>
        private bool PutMsg(CollectDataType dataType, object data) // 直接聚合参数
        {
            if (manager != null)
            {
				// 有一个同根的成员Access
                AccessMessage msg = new AccessMessage();
                msg.DataType = dataType;
                msg.Data = data;
                manager.Access.PutMsg(msg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads only the charge table; barcode entries are not preloaded. It always returns true,
        /// so a load error surfaces as an exception instead.
        /// </summary>
        public bool Initialize()
        {
            LoadChargeValues();
            return true;
        }

        /// <summary>
        /// Returns a new dictionary of copies made under the lock, so callers can read or change it
        /// without affecting the cache.
        /// </summary>
        public Dictionary<string, ChargeData> GetChargeValues()
        {
            ChargeData tmpData;
            Dictionary<string, ChargeData> result = new Dictionary<string, ChargeData>();

            lock (chargeLock)
            {
                foreach (KeyValuePair<string, ChargeData> value in chargeValues)
                {
                    value.Value.AssignTo(out tmpData);
                    result.Add(value.Key, tmpData);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the remainder for the pair, or 0 when the pair is unknown, so to the caller an
        /// unknown reagent looks the same as one with exactly nothing left.
        /// </summary>
        public double GetChargeValue(string reagentName, string reagentType)
        {
            lock (chargeLock)
            {
                ChargeData tmpData = null;
                if (chargeValues.TryGetValue(GetKey(reagentName, reagentType), out tmpData))
                {
                    return tmpData.RemainVolume();
                }
            }
            return 0;
        }
        /// <summary>
        /// Adds value to the pair's total, creating the entry with zero consumption if the pair is
        /// new; for example, total 100 plus 50 gives 150. The message carries only the added amount
        /// in fChargeVolume and is sent after chargeLock is released. Always returns brrSuccess.
        /// </summary>
        public BarcodeReturnResult AddChargeValue(string reagentName, string reagentType, float value, string strBarcode)
        {
            lock (chargeLock) // 改写chargeValues的值
            {
                ChargeData chargeData = null;
                if (chargeValues.TryGetValue(GetKey(reagentName, reagentType), out chargeData))
                {
                    chargeData.TotalVolume += value;
                    chargeData.LastUpdateDate = DateTime.Now;
                }
                else
                {
                    chargeData = new ChargeData();
                    chargeData.ReagentName = reagentName;
                    chargeData.ReagentType = reagentType;
                    chargeData.LastUpdateDate = DateTime.Now;
                    chargeData.TotalVolume = value;
                    chargeValues.Add(GetKey(reagentName, reagentType), chargeData);
                }
            }

            DeviceChargeInfo dataInfo = new DeviceChargeInfo();
            dataInfo.strReagentName = reagentName;
            dataInfo.strReagentType = reagentType;
            dataInfo.fChargeVolume = value;
            dataInfo.nDataType = 0;  // 是初始化数据
            dataInfo.strBarcode = strBarcode;
            dataInfo.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);

            // 送入db
            PutMsg(CollectDataType.cdtChargeInfo, dataInfo);
            return BarcodeReturnResult.brrSuccess;
        }
        public BarcodeReturnResult AddChargeValue(DeviceBarcodeInfo data)
        {
            BarcodeData barData;
            BarcodeReturnResult result = FindBarcode(data.strBarcode, out barData);
            // brrNotExists means neither the cache nor T_Barcode knows the barcode. FindBarcode
            // returns only this or brrSuccess, so in the else branch barData is set.
            if (BarcodeReturnResult.brrNotExists == result)
            {
                // 如果条码不存在，则扫描条码视为有效，添加耗量
                RevokeBarcode(data);
                // RevokeBarcode has just recorded the bottle as fully used, so the full
                // fTotalVolume from the scan is credited under the scanned name and type.
                return AddChargeValue(data.strReagentName, data.strReagentType, data.fTotalVolume, data.strBarcode);
            }
            else
            {
                // 如果剩余量未用完，则添加耗量
                if (!barData.IsShortage())
                {
                    // Writes off the remainder before crediting it. For example, a 500 bottle with
                    // 200 consumed is set to 500 consumed, and 300 is added to the charge under
                    // the stored name and type, not the scanned ones.
                    RevokeBarcode(data);
                    return AddChargeValue(barData.ReagentName, barData.ReagentType, (float)(barData.TotalVolume - barData.ConsumeVolume), data.strBarcode);
                }
                else
                {
                    // An exhausted bottle changes nothing, so scanning the same barcode again does
                    // not credit the charge twice.
                    return BarcodeReturnResult.brrAlreadyRevoke;
                }
            }
        }
        /// <summary>
        /// The shortage check runs before the subtraction, so a request larger than the remainder
        /// still succeeds. For example, total 100, consumed 90 and value 20 give consumed 110, and
        /// only the next call returns brrVolumeShortage. The message is sent while chargeLock is
        /// held.
        /// </summary>
        public BarcodeReturnResult DecChargeValue(string reagentName, string reagentType, float value)
        {
            lock (chargeLock)
            {
                ChargeData chargeData = null;
                if (!chargeValues.TryGetValue(GetKey(reagentName, reagentType), out chargeData))
                {
                    return BarcodeReturnResult.brrNotExists;
                }
                if (chargeData.IsShortage())
                {
                    return BarcodeReturnResult.brrVolumeShortage;
                }
                chargeData.ConsumeVolume += value;
                chargeData.LastUpdateDate = DateTime.Now;

                DeviceChargeInfo dataInfo = new DeviceChargeInfo();
                dataInfo.strReagentName = reagentName;
                dataInfo.strReagentType = reagentType;
                dataInfo.fChargeVolume = value;
                dataInfo.nDataType = 1;  // 是耗材数据
                dataInfo.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);

                // 送入db
                PutMsg(CollectDataType.cdtChargeInfo, dataInfo);
            }
            return BarcodeReturnResult.brrSuccess;
        }
        /// <summary>
        /// Registers a newly scanned bottle. A barcode already in the cache, or found in T_Barcode
        /// (which is then cached), returns brrAlreadyExists and sends no message.
        /// </summary>
        public BarcodeReturnResult AddBarcode(DeviceBarcodeInfo data)
        {
            lock (barcodeLock)
            {
                if (barcodeValues.ContainsKey(data.strBarcode))
                {
                    return BarcodeReturnResult.brrAlreadyExists;
                }
                BarcodeData barcodeData;
                string sql = "select * from T_Barcode where Barcode = @Barcode";
                SQLiteCommand cmd = this.GetCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(new SQLiteParameter[]
                {
                    new SQLiteParameter("@Barcode", data.strBarcode)
                });
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (reader.Read())
                    {
                        barcodeData = new BarcodeData();
                        barcodeData.ReagentName = reader["ReagentName"].ToString();
                        barcodeData.ReagentType = reader["ReagentType"].ToString();
                        barcodeData.BottleSize = reader["BottleSize"].ToString();
                        barcodeData.TotalVolume = Convert.ToDouble(reader["TotalVolume"].ToString());
                        barcodeData.ConsumeVolume = Convert.ToDouble(reader["ConsumeVolume"].ToString());
                        barcodeData.LastUpdateDate = Convert.ToDateTime(reader["LastUpdateDate"].ToString());
                        barcodeValues.Add(data.strBarcode, barcodeData);
                        // The stored row takes precedence over the scanned data: the row is
                        // cached, the scan's values are ignored, and no message is sent.
                        return BarcodeReturnResult.brrAlreadyExists;
                    }
                }
                finally
                {
                    reader.Close();
                }

                // A brand-new bottle starts with zero consumption and takes its volume, name, type
                // and size from the scan.
                barcodeData = new BarcodeData();
                barcodeData.ReagentName = data.strReagentName;
                barcodeData.ReagentType = data.strReagentType;
                barcodeData.BottleSize = data.strBottleSize;
                barcodeData.TotalVolume = data.fTotalVolume;
                barcodeData.ConsumeVolume = 0;
                barcodeData.LastUpdateDate = DateTime.Now;
                barcodeValues.Add(data.strBarcode, barcodeData);

                // The caller's object itself is modified and becomes the message payload.
                data.fConsumeVolume = 0;
                data.nDataType = 0;   // 初始化数据
                data.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);

                // 送入db
                PutMsg(CollectDataType.cdtBarcodeConsumeInfo, data);
            }
            return BarcodeReturnResult.brrSuccess;
        }
        /// <summary>
        /// Looks in the cache first, then in T_Barcode, and caches any row found. Only brrSuccess
        /// and brrNotExists are returned.
        /// </summary>
        public BarcodeReturnResult FindBarcode(string barcode, out BarcodeData barcodeData)
        {
            barcodeData = null;

            lock (barcodeLock)
            {
                BarcodeData tmpData = null;
                if (barcodeValues.TryGetValue(barcode, out tmpData))
                {
                    // A cache hit returns a copy, so the caller cannot change the cached entry
                    // through it.
                    tmpData.AssignTo(out barcodeData);
                    return BarcodeReturnResult.brrSuccess;
                }

                string sql = "select * from T_Barcode where Barcode = @Barcode";
                SQLiteCommand cmd = this.GetCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(new SQLiteParameter[]
                {
                    new SQLiteParameter("@Barcode", barcode)
                });
                SQLiteDataReader reader = cmd.ExecuteReader();
                try
                {
                    if (!reader.Read())
                    {
                        return BarcodeReturnResult.brrNotExists;
                    }
                    // On this path the object returned is the same instance just placed in the
                    // cache, not a copy.
                    barcodeData = new BarcodeData();
                    barcodeData.ReagentName = reader["ReagentName"].ToString();
                    barcodeData.ReagentType = reader["ReagentType"].ToString();
                    barcodeData.BottleSize = reader["BottleSize"].ToString();
                    barcodeData.TotalVolume = Convert.ToDouble(reader["TotalVolume"].ToString());
                    barcodeData.ConsumeVolume = Convert.ToDouble(reader["ConsumeVolume"].ToString());
                    barcodeData.LastUpdateDate = Convert.ToDateTime(reader["LastUpdateDate"].ToString());
                    barcodeValues.Add(barcode, barcodeData);
                    return BarcodeReturnResult.brrSuccess;
                }
                finally
                {
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Status-only form for callers that just need to know whether the barcode is known
        /// anywhere.
        /// </summary>
        public BarcodeReturnResult FindBarcode(string barcode)
        {
            BarcodeData barcodeData;
            return FindBarcode(barcode, out barcodeData);
        }

        /// <summary>
        /// Records value as further consumption from a bottle. The FindBarcode call makes sure the
        /// entry is cached before barcodeLock is taken for the update.
        /// </summary>
        public BarcodeReturnResult UpdateBarcode(string barcode, double value)
        {
            BarcodeData barcodeData = null;
            BarcodeReturnResult result = FindBarcode(barcode, out barcodeData);
            if (result != BarcodeReturnResult.brrSuccess)
                return result;
            // The check runs before the update, so the last draw may overshoot. For example, total
            // 500, consumed 490 and value 20 give 510, and the next call returns brrAlreadyRevoke.
            if (barcodeData.IsShortage())
            {
                return BarcodeReturnResult.brrAlreadyRevoke;
            }
            lock (barcodeLock)
            {
                if (!barcodeValues.TryGetValue(barcode, out barcodeData))
                {
                    return BarcodeReturnResult.brrNotExists;
                }
                barcodeData = barcodeValues[barcode];
                barcodeData.ConsumeVolume += value;
                barcodeData.LastUpdateDate = DateTime.Now;

                DeviceBarcodeInfo dataInfo = new DeviceBarcodeInfo();
                dataInfo.strBarcode = barcode;
                dataInfo.strReagentName = barcodeData.ReagentName;
                dataInfo.strReagentType = barcodeData.ReagentType;
                dataInfo.strBottleSize = barcodeData.BottleSize;
                dataInfo.fTotalVolume = (float)barcodeData.TotalVolume;
                // fConsumeVolume carries this draw only, not the running consumption.
                dataInfo.fConsumeVolume = (float)value;
                dataInfo.nDataType = 1;   // 是使用
                dataInfo.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);

                // 送入db
                PutMsg(CollectDataType.cdtBarcodeConsumeInfo, dataInfo);

                return BarcodeReturnResult.brrSuccess;
            }
        }
        /// <summary>
        /// Marks a bottle as fully used and sends a revocation message for the volume written off.
        /// Only the cache is consulted: a barcode missing from it is recorded from the caller's
        /// data as a bottle already consumed in full.
        /// </summary>
        public BarcodeReturnResult RevokeBarcode(DeviceBarcodeInfo data)
        {
            BarcodeData barcodeData = null;
            float consumeVolume = 0;
            lock (barcodeLock)
            {
                if (barcodeValues.TryGetValue(data.strBarcode, out barcodeData))
                {
                    barcodeData = barcodeValues[data.strBarcode];
                    // An already exhausted bottle returns brrSuccess without sending anything, so
                    // repeated revocations record nothing further.
                    if (barcodeData.IsShortage())
                    {
                        return BarcodeReturnResult.brrSuccess;
                    }
                    barcodeData.LastUpdateDate = DateTime.Now;
                    // The written-off amount is the remainder taken before consumption is set to
                    // the total; for example, 500 total and 200 consumed write off 300.
                    consumeVolume = (float)barcodeData.RemainVolume();
                    barcodeData.ConsumeVolume = barcodeData.TotalVolume;
                }
                else
                {
                    // For an uncached bottle the whole fTotalVolume from the scan is written off.
                    consumeVolume = data.fTotalVolume;
                    barcodeData = new BarcodeData();
                    barcodeData.ReagentName = data.strReagentName;
                    barcodeData.ReagentType = data.strReagentType;
                    barcodeData.BottleSize = data.strBottleSize;
                    barcodeData.TotalVolume = data.fTotalVolume;
                    barcodeData.ConsumeVolume = data.fTotalVolume;
                    barcodeData.LastUpdateDate = DateTime.Now;
                    barcodeValues.Add(data.strBarcode, barcodeData);
                }

                // As in AddBarcode, the caller's own object is updated and sent as the payload.
                data.fConsumeVolume = consumeVolume;
                data.nDataType = 2;  // 宣告作废
                data.nSaveTime = CommonFunc.DateTimeToTime_t(DateTime.Now);

                // 送入db
                PutMsg(CollectDataType.cdtBarcodeConsumeInfo, data);

                return BarcodeReturnResult.brrSuccess;
            }
        }
    }
}
