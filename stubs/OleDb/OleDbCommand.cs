// Stand-in for the Jet OLE DB engine: runs the command text on the connection's SQLite database.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        private readonly OleDbConnection connection;

        internal OleDbCommand(OleDbConnection connection)
        {
            this.connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbDataReader ExecuteReader()
        {
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open connection.");
            SqliteCommand command = connection.Sqlite.CreateCommand();
            command.CommandText = CommandText;
            try
            {
                return new OleDbDataReader(command.ExecuteReader(), command);
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw new OleDbException(e.Message);
            }
        }

        /// <summary>
        /// Releases nothing, unlike the real command; each SQLite command is disposed by its reader
        /// or when ExecuteReader fails.
        /// </summary>
        public void Dispose() { }
    }
}
