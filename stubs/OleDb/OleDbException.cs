// Stand-in for the Jet OLE DB engine: the error its connection and commands raise.
namespace System.Data.OleDb
{
    public sealed class OleDbException : Exception
    {
        public OleDbException(string message) : base(message) { }
    }
}
