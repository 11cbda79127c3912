// 托盘图标资源（空白占位图标）
using System.Drawing;
using System.Resources;

namespace LandeTo.Resources
{
    internal class Resource1
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("LandeTo.Resources.Resource1", typeof(Resource1).Assembly);
                return resourceManager;
            }
        }

        internal static Icon SysTray_Unreg
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_Unreg"); }
        }

        internal static Icon SysTray_Nor
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_Nor"); }
        }

        internal static Icon SysTray_Error
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_Error"); }
        }

        internal static Icon SysTray_Msg
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_Msg"); }
        }

        internal static Icon SysTray_MsgSplash
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_MsgSplash"); }
        }

        internal static Icon SysTray_Unknown
        {
            get { return (Icon)ResourceManager.GetObject("SysTray_Unknown"); }
        }
    }
}
