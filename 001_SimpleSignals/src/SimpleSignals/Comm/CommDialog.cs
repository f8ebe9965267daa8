/*
 * Declares the delegate types for the communication conversation layer. Button requests carry a
 * button ID, the next state number and the CommConversation, and further callbacks cover incoming
 * and outgoing messages and the completion, interruption and termination of a conversation.
 */
using SimpleSignals.Comm;
using System;
using System.Windows.Forms;

namespace SimpleSignals.Comm
{
    public delegate void ButtonRequested(object sender, String buttonID, int nextState, CommConversation conversation);

    /// <summary>
    /// Takes the same parameters as ButtonRequested plus a trailing object tag, so the caller can
    /// pass its own data along with the request.
    /// </summary>
    public delegate void ButtonRequestedWithTag(object sender, String buttonID, int nextState, CommConversation conversation, object tag);

    public delegate void CommunicationComplete(CommConversation conversation);

    public delegate void CommunicationIncomingMessage(CommConversation conversation, String channel, String sender, String text);

    public delegate void CommunicationInterrupted(CommConversation conversation);

    public delegate void CommunicationOutgoingMessage(CommConversation conversation, String channel, String sender, String text);

    public delegate void ConversationBitFloated(String channel, String sender, String text);

    public delegate void TerminateConversation(CommConversation conversation);

    public delegate void UpdateState();
}
