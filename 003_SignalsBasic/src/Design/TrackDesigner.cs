/*
 * Shows an empty designer window with no behavior of its own, and disposes the form once it has
 * closed.
 */
using System.Windows.Forms;
using Signals_Basic;

namespace Signals_Basic.Design
{
    public partial class TrackDesigner : Form
    {
        public TrackDesigner()
        {
            InitializeComponent();
        }

        private void TrackDesigner_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
        }

    }
}
