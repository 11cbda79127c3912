using System.Windows.Forms;

namespace LandeTo.UI
{
    /// <summary>
    /// 客户端窗口的基类
    /// </summary>
    public class BaseForm : Form
    {
    }
}
