/*
 * Runs SQL text over an OLE DB connection that is created on first use and reopened whenever it is
 * closed, returning a reader for each command. Dispose releases the connection, so the next call
 * to Command builds a new one from the stored connection string.
 */
using System;
using System.Data.OleDb;

namespace Common.Parsing
{
	public class DBXFer
	{
        private OleDbConnection     connection  = null;
        private OleDbCommand        command     = null;
        private String              connectionString;

        public DBXFer (string connectionString)
		{
            this.connectionString   = connectionString;
		}

        public OleDbDataReader Command (String commandStr) 
        {
            if (connection == null) {
                connection = new OleDbConnection (this.connectionString);
            }


            if (connection.State == System.Data.ConnectionState.Closed) {
                connection.Open ();
            }

            // Each call replaces the stored command, so the field holds only the latest one.
            command = connection.CreateCommand ();
            command.CommandText = commandStr;

            return command.ExecuteReader ();
        }

        public void Dispose ()
        {
            if(this.connection != null) {
                this.connection.Dispose ();
            }
            this.connection = null;
        }
	}
}
