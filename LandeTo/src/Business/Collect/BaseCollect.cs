/*
 * Defines the collector contract and a base class that implements the insert, upload and confirm
 * cycle linking a collector's own data table to the T_Collect transfer queue. Insert stores data
 * through DoInsert, then queues a row with the collector's DataType and the new record's ID.
 * Upload builds a struct through DoUpload, serializes it and sends it with BusinCmd, marking the
 * queue row as sent when the send returns 0. Confirm looks up a queue row by ID, lets DoConfirm
 * finish the data record, then deletes the queue row. Subclasses override the protected hooks; the
 * defaults report no type and fail every insert and upload.
 */
using RMCommon;


namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 数据采集操作接口
    /// </summary>
    public interface ICollectFlowOperator
    {
        /// <summary>
        /// 数据采集信息初始化
        /// </summary>
        void Initialize();
        /// <summary>
        /// 采集工作参数
        /// </summary>
        void CollectData();
        /// <summary>
        /// 处理从上位机中载入的信息
        /// </summary>
        /// <param name="msg"></param>
        void ProcessMsg(AccessMessage msg);
        /// <summary>
        /// Sends record nDataRecNo of type nDataType, where nID is its T_Collect row; returns false
        /// when nothing was sent.
        /// </summary>
        bool Upload(int nID, int nDataType, int nDataRecNo);
    }
    /// <summary>
    /// 基本数据采集类
    /// </summary>
    class BaseCollect : BaseAccess, ICollectFlowOperator
    {
        #region 保护成员
            /// <summary>
            /// 设置数据采集类型
            /// </summary>
            /// <returns></returns>
            protected virtual CollectDataType GetDataType()
            {
                // The default cdtNone is what Insert would write to T_Collect, so subclasses that
                // queue data override it.
                return CollectDataType.cdtNone;
            }
            /// <summary>
            /// 设置数据采集响应类型
            /// </summary>
            /// <returns></returns>
            protected virtual CollectDataType GetConfirmDataType()
            {
                return CollectDataType.cdtNone;
            }
            /// <summary>
            /// 设置上传命令类型
            /// </summary>
            /// <returns></returns>
            protected virtual BusinCommand GetBusinCommand()
            {
                return BusinCommand.cmdNone;
            }
            //采集数据
            protected virtual bool DoInsert(object data, ref int nRecID)
            {
                // Returning false makes Insert stop before anything is queued; on true, nRecID
                // must hold the new record's ID.
                return false;
            }
            //向采集数据表中插入数据成功后的响应
            protected virtual void DoConfirm(int nDataRecNo)
            {
            }
            //向上位机发送数据
            protected virtual bool DoUpload(int nID, int nDataType, int nDataRecNo, ref object info)
            {
                // On true, info must hold a struct that CommonFunc.StructToBytes can serialize;
                // false stops Upload before sending.
                return false;
            }
        #endregion
        #region 虚拟方法
            /// <summary>
            /// 数据采集信息初始化
            /// </summary>
            public virtual void Initialize()
            {
            }
            /// <summary>
            /// 处理从上位机中载入的信息
            /// </summary>
            /// <param name="msg"></param>
            public virtual void ProcessMsg(AccessMessage msg)
            {
            }
            /// <summary>
            /// 采集工作参数
            /// </summary>
            public virtual void CollectData()
            {
            }
        #endregion
        #region 公共成员
            /// <summary>
            /// 获取数据采集类型
            /// </summary>
            public CollectDataType DataType
            {
                get
                {
                    return GetDataType();
                }
            }
            /// <summary>
            /// 数据采集类型
            /// </summary>
            public CollectDataType ConfirmDataType
            {
                get
                {
                    return GetConfirmDataType();
                }
            }
            /// <summary>
            /// 获取上传命令类型
            /// </summary>
            public BusinCommand BusinCmd
            {
                get
                {
                    return GetBusinCommand();
                }
            }
            /// <summary>
            /// 插入采集数据到数据表中
            /// </summary>
            /// <param name="data"></param>
            public void Insert(object data)
            {
                int nRecId = 0;
                // A false from DoInsert leaves the queue untouched.
                if (!DoInsert(data, ref nRecId))
                    return;
                CollectFlowManager manager = new CollectFlowManager();
                // The queue manager reuses this collector's connection so that both writes go to
                // the same database.
                manager.Connection = this.Connection;
                manager.Insert((int)this.DataType, nRecId);
            }
            /// <summary>
            /// 确认数据采集
            /// </summary>
            /// <param name="data"></param>
            public void Confirm(object data)
            {
                CollectFlowManager manager = new CollectFlowManager();
                manager.Connection = this.Connection;
                // data is expected to be a boxed int holding the T_Collect row ID; any other type
                // makes the cast throw.
                int nID = (int)data;
                int nDataType = 0, nDataRecNo = 0;
                // An unknown ID, for example a confirm for a row already finished and deleted,
                // ends here without calling DoConfirm.
                if (!manager.Select(nID, ref nDataType, ref nDataRecNo))
                    return;
                DoConfirm(nDataRecNo);
                // The queue row is deleted only after the data record has been confirmed.
                manager.Finish(nID);
            }
            /// <summary>
            /// 上传数据
            /// </summary>
            public bool Upload(int nID, int nDataType, int nDataRecNo)
            {
                object info = null;
                if (!DoUpload(nID, nDataType, nDataRecNo, ref info))
                    return false;
                byte[] data = CommonFunc.StructToBytes(info);
                int nResult = CollectHelper.Instance.CltManager.Communicate.SendData((int)this.BusinCmd, data, data.Length);
                // Any nonzero send result leaves the queue row's Flag and SendDate unchanged.
                if (nResult != 0)
                    return false;
                CollectFlowManager manager = new CollectFlowManager();
                manager.Connection = this.Connection;
                // Counts the attempt and stamps SendDate, which starts the retry delay checked by
                // CollectFlowManager.First.
                manager.UpdateState(nID);
                return true;
            }
        #endregion
    }
}
