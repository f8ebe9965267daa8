/*
 * A Windows Forms control that lists the items of an RSS feed's first channel. Setting URL starts
 * a BackgroundWorker whose TryConnect reads the feed into the shared feed and channel fields. On
 * failure it retries by starting fresh workers and counts the attempts in retries, and each
 * worker's completion calls LoadRss to bind the channel's items to the list box. While loading, a
 * timer cycles the waiting images in iconbox; the icon is hidden on success, or after too many
 * failures shows an error image with the exception message as a balloon tooltip. Double-clicking
 * an item or calling TriggerSelected opens its link, and selection changes raise OnSelectRssItem.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Rss;
using System.Drawing.Imaging;
using System.Threading;

namespace RssFeedList
{
    public partial class RssFeedList : UserControl
    {
        /// <summary>
        /// TryConnect retries while retries is at most 16, so a feed that keeps failing is read 18
        /// times (17 retries) before the error icon appears.
        /// </summary>
        private const int maxRetries = 16;
        private Rss.RssFeed feed;
        private Rss.RssChannel channel;
        private System.ComponentModel.BackgroundWorker b;
        private Point mouseLoc;
        private string url;
        private bool hover;
        public event OnRssItemSelect OnSelectRssItem;
        private int waitIndex;
        /// <summary>
        /// Shared by every worker started for the current load, and reset to 0 after a successful
        /// read.
        /// </summary>
        private int retries;

        public RssFeedList()
        {
            // Shows the first waiting frame at once, because the timer's first tick comes only
            // after its 200 ms interval.
            InitializeComponent();
            iconbox.Image = waiting.Images[waitIndex];
            iconbox.Width = 64;
            iconbox.Height = 64;
            animationTimer.Enabled = true;
            ListBox.DoubleClick += new EventHandler(ListBox_DoubleClick);
            ListBox.SelectedValueChanged += new EventHandler(ListBox_SelectedValueChanged);
            ListBox.BorderStyle = BorderStyle.None;
            ListBox.BackColor = Color.Cornsilk;
        }

        #region Inter-Thread Communication Functions
        // Functions for safe access to the controls from other threads
        // See MSDN for multithreading access to controls

        delegate void IconBoxCallback(bool isVisible);

        private void SetIconBox(bool isVisible)
        {
            // On a worker thread, Invoke runs this same method synchronously on the UI thread,
            // where InvokeRequired is false and the control is set directly.
            if (iconbox.InvokeRequired)
            {
                IconBoxCallback d = new IconBoxCallback(SetIconBox);
                this.Invoke(d, new object[] { isVisible });
            }
            else
            {
                iconbox.Visible = isVisible;
            }
        }

        delegate void IconBoxImageCallback(Image im);

        private void SetIconBoxImage(Image im)
        {
            if (iconbox.InvokeRequired)
            {
                IconBoxImageCallback d = new IconBoxImageCallback(SetIconBoxImage);
                this.Invoke(d, new object[] { im });
            }
            else
            {
                iconbox.Image = im;
            }
        }

        delegate void IconBoxMessageCallback(string message);

        private void SetIconBoxMessage(string message)
        {
            if (iconbox.InvokeRequired)
            {
                IconBoxMessageCallback d = new IconBoxMessageCallback(SetIconBoxMessage);
                this.Invoke(d, new object[] { message });
            }
            else
            {
                errorMessage.SetToolTip(iconbox, message);
            }
        }
        #endregion

        protected virtual void OnSelect(EventArgs e)
        {
            if (OnSelectRssItem != null) OnSelectRssItem(this, e);
        }

        public string selectedDescription{
            get
            {
                // Returns an empty string rather than null when nothing is selected.
                string returnVal = "";
                if (ListBox.SelectedItem != null)
                    returnVal = (ListBox.SelectedItem as RssItem).Description;
                return returnVal;
            }
        }

        public DateTime selectedDate
        {
            get
            {
                DateTime returnVal = DateTime.MinValue;
                if (ListBox.SelectedItem != null)
                    returnVal = (ListBox.SelectedItem as RssItem).PubDate;
                return returnVal;
            }
        }

        void ListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            OnSelect(new EventArgs());
        }

        void ListBox_DoubleClick(object sender, EventArgs e)
        {
            // The bounds check skips the case where nothing is selected and SelectedIndex is -1.
            if (ListBox.SelectedIndex >= 0 && ListBox.SelectedIndex < ListBox.Items.Count)
            {
                RssItem ri = (RssItem)ListBox.SelectedItem;
                this.Link(ri.Link.ToString());
            }
        }

        public void TriggerSelected()
        {
            if (ListBox.SelectedIndex >= 0 && ListBox.SelectedIndex < ListBox.Items.Count)
            {
                RssItem ri = (RssItem)ListBox.SelectedItem;
                this.Link(ri.Link.ToString());
            }
        }

        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                // Only a changed value starts a load; assigning the current URL again does
                // nothing.
                if (url != value)
                {
                    url = value;
                    this.BeginLoad();
                }
            }
        }

        private void ConnectRss()
        {
            feed = Rss.RssFeed.Read(url);
            // Only the first channel is kept; any exception from reading or indexing propagates to
            // TryConnect, which handles retrying.
            channel = feed.Channels[0];
        }

        private void LoadRss()
        {
            // channel stays null until a read succeeds, so a completion after a failed first
            // attempt leaves the list empty.
            if (channel != null)
                ListBox.DataSource = channel.Items;
        }

        private void Link(string link)
        {
            Uri uri;
            // Only absolute http and https links are opened; anything else returns without
            // starting a process.
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return;
            System.Diagnostics.Process p1 = new System.Diagnostics.Process();
            p1.StartInfo.FileName = link;
            // With shell execution, the URL is opened by the system's default handler for its
            // scheme.
            p1.StartInfo.UseShellExecute = true;
            p1.StartInfo.RedirectStandardOutput = false;
            p1.StartInfo.Arguments = "";
            p1.Start();
        }

        private void BeginLoad()
        {
            b = new System.ComponentModel.BackgroundWorker();
            b.DoWork += new System.ComponentModel.DoWorkEventHandler(TryConnect);
            b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Connected);
            // A new worker is created for every load, including each retry.
            b.RunWorkerAsync();

        }

        void TryConnect(object sender, DoWorkEventArgs e)
        {
            try
            {
                ConnectRss();
                SetIconBox(false);
                retries = 0;
            }
            catch (Exception f)
            {
                // Past the limit, the error image replaces the animation and the exception text
                // becomes the tooltip; otherwise a new worker is started from this worker's
                // thread.
                if (retries > maxRetries)
                {
                    SetIconBoxImage(Common.RssFeedList.Resources.error);
                    SetIconBoxMessage(f.Message);
                }
                else
                {
                    retries++;
                    BeginLoad();
                }
            }
            finally
            {
                // Runs whether the attempt succeeded or failed.
                animationTimer.Enabled = false;
            }
        }

        void Connected(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted runs on the synchronization context captured by RunWorkerAsync,
            // which is the UI thread for a load started from the URL setter.
            LoadRss();
        }

        private void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Stores the pointer position so that MouseHover, which carries no coordinates, can
            // find the item under it.
            mouseLoc = e.Location;
            if (ListBox.IndexFromPoint(mouseLoc) == ListBox.SelectedIndex && hover)
            {
                if (ListBox.SelectedItem != null)
                {
                    RssItem s = (RssItem)ListBox.SelectedItem;
                }
            }
        }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void ListBox_MouseHover(object sender, EventArgs e)
        {
            if (ListBox.IndexFromPoint(mouseLoc) == ListBox.SelectedIndex && hover)
            {
                
            }
            
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            
        }

        private void animationTimer_Tick(object sender, EventArgs e)
        {
            iconbox.Image = waiting.Images[waitIndex];
            waitIndex++;
            // With the eight waiting frames, waitIndex runs from 0 to 7 and wraps back to 0 after
            // 7.
            if (waitIndex > waiting.Images.Count - 1)
                waitIndex = 0;
            iconbox.Invalidate();
        }

        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {

        }

        private void ListBox_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the icon centred: at the default 406 by 365 size, a 64-pixel icon sits at left
            // 171 and top 150.
            iconbox.Left = (this.Width - iconbox.Width) / 2;
            iconbox.Top = (this.Height - iconbox.Height) / 2;
        }
    }
}
