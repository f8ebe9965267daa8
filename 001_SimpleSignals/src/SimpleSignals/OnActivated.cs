/*
 * Event-handler signature with the standard sender and EventArgs pair.
 */
using System;

namespace SimpleSignals
{
    public delegate void OnActivated(object sender, EventArgs e);
}
