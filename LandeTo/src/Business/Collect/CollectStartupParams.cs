/*
 * Applies parameters pushed from the remote side by assigning them to CltManager.Reg. A
 * startup-params message carries both run options and a chemistry reagent mask, and each part is
 * applied only when its nParam is 1. Standalone run-options and reagent-mask messages are applied
 * without that check. Nothing is stored or uploaded: the flow hooks do nothing and return false,
 * and there is no confirmation type.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;

using RMCommon;

namespace LandeTo.Business.Collect
{
    class CollectStartupParams : BaseCollect, ICollectFlowOperator
    {
        public override void Initialize()
        {
            // One handler serves all three remote-set message types.
            CollectFactory.Add(CollectDataType.cdtStartupParams, this.GetType());
            CollectFactory.Add(CollectDataType.cdtSetRunOptions, this.GetType());
            CollectFactory.Add(CollectDataType.cdtChemSetReagentMaskInfo, this.GetType());
        }

        public override void CollectData()
        {
        }

        protected override CollectDataType GetDataType()
        {
            return CollectDataType.cdtStartupParams;
        }

        protected override CollectDataType GetConfirmDataType()
        {
            // cdtNone: this collector expects no confirmation message.
            return CollectDataType.cdtNone;
        }
        protected override BusinCommand GetBusinCommand()
        {
            return BusinCommand.cmdStartupParams;
        }

        protected override bool DoInsert(Object data, ref int nRecID)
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

        private void SetChemReagentMask(DeviceChemReagentMaskInfo data)
        {
            //--重设试剂掩膜信息
            CollectHelper.Instance.CltManager.Reg.ChemReagentMask = data;
            // Logs the applied values so remote changes can be traced.
            CollectHelper.Instance.WriteLog(string.Format("Set ChemReagentMask For Remote: Start={0}, End={1}, Agent={2}", data.nStartPos, data.nEndPos, data.nAgentID));
        }

        private void SetRunOptions(DeviceRunOptions data)
        {
            //--应用请求中的参数授权信息
            CollectHelper.Instance.CltManager.Reg.RunOptions = data;
            CollectHelper.Instance.WriteLog(string.Format("Set RunOptions For Remote: Authorised={0}, MaxProbationDays={1}, MaxOfflineDays={2}", data.nAuthorised, data.nMaxProbationDays, data.nMaxOfflineDays));
        }

        private void SaveRunOptions(Object obj)
        {
            // A null payload is ignored, and the current settings are kept.
            if (obj != null)
            {
                DeviceRunOptions data = (DeviceRunOptions)CommonFunc.BytesToStruct((byte[])obj, typeof(DeviceRunOptions));
                // Unlike startup params, a standalone run-options message is applied without
                // checking nParam.
                SetRunOptions(data);
            }
        }

        private void SaveChemReagentMask(Object obj)
        {
            if (obj != null)
            {
                DeviceChemReagentMaskInfo data = (DeviceChemReagentMaskInfo)CommonFunc.BytesToStruct((byte[])obj, typeof(DeviceChemReagentMaskInfo));
                SetChemReagentMask(data);
            }
        }

        private void SaveStartupParams(Object obj)
        {
            if (obj != null)
            {
                DeviceStartupParams data = (DeviceStartupParams)CommonFunc.BytesToStruct((byte[])obj, typeof(DeviceStartupParams));
                // nParam of 1 is the per-part apply flag, and any other value skips that part.
                // Example: RunOpts.nParam 0 with ChemRgtMask.nParam 1 applies only the reagent
                // mask.
                if (1 == data.RunOpts.nParam)
                {
                    SetRunOptions(data.RunOpts);
                }
                if (1 == data.ChemRgtMask.nParam)
                {
                    SetChemReagentMask(data.ChemRgtMask);
                }
            }
        }

        public override void ProcessMsg(AccessMessage msg)
        {
            switch (msg.DataType)
            {
                case CollectDataType.cdtStartupParams:   //启动参数（app启动时获取）
                    SaveStartupParams(msg.Data);
                    break;
                case CollectDataType.cdtSetRunOptions:   //运行参数
                    SaveRunOptions(msg.Data);
                    break;
                case CollectDataType.cdtChemSetReagentMaskInfo: //生化试剂掩码
                    SaveChemReagentMask(msg.Data);
                    break;
            }
        }
    }
}
