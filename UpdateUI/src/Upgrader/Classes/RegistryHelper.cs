/*
 * Static wrappers over Registry.CurrentUser that prefix each item name with software\ to build the
 * key path. Registry paths are case-insensitive, so the software\ and SOFTWARE\ prefixes reach the
 * same key. Create, Open and Delete return an empty string on success and the exception message on
 * failure. WriteKeyValue silently skips a missing key and ReadKeyValue turns a missing key or
 * value into "", while the two existence checks enumerate subkey or value names.
 */
using Microsoft.Win32;//引用得到相关空间空间
using System;

namespace Upgrader.Classes
{
    public class RegistryHelper
    {
        /// <summary>
        /// 创建注册表项
        /// </summary>
        /// <param name="ItemName">注册表项名称</param>
        /// <returns>成功时返回空串，失败时返回错误信息</returns>
        public static string CreateRegistryItem(string ItemName)
        {
            try
            {
                RegistryKey software = Registry.CurrentUser;
                // CreateSubKey creates any missing intermediate keys along the path and opens the
                // key if it already exists.
                RegistryKey RootItemKey = software.CreateSubKey(@"software\" + ItemName);
                RootItemKey.Close();
                return "";
            }
            catch (Exception ee)
            {
                return ee.Message;
            }

        }

        /// <summary>
        /// 打开注册表项
        /// </summary>
        /// <param name="ItemName">项名</param>
        /// <returns>成功时返回空串，失败时返回错误信息</returns>
        public static string OpenRegistryItem(string ItemName)
        {
            try
            {
                RegistryKey software = Registry.CurrentUser;
                // OpenSubKey returns null for a missing key instead of throwing, so "" here only
                // means no exception occurred, not that the key exists; the opened key is not
                // returned to the caller.
                RegistryKey RootItemKey = software.OpenSubKey(@"software\" + ItemName, true);

                return "";
            }
            catch (Exception ee)
            {
                return ee.Message;
            }

        }
        //删除注册表指定子键值
        /// <summary>
        /// 删除注册表指定子键值
        /// </summary>
        /// <param name="ItemName">注册表项名称</param>
        /// <returns>成功时返回空串，失败时返回错误信息</returns>
        public static string DeleteRegistryItem(string ItemName)
        {
            string ErrMessage = "";
            try
            {
                RegistryKey software = Registry.CurrentUser;
                // With throwOnMissingSubKey set to true, a missing key throws, and so does a key
                // that still has subkeys; either way the message is returned.
                software.DeleteSubKey(@"software\" + ItemName, true);
                software.Close();
                return ErrMessage;
            }
            catch (Exception ee)
            {
                return ee.Message;
            }
        }

        /// <summary>
        /// 判断注册表项是否存在
        /// </summary>
        /// <param name="ItemName">项名，如果是联机软子项则为：valbebex\valbebex64</param>
        /// <returns>True: 存在，False：不存在</returns>
        public static bool IsRegeditItemExist(string ItemName)
        {
            string pre_Name = "";
            string aim_Name = "";
            // Example: "A\B" gives pre_Name "A" and aim_Name "B", so subkey B is searched under
            // SOFTWARE\A; a name without a backslash, such as "A", searches for A under
            // SOFTWARE\A.
            int index = ItemName.LastIndexOf(@"\");
            if (index == -1)
            {
                //没发现找不到“\”，无法分隔出前后项，则前项和目标项都是ItemName
                pre_Name = ItemName;
                aim_Name = ItemName;
            }
            else
            {
                //分隔前后项
                pre_Name = ItemName.Substring(0, index);
                aim_Name = ItemName.Substring(index + 1);
            }

            string[] sSubKeys;          //定义项目名数组
            //创建注册表对象
            RegistryKey software = Registry.CurrentUser;

            RegistryKey valbebex = software.OpenSubKey(@"SOFTWARE\" + pre_Name);
            //如果没有找到则直接返回
            if (valbebex == null) return false;

            sSubKeys = valbebex.GetSubKeyNames();
            foreach (string tempKeyName in sSubKeys)
            {
                // Subkey names are matched ignoring case, in line with how the registry treats key
                // names.
                if (string.Equals(tempKeyName, aim_Name, StringComparison.OrdinalIgnoreCase))
                {
                    valbebex.Close();
                    software.Close();
                    return true;
                }
            }
            valbebex.Close();
            software.Close();

            return false;
        }


        /// <summary>
        /// 写注册表项
        /// </summary>
        /// <param name="ItemName">项名，如果是联机软子项则为：valbebex\valbebex64\Set</param>
        /// <param name="keyName">键名，如果是联机软件第一管理mes地址时，则为：host_1</param>
        /// <param name="value">键值，如果是联机软件第一管理mes地址时，则为：192.168.4:5006</param>
        public static void WriteKeyValue(string ItemName, string keyName, string value)
        {
            //创建注册表对象
            RegistryKey software = Registry.CurrentUser;

            //以可写方式打开键，准备写入(true)
            RegistryKey itemKey = software.OpenSubKey(@"software\" + ItemName, true);

            //注册表中写入值
            if (itemKey != null)
            {
                // A string argument is stored as a plain string value and overwrites any existing
                // value of that name.
                itemKey.SetValue(keyName, value);
                itemKey.Close();
            }

            software.Close();
        }

        /// <summary>
        /// 读取注册表项名的内容
        /// </summary>
        /// <param name="ItemName">项名，如果是联机软子项则为：valbebex\valbebex64\Set</param>
        /// <param name="keyName">键名，如果是联机软件第一管理mes地址时，则为：host_1</param>
        /// <param name="value">返回键值，如果项或键值不存在，则返回空串</param>
        public static void ReadKeyValue(string ItemName, string keyName, ref string value)
        {
            string TempValue = "";
            //创建注册表对象
            RegistryKey software = Registry.CurrentUser;

            //以只读方式打开键，准备读取(false)
            RegistryKey itemKey = software.OpenSubKey(@"software\" + ItemName);
            if (itemKey == null)
            {
                TempValue = "";
            }
            else
            {
                // GetValue returns null for an absent value; any other stored type is converted
                // with ToString, so numbers come back as their text form.
                object result = itemKey.GetValue(keyName);
                if (result == null)
                    TempValue = "";
                else
                    TempValue = result.ToString();

                itemKey.Close();
            }
            // The ref parameter is always overwritten, so a caller's initial value never survives
            // a failed lookup.
            value = TempValue;

        }

        //判断注册表键值项是否存在
        /// <summary>
        /// 判断注册表键值项是否存在
        /// </summary>
        /// <param name="ItemName">项名，如果是联机软子项则为：支持联机软件的注册表项</param>
        /// <param name="skeyName">键值项，如果是联机软决定查询键值时，则为：Host_priority</param>
        /// <returns>True：存在，False：不存在</returns>
        public static bool IsRegeditKeyExit(string ItemName, string skeyName)
        {
            string[] sSubKeyValues;          //定义键项目名数组
            //创建注册表对象
            RegistryKey software = Registry.CurrentUser;

            RegistryKey valbebex = software.OpenSubKey(@"SOFTWARE\" + ItemName);
            //如果没有找到则直接返回
            if (valbebex == null) return false;

            //读取dirui注册表的键值项名
            sSubKeyValues = valbebex.GetValueNames();
            //循环读取每个键的值
            foreach (string tempKeyName in sSubKeyValues)
            {
                // Value names are compared with ordinal, case-sensitive equality, so
                // "host_priority" would not match a stored "Host_priority", unlike the
                // case-insensitive subkey check.
                if (tempKeyName == skeyName)
                {
                    valbebex.Close();
                    software.Close();
                    return true;
                }
            }
            valbebex.Close();
            software.Close();
            return false;
        }


    }
}
