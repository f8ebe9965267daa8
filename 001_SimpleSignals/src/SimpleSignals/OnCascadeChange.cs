/*
 * Callback signature that carries a track and its cascade event arguments.
 */
using SimpleSignals;

namespace SimpleSignals
{
    public delegate void OnCascadeChange(Track track, CascadeEventArgs args);
}
