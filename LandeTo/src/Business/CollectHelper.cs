namespace LandeTo
{
    /// <summary>
    /// 进程唯一的采集管理器
    /// </summary>
    public static class CollectHelper
    {
        private static CollectManager instance = new CollectManager();

        public static CollectManager Instance
        {
            get { return instance; }
        }
    }
}
