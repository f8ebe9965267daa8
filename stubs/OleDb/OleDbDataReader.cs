// Stand-in for the Jet OLE DB engine: reads SQLite rows and types each value by its column's declared Jet type.
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : IDisposable
    {
        private SqliteDataReader reader;
        private SqliteCommand command;

        internal OleDbDataReader(SqliteDataReader reader, SqliteCommand command)
        {
            this.reader = reader;
            this.command = command;
        }

        public int FieldCount { get { return reader.FieldCount; } }

        public bool Read()
        {
            return reader.Read();
        }

        public string GetName(int i)
        {
            return reader.GetName(i);
        }

        /// <summary>
        /// Column names match exactly first, then ignoring case; an unknown name throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetOrdinal(string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
                if (reader.GetName(i) == name) return i;
            for (int i = 0; i < reader.FieldCount; i++)
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public bool IsDBNull(int i)
        {
            return reader.IsDBNull(i);
        }

        /// <summary>
        /// The value as the Jet column type declared in the schema gives it: INTEGER/LONG as Int32,
        /// SMALLINT/SHORT as Int16, BIT/YESNO/BOOLEAN as Boolean, DATETIME as DateTime, DOUBLE as
        /// Double, SINGLE as Single, anything else as stored; null as DBNull.
        /// </summary>
        public object GetValue(int i)
        {
            if (reader.IsDBNull(i)) return DBNull.Value;
            object raw = reader.GetValue(i);
            switch ((reader.GetDataTypeName(i) ?? "").ToUpperInvariant())
            {
                case "INTEGER": case "INT": case "LONG": case "COUNTER": case "AUTOINCREMENT":
                    return Convert.ToInt32(raw, CultureInfo.InvariantCulture);
                case "SMALLINT": case "SHORT":
                    return Convert.ToInt16(raw, CultureInfo.InvariantCulture);
                case "BIT": case "YESNO": case "BOOLEAN": case "LOGICAL":
                    return raw is string ? bool.Parse((string)raw) : Convert.ToBoolean(raw, CultureInfo.InvariantCulture);
                case "DATETIME": case "DATE": case "TIME":
                    return raw is string ? DateTime.Parse((string)raw, CultureInfo.InvariantCulture) : Convert.ToDateTime(raw, CultureInfo.InvariantCulture);
                case "DOUBLE": case "FLOAT": case "REAL":
                    return Convert.ToDouble(raw, CultureInfo.InvariantCulture);
                case "SINGLE":
                    return Convert.ToSingle(raw, CultureInfo.InvariantCulture);
                default:
                    return raw;
            }
        }

        // Like the Jet provider, the typed getters do no conversion: a column of another type
        // (or a null) throws InvalidCastException.
        public int GetInt32(int i) { return (int)GetValue(i); }
        public short GetInt16(int i) { return (short)GetValue(i); }
        public bool GetBoolean(int i) { return (bool)GetValue(i); }
        public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public double GetDouble(int i) { return (double)GetValue(i); }
        public string GetString(int i) { return (string)GetValue(i); }

        public void Close()
        {
            if (reader != null) reader.Dispose();
            if (command != null) command.Dispose();
            reader = null;
            command = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
