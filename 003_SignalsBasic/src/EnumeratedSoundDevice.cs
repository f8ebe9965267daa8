using System;

namespace Signals
{
    /// <summary>
    /// A sound output device as SoundManager.EnumerateDevices reports it: its display name and its id.
    /// </summary>
    public struct EnumeratedSoundDevice
    {
        public string name;
        public Guid id;
    }
}
