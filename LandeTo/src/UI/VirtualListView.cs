using System.Collections.Generic;
using System.Windows.Forms;

namespace LandeTo.UI
{
    /// <summary>
    /// 虚拟模式的 ListView：行保存在自己的缓存中
    /// </summary>
    public class VirtualListView : ListView
    {
        private List<ListViewItem> cacheItems = new List<ListViewItem>();

        public List<ListViewItem> CurrentCacheItems
        {
            get { return cacheItems; }
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            e.Item = cacheItems[e.ItemIndex];
            base.OnRetrieveVirtualItem(e);
        }

        private void UpdateSize()
        {
            VirtualListSize = cacheItems.Count;
            Invalidate();
        }

        public void AppendListViewItem(List<ListViewItem> items)
        {
            cacheItems.AddRange(items);
            UpdateSize();
        }

        public void RemoveListViewItem(List<ListViewItem> items)
        {
            cacheItems.RemoveAll(items.Contains);
            UpdateSize();
        }

        public void ClearAllItem()
        {
            cacheItems.Clear();
            UpdateSize();
        }

        // 按列名取缓存中某行的值
        public string GetListItemValue(int index, string columnName)
        {
            return cacheItems[index].SubItems[Columns.IndexOfKey(columnName)].Text;
        }

        public void SetListItemValue(int index, string columnName, string value)
        {
            cacheItems[index].SubItems[Columns.IndexOfKey(columnName)].Text = value;
            Invalidate();
        }
    }
}
