using LandeTo.Business.Collect;

namespace LandeTo.Business.Collect
{
    public interface ICollectFlowOperator
    {
        void ProcessMsg(AccessMessage msg);
        bool Upload(int nID, int nDataType, int nDataRecNo);
    }
}
