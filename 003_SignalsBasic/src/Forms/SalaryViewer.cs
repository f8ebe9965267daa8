/*
 * Shows a topmost tool window listing a simulation's salary entries as time, localized reason and
 * amount, newest first. The constructor restores saved position and size, subscribes to the salary
 * change event and loads existing entries. Each change adds the latest entry and trims the list to
 * 25 rows. Rows are owner-drawn, and the row and header heights seen while drawing feed
 * SuperListView.ComputeHeight. Disconnect unsubscribes and drops the Sim reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Common.Helpers;

using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.UI;

using Color = System.Drawing.Color;
using Control = System.Windows.Forms.Control;
using ListView = System.Windows.Forms.ListView;

namespace Signals_Basic.Forms
{
    public partial class SalaryViewer : Form
    {
        Sim Simulation;

        public SalaryViewer(Sim Simulation,Form parent)
        {
            InitializeComponent();
            this.Simulation = Simulation;

            if (Properties.Settings.Default.RememberWorkspace)
            {
                if (Properties.Settings.Default.SalaryViewerLocation.Valid())
                    Location = Properties.Settings.Default.SalaryViewerLocation;

                if (Properties.Settings.Default.SalaryViewerSize.Valid())
                    Size = Properties.Settings.Default.SalaryViewerSize;
            }

            Simulation.salary.salaryChange += new SalaryChange(salary_salaryChange);
            // The reason column takes whatever width the time and amount columns leave; e.g. a
            // 300-pixel list with 80 and 60 pixel columns gives it 160.
            listview.Columns[1].Width = listview.Width - listview.Columns[0].Width - listview.Columns[2].Width;
            // Items are read oldest to newest, so inserting each at index 0 leaves the newest on
            // top.
            for (int i = 0; i < Simulation.salary.Count; i++)
                AddItem(Simulation.salary[i]);
        }

        public void Disconnect()
        {
            // Removing the handler stops further salary changes from reaching this form once the
            // simulation is released.
            Simulation.salary.salaryChange -= new SalaryChange(salary_salaryChange);
            Simulation = null;
        }

        private void AddItem(SalaryItem salaryItem)
        {
            ListViewItem lvitem = new ListViewItem(salaryItem.Time.FormatTime());
            lvitem.SubItems.Add(Simulation.Loc.Get((uint)salaryItem.Reason));
            lvitem.SubItems.Add(salaryItem.Amount.ToString());
            listview.Items.Insert(0, lvitem);

            // rowHeight and headerHeight stay 0 until the first draw events record them.
            SuperListView.ComputeHeight(listview, rowHeight, headerHeight);
        }

        private void salary_salaryChange(int newValue)
        {
            AddItem(Simulation.salary.Last);
            // The rows at the bottom are the oldest, so trimming from the end keeps the 25 newest.
            CullOldSalaryItems();
        }

        private void CullOldSalaryItems()
        {
            while (listview.Items.Count > 25)
                listview.Items.RemoveAt(listview.Items.Count - 1);

            SuperListView.ComputeHeight(listview, rowHeight, headerHeight);
        }

        void SalaryViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Properties.Settings.Default.RememberWorkspace)
            {
                Properties.Settings.Default.SalaryViewerSize = Size;
                Properties.Settings.Default.SalaryViewerLocation = Location;
            }

            // Only a user close is turned into a hide, so the form can be shown again; other close
            // reasons let it close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void SalaryViewer_Resize(object sender, EventArgs e)
        {
        }

        #region SuperListView
        int rowHeight;
        private void listview_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            rowHeight = e.Bounds.Height;
            SolidBrush brush;

            // The amount column's text is parsed back to a number: negative amounts get a red
            // background, and otherwise odd rows get a light grey stripe.
            if (Convert.ToInt32(e.Item.SubItems[2].Text) < 0)
            {
                brush = new SolidBrush(Color.FromArgb(255,147,147));
            }
            else if (e.ItemIndex % 2 != 0)
            {
                brush = new SolidBrush(Color.FromArgb(246, 246, 246));
            }
            else
            {
                brush = new SolidBrush(Color.FromArgb(255, 255, 255));
            }

            e.Graphics.FillRectangle(brush, e.Bounds);
            e.DrawText();

            brush.Dispose();
        }

        int headerHeight;
        private void listview_DrawColumnHeader(object sender,DrawListViewColumnHeaderEventArgs e)
        {
            // Default header drawing is kept; the handler only records the header height.
            headerHeight = e.Bounds.Height;
            e.DrawDefault = true;
        }
        #endregion

        private void SalaryViewer_ResizeEnd(object sender, EventArgs e)
        {
            listview.Columns[1].Width = listview.Width - listview.Columns[0].Width - listview.Columns[2].Width;
        }

        private void SalaryViewer_Shown(object sender, EventArgs e)
        {
            listview.Columns[1].Width = listview.Width - listview.Columns[0].Width - listview.Columns[2].Width;
            SuperListView.ComputeHeight(listview, rowHeight, headerHeight);
        }
    }
}
