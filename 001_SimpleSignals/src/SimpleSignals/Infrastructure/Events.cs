/*
 * Declares the callback types for catenary group power and earthing changes, and for a SpawnStack
 * reserving or releasing a Track.
 */
using SimpleSignals.Vehicles;

using Common.Helpers;

namespace SimpleSignals.Infrastructure
{
    public delegate void OnCatenaryEarthingChange(CatenaryGroup group);

    public delegate void OnCatenaryPowerChange(CatenaryGroup group);

    public delegate void StackTrackReleased(SpawnStack stack, Track track);

    public delegate void StackTrackReserved(SpawnStack stack, Track track);
}
