using System.Windows.Forms;

namespace Common.Widgets
{
    /// <summary>
    /// A TrackBar that accepts a transparent BackColor, so it can sit on coloured or image panels.
    /// </summary>
    public class SuperTrackBar : TrackBar
    {
        public SuperTrackBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
