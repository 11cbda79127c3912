using RMCommon;

namespace LandeTo.Business.Collect
{
    public class MonitorUserData
    {
        public int nUserID;
        public string strUserName;
        public int nStatus;
    }
}
