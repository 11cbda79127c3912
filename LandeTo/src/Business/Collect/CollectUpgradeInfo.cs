/*
 * Handles checking for and installing upgrade packages through message types alone. A
 * cdtCheckUpgrade message sends an empty cmdCheckUpgrade request. cdtCheckUpgradeConfirm data is
 * decoded as a DeviceUpgradeInfo into the static upgradeData, and its version is checked through
 * UpdateUI.UpdInterface. If a matching zip already exists under the module's Upgrade folder it is
 * installed; otherwise a download starts. A cdtExecUpgrade message supplies a local file path,
 * which ExecUpgrade passes with the stored version and mode to the update interface. Because
 * ExecUpgrade needs the URL that CheckUpgrade decoded, a confirm has to come before an exec. The
 * collection, insert, confirm and upload hooks do nothing.
 */
using System;
using System.IO;
using RMCommon;

namespace LandeTo.Business.Collect
{
    class CollectUpgradeInfo : BaseCollect, ICollectFlowOperator
    {
        /// <summary>
        /// Static, so every instance of this class reads and writes the same upgrade state, and
        /// that state persists between the confirm and exec messages.
        /// </summary>
        static DeviceUpgradeData upgradeData = new DeviceUpgradeData();

        public static DeviceUpgradeData UpgradeData
        {
            get { return CollectUpgradeInfo.upgradeData; }
        }
        
        private void Cleanup()
        {
        }

        public override void Initialize()
        {
            CollectFactory.Add(CollectDataType.cdtCheckUpgrade, this.GetType());
            CollectFactory.Add(CollectDataType.cdtCheckUpgradeConfirm, this.GetType());
            CollectFactory.Add(CollectDataType.cdtExecUpgrade, this.GetType());

            Cleanup();
        }

        /// <summary>
        /// Empty, because upgrade work is driven only by messages and no table is polled.
        /// </summary>
        public override void CollectData()
        {
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtCheckUpgrade;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            return CollectDataType.cdtCheckUpgradeConfirm;
        }

        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdCheckUpgrade;
        }

        /// <summary>
        /// There is no table behind this collector, so insert and upload both report false.
        /// </summary>
        protected override bool DoInsert(object data, ref int nRecID)
        {
            return false;
        }

        protected override void DoConfirm(int nDataRecNo)
        {
        }

        protected override bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
        {
            return false;
        }

        /// <summary>
        /// The request has no body: data is null and the length is 0.
        /// </summary>
        private void SendCheckUpgrade()
        {
            CollectHelper.Instance.CltManager.Communicate.SendData((int)BusinCommand.cmdCheckUpgrade, null, 0);
        }

        /// <summary>
        /// Returns true only when an existing package installs successfully or a download call
        /// returns nonzero. It returns false on a null payload, a rejected version, a failed
        /// install or any exception, which is logged. ProcessMsg discards the result.
        /// </summary>
        private bool CheckUpgrade(object obj)
        {
            if (obj == null) return false;
            try
            {
                CollectHelper.Instance.WriteLog("Check upgrade information...");
                // obj must be a byte[] laid out as DeviceUpgradeInfo, and any other type throws
                // inside the try and is logged. The decoded data replaces upgradeData.dui before
                // the version is checked, so even a rejected version is kept.
                upgradeData.dui = (DeviceUpgradeInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(DeviceUpgradeInfo));

                UpdateUI.UpdInterface upd_Service = new UpdateUI.UpdInterface();

                // Check upgrade package version.
                int result = upd_Service.SetUpgradePackageVersion(upgradeData.dui.strVersion);
                // Only a result of 1 lets the check continue.
                if (1 != result) return false;

                // Check if Already exists upgrade package.
                string strUpgradePath = Path.Combine(CommonFunc.GetModulePath(), "Upgrade");
                // CreateDirectory does nothing when the folder already exists, so this line only
                // makes sure it is present.
                Directory.CreateDirectory(strUpgradePath);
                // For product type 3, model 7 and version 1.2 the filter is "3_7_v1.2_*.zip". It
                // matches any earlier download of that version, whatever its time stamp.
                string fileFilter = string.Format("{0}_{1}_v{2}_*.zip", CollectHelper.Instance.ProductInfo.nProductType, CollectHelper.Instance.ProductInfo.nProductModel, upgradeData.dui.strVersion);
                string[] upgradeFiles = Directory.GetFiles(strUpgradePath, fileFilter);
                if (upgradeFiles.Length > 0)
                {
                    // Perform upgrade.
                    if (!ExecUpgrade(upgradeFiles[0])) return false;
                    return true;
                }

                // Download upgrade file.
                string strUrl = upgradeData.dui.strUrl;
                // The name uses the same type_model_vVersion prefix as the filter, followed by a
                // local time stamp with underscores, so a later check finds this file and does not
                // download it again.
                string strLocalFile = string.Format("{0}_{1}_v{2}_{3:yyyy_MM_dd_HH_mm_ss}.zip"
                    , CollectHelper.Instance.ProductInfo.nProductType, CollectHelper.Instance.ProductInfo.nProductModel
                    , upgradeData.dui.strVersion, DateTime.Now);
                string strDownloadFile = Path.Combine(strUpgradePath, strLocalFile);
                CommonFunc.CheckFilePath(strDownloadFile);

                CollectHelper.Instance.WriteLog(string.Format("Begin download upgrade file: Version={0}, LocalFile={1}", upgradeData.dui.strVersion, strDownloadFile));
                // A nonzero result counts as success. The install is not started here; it runs
                // when a cdtExecUpgrade message arrives with the file path.
                result = CollectHelper.Instance.CltManager.Communicate.DirectDownloadFile((int)BusinCommand.cmdCheckUpgrade
                    , strUrl, strDownloadFile);

                return result != 0;
            }
            catch (Exception e)
            {
                CollectHelper.Instance.WriteLog(string.Format("CollectUpgradeInfo.CheckUpgrade faield: {0}", e.Message));
                return false;
            }
        }

        /// <summary>
        /// obj is the local package path, and it is stored in upgradeData.strLocalFile before any
        /// check, so a rejected path still replaces the earlier one. A blank dui.strUrl, meaning no
        /// upgrade info has been decoded yet, stops the install, even on the existing-file branch.
        /// </summary>
        private bool ExecUpgrade(object obj)
        {
            if (obj == null) return false;
            upgradeData.strLocalFile = (string)obj;
            if (string.IsNullOrWhiteSpace(upgradeData.dui.strUrl) || string.IsNullOrWhiteSpace(upgradeData.strLocalFile)) return false;

            CollectHelper.Instance.WriteLog("Begin execute upgrade...");

            if (!File.Exists(upgradeData.strLocalFile))
            {
                CollectHelper.Instance.WriteLog(string.Format("Upgrade file invalid: {0}", upgradeData.strLocalFile));
                return false;
            }

            try
            {
                UpdateUI.UpdInterface upd_Service = new UpdateUI.UpdInterface();

                // Execute upgrade performing
                int result = upd_Service.SetUpgradePackageInfor(upgradeData.dui.strVersion, upgradeData.strLocalFile, upgradeData.dui.nMode);
                // For this call 0 means success, whereas SetUpgradePackageVersion must return 1 to
                // proceed.
                if (0 != result)
                {
                    CollectHelper.Instance.WriteLog("Execute upgrade failed.");
                    return false;
                }

                CollectHelper.Instance.WriteLog("Execute upgrade succefully.");

                return true;
            }
            catch (Exception e)
            {
                CollectHelper.Instance.WriteLog(string.Format("CollectUpgradeInfo.ExecUpgrade faield: {0}", e.Message));
                return false;
            }
        }

        /// <summary>
        /// The three upgrade types are dispatched here, their results are discarded, and all other
        /// types are ignored.
        /// </summary>
        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtCheckUpgrade:
                    SendCheckUpgrade();
                    break;
                case CollectDataType.cdtCheckUpgradeConfirm:
                    CheckUpgrade(msg.Data);
                    break;
                case CollectDataType.cdtExecUpgrade:
                    ExecUpgrade(msg.Data);
                    break;
            }
        }
        
    }
}
