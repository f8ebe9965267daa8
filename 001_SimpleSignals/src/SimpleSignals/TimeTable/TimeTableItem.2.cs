/*
 * Declares the timetable callback types; this OnPushToNoteForm is a different type from the one of
 * the same name in Vehicles.
 */
using System;

namespace SimpleSignals.TimeTable
{
    public delegate void OnPushToNoteForm(TimeTableItem item, TimeTableItem followingOnItem);

    public delegate void OnPushToNoteFormPrespawned(String text);

    public delegate void OnSpawn(Vehicles.Consist spawned, DateTime time);
}
