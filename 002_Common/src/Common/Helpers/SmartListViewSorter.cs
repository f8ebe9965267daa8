using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace Common.Helpers
{
    /// <summary>
    /// Sorts ListView items on the text of column SortColumn: as numbers when both texts are numbers,
    /// as times when both are times, else as case-insensitive text. Order None leaves the items as they are.
    /// </summary>
    public class SmartListViewSorter : IComparer
    {
        private int sortColumn = 0;
        private SortOrder order = SortOrder.Ascending;

        public int SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        public SortOrder Order
        {
            get { return order; }
            set { order = value; }
        }

        public int Compare(object x, object y)
        {
            if (order == SortOrder.None)
            {
                return 0;
            }
            int result = CompareText(ColumnText(x as ListViewItem), ColumnText(y as ListViewItem));
            return order == SortOrder.Descending ? -result : result;
        }

        private string ColumnText(ListViewItem item)
        {
            if (item == null || sortColumn >= item.SubItems.Count)
            {
                return string.Empty;
            }
            return item.SubItems[sortColumn].Text;
        }

        public static int CompareText(string a, string b)
        {
            double da, db;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.CurrentCulture, out da)
                && double.TryParse(b, NumberStyles.Float, CultureInfo.CurrentCulture, out db))
            {
                return da.CompareTo(db);
            }
            DateTime ta, tb;
            if (DateTime.TryParse(a, out ta) && DateTime.TryParse(b, out tb))
            {
                return ta.CompareTo(tb);
            }
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
