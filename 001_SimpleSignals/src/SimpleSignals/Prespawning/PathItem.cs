
/*
 * Pairs a track with its path and a platform-stop flag. Unload drops both references, so call
 * ToString only before Unload, because it reads track.Description.
 */
namespace SimpleSignals.Prespawning
{
    public class PathItem
    {
        public Path path;
        public Track track;
        public bool platformStop;

        public PathItem(Path path, Track track, bool platformStop)
        {
            this.path = path;
            this.track = track;
            this.platformStop = platformStop;
        }

        public void Unload()
        {
            this.path = null;
            this.track = null;
        }

        public override string ToString()
        {
            return this.track.Description;
        }
    }
}
