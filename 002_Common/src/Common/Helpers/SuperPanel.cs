/*
 * Windows Forms panel that turns on double buffering when constructed.
 */
using System.Windows.Forms;

namespace Common.Helpers
{
    public class SuperPanel : Panel
    {
        public SuperPanel()
        {
            DoubleBuffered = true;
            UpdateStyles();
        }
    }
}
