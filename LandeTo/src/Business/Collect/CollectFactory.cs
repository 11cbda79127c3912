/*
 * Maps each collection data type to the collector class that handles it, and creates collectors on
 * demand. Initialize scans the executing assembly once for subclasses of BaseCollect, instantiates
 * each with the given connection and calls its Initialize, which registers its data types through
 * Add. GetInstance runs that scan if needed and returns a new collector bound to the caller's
 * connection. CollectAll runs CollectData on a fresh instance of every subclass.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SQLite;

namespace LandeTo.Business.Collect
{
    /// <summary>
    /// 采集工厂类
    /// </summary>
    public class CollectFactory
    {
        #region 私有成员
            //采集工厂列表
            private static Dictionary<CollectDataType, Type> typeList;
            //初始化标识
            private static bool initFlag = false;
        #endregion
        #region 公共成员
            //添加各工作数据采集类
            public static void Add(CollectDataType dataType, Type t)
            {
                if (typeList == null)
                {
                    typeList = new Dictionary<CollectDataType, Type>();
                }
                // The first type registered for a data type wins; later registrations of the same
                // key are dropped silently.
                if (!typeList.ContainsKey(dataType))
                {
                    typeList.Add(dataType, t);
                }
            }
            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="conn"></param>
            public static void Initialize(SQLiteConnection conn)
            {
                if (!initFlag)
                {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    Type[] ts = asm.GetTypes();
                    foreach (Type t in ts)
                    {
                        // IsSubclassOf excludes BaseCollect itself, so only derived collectors are
                        // created.
                        if (t.IsSubclassOf(typeof(BaseCollect)))
                        {
                            BaseCollect collect = (BaseCollect)asm.CreateInstance(t.FullName);
                            collect.Connection = conn;
                            collect.Initialize();
                        }
                    }
                    initFlag = true;
                }
            }
            /// <summary>
            /// 获取数据采集操作基础接口
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="dataType"></param>
            /// <returns></returns>
            public static ICollectFlowOperator GetInstance(SQLiteConnection conn, CollectDataType dataType)
            {
                Initialize(conn);
                // A linear scan that returns null when dataType was never registered.
                foreach (KeyValuePair<CollectDataType, Type> kv in typeList)
                {
                    if (kv.Key == dataType)
                    {
                        // A new instance is created on each call, so collectors keep no state
                        // between calls apart from static fields.
                        object value = kv.Value.Assembly.CreateInstance(kv.Value.FullName);
                        if (value != null)
                        {
                            BaseCollect collect = (BaseCollect)value;
                            collect.Connection = conn;
                            return collect;
                        }
                    }
                }
                return null;
            }
            /// <summary>
            /// 执行一次所有的数据采集阶段
            /// </summary>
            /// <param name="conn"></param>
            public static void CollectAll(SQLiteConnection conn)
            {
                // Unlike Initialize, this reflects over the assembly on every call and does not
                // consult typeList.
                Assembly asm = Assembly.GetExecutingAssembly();
                Type[] ts = asm.GetTypes();
                foreach (Type t in ts)
                {
                    if (t.IsSubclassOf(typeof(BaseCollect)))
                    {
                        BaseCollect collect = (BaseCollect)asm.CreateInstance(t.FullName);
                        collect.Connection = conn;
                        collect.CollectData();
                    }
                }
            }
        #endregion
    }
}
