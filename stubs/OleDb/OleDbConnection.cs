// Stand-in for the Jet OLE DB engine: opens the file named by "Data Source=" with SQLite (a database file, or SQL text run into memory).
using System;
using System.Data;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        private readonly string connectionString;
        internal SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public ConnectionState State
        {
            get { return Sqlite == null ? ConnectionState.Closed : Sqlite.State; }
        }

        /// <summary>
        /// Opens the SQLite database named by Data Source. A file that is not an SQLite database is
        /// taken as SQL text and run into a new in-memory database.
        /// </summary>
        public void Open()
        {
            string path = null;
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    path = part.Substring(eq + 1).Trim();
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                throw new OleDbException("Could not find file '" + path + "'.");

            byte[] head = new byte[16];
            using (FileStream fs = File.OpenRead(path))
                fs.Read(head, 0, head.Length);
            bool isDatabase = Encoding.ASCII.GetString(head).StartsWith("SQLite format 3");

            Sqlite = new SqliteConnection("Data Source=" + (isDatabase ? path : ":memory:") + ";Version=3;");
            try
            {
                Sqlite.Open();
                if (!isDatabase)
                {
                    using (SqliteCommand script = Sqlite.CreateCommand())
                    {
                        script.CommandText = File.ReadAllText(path);
                        script.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException e)
            {
                Sqlite.Dispose();
                Sqlite = null;
                throw new OleDbException(e.Message);
            }
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }

        public void Close()
        {
            if (Sqlite != null)
                Sqlite.Dispose();
            Sqlite = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
