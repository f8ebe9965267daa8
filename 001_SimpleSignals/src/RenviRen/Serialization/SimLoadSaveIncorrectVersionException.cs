/*
 * Reports loaded data from a different product or major version; public fields hold what was found
 * against what was required, so a caller can show both.
 */
using System;
using System.Runtime.Serialization;

namespace SimpleSignals.Serialization
{
    [Serializable]
    public class SimLoadSaveIncorrectVersionException : SimLoadSaveException
    {
        public int MajorVersionFound;
        public int MajorVersionRequired;

        public string ProductRequired;
        public string ProductFound;

        public SimLoadSaveIncorrectVersionException() : base() { }

        /// <summary>
        /// Takes the required product before the found one, the reverse of the version pair's
        /// order; the other constructors leave all four fields at 0 or null.
        /// </summary>
        public SimLoadSaveIncorrectVersionException(string message, int MajorVersionFound, int MajorVersionRequired, string ProductRequired, string ProductFound)
            : base(message) 
        {
            this.MajorVersionFound = MajorVersionFound;
            this.MajorVersionRequired = MajorVersionRequired;
            this.ProductFound = ProductFound;
            this.ProductRequired = ProductRequired;
        }

        public SimLoadSaveIncorrectVersionException(string message, Exception inner) : base(message, inner) { }

        protected SimLoadSaveIncorrectVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
