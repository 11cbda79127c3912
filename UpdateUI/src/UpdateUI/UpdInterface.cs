/*
 * Drives an update handshake through string values kept under the current user's
 * Software\...\Upgrader registry key, with every read and write going through RegistryHelper.
 * SetUpgradePackageVersion compares an offered package version with the stored Version and seeds
 * default values on first run. SetUpgradePackageInfor records a new package, asks the user
 * according to its Power level and then calls LoadUpgrader, which starts the executable whose path
 * is stored in the Upgrader value. PowerLoadUpgrader reads the Upgraded and Power values later and
 * only reports, as a bool, whether the caller should launch.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Upgrader.Classes;
using System.Diagnostics;//导入system.diagnostics引用 由于家在文件

namespace UpdateUI
{
    public class UpdInterface
    {
        private const string LOCAL_UPGRADER_VERSION = "0.0.0.0";        //设置默认的升级程序版本号 0.0.0.0
        /// <summary>
        /// 检测注册表中的升级结果，如果没有则创建“valbebex\Upgrader\Version”注册表项
        /// 该函数需要在应用程序的初始化程序段上运行
        /// </summary>
        /// <returns>
        /// 如果升级包的版本大于现有版本，则返回非0的值
        /// 如果参数为空，或者升级包的版本小于或等于现有版本，则均返回零
        /// </returns>
        public int SetUpgradePackageVersion(string versionStr)
        {

            string registryVersionStr = "";

            //如果发现参数为空，则函数默认可兼容老的程序版本
            if (versionStr == "")
                return 0;

            // Version needs two to four numeric parts, so "1.2" parses and "abc" throws
            // FormatException out of this method.
            Version packageVersion = new Version(versionStr);

            //根据记录的版本号，判断处理是否需要下载升级程序

            RegistryHelper.ReadKeyValue("valbebex\\Upgrader", "Version", ref registryVersionStr);
            // ReadKeyValue yields "" both when the key and when the value is missing. The key is
            // created before the writes because WriteKeyValue does nothing if the key does not
            // exist.
            if (registryVersionStr == "")
            {
                //给result赋初始值
                registryVersionStr = LOCAL_UPGRADER_VERSION;

                //创建升级项
                RegistryHelper.CreateRegistryItem("valbebex\\Upgrader");

                //创建默认升级项
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Version", registryVersionStr);
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Downloaded", "0");
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Power", "0");


            }

            Version registryVersion = new Version(registryVersionStr);

            //比较注册表中的版本号和当前的版本号
            int result = registryVersion.CompareTo(packageVersion);
            if (result < 0)
            {
                return 1;   //注册表中的版本号小于当前版本号
            }


            return 0;

        }

        /// <summary>
        /// Returns 0 as soon as the process is started, or 1 after an error box when the Upgrader
        /// path is empty or the file is missing.
        /// </summary>
        public int LoadUpgrader()
        {
            string result = "";

            RegistryHelper.ReadKeyValue("valbebex\\Upgrader", "Upgrader", ref result);

            if (result != "" && File.Exists(result))
            {
                //创建启动对象
                ProcessStartInfo startInfo = new ProcessStartInfo();
                //设置运行的应用程序
                startInfo.FileName = result;
                startInfo.Arguments = "";                                               //不传入参数
                startInfo.WindowStyle = ProcessWindowStyle.Normal;                      //默认方式打开程序
                // 启动应用程序     
                Process pro = Process.Start(startInfo);
                // A zero timeout returns at once, so this method does not block while the upgrader
                // runs.
                pro.WaitForExit(0);



                //启动完毕以后，直接返回 
                return 0;
            }
            //结果出现错误的情况下，返回1
            MessageBox.Show("系统没有发现升级程序，不能完成升级。", "联机软件不能升级", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return 1;

        }


        /// <summary>
        /// 为升级程序创建注册表数据项、填充数据
        /// 并且启动升级程序
        /// </summary>
        /// <returns>返回非0表示发生错误，含义如下：
        /// == 1 ， 发生错误
        /// == 2，  用户选择不升级程序
        /// </returns>
        public int SetUpgradePackageInfor(string versionStr, string filePath, int Power)
        {
            try
            {
                // CreateSubKey also opens a key that already exists, so a non-empty string here
                // means the key could not be created or opened.
                string errorMessage = RegistryHelper.CreateRegistryItem("valbebex\\Upgrader");
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    MessageBox.Show("在注册表中创建 valbebex\\Upgrader 时，发生错误，错误信息是：" + errorMessage, "联机软件不能升级", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 1;
                }
                // These values are written before any prompt, so they stay recorded even when the
                // user declines and 2 is returned; PowerLoadUpgrader reads Upgraded and Power from
                // them later.
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Version", versionStr);
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Downloaded", "1");
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "FilePath", filePath);
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Upgraded", "0");
                RegistryHelper.WriteKeyValue("valbebex\\Upgrader", "Power", Power.ToString());


                //在强制或非强制的情况下，提出交互对话框，不同的是button1的消息
                //强制升级情况下使用 OKCancle，非强制升级情况下 使用yesno
                if (Power == 0)
                {
                    DialogResult dlgResult = MessageBox.Show("系统发现联机软件的最新版本，是否升级？升级时需要退出联机软件。", "发现最新版本", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (dlgResult != DialogResult.Yes) return 2;
                }
                else  if (Power == 1)
                {
                    DialogResult dlgResult = MessageBox.Show("系统发现联机软件的最新版本，是否升级？升级时需要退出联机软件。如果点击\"取消\"按钮，则下次启动联机软件时，系统将强制升级。", "发现最新版本", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (dlgResult != DialogResult.OK) return 2;
                }
                // Power values other than 0 or 1 show no dialog and go straight to launching;
                // declined prompts have already returned 2.
                return LoadUpgrader();
            }
            catch (Exception ex)
            {
                // Exceptions from the registry writes, the dialogs or Process.Start all end here
                // with 1.
                MessageBox.Show("升级程序发生错误，错误信息是：" + ex.Message, "联机软件不能升级", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return 1;
            }
        }

        /// <summary>
        /// 检查升级程序是否已经升级完毕。如果没有则给出对话框提示更新，如果已经更新则直接运行
        /// 如果对话框上选择了更新按钮，则直接启动升级程序
        /// </summary>
        /// <returns>True：启动升级程序，False：不启动升级程序</returns>
        public bool PowerLoadUpgrader()
        {
            //读取是否已经升级过一次的数值
            string result_Upgrade = "";
            //读取用户是否选择升级的数值
            string result_Power = "";

            RegistryHelper.ReadKeyValue("valbebex\\Upgrader", "Upgraded", ref result_Upgrade);
            int iUpgrade = 0;
            // Upgraded must parse to exactly 0; a missing value reads as "", fails TryParse and
            // returns false, and any non-zero number also returns false.
            if (int.TryParse(result_Upgrade, out iUpgrade))
            {
                if(iUpgrade!=0) return false;

            }
            else
            {
                //没有发现当前用户是否已经升级过一遍，不允许更新
                return false;
            }
            RegistryHelper.ReadKeyValue("valbebex\\Upgrader", "Power", ref result_Power);
            int iPower = -1;

            // Power 0 asks the user, 1 returns true without asking, and any other or unparsable
            // value returns false.
            if (int.TryParse(result_Power, out iPower))
            {
                //如果没有准备升级，则弹出友情对话框提示用户升级
                if (iPower == 0)
                {
                    DialogResult dlgResult = MessageBox.Show("系统发现联机软件的最新版本，是否升级？升级时可能需要退出联机软件。", "发现最新版本", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    //如果选择了“是”则升级，否则不升级
                    if (dlgResult == DialogResult.Yes)
                    {

                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else if (iPower == 1)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
