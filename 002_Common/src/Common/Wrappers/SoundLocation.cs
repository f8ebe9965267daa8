/*
 * Value pair of volume and pan, copied on assignment as a struct.
 */
namespace Common.Wrappers {
    public struct SoundLocation {
        public double volume;
        public double pan;

        public SoundLocation(double volume, double pan) {
            this.volume = volume;
            this.pan = pan;
        }
    }
}
