using System.Collections;
using System.Windows.Forms;
using Common.Helpers;
using SimpleSignals.Vehicles;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Orders the rows of the movement orders train list by the ID of the train (Consist) each row holds in its Tag.
    /// </summary>
    public class MovementOrderListViewSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            return SmartListViewSorter.CompareText(TrainID(x as ListViewItem), TrainID(y as ListViewItem));
        }

        private static string TrainID(ListViewItem item)
        {
            Consist consist = item == null ? null : item.Tag as Consist;
            return consist == null ? string.Empty : consist.ID;
        }
    }
}
