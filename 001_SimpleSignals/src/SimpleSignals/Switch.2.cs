/*
 * Declares the switch callback types for occupation, route counting, locking and state changes,
 * and the SwitchIrregularity struct.
 */
using SimpleSignals.Simulation;
using System;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using SimpleSignals.Interlocking;

namespace SimpleSignals
{
    public delegate void SwitchDeoccupied(object sender, EventArgs e);

    public delegate void SwitchDeroute(object sender, EventArgs e);

    /// <summary>
    /// Holds the Switch, its correct State, and a start and end time; a default instance has a null
    /// sw.
    /// </summary>
    public struct SwitchIrregularity
    {
        public Switch sw;
        public Switch.State correctPosition;
        public DateTime startTime;
        public DateTime endTime;
    }

    public delegate void SwitchLinkedTrackOccChange(object sender);

    public delegate void SwitchLockChange(object sender, EventArgs e);

    public delegate void SwitchRouteDecr(object sender);

    public delegate void SwitchRouteIncr(object sender);

    /// <summary>
    /// This delegate and SwitchStateRealLifeChange both take SwitchStateChangeArgs, so one handler
    /// method can subscribe to either.
    /// </summary>
    public delegate void SwitchStateChange(object sender, SwitchStateChangeArgs e);

    public delegate void SwitchStateRealLifeChange(object sender, SwitchStateChangeArgs e);

    public delegate void SwitchUnlock(object sender, EventArgs e);

    /// <summary>
    /// Declared internal, so only code in the same assembly can use it.
    /// </summary>
    internal delegate void SwitchDelay(Switch.State state, bool Suppress);
}
