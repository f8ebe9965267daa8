using System.Windows.Forms;
using SimpleSignals.Comm;

namespace SimpleSignals.UI
{
	/// <summary>
	/// The buttons seen in the comm window, based off Button.
	/// </summary>
	public class CommButton : Button
	{
		/// <summary>
		/// Target state for the owning conversation; copied into Conversation.State by
		/// ProceedToNext.
		/// </summary>
		private int next;
        private CommConversation conversation;    //The conversation that this CommButton belongs to.
        private string unWrappedText;   //The text stored before wrapping occurs. This is stored because wrapping does not occur in this button class

        public CommConversation Conversation
        {
            get
            {
                return this.conversation;
            }
            set
            {
                this.conversation = value;
            }
        }

        public string UnWrappedText
        {
            get
            {
                return this.unWrappedText;
            }
            set
            {
                this.unWrappedText = value;
            }
        }

		/// <summary>
		/// The state number which will arise when this CommButton is pressed. Goes to the conversation.State value of the
		/// conversation which this button belongs to
		/// </summary>
		public int NextState
		{
			get
			{
				return this.next;
			}
			set
			{
				this.next = value;
			}
		}

        /// <summary>
        /// This method is called when the user clicks a CommButton. The conversation then proceeds to the next state
        /// </summary>
        public void ProceedToNext()
        {
            // Conversation must be set before the button is clicked, or this throws a
            // NullReferenceException.
            this.conversation.State = this.NextState;
        }
	}
}
