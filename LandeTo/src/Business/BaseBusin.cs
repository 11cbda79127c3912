namespace LandeTo.Business
{
    /// <summary>
    /// 业务类的基类：日志委托
    /// </summary>
    public class BaseBusin
    {
        public delegate void OnTraceLog(string log);
        public event OnTraceLog OnTraceLogEvent;

        protected internal void DoTraceLog(string log)
        {
            if (OnTraceLogEvent != null)
                OnTraceLogEvent(log);
        }
    }
}
