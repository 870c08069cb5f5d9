// Stand-in for the client of the company's report service, a server that runs SQL on the company's
// Oracle database and answers with DataSets. This one runs the SQL on a local SQLite database
// (Mono.Data.Sqlite) that holds the tables ABPOS and LIEFDAT, and creates them when they are missing.
using System.Data;
using Mono.Data.Sqlite;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS ABPOS (ABPAUFKRS TEXT, ABPAUFART TEXT, ABPERLKZ TEXT, ABPPOSTYP TEXT, " +
            "ABPLIEFNR TEXT, ABPSOLLMENGE5 INTEGER, ABPEAKG INTEGER, ABPLIEFDAT TEXT, ABPERLDAT TEXT);" +
            "CREATE TABLE IF NOT EXISTS LIEFDAT (LSLIEFNR TEXT PRIMARY KEY, LSNAME1 TEXT);";

        private readonly string connectionString;

        public IntexReptServBLClient(string databaseFile)
        {
            connectionString = "Data Source=" + databaseFile;
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            using (SqliteCommand command = new SqliteCommand(Schema, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public DataSet GetDataSet(string sql)
        {
            DataSet result = new DataSet();
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(sql, connectionString))
            {
                adapter.Fill(result);
            }
            return result;
        }
    }
}
