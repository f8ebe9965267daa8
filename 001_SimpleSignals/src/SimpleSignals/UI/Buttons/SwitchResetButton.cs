namespace SimpleSignals.UI.Buttons
{
	/// <summary>
	/// A button to reset a switch
	/// </summary>
	public class SwitchResetButton
	{
		/// <summary>
		/// Has no state or behaviour.
		/// </summary>
		public SwitchResetButton()
		{

		}
	}
}
