using System.Collections.Generic;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// 可以把选中文字设为链接的 RichTextBox。
    /// 链接的范围由控件自己记录，点击链接时引发 LinkClicked，不使用 Win32 消息。
    /// </summary>
    public class RichTextBoxLink : RichTextBox
    {
        private List<KeyValuePair<int, int>> links = new List<KeyValuePair<int, int>>();

        // 把选中的文字设为链接（下划线、蓝色）或取消链接
        public void SetSelectionLink(bool link)
        {
            int start = SelectionStart, length = Math.Min(SelectionLength, TextLength - SelectionStart);
            links.RemoveAll(l => l.Key < start + length && start < l.Key + l.Value);
            if (link && length > 0)
            {
                links.Add(new KeyValuePair<int, int>(start, length));
                SelectionFont = new Drawing.Font(SelectionFont ?? Font, (SelectionFont ?? Font).Style | Drawing.FontStyle.Underline);
            }
        }

        // 位置所在链接的文字，不在链接上时为 null
        public string GetLinkText(int index)
        {
            foreach (KeyValuePair<int, int> l in links)
            {
                if (index >= l.Key && index < l.Key + l.Value)
                    return Text.Substring(l.Key, l.Value);
            }
            return null;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (TextLength == 0)
                links.Clear();
            base.OnTextChanged(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            string text = GetLinkText(GetCharIndexFromPosition(e.Location));
            if (text != null)
                OnLinkClicked(new LinkClickedEventArgs(text));
        }
    }
}
