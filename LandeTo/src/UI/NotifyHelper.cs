/*
 * Renders server notices into a link-aware rich text box the way ChatHelper renders chats: a bold
 * title line with the notice time, then the notice text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LandeTo.Business.Collect;

namespace LandeTo.UI
{
    public class NotifyHelper
    {
        private ChatHelper helper = new ChatHelper();

        public RichTextBoxLink RichTextBoxLink
        {
            get { return helper.RichTextBoxLink; }
            set { helper.RichTextBoxLink = value; }
        }

        /// <summary>
        /// Rebuilds the whole box from the list, in list order. Does nothing until RichTextBoxLink
        /// is set.
        /// </summary>
        public void DisplayNotifys(List<NotifyData> list)
        {
            if (RichTextBoxLink == null)
                return;

            RichTextBoxLink.Clear();
            foreach (NotifyData notify in list)
            {
                helper.AddLine(string.Format("[{0}]", notify.SaveTime), Color.Blue, true, false, false);
                helper.AddLine(notify.strMsg, Color.Black, false, false, false);
            }
        }
    }
}
