/*
 * Declares the delegate types for signal, track, section and button callbacks in the root
 * namespace, plus the PreferredPlatformStop enum. Most of them use the standard (object sender,
 * EventArgs e) shape, so a handler gets nothing beyond the sender. The exceptions pass a Signal, a
 * Track, or a Sim together with a Signal and a Track.
 */
using SimpleSignals.Interlocking;
using SimpleSignals.Simulation;
using System;

namespace SimpleSignals
{
    public delegate void OnDeserializeSignal(object sender, EventArgs e);
    public delegate void OnFirstTrackOccupy(Signal signal);
    public delegate void OnMasterButtonChange(object sender, EventArgs e);
    public delegate void OnMasterSound(object sender, EventArgs e);
    /// <summary>
    /// Unlike OnFirstTrackOccupy, this one also passes the simulation and the occupied Track, so
    /// handlers do not have to look them up.
    /// </summary>
    public delegate void OnNonFirstTrackOccupy(Sim simulation, Signal signal, Track track);
    public delegate void OnNormal(object sender, EventArgs e);
    public delegate void OnNormalDown(object sender, EventArgs e);
    public delegate void OnNormalUp(object sender, EventArgs e);
    public delegate void OnPress(object sender, EventArgs e);
    public delegate void OnProceed(object sender, EventArgs e);
    public delegate void OnPull(object sender, EventArgs e);
    public delegate void OnSectionDeoccupy(object sender, EventArgs e);
    public delegate void OnSectionDirectionChange(object sender, EventArgs e);
    public delegate void OnSectionDirectionLeftChange(object sender, EventArgs e);
    public delegate void OnSectionDirectionRightChange(object sender, EventArgs e);
    public delegate void OnSectionOccupy(object sender, EventArgs e);
    public delegate void OnStop(object sender, EventArgs e);
    public delegate void OnTrackDeRoute(object sender, EventArgs e);
    public delegate void OnTrackDeoccupy(object sender, EventArgs e);
    /// <summary>
    /// Passes the Track itself rather than a sender object, so handlers need no cast.
    /// </summary>
    public delegate void OnTrackDirChange(Track track);
    public delegate void OnTrackOccupationChange(Track track);
    public delegate void OnTrackOccupy(object sender, EventArgs e);
    public delegate void OnTrackRoute(object sender, EventArgs e);
    public delegate void OnTurnDown(object sender, EventArgs e);
    public delegate void OnTurnDownProceed(object sender, EventArgs e);
    public delegate void OnTurnNormal(object sender, EventArgs e);
    public delegate void OnTurnUp(object sender, EventArgs e);
    public delegate void OnTurnUpProceed(object sender, EventArgs e);
    public delegate void OnWarningChange(object sender, EventArgs e);

    /// <summary>
    /// The members have implicit values 0, 1 and 2 in the order Right, Middle, Left, so reordering
    /// them changes those numbers.
    /// </summary>
    public enum PreferredPlatformStop
    {
        Right,
        Middle,
        Left
    }
}
