/*
 * Declares the button callback types for cooperation buttons, signal dimmers, end buttons, send
 * buttons and switch keys, and the SwitchKeyState enum.
 */
using Common.Helpers;
using System;
using System.Windows.Forms;

using SimpleSignals.Simulation;

namespace SimpleSignals.UI.Buttons
{
    public delegate void CoopButtonChange(CoopButton button);

    public delegate void OnChange(object sender, EventArgs e);

    public delegate void OnDimmerChange(SignalDimmer sender);

    public delegate void OnEndButtonPress(object sender, EventArgs e);

    public delegate void OnEndButtonPressPrevent(object sender, EventArgs e);

    public delegate void OnEndButtonWarningChange(object sender, EventArgs e);

    /// <summary>
    /// Same as OnEndButtonWarningChange, but passes an EndButton.LabelChangeType instead of
    /// EventArgs, which tells handlers what kind of label change occurred.
    /// </summary>
    public delegate void OnEndButtonWarningChangeInfo(object sender, EndButton.LabelChangeType change);

    public delegate void SendButtonDown(object sender, EventArgs e);

    public delegate void SendButtonUp(object sender, EventArgs e);

    public delegate void SwitchKeyDangerApply(SwitchKey sender);

    public delegate void SwitchKeyDangerRemove(SwitchKey sender);

    public delegate void SwitchKeyNeutral(SwitchKey sender);

    public delegate void SwitchKeyNormal(SwitchKey sender);

    public delegate void SwitchKeyReverse(SwitchKey sender);

    /// <summary>
    /// The implicit values 0, 1 and 2 put Neutral between Normal and Reverse.
    /// </summary>
    public enum SwitchKeyState
    {
        Normal,
        Neutral,
        Reverse
    }
}
