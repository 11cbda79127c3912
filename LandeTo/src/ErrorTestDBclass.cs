/*
 * Runs one fixed update on T_Log through the inherited ExecSQL, setting Flag1 and clearing
 * CompleteDate1.
 */
using LandeTo.Business.Collect;

namespace LandeTo
{
    class ErrorTestDBclass:BaseCollect,ICollectFlowOperator
    {
        public void ErrorTestDB()
        {
            string statement = "update T_Log set Flag1=1, CompleteDate1=null where ID=''";
            ExecSQL(statement);
        }
    }
}
