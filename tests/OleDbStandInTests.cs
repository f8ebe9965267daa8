/*
 * Reads data through DBXFer, which is opened on a file path with an OLE DB connection string. One
 * test loads the timetable resource shipped in the program and checks the column types the loaders
 * read. The other writes a small SQL script and checks missing columns, nulls, mismatched types
 * and a missing table. Each test writes a temporary file, disposes the DBXFer in finally and only
 * then deletes the file.
 */
using System;
using System.IO;
using System.Resources;
using Common.Parsing;
using Xunit;

namespace Tests
{
    public class OleDbStandInTests
    {
        static string Write(byte[] bytes)
        {
            // GetTempFileName creates an empty file with a unique name, which the bytes then
            // overwrite.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        static DBXFer Open(string path)
        {
            return new DBXFer("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";");
        }

        [Fact]
        public void ShippedTimetableReadsWithTheTypesTheLoadersAsk()
        {
            // The built-in timetable, as Sim.LoadTimeTableFromResource writes it to disk.
            var rm = new ResourceManager("Signals_Basic.Zenlalix", typeof(Signals_Basic.Main).Assembly);
            string path = Write((byte[])rm.GetObject("zenlalix_timetable"));
            DBXFer transfer = Open(path);
            try
            {
                var reader = transfer.Command("SELECT * FROM TimeTable ORDER BY EntryPoint_time");
                Assert.True(reader.Read());
                Assert.Equal(1, reader.GetInt32(reader.GetOrdinal("ID")));
                // Speed must be read with GetInt16; the second test shows that a SMALLINT column
                // refuses GetInt32.
                Assert.Equal((short)80, reader.GetInt16(reader.GetOrdinal("Speed")));
                Assert.True(reader.GetBoolean(reader.GetOrdinal("Monday")));
                Assert.False(Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("IsFACTrain"))));
                // The first entry time is 06:10, the time at which train 1001 enters in the area
                // tests.
                Assert.Equal(new TimeSpan(6, 10, 0), reader.GetDateTime(reader.GetOrdinal("EntryPoint_time")).TimeOfDay);
                Assert.True(reader.IsDBNull(reader.GetOrdinal("PathTemplateID")));
                DateTime previous = reader.GetDateTime(reader.GetOrdinal("EntryPoint_time"));
                // No later row may be earlier than the row before it, which shows the ORDER BY was
                // applied.
                while (reader.Read())
                {
                    DateTime time = reader.GetDateTime(reader.GetOrdinal("EntryPoint_time"));
                    Assert.True(time >= previous);
                    previous = time;
                }
                reader.Close();

                reader = transfer.Command("SELECT * FROM TrainTypes");
                Assert.True(reader.Read());
                Assert.Equal(0.6, reader.GetDouble(reader.GetOrdinal("TrainTypeNormalDeceleration")));
                reader.Close();

                reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 1");
                // A query that matches nothing gives false on the first Read.
                Assert.False(reader.Read());
                reader.Close();
            }
            finally
            {
                transfer.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingColumnsNullsAndWrongTypesFailAsTheLoadersExpect()
        {
            // One row in five columns: 7, 3, bit 1, a date and time, and a NULL text.
            string path = Write(System.Text.Encoding.UTF8.GetBytes(
                "CREATE TABLE T (N INTEGER, S SMALLINT, B BIT, D DATETIME, X TEXT);" +
                "INSERT INTO T VALUES (7, 3, 1, '1899-12-30 23:59:00', NULL);"));
            DBXFer transfer = Open(path);
            try
            {
                var reader = transfer.Command("SELECT * FROM T");
                Assert.True(reader.Read());
                // Schedule turns only IndexOutOfRangeException into a "field not found" error.
                Assert.Throws<IndexOutOfRangeException>(() => reader.GetOrdinal("Missing"));
                Assert.True(reader.IsDBNull(reader.GetOrdinal("X")));
                // A NULL column reports IsDBNull and throws InvalidCastException when read as a
                // string.
                Assert.Throws<InvalidCastException>(() => reader.GetString(reader.GetOrdinal("X")));
                // Like Jet, a Long is no Integer and an Integer no Long.
                Assert.Throws<InvalidCastException>(() => reader.GetInt16(reader.GetOrdinal("N")));
                Assert.Throws<InvalidCastException>(() => reader.GetInt32(reader.GetOrdinal("S")));
                // A BIT column comes back as bool.
                Assert.IsType<bool>(reader.GetValue(reader.GetOrdinal("B")));
                // The stored date and time are returned unchanged.
                Assert.Equal(new DateTime(1899, 12, 30, 23, 59, 0), reader.GetDateTime(reader.GetOrdinal("D")));
                reader.Close();
                // The type is named by the stand-in and by System.Data alike, so it is matched by name here.
                Assert.Equal("OleDbException", Record.Exception(() => transfer.Command("SELECT * FROM Missing")).GetType().Name);
            }
            finally
            {
                transfer.Dispose();
                File.Delete(path);
            }
        }
    }
}
