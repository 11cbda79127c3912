/*
 * Builds an about dialog that shows the module version and a colour-coded status report for the
 * instrument, read from the CollectHelper singleton when the form is constructed. The constructor
 * fills the version box and then calls ShowRunOptions, which clears the rich text box and writes
 * each fact as its own line through AddNormalText, AddWarningText or AddErrorText. Those wrappers
 * all pass through AddLine into AddText, which appends the text and then restyles just that
 * appended span. The context menu copies the whole report to the clipboard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LandeTo.Business;
using LandeTo.Business.Collect;

namespace LandeTo.UI
{
    /// <summary>
    /// 关于窗口
    /// </summary>
    public partial class AboutForm : ModalForm
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutForm()
        {
            // InitializeComponent must run first, because the version box and rich text box are
            // created there and are null before it.
            InitializeComponent();

            tbVersion.Text = RMCommon.CommonFunc.GetModuleVersionToString();

            // The status is read once here; nothing in this form calls ShowRunOptions again, so
            // the report does not refresh while the dialog stays open.
            ShowRunOptions();
        }

        #region 窗体事件
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 复制内容到剪贴板
        /// </summary>
        private void tsmiCopyTo_Click(object sender, EventArgs e)
        {
            // Selecting everything first makes Copy take the full report rather than whatever part
            // the user had selected.
            rtbDeviceInfo.SelectAll();
            rtbDeviceInfo.Copy();
        }
        #endregion 窗体事件

        #region 自定义函数
        /// <summary>
        /// 添加文字显示
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="fontColor">文字颜色</param>
        /// <param name="bold">是否黑体显示</param>
        /// <param name="italic">是否倾斜显示</param>
        private void AddText(string text, Color fontColor, bool bold, bool italic)
		{
            // Starting from the box's own style means the bold and italic flags are added to it
            // instead of replacing it.
            FontStyle fontStyle = rtbDeviceInfo.Font.Style;
			if (bold)
			{
                fontStyle = fontStyle | FontStyle.Bold;
			}
			if (italic)
			{
				fontStyle = fontStyle | FontStyle.Italic;
			}
            Font font = new Font(rtbDeviceInfo.Font.Name, rtbDeviceInfo.Font.Size, fontStyle);
            rtbDeviceInfo.AppendText(text);
            // After AppendText the new text is the last text.Length characters; with 20 characters
            // present and "ab\n" appended, TextLength is 23, so the selection starts at 20 with
            // length 3.
            rtbDeviceInfo.SelectionStart = rtbDeviceInfo.TextLength - text.Length;
            rtbDeviceInfo.SelectionLength = text.Length;
            rtbDeviceInfo.SelectionColor = fontColor;
            rtbDeviceInfo.SelectionFont = font;
            // Collapsing the selection to the end before scrolling keeps the caret, and the newest
            // line, in view.
            rtbDeviceInfo.Select(rtbDeviceInfo.TextLength, 0);
            rtbDeviceInfo.ScrollToCaret();
		}

        /// <summary>
        /// 添加行显示
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="fontColor">文字颜色</param>
        /// <param name="bold">是否黑体显示</param>
        /// <param name="italic">是否倾斜显示</param>
		private void AddLine(string text, Color fontColor, bool bold, bool italic)
		{
            // Every entry ends in "\n", so each call produces exactly one line of the report.
            AddText(String.Format("{0}\n", text), fontColor, bold, italic);
		}

        /// <summary>
        /// 添加警告文字显示
        /// </summary>
        /// <param name="text">文字</param>
        private void AddWarningText(string text)
        {
            AddLine(text, Color.Blue, true, false);
        }

        /// <summary>
        /// 添加错误文字显示
        /// </summary>
        /// <param name="text">文字</param>
        private void AddErrorText(string text)
        {
            AddLine(text, Color.Red, true, false);
        }

        /// <summary>
        /// 添加普通文字显示
        /// </summary>
        /// <param name="text">文字</param>
        private void AddNormalText(string text)
        {
            // Normal text is bold as well; it differs from warnings and errors only by colour,
            // black against blue and red.
            AddLine(text, Color.Black, true, false);
        }

        /// <summary>
        /// 显示仪器运行数据
        /// </summary>
        private void ShowRunOptions()
        {
            // These hold the limits and the elapsed-time counters compared in the checks below.
            DeviceRunOptions drOptions = CollectHelper.Instance.CltManager.Reg.RunOptions;
            DeviceRunData drData = CollectHelper.Instance.CltManager.Reg.RunData;

            rtbDeviceInfo.Clear();

            // 显示仪器信息
            LandeTo.Business.ProductInfo pi = CollectHelper.Instance.ProductInfo;
            AddNormalText(String.Format("仪器类型: {0}", pi.nProductType));
            AddNormalText(String.Format("仪器型号: {0}", pi.nProductModel));
            AddNormalText(String.Format("仪器ID: {0}", pi.strDeviceID));
            
            // 显示仪器是否已登记
            if (!CollectHelper.Instance.Registered)
            {
                AddErrorText("仪器未登记");
            }
            else
            {
                AddNormalText("仪器已登记");
            }

            // 显示远程模块是否已启动
            if (!CollectHelper.Instance.Active)
            {
                AddErrorText("未启动远程模块");
            }
            else
            {
                AddNormalText("已启动远程模块");
            }

            // 显示是否已连接到远程服务器
            if (!CollectHelper.Instance.Connected)
            {
                AddErrorText("未连接远程服务器");
            }
            else
            {
                AddNormalText("已连接远程服务器");
            }

            // 脱机运行情况
            if (-1 != drOptions.nMaxOfflineDays)
            {
                // A limit of -1 means offline running is unlimited; any other value is printed
                // and, only while disconnected, checked against elapsed offline time.
                AddNormalText(string.Format("脱机运行限制天数: {0}", drOptions.nMaxOfflineDays));
                if (!CollectHelper.Instance.Connected)
                {
                    // Days become milliseconds through the long literal, 86,400,000 per day, so
                    // the product is computed as long; 7 days gives 604,800,000 ms.
                    if (drData.nCurOfflineMilliSeconds >= drOptions.nMaxOfflineDays * 86400000L)
                    {
                        // Once expired, the raw elapsed milliseconds are shown, not a day count.
                        AddErrorText(String.Format("脱机运行到期: {0}", drData.nCurOfflineMilliSeconds));
                    }
                    else
                    {
                        // Integer division drops partial days: 7 days minus 100,000,000 ms elapsed
                        // leaves 504,800,000 ms, shown as 5.
                        AddWarningText(String.Format("脱机运行剩余天数: {0}",
                            (drOptions.nMaxOfflineDays * 86400000L - drData.nCurOfflineMilliSeconds) / 24 / 60 / 60 / 1000));
                    }
                }
            }
            else
            {
                AddNormalText("脱机运行无限制");
            }

            // 显示仪器授权类型
            switch ((DeviceRunType)drOptions.nAuthorised)
            {
                // nAuthorised is cast to DeviceRunType; any value outside the three handled cases
                // reaches default and is reported as invalid with its raw number.
                case DeviceRunType.drtAuthorised:
                    AddNormalText("正式版");
                    break;

                case DeviceRunType.drtProbation:
                    AddWarningText("试用版");
                    // 显示试用期
                    if (-1 != drOptions.nMaxProbationDays)
                    {
                        // Same day-to-millisecond comparison as the offline limit, with -1 again
                        // meaning no limit.
                        if (drData.nCurProbationMilliSeconds >= drOptions.nMaxProbationDays * 86400000L)
                        {
                            AddErrorText(String.Format("试用到期: {0}", drData.nCurProbationMilliSeconds));
                        }
                        else
                        {
                            AddWarningText(String.Format("试用剩余天数: {0}", 
                                (drOptions.nMaxProbationDays * 86400000L - drData.nCurProbationMilliSeconds) / 24 / 60 / 60 / 1000));
                        }
                    }
                    else
                    {
                        AddNormalText("试用无限制");
                    }
                    break;

                case DeviceRunType.drtDisabled:
                    AddErrorText("禁止使用");
                    break;

                default:
                    AddErrorText(String.Format("数据非法: {0}", drOptions.nAuthorised));
                    break;
            }

            // 显示试剂封闭范围
            DeviceChemReagentMaskInfo crMask = CollectHelper.Instance.ChemReagentMask;
            // The reagent range counts as closed only when both positions are positive; zero or a
            // negative value in either reports it as open.
            if (crMask.nStartPos > 0 && crMask.nEndPos > 0)
            {
                AddWarningText(String.Format("试剂封闭: {0} - {1}", crMask.nStartPos, crMask.nEndPos));
            }
            else
            {
                AddNormalText("试剂开放");
            }
        }
        #endregion 自定义函数
    }
}
