/*
 * Reports malformed loaded data; it adds nothing to SimLoadSaveException but lets callers catch
 * this case apart from a version mismatch.
 */
using System;
using System.Runtime.Serialization;

namespace SimpleSignals.Serialization
{
    [Serializable]
    public class SimLoadSaveInvalidDataException : SimLoadSaveException
    {
        public SimLoadSaveInvalidDataException() : base() { }
        public SimLoadSaveInvalidDataException(string message) : base(message) { }
        public SimLoadSaveInvalidDataException(string message, Exception inner) : base(message, inner) { }
        protected SimLoadSaveInvalidDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
