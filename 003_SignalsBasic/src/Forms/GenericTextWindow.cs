/*
 * Empty window holding one read-only, non-wrapping multiline text box.
 */
using System.Windows.Forms;

namespace Signals_Basic.Forms {
	public partial class GenericTextWindow : Form {
		public GenericTextWindow() {
			InitializeComponent();
		}
	}
}
