namespace System.Windows.Forms
{
	/// <summary>
	/// The panel's drawing surface: a double-buffered picture box, so redrawing the panel image does not flicker.
	/// </summary>
	public class CanvasBox : PictureBox
	{
		public CanvasBox()
		{
			this.DoubleBuffered = true;
		}
	}
}
