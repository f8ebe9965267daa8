using System.Windows.Forms;

namespace Common.Widgets
{
    /// <summary>
    /// A TextBox that shows a hint, describing what to type, as its tooltip. Text stays what the user typed.
    /// </summary>
    public class SuperTextBox : TextBox
    {
        private readonly ToolTip hintTip = new ToolTip();

        public SuperTextBox(string hint)
        {
            Hint = hint;
        }

        public string Hint
        {
            get { return hintTip.GetToolTip(this); }
            set { hintTip.SetToolTip(this, value); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hintTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
