/*
 * Base exception for simulation load and save errors; the version and invalid-data exceptions
 * derive from it, so catching it handles both.
 */
using System;
using System.Runtime.Serialization;

namespace SimpleSignals.Serialization
{
    [Serializable]
    public class SimLoadSaveException : Exception
    {
        public SimLoadSaveException() : base() { }
        public SimLoadSaveException(string message) : base(message) { }
        public SimLoadSaveException(string message, Exception inner) : base(message, inner) { }

        protected SimLoadSaveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
