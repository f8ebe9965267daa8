// Stand-in for the Windows DirectSound library (Microsoft.DirectX.DirectSound), which can't be had here:
// only the members SoundManager calls. It opens no sound device and plays nothing; a buffer reads its
// WAV file's format and reports itself as stopped.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal, Priority, WritePrimary }

    public enum BufferPlayFlags { Default, Looping }

    public class Device
    {
        public Device() { }
        /// <summary>
        /// The driverGuid is ignored here, whereas DirectSound opens the device with that GUID.
        /// </summary>
        public Device(Guid driverGuid) { }
        public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }
    }

    public class BufferDescription
    {
        public bool ControlPan, ControlVolume, ControlFrequency, ControlEffects, GlobalFocus;
    }

    public struct WaveFormat
    {
        public int SamplesPerSecond;
        public short BitsPerSample;
    }

    public struct BufferStatus
    {
        public bool Playing;
    }

    public class SecondaryBuffer : IDisposable
    {
        /// <summary>
        /// These are plain fields that keep any value, whereas DirectSound's Volume and Pan reject
        /// values outside their ranges.
        /// </summary>
        public int Volume, Pan;
        public WaveFormat Format;
        public BufferStatus Status;
        public bool Disposed { get; private set; }

        public SecondaryBuffer(string fileName, BufferDescription description, Device device)
        {
            if (device == null || description == null)
                throw new ArgumentNullException(device == null ? "device" : "description");
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                byte[] header = reader.ReadBytes(36);
                if (header.Length < 36 || System.Text.Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
                    throw new InvalidDataException(fileName + " is not a WAV file.");
                // Reads fixed offsets that are right only when the fmt chunk comes first, whereas
                // DirectSound parses the RIFF chunks.
                Format.SamplesPerSecond = BitConverter.ToInt32(header, 24);
                Format.BitsPerSample = BitConverter.ToInt16(header, 34);
            }
        }

        public void Play(int priority, BufferPlayFlags flags) { }
        public void Stop() { }
        public void Dispose() { Disposed = true; }
    }

    public class DeviceInformation
    {
        public string Description;
        public Guid DriverGuid;
    }

    /// <summary>The one default device; Current is null before the first MoveNext, as SoundManager expects.</summary>
    public class DevicesCollection
    {
        readonly List<DeviceInformation> devices = new List<DeviceInformation> { new DeviceInformation { Description = "Default sound device", DriverGuid = Guid.Empty } };
        int position = -1;
        public void Reset() { position = -1; }
        public bool MoveNext() { return ++position < devices.Count; }
        public object Current { get { return position >= 0 && position < devices.Count ? devices[position] : null; } }
    }
}
