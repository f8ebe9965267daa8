/*
 * Two identical structs, each pairing a DirectSound secondary buffer with a name.
 */
using Microsoft.DirectX.DirectSound;

namespace Common.Wrappers
{
    public struct CurrentPlaying
    {
        public SecondaryBuffer buffer;
        public string name;
    }

    public struct UserDispose
    {
        public SecondaryBuffer buffer;
        public string name;
    }
}
