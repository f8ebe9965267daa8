/*
 * Declares OnKeyDown, a handler signature taking the sender and a KeyEventArgs.
 */
namespace System.Windows.Forms{
	public delegate void OnKeyDown(object sender,KeyEventArgs e);
}
