/*
 * Fronts a ClientManager for device-side callers. Product, registration and connection state pass
 * straight through to it, while collected device records are tagged with a CollectDataType and
 * queued on its Access component. Barcode, charge, sample and test calls go to its BarManager,
 * SampleManager and TestManager only while the client is active; otherwise each returns a fixed
 * fallback and does nothing. A MainForm is created on first use by Initialize or the ProductInfo
 * setter, and its notify icon is refreshed when product or registration data change. Shutdown
 * stops the client first and then releases the form's icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;
using LandeTo.UI;

namespace LandeTo
{
    public class CollectManager
    {
        /// <summary>
        /// Single client instance owned for this object's lifetime; every property and forwarding
        /// method below reads from it.
        /// </summary>
        ClientManager cltManager = new ClientManager();
        /// <summary>
        /// Stays null until Initialize or the ProductInfo setter creates it; ShowRegistryForm
        /// checks for null, but Shutdown does not.
        /// </summary>
        MainForm frmMain = null;

        public ProductInfo ProductInfo
        {
            get { return cltManager.ProductInfo; }
            set 
            {
                // value must be non-null, since its fields are read for the log before anything is
                // stored.
                this.WriteLog(string.Format("ProductType={0}, ProductModel={1}, DeviceID={2}", value.nProductType, value.nProductModel, value.strDeviceID));
                cltManager.ProductInfo = value;
                // The form is created here as well as in Initialize, so setting the product before
                // Initialize still gives RefreshNotifyIcon a form to update.
                if (null == frmMain)
                {
                    frmMain = new MainForm();
                }
                frmMain.RefreshNotifyIcon();
            }
        }

        public DeviceChemReagentMaskInfo ChemReagentMask
        {
            get { return cltManager.Reg.ChemReagentMask; }
            set
            {
                // value is dereferenced for the log before it is handed to Reg, so a null mask
                // throws here.
                this.WriteLog(string.Format("Set ChemReagentMask For Local: Start={0}, End={1}, Agent={2}", value.nStartPos, value.nEndPos, value.nAgentID));
                cltManager.Reg.ChemReagentMask = value;
            }
            
        }

        public bool Registered
        {
            get { return cltManager.Reg.IsRegistered; }
        }

        public bool Active
        {
            get { return cltManager.IsActive; }
        }

        public bool Connected
        {
            get { return cltManager.Connected; }
        }

        public bool IsRunEnabled
        {
            get { return cltManager.Reg.IsRunEnabled(); }
        }

        public bool IsTestEnabled
        {
            get { return cltManager.Reg.IsTestEnabled(); }
        }

        internal MainForm FrmMain
        {
            get { return frmMain; }
        }

        internal ClientManager CltManager
        {
            get { return cltManager; }
        }

        /// <summary>
        /// Ensures the form exists before the client starts, then returns the client's own success
        /// flag unchanged.
        /// </summary>
        public bool Initialize()
        {
            if (null == frmMain)
            {
                frmMain = new MainForm();
            }
            return cltManager.Initialize();
        }

        /// <summary>
        /// Client shutdown runs before the icon is freed; frmMain must already have been created by
        /// Initialize or the ProductInfo setter.
        /// </summary>
        public void Shutdown()
        {
            cltManager.Shutdown();

            frmMain.FreeIcon();
        }

        /// <summary>
        /// Every log line from this class, including the exception messages caught below, goes
        /// through the client's trace handler.
        /// </summary>
        public void WriteLog(string log)
        {
            cltManager.OnTraceLog(log);
        }

        public void ShowRegistryForm()
        {
            if (null != frmMain)
            {
                frmMain.ShowRegistryForm();
            }
        }

        /// <summary>
        /// Returns false without touching the icon when the install step fails; on success the icon
        /// is refreshed through CollectHelper.Instance.FrmMain rather than through this object's
        /// frmMain field.
        /// </summary>
        public bool ExecuteReg(DeviceInstallInfo data)
        {
            if(!CltManager.Reg.ExecInstall(data))
            {
                return false;
            }

            CollectHelper.Instance.FrmMain.RefreshNotifyIcon();
            return true;
        }

        /// <summary>
        /// Shared path for all Collect* methods: when the client is inactive the record is dropped
        /// silently, otherwise it is wrapped with its type tag and handed to Access.PutMsg, so
        /// callers get no result either way.
        /// </summary>
        private void PutMsgToAccess(CollectDataType dataType, Object data)
        { 
            if(!Active)
            {
                return;
            }

            AccessMessage msg = new AccessMessage();

            msg.DataType = dataType;            
            msg.Data = data;

            CltManager.Access.PutMsg(msg);
        }

        public void CollectAlarmInfo(DeviceAlarmInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtAlarmInfo, data);
        }

        public void CollectEasyAlarmInfo(DeviceEasyAlarmInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtEasyAlarmInfo, data);
        }

        public void CollectLogInfo(DeviceLogInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtLogInfo, data);
        }

        public void CollectVersionInfo(DeviceVersionInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtDeviceVersion, data);
        }

        public void CollectLifeSpanInfo(DeviceLifeSpanInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtDeviceLifeSpan, data);
        }

        public void CollectReagentConsumeInfo(DeviceReagentConsumeInfo data)
        {
            PutMsgToAccess(CollectDataType.cdtReagentConsumeInfo, data);
        }

        /// <summary>
        /// An inactive client gives null here and 0 from GetChargeValue, so callers cannot tell an
        /// inactive client from a zero charge by the value alone.
        /// </summary>
        public Dictionary<string, ChargeData> GetChargeValues()
        {
            if (!Active) return null;
            return cltManager.BarManager.GetChargeValues();
        }

        public double GetChargeValue(string reagentName, string reagentType)
        {
            if (!Active) return 0;
            return cltManager.BarManager.GetChargeValue(reagentName, reagentType);
        }

        /// <summary>
        /// Each barcode and charge method below returns brrException when the client is inactive,
        /// without calling BarManager.
        /// </summary>
        public BarcodeReturnResult AddChargeValue(string reagentName, string reagentType, float value)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            // This overload passes an empty string as BarManager's fourth argument.
            return cltManager.BarManager.AddChargeValue(reagentName, reagentType, value, "");
        }

        public BarcodeReturnResult AddChargeValue(DeviceBarcodeInfo data)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.AddChargeValue(data);
        }

        public BarcodeReturnResult DecChargeValue(string reagentName, string reagentType, float value)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.DecChargeValue(reagentName, reagentType, value);
        }

        public BarcodeReturnResult AddBarcode(DeviceBarcodeInfo data)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.AddBarcode(data);
        }

        public BarcodeReturnResult FindBarcode(string barcode, out BarcodeData barcodeData)
        {
            // The out parameter must be assigned on every path, so it is set to null before the
            // early return.
            if (!Active)
            {
                barcodeData = null;
                return BarcodeReturnResult.brrException;
            }
            return cltManager.BarManager.FindBarcode(barcode, out barcodeData);
        }

        public BarcodeReturnResult FindBarcode(string barcode)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.FindBarcode(barcode);
        }

        public BarcodeReturnResult UpdateBarcode(string barcode, double value)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.UpdateBarcode(barcode, value);
        }

        public BarcodeReturnResult RevokeBarcode(DeviceBarcodeInfo data)
        {
            if (!Active) return BarcodeReturnResult.brrException;
            return cltManager.BarManager.RevokeBarcode(data);
        }

        /// <summary>
        /// Exceptions from the sample manager are caught and logged with the method name as prefix,
        /// so device callers never see them; DecSample and IncTest follow the same pattern.
        /// </summary>
        public void AddSample(CollSampleInfo data)
        {
            if (!Active) return;
            try
            {
                cltManager.SampleManager.IncSample(data);
            }
            catch (Exception ex)
            {
                WriteLog("AddSample " + ex.Message);
            }
        }

        public void DecSample(CollSampleInfo data)
        {
            if (!Active) return;
            try
            {
                cltManager.SampleManager.DecSample(data);
            }
            catch (Exception ex)
            {
                WriteLog("DecSample " + ex.Message);
            }
        }

        public void IncTest(DeviceTestInfo data)
        {
            if (!Active) return;
            try
            {
                cltManager.TestManager.IncTest(data);
            }
            catch (Exception ex)
            {
                WriteLog("IncTest " + ex.Message);
            }
        }

        public void ChemCollectReagentMask(DeviceChemReagentMaskInfo data)
        {
            if (!Active) return;
            PutMsgToAccess(CollectDataType.cdtChemReagentMaskInfo, data);
        }

        //设置采集通知回调
        public void SetCollectNotifyCallback(CollectNotifyCallback lpCall, IntPtr pParam)
        {
            // Forwards the callback and its IntPtr argument unchanged; this class neither stores
            // nor calls them.
            this.cltManager.SetCollectNotifyCallback(lpCall, pParam);
        }

        /// <summary>
        /// Runs the ErrorTestDBclass update on the Access component's connection; unlike the
        /// collect methods, it is not gated on Active.
        /// </summary>
        public void ErrorTestDB()
        {
            ErrorTestDBclass erDB = new ErrorTestDBclass();
            erDB.Connection = cltManager.Access.GetConnection();
            erDB.ErrorTestDB();
        }
    }
}
